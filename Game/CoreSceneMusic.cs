/*
 * Plays looping scene music through one CoreAudioSource and crossfades to new tracks using a
 * second, cloned source. TransitionTo starts the new clip on the transition source at zero volume
 * and sets a countdown. MUpdate then drives both volumes from the curves each frame, and when the
 * countdown reaches zero FinishTransition swaps the two sources so the new one becomes current.
 * The static API resolves a single instance lazily and does nothing when that instance or its
 * music source is missing. The original clip, mixer and group fields hold the music
 * ResumeOriginalMusic returns to, and the transition source exists only after MOnEnable has run.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Manages what music is playing. There should only ever be one of these, but we set it up to transition music appropriately if we ever want two (e.g. have a music player alert or for pausing).
/// </summary>
[ManagedBehaviourManager("CoreAudioManager")]
[AddComponentMenu("Audio/CoreSceneMusic")]
public class CoreSceneMusic : ManagedBehaviour
{
	/// <summary>
	/// Cached by Instance on first access; while it is null, every access searches the scene again
	/// with FindObjectOfType.
	/// </summary>
	private static CoreSceneMusic _instance;

	private CoreAudioSource _CoreAudioSource;
	private CoreAudioSource _transitionSource;
	/// <summary>
	/// Set by Stop and cleared by Resume, Restart and TransitionTo; while set, MUpdate stops the
	/// current source whenever it plays, and MOnEnable skips autoplay.
	/// </summary>
	private bool _wasStopped;

	/// <summary>
	/// Null means nothing is stored, which lets PlayTemporaryMusic capture the current track only
	/// once.
	/// </summary>
	private string _originalClip;
	private string _originalMixer;
	private string _originalMixerGroup;

	[SerializeField] private float _crossFadeTime = 0.5f;
	[SerializeField] private AnimationCurve _crossfadeInCurve = AnimationCurve.Linear(0, 0, 1, 1);
	[SerializeField] private AnimationCurve _crossfadeOutCurve = AnimationCurve.Linear(0, 1, 1, 0);
	/// <summary>
	/// Seconds left of the crossfade; any value above zero means a crossfade is running.
	/// </summary>
	private float _crossFadeTimeCur;

	private static CoreSceneMusic Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<CoreSceneMusic>();
			}

			return _instance;
		}
	}

	/// <summary>
	/// Guard for the static API, so calls are no-ops with no instance or no music source found in
	/// children.
	/// </summary>
	private static bool WeAreGood
	{
		get { return Instance != null && Instance._CoreAudioSource != null; }
	}

	public static string CurrentClipPath
	{
		get
		{
			if (WeAreGood)
			{
				return Instance._CoreAudioSource.bundledAssetsAudioClipPath;
			}

			return null;
		}
	}

	private static string CurrentMixer
	{
		get
		{
			if (WeAreGood)
			{
				return Instance._CoreAudioSource.audioMixerName;
			}

			return null;
		}
	}

	private static string CurrentMixerGroup
	{
		get
		{
			if (WeAreGood)
			{
				return Instance._CoreAudioSource.outputAudioMixerGroupName;
			}

			return null;
		}
	}

	private bool Transitioning
	{
		get
		{
			return _crossFadeTimeCur > 0;
		}
	}

	public static bool IsPlaying { get { return WeAreGood && Instance._CoreAudioSource.IsPlaying; } }

	public static void Stop()
	{
		if (WeAreGood)
		{
			Instance._wasStopped = true;
			Instance._CoreAudioSource.Stop();
		}
	}

	public static void Pause()
	{
		if (WeAreGood)
		{
			Instance._CoreAudioSource.Pause();
		}
	}

	public static void Resume()
	{
		if (WeAreGood)
		{
			Instance._wasStopped = false;
			Instance._CoreAudioSource.Resume();
		}
	}

	public static void Restart()
	{
		if (WeAreGood)
		{
			Instance._wasStopped = false;
			Instance._CoreAudioSource.Play(0f, string.Empty, string.Empty, string.Empty, 1f, null);
		}
	}

	public static void PlayTemporaryMusic(string inMusicPath, string inMixer, string inMixerGroup)
	{
		// Only the first temporary track records the original, and later calls keep it; with no
		// music playing, the temporary track itself becomes the original.
		if (_instance != null && _instance._originalClip == null)
		{
			if (CurrentClipPath == null)
			{
				_instance._originalClip = inMusicPath;
				_instance._originalMixer = inMixer;
				_instance._originalMixerGroup = inMixerGroup;
			}
			else
			{
				_instance._originalClip = CurrentClipPath;
				_instance._originalMixer = CurrentMixer;
				_instance._originalMixerGroup = CurrentMixerGroup;
			}
		}

		CoreAudioManager.TransitionMusic(inMusicPath, inMixer, inMixerGroup);
	}

	public static void ResumeOriginalMusic()
	{
		if (_instance && _instance._originalClip != null)
		{
			CoreAudioManager.TransitionMusic(_instance._originalClip, _instance._originalMixer, _instance._originalMixerGroup);
		}
	}

	public static void OverrideSceneMusic(string inAudioClip, string inMixer, string inMixerGroup)
	{
		// Storing the new clip as the original first makes PlayTemporaryMusic skip its capture, so
		// ResumeOriginalMusic returns to this clip rather than the previous one.
		if (Instance != null && CurrentClipPath != inAudioClip)
		{
			Instance._originalClip = inAudioClip;
			Instance._originalMixer = inMixer;
			Instance._originalMixerGroup = inMixerGroup;
			PlayTemporaryMusic(inAudioClip, inMixer, inMixerGroup);
		}
	}

	public override void Awake()
	{
		// Sets the global listener volume to zero before base setup.
		AudioListener.volume = 0;

		base.Awake();
	}

	public override void MOnEnable()
	{
		base.MOnEnable();

		CoreMessageManager.AddListener("OnLoadingUIClosed", OnLoadingFinished, string.Empty);

		// Without a child source this returns before the transition source exists, and
		// TransitionTo then ignores every call.
		_CoreAudioSource = GetComponentInChildren<CoreAudioSource>();

		if (_CoreAudioSource == null)
		{
			return;
		}

		_CoreAudioSource.Loop = true;
		_CoreAudioSource.minTimeBetweenPlays = 0;

		CoreAudioManager.LogWithManager("Creating a transition source.");

		// Cloning gives the transition source the music source's settings; its clip is then
		// cleared so it stays silent until TransitionTo assigns one.
		GameObject newTransitionSource = Instantiate(_CoreAudioSource.gameObject);
		newTransitionSource.transform.parent = transform;
		newTransitionSource.transform.localPosition = Vector3.zero;
		_transitionSource = newTransitionSource.GetComponent<CoreAudioSource>();
		_transitionSource.bundledAssetsAudioClipPath = string.Empty;
		_transitionSource.minTimeBetweenPlays = 0;
		_transitionSource.enabled = true;
		_transitionSource.AudioSourceTemplate.clip = null;

		// A Stop made earlier survives disabling and re-enabling.
		if (!_wasStopped)
		{
			_CoreAudioSource.Play(0f, string.Empty, string.Empty, string.Empty, 1f, null);
		}
	}

	public override void MUpdate()
	{
		base.MUpdate();

		if (_wasStopped && IsPlaying)
		{
			_CoreAudioSource.Stop();
		}

		if (_crossFadeTimeCur > 0)
		{
			_crossFadeTimeCur = Mathf.Max(_crossFadeTimeCur - Time.deltaTime, 0);

			// The ratio runs from 0 to 1; with a crossfade time of 0.5 and 0.2 s left it is 0.6,
			// so the default linear curves give the old source 0.4 and the new one 0.6.
			float ratio = 1 - _crossFadeTimeCur / _crossFadeTime;

			_CoreAudioSource.Volume = _crossfadeOutCurve.Evaluate(ratio);
			_transitionSource.Volume = _crossfadeInCurve.Evaluate(ratio);

			// An exact zero is reached because Mathf.Max clamps the countdown.
			if (_crossFadeTimeCur == 0)
			{
				FinishTransition();
			}
		}
	}

	public void TransitionTo(string inMusic, string inMixer, string inMixerGroup)
	{
		if (_CoreAudioSource == null || _transitionSource == null)
		{
		 return;
		}

		if (inMusic == string.Empty)
		{
    		CoreAudioManager.LogWithManager("Ignoring transition since inMusic is empty.");
			return;
		}

		// While crossfading, a duplicate is judged against the incoming track; otherwise against
		// the playing one.
		if (Transitioning)
		{
			if (_transitionSource.bundledAssetsAudioClipPath == inMusic)
			{
				CoreAudioManager.LogWithManager("Ignoring transition since we are already transitioning to " + inMusic + ".");
				return;
			}
		}
		else
		{
			if (_CoreAudioSource.bundledAssetsAudioClipPath == inMusic)
			{
				CoreAudioManager.LogWithManager("Ignoring transition since " + inMusic + " is already playing.");
				return;
			}
		}

		CoreAudioManager.LogWithManager("Beginning transition from " + _CoreAudioSource.name + " to " + inMusic);
		_transitionSource.bundledAssetsAudioClipPath = inMusic;
		// The mixer changes only when both names are given; otherwise the transition source keeps
		// the mixer and group it already had.
		if (!string.IsNullOrEmpty(inMixer) && !string.IsNullOrEmpty(inMixerGroup))
		{
			_transitionSource.audioMixerName = inMixer;
			_transitionSource.outputAudioMixerGroupName = inMixerGroup;
		}
		_transitionSource.Loop = true;
		_transitionSource.Play(0f, string.Empty, string.Empty, string.Empty, 1f, null);
		_wasStopped = false;

		_transitionSource.Volume = 0;
		// A call during a crossfade replaces the incoming clip and restarts at ratio 0, which with
		// the default curves returns the current source to full volume.
		_crossFadeTimeCur = _crossFadeTime;
	}

	private void FinishTransition()
	{
		// The swap keeps both objects, so the next TransitionTo reuses the stopped source as its
		// incoming one.
		CoreAudioSource temp = _CoreAudioSource;
		_CoreAudioSource = _transitionSource;
		_transitionSource = temp;
		_transitionSource.Stop();
		_transitionSource.bundledAssetsAudioClipPath = string.Empty;					
	}

	private void OnLoadingFinished(Message inMessage)
	{
		// Records whatever is current when loading UI closes as the track ResumeOriginalMusic
		// returns to.
		_originalClip = CurrentClipPath;
		_originalMixer = CurrentMixer;
		_originalMixerGroup = CurrentMixerGroup;
	}

	private void Reset()
	{
		// Editor reset adds a child Music Source only when no CoreAudioSource exists in children,
		// inactive ones included.
		if (GetComponentInChildren<CoreAudioSource>(true) == null)
		{
			GameObject newMusicSource = new GameObject("Music Source");
			newMusicSource.transform.parent = transform;
			newMusicSource.transform.localPosition = Vector3.zero;
			newMusicSource.AddComponent<CoreAudioSource>();
		}
	}
}
