using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Pools are keyed by prefab name, so two different prefabs sharing a name share one pool and
/// pooled instances must keep that name for Despawn to find it.
/// </summary>
public class GameObjectPoolManager : MonoBehaviour
{
	[Serializable]
	public class ObjectPool
	{
		public GameObject prefab;
		public int poolSize;
		public bool reparentToPoolManager = true;
		
		/// <summary>
		/// Spawning takes from this queue first-in first-out; an object despawned twice is still
		/// enqueued only once.
		/// </summary>
		public Queue<GameObject> unused;			// Unused instances of the prefab. These can be spawned on demand.
		/// <summary>
		/// Grows whenever a pool instantiates past its size, so a reset returns every instance ever
		/// made, not just the initial count.
		/// </summary>
		public List<GameObject> all;				// All instances regardless of spawn state. Used to reset the pool.
	}
	
	public ObjectPool[] objectsToPool;				// Object pools to create/use.
	/// <summary>
	/// Growth is never trimmed back down, and the grown size is not written back to poolSize, so a
	/// later CreatePool starts at the configured size again.
	/// </summary>
	public bool allowPoolsToGrow = true;			// Allow the object pools to grow past their initial pool size if needed. The gorwth is NOT persistent.
	
	private Dictionary<string, ObjectPool> objectPools;
		

	void Start ()
	{
		InitializePools();	// By default, auto-init the pools at start, so they're ready for spawning.
	}
	
	public void InitializePools()
	{
		// Initialize the pool of objects to manage
		for(int i = 0; i < objectsToPool.Length; i++)
		{
			// Duplicate prefab names in this array are skipped silently, so only the first entry's
			// size and reparent flag take effect.
			CreatePool(objectsToPool[i].prefab, objectsToPool[i].poolSize, objectsToPool[i].reparentToPoolManager);
		}
	}
	
	/// <summary>
	/// Create a new pool using the specified prefab and pool size. This can be called AFTER the manager has been initialized,
	/// for pools beyond the initial set. The graph can grow if allowPoolsToGrow is true.
	/// </summary>
	/// <param name="inPrefab">Prefab to use for the pool.</param>
	/// <param name="inPoolSizse">Pool size to use.</param>
	/// <param name="inReparentToPoolManager">If true, the spawned objects are reparented under the pool manager in the hieararchy.</param>
	public void CreatePool(GameObject inPrefab, int inPoolSizse, bool inReparentToPoolManager)
	{
		// Create the dictionary the first time one of the CreatePool methods is called, if it hasn't already been instantiated.
		if (objectPools == null)
		{                
			objectPools = new Dictionary<string, ObjectPool>();
		}
		
		// The pool is looked up by the prefab's name, not by reference; a null prefab throws here.
		string tPoolName = inPrefab.name;
		if(objectPools.ContainsKey(tPoolName))
		{
			// An existing pool is left untouched, so a second call cannot resize it or change its
			// reparent flag.
			return;
		}
		
		ObjectPool tPool = new ObjectPool();
		tPool.prefab = inPrefab;
		tPool.reparentToPoolManager = inReparentToPoolManager;
		tPool.unused = new Queue<GameObject>();
		tPool.all = new List<GameObject>();
		
		// A size of zero or less makes an empty pool that can only spawn if growth is allowed.
		for(int i = 0; i < inPoolSizse; i++)
		{			
			GameObject tCurrObject = InstantiateForPool(inPrefab, tPool);
			
			tPool.unused.Enqueue(tCurrObject);
		}
		
		objectPools.Add(tPoolName, tPool);
	}
	
	/// <summary>
	/// Check to see if a pool for the gameobject exists in the manager.
	/// </summary>
	/// <param name="inPrefab">Prefab to check the pool for.</param>
	/// <returns>True if a pool exists for the gameobject prefab, false otherwise.</returns>
	public bool HasPool(GameObject inPrefab)
	{
		return HasPool(inPrefab.name);
	}
	
	/// <summary>
	/// Check to see if a pool with the specified name exists in the manager.
	/// </summary>
	/// <param name="name">Pool name.</param>
	/// <returns>True if a pool w/ the specified name exists, false otherwise.</returns>
	public bool HasPool(string name)
	{		
		return (objectPools != null && objectPools.ContainsKey(name));
	}
	
	/// <summary>
	/// Remove a pool from the manager.
	/// </summary>
	/// <param name="inPrefab">Prefab for the pool to remove.</param>
	public void RemovePool(GameObject inPrefab)
	{
		RemovePool(inPrefab.name);
	}
	
