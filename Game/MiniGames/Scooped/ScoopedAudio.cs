/*
 * Exposes static calls that play this mini game's sound sources on the inherited instance through
 * CoreAudioManager. Each call checks instance first, so it does nothing when no ScoopedAudio is
 * present. The inspector fields only hold the sources. Each static method plays one of them, and
 * one method stops the how-to-play source.
 */
using UnityEngine;

namespace MiniGames.Scooped
{
	public class ScoopedAudio : MiniGameAudio<ScoopedAudio> 
	{
		[Header("Gameplay Audio")]
		public CoreAudioSource itemSelected;
		public CoreAudioSource iceCreamSelected;
		public CoreAudioSource chocolateSyrupSelected;
		public CoreAudioSource sprinklesSelected;
		public CoreAudioSource chocolateChipsSelected;
		public CoreAudioSource coneMatched;
		public CoreAudioSource coneMismatched;
		public CoreAudioSource howToPlay;
		public CoreAudioSource howToPlayPopup;
		public CoreAudioSource firstPlace;
		public CoreAudioSource secondPlace;
		public CoreAudioSource ready;

		#region Gameplay
		public static void PlayItemSelected()
		{
			// With no instance the call just returns, so gameplay code can call these methods
			// without checking for audio.
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.itemSelected);
			}
		}
		/// <summary>
		/// IceCreamCone calls this for any flavor selection. Toppings use the three methods that
		/// follow.
		/// </summary>
		public static void PlayIceCreamSelected()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.iceCreamSelected);
			}
		}
		public static void PlayChocolateSyrupSelected()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.chocolateSyrupSelected);
			}
		}
		public static void PlaySprinklesSelected()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.sprinklesSelected);
			}
		}
		public static void PlayChocolateChipsSelected()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.chocolateChipsSelected);
			}
		}
		public static void PlayConeMatched()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.coneMatched);
			}
		}
		public static void PlayConeMismatched()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.coneMismatched);
			}
		}
		public static void PlayHowToPlay()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.howToPlay);
			}
		}
		/// <summary>
		/// howToPlay is the only source given a stop call, so it can be cut off before it ends.
		/// </summary>
		public static void StopHowToPlay()
		{
			if(instance)
			{
				CoreAudioManager.StopSound(instance.howToPlay);
			}
		}
		public static void PlayHowToPlayPopup()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.howToPlayPopup);
			}
		}
		public static void PlayFirstPlace()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.firstPlace);
			}
		}
		public static void PlaySecondPlace()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.secondPlace);
			}
		}
		public static void PlayReady()
		{
			if(instance)
			{
				CoreAudioManager.PlaySound(instance.ready);
			}
		}
		#endregion
	}
}
