/*
 * Exposes the treasure hunt sounds as static calls that look up clips on the shared audio instance
 * and pass them to CoreAudioManager, plus start and stop calls for the scene music. Callers need
 * no reference to the component, and each clip call does nothing while no live instance exists.
 */
using MiniGames.TreasureHunt;

namespace MiniGames.TreasureHunt
{
	public class TreasureHuntsAudio : MiniGameAudio<TreasureHuntsAudio> 
	{
		/// <summary>
		/// Each field is assigned in the inspector and played only through its matching static
		/// method below.
		/// </summary>
		[UnityEngine.Header("Game Sounds")]
		public CoreAudioSource spawnAvailableTreasureHunts;
		public CoreAudioSource chestOpenSFX;
		public CoreAudioSource unlockBox;
		public CoreAudioSource greatJobSFX;
		public CoreAudioSource plus5GemsSFX;
		public CoreAudioSource plus10GemsSFX;
		public CoreAudioSource plus15GemsSFX;
		public CoreAudioSource treasureHuntsAmbLPSFX;
		public CoreAudioSource tapBoxesPopUpSFX;

		
		public static void PlayTreasureHuntsAmbLPSFX()
		{
			// Unity's bool conversion is false for both null and destroyed objects, so calls made
			// before the component loads or after it is destroyed are skipped.
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.treasureHuntsAmbLPSFX);
			}
		}
		
		public static void StopTreasureHuntsAmbLPSFX()
		{
			if (instance)
			{
				CoreAudioManager.StopSound(instance.treasureHuntsAmbLPSFX);
			}
		}
		
		
		public static void PlayTHMusic()
		{
			// Restarts only when the music is stopped, so repeated calls don't jump the track back
			// to its start.
			if (!CoreSceneMusic.IsPlaying) {
				CoreSceneMusic.Restart();
			}
		}
		
		/// <summary>
		/// Unlike the clip methods this needs no instance, since it goes straight to
		/// CoreSceneMusic.
		/// </summary>
		public static void StopTHMusic()
		{
			CoreSceneMusic.Stop();
		}
		
		public static void PlaySpawnAvailableTreasureHunts()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.spawnAvailableTreasureHunts);
			}
		}
		
		public static void PlayChestOpenSFX()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.chestOpenSFX);
			}
		}
		
		public static void PlayUnlockBox()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.unlockBox);
			}
		}
		
		public static void PlayGreatJobSFX()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.greatJobSFX);
			}
		}
		
		public static void PlayPlus5GemsSFX()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.plus5GemsSFX);
			}
		}
		
		public static void PlayPlus10GemsSFX()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.plus10GemsSFX);
			}
		}
		
		public static void PlayPlus15GemsSFX()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.plus15GemsSFX);
			}
		}
		
		public static void PlayTapBoxesPopUpSFX()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.tapBoxesPopUpSFX);
			}
		}
	}
}
