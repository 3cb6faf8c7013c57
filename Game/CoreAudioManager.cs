using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Plays the game's sounds: a CoreAudioSource (a sound set up in a scene or prefab) plays on its
/// pooled engine AudioSources, loading its clip by bundle path through the object cache. Holds the
/// sound and music volumes (saved locally), the default source for audio events, the mixers by
/// name, and the gem-tick sounds of the counters.
/// </summary>
public class CoreAudioManager : CoreManagerBase<CoreAudioManager>
{
	public const string SoundVolumeKey = "SoundVolume";
	public const string MusicVolumeKey = "MusicVolume";

	/// <summary>
	/// Where mixers are loaded from: MixerBundleRoot + mixer name.
	/// </summary>
	public string mixerBundleRoot = "Audio/Mixers/";

	/// <summary>
	/// The mixer a source without one plays through.
	/// </summary>
	public string defaultMixerName = "Master";

	/// <summary>
	/// Log every audio step (LogWithManager).
	/// </summary>
	public bool verbose;

	public CoreAudioSource defaultAudioSource;
	public CoreAudioSource gemTickSound;
	public CoreAudioSource gemTickFinalSound;
	public CoreAudioSource gemTickBonusSound;
	public CoreAudioSource gemTickBonusFinalSound;
	public FootstepAudio footstepAudio;

	private float _soundVolume = 1f;
	private float _musicVolume = 1f;
	private readonly Dictionary<string, AudioMixer> _mixers = new Dictionary<string, AudioMixer>();

	public float SoundVolume
	{
		get { return _soundVolume; }
		set
		{
			_soundVolume = Mathf.Clamp01(value);
			SaveVolume(SoundVolumeKey, _soundVolume);
		}
	}

	public float MusicVolume
	{
		get { return _musicVolume; }
		set
		{
			_musicVolume = Mathf.Clamp01(value);
			SaveVolume(MusicVolumeKey, _musicVolume);
			CoreSceneMusic music = UnityEngine.Object.FindObjectOfType<CoreSceneMusic>();
			if (music != null)
			{
				CoreAudioSource source = music.GetComponentInChildren<CoreAudioSource>();
				if (source != null)
				{
					source.Volume = _musicVolume;
				}
			}
		}
	}

	public override void Init()
	{
		base.Init();
		CoreLocalSaveManager save = CoreLocalSaveManager.instance;
		if (save != null)
		{
			_soundVolume = Mathf.Clamp01(save.GetFloat(SoundVolumeKey, 1f));
			_musicVolume = Mathf.Clamp01(save.GetFloat(MusicVolumeKey, 1f));
		}
	}

	private static void SaveVolume(string inKey, float inValue)
	{
		CoreLocalSaveManager save = CoreLocalSaveManager.instance;
		if (save != null)
		{
			save.SetFloat(inKey, inValue, true);
		}
	}

	private static float CurrentSoundVolume
	{
		get { return coreInstance != null ? coreInstance._soundVolume : 1f; }
	}

	/// <summary>
	/// The source audio events play on; made as a child of the manager when none is set.
	/// </summary>
	public static CoreAudioSource DefaultAudioSource
	{
		get
		{
			CoreAudioManager manager = coreInstance;
			if (manager == null)
			{
				return null;
			}
			if (manager.defaultAudioSource == null)
			{
				manager.defaultAudioSource = CreateSource("DefaultAudioSource", manager.transform);
			}
			return manager.defaultAudioSource;
		}
	}

	/// <summary>
	/// A CoreAudioSource object with the engine AudioSource template it copies.
	/// </summary>
	public static CoreAudioSource CreateSource(string inName, Transform inParent)
	{
		GameObject go = new GameObject(inName);
		go.transform.SetParent(inParent, false);
		AudioSource audioSource = go.AddComponent<AudioSource>();
		audioSource.playOnAwake = false;
		return go.AddComponent<CoreAudioSource>();
	}

	public static void LogWithManager(string inMessage)
	{
		CoreAudioManager manager = coreInstance;
		if (manager != null && manager.verbose)
		{
			manager.Log(inMessage);
		}
	}

	#region Sounds
	public static void PlaySound(CoreAudioSource inSource, float inDelay = 0f, CoreAudioSource.OnFinishCallback inOnFinish = null)
	{
		if (inSource == null)
		{
			return;
		}
		inSource.Play(inDelay, string.Empty, string.Empty, string.Empty, CurrentSoundVolume, inOnFinish);
	}

	public static void PlaySound(CoreAudioSource inSource, Vector3 inPosition, float inDelay = 0f)
	{
		if (inSource == null)
		{
			return;
		}
		inSource.PlayAtPosition(inPosition, inDelay);
	}

	/// <summary>
	/// Plays a sound def of the audio chart (AudioManager's def-id sounds).
	/// </summary>
	public static void PlaySound(string inAudioDefID)
	{
		AudioManager manager = AudioManager.instance;
		if (manager != null)
		{
			manager.PlaySound(inAudioDefID, Vector3.zero, null, 0f, false, null, null, true);
		}
	}

	public static void PlaySoundAtVolume(CoreAudioSource inSource, float inVolume)
	{
		if (inSource == null)
		{
			return;
		}
		inSource.Play(0f, string.Empty, string.Empty, string.Empty, inVolume * CurrentSoundVolume, null);
	}

