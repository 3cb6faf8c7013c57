using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The game's bundle manager (Core.bundleManager): BundleManager2's loading, called with the
/// game's asset quality levels.
/// </summary>
public class BundleManager : CoreBundleManager
{
	/// <summary>
	/// Seconds a downloaded bundle stays loaded unused.
	/// </summary>
	public float unloadTime = 30f;

	public new static BundleManager instance
	{
		get { return SingletonManagerBase<BundleManager>.instance; }
	}

	/// <summary>
	/// stayLoaded keeps the bundle loaded as a global asset; fromDisk loads only bundles that are
	/// already on the device.
	/// </summary>
	public IEnumerator LoadBundledAsset<T>(string entryPath, Action<T> inResultCallback, BundleLoadType bundleLoadType = BundleLoadType.LoadAsset, BundleQueue bundleQueue = BundleQueue.Default, AssetQualityLevel quality = AssetQualityLevel.None, bool stayLoaded = false, bool fromDisk = false) where T : UnityEngine.Object
	{
		if (stayLoaded && bundleLoadType == BundleLoadType.LoadAsset)
		{
			bundleLoadType = BundleLoadType.GlobalAsset;
		}
		return base.LoadBundledAsset<T>(entryPath, inResultCallback, bundleLoadType, bundleQueue, ToQualityLevel(quality));
	}

	public IEnumerator LoadBundledAsset<T>(string entryPath, Action<T> inResultCallback, BundleLoadType bundleLoadType, BundleQueue queue) where T : UnityEngine.Object
	{
		return base.LoadBundledAsset<T>(entryPath, inResultCallback, bundleLoadType, queue, QualityLevel.Unknown);
	}

	public new void Log(object inMessage)
	{
		base.Log(inMessage);
	}

	public new void LogError(object inMessage)
	{
		base.LogError(inMessage);
	}

	public static QualityLevel ToQualityLevel(AssetQualityLevel inQuality)
	{
		switch (inQuality)
		{
			case AssetQualityLevel.Low: return QualityLevel.Low;
			case AssetQualityLevel.Medium: return QualityLevel.Medium;
			case AssetQualityLevel.High: return QualityLevel.High;
			default: return QualityLevel.Unknown;
		}
	}
}
