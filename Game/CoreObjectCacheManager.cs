using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps loaded bundle assets by path so each is loaded once while some object uses it. An owner
/// (the object that asked) holds its paths until ClearCachedObject(owner) or its destruction;
/// a path no owner holds is dropped from the cache. Instantiated assets are not cached.
/// </summary>
public class CoreObjectCacheManager : CoreManagerBase<CoreObjectCacheManager>
{
	private readonly Dictionary<string, UnityEngine.Object> _cache = new Dictionary<string, UnityEngine.Object>();
	private readonly Dictionary<string, List<GameObject>> _owners = new Dictionary<string, List<GameObject>>();
	private readonly Dictionary<string, bool> _loading = new Dictionary<string, bool>();

	public int CachedCount { get { return _cache.Count; } }

	public IEnumerator GetCachedObject<T>(string inPath, GameObject inOwner, BundleLoadType inLoadType, BundleQueue inQueue, Action<T> inCallback, AssetQualityLevel inQuality = AssetQualityLevel.None, string inSubPath = "") where T : UnityEngine.Object
	{
		if (string.IsNullOrEmpty(inPath))
		{
			if (inCallback != null)
			{
				inCallback(null);
			}
			yield break;
		}
		string key = inPath + (string.IsNullOrEmpty(inSubPath) ? string.Empty : "|" + inSubPath) + "|" + typeof(T).Name + "|" + inQuality;

		if (inLoadType == BundleLoadType.InstantiateAsset)
		{
			yield return GCR.instance.StartCoroutine(Load<T>(inPath, inLoadType, inQueue, inQuality, inCallback));
			yield break;
		}

		while (_loading.ContainsKey(key))
		{
			yield return null;
		}

		UnityEngine.Object cached;
		if (!_cache.TryGetValue(key, out cached) || cached == null)
		{
			_loading[key] = true;
			T loaded = null;
			yield return GCR.instance.StartCoroutine(Load<T>(inPath, inLoadType, inQueue, inQuality, asset => loaded = asset));
			_loading.Remove(key);
			cached = loaded;
			if (loaded != null)
			{
				_cache[key] = loaded;
			}
		}
		AddOwner(key, inOwner);
		if (inCallback != null)
		{
			inCallback(cached as T);
		}
	}

	private IEnumerator Load<T>(string inPath, BundleLoadType inLoadType, BundleQueue inQueue, AssetQualityLevel inQuality, Action<T> inCallback) where T : UnityEngine.Object
	{
		BundleManager bundles = BundleManager.instance;
		if (bundles == null)
		{
			// No bundle manager (e.g. before Main): the local bundle folders directly.
			T asset = CoreBundleManager.LoadLocalBundleAsset<T>(inPath, BundleManager.ToQualityLevel(inQuality));
			if (asset != null && inLoadType == BundleLoadType.InstantiateAsset)
			{
				asset = UnityEngine.Object.Instantiate(asset);
			}
			inCallback(asset);
			yield break;
		}
		yield return GCR.instance.StartCoroutine(bundles.LoadBundledAsset<T>(inPath, inCallback, inLoadType, inQueue, inQuality));
	}

	private void AddOwner(string inKey, GameObject inOwner)
	{
		List<GameObject> owners;
		if (!_owners.TryGetValue(inKey, out owners))
		{
			owners = new List<GameObject>();
			_owners[inKey] = owners;
		}
		if (inOwner != null && !owners.Contains(inOwner))
		{
			owners.Add(inOwner);
		}
	}

	/// <summary>
	/// The owner no longer uses its assets; assets nobody holds any more leave the cache.
	/// </summary>
	public void ClearCachedObject(GameObject inOwner)
	{
		List<string> keys = new List<string>(_owners.Keys);
		for (int i = 0; i < keys.Count; i++)
		{
			List<GameObject> owners = _owners[keys[i]];
			owners.RemoveAll(o => o == null || o == inOwner);
			if (owners.Count == 0)
			{
				_owners.Remove(keys[i]);
				_cache.Remove(keys[i]);
			}
		}
	}

	public override void MUpdate()
	{
		base.MUpdate();
		// Owners destroyed without clearing release their assets once in a while.
		if (Time.frameCount % 300 == 0)
		{
			ClearCachedObject(null);
		}
	}
}
