/*
 * Serializable data for bundle packing: one ScriptableObject lists packed bundle paths with pack
 * object paths, the other lists bundle paths with a GameObject or file Object.
 */
using System.Collections.Generic;
using Ionic.Zlib;
using UnityEngine;

[global::System.Serializable]
public class AssetBundlePackDataEntry
{
	public string packedBundlePath;

	public string packBundleObjectPath;
}

public class AssetBundlePackDataObject : ScriptableObject
{
	public List<AssetBundlePackDataEntry> packedBundleList = new List<AssetBundlePackDataEntry>();
}

[global::System.Serializable]
public class AssetBundlePackEntry
{
	public string bundlePath;

	public GameObject gameObject;

	public Object fileObject;
}

public class AssetBundlePackObject : ScriptableObject
{
	public List<AssetBundlePackEntry> objectList = new List<AssetBundlePackEntry>();
}
