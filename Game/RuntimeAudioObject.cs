using System;
using UnityEngine;

/// <summary>
/// One sound of a sound def playing on its engine AudioSource; it ends when the source stops
/// (clip over, or Stop), calls back and removes its object unless the object was the caller's.
/// </summary>
public class RuntimeAudioObject : MonoBehaviour
{
	public AudioDef audioDef;
	public AudioSource audioSource;

	private Action<RuntimeAudioObject> _onFinish;
	private bool _ownsObject;
	private bool _started;
	private bool _stopped;

	public bool IsStopped { get { return _stopped; } }

	public bool IsPlaying { get { return !_stopped && (!_started || (audioSource != null && audioSource.isPlaying)); } }

	public void Setup(AudioDef inDef, AudioSource inSource, Action<RuntimeAudioObject> inOnFinish, bool inOwnsObject)
	{
		audioDef = inDef;
		audioSource = inSource;
		_onFinish = inOnFinish;
		_ownsObject = inOwnsObject;
		_started = false;
		_stopped = false;
	}

	public void MarkStarted()
	{
		_started = true;
	}

	private void Update()
	{
		if (_started && !_stopped && (audioSource == null || !audioSource.isPlaying))
		{
			Finish();
		}
	}

	/// <summary>
	/// Stops the sound now (sounds have no fade-out here).
	/// </summary>
	public void Stop(bool inFade)
	{
		if (_stopped)
		{
			return;
		}
		if (audioSource != null)
		{
			audioSource.Stop();
		}
		Finish();
	}

	private void Finish()
	{
		_stopped = true;
		AudioManager manager = AudioManager.instance;
		if (manager != null)
		{
			manager.OnAudioObjectFinished(this);
		}
		if (_onFinish != null)
		{
			Action<RuntimeAudioObject> onFinish = _onFinish;
			_onFinish = null;
			onFinish(this);
		}
		if (_ownsObject)
		{
			Destroy(gameObject);
		}
		else
		{
			Destroy(this);
		}
	}
}