	/// <summary>
	/// Remove a pool from the manager.
	/// </summary>
	/// <param name="inPoolName">Name of the pool to remove.</param>
	public void RemovePool(string inPoolName)
	{
		ObjectPool tPool;
		
		// Throws if no pool was ever created, because the dictionary only exists after the first
		// CreatePool.
		if (objectPools.TryGetValue(inPoolName, out tPool))
		{
			// destroy all objects for this pool
			for (int i = 0; i < tPool.all.Count; i++)
			{
				GameObject tCurrObject = tPool.all[i];
				// Destroy is deferred to the end of the frame, so these objects still exist until
				// then.
				Destroy(tCurrObject);
			}
			
			// clear the queue and list of all the objects for this pool and remove it from our dictionary
			tPool.all.Clear();
			tPool.unused.Clear();
			objectPools.Remove(inPoolName);
		}
	}
	
	/// <summary>
	/// Remove all pools from the manager and destroy the objects the manager knows of, regardless of spawn state.
	/// </summary>
	public void RemoveAllPools()
	{
		if (objectPools == null)
			return;
		
		// remove all pools
		foreach (ObjectPool tPool in objectPools.Values)
		{
			// destroy all objects for this pool
			for (int i = 0; i < tPool.all.Count; i++)
			{
				GameObject tCurrObject = tPool.all[i];
				Destroy(tCurrObject);
			}
			
			// clear the queue and list of all the objects for this pool
			tPool.all.Clear();
			tPool.unused.Clear();
		}
		
		// The dictionary is kept but emptied, so CreatePool can add pools again without
		// reallocating it.
		objectPools.Clear();
	}
	
	/// <summary>
	/// Reset a pool. Any spawned objects will be despawned, without regard to their current state.
	/// </summary>
	/// <param name="inPoolPrefab">Prefab for the pool to reset.</param>
	public void ResetPool(GameObject inPoolPrefab)
	{
		ResetPool(inPoolPrefab.name);
	}
	
	/// <summary>
	/// Reset a pool. Any spawned objects will be despawned, without regard to their current state.
	/// </summary>
	/// <param name="inPoolName">Name of the pool to reset.</param>
	public void ResetPool(string inPoolName)
	{
		ObjectPool tPool;
		
		// Throws if called before any pool exists, since the dictionary is still null then.
		if (objectPools.TryGetValue(inPoolName, out tPool))
		{
			// clear the pool of all inactive/unspawned objects
			tPool.unused.Clear();
			
			// iterate all the objects for the poll and despawn them
			foreach (GameObject tCurrObject in tPool.all)
			{
				// re-parent the pooled object to the pool manager object, if specified; then disable it.
				if (tPool.reparentToPoolManager)
				{
					// Reparenting happens before deactivation so despawned objects leave whatever
					// hierarchy they were spawned into.
					tCurrObject.transform.parent = transform;
				}
				
				SetObjectActive(tCurrObject, false, tPool);
				
				// add the object back to the list of unused objects
				tPool.unused.Enqueue(tCurrObject);
			}
		}
	}
	
	/// <summary>
	/// Reset all pools tracked by the manager. Any spawned objects will be despawned, without regard to their current state.
	/// </summary>
	public void ResetAllPools()
	{
		if (objectPools == null)
			return;
		
		// ResetPool only changes the pool's contents, not the dictionary, so iterating the keys
		// here is allowed.
		foreach (string tPoolName in objectPools.Keys)
		{
			ResetPool(tPoolName);
		}
	}
	
	private GameObject InstantiateForPool(GameObject inPrefab, ObjectPool pool)
	{
		GameObject tCurrObject = GameObject.Instantiate(inPrefab) as GameObject;
		// Renaming drops the "(Clone)" suffix so that Despawn(GameObject) can look the pool up by
		// the instance's name.
		tCurrObject.name = inPrefab.name;
		// New instances always start under the manager, even when reparentToPoolManager is false
		// for this pool.
		tCurrObject.transform.parent = transform;
		
		SetObjectActive(tCurrObject, false, pool);
		pool.all.Add(tCurrObject);
		
		return tCurrObject;
	}
	
	/// <summary>
	/// Spawn the specified prefab at the given position and rotation.
	/// </summary>
	/// <param name="inPrefab">Prefab to spawn.</param>
	/// <param name="inPosition">Position to spawn the prefab.</param>
	/// <param name="inRotation">Rotation to spawn the prefab.</param>
	public T Spawn<T>(GameObject inPrefab, Vector3 inPosition, Quaternion inRotation) where T : MonoBehaviour
	{		
		return Spawn<T>(inPrefab.name, inPosition, inRotation);
	}
	