	public static void PlayUISound(CoreAudioSource inSource)
	{
		PlaySound(inSource, 0f, null);
	}

	public static void StopSound(CoreAudioSource inSource)
	{
		if (inSource != null)
		{
			inSource.Stop();
		}
	}

	public static bool IsSoundPlaying(CoreAudioSource inSource, bool inCountPaused = true)
	{
		if (inSource == null)
		{
			return false;
		}
		return inSource.IsPlaying || (inCountPaused && inSource.IsPaused);
	}

	public static void PauseSound(CoreAudioSource inSource)
	{
		if (inSource != null)
		{
			inSource.Pause();
		}
	}

	public static void UnPauseSound(CoreAudioSource inSource)
	{
		if (inSource != null)
		{
			inSource.Resume();
		}
	}

	public static void MuteSound(CoreAudioSource inSource, bool inMute)
	{
		if (inSource != null)
		{
			inSource.Mute(inMute);
		}
	}

	public static void ExecuteEvent(GameObject inParent, CoreAudioEvent inEvent)
	{
		if (inEvent != null)
		{
			inEvent.Execute(inParent);
		}
	}

	public static void PlayFootstepSound(FootstepSoundType inFootType, string inSurfaceType, Vector3 inPosition)
	{
		CoreAudioManager manager = coreInstance;
		if (manager != null && manager.footstepAudio != null)
		{
			manager.footstepAudio.PlayFootstepSound(inFootType, inSurfaceType, inPosition);
		}
	}

	public static void PlayGemTick() { PlaySound(coreInstance != null ? coreInstance.gemTickSound : null); }
	public static void PlayGemTickFinal() { PlaySound(coreInstance != null ? coreInstance.gemTickFinalSound : null); }
	public static void PlayGemTickBonus() { PlaySound(coreInstance != null ? coreInstance.gemTickBonusSound : null); }
	public static void PlayGemTickBonusFinal() { PlaySound(coreInstance != null ? coreInstance.gemTickBonusFinalSound : null); }
	#endregion

	#region Music
	/// <summary>
	/// Cross-fades the scene music to the track at the bundle path.
	/// </summary>
	public static void TransitionMusic(string inMusicPath, string inMixer, string inMixerGroup)
	{
		CoreSceneMusic music = UnityEngine.Object.FindObjectOfType<CoreSceneMusic>();
		if (music == null)
		{
			LogWithManager("No scene music to transition to " + inMusicPath);
			return;
		}
		music.TransitionTo(inMusicPath, inMixer, inMixerGroup);
	}

	public static void StopMusic()
	{
		CoreSceneMusic.Stop();
	}
	#endregion

	#region Mixers
	/// <summary>
	/// Loads the mixer by name (once) and hands back it and its group of the given name; a source
	/// that names no mixer gets the default mixer.
	/// </summary>
	public static IEnumerator GetMixer(string inMixerName, string inMixerGroupName, GameObject inOwner, Action<AudioMixer> inMixerResult, Action<AudioMixerGroup> inGroupResult)
	{
		AudioMixer mixer = null;
		yield return GCR.instance.StartCoroutine(LoadMixer(inMixerName, inOwner, loaded => mixer = loaded));
		AudioMixerGroup group = null;
		if (mixer != null)
		{
			AudioMixerGroup[] groups = mixer.FindMatchingGroups(inMixerGroupName);
			group = groups != null && groups.Length > 0 ? groups[0] : null;
		}
		if (inMixerResult != null)
		{
			inMixerResult(mixer);
		}
		if (inGroupResult != null)
		{
			inGroupResult(group);
		}
	}

	public static IEnumerator ResolveMixerSnapshot(string inMixerName, string inSnapshotName, GameObject inOwner, Action<AudioMixerSnapshot> inResult)
	{
		AudioMixer mixer = null;
		yield return GCR.instance.StartCoroutine(LoadMixer(inMixerName, inOwner, loaded => mixer = loaded));
		AudioMixerSnapshot snapshot = mixer != null && !string.IsNullOrEmpty(inSnapshotName) ? mixer.FindSnapshot(inSnapshotName) : null;
		if (inResult != null)
		{
			inResult(snapshot);
		}
	}

	private static IEnumerator LoadMixer(string inMixerName, GameObject inOwner, Action<AudioMixer> inResult)
	{
		CoreAudioManager manager = coreInstance;
		if (manager == null)
		{
			inResult(null);
			yield break;
		}
		if (string.IsNullOrEmpty(inMixerName))
		{
			inMixerName = manager.defaultMixerName;
		}
		AudioMixer mixer;
		if (!manager._mixers.TryGetValue(inMixerName, out mixer) || mixer == null)
		{
			mixer = null;
			CoreObjectCacheManager cache = CoreObjectCacheManager.coreInstance;
			if (cache != null)
			{
				yield return GCR.instance.StartCoroutine(cache.GetCachedObject<AudioMixer>(manager.mixerBundleRoot + inMixerName, manager.gameObject, BundleLoadType.GlobalAsset, BundleQueue.Default, loaded => mixer = loaded));
			}
			if (mixer != null)
			{
				mixer.name = inMixerName;
				manager._mixers[inMixerName] = mixer;
			}
		}
		inResult(mixer);
	}
	#endregion
}
