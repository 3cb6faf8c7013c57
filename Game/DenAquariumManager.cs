/*
 * Scene component that publishes itself as the static instance in MAwake, so the last one awakened
 * wins. It holds three inspector-assigned tiers of fish path points, each pairing a GameObject
 * with an EFishSize, and exposes a list of spawned fish.
 */
using UnityEngine;
using System.Collections.Generic;

[ManagedBehaviourManager("DenManager")]
public class DenAquariumManager : ManagedBehaviour
{
	
	// Singleton -----------------------
	
	private static DenAquariumManager _instance = null;
	public static DenAquariumManager instance { get { return _instance; } }

	
	public enum EFishSize
	{
		SMALL = 0,
		MEDIUM = 1,
		LARGE = 2,
		/// <summary>
		/// Equals the number of sizes listed above it.
		/// </summary>
		MAX_COUNT = 3
	}


	[System.Serializable]
	public class FishPathPoint
	{
		public GameObject point;
		
		public EFishSize fishSize;
	}

	public FishPathPoint[] fishPathPointsTier1;
	public FishPathPoint[] fishPathPointsTier2;
	public FishPathPoint[] fishPathPointsTier3;
	
	List<GameObject> 	_spawnedFish = new List<GameObject>();
	public List<GameObject> spawnedFish { get { return _spawnedFish; } }
	
	public override void MAwake()
	{
		base.MAwake();

		_instance = this;
	}

}
