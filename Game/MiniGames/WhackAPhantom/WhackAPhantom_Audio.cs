/*
 * Static sound hooks for the whack-a-phantom mini-game. Each one plays or stops one or two
 * CoreAudioSource clips on the scene's singleton instance through CoreAudioManager. Every hook
 * that reads the instance returns silently when there is none, so callers need not check.
 * RestartMusic and the coroutine call scene music or other hooks without that check.
 */
namespace MiniGames.WhackAPhantom
{
	using System.Collections;
	using UnityEngine;

	public class WhackAPhantom_Audio : MiniGameAudio<WhackAPhantom_Audio>
	{
		[Header("Gameplay Audio")]
		public CoreAudioSource malletFlash;
		public CoreAudioSource malletHit;
		public CoreAudioSource enter;
		public CoreAudioSource enterElec;
		public CoreAudioSource enterGold;
		public CoreAudioSource squish;
		public CoreAudioSource squishGold;
		public CoreAudioSource stngrFail;
		public CoreAudioSource stngrSuccess;
		public CoreAudioSource timerTick;
		public CoreAudioSource timesUp;
		public CoreAudioSource pointsBlack;
		public CoreAudioSource pointsGold;
		public CoreAudioSource tickets;
		public CoreAudioSource points;


		public static void RestartMusic()
		{
			CoreSceneMusic.Restart();
		}

		public static void PlayMalletFlash()
		{
			if( instance )
				CoreAudioManager.PlaySound(instance.malletFlash);
		}

		public static void PlayMalletHit()
		{
			if( instance )
				CoreAudioManager.PlaySound(instance.malletHit);
		}

		public static void PlayEnter()
		{
			if( instance )
				CoreAudioManager.PlaySound(instance.enter);
		}

		public static void PlayEnterElec()
		{
			if( instance )
				CoreAudioManager.PlaySound(instance.enterElec);
		}

		public static void PlayEnterGold()
		{
			if( instance )
				CoreAudioManager.PlaySound(instance.enterGold);
		}

		/// <summary>
		/// The squish and the black points sound always play together, so a hit and its score sound
		/// as one.
		/// </summary>
		public static void PlaySquish()
		{
			if( instance )
			{
				CoreAudioManager.PlaySound(instance.squish);
				CoreAudioManager.PlaySound(instance.pointsBlack);
			}
		}

		public static void PlaySquishGold()
		{
			if( instance )
			{
				CoreAudioManager.PlaySound(instance.squishGold);
				CoreAudioManager.PlaySound(instance.pointsGold);
			}
		}

		/// <summary>
		/// Scene music stops before the stinger so the two don't overlap. PlayStingerSuccess does
		/// the same.
		/// </summary>
		public static void PlayStingerFail()
		{
			if( instance )
			{
				CoreSceneMusic.Stop();
				CoreAudioManager.PlaySound(instance.stngrFail);
			}
		}

		public static void PlayStingerSuccess()
		{
			if( instance )
			{
				CoreSceneMusic.Stop();
				CoreAudioManager.PlaySound(instance.stngrSuccess);
			}
		}

		public static void PlayTimerTick()
		{
			if( instance )
				CoreAudioManager.PlaySound(instance.timerTick);
		}

		public static void PlayTimesUp()
		{
			if( instance )
				CoreAudioManager.PlaySound(instance.timesUp);
		}

		public static void PlayPointsBlack()
		{
			if( instance )
				CoreAudioManager.PlaySound(instance.pointsBlack);
		}

		public static void PlayPointsGold()
		{
			if( instance )
				CoreAudioManager.PlaySound(instance.pointsGold);
		}

		public static void PlayPoints()
		{
			if( instance )
				CoreAudioManager.PlaySound(instance.points);
		}

		public static void PlayTicketsLoop()
		{
			if( instance )
				CoreAudioManager.PlaySound(instance.tickets);
		}

		public static void StopTicketsLoop()
		{
			if( instance )
				CoreAudioManager.StopSound(instance.tickets);
		}

		/// <summary>
		/// Must be run with StartCoroutine from a MonoBehaviour. With (0.5, 2), the tickets loop
		/// starts at 0.5 s and stops at 2.5 s. WaitForSeconds uses scaled time, so a time scale of
		/// 0 stalls both waits.
		/// </summary>
		public static IEnumerator PlayTicketsLoopForDuration(float inDelay, float inDuration)
		{
			yield return new WaitForSeconds(inDelay);
			PlayTicketsLoop();

			yield return new WaitForSeconds(inDuration);
			StopTicketsLoop();
		}
	}
}
