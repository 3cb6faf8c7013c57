/*
 * Moves a camera rig with a target at the offset captured in Start. The rig tilts toward the
 * reverse of gravity, capped at maxCameraRigAngle. That tilt then raises or lowers the rig and
 * pitches the child camera between its neutral, minimum and maximum local angles.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace MiniGames.PhantomBlast {
	public class PhantomBlastCamera : MonoBehaviour
	{
		public Transform target;		
		public float maxHeightOffset = 2.5f;
		
		public float cameraRotateSpeed = 30f;
		
		[FormerlySerializedAs ("camera")] public Camera gameCamera;
		public float maxCameraRigAngle = 0f;
		public float maxLocalCameraAngle = 0;
		public float minLocalCameraAngle = 0;
		
		private Vector3 positionOffset;
		private float _neutralLocalCameraAngle;
		
		void Start()
		{
			if (this.target)
			{
				// The offset is captured only once, so the rig keeps its scene-authored distance
				// from the target.
				positionOffset = transform.position - target.position;
			}
			_neutralLocalCameraAngle = gameCamera.transform.rotation.eulerAngles.x;

			// Widens the limits so the neutral angle always lies inside the range that LateUpdate
			// interpolates over.
			if (this.maxLocalCameraAngle < _neutralLocalCameraAngle)
			{
				this.maxLocalCameraAngle = _neutralLocalCameraAngle;
			}

			if (this.minLocalCameraAngle > _neutralLocalCameraAngle)
			{
				this.minLocalCameraAngle = _neutralLocalCameraAngle;
			}
		}

		private void LateUpdate()
		{
			transform.position = target.position + positionOffset;
			Vector3 gravityUp = -Physics.gravity;
			
			// RotateTowards caps the tilt. For example, gravity leaning 20° with a limit of 10
			// gives a 10° tilt, and a limit of 0 keeps the rig level.
			transform.localRotation = Quaternion.RotateTowards(Quaternion.identity, Quaternion.FromToRotation(Vector3.up, gravityUp), this.maxCameraRigAngle);
			float xAng = transform.localRotation.eulerAngles.x;

			float maxOffset = maxHeightOffset;
			// eulerAngles.x is reported in 0–360, so a value of 350 becomes -10 and gives a signed
			// tilt.
			if (xAng >= 180f) {
				xAng -= 360f;
				maxOffset *= 1f;
			}
			
			// Example: xAng -5 with a limit of 10 gives -0.5. With maxHeightOffset 2.5 the rig
			// drops by 1.25 and the camera pitches halfway from neutral toward
			// maxLocalCameraAngle.
			float cameraLerpLevel = this.maxCameraRigAngle != 0f ? Mathf.Clamp(xAng / this.maxCameraRigAngle, -1f, 1f) : 0f;
			Vector3 cameraPosition = transform.position;
			cameraPosition.y += maxOffset * cameraLerpLevel;
			transform.position = cameraPosition;
			
			Vector3 localRot = this.gameCamera.transform.localRotation.eulerAngles;

			if( cameraLerpLevel < 0 ) {
				localRot.x = Mathf.Lerp( this._neutralLocalCameraAngle, this.maxLocalCameraAngle, Mathf.Abs( cameraLerpLevel ) );
			} else {
				localRot.x = Mathf.Lerp( this._neutralLocalCameraAngle, this.minLocalCameraAngle, cameraLerpLevel );
            }
			
			this.gameCamera.transform.localRotation = Quaternion.Euler( localRot);
		}
	}

}
