/*
 * Plays a sound define after a delay each time the object is enabled, optionally looping it or
 * replaying it at a fixed interval, and plays a second sound on disable. OnEnable schedules
 * PlayStartSound through Invoke, PlayStartSound may reschedule itself, and OnDisable stops the
 * held sound and cancels every pending Invoke on this component.
 */
namespace MiniGames
{
	using UnityEngine;

	public class MiniGamePlaySound : MonoBehaviour
	{
		[Header("On Start Sound")]

		[RootSelectorCompact("Start Sound", "AudioChartData")]
		public string startSoundID;

		public float startSoundDelay;

		public bool startSoundIsLooped;

		public bool repeated;

		public float repeatInterval;

		[Header("On Disabled Sound")]

		[RootSelectorCompact("Disabled Sound", "AudioChartData")]
		public string disabledSoundID;

		[Header("Custom Audio Source")]

		public AudioSource customAudioSource;

		public bool cloneCustomAudioSource;

		private RuntimeAudioObject _startSoundObject;

		// Unity

		private void OnEnable()
		{
			// Drops a sound left over from an earlier enable before scheduling a new one.
			if (_startSoundObject != null)
			{
				_startSoundObject.Stop(false);
				_startSoundObject = null;
			}

			if (!string.IsNullOrEmpty(startSoundID) &&
				gameObject.activeInHierarchy)
			{
				Invoke("PlayStartSound", startSoundDelay);
			}
		}

		// Implementation

		void PlayStartSound()
		{
			// If the component or object is off when the delayed call fires, nothing plays and no
			// repeat is scheduled.
			if (!enabled ||
				!gameObject.activeInHierarchy)
			{
				return;
			}

			if (startSoundIsLooped)
			{
				if (_startSoundObject != null)
				{
					_startSoundObject.Stop(false);
				}

				_startSoundObject = MiniGameAudioBase.PlayLoopingSound(startSoundID, Vector3.zero, transform, 0f, true, customAudioSource, null, cloneCustomAudioSource);
			}
			else
			{
				_startSoundObject = MiniGameAudioBase.PlaySound(startSoundID, Vector3.zero, transform, 0f, true, customAudioSource, null, cloneCustomAudioSource);
			}

			if (repeated)
			{
				Invoke("PlayStartSound", repeatInterval);
			}
		}

		private void OnDisable()
		{
			if (_startSoundObject != null)
			{
				_startSoundObject.Stop(false);
				_startSoundObject = null;
			}

			// Ends the pending start or repeat call, so a repeat chain stops here.
			CancelInvoke();

			if (!string.IsNullOrEmpty(disabledSoundID))
			{
				// Played with no parent at the current position, so it is not tied to the object
				// being disabled.
				MiniGameAudioBase.PlaySound(disabledSoundID, transform.position, null, 0f, true, customAudioSource, null, cloneCustomAudioSource);
			}
		}
	}
}
