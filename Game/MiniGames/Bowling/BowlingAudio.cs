/*
 * Holds the bowling sounds and offers static helpers that play or stop them through the shared
 * instance from MiniGameAudio. Every helper except RestartBowlingMusic does nothing when no
 * instance exists, so gameplay code can call them without checking. Turkey music takes the place
 * of the scene music: PlayTurkeyMusic stops the scene music first, StopBowlingMusic stops both,
 * and RestartBowlingMusic brings the scene music back.
 */
using UnityEngine;

namespace MiniGames.Bowling
{
	public class BowlingAudio : MiniGameAudio<BowlingAudio>
	{
		[Header ("Gameplay Sounds")]
		public CoreAudioSource pawSwipeUpSound;

		public CoreAudioSource spareSound;
		public CoreAudioSource strikeSound;
		public CoreAudioSource playerTurnSound;
		public CoreAudioSource wallBounceSound;
		public CoreAudioSource tossBowlingBallSound;

		public CoreAudioSource turkeyMusic;
		public CoreAudioSource bOTurkeySound;
		public CoreAudioSource gutterBallSound;
		public CoreAudioSource pinPoofSound;
		public CoreAudioSource pinResetSound;
		public CoreAudioSource pinHitSound;

		[Header ("UI Sounds")]
		public CoreAudioSource popUpSound;
		public CoreAudioSource emotePopupSound;
		public CoreAudioSource emoteSelectSound;
		public CoreAudioSource timesUpSound;
		public CoreAudioSource playTimeTickSound;
		public CoreAudioSource hurryUpSound;
		public CoreAudioSource timerUpSound;
		public CoreAudioSource niceTrySound;
		public CoreAudioSource greatJobSound;

		/// <summary>
		/// Turns a pin hit velocity into a volume, rising linearly from 0 at velocity 0 to 1 at
		/// velocity 60. For example, 30 gives 0.5.
		/// </summary>
		public AnimationCurve pinCollisionVolumeAdjustment = AnimationCurve.Linear(0, 0, 60, 1);
		
		public static void PlayPawSwipeUpSound()
		{
			if (instance) CoreAudioManager.PlaySound(instance.pawSwipeUpSound);
		}
		
		public static void PlaySpareSound()
		{
			if (instance) CoreAudioManager.PlaySound(instance.spareSound);
		}

		public static void PlayStrikeSound()
		{
			if (instance) CoreAudioManager.PlaySound(instance.strikeSound);
		}
		
		public static void PlayPlayerTurnSound()
		{
			if (instance) CoreAudioManager.PlaySound(instance.playerTurnSound);
		}
		
		public static void PlayWallBounceSound()
		{
			if (instance) CoreAudioManager.PlaySound(instance.wallBounceSound);
		}
		
		public static void PlayTossBowlingBallSound()
		{
			if (instance) CoreAudioManager.PlaySound(instance.tossBowlingBallSound);
		}
		
		public static void PlayTurkeyMusic()
		{
			if (instance)
			{
				// The scene music is stopped before the turkey music starts, so the two never
				// overlap.
				CoreSceneMusic.Stop();
				CoreAudioManager.PlaySound(instance.turkeyMusic);
			}
		}

		public static void RestartBowlingMusic()
		{
			// Unlike the other helpers, this one does not check for an instance, since it only
			// touches the scene music.
			CoreSceneMusic.Restart();
		}

		public static void StopBowlingMusic()
		{
			if (instance)
			{
				// Stops the turkey music as well as the scene music, so whichever one is playing
				// goes quiet.
				CoreAudioManager.StopSound(instance.turkeyMusic);
				CoreSceneMusic.Stop();
			}
		}
		
		public static void PlayBOTurkeySound()
		{
			if (instance) CoreAudioManager.PlaySound(instance.bOTurkeySound);
		}
		
		public static void PlayGutterBallSound()
		{
			if (instance) CoreAudioManager.PlaySound(instance.gutterBallSound);
		}
		
		public static void PlayPinPoofSound()
		{
			if (instance) CoreAudioManager.PlaySound(instance.pinPoofSound);
		}
		
		public static void PlayPinResetSound()
		{
			if (instance) CoreAudioManager.PlaySound(instance.pinResetSound);
		}
		
		public static void PlayPinHitSound(float inVelocity)
		{
			if (instance)
			{
				// Harder hits sound louder: the velocity goes through pinCollisionVolumeAdjustment
				// before the sound plays at that volume.
				float volume = instance.pinCollisionVolumeAdjustment.Evaluate(inVelocity);
				CoreAudioManager.PlaySoundAtVolume(instance.pinHitSound, volume);
			}
		}
		
		public static void PlayPopUpSound()
		{
			if (instance) CoreAudioManager.PlaySound(instance.popUpSound);
		}

		public static void PlayEmotePopupSound()
		{
			if (instance) CoreAudioManager.PlaySound(instance.emotePopupSound);
		}

		public static void PlayEmoteSelectSound()
		{
			if (instance) CoreAudioManager.PlaySound(instance.emoteSelectSound);
		}
		
		public static void PlayTimesUpSound()
		{
			if (instance) CoreAudioManager.PlaySound(instance.timesUpSound);
		}
		
		public static void PlayPlayTimeTickSound()
		{
			if (instance) CoreAudioManager.PlaySound(instance.playTimeTickSound);
		}
		
		public static void PlayHurryUpSound()
		{
			if (instance) CoreAudioManager.PlaySound(instance.hurryUpSound);
		}
		
		public static void PlayTimerUpSound()
		{
			if (instance) CoreAudioManager.PlaySound(instance.timerUpSound);
		}
		
		public static void PlayNiceTrySound()
		{
			if (instance) CoreAudioManager.PlaySound(instance.niceTrySound);
		}
		
		public static void PlayGreatJobSound()
		{
			if (instance) CoreAudioManager.PlaySound(instance.greatJobSound);
		}
	}
}
