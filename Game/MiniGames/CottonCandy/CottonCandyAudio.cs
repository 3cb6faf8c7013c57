/*
 * Plays the cotton candy mini-game's sound effects through static methods that other scripts call
 * without holding a reference. Each method plays one serialized CoreAudioSource on the current
 * instance through CoreAudioManager, and does nothing when no instance exists. The cone up and
 * cone down sounds are skipped while either of them is still playing.
 */
using UnityEngine;
using MiniGames.CottonCandy;

namespace MiniGames.CottonCandy
{
	/// <summary>
	/// Cotton candy audio.
	/// </summary>
	public class CottonCandyAudio : MiniGameAudio<CottonCandyAudio>
	{
        [Header("Gameplay Audio")]
		[SerializeField] private CoreAudioSource stngrYummy;
		[SerializeField] private CoreAudioSource coneEnter;
		[SerializeField] private CoreAudioSource coneSelect;
		[SerializeField] private CoreAudioSource cottonGet;
		[SerializeField] private CoreAudioSource cottonRollover;
		[SerializeField] private CoreAudioSource cottonSelect;
		[SerializeField] private CoreAudioSource spinnerCottonEnter;
		[SerializeField] private CoreAudioSource cottonSpun;
		[SerializeField] private CoreAudioSource enjoy;
		[SerializeField] private CoreAudioSource coneDown;
		[SerializeField] private CoreAudioSource coneUp;

        #region Gameplay Audio Functions
		/// <summary>
		/// Scene music is stopped even when no instance exists, before the yummy sound is played.
		/// </summary>
		public static void PlayStngrYummy() 
        { 
			//stop scene music
			CoreSceneMusic.Stop ();
  
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.stngrYummy);
            }
        }
        
        public static void PlayConeEnter() 
        { 
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.coneEnter);
            }
        }
		
        #endregion
		/// <summary>
		/// Floss calls this whenever the player collects any floss piece.
		/// </summary>
		public static void PlayCottonGet() 
		{ 
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.cottonGet);
			}
		}

		public static void PlayCottonRollover() 
		{ 
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.cottonRollover);
			}
		}
		public static void PlayCottonSelect() 
		{ 
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.cottonSelect);
			}
		}
		public static void PlayCottonSpun() 
		{ 
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.cottonSpun);
			}
		}
		public static void PlayEnjoy() 
		{ 
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.enjoy);
			}
		}
		/// <summary>
		/// Cone rotation sounds never overlap: a new up or down sound is dropped, not queued, while
		/// either one is still playing.
		/// </summary>
		public static void PlayConeDown() 
		{ 
			if (instance && !instance.ConeRotationSoundIsPlaying())
			{
				CoreAudioManager.PlaySound(instance.coneDown);
			}
		}
		public static void PlayConeUp() 
		{
			if (instance && !instance.ConeRotationSoundIsPlaying())
			{
				CoreAudioManager.PlaySound(instance.coneUp);
			}
		}
		public static void PlayConeSelect() 
		{ 
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.coneSelect);
			}
		}

		public static void PlaySpinnerCottonEnter() 
		{ 
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.spinnerCottonEnter);
			}
		}

		/// <summary>
		/// An unassigned source counts as not playing, so a missing coneUp does not block coneDown.
		/// </summary>
		private bool ConeRotationSoundIsPlaying()
		{
			if (coneUp != null && coneUp.IsPlaying) return true;
			if (coneDown != null && coneDown.IsPlaying) return true;
			return false;
		}
	}
}
