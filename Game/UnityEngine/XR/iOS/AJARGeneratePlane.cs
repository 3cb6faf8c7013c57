/*
 * At Start, creates an ARKit anchor manager and hands planePrefab to UnityARUtility; destroys the
 * manager with the component.
 */
using UnityEngine.XR.iOS;

namespace UnityEngine.XR.iOS
{
	public class AJARGeneratePlane : MonoBehaviour {
		public GameObject planePrefab;
		
		// Anchor to manage
		public UnityARAnchorManager anchorManager;
		
		void Start () {
			// Init manager
			anchorManager = new UnityARAnchorManager();
			
			// Assign plane mesh
			UnityARUtility.InitializePlanePrefab (planePrefab);
		}
		
		void OnDestroy () {
			anchorManager.Destroy();
		}
	}
}
