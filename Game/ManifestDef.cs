using System;
using System.IO;
using UnityEngine;

/// <summary>
/// One bundle file of the bundle manifest: DefID is the bundle's file name (BundleManager2's
/// GetBundleFileName), Name its bundle path. A bundle is included when it ships with the program
/// (the streaming-assets list, or its folder under AssetBundle.root), cached once downloaded to
/// the bundle cache folder under Application.persistentDataPath; downloads come from
/// ManifestChartData.BundleServerURL.
/// </summary>
[Serializable]
public class ManifestDef : BaseDef
{
	public string fileName;
	public string lowerDefName;
	public string hash;

	public override void LoadEntry()
	{
		base.LoadEntry();
		fileName = LoadString("FileName", defID);
		if (string.IsNullOrEmpty(fileName) || fileName == "-1")
		{
			fileName = defID;
		}
		lowerDefName = (defName ?? string.Empty).ToLowerInvariant();
		hash = LoadString("Hash", string.Empty);
	}

	public string DownloadURL
	{
		get { return ManifestChartData.BundleServerURL + fileName; }
	}

	public string BundleIncludedFilePath
	{
		get { return Path.Combine(AssetBundle.root, fileName); }
	}

	public string BundleCacheFilePath
	{
		get { return Path.Combine(ManifestChartData.BundleCacheFolder, fileName); }
	}

	public bool IsIncluded
	{
		get { return BundleManager2.streamingAssetsFileList.Contains(fileName) || Directory.Exists(BundleIncludedFilePath) || File.Exists(BundleIncludedFilePath); }
	}

	public bool IsCached
	{
		get { return File.Exists(BundleCacheFilePath); }
	}

	public void WriteToCache(byte[] inBytes)
	{
		Directory.CreateDirectory(ManifestChartData.BundleCacheFolder);
		File.WriteAllBytes(BundleCacheFilePath, inBytes ?? new byte[0]);
	}

	public void DeleteFromCache()
	{
		if (IsCached)
		{
			File.Delete(BundleCacheFilePath);
		}
	}
}
