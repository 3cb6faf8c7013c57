using System;
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;
using DG.DeInspektor.Attributes;

[AddComponentMenu("Audio/CoreAudioSource"),ManagedBehaviourManager("CoreAudioManager")]
	public class CoreAudioSource : ManagedBehaviour {
		
	public delegate void OnFinishCallback();
	public delegate void OnLoadCallback(AudioClip clip, float delay, float volume, float pitch);
	public delegate void OnPlay(CoreAudioSource src);
	
	private const int MaxInstances = 100;

	// If true, the clip is loaded before the first play
	public bool preloadAudioClip = false;
	
	public bool overrideMusic = false;
	
	private const float AudioDataLoadTimeOut = 10f; // Fail to load after X seconds.
	
	[SerializeField]
	[DeToggleButton("ON", offText = "OFF")]
	private bool _playAsOneShot = false;

	[SerializeField]
	[DeConditional("_playAsOneShot", false, ConditionalBehaviour.Hide)]
	[DeEndGroup]
	private KillRule _killRule;
	
	private bool _initialized = false;
	private AudioSource _audioSourceTemplate;
	private int _currentInstancePlayingCount = 0;
	
	// Cached copies of settings
	public string audioMixerName = string.Empty;
	public string outputAudioMixerGroupName = string.Empty;
	public string bundledAssetsAudioClipPath = string.Empty;
	
	// Minimum amount of time between two instances of a given sound playing
	// Helps prevent a single frame trigger from triggering multiple plays all on the first frame
	[DeBeginGroup]
	public float minTimeBetweenPlays = 0.01f;

	[SerializeField]
	[DeConditional("_playAsOneShot", false, ConditionalBehaviour.Hide)]
	private int _simultaneousSoundsLimit = 1;

	[SerializeField]
	[HideInInspector]
	private float _pitchMin = 1.0f; //Adjust down to lower the pitch

	[SerializeField]
	[HideInInspector]
	private float _pitchMax = 1.0f; //Adjust up to increase the pitch
	
	// Time since this sound was last played
	private float _lastPlayedTime = -1;
	private int _lastPlayedSourceIndex = -1;

	private string _savedName = "NONE";

	private List<OnPlay> _onPlayHandlers = new List<OnPlay>();

	private List<AudioSourceClone> _sources;
	
	public CoreAudioSource()
	{
		
	}

	public void AddOnPlayListener(OnPlay inHandler)
	{
		CoreAudioManager.LogWithManager("CoreAudioSource AddOnPlayListener for: " + gameObject.name);

		_onPlayHandlers.Add(inHandler);
	}
	
	#region Private Functions
	/// <summary>
	/// Initialization is waited on first, so the mixer names and the pool exist before a source is
	/// picked.
	/// </summary>
	private IEnumerator PlayOnClone(float inDelay, string inClipPath, string inOverrideAudioMixer, string inOverrideAudioMixerGroup, float inVolume, OnFinishCallback inOnFinish, Vector3 inPosition, bool useLocalPosition = true)
	{
		yield return StartCoroutine(Initialize());
		
		// Assert delay is min for this source
		var currentTime = UnityEngine.Time.time;
		// The gap check is skipped until something has played once, because _lastPlayedTime starts
		// at -1. With the default 0.01s, a second call 0.005s after the first is dropped.
		if(_lastPlayedTime > 0 &&  (currentTime - _lastPlayedTime) < minTimeBetweenPlays)
		{
			yield break;
		}
		
		AudioSourceClone cloneToUse = DetermineSource ();
		if(cloneToUse != null)
		{
			// The play time is only recorded once a source has been chosen. A call refused by
			// DontPlay therefore does not start a new gap.
			_lastPlayedTime = currentTime;
			// Preparing runs as a separate coroutine, so this one ends as soon as the source is
			// reserved.
			StartCoroutine(PrepareClone(cloneToUse, inDelay, inClipPath, inOverrideAudioMixer, inOverrideAudioMixerGroup, inVolume, inOnFinish, inPosition, useLocalPosition));
			// The rest of this is handled asynchronously
		}
	}

	private IEnumerator PrepareClone(AudioSourceClone inAudioSourceClone, float inDelay, string inClipPath, string inOverrideAudioMixer, string inOverrideAudioMixerGroup, float inVolume, OnFinishCallback inOnFinish, Vector3 inPosition, bool useLocalPosition)
	{
		if(inAudioSourceClone == null)
		{
			yield break;
		}

		// Determine actual settings
		string cClipPath = inClipPath.Length > 0 ? inClipPath : bundledAssetsAudioClipPath;
		string cMixerName = inOverrideAudioMixer.Length > 0 ? inOverrideAudioMixer : audioMixerName;
		string cMixerGroupName = inOverrideAudioMixerGroup.Length > 0 ? inOverrideAudioMixerGroup : outputAudioMixerGroupName;

		float cPitch = _pitchMin;
		// Pitch is drawn in [_pitchMin, _pitchMax] only when the two differ. With 0.9 and 1.1,
		// each play gets a value such as 1.03.
		if(_pitchMin != _pitchMax)
		{
			cPitch = UnityEngine.Random.Range(_pitchMin, _pitchMax);
		}

		// Only an exact zero is replaced. A range that straddles zero can still produce a tiny
		// negative or near-zero pitch.
		if(cPitch == 0)
		{
			cPitch = .01f;// 0 pitch results in an error
		}

		// Determine Mixer
		AudioMixer cAudioMixer = null;
		AudioMixerGroup cAudioMixerGroup = null;
		yield return StartCoroutine(CoreAudioManager.GetMixer(cMixerName, cMixerGroupName, gameObject, loadedAsset => cAudioMixer = loadedAsset, loadedAsset => cAudioMixerGroup = loadedAsset));

		// The clone is checked again after the mixer wait, because the scene can change while this
		// coroutine is suspended.
		if(inAudioSourceClone == null)
		{
			// Source may have been unloaded
			yield break;
		}

		// When the mixer is found but the group is not, the mixer's own output group is used.
		if(cAudioMixer != null && cAudioMixerGroup == null)
		{
			cAudioMixerGroup = cAudioMixer.outputAudioMixerGroup;
		}
		
		// Without a group nothing is routed, so the sound is skipped and no play events fire.
		if(cAudioMixerGroup == null)
		{
			yield break;// Not the end of the world If we didnt' find the group
		}
			
		// Initialize AudioSource
		inAudioSourceClone.SetMixer(cAudioMixerGroup);
		
		// Prepare Clone then play once asset is loaded
		inAudioSourceClone.PrepareToPlay(inDelay,
			                           cClipPath, inVolume, cPitch, inOnFinish, inPosition, useLocalPosition, _playAsOneShot);
		
		// Listeners fire once the load has been started, before the clip is audible, and also for
		// plays that later fail to load.
		CallOnPlayEvents();
	}

	#endregion
	
	#region Public Functions
	public void Play(float inDelay = 0, string inClipPath = "", string inOverrideAudioMixer = "", string inOverrideAudioMixerGroup = "", float inVolume = 1.0f, OnFinishCallback inOnFinish = null)
	{		
		// Play positions the clone at the local origin. PlayAtPosition instead takes a world
		// position.
		StartCoroutine(PlayOnClone(inDelay, inClipPath, inOverrideAudioMixer, inOverrideAudioMixerGroup, inVolume, inOnFinish, Vector3.zero, true));
	}
	
	public void PlayAtPosition(Vector3 inPosition, float inDelay = 0)
	{
		CoreAudioManager.LogWithManager("CoreAudioSource PlayAtPosition for: " + gameObject.name);
		StartCoroutine(PlayOnClone(inDelay, string.Empty, string.Empty, string.Empty, 1.0f, null, inPosition, false));
	}
	
	public void Pause()
	{
		CoreAudioManager.LogWithManager("CoreAudioSource Pause for: " + gameObject.name);

		for(var a = 0; a < Sources.Count; a++)
		{
			Sources[a].Pause();
		}
	}
	
	public void Resume()
	{
		for(var a = 0; a < Sources.Count; a++)
		{
			Sources[a].Resume();
		}
	}

	public void Mute(bool inMute)
	{
		for(var a = 0; a < Sources.Count; a++)
		{
			Sources[a].Mute(inMute);
		}
	}

	public void Stop()
	{
		// Stopping every coroutine also cancels pending PlayOnClone and PrepareClone calls. Loads
		// already running on GCR keep going, but they find the clone Stopped and do not play.
		StopAllCoroutines();
		
		for(var a = 0; a < Sources.Count; a++)
		{
			Sources[a].Stop();
		}
	}

	
	#endregion

	#region Event Handlers
		
	#region Setups & Updates
	
	public override void MStart() 
	{
		base.MStart();
		StartCoroutine(Initialize());
	}

	public override void MUpdate()
	{
		base.MUpdate ();

		for(var a = 0; a < Sources.Count; a++)
		{
			Sources[a].InternalUpdate();
		}
	}
	
	public AudioSource AudioSourceTemplate
	{
		get
		{
			if (_audioSourceTemplate == null)
			{
				_audioSourceTemplate = GetComponent<AudioSource>();
				if (_audioSourceTemplate == null)
				{
					_audioSourceTemplate = GetComponentInChildren<AudioSource>();
				}
			}
			return _audioSourceTemplate;
		}

		set
		{
			_audioSourceTemplate = value;
		}
	}
	
	public bool IsPlaying
	{
		get
		{
			for(var a = 0; a < Sources.Count; a++)
			{
				if(Sources[a].IsPlaying)
				{
					return true;
				}
			}
			
			return false;
		}
	}
	
	public bool IsPaused
	{
		get
		{
			for(var a = 0; a < Sources.Count; a++)
			{
				if(Sources[a].IsPaused)
				{
					return true;
				}
			}
			
			return false;
		}
	}
	
	public bool Loop
	{
		get
		{
			// Loop reads and writes every AudioSource under this object, including inactive ones,
			// rather than only the template.
			AudioSource [] sources = GetComponentsInChildren<AudioSource>(true);
			int iSize = sources.Length;
			for(int i = 0; i < iSize; i++)
			{
				if (sources[i].loop)
				{
					return true;
				}
			}
			return false;
		}
		
		set
		{
			AudioSource [] sources = GetComponentsInChildren<AudioSource>(true);
			int iSize = sources.Length;
			for(int i = 0; i < iSize; i++)
			{
				sources[i].loop = value;
			}
		}
	}
	
	public AudioMixerGroup Mixer
	{
		get
		{
			// These properties act on the template. Initialize destroys the template, so after
			// initialization they fall back to a child AudioSource or to none.
			return AudioSourceTemplate.outputAudioMixerGroup;
		}		
		
		set
		{
			AudioSourceTemplate.outputAudioMixerGroup = value;
		}
	}
	
	public float Time
	{
		get
		{
			return AudioSourceTemplate.time;
		}		
		
		set
		{
			AudioSourceTemplate.time = value;
		}
	}
	
	public float Volume
	{
		get
		{
			return AudioSourceTemplate.volume;
		}		
			
		set
		{
			AudioSourceTemplate.volume = value;
		}
	}

	private List<AudioSourceClone> Sources
	{
		get
		{
			if(_sources == null)
			{
				// The pool is sized on first access. One-shot mode always gets one source, because
				// PlayOneShot overlaps sounds on a single source.
				if(_playAsOneShot)
				{
					_simultaneousSoundsLimit = 1;
				}
				else
				{
					// Any other limit is clamped to 1..100, so a limit of 0 still yields one
					// source.
					_simultaneousSoundsLimit = Mathf.Clamp(_simultaneousSoundsLimit, 1, MaxInstances);// Clamp to a valid range
				}
				
				_sources = new List<AudioSourceClone>(_simultaneousSoundsLimit);

				for(int a = 0; a < _simultaneousSoundsLimit; a++)
				{
					// Clones copy the template as it is at this moment, so first access should
					// happen after Initialize has cleared the clip and mixer.
					AudioSourceClone newSource = CreateClone(transform);
					_sources.Add(newSource);
				}
			}

			return _sources;
		}
	}
	#endregion

	#region Other Functions
	
	private IEnumerator Initialize()
	{
		// The flag is set before any yield, so overlapping callers never run setup twice. A second
		// caller can continue while the first is still loading the mixer.
		if(_initialized)
		{
			yield break;
		}
		
		_initialized = true;

		if(AudioSourceTemplate == null)
		{
			CoreAudioManager.LogWithManager("CoreAudioSource " + name + " needs to have an AudioSource object as a child.");
			yield break;
		}

		CoreAudioManager.LogWithManager("CoreAudioSource MStart");

		if(bundledAssetsAudioClipPath.Length > 0)
		{
			// The clip is cleared when a bundle path is set, so clones do not carry a direct clip
			// reference.
			AudioSourceTemplate.clip = null;// No one likes aud file flair in their project folders
		}

		// Cache Mixer Settings for later
		if(AudioSourceTemplate.outputAudioMixerGroup != null)
		{
			// Cache Mixer Settings for runtime instance creation
			outputAudioMixerGroupName = AudioSourceTemplate.outputAudioMixerGroup.name;
			// Mixer and group are stored by name and detached from the template. Each play then
			// looks them up through CoreAudioManager.
			audioMixerName = AudioSourceTemplate.outputAudioMixerGroup.audioMixer.name;
			AudioSourceTemplate.outputAudioMixerGroup = null;
		}
		
		// The template is rebound to this object's own AudioSource, dropping any child fallback
		// found earlier.
		AudioSourceTemplate = GetComponent<AudioSource>();
		
		string cMixerName = audioMixerName;
		
		// Verify the mixer exists and use the child one if not specified
		AudioMixer cAudioMixer = null;
		AudioMixerGroup cAudioMixerGroup = null;
		yield return GCR.instance.StartCoroutine(CoreAudioManager.GetMixer(cMixerName, outputAudioMixerGroupName, gameObject, loadedAsset => cAudioMixer = loadedAsset, loadedAsset => cAudioMixerGroup = loadedAsset));
		if(cAudioMixer == null)
		{
			// If no mixer is found, setup ends here: there is no autoplay, no preload, and the
			// template is not destroyed.
			yield break;
		}
		
		if(cAudioMixerGroup == null)
		{
			cAudioMixerGroup = cAudioMixer.outputAudioMixerGroup;
		}

		AudioSourceTemplate.outputAudioMixerGroup = cAudioMixerGroup;

		_savedName = gameObject.name;
		
		if(AudioSourceTemplate.playOnAwake)
		{
			Play();
		}
		else if(preloadAudioClip)
		{
			// Still need to load our template for Preload() calls
			AudioSourceClone src = DetermineSource();
			// This preload also advances _lastPlayedSourceIndex, which moves the rotation by one.
			src.LoadClip(bundledAssetsAudioClipPath);
		}
		
		// We're done with the template now, once the pool has been copied from it
		if (Sources.Count > 0)
		{
			Destroy(GetComponent<AudioSource>());
		}
	}
	
	private AudioSourceClone DetermineSource()
	{
		if(Sources.Count == 0)
		{
			return null;
		}

		CoreAudioManager.LogWithManager("CoreAudioSource DetermineSource for: " + gameObject.name);

		AudioSourceClone toUse = null;
		
		if(_playAsOneShot)
		{
			toUse = Sources [0];
		}
		else
		{
			int chosenIndex = -1;
			
			// Find the next available source
			int nextIndex = (_lastPlayedSourceIndex + 1) % Sources.Count;
			
			// Only the next source in round-robin order is checked, not the whole pool. With three
			// sources and last index 2, only index 0 is tried.
			if(Sources[nextIndex].CanPlay)
			{
				chosenIndex = nextIndex;
			}
			
			if(chosenIndex < 0)
			{
				// KillOldest takes that same next index and restarts it even though it is busy.
				if(_killRule == KillRule.KillOldest)
				{
					chosenIndex = (_lastPlayedSourceIndex + 1) % Sources.Count;// Just use the next one
				}
				else if(_killRule == KillRule.KillNewest)
				{
					// KillNewest reuses the last index. Before any play that index is -1, so
					// nothing plays.
					chosenIndex = _lastPlayedSourceIndex;// Always use the last played one again
				}
				else if(_killRule == KillRule.DontPlay)
				{
					chosenIndex = -1;
				}
			}
			
			if(chosenIndex >= 0)
			{
				toUse = Sources[chosenIndex];
				_lastPlayedSourceIndex = chosenIndex;
			}
		}
		
		return toUse;
	}
	
	// Create a Audio Source to be used by a runtime
	private AudioSourceClone CreateClone (Transform inParent)
	{
		CoreAudioManager.LogWithManager("CreateClone: " + base.name);

		var cNewGameObject = new GameObject("[AudioSourceClone] " + AudioSourceTemplate.name);
		cNewGameObject.transform.parent = inParent;
		// Clones sit on the parent's origin, so positional sounds follow this object.
		cNewGameObject.transform.localPosition = CoreSharedUtils.Zero;

		// Cache reference to original AudioSource because we're about to replace it with a copy
		AudioSource cOriginalSource = AudioSourceTemplate.GetComponent<AudioSource>();

		// Copy AudioSourceTemplate
		AudioSource newSource = cNewGameObject.AddComponentCopy(AudioSourceTemplate);
		

		//Necessary code to preserve custom rolloff curves
		if (AudioSourceTemplate.rolloffMode == AudioRolloffMode.Custom)
		{
			newSource.SetCustomCurve(AudioSourceCurveType.CustomRolloff,
			                         AudioSourceTemplate.GetCustomCurve(AudioSourceCurveType.CustomRolloff));
		}
		
		// Execution
		newSource.enabled = true;

		// Copy characteristics from template
		newSource.minDistance = cOriginalSource.minDistance;
		newSource.maxDistance = cOriginalSource.maxDistance;
		newSource.spatialBlend = cOriginalSource.spatialBlend;
		newSource.velocityUpdateMode = cOriginalSource.velocityUpdateMode;
		newSource.rolloffMode = cOriginalSource.rolloffMode;
		newSource.volume = cOriginalSource.volume;
		
		AudioSourceClone newClone = new AudioSourceClone(newSource);
		
		return newClone;
	}
	
	private void CallOnPlayEvents()
	{
		CoreAudioManager.LogWithManager("CoreAudioSource CallOnPlayEvents for: " + gameObject.name + " _onPlayHandlers: " + _onPlayHandlers.Count);

		foreach(var handler in _onPlayHandlers)
		{
			if(handler != null)
			{
				handler(this);
			}
		}
	}
	
	private void Reset() 
	{
		CoreAudioManager.LogWithManager("CoreAudioSource Reset for: " + gameObject.name);

		// Reset runs in the editor and adds a template AudioSource only when none exists.
		if(GetComponent<AudioSource>() == null)
		{
			AudioSource cAudioSourceComponent = gameObject.AddComponent<AudioSource>();
			cAudioSourceComponent.playOnAwake = false;
			cAudioSourceComponent.maxDistance = 30;
			cAudioSourceComponent.rolloffMode = AudioRolloffMode.Linear;
		}
	}
	#endregion
	
	#endregion

	#region Private Classes		
	private enum AudioSourceState
	{
		PlayPending,// Playing as soon as the clip is loaded
		Playing,
		Paused,
		Stopped,
	}

	private class AudioSourceClone
	{
		private AudioSourceState _curState = AudioSourceState.Stopped;
		private bool _playAsOneShot = false;
		public OnFinishCallback _onFinishCallback;
		private int _stopCount = 0;

		private AudioSource _audioSource;

		// Safety timer in case our clip can't load
		private float _audioDataLoadTimeOutCur = 0;// None Curently
		
		
		public AudioSourceClone(AudioSource inSource)
		{
			_audioSource = inSource;
		}

		public bool IsPlaying
		{
			get {return _curState == AudioSourceState.Playing;}
		}

		public bool IsPaused
		{
			get {return _curState == AudioSourceState.Paused;}
		}

		public bool CanPlay
		{
			get {return _curState == AudioSourceState.Stopped;}
		}
		
		public void LoadClip(string inClipPath)
		{
			GCR.instance.StartCoroutine(LoadAssetCoroutine(inClipPath));
		}

		public void SetMixer(AudioMixerGroup inGroup)
		{
			if(_audioSource == null)
			{
				// Happens when the AudioSource gets destroyed while loading asynchronously
				return;
			}
			
			if(inGroup == null)
			{
				// We can't play to a null channel because it'll kill our volume and break our rule of following the paramater channel
				return;
			}
			
			_audioSource.outputAudioMixerGroup = inGroup;
		}
		
		public void SetParent(Transform inTransform)
		{
			_audioSource.transform.parent = inTransform;
			_audioSource.transform.localPosition = Vector3.zero;// We want all our Sources to be position right on top of their template
		}
		
		public void PrepareToPlay(float inDelay, string inClipPath, float inVolume, float inPitch, OnFinishCallback inOnFinish, Vector3 inPosition, bool useLocalPosition, bool playAsOneShot)
		{
			_onFinishCallback += inOnFinish;
			if (useLocalPosition)
			{
				_audioSource.transform.localPosition = inPosition;
			}
			else
			{
				_audioSource.transform.position = inPosition;
			}
			
			_playAsOneShot = playAsOneShot;
			// PlayPending keeps this source busy (CanPlay is false) until the load finishes and
			// the state changes.
			_curState = AudioSourceState.PlayPending;
				
			int stopCount = _stopCount;
			GCR.instance.StartCoroutine(LoadAssetCoroutine(inClipPath, (clip, delay, volume, pitch) =>
			{
				if(stopCount == _stopCount)
				{
					ActuallyPlay(clip, delay, volume, pitch);
				}
			}, inDelay, inVolume, inPitch));
		}

		public void InternalUpdate() 
		{
			if (_curState == AudioSourceState.Playing)
			{
				// A clone that is Playing but whose AudioSource is no longer playing has finished.
				// Its state drops to Stopped and the finish callback runs.
				if (!_audioSource.isPlaying) 
				{
					// Playback Completed
					_curState = AudioSourceState.Stopped;
					CallOnFinish();
				}
			}
		}
		
		// Pauses playback
		public void Pause() 
		{
			_audioSource.Pause();
			
			_curState = AudioSourceState.Paused;
		}
		
		// Resumes playback if in paused state
		public void Resume() 
		{
			if (_curState == AudioSourceState.Paused) 
			{
				_audioSource.UnPause();
				_curState = AudioSourceState.Playing;
			}
		}
		
		public void Stop() 
		{
			if(_audioSource != null)
			{
				_audioSource.Stop();
			}
			
			// Stop fires the finish callback even when nothing was playing.
			_stopCount++;
			_curState = AudioSourceState.Stopped;
			CallOnFinish();
		}
		
		public void Mute(bool inMute) 
		{
			if(_audioSource != null)
			{
				_audioSource.mute = inMute;
			}
		}

		#region Private Helpers
		
		private void ActuallyPlay(AudioClip inClip, float inDelay, float inVolume, float inPitch)
		{
			if(_audioSource == null)
			{
				Debug.LogError ("AudioSourceClone with a null AudioSource.");
				return;
			}

			// Final Exe
			if(_curState == AudioSourceState.PlayPending || _playAsOneShot)// playAsOneShot so that our OneShot plays simultaneously. Still respects the Sources wished to play
			{
				_curState = AudioSourceState.Playing;
				_audioSource.volume = inVolume;
				_audioSource.pitch = inPitch;
				// With a null clip the state is still set to Playing. The next update sees nothing
				// playing, marks it Stopped and fires the finish callback.
				if(inClip != null)
				{
					// OneShot doesn't require clips in the audio source and a 2nd Play will cut the currently playing sound 
					if (!_playAsOneShot)
					{
						_audioSource.clip = inClip;
					}
					
					// There's nothing innately supported for playing OneShot with a Delay, so manaully patch that in if we have one
					if(inDelay > 0)
					{
						if(_playAsOneShot)
						{
							// WTF isn't there a PlayOneShotDelayed or something?
							_curState = AudioSourceState.PlayPending;
							GCR.instance.StartCoroutine(DelayedPlayOneShot(inClip, inDelay));
						}
						else
						{
							_audioSource.PlayDelayed(inDelay);
						}
					}
					else
					{
						if(_playAsOneShot)
						{
							_audioSource.PlayOneShot(inClip);
						}
						else
						{	
							_audioSource.Play();
						}
					}
				}
			}
		}

		/// <summary>
		/// This waits on GCR rather than the component; a Stop during the wait skips the delayed
		/// one-shot.
		/// </summary>
		private IEnumerator DelayedPlayOneShot(AudioClip inClip, float inDelay)
		{
			int stopCount = _stopCount;
			yield return new WaitForSeconds(inDelay);
			if(stopCount == _stopCount && _audioSource != null)
			{
				_audioSource.PlayOneShot(inClip);
				_curState = AudioSourceState.Playing;
			}
		}

		private IEnumerator LoadAssetCoroutine (string inClipPath, OnLoadCallback inOnFinish = null, float inDelay = 0, float inVolume = 0, float inPitch = 0)
		{
			if(_audioSource != null)
			{
				CoreAudioManager.LogWithManager(_audioSource.name + " CoreAudioSource: PlayCoroutine inClipPath [" + inClipPath + "]");
			}

			// Return immediately if audio clip is invalid
			if (string.IsNullOrEmpty(inClipPath))
			{
				if(_audioSource != null)
				{
					CoreAudioManager.LogWithManager(_audioSource.name + " attempted to load an audio clip but was not given a path to the asset.");
				}
				CallFinish(inOnFinish, null, inDelay, inVolume, inPitch);
				yield break;
			}

			// Find GameObject of AudioSource
			if(_audioSource == null)
			{
				// This happens now when the child AudioSource is destroyed while waiting
				CallFinish(inOnFinish, null, inDelay, inVolume, inPitch);
				yield break;
			}
			
			// The parent object is passed to the cache as the owner of the loaded clip.
			GameObject parentObject = _audioSource.transform.parent.gameObject;

			AudioClip cAudioClip = null;

			// Load from bundle
			string sClipPath = inClipPath + CoreDeviceQualitySettings.Current.AudioQualityPostfix;
			
			yield return GCR.instance.StartCoroutine(CoreManagerBase<CoreObjectCacheManager>.coreInstance.GetCachedObject<AudioClip>(sClipPath, parentObject, BundleLoadType.LoadAsset, BundleQueue.Default, loadedAsset => cAudioClip = loadedAsset));

			if (cAudioClip == null)
			{
				CallFinish(inOnFinish, null, inDelay, inVolume, inPitch);
				yield break;
			}
			
			// Wait for Clip Data to Load
			if(cAudioClip.loadState != AudioDataLoadState.Loaded)
			{
				if(!cAudioClip.LoadAudioData())
				{
					CallFinish(inOnFinish, null, inDelay, inVolume, inPitch);
					yield break;
				}
				
				_audioDataLoadTimeOutCur = 0;
				
				// Waits up to AudioDataLoadTimeOut seconds of deltaTime. On timeout it exits
				// without calling back, so the clone stays PlayPending.
				while (cAudioClip.loadState != AudioDataLoadState.Loaded)
				{
					_audioDataLoadTimeOutCur += UnityEngine.Time.deltaTime;// Waiting Timeout CheckS
					if(_audioDataLoadTimeOutCur >= AudioDataLoadTimeOut)
					{
						yield break;
					}
					
					yield return new WaitForSeconds(.01f);// Frame
				}
			}
			// Done Waiting
			
			// AudioSource may have been cleaned up while awaiting dependencies
			if(_audioSource == null)
			{
				CoreAudioManager.LogWithManager ("AudioSource was destroyed while awaiting asset load.");
			}
			
			// Fail if the load completed but wasn't successful
			if(_audioSource != null && cAudioClip.loadState != AudioDataLoadState.Loaded)
			{
				CallFinish(inOnFinish, null, inDelay, inVolume, inPitch);
				yield break;
			}

			CallFinish(inOnFinish, cAudioClip, inDelay, inVolume, inPitch);
		}

		private void CallFinish(OnLoadCallback inOnFinish = null, AudioClip inClip = null, float inDelay = 0, float inVolume = 0, float inPitch = 0)
		{
			if(inOnFinish != null)
			{
				// Load complete, Do Finish Function
				inOnFinish(inClip, inDelay, inVolume, inPitch);
			}
		}

		private void CallOnFinish()
		{
			if(_onFinishCallback != null)
			{
				_onFinishCallback();
			}

			// The clip and mixer are cleared after the callback, so a handler can still read them.
			CleanupAudioSource();

			_onFinishCallback = null;
		}

		// Sounds are done now. Clear the clip and mixer so the pooled source can be reused.
		private void CleanupAudioSource()
		{
			if(_audioSource != null)
			{
				_audioSource.clip = null;
				_audioSource.outputAudioMixerGroup = null;
			}
		}
		#endregion
	}

	public enum KillRule
	{
		KillOldest, //Kills the oldest currently playing audio if limit is exceeded
		KillNewest, //Kills the newest currently playing audio if limit is exceeded
		DontPlay,   //Doesn't play if limit is exceeded
	}
	#endregion	
}
