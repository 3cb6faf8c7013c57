/*
 * Static calls that play or stop horse race music and effects through CoreAudioManager, using the
 * sources assigned on the singleton instance. Every method except PlaySceneMusic checks that an
 * instance exists first, so these calls do nothing when no audio object is present. Both music
 * calls stop all mini-game music before starting their track, and the effect methods that take a
 * position pass it to the sound.
 */
using UnityEngine;

namespace MiniGames.HorseRace
{

	public class HorseRaceAudio : MiniGameAudio<HorseRaceAudio>
	{
		[Header("Music")]
		public CoreAudioSource musHorseIntro;
		public CoreAudioSource musHorseOutro;
		
		[Header("Game Sounds")]
		public CoreAudioSource	horseGallopLp;
		public CoreAudioSource	horseWeeds;
		public CoreAudioSource	horseMud;
		public CoreAudioSource	horseWater;
		public CoreAudioSource	horseHay;
		public CoreAudioSource	horseWhine;
		public CoreAudioSource	horseTurbo;
		public CoreAudioSource	horseJump;
		
		public CoreAudioSource horsePopUpSet;
		public CoreAudioSource horsePopUpGo;
		public CoreAudioSource chatBubbleGrow;
		
		public static void PlayMusicIntro()
		{
			// Music is stopped even when no instance exists to play the intro.
			MiniGameAudioBase.StopAllMusic();
			
			if (instance)
				CoreAudioManager.PlaySound(instance.musHorseIntro);
		}		
		
		public static void PlayMusicOutro()
		{
			MiniGameAudioBase.StopAllMusic();
			
			if (instance)
				CoreAudioManager.PlaySound(instance.musHorseOutro);
		}
	
		public static void PlaySceneMusic()
		{			
			// Restarts the scene's own music and does not use the instance.
			CoreSceneMusic.Restart();		
		}
		
		//----------------------------------------------------------------------------------------------------
		
		public static void PlayHorseGallop()
		{
			if (instance)
				CoreAudioManager.PlaySound(instance.horseGallopLp);
		}
		
		/// <summary>
		/// Stops the gallop source started by PlayHorseGallop.
		/// </summary>
		public static void StopHorseGallop()
		{
			if (instance)
				CoreAudioManager.StopSound(instance.horseGallopLp);
		}
		
		public static void PlayHorseWeeds(Vector3 inPosition)
		{
			if (instance)
				CoreAudioManager.PlaySound(instance.horseWeeds, inPosition);
		}
		
		public static void PlayHorseMud(Vector3 inPosition)
		{
			if (instance)
				CoreAudioManager.PlaySound(instance.horseMud, inPosition);
		}
		
		public static void PlayHorseWater(Vector3 inPosition)
		{
			if (instance)
				CoreAudioManager.PlaySound(instance.horseWater, inPosition);
		}
		
		public static void PlayHorseHay(Vector3 inPosition)
		{
			if (instance)
				CoreAudioManager.PlaySound(instance.horseHay, inPosition);
		}
		
		public static void PlayHorseWhine(Vector3 inPosition)
		{
			if (instance)
				CoreAudioManager.PlaySound(instance.horseWhine, inPosition);
		}
		
		public static void PlayHorseTurbo(Vector3 inPosition)
		{
			if (instance)
				CoreAudioManager.PlaySound(instance.horseTurbo, inPosition);
		}
		
		public static void PlayHorseJump(Vector3 inPosition)
		{
			if (instance)
				CoreAudioManager.PlaySound(instance.horseJump, inPosition);
		}
		
		public static void PlayHorsePopUpSet()
		{
			if (instance)
			{
				// Plays the set cue twice and the go cue once, with the float argument stepping 0,
				// 1 and 2.
				CoreAudioManager.PlaySound(instance.horsePopUpSet, 0f); //Set
				CoreAudioManager.PlaySound(instance.horsePopUpSet, 1f); //Set
				CoreAudioManager.PlaySound(instance.horsePopUpGo, 2f); //Go
			}
		}
		
		public static void PlayChatBubbleGrow()
		{
			if (instance)
			{
				CoreAudioManager.PlaySound(instance.chatBubbleGrow);
			}
		}
	}
}
