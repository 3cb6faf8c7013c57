/*
 * Activates the objects listed for the running platform and deactivates those listed for the other
 * platforms, once, through a coroutine started in Awake.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

namespace MiniGames
{
	/// <summary>
	/// Toggle one or more game objects based on the current platform at runtime.
	/// </summary>
	public class ToggleForPlatform : MonoBehaviour 
	{
		[SerializeField] private List<GameObject> _mobileObjects = new List<GameObject>();
		[SerializeField] private List<GameObject> _standaloneObjects = new List<GameObject>();
		[SerializeField] private List<GameObject> _consoleObjects = new List<GameObject>();
		[SerializeField] private List<GameObject> _webPlayerObjects = new List<GameObject>();
		
		void Awake()
		{
			// The coroutine runs on GCR.instance, not on this object.
			GCR.instance.StartCoroutine( ToggleRoutine() );
		}

		IEnumerator ToggleRoutine()
		{		
			// In the editor only, waits frame by frame until GlobalSettingsManager exists before
			// reading the platform flags.
			while(Application.isEditor && GlobalSettingsManager.instance == null)
			{
				yield return null;
			}
			
			bool active = CorePlatformUtils.IsMobile;
			foreach(GameObject go in _mobileObjects)
			{
				go.SetActive(active);
			}
			
			active = CorePlatformUtils.IsStandalone;
			foreach(GameObject go in _standaloneObjects)
			{
				go.SetActive(active);
			}
			
			active = CorePlatformUtils.IsConsole;
			foreach(GameObject go in _consoleObjects)
			{
				go.SetActive(active);
			}
			
			// Lists are applied in this order, so an object in several lists ends with the state
			// from the last list it appears in.
			active = CorePlatformUtils.IsWebPlayer;
			foreach(GameObject go in _webPlayerObjects)
			{
				go.SetActive(active);
			}
			yield break;
		}
	}	
}
