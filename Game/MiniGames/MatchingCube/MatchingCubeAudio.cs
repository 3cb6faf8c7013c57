/*
 * Holds the sound sources of the matching cube minigame and exposes static helpers, so gameplay
 * code can play or stop each sound without holding a reference. Each helper reaches the sources
 * through the shared instance from MiniGameAudio and does nothing while no instance exists.
 * Playback and stopping go through CoreAudioManager. The rotate and countdown helpers first check
 * whether their sound is already playing, so repeated calls do not restart it, and rotate has a
 * matching stop helper.
 */
using UnityEngine;

namespace MiniGames.MatchingCube
{
	public class MatchingCubeAudio : MiniGameAudio<MatchingCubeAudio>
	{
		[Header("Gameplay Audio")]
		public CoreAudioSource cubePulsate;
		public CoreAudioSource cubeRotate;
		public CoreAudioSource howToPlay;
		public CoreAudioSource cubeSpawn;
		public CoreAudioSource fireworks;
		public CoreAudioSource ambience;
		public CoreAudioSource cubeExpo;
		public CoreAudioSource cubeSelect;
		public CoreAudioSource matchEnd;
		public CoreAudioSource pointOpponent;
		public CoreAudioSource pointPlayer;
		public CoreAudioSource countDown;
		
		/// <summary>
		/// This value is passed as the extra argument of CoreAudioManager.PlaySound, and only by
		/// the countdown helper.
		/// </summary>
		public float countDownDelayToMatchTween = 1.0f;
		
		public static void PlayCubePulsate()
		{
			// There is no is-playing check here, so every pulsing cube that reaches full scale
			// asks for the sound again.
			if (MatchingCubeAudio.instance)
			{
				CoreAudioManager.PlaySound(MatchingCubeAudio.instance.cubePulsate);
			}
		}	
		
		public static void PlayCubeRotate()
		{
			// The IsSoundPlaying check keeps repeated calls from restarting the loop mid-play.
			// StopCubeRotate ends it so a later call can start it again.
			if (MatchingCubeAudio.instance && !CoreAudioManager.IsSoundPlaying(MatchingCubeAudio.instance.cubeRotate))
			{
				CoreAudioManager.PlaySound(MatchingCubeAudio.instance.cubeRotate);
			}
		}	
		
		public static void StopCubeRotate()
		{
			if (MatchingCubeAudio.instance)
			{
				CoreAudioManager.StopSound(MatchingCubeAudio.instance.cubeRotate);
			}
		}

		public static void PlayHowToPlay()
		{
			if (MatchingCubeAudio.instance)
			{
				CoreAudioManager.PlaySound(MatchingCubeAudio.instance.howToPlay);
			}
		}
		
		/// <summary>
		/// This pairs with PlayHowToPlay to end the instruction sound early.
		/// </summary>
		public static void StopHowToPlay()
		{
			if (MatchingCubeAudio.instance)
			{
				CoreAudioManager.StopSound(MatchingCubeAudio.instance.howToPlay);
			}
		}
		
		public static void PlayCubeSpawn()
		{
			if (MatchingCubeAudio.instance)
			{
				CoreAudioManager.PlaySound(MatchingCubeAudio.instance.cubeSpawn);
			}
		}
		
		public static void PlayFireworks()
		{
			if (MatchingCubeAudio.instance)
			{
				CoreAudioManager.PlaySound(MatchingCubeAudio.instance.fireworks);
			}
		}
		
		public static void PlayAmbience()
		{
			if (MatchingCubeAudio.instance)
			{
				CoreAudioManager.PlaySound(MatchingCubeAudio.instance.ambience);
			}
		}
		
		public static void PlayCubeExpo()
		{
			if (MatchingCubeAudio.instance)
			{
				CoreAudioManager.PlaySound(MatchingCubeAudio.instance.cubeExpo);
			}
		}
		
		public static void PlayCubeSelect()
		{
			if (MatchingCubeAudio.instance)
			{
				CoreAudioManager.PlaySound(MatchingCubeAudio.instance.cubeSelect);
			}
		}
		
		public static void PlayMatchEnd()
		{
			if (MatchingCubeAudio.instance)
			{
				CoreAudioManager.PlaySound(MatchingCubeAudio.instance.matchEnd);
			}
		}
		
		public static void PlayPointOpponent()
		{
			if (MatchingCubeAudio.instance)
			{
				CoreAudioManager.PlaySound(MatchingCubeAudio.instance.pointOpponent);
			}
		}
		
		public static void PlayPointPlayer()
		{
			if (MatchingCubeAudio.instance)
			{
				CoreAudioManager.PlaySound(MatchingCubeAudio.instance.pointPlayer);
			}
		}
		
		public static void PlayCountDown()
		{
			// As with rotate, a countdown that is already playing is left alone instead of being
			// restarted.
			if (MatchingCubeAudio.instance && !CoreAudioManager.IsSoundPlaying(MatchingCubeAudio.instance.countDown))
			{
				CoreAudioManager.PlaySound(MatchingCubeAudio.instance.countDown, 
					MatchingCubeAudio.instance.countDownDelayToMatchTween);
			}
		}
	}
}
