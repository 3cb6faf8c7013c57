/*
 * Places bundled prefabs in a scene. Each BundleSpawnObject works under a BundleSpawner parent. In
 * play mode, each object asks its parent whether to spawn, based on the preview flag and the
 * availability of an optional calendar. It then loads the prefab named by its def ID, creates a
 * copy at its own position and removes itself. In the editor, OnDrawGizmos keeps the object's name
 * matched to its def. While preview is on, it also loads local assets as child objects so the
 * scene can be laid out.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

#region Bundle Spawner
public class BundleSpawner : ManagedBehaviour
{
	BundleSpawnObject[] _bundleSpawnObjects = null;
	BundleSpawnObject[] BundleSpawnObjects
	{
		get
		{
			// The child list is only used in the editor; in play mode this always returns null.
			if (Application.isPlaying)
				return null;

			if (_bundleSpawnObjects == null)
				_bundleSpawnObjects = GetComponentsInChildren<BundleSpawnObject>();
			return _bundleSpawnObjects;
		}
	}

	public bool preview = false;

	[RootSelectorAttribute( "Required CalendarRef", "CalendarChartData" )]
	public string calendarID = null;

	public bool ShouldSpawn()
	{
		if (preview)
			return true;

		bool result = true;

		// An empty calendar ID, or one that does not resolve to a def, allows spawning; only a
		// found but unavailable calendar blocks it.
		if (!String.IsNullOrEmpty( calendarID ))
		{
			CalendarDef calendarDef = CalendarChartData.GetDefWithDefID( calendarID, true );
			if (calendarDef == null)
				return result;

			if (!calendarDef.IsAvailable)
				result = false;
		}

		return result;
	}
}
#endregion Bundle Spawner
#region Bundle Spawn Object
[SelectionBase]
public class BundleSpawnObject : ManagedBehaviour
{
	BundleSpawner _parentSpawner = null;
	BundleSpawner ParentSpawner
	{
		get
		{
			// In the editor the parent is looked up again on every read, so moving the object
			// under another spawner is picked up.
			if (!Application.isPlaying || _parentSpawner == null)
				_parentSpawner = GetComponentInParent<BundleSpawner>();
			return _parentSpawner;
		}
	}

	string _lastDefID = null;

	[RootSelectorAttribute( "BundleIDRef", "BundleIDChartData" )]
	public string defID = null;

    bool _isQuitting = false;

	[NonSerialized]
	Transform _spawnedObject = null;
	Transform SpawnedObject
	{
		get
		{
			if (Application.isPlaying)
				return null;

			// The first child is taken as the preview. If defID no longer matches the spawned ID,
			// all children are destroyed so a new preview can be made.
			if (_spawnedObject == null && transform.childCount >= 1)
				_spawnedObject = transform.GetChild( 0 );

			if (_spawnedObject != null && defID != _spawnedDefID)
			{
				while (transform.childCount > 0)
					UnityEngine.Object.DestroyImmediate( transform.GetChild( 0 ).gameObject );
				_spawnedObject = null;
			}
			return _spawnedObject;
		}
	}

	[NonSerialized]
	string _spawnedDefID = null;

    void OnApplicationQuit()
    { _isQuitting = true; }

    void OnDrawGizmos()
    {
		if (Application.isPlaying || (_isQuitting == true) || ParentSpawner == null)
		{
			return;
		}

		// The flag is static, so the chart is downloaded and reloaded only once for all spawn
		// objects.
		if (!_reloadedCharts)
		{
			BundleIDChartData.EditorDownloadAndReloadCSVChart();
			_reloadedCharts = true;
		}

		if (_lastDefID != defID)
		{
			BundleIDDef def = BundleIDChartData.EditorGetDefWithDefID( defID );
			if (def != null)
				gameObject.name = def.defName;
			_lastDefID = defID;
		}

		if (SpawnedObject == null && ParentSpawner.preview)
		{
			BundleIDDef def = BundleIDChartData.EditorGetDefWithDefID( defID );
			if (def == null)
				return;
			// The preview loads every GameObject found under the def's folder in local bundled
			// assets and parents each one here, keeping its local transform.
			string outBundlePath = "BundledAssets/" + def.path + "/";
			
			GameObject[] objects = CoreBundleManager.GetLocalAssetsAtPath<GameObject>(outBundlePath);
			if (objects != null)
			{
				foreach (var o in objects)
				{
					GameObject result = (GameObject)UnityEngine.Object.Instantiate( o );
					result.transform.SetParent( this.transform, false );
				}
				_spawnedDefID = defID;
			}
		}
		else if (SpawnedObject != null && !ParentSpawner.preview)
		{
			UnityEngine.Object.DestroyImmediate( SpawnedObject.gameObject );
			// The method runs again after removing the preview so the checks repeat with no child
			// left.
			OnDrawGizmos();
		}
    }

	public override void MStart()
	{
        if (ParentSpawner == null)
		{
			// A spawn object without a spawner parent removes itself at start.
			UnityEngine.Object.Destroy( this.gameObject );
			return;
		}

		bool spawn = ParentSpawner.ShouldSpawn();
		if (spawn)
			StartCoroutine( SpawnBundledObject() );
	}

	IEnumerator SpawnBundledObject()
	{
		BundleIDDef bundleIDDef = BundleIDChartData.GetDefWithDefID( defID );
		// If the def does not resolve, the coroutine stops and this object is left in the scene.
		if (bundleIDDef == null)
			yield break;

		GameObject cAsset = null;
		yield return StartCoroutine( BundleManager.instance.LoadBundledAsset<GameObject>(
			bundleIDDef.path,
			loadedAsset =>
			{
				cAsset = loadedAsset;
			},
			BundleLoadType.LoadAsset,
			BundleQueue.Default,
			AssetQualityLevel.Low ) );

		if (cAsset != null)
		{
			var instance = (GameObject)UnityEngine.Object.Instantiate( cAsset );
			// The copy is not parented, so the local scale is applied as its top-level scale.
			instance.transform.position = transform.position;
			instance.transform.rotation = transform.rotation;
			instance.transform.localScale = transform.localScale;
		}

		// This object is removed after the load even if no asset came back.
		UnityEngine.Object.Destroy( this.gameObject );
	}

	private static bool _reloadedCharts = false;
}
#endregion Bundle Spawn Object