	/// <summary>
	/// Spawn a prefab from the specified pool at a given position and rotation.
	/// </summary>
	/// <param name="inObjectPoolName">Name of the prefab / pool to spawn.</param>
	/// <param name="inPosition">Position to spawn the prefab.</param>
	/// <param name="inRotation">Rotation to spawn the prefab.</param>
	public T Spawn<T>(string inObjectPoolName, Vector3 inPosition, Quaternion inRotation)
	{
		GameObject tSpawned = Spawn(inObjectPoolName, inPosition, inRotation);
		// Returns null when the pool is exhausted and growth is off, or the name is unknown.
		if (tSpawned == null)
			return default(T);
		T tObject = tSpawned.GetComponent<T>();
		return tObject;
	}
	
	/// <summary>
	/// Spawn the specified prefab at the given position and rotation.
	/// </summary>
	/// <param name="inPrefab">Prefab to spawn.</param>
	/// <param name="inPosition">Position to spawn the prefab.</param>
	/// <param name="inRotation">Rotation to spawn the prefab.</param>
	public GameObject Spawn(GameObject inPrefab, Vector3 inPosition, Quaternion inRotation)
	{
		// on null prefabs, spawn nothing
		if (inPrefab == null)
		{            
			return null;
		}
		
		return Spawn(inPrefab.name, inPosition, inRotation);
	}
		
	/// <summary>
	/// Spawn a prefab from the specified pool at a given position and rotation.
	/// </summary>
	/// <param name="inObjectPoolName">Name of the prefab / pool to spawn.</param>
	/// <param name="inPosition">Position to spawn the prefab.</param>
	/// <param name="inRotation">Rotation to spawn the prefab.</param>
	public GameObject Spawn(string inObjectPoolName, Vector3 inPosition, Quaternion inRotation)
	{
		GameObject tToSpawn = null;
		ObjectPool tObjectPool;
		
		// Throws before any pool exists, since the dictionary is created lazily.
		if (objectPools.TryGetValue(inObjectPoolName, out tObjectPool))
		{
			// if we have unused objects, then the pool is large enough; move one of the unused objects to the spawn position
			if (tObjectPool.unused.Count > 0)
			{
				tToSpawn = tObjectPool.unused.Dequeue();
			}
			else if (allowPoolsToGrow)
			{
				// With growth off, an empty pool returns null instead of creating a new instance.
				tToSpawn = InstantiateForPool(tObjectPool.prefab, tObjectPool);
			}
			
			// enable the object and move to the new position, if found
			if (tToSpawn != null)
			{
				// Position and rotation are set while the object is still inactive, so it first
				// appears already in place.
				tToSpawn.transform.position = inPosition;
				tToSpawn.transform.rotation = inRotation;                
				SetObjectActive(tToSpawn, true, tObjectPool);
			}
		}
		else
		{
			return null;
		}
		
		return tToSpawn;
	}
	
	/// <summary>
	/// Despawn the specified object.
	/// </summary>
	/// <param name="inPooledObject">Pooled object to despawn.</param>
	public void Despawn(GameObject inPooledObject)
	{
		if (inPooledObject != null)
		{            
			// Relies on the instance name still matching the prefab name set at instantiation.
			Despawn(inPooledObject.name, inPooledObject);
		}
	}	
	
	/// <summary>
	/// Despawn the specified object.
	/// </summary>
	/// <param name="inPooledObject">Pooled object to despawn.</param>
	public void Despawn(string inPoolName, GameObject inPooledObject)
	{                
		ObjectPool tObjectPool;
		
		if (objectPools.TryGetValue(inPoolName, out tObjectPool))
		{
			// re-parent the pooled object to the pool manager object, if specified; then disable it.
			if (tObjectPool.reparentToPoolManager)
			{
				inPooledObject.transform.parent = transform;
			}
			
			SetObjectActive(inPooledObject, false, tObjectPool);
			
			// add the object back to the list of unused objects
			if (!tObjectPool.unused.Contains(inPooledObject))
			{
				tObjectPool.unused.Enqueue(inPooledObject);
			}
		}
		else
		{
			// Objects with no matching pool are destroyed rather than left active in the scene.
			Destroy(inPooledObject);
			
			return;
		}
	}
	
	private void SetObjectActive(GameObject inObject, bool inActive, ObjectPool inPool)
	{
		CoreSharedUtils.SetActive(inObject, inActive);
	}
}
