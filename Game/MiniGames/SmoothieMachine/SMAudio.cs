/*
 * Static play helpers for the smoothie game's six gameplay sounds, each passing the matching
 * CoreAudioSource on the scene instance to CoreAudioManager.PlaySound. Every helper checks
 * instance first, so a call made while no SMAudio exists, or after it is destroyed, does nothing
 * instead of throwing.
 */
using UnityEngine;

namespace MiniGames.SmoothieMachine { 
public class SMAudio : MiniGameAudio<SMAudio>
{
	[Header("Gameplay Audio")]
	public CoreAudioSource	cupFillPopup;
	public CoreAudioSource 	enjoy;
	public CoreAudioSource 	fruitCorrect;
	public CoreAudioSource 	fruitWrong;
	public CoreAudioSource 	fruitAppear;
	public CoreAudioSource	flavorPopup;

	public static void PlayCupFillPopup()
	{
		if (instance)
			CoreAudioManager.PlaySound(instance.cupFillPopup, 0f);
	}
	public static void PlayEnjoy()
	{
		if (instance)
			CoreAudioManager.PlaySound(instance.enjoy, 0f);
	}
	public static void PlayFruitCorrect()
	{
		if (instance)
			CoreAudioManager.PlaySound(instance.fruitCorrect, 0f);
	}
	public static void PlayFruitWrong()
	{
		if (instance)
			CoreAudioManager.PlaySound(instance.fruitWrong, 0f);
	}
	public static void PlayFruitAppear()
	{
		if (instance)
			CoreAudioManager.PlaySound(instance.fruitAppear, 0f);
	}
	public static void PlayFlavorPopup()
	{
		if (instance)
			CoreAudioManager.PlaySound(instance.flavorPopup, 0f);
	}
}
}
