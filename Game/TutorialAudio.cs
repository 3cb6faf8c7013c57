/*
 * Exposes the scene's TutorialAudio component through static methods, so tutorial code can play
 * dialog and sound cues through CoreAudioManager without holding a reference. Start registers the
 * instance and OnDestroy clears it. Dialog lines go through tutorialAudioSource after their clip
 * path is switched to the current language, and the two wait coroutines let tutorial scripts yield
 * until dialog or repeated dialog finishes. Only the Exists properties, PlayTutorialAudio and the
 * wait coroutines check for an instance; the Stop and single-cue Play methods read it directly, so
 * they need Start to have run.
 */
using UnityEngine;
using System.Collections;

public class TutorialAudio : MonoBehaviour
{
	public CoreAudioSource npePopupPeck;
	public CoreAudioSource npeTreasureChestAppear;
	public CoreAudioSource buttonSelect;
	public CoreAudioSource npeTreasureChestOpen;
	public CoreAudioSource peckAppear;

	// the dialog based audio source
	public CoreAudioSource tutorialAudioSource;

	// focus circle sound
	public CoreAudioSource focusCircleSound;

	// focus arrow sound
	public CoreAudioSource focusArrowSound;

	// audio source for repeated dialog
	public CoreAudioSource repeatAudioSource;

	// audio source for peck noises
	public CoreAudioSource peckAudioSource;


	public static bool TutorialAudioSourceExists
	{
		get
		{
			if (_instance != null && _instance.tutorialAudioSource != null)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
	public static bool RepeatAudioSourceExists
	{
		get
		{
			if (_instance != null && _instance.repeatAudioSource != null)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}

	public static IEnumerator WaitForTutorialAudioToPlay()
	{
		if (_instance)
		{
			// First waits for playback to begin, so a sound queued but not yet started is not
			// taken as already finished; a sound that never starts (no clip, a failed load, stopped,
			// or over before the first look) is waited for 4 seconds at most.
			float waitUntil = Time.time + 4.0f;
			while ((!TutorialAudioSourceExists || !_instance.tutorialAudioSource.IsPlaying) && Time.time < waitUntil)
				yield return null;

			while (_instance.tutorialAudioSource.IsPlaying)
				yield return null;
		}
	}
	public static IEnumerator WaitForRepeatAudioSourceToPlay()
	{
		if (_instance)
		{
			// Same two-phase wait as the dialog coroutine: up to 4 seconds for playback to start,
			// then until it stops.
			float waitUntil = Time.time + 4.0f;
			while ((!RepeatAudioSourceExists || !_instance.repeatAudioSource.IsPlaying) && Time.time < waitUntil)
				yield return null;

			while (_instance.repeatAudioSource.IsPlaying)
				yield return null;
		}
	}

	public static void PlayTutorialAudio(CoreAudioClip inClip, CoreAudioSource.OnFinishCallback onFinish = null)
	{
		if (_instance != null && _instance.tutorialAudioSource != null)
		{
			// Each call overwrites the shared source's clip path, so only the most recent dialog
			// line plays on it.
			_instance.tutorialAudioSource.bundledAssetsAudioClipPath = GetLocalizedFullBundleID(inClip);
			CoreAudioManager.PlaySound(_instance.tutorialAudioSource, 0, onFinish);
		}
	}
	public static void StopTutorialAudio()
	{
		CoreAudioManager.StopSound(_instance.tutorialAudioSource);
	}
	public static void StopRepeatAudio()
	{
		CoreAudioManager.StopSound(_instance.repeatAudioSource);
	}
	public static void StopAllTutorialAudio()
	{
		StopTutorialAudio();
		StopRepeatAudio();
	}

	public static void PlayPopupPeck()
	{
		CoreAudioManager.PlaySound(_instance.npePopupPeck);
	}
	public static void PlayTreasureChestAppear()
	{
		CoreAudioManager.PlaySound(_instance.npeTreasureChestAppear);
	}
	public static void PlayTreasureChestOpen()
	{
		CoreAudioManager.PlaySound(_instance.npeTreasureChestOpen);
	}
	public static void PlayButtonSelect()
	{
		CoreAudioManager.PlaySound(_instance.buttonSelect);
	}
	public static void PlayPeckAppear()
	{
		CoreAudioManager.PlaySound(_instance.peckAppear);
	}
	public static void PlayFocusCircleSound()
	{
		CoreAudioManager.PlaySound(_instance.focusCircleSound);
	}
	public static void PlayFocusArrowSound()
	{
		CoreAudioManager.PlaySound(_instance.focusArrowSound);
	}
	public static void PlayRepeatAudioSource()
	{
		CoreAudioManager.PlaySound(_instance.repeatAudioSource);
	}
	public static void PlayPeckAudioSource()
	{
		CoreAudioManager.PlaySound(_instance.peckAudioSource);
	}



	private static string GetLocalizedFullBundleID(CoreAudioClip inClip)
	{
		string BundleIDBase = inClip.bundledAssetsAudioClipPath;
		// Drops the final path segment and appends the current language abbreviation; for example,
		// a path ending in /Intro/en becomes the path ending in /Intro/ plus the abbreviation. A
		// path with no '/' makes LastIndexOf return -1, and Remove then throws.
		BundleIDBase = BundleIDBase.Remove(BundleIDBase.LastIndexOf('/'));

		return BundleIDBase + "/" + LocalizationChartData.GetCurrentLanguageAbbreviation();
	}
	private static TutorialAudio _instance = null;

	void Start()
	{
		// Registers this component for every static call; before Start runs, those calls see no
		// instance.
		_instance = this;
	}

	void OnDestroy()
	{
		// After this, both Exists properties report false.
		_instance = null;
	}
}
