/*
 * Plays sound and music defs looked up by def id. PlaySound checks the def's rate and instance
 * limits, picks a clip path, sets up an AudioSource and a RuntimeAudioObject, and starts the
 * LoadAndPlay coroutine. That coroutine loads the clip through the object cache and plays it
 * unless the object was stopped in the meantime. RuntimeAudioObject reports back through
 * OnAudioObjectFinished, which drops it from _activeAudioObjects and lowers the def's
 * runtimeInstanceCount. That count and runtimeLastPlayedTime live on the shared def, so the limits
 * apply across every caller. PlayMusic resumes a music object already playing the same def, or
 * else fades out all other music before starting the new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The older audio API by chart def id, kept on the audio manager: a sound def (AudioChartData)
/// picks one of its clips (AudioClipChartData, by bundle path) and plays it on a new engine
/// AudioSource object (RuntimeAudioObject) that goes away when the clip ends; a music def
/// (AudioMusicChartData) loops on a RuntimeMusicObject. AJPWAudioManager derives from it.
/// </summary>
public class AudioManager : CoreAudioManager
{
	/// <summary>
	/// Music PlayDefaultLevelMusic goes back to (a music def id).
	/// </summary>
	public string defaultLevelMusicDefID = string.Empty;

	/// <summary>
	/// Sounds started by PlaySound and not yet reported finished. Entries can turn null once Unity
	/// destroys their object, so readers skip or purge nulls.
	/// </summary>
	private readonly List<RuntimeAudioObject> _activeAudioObjects = new List<RuntimeAudioObject>();
	/// <summary>
	/// Music objects not yet stopped. GetActiveMusicObjectsWithDefID purges null and stopped
	/// entries before each lookup.
	/// </summary>
	private readonly List<RuntimeMusicObject> _activeMusicObjects = new List<RuntimeMusicObject>();

	/// <summary>
	/// Hides the base instance with the AudioManager-typed singleton, so callers reach the sound
	/// and music API without a cast.
	/// </summary>
	public new static AudioManager instance
	{
		get { return SingletonManagerBase<AudioManager>.instance; }
	}

	#region Sounds
	/// <summary>
	/// Returns null when the def is missing, is throttled, is over its instance count in
	/// DontPlayWhenOverCount mode, or has no clip. Otherwise it returns the object at once, before
	/// the clip has loaded. When inCloneCustomAudioSource is false it plays on the given source's
	/// own object; when true, or with no source, it builds a new object under inParent, or under
	/// this manager when inParent is null.
	/// </summary>
	public RuntimeAudioObject PlaySound(string inDefID, Vector3 inPosition = new Vector3(), Transform inParent = null, float inDelay = 0f, bool inUsePosition = true, AudioSource inCustomAudioSource = null, Action<RuntimeAudioObject> inOnFinish = null, bool inCloneCustomAudioSource = true)
	{
		AudioDef def = AudioChartData.GetDefWithDefID(inDefID, true);
		if (def == null)
		{
			LogError("No audio def " + inDefID);
			return null;
		}
		// Purges destroyed objects first, so the instance-limit count below sees only live sounds.
		_activeAudioObjects.RemoveAll(o => o == null);

		float now = Time.time;
		// Throttles replays: while another instance is counted, a replay inside minTimeBetweenPlay
		// is dropped. Example: minTimeBetweenPlay 0.2, last play at 10.0, now 10.1 and one
		// instance live gives 0.1 < 0.2, so it returns null. A last-played time of 0 counts as
		// never played.
		if (def.runtimeInstanceCount > 0 && def.runtimeLastPlayedTime > 0f && now - def.runtimeLastPlayedTime < def.minTimeBetweenPlay)
		{
			return null;
		}
		// AlwaysPlay ignores maxInstanceCount. In any other mode, once the count is reached,
		// DontPlayWhenOverCount drops the new sound, and the remaining modes stop playing[0], the
		// earliest one still tracked, to make room.
		if (def.maxInstanceCount > 0 && def.instanceLimitMode != AudioInstanceLimitMode.AlwaysPlay)
		{
			List<RuntimeAudioObject> playing = GetActiveAudioObjectsWithDefID(inDefID);
			if (playing.Count >= def.maxInstanceCount)
			{
				if (def.instanceLimitMode == AudioInstanceLimitMode.DontPlayWhenOverCount)
				{
					return null;
				}
				playing[0].Stop(false);
			}
		}

		string clipPath = PickClipPath(def);
		if (clipPath == null)
		{
			LogError("Audio def " + inDefID + " has no clip");
			return null;
		}

		GameObject go;
		AudioSource source;
		// Without cloning, the caller's own object and source are reused, so their parent and
		// position are left as they are.
		if (inCustomAudioSource != null && !inCloneCustomAudioSource)
		{
			go = inCustomAudioSource.gameObject;
			source = inCustomAudioSource;
		}
		else
		{
			go = inCustomAudioSource != null ? UnityEngine.Object.Instantiate(inCustomAudioSource.gameObject) : new GameObject();
			go.name = "Audio_" + inDefID;
			source = go.GetComponent<AudioSource>();
			if (source == null)
			{
				source = go.AddComponent<AudioSource>();
			}
			// SetParent with false keeps the local values; the world position is then set only
			// when inUsePosition is true.
			go.transform.SetParent(inParent != null ? inParent : transform, false);
			if (inUsePosition)
			{
				go.transform.position = inPosition;
			}
		}
		source.playOnAwake = false;
		source.loop = def.looping;
		// Volume is the def volume times its category volume (1 without a category) times
		// SoundVolume; for example 0.8 × 0.5 × 1 = 0.4.
		float categoryVolume = def.runtimeCategoryDef != null ? def.runtimeCategoryDef.volume : 1f;
		source.volume = def.volume * categoryVolume * SoundVolume;

		RuntimeAudioObject audioObject = go.GetComponent<RuntimeAudioObject>();
		if (audioObject == null)
		{
			audioObject = go.AddComponent<RuntimeAudioObject>();
		}
		// The last argument is true only when go is not the caller's custom source object, that
		// is, when the object was made here.
		audioObject.Setup(def, source, inOnFinish, go != (inCustomAudioSource != null ? inCustomAudioSource.gameObject : null));
		_activeAudioObjects.Add(audioObject);
		// The instance is counted and stamped before the clip loads, so a second PlaySound in the
		// same frame already sees it for throttling and limits.
		def.runtimeInstanceCount++;
		def.runtimeLastPlayedTime = now;

		// The def's own delay is added to the caller's delay.
		StartCoroutine(LoadAndPlay(clipPath, go, source, inDelay + def.delay, audioObject));
		return audioObject;
	}

	/// <summary>
	/// Picks a clip id from the def's non-empty clipDefIDs and records its index on the def.
	/// Sequence steps on from the last index (with 3 clips and last index 2 it gives 0).
	/// SequenceRandomStart picks at random while the last index is below 0, then steps on. Any
	/// other mode picks at random and, with more than one clip, steps past a repeat of the last
	/// index.
	/// </summary>
	private static string PickClipPath(AudioDef inDef)
	{
		List<string> clips = new List<string>();
		for (int i = 0; i < inDef.clipDefIDs.Count; i++)
		{
			if (!string.IsNullOrEmpty(inDef.clipDefIDs[i]))
			{
				clips.Add(inDef.clipDefIDs[i]);
			}
		}
		if (clips.Count == 0)
		{
			return null;
		}
		int index;
		switch (inDef.randomMode)
		{
			case AudioRandomMode.Sequence:
				// Indexes count only the non-empty entries, so blank ids in clipDefIDs do not
				// shift the order.
				index = (inDef.runtimeLastPlayedClipIndex + 1) % clips.Count;
				break;
			case AudioRandomMode.SequenceRandomStart:
				index = inDef.runtimeLastPlayedClipIndex < 0 ? UnityEngine.Random.Range(0, clips.Count) : (inDef.runtimeLastPlayedClipIndex + 1) % clips.Count;
				break;
			default:
				index = UnityEngine.Random.Range(0, clips.Count);
				if (clips.Count > 1 && index == inDef.runtimeLastPlayedClipIndex)
				{
					index = (index + 1) % clips.Count;
				}
				break;
		}
		inDef.runtimeLastPlayedClipIndex = index;
		AudioClipDef clipDef = AudioClipChartData.GetDefWithDefID(clips[index], true);
		// An id with no clip def falls back to the bundle root plus the id as the path.
		return clipDef != null ? clipDef.fullBundleID : AudioClipChartData.instance.BundleRoot + clips[index];
	}

	/// <summary>
	/// Checks the source and object again after the load, since either may have been destroyed or
	/// stopped while the clip was loading. MarkStarted runs only once playback has been scheduled.
	/// </summary>
	private IEnumerator LoadAndPlay(string inClipPath, GameObject inOwner, AudioSource inSource, float inDelay, RuntimeAudioObject inAudioObject)
	{
		AudioClip clip = null;
		yield return StartCoroutine(LoadClip(inClipPath, inOwner, loaded => clip = loaded));
		if (inSource == null || inAudioObject == null || inAudioObject.IsStopped)
		{
			yield break;
		}
		inSource.clip = clip;
		if (inDelay > 0f)
		{
			inSource.PlayDelayed(inDelay);
		}
		else
		{
			inSource.Play();
		}
		inAudioObject.MarkStarted();
	}

	/// <summary>
	/// Hands null to inResult when there is no object cache, so callers go on with a null clip.
	/// Otherwise the cache call, keyed by path and tied to inOwner, delivers the clip.
	/// </summary>
	private IEnumerator LoadClip(string inClipPath, GameObject inOwner, Action<AudioClip> inResult)
	{
		CoreObjectCacheManager cache = CoreObjectCacheManager.coreInstance;
		if (cache == null)
		{
			inResult(null);
			yield break;
		}
		yield return StartCoroutine(cache.GetCachedObject<AudioClip>(inClipPath, inOwner, BundleLoadType.LoadAsset, BundleQueue.Default, inResult));
	}

	/// <summary>
	/// Called back by RuntimeAudioObject. The count is kept from going below 0.
	/// </summary>
	internal void OnAudioObjectFinished(RuntimeAudioObject inObject)
	{
		_activeAudioObjects.Remove(inObject);
		if (inObject.audioDef != null && inObject.audioDef.runtimeInstanceCount > 0)
		{
			inObject.audioDef.runtimeInstanceCount--;
		}
	}

	/// <summary>
	/// Returns a new list in start order, so index 0 is the earliest sound still tracked.
	/// </summary>
	public List<RuntimeAudioObject> GetActiveAudioObjectsWithDefID(string inDefID)
	{
		List<RuntimeAudioObject> result = new List<RuntimeAudioObject>();
		for (int i = 0; i < _activeAudioObjects.Count; i++)
		{
			RuntimeAudioObject o = _activeAudioObjects[i];
			if (o != null && o.audioDef != null && o.audioDef.defID == inDefID)
			{
				result.Add(o);
			}
		}
		return result;
	}

	public void KillOldestActiveAudioObjectWithDefID(string inDefID)
	{
		List<RuntimeAudioObject> playing = GetActiveAudioObjectsWithDefID(inDefID);
		if (playing.Count > 0)
		{
			playing[0].Stop(false);
		}
	}

	public void KillAllActiveAudioObjects()
	{
		// Stops a copy of the list, so changes to the live list during Stop do not disturb the
		// loop; the live list is then cleared.
		List<RuntimeAudioObject> all = new List<RuntimeAudioObject>(_activeAudioObjects);
		for (int i = 0; i < all.Count; i++)
		{
			if (all[i] != null)
			{
				all[i].Stop(false);
			}
		}
		_activeAudioObjects.Clear();
	}
	#endregion

	#region Music
	/// <summary>
	/// Starts the music def (looping) and fades out the music playing so far.
	/// </summary>
	public RuntimeMusicObject PlayMusic(string inDefID, float inFadeInTime = -1f)
	{
		AudioMusicDef def = AudioMusicChartData.GetDefWithDefID(inDefID, true);
		if (def == null)
		{
			LogError("No music def " + inDefID);
			return null;
		}
		// A def that is already playing is resumed and returned rather than started again, so
		// nothing fades.
		List<RuntimeMusicObject> same = GetActiveMusicObjectsWithDefID(inDefID);
		if (same.Count > 0)
		{
			same[0].Resume();
			return same[0];
		}
		// All other music fades out before the new object is built.
		KillAllActiveMusicObjects(true);

		GameObject go = new GameObject("Music_" + inDefID);
		go.transform.SetParent(transform, false);
		AudioSource source = go.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.loop = true;
		RuntimeMusicObject music = go.AddComponent<RuntimeMusicObject>();
		// A negative inFadeInTime (the default) uses the def's fadeInTime. The volume is the def
		// volume times MusicVolume.
		music.Setup(def, source, def.volume * MusicVolume, inFadeInTime >= 0f ? inFadeInTime : def.fadeInTime);
		_activeMusicObjects.Add(music);
		StartCoroutine(LoadAndPlayMusic(def.fullBundleID, go, music));
		return music;
	}

	/// <summary>
	/// Begin runs only if the music was not stopped during the load. A missing cache still passes a
	/// null clip to Begin.
	/// </summary>
	private IEnumerator LoadAndPlayMusic(string inPath, GameObject inOwner, RuntimeMusicObject inMusic)
	{
		AudioClip clip = null;
		yield return StartCoroutine(LoadClip(inPath, inOwner, loaded => clip = loaded));
		if (inMusic != null && !inMusic.IsStopped)
		{
			inMusic.Begin(clip);
		}
	}

	public List<RuntimeMusicObject> GetActiveMusicObjectsWithDefID(string inDefID)
	{
		// Stopped objects are dropped here; apart from KillAllActiveMusicObjects, this is how the
		// list loses entries.
		_activeMusicObjects.RemoveAll(o => o == null || o.IsStopped);
		return _activeMusicObjects.FindAll(o => o.musicDef != null && o.musicDef.defID == inDefID);
	}

	public void KillAllActiveMusicObjects(bool inFade = false)
	{
		List<RuntimeMusicObject> all = new List<RuntimeMusicObject>(_activeMusicObjects);
		for (int i = 0; i < all.Count; i++)
		{
			if (all[i] != null)
			{
				all[i].Stop(inFade);
			}
		}
		_activeMusicObjects.Clear();
	}

	public void PauseMusicWithDefID(string inDefID)
	{
		List<RuntimeMusicObject> music = GetActiveMusicObjectsWithDefID(inDefID);
		for (int i = 0; i < music.Count; i++)
		{
			music[i].Pause();
		}
	}

	/// <summary>
	/// With nothing of that def active, it starts the def fresh through PlayMusic, which fades out
	/// any other music.
	/// </summary>
	public void ResumeMusicWithDefID(string inDefID)
	{
		List<RuntimeMusicObject> music = GetActiveMusicObjectsWithDefID(inDefID);
		if (music.Count == 0)
		{
			PlayMusic(inDefID);
			return;
		}
		for (int i = 0; i < music.Count; i++)
		{
			music[i].Resume();
		}
	}

	/// <summary>
	/// An invalid defaultLevelMusicDefID fades out all music instead.
	/// </summary>
	public void PlayDefaultLevelMusic()
	{
		if (BaseDef.isValidDefID(defaultLevelMusicDefID))
		{
			PlayMusic(defaultLevelMusicDefID);
		}
		else
		{
			KillAllActiveMusicObjects(true);
		}
	}
	#endregion
}
