/*
 * Each LateUpdate copies the game camera's yaw into this object's local rotation, keeping its own
 * pitch and roll; without a camera the yaw is zero.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast {
	public class SkyCam : MonoBehaviour {
		public Transform gameCamera;
		
		private void LateUpdate() {
			float y = 0;

			if (gameCamera) {
				y = gameCamera.rotation.eulerAngles.y;
			}
			
			Vector3 localRotation = transform.localRotation.eulerAngles;
			localRotation.y = y;
			transform.localRotation = Quaternion.Euler(localRotation);
		}
	}
}
