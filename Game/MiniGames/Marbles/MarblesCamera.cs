/*
 * Spins the camera anchor endlessly around its yaw at a fixed tilt. When a level is chosen, the
 * spin is replaced by a four-second turn to a flat view at the level's yaw, with a scrim fade.
 */
using DG.Tweening;
using UnityEngine;

namespace MiniGames.Marbles
{
	public class MarblesCamera : MonoBehaviour
	{
		public Transform cameraAnchor;
		public ShaderColorHelper scrimColorHelper;

		Tween _rotationTween;

		void Start()
		{
			// A loop count of -1 repeats forever, with yaw running 0 to 360 every 60 seconds.
			_rotationTween = cameraAnchor.DORotate( new Vector3( 320.0f, 360.0f, 0.0f ), 60.0f, RotateMode.FastBeyond360 ).SetEase( Ease.Linear ).SetLoops( -1 ).ChangeStartValue( new Vector3( 320.0f, 0.0f, 0.0f ) );
		}

		public void TweenToTopDown( float levelRotation )
		{
			if( cameraAnchor.rotation.y != levelRotation )
				MarblesAudio.PlayMapRotation();

			_rotationTween.Kill();
			cameraAnchor.DORotate( new Vector3( 0.0f, levelRotation, 0.0f ), 4.0f, RotateMode.Fast );
			scrimColorHelper.Fade();
		}

		public void TweenCameraDown()
		{
			cameraAnchor.DOMoveY( 0.0f, 1.0f ).SetEase( Ease.Linear );
		}
	}
}
