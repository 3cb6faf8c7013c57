/*
 * Keeps cached GameObjects under one hidden root that persists across scene loads, sorted into
 * groups by CacheGroup and keyed by hash strings. Callers store an object with
 * SetInstanceWithHash. They then either take an active clone with GetNewInstanceWithHash, or
 * borrow the shared object with GetReferenceWithHash and release it with DereferenceWithHash. A
 * hash marked with SetPendingWithHash cannot be evicted until its object is stored or the mark is
 * removed. MUpdate evicts per group: reference groups destroy an unreferenced object once its
 * timer runs out, and other groups drop the oldest object while over maxCount. Init must run
 * first, because it builds the groups that the other methods look up.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class CachedInstanceGroup
{ 
	/// <summary>
	/// Set through the CacheGroup property so that the serialized editorGroupName stays in step
	/// with it.
	/// </summary>
	[NonSerialized]
	public CacheGroup cacheGroup;
	public CacheGroup CacheGroup
    {
        get
        {
            return cacheGroup;
        }
        set
        { 
            cacheGroup = value;
            editorGroupName = value.ToString();
        }
    }
	
	/// <summary>
	/// Serialized copy of the group's enum name, written only by the CacheGroup setter.
	/// </summary>
	public string editorGroupName = string.Empty;
	
	/// <summary>
	/// Parent for this group's cached objects; Init places it under the manager's inactive root.
	/// </summary>
	public Transform transform;
	/// <summary>
	/// Chooses eviction in MUpdate: true evicts by reference count and timeout, false by maxCount.
	/// </summary>
	public bool useReferences;
	/// <summary>
	/// Seconds an unreferenced, non-pending instance survives in a reference group; copied into the
	/// instance's timer on store and on every lookup.
	/// </summary>
	public float timeout;
	public int maxCount = 10;
	/// <summary>
	/// Hashes still being produced; a pending hash blocks eviction of a matching instance in both
	/// eviction modes.
	/// </summary>
	public List<string> pendingHashes = new List<string>();
	/// <summary>
	/// Order matters: count-based eviction removes index 0, the oldest stored entry.
	/// </summary>
	public List<CachedInstance> instances  = new List<CachedInstance>();
}

[Serializable]
public class CachedInstance
{
	public GameObject gameObject;
	public string hash = string.Empty;
	/// <summary>
	/// Counts down only while references is empty and the hash is not pending.
	/// </summary>
	public float timer;
	/// <summary>
	/// Objects currently borrowing gameObject; entries Unity has destroyed compare equal to null
	/// and are purged in MUpdate.
	/// </summary>
	public List<GameObject> references = new List<GameObject>();
}

public class CacheManager : SingletonManagerBase<CacheManager>
{
		
	[NonSerialized]
	private static GameObject _cacheGroupGameObject;
	/// <summary>
	/// Lazily recreates the root if it was destroyed, so groups always have a parent.
	/// </summary>
	public static GameObject CacheGroupGameObject
	{
		get
		{
			// Recreate the manager gameobject if destroyed.
			if ( _cacheGroupGameObject == null )
			{
				// Create parent game object.
				CreateCacheGroupGameObject();
			}
			
			return _cacheGroupGameObject;
		}
	}
	
	/// <summary>
	/// Replaces any existing root with a fresh inactive one that persists across scene loads, so
	/// cached children are inactive in the hierarchy.
	/// </summary>
	private static void CreateCacheGroupGameObject()
	{
		if ( _cacheGroupGameObject != null )
			Destroy(_cacheGroupGameObject);
		
		_cacheGroupGameObject = new GameObject("CacheManagerGroup");
		_cacheGroupGameObject.AddComponent<CoreDoNotDestroyOnLoad>();
		
		_cacheGroupGameObject.transform.localPosition = Vector3.zero;
		_cacheGroupGameObject.transform.localRotation = Quaternion.identity;
		_cacheGroupGameObject.transform.localScale = Vector3.one;
		_cacheGroupGameObject.gameObject.SetActive(false);
	}
	
	public List<CachedInstanceGroup> _cachedInstanceGroups = new List<CachedInstanceGroup>();

	/// <summary>
	/// Destroying the root also destroys every cached object under it; the lists are emptied and
	/// Init rebuilds the groups.
	/// </summary>
	public void ClearCache()
	{
		if ( _cacheGroupGameObject != null )
			Destroy (_cacheGroupGameObject);
		
		for ( int i=0; i<_cachedInstanceGroups.Count; i++ )
		{
			_cachedInstanceGroups[i].instances.Clear();
			_cachedInstanceGroups[i].pendingHashes.Clear();
		}
		
		Init();
	}

	public override void Init()
	{
		
		CreateCacheGroupGameObject();
		
		// Replaces the whole group list. The animation group keeps the default maxCount of 10, but
		// because useReferences is set it is evicted by its 1-second timeout instead.
		_cachedInstanceGroups = new List<CachedInstanceGroup>
		{
			new CachedInstanceGroup()
			{
				CacheGroup = CacheGroup.Default,
				maxCount = 20
			},
			new CachedInstanceGroup()
			{
				CacheGroup = CacheGroup.ActorMesh,
				maxCount = 10
			},
			new CachedInstanceGroup()
			{
				CacheGroup = CacheGroup.ActorAnimationGroup,
				useReferences = true,
				timeout = 1
				
			}
		};

		for ( int i=0; i<_cachedInstanceGroups.Count; i++ )
		{
			_cachedInstanceGroups[i].transform = new GameObject(_cachedInstanceGroups[i].cacheGroup.ToString()).transform;
			// Parent to the manager to keep the hierarchy clean.
			_cachedInstanceGroups[i].transform.SetParent(CacheGroupGameObject.transform, false);
		}
	}

	private CachedInstanceGroup GetCachedInstanceGroup(CacheGroup inGroup)
	{
		for (int i=0; i<_cachedInstanceGroups.Count; i++)
		{
			if ( _cachedInstanceGroups[i].cacheGroup == inGroup )
				return _cachedInstanceGroups[i];
		}
		
		return null;
	}
	
	private CachedInstance GetCachedInstanceWithHash(CacheGroup inGroup, string inHash)
	{
		CachedInstanceGroup group = GetCachedInstanceGroup(inGroup);
		if ( group == null )
			return null;
		
		for ( int i=0; i < group.instances.Count; i++ )
		{
			if ( group.instances[i].hash == inHash )
				return group.instances[i];
		}
		
		return null;
	}
	
	public void SetInstanceWithHash(CacheGroup inGroup, string inHash, GameObject inInstance, bool inClone)
	{
		// The pending mark is dropped even when the hash is already cached and the method returns
		// early.
		RemovePendingWithHash(inGroup, inHash);
		
		CachedInstance cachedInstance = GetCachedInstanceWithHash(inGroup, inHash);
		// An existing entry wins: the new object is not stored, reparented or destroyed, and stays
		// with the caller.
		if ( cachedInstance != null )
			return;
		
		CachedInstanceGroup group = GetCachedInstanceGroup(inGroup);
		
		GameObject newInstance = null;
		// With inClone the caller keeps inInstance and the cache owns a copy; otherwise the cache
		// takes inInstance itself.
		if ( inClone )
		{
			newInstance = (GameObject)Instantiate(inInstance);
		}
		else
		{
			newInstance = inInstance;
		}
		cachedInstance = new CachedInstance
		{
			hash = inHash,
			gameObject = newInstance,
			timer = group.timeout,
		};
		// Appended last, so it is the newest entry for maxCount eviction.
		group.instances.Add(cachedInstance);
		
		// Reparenting under the inactive root deactivates the object in the hierarchy.
		newInstance.transform.parent = group.transform;
		newInstance.name = "Cached_"+inHash;
	}

	public GameObject GetNewInstanceWithHash(CacheGroup inGroup, string inHash)
	{
		CachedInstance cachedInstance = GetCachedInstanceWithHash(inGroup, inHash);
		if ( cachedInstance == null )
			return null;
		
		CachedInstanceGroup group = GetCachedInstanceGroup(inGroup);
		
		cachedInstance.timer = group.timeout;
			
		// The clone has no parent and is activated, so it is live in the scene and belongs to the
		// caller; the cached original stays hidden.
		GameObject newInstance =  (GameObject)Instantiate(cachedInstance.gameObject);
		newInstance.SetActive(true);
		
		return newInstance;
	}
	
	public GameObject GetReferenceWithHash(CacheGroup inGroup, string inHash, GameObject inReference)
	{
		CachedInstance cachedInstance = GetCachedInstanceWithHash(inGroup, inHash);
		if ( cachedInstance == null )
			return null;
		
		CachedInstanceGroup group = GetCachedInstanceGroup(inGroup);

		cachedInstance.timer = group.timeout;
		
		// Each borrower is recorded once, so repeated lookups by the same object need only one
		// dereference.
		if ( !cachedInstance.references.Contains(inReference) )
			cachedInstance.references.Add(inReference);
				
		// Returns the shared cached object itself, still under the hidden root, not a copy.
		return cachedInstance.gameObject;
	}

	
	/// <summary>
	/// Removing the last reference lets MUpdate resume the countdown from the timer's current
	/// value; the timer does not run while references exist. Example: with timer at 1, the object
	/// is destroyed about one second later.
	/// </summary>
	public void DereferenceWithHash(CacheGroup inGroup, string inHash, GameObject inReference)
	{
		CachedInstance cachedInstance = GetCachedInstanceWithHash(inGroup, inHash);
		if ( cachedInstance == null )
			return;
		
		if ( cachedInstance.references.Contains(inReference) )
		{
			cachedInstance.references.Remove(inReference);
		}	
		
	}
	
	/// <summary>
	/// Duplicate marks are ignored, so a single RemovePendingWithHash clears the mark.
	/// </summary>
	public void SetPendingWithHash(CacheGroup inGroup, string inHash)
	{
		CachedInstanceGroup group = GetCachedInstanceGroup(inGroup);
		if ( !group.pendingHashes.Contains(inHash) )
			group.pendingHashes.Add(inHash);
	}
	
	public void RemovePendingWithHash(CacheGroup inGroup, string inHash)
	{
		CachedInstanceGroup group = GetCachedInstanceGroup(inGroup);
		if ( group.pendingHashes.Contains(inHash) )
			group.pendingHashes.Remove(inHash);
	}
	
	public bool IsPendingWithHash(CacheGroup inGroup, string inHash)
	{
		CachedInstanceGroup group = GetCachedInstanceGroup(inGroup);
		
		return group.pendingHashes.Contains(inHash);
	}
	
	public override void MUpdate ()
	{
		// Clean up unused instances.
		for ( int i=0; i<_cachedInstanceGroups.Count; i++ )
		{
			CachedInstanceGroup group = _cachedInstanceGroups[i];
			
			if ( group.useReferences )
			{
				for ( int j=0; j<group.instances.Count; j++ )
				{
					CachedInstance instance = group.instances[j];
					
					// Only unreferenced, non-pending instances count down; reaching zero destroys
					// and removes them.
					if (instance.references.Count == 0 && !group.pendingHashes.Contains(instance.hash))
					{
						if ( instance.timer > 0 )
							instance.timer -= Time.deltaTime;
						
						if ( instance.timer <= 0 ) 
						{
							Destroy(instance.gameObject);
							group.instances.RemoveAt(j);
							// Stepping j back revisits the index that the next instance shifted
							// into.
							j--;
							continue;
						}
					}
					
					// The purge runs after the timer check, so an instance whose last borrower was
					// destroyed starts counting down on the following call.
					for ( int k=0; k<instance.references.Count; k++ )
					{
						// Remove destroyed references.
						if ( instance.references[k] == null )
						{
							instance.references.RemoveAt(k);
							k--;
						}
					}

				}
			}
			else
			{
				// Evicts at most one object per call, the oldest, and none when the oldest is
				// pending, even if newer ones are not. Example: Default with 22 instances needs
				// two calls to get back to 20.
				if ( group.instances.Count > group.maxCount && !group.pendingHashes.Contains(group.instances[0].hash) )
				{
					Destroy (group.instances[0].gameObject);
					group.instances.RemoveAt(0);
				}
			}
		
		}
		}
	
}
