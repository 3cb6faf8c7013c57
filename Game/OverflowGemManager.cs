/*
 * Keeps a fixed pool of gem objects built at Start, cycling through the prefabs (poolSize 5 with 2
 * prefabs gives 0,1,0,1,0). SpawnGem reuses slots round-robin, so the oldest gem is taken over
 * once all are in use, and HideGems deactivates the whole pool; it needs poolSize above 0 and at
 * least one prefab.
 */
using UnityEngine;

public class OverflowGemManager : MonoBehaviour
{
	public GameObject[] gemPrefabs;
	public int poolSize;

	GameObject[] _gemPool;
	int _poolIndex = 0;

	void Start()
	{
		_gemPool = new GameObject[poolSize];
		for ( int i = 0; i < poolSize; i++ )
		{
			// Create pool
			_gemPool[i] = GameObject.Instantiate( gemPrefabs[i % gemPrefabs.Length] );
			_gemPool[i].transform.parent = transform;
			_gemPool[i].transform.localPosition = Vector3.zero;
			
			_gemPool[i].SetActive( false );
		}

		_poolIndex = 0;
	}

	public GameObject SpawnGem(Vector3 inPosition)
	{
		GameObject nextGem = _gemPool[_poolIndex];
		_poolIndex = ( _poolIndex + 1 ) % _gemPool.Length;
		// Deactivating first makes a gem that is still showing run its enable-time behaviour
		// again, and the tweens are rewound so each spawn replays from the start.
		nextGem.SetActive( false );
		nextGem.transform.position = inPosition;
		nextGem.SetActive( true );
		
		var uiTweenerList = nextGem.GetComponentsInChildren<UITweener>();
		for ( int i = 0; i < uiTweenerList.Length; i++ )
		{
			uiTweenerList[i].enabled = true;
			uiTweenerList[i].ResetToBeginning();
			uiTweenerList[i].PlayForward();
		}

		return nextGem;
	}

	public void HideGems()
	{
		for(int i = 0; i < _gemPool.Length; ++i)
		{
			_gemPool[i].SetActive( false );
		}
	}
}
