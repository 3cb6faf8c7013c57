/*
 * Setup stores the source, the target volume and the fade times; the fade-out time comes from the
 * def and is 0 without one. Begin starts the clip silent when a fade-in is set. Update then moves
 * the volume on unscaled time, so fades keep running when the time scale is 0. Stop(true) only
 * starts a fade-out. The end of that fade, or any plain Stop, stops the source and destroys the
 * object, and later Stops are ignored.
 */
using UnityEngine;

/// <summary>
/// A music track looping on its engine AudioSource, fading in when it starts and out when it is
/// stopped with a fade; its object goes away once stopped.
/// </summary>
public class RuntimeMusicObject : MonoBehaviour
{
	public AudioMusicDef musicDef;
	public AudioSource audioSource;

	private float _targetVolume = 1f;
	private float _fadeInTime;
	private float _fadeOutTime;
	private float _fadeTimer;
	private bool _fadingOut;
	private bool _stopped;

	public bool IsStopped { get { return _stopped; } }

	public void Setup(AudioMusicDef inDef, AudioSource inSource, float inVolume, float inFadeInTime)
	{
		musicDef = inDef;
		audioSource = inSource;
		_targetVolume = inVolume;
		_fadeInTime = Mathf.Max(0f, inFadeInTime);
		_fadeOutTime = inDef != null ? Mathf.Max(0f, inDef.fadeOutTime) : 0f;
	}

	public void Begin(AudioClip inClip)
	{
		if (audioSource == null)
		{
			return;
		}
		audioSource.clip = inClip;
		audioSource.volume = _fadeInTime > 0f ? 0f : _targetVolume;
		_fadeTimer = 0f;
		audioSource.Play();
	}

	public void Pause()
	{
		if (audioSource != null)
		{
			audioSource.Pause();
		}
	}

	public void Resume()
	{
		if (audioSource != null)
		{
			audioSource.UnPause();
		}
	}

	public void Stop()
	{
		Stop(false);
	}

	public void Stop(bool inFade)
	{
		if (_stopped)
		{
			return;
		}
		// With no fade-out time, no source, or nothing playing, this falls through to an immediate
		// stop.
		if (inFade && _fadeOutTime > 0f && audioSource != null && audioSource.isPlaying)
		{
			_fadingOut = true;
			_fadeTimer = 0f;
			return;
		}
		_stopped = true;
		if (audioSource != null)
		{
			audioSource.Stop();
		}
		Destroy(gameObject);
	}

	private void Update()
	{
		if (_stopped || audioSource == null)
		{
			return;
		}
		_fadeTimer += Time.unscaledDeltaTime;
		if (_fadingOut)
		{
			audioSource.volume = _targetVolume * Mathf.Clamp01(1f - _fadeTimer / _fadeOutTime);
			if (_fadeTimer >= _fadeOutTime)
			{
				_fadingOut = false;
				// The flag is cleared first, so this call takes the immediate-stop path instead of
				// starting a new fade.
				Stop(false);
			}
		}
		else if (_fadeInTime > 0f && _fadeTimer <= _fadeInTime)
		{
			// Example: with a 2 s fade-in and a target of 0.8, the volume is 0.2 after 0.5 s. Once
			// more than 2 s have passed, the volume is no longer touched.
			audioSource.volume = _targetVolume * Mathf.Clamp01(_fadeTimer / _fadeInTime);
		}
	}
}
