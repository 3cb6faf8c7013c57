/*
 * Plays a splash sound picked by which animator the parent obstacle is using, then spawns a splash
 * raised by _yOffset that is destroyed after two seconds and, if assigned, a trail attached to
 * this object that is destroyed after four.
 */
using UnityEngine;

namespace MiniGames.Pushy
{
	public class PushyParticles : MonoBehaviour
	{
		[SerializeField]
		GameObject _splash;
		[SerializeField]
		GameObject _trail;
		[SerializeField]
		float _yOffset;

		public void phantomSplash()
		{
			PushyObstacle aObstacle = GetComponentInParent<PushyObstacle>();
			if (aObstacle)
			{
				if (aObstacle.mAnimator == aObstacle.snorkleObstacle)
				{
					PushyAudio.PlaySplashSnorkel();
				}
				else if (aObstacle.mAnimator == aObstacle.beachBallObstacle)
				{
					PushyAudio.PlaySplashBall();
				}
				else if (aObstacle.mAnimator == aObstacle.tubeObstacle)
				{
					PushyAudio.PlaySplashTube();
				}
				else
				{
					PushyAudio.PlaySplashLarge();
				}
			}

			Destroy(SharedUtils.Instance(_splash, transform.position + new Vector3(0, _yOffset, 0), transform.rotation) as GameObject, 2);
			if (_trail)
			{
				Destroy(Instantiate(_trail, transform.position + new Vector3(0, _yOffset, 0), transform.rotation, transform), 4);
			}
		}
	}
}
