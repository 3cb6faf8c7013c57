/*
 * Gives the Best Dressed mini-game static, one-call access to its sound effects and music through
 * one BestDressedAudio object in the scene. Each Play method passes an inspector-assigned
 * CoreAudioSource to CoreAudioManager.PlaySound with zero delay. The three music methods instead
 * pass a CoreAudioClip's bundled asset path to CoreSceneMusic.PlayTemporaryMusic. The instance is
 * found on first use and forgotten on destroy, so the scene must contain one before any method
 * runs.
 */
using UnityEngine;

namespace MiniGames.BestDressed
{
	public class BestDressedAudio : MonoBehaviour
	{
		public CoreAudioSource mGTimerUp;

		public CoreAudioSource bDTrophyAppear;

		public CoreAudioSource bDLightsOn;

		public CoreAudioSource button1;

		public CoreAudioSource bDCheer;

		public CoreAudioSource bDNewTheme;

		public CoreAudioSource bDVoteText;

		public CoreAudioSource bDFlash;

		public CoreAudioSource bDTimerLp;

		public CoreAudioSource bDRoundResults;

		public CoreAudioSource bDWinTextEnter;

		public CoreAudioSource bDWinTextExit;

		public AudioClip BestDressedMusic;

		public AudioClip MuffledMusic;

		public AudioClip NewThemeMusic;

		public CoreAudioClip bestDressedMusic;

		public CoreAudioClip muffledMusic;

		public CoreAudioClip newThemeMusic;

		/// <summary>
		/// Cached search result; null until the first Instance access, and null again after
		/// OnDestroy.
		/// </summary>
		private static BestDressedAudio _instance;

		private static BestDressedAudio Instance
		{
			get
			{
				if (_instance == null)
				{
					// The scene is searched only while nothing is cached; if no object exists, the
					// error is logged, null is returned and the next call searches again.
					_instance = Object.FindObjectOfType<BestDressedAudio>();
					if (_instance == null)
					{
						Debug.LogError("No instance of Best Dressed Audio found.");
					}
				}
				return _instance;
			}
		}

		public static void PlayBestDressedMusic()
		{
			// Music goes by bundled asset path rather than by the AudioClip fields, with both
			// extra arguments left empty.
			CoreSceneMusic.PlayTemporaryMusic(Instance.bestDressedMusic.bundledAssetsAudioClipPath, string.Empty, string.Empty);
		}

		public static void PlayMuffledMusic()
		{
			CoreSceneMusic.PlayTemporaryMusic(Instance.muffledMusic.bundledAssetsAudioClipPath, string.Empty, string.Empty);
		}

		public static void PlayNewThemeMusic()
		{
			CoreSceneMusic.PlayTemporaryMusic(Instance.newThemeMusic.bundledAssetsAudioClipPath, string.Empty, string.Empty);
		}

		public static void StopMusic()
		{
			CoreAudioManager.StopMusic();
		}

		public static void PlayTimerUp()
		{
			CoreAudioManager.PlaySound(Instance.mGTimerUp, 0f, null);
		}

		public static void PlayTrophyAppear()
		{
			CoreAudioManager.PlaySound(Instance.bDTrophyAppear, 0f, null);
		}

		public static void PlayLightsOn()
		{
			CoreAudioManager.PlaySound(Instance.bDLightsOn, 0f, null);
		}

		public static void PlayButton1()
		{
			CoreAudioManager.PlaySound(Instance.button1, 0f, null);
		}

		public static void PlayCheer()
		{
			CoreAudioManager.PlaySound(Instance.bDCheer, 0f, null);
		}

		public static void PlayNewTheme()
		{
			CoreAudioManager.PlaySound(Instance.bDNewTheme, 0f, null);
		}

		public static void PlayVoteText()
		{
			CoreAudioManager.PlaySound(Instance.bDVoteText, 0f, null);
		}

		public static void PlayFlash()
		{
			CoreAudioManager.PlaySound(Instance.bDFlash, 0f, null);
		}

		public static void PlayTimerLoop()
		{
			// StopTimerLoop stops this same source, so the two calls pair up to end the loop.
			CoreAudioManager.PlaySound(Instance.bDTimerLp, 0f, null);
		}

		public static void StopTimerLoop()
		{
			CoreAudioManager.StopSound(Instance.bDTimerLp);
		}

		public static void PlayRoundResults()
		{
			CoreAudioManager.PlaySound(Instance.bDRoundResults, 0f, null);
		}

		public static void PlayWinTextEnter()
		{
			CoreAudioManager.PlaySound(Instance.bDWinTextEnter, 0f, null);
		}

		public static void PlayWinTextExit()
		{
			CoreAudioManager.PlaySound(Instance.bDWinTextExit, 0f, null);
		}

		private void OnDestroy()
		{
			// Clearing the static cache lets a later scene's instance be found instead of a
			// destroyed one.
			_instance = null;
		}
	}
}
