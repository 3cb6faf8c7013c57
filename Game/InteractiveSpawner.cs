/*
 * Spawns copies of prefab at random points inside its trigger BoxCollider, each with a random
 * rotation and uniform scale, parented under a new "InteractiveParent" object and kept in
 * oldest-first order. MStart can fill up to maxSpawns at once. After that, every spawnTime seconds
 * MUpdate may destroy the oldest copy and then spawn another batch of up to spawnSize, never going
 * past maxSpawns.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof(BoxCollider))]
public class InteractiveSpawner : Interactive
{
	public int maxSpawns = 100;
	public int spawnSize = 5;
	public float spawnTime = 2f;
	public bool killOldest = true;
	public Interactive prefab = null;
	public bool spawnAllOnInit = true;
	public bool hitOthers = true;
	
	public float minSpawnScale = 1.0f;
	public float maxSpawnScale = 1.25f;
	
	[Tooltip("Minimum rotation to spawn interactive prefab")]
	public Vector3 minSpawnRotation = new Vector3(0.0f, 0.0f, 0.0f);
	[Tooltip("Maximum rotation to spawn interactive prefab")]
	public Vector3 maxSpawnRotation = new Vector3(360, 360, 360);

	/// <summary>
	/// Oldest first. _index only grows, so each spawned name is unique.
	/// </summary>
	private List<Interactive> _interactives = new List<Interactive>();
	private int _index = 0;
	private GameObject _interactiveParent;
	private float _spawnTimer = 0f;
	private BoxCollider _boxCollider;
	
    public override void MStart() 
    {
        base.MStart();

		_boxCollider = this.gameObject.GetComponent<BoxCollider>();
		_boxCollider.isTrigger = true;
		
		_interactiveParent = new GameObject("InteractiveParent");
		_spawnTimer = spawnTime;
		
		// Physics.IgnoreLayerCollision is a global setting, so this affects every object on that
		// layer, not just this spawner's copies.
		if (!hitOthers)
		{
			int layer = LayerMask.NameToLayer("InteractivePhysObject");
			Physics.IgnoreLayerCollision(layer, layer);
		}
		
		if (spawnAllOnInit)
		{
			// Each call adds up to spawnSize copies. For example, maxSpawns 100 and spawnSize 5
			// take 20 calls.
			while (_interactives.Count < maxSpawns)
			{
				InstanceInteractive();
			}
		}
	}
	
    public override void MUpdate() 
    {
        base.MUpdate();
		
		// If spawnTime is zero or negative, the timer never runs and no timed spawning happens.
		if (_spawnTimer > 0f)
		{
			_spawnTimer -= Time.deltaTime;
			
			if (_spawnTimer <= 0f)
			{
				_spawnTimer = spawnTime;
				
				// At most one copy is removed per tick, and only when more than spawnSize exist.
				// Example: at 100 of 100, one is destroyed and one is spawned, leaving 100.
				DestroyOldest();
				
				InstanceInteractive();
			}
		}
	}
	
	private void DestroyOldest()
	{
		if (killOldest)
		{
			if (_interactives.Count > spawnSize)
			{
				GameObject go = _interactives[0].gameObject;
				Destroy(go);
				_interactives.RemoveAt(0);
			}
		}
	}

	private void InstanceInteractive()
	{
		if (_interactives.Count >= maxSpawns)
		{
			return;	
		}
		
		for (int i = 0; i < spawnSize; i++)
		{
			// A batch can stop partway once the cap is reached.
			if (_interactives.Count >= maxSpawns)
			{
				return;	
			}
			
			Vector3 position = Vector3.zero;
			
			position += SharedUtils.GetRandomPointInBoxCollider(_boxCollider);
			
			float rotationX = SharedUtils.Randomize(minSpawnRotation.x, maxSpawnRotation.x);
			float rotationY = SharedUtils.Randomize(minSpawnRotation.y, maxSpawnRotation.y);
			float rotationZ = SharedUtils.Randomize(minSpawnRotation.z, maxSpawnRotation.z);
			
			Vector3 rotation = Vector3.zero;
			rotation.x = rotationX;
			rotation.y = rotationY;
			rotation.z = rotationZ;
			
			// Spawned with identity rotation. The random Euler angles are applied right after.
			Interactive interactive = SharedUtils.Instance(prefab, position, Quaternion.identity) as Interactive;
			
			interactive.transform.eulerAngles = rotation;
			
			float scale = SharedUtils.Randomize(minSpawnScale, maxSpawnScale);
			interactive.transform.localScale = Vector3.one * scale;
			
			interactive.gameObject.name = "Interactive " + _index;
			interactive.transform.parent = _interactiveParent.transform;
			_interactives.Add(interactive);
			_index++;
		}
	}
}
