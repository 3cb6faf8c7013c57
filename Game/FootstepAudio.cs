/*
 * Plays footstep sounds through one audio source and routes it to the mixer group of the surface
 * underfoot. InitializeAudioForScene copies in the sound groups whose collision name matches a
 * collider in the scene. PlayFootstepSound looks up those copies, sets the source's mixer names,
 * moves it to the step position and plays it. MUpdate counts down the delay that throttles steps.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// FootstepAudio component
/// </summary>
[ManagedBehaviourManagerAttribute("CoreAudioManager")]
[AddComponentMenu("Audio/FootstepAudio")]
public class FootstepAudio : ManagedBehaviour
{
	public CoreAudioSource myCoreAudioSource;
	[SerializeField]
	public UnityEngine.Audio.AudioMixerGroup defaultMixerGroup;
	public FootstepSoundGroup[]	soundGroups;
	private CoreAudioRandom		_randomSound;
	private float				_delayTimeCur;           // Time delay before next loop
	public float				MinTimeBetweenSteps = 0.1f;	
	
	
	// All the material sounds in the scene
	private List<FootstepSoundGroup> _soundGroupInstances = new List<FootstepSoundGroup>();
	/// <summary>
	/// Surface whose routing is currently applied; it starts empty, so the first step on a
	/// non-empty surface triggers a lookup.
	/// </summary>
	private string _lastSurfaceType = string.Empty; 
	
	public void PlayFootstepSound(FootstepSoundType inFootType, string inSurfaceType, Vector3 inPosition)
	{
		// Steps inside the delay window are dropped, not queued: with MinTimeBetweenSteps at 0.1
		// and 60 fps, steps over roughly the next six frames are ignored.
		if(_delayTimeCur > 0.0f)
		{
			return;
		}
		
		_delayTimeCur = MinTimeBetweenSteps;
		
		// Routing only changes when the surface changes, so a new foot type on the same surface
		// keeps the previous mixer group.
		if(inSurfaceType != _lastSurfaceType)
		{
			//See if we have the material in our arrays
			for(int count = 0; count < _soundGroupInstances.Count; count++)
			{
				FootstepSoundGroup currGroup = _soundGroupInstances[count];
				// Group names are lowercased but inSurfaceType is compared as given, so it must
				// already be lowercase to match; the first matching group wins.
				if(currGroup.CollisionName.ToLower() == inSurfaceType)
				{
					FootstepSound currSound = currGroup.GetFootstepSound(inFootType);
					if(currSound != null)
					{
						if(currSound.myMixerGroup != null)
						{
							myCoreAudioSource.outputAudioMixerGroupName = currSound.myMixerGroup.name;
							myCoreAudioSource.audioMixerName = currSound.myMixerGroup.audioMixer.name;
						}
						else
						{
							CoreAudioManager.LogWithManager("Footstep group" + currGroup.name + " does not have a mixerGroup assigned for " + inFootType.ToString());
							
							if(defaultMixerGroup != null)
							{
								myCoreAudioSource.outputAudioMixerGroupName = defaultMixerGroup.name;
								myCoreAudioSource.audioMixerName = defaultMixerGroup.audioMixer.name;
							}
							else
							{
								CoreAudioManager.LogWithManager("FootstepAudio " + this.name + " does not have a default mixerGroup assigned.");
							}
						}
					}
					else
					{
						CoreAudioManager.LogWithManager("Footstep group" + currGroup.name + " contains a null entry for foot type " + inFootType.ToString());
					}
					break;
				}
			}
			
			// Recorded even when no group matched, so an unknown surface is not searched again
			// until the surface changes.
			_lastSurfaceType = inSurfaceType;	
		}
		
		Play(inPosition);
	}
	
	public override void MUpdate ()
	{
		base.MUpdate();
		if(_delayTimeCur > 0.0f)
		{
			_delayTimeCur -= Time.deltaTime;
		}	
	}

	
	public void InitializeAudioForScene()
	{
		List<string> matsInScene = GetCollisionNamesInScene();
		
		_soundGroupInstances.Clear();
		foreach(FootstepSoundGroup group in soundGroups)
		{
			if(group != null)
			{
				// Only groups used in the scene are instantiated; each call clears and rebuilds
				// the list.
				if(matsInScene.Contains(group.CollisionName.ToLower()))
				{
					FootstepSoundGroup instance = GameObject.Instantiate(group) as FootstepSoundGroup;
					_soundGroupInstances.Add(instance);
				}
			}
		}
	}
	
	private CoreAudioRandom MyRandomSound
	{
		get 
		{
			// Looked up lazily and cached; retried on each access while still null.
			if(_randomSound == null && myCoreAudioSource != null)
			{
				_randomSound = myCoreAudioSource.GetComponent<CoreAudioRandom>();
			}
			
			return _randomSound;
		}
	}
	
	private void Play(Vector3 inPos)
	{
		if(myCoreAudioSource != null)
		{
			myCoreAudioSource.transform.position = inPos;			
			myCoreAudioSource.Play();		
		}	
	}
	
	//This function looks through all the colliders in our scene, and 
	//creates a list of which collision names are used.  
	private List<string> GetCollisionNamesInScene()
	{
		Object[] colliders = GameObject.FindObjectsOfType(typeof(Collider));
		
		List<string> collisionNamesInScene = new List<string>();
		
		foreach(Object item in colliders)
		{
			// Example: a collider named "Collision_Grass" yields "grass". Every "collision_"
			// substring is removed, and the list may hold duplicates.
			string col = item.name.ToLower();
			if(col.Contains("collision_"))
			{
				collisionNamesInScene.Add(col.Replace("collision_", string.Empty));
			}
		}
		return collisionNamesInScene;
	}
	
}


[AddComponentMenu("Audio/FootstepSoundGroup")]
public class FootstepSoundGroup : MonoBehaviour
{
	public string CollisionName;
	
	private FootstepSound _defaultSound;
	
	public List<FootstepSound> sounds = new List<FootstepSound>() ;
	
	private FootstepSound DefaultSound
	{
		get
		{
			// Caches the first entry typed None; if there is none, the search repeats on every
			// access.
			if(_defaultSound == null)
			{
				foreach(FootstepSound currSound in sounds)
				{
					if(currSound.footstepType == FootstepSoundType.None)
					{
						_defaultSound = currSound;
						break;
					}
				}
			}
			return _defaultSound;
		}
	}
	
	public FootstepSound GetFootstepSound(FootstepSoundType inType)
	{
		// Returns null for a None request or an unlisted type; a matching entry without clips
		// falls back to DefaultSound, which may itself be null.
		if(inType != FootstepSoundType.None)
		{
			for(int count = 0; count < sounds.Count; count++)
			{
				FootstepSound currFootSound = sounds[count];
				if(currFootSound.footstepType == inType)
				{
					if(currFootSound.myClips.Count > 0)
					{
						return currFootSound;				
					}
					else
					{
						return DefaultSound;
					}
				}
			}
		}

		return null;
	}
}




[System.Serializable]
public class FootstepSound
{
	public string footstepTypeName;	
	public UnityEngine.Audio.AudioMixerGroup myMixerGroup;
	public FootstepSoundType footstepType;
	public List<AudioClip> myClips = new List<AudioClip>();
}
