/*
 * Plays screen feedback for player attacks. A basic attack notifies the attack manager, reads its
 * intensity, shakes the effect camera, turns on one of two pound effects and plays the pound
 * sound; super and mega attacks are only forwarded to the attack manager.
 */
using UnityEngine;

namespace MiniGames.Match3
{
	public class Match3AttackEffects : MonoBehaviour
	{
		public GameObject effectCamera;
		public float shakeTime = 0.25f;
		public float shakeIntensityScale = 0.1f;

		public AnimationCurve shakeCurve;

		public GameObject poundAttackBig;

		public GameObject poundAttackSmall;

		private Match3GameManager _game;

		void Start ()
		{
			_game = MiniGameBase<Match3GameManager, Match3Data>.instance;
		}

		public void CameraShake(float intensity)
		{
			float shakeExtraTimeScale = 0f;

			// Only intensities above 1 lengthen the shake: at 2 with shakeTime 0.25 the extra is
			// 0.0625, for 0.3125 in total, and the amplitude is 2 × 0.1 × 2 = 0.4 on each axis.
			if (intensity > 1f)
			{
				shakeExtraTimeScale = shakeTime * ((intensity - 1f) * 0.25f);
			}

			float value = intensity * (shakeIntensityScale * intensity);

			ObjectShaker.Shake(effectCamera, shakeTime + shakeExtraTimeScale, 0f, new Vector3(value, value, value), shakeCurve);

			// Both pound objects are switched off first so only one stays active, and a repeated
			// choice is toggled off and on again; an intensity of exactly 1.5 still picks the
			// small one.
			poundAttackBig.SetActive(false);
			poundAttackSmall.SetActive(false);

			if (intensity > 1.5f)
			{
				poundAttackBig.SetActive(true);
			}
			else
			{
				poundAttackSmall.SetActive(true);
			}

			Match3Audio.PlayPlayerAttackBasicPound();
		}

		public void OnPlayerAttackBasic()
		{
			// The intensity is read only after OnPlayerAttack has run.
			_game.attackManager.OnPlayerAttack();

			// shake the camera
			float intensity = _game.attackManager.GetAttackIntensity();
			CameraShake(intensity);
		}
		
		public void OnPlayerAttackSuper()
		{
			_game.attackManager.OnPlayerAttackSuper();
		}
		
		public void OnPlayerAttackMega()
		{
			_game.attackManager.OnPlayerAttackMega();
		}
	}
}
