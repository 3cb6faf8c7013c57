/*
 * Exposes static calls that play or stop SkeeBall sounds held as CoreAudioSource fields on the
 * singleton audio instance. Each call first checks that the instance exists and does nothing
 * otherwise. Roll, feed roll, tickets and the pointer sounds are started and stopped in pairs, and
 * the launcher's state decides which pointer sound runs. The slow-motion stinger pauses the scene
 * music and resumes it from a completion callback. The tickets loop can also be run for a fixed
 * time through a coroutine.
 */
using UnityEngine;
using System.Collections;

namespace MiniGames.SkeeBall
{
	public class SkeeBall_Audio : MiniGameAudio<SkeeBall_Audio>
	{
		[Header("Gameplay Audio")]
		public CoreAudioSource ballOnBall;
		public CoreAudioSource ballReload;
		public CoreAudioSource holeImp;
		public CoreAudioSource imp;
		public CoreAudioSource launch;
		public CoreAudioSource roll;
		public CoreAudioSource stngrSlowMo;
		public CoreAudioSource stngr10;
		public CoreAudioSource stngr25;
		public CoreAudioSource stngr50;
		public CoreAudioSource stngr100;
		public CoreAudioSource stngr250;
		public CoreAudioSource stngr300;
		public CoreAudioSource pointerCharge;
		public CoreAudioSource stngrHIO;
		public CoreAudioSource pointerLp;
		public CoreAudioSource feedBallRoll;
		public CoreAudioSource highlight;
		public CoreAudioSource highlightStinger;
		public CoreAudioSource tickets;
		public CoreAudioSource points;

		/// <summary>
		/// PlayImp starts the roll sound when the collider hit is this one.
		/// </summary>
		public Collider woodCollider;

		public static void PlayBallOnBall()
		{
			// Every sound call is guarded this way, so calls made before the audio object exists,
			// or after it is destroyed, are ignored.
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.ballOnBall);
			}
		}

		public static void PlayBallReload()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.ballReload);
			}
		}

		public static void PlayHoleImp()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.holeImp);
			}
		}

		public static void PlayLaunch()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.launch);
			}
		}
		public static void PlayRoll()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.roll);
			}
		}

		/// <summary>
		/// Pairs with PlayRoll; the game ball calls this when it enters any trigger and when its
		/// jump starts.
		/// </summary>
		public static void StopRoll()
		{
			if (instance)
			{
				CoreAudioManager.StopSound(instance.roll);
			}
		}

		public static void PlayFeedRoll()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.feedBallRoll);
			}
		}

		public static void StopFeedRoll()
		{
			if (instance)
			{
				CoreAudioManager.StopSound(instance.feedBallRoll);
			}
		}

		public static void PlayImp(Collider other)
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.imp);

				// An impact against the wood collider restarts the roll sound along with the
				// impact sound.
				if (other != null && other == instance.woodCollider)
				{
					CoreAudioManager.PlaySound(instance.roll);
				}
			}
		}

		public static void PlayStngrSlowMo()
		{
			if (instance)
			{
				CoreSceneMusic.Pause();
				// Music stays paused until OnSlowMoStingerFinish runs as the callback passed in
				// the third argument.
				CoreAudioManager.PlaySound(instance.stngrSlowMo, 0f, instance.OnSlowMoStingerFinish);
			}
		}

		/// <summary>
		/// An instance method so it can be handed to CoreAudioManager as the stinger's finish
		/// callback.
		/// </summary>
		private void OnSlowMoStingerFinish()
		{
			CoreSceneMusic.Resume();
		}

		public static void PlayStngr10()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.stngr10);
			}
		}

		public static void PlayStngr25()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.stngr25);
			}
		}

		public static void PlayStngr50()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.stngr50);
			}
		}

		public static void PlayStngr100()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.stngr100);
			}
		}

		public static void PlayStngr250()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.stngr250);
			}
		}

		public static void PlayStngr300()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.stngr300);
			}
		}

		public static void PlayStngrHIO()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.stngrHIO);
			}
		}

		public static void PlayPoints()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.points);
			}
		}

		public static void PlayTicketsLoop()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.tickets);
			}
		}

		public static void StopTicketsLoop()
		{
			if (instance)
			{
				CoreAudioManager.StopSound(instance.tickets);
			}
		}

		/// <summary>
		/// Must be run with StartCoroutine. Example: a delay of 1 and a duration of 2 starts the
		/// loop 1 second in and stops it at 3 seconds. WaitForSeconds uses scaled time, so
		/// Time.timeScale changes stretch or shrink both waits.
		/// </summary>
		public static IEnumerator PlayTicketsLoopForDuration(float inDelay, float inDuration)
		{
			yield return new WaitForSeconds(inDelay);

			PlayTicketsLoop();

			yield return new WaitForSeconds(inDuration);

			StopTicketsLoop();
		}

		public static void UpdateLauncherSate(SkeeBall_Launcher.ELauncherState inState)
		{
			if (instance == null)
			{
				return;
			}

			switch (inState)
			{
				// OFF stops both pointer sounds; Aiming starts the pointer loop; Charging swaps
				// the loop for the charge sound.
				case SkeeBall_Launcher.ELauncherState.OFF:
					CoreAudioManager.StopSound(instance.pointerLp);
					CoreAudioManager.StopSound(instance.pointerCharge);
					break;
				case SkeeBall_Launcher.ELauncherState.Aiming:
					CoreAudioManager.PlaySound(instance.pointerLp);
					break;
				case SkeeBall_Launcher.ELauncherState.Charging:
					CoreAudioManager.StopSound(instance.pointerLp);
					CoreAudioManager.PlaySound(instance.pointerCharge);
					break;
				// Any other launcher state leaves the pointer sounds as they are.
				default:
					break;
			}
		}

		public static void PlayHighlight()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.highlight);
			}
		}

		public static void PlayHighlightStinger()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.highlightStinger);
			}
		}
	}
}
