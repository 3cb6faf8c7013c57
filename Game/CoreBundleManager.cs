using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The framework name of the bundle manager (BundleManager2 holds the loading, download queues and
/// bundle names). Here the included bundles are local: a bundle is the folder named like its path
/// ("UI/Windows/X/" is "ui_windows_x", with "_hq"/"_lq" tried by quality) under AssetBundle.root;
/// a bundle or asset that is not there comes back as the engine's blank placeholder.
/// </summary>
public class CoreBundleManager : BundleManager2
{
	private static readonly Dictionary<string, AssetBundle> _localBundles = new Dictionary<string, AssetBundle>();

	/// <summary>
	/// The folder name of a bundle path: "/ui/windows/x/" gives "ui_windows_x".
	/// </summary>
	public static string GetLocalBundleName(string inPath)
	{
		string id = RepairBundleIDString(inPath ?? string.Empty) ?? string.Empty;
		return id.Trim('/').Replace('/', '_');
	}

	/// <summary>
	/// The asset a bundle path names (its bundle folder's first asset, else a placeholder named
	/// after the path's last part).
	/// </summary>
	public static T LoadLocalBundleAsset<T>(string inPath, QualityLevel inQuality) where T : UnityEngine.Object
	{
		string bundleName = GetLocalBundleName(inPath);
		string[] postfixes = inQuality == QualityLevel.Low ? new string[] { "_lq", "", "_hq" } : new string[] { "_hq", "", "_lq" };
		AssetBundle bundle = null;
		for (int i = 0; i < postfixes.Length && bundle == null; i++)
		{
			bundle = OpenLocalBundle(bundleName + postfixes[i], false);
		}
		if (bundle == null)
		{
			bundle = OpenLocalBundle(bundleName, true);
		}
		if (bundle == null)
		{
			return null;
		}
		string[] names = bundle.GetAllAssetNames();
		string trimmed = (inPath ?? string.Empty).Replace('\\', '/').TrimEnd('/');
		string assetName = names.Length > 0 ? names[0] : trimmed.Substring(trimmed.LastIndexOf('/') + 1);
		return bundle.LoadAsset<T>(assetName);
	}

	private static AssetBundle OpenLocalBundle(string inName, bool inEmptyIfMissing)
	{
		AssetBundle bundle;
		if (_localBundles.TryGetValue(inName, out bundle) && bundle != null)
		{
			return bundle;
		}
		string folder = Path.Combine(AssetBundle.root, inName);
		if (Directory.Exists(folder))
		{
			bundle = AssetBundle.LoadFromFile(folder);
		}
		else if (inEmptyIfMissing)
		{
			bundle = AssetBundle.LoadFromMemory(new byte[0]);
		}
		if (bundle != null)
		{
			_localBundles[inName] = bundle;
		}
		return bundle;
	}

	/// <summary>
	/// Closes the local bundles (a reset, or a test that changes AssetBundle.root).
	/// </summary>
	public static void UnloadLocalBundles()
	{
		foreach (AssetBundle bundle in _localBundles.Values)
		{
			if (bundle != null)
			{
				bundle.Unload(false);
			}
		}
		_localBundles.Clear();
	}
}
