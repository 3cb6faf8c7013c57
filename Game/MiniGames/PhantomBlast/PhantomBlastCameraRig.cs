/*
 * Drives a chase camera built from a pivot, a boom and a boom end. Each frame the rig snaps to the
 * target. The pivot then turns gradually toward the target's horizontal travel direction, at a
 * rate that grows with the target's speed. After that the pivot pitches down by boomAngle, and the
 * boom is pushed back by boomLength. When doCameraRotation is set, the boom end also eases toward
 * a gravity-driven tilt, which offsets its height and pitches the camera as PhantomBlastCamera
 * does. ResetCamera restores the pivot and the last target position, so a reload isn't read as
 * movement.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace MiniGames.PhantomBlast {

	public class PhantomBlastCameraRig : MonoBehaviour
	{
		public Transform target;
		public Transform boomPivot;
		public Transform boomEnd;
		public Transform boom;
		[FormerlySerializedAs ("camera")] public Camera gameCamera;
		
		
		[Header("Camera")]
		public float maxCameraRigAngle;
		public float maxLocalCameraAngle;
		public float minLocalCameraAngle;
		private Vector3 _lastTargetPos;
		public bool doCameraRotation = false;
		private float _neutralLocalCameraAngle;

		[Header("Boom")]
		public float boomLength = 8f;
		public float boomAngle = 30f;
		public float boomRotateSpeed = 30f;
		public float minSpeedThreshold = 0.25f;
		public float maxSpeedThreshold = 10f;
		public float maxHeightOffset = 2.5f;
		
		private Quaternion  _origianlBoomPivot;

		

		void Start()
		{
			// Clamps the limits so the neutral pitch always lies between the minimum and maximum
			// local angles.
			_neutralLocalCameraAngle = gameCamera.transform.rotation.eulerAngles.x;

			if (this.maxLocalCameraAngle < _neutralLocalCameraAngle)
			{
				this.maxLocalCameraAngle = _neutralLocalCameraAngle;
			}

			if (this.minLocalCameraAngle > _neutralLocalCameraAngle)
			{
				this.minLocalCameraAngle = _neutralLocalCameraAngle;
			}
			
			if( boomPivot ) {
				_origianlBoomPivot = boomPivot.localRotation;
			} else {
				_origianlBoomPivot = Quaternion.identity;;
			}
			 
			// Seeding the last position makes the first frame's velocity zero.
			_lastTargetPos = this.target.position;
		}

		private void LateUpdate()
		{
			this.transform.position = target.position;
			Vector3 targetPos = target.position;

			// This is displacement per frame, not per second, and only its horizontal part is
			// used.
			Vector3 targetVelocity = targetPos - _lastTargetPos;
			targetVelocity.y = 0;
			float targetDiff = targetVelocity.magnitude;

			Vector3 gravityUp = Physics.gravity;
			gravityUp.y = 0;
			
			Vector3 directionBoom = boomPivot.forward;
			directionBoom.y = 0;

			float rotateMod = 0;
			// The thresholds are per second, so they are scaled to per-frame distances. Example:
			// at 50 fps, 5 units/s is 0.1 per frame against a maximum of 0.2, giving a lerp of
			// 0.5, or 15°/s at the default speed. Lerp clamps t, so faster movement stays at
			// boomRotateSpeed.
			if (targetDiff >= this.minSpeedThreshold * Time.deltaTime) {
				rotateMod = Mathf.Lerp(0, this.boomRotateSpeed, targetDiff / (this.maxSpeedThreshold * Time.deltaTime));
			}
			
			// 0.01745329 converts degrees to radians, which Vector3.RotateTowards expects. The
			// magnitude delta of 0 leaves the vector's length unchanged.
			Vector3 newBoomDir = Vector3.RotateTowards(directionBoom, targetVelocity, (rotateMod * 0.01745329f) * Time.deltaTime, 0f);
			
			
			// Setting forward from a flattened direction discards last frame's pitch. Rotate can
			// then reapply boomAngle every frame without accumulating.
			boomPivot.forward = newBoomDir.normalized;
			
			boomPivot.Rotate(Vector3.right, boomAngle, Space.Self);
			
			boom.localPosition = Vector3.forward * -boomLength;

			this._lastTargetPos = targetPos;

			if (this.doCameraRotation) {
				// for the end of the boom to rotate in the direction of gravity
				gravityUp = boom.InverseTransformDirection(-Physics.gravity);
				Quaternion endRot = Quaternion.RotateTowards(Quaternion.identity, Quaternion.FromToRotation(Vector3.up, gravityUp), this.maxCameraRigAngle);
				// Eases toward the target tilt at three times boomRotateSpeed, in degrees per
				// second.
				this.boomEnd.localRotation = Quaternion.RotateTowards(this.boomEnd.localRotation, endRot, this.boomRotateSpeed*3f * Time.deltaTime);


				float xAng = this.boomEnd.localRotation.eulerAngles.x;

				float maxOffset = this.maxHeightOffset;
				if (xAng >= 180f) {
					xAng -= 360f;
					maxOffset *= 1f;
				}

				float cameraLerpLevel = this.maxCameraRigAngle != 0f ? Mathf.Clamp(xAng / this.maxCameraRigAngle, -1f, 1f) : 0f;
				// Starting from zero makes the boom end's height offset absolute each frame rather
				// than accumulating.
				Vector3 cameraPosition = Vector3.zero;
				cameraPosition.y += maxOffset * cameraLerpLevel;

				this.boomEnd.localPosition = cameraPosition;
				
				Vector3 localRot = this.gameCamera.transform.localRotation.eulerAngles;

				if( cameraLerpLevel < 0 ) {
					localRot.x = Mathf.Lerp( this._neutralLocalCameraAngle, this.maxLocalCameraAngle, Mathf.Abs( cameraLerpLevel ) );
				} else {
					localRot.x = Mathf.Lerp( this._neutralLocalCameraAngle, this.minLocalCameraAngle, cameraLerpLevel );
				}
				
				this.gameCamera.transform.localRotation = Quaternion.Euler( localRot);
			}
		}

		/// <summary>
		/// Restores the pivot to its start rotation and reseeds the last position, so a teleported
		/// target doesn't produce a large velocity on the next frame.
		/// </summary>
		public void ResetCamera() {
			if( boomPivot ) {
				 boomPivot.localRotation = _origianlBoomPivot;
			}
			_lastTargetPos = target.position;
		}
}
}
