/*
 * Tracks one asset bundle's load through a WWW request: StartDownload picks a source and sets the
 * state to Downloading, then OnDownloadSuccess or OnDownloadError finishes the attempt. Both
 * finishers read www, then dispose it and set it to null, so each needs the request StartDownload
 * created.
 */
using System;
using UnityEngine;

[global::System.Serializable]
public class RuntimeBundle
{
	public void StartDownload()
	{
		StopwatchTracking.StartStopwatch("Download Bundle: " + this.manifestDef.fileName);
		this.state = DownloadState.Downloading;
		// With caching on, an included copy is used before a cached one, and the network URL only
		// when neither exists; with caching off the URL is always used.
		if (SingletonManagerBase<GlobalSettingsManager>.instance.bundleUseCaching)
		{
			if (this.manifestDef.IsIncluded)
			{
				SingletonManagerBase<BundleManager>.instance.Log("Loading from included: " + this.manifestDef.BundleIncludedFilePath);
				this.www = new WWW("file://" + this.manifestDef.BundleIncludedFilePath);
			}
			else if (this.manifestDef.IsCached)
			{
				SingletonManagerBase<BundleManager>.instance.Log("Loading from cache: " + this.manifestDef.BundleCacheFilePath);
				this.www = new WWW("file://" + this.manifestDef.BundleCacheFilePath);
			}
			else
			{
				SingletonManagerBase<BundleManager>.instance.Log("*** Downloading to cache: " + this.manifestDef.DownloadURL);
				this.www = new WWW(this.manifestDef.DownloadURL);
			}
		}
		else
		{
			this.www = new WWW(this.manifestDef.DownloadURL);
		}
	}

	public void OnDownloadSuccess()
	{
		this.state = DownloadState.Finished;
		// Only bytes fetched from the network are written to the cache, since included and cached
		// sources are already local files.
		if (SingletonManagerBase<GlobalSettingsManager>.instance.bundleUseCaching && !this.manifestDef.IsCached && !this.manifestDef.IsIncluded)
		{
			this.manifestDef.WriteToCache(this.www.bytes);
		}
		this.bundle = this.www.assetBundle;
		if (this.bundle == null)
		{
			Dbg.LogError("NULL BUNDLE");
			// Incompatible replaces the Finished set above, but the remaining cleanup still runs.
			this.state = DownloadState.Incompatible;
		}
		this.downloadAttemptCount = 0;
		this.downloadTimer = 0f;
		// Both success and error restart the unload countdown from the manager's unloadTime.
		this.unloadTimer = SingletonManagerBase<BundleManager>.instance.unloadTime;
		this.www.Dispose();
		this.www = null;
		StopwatchTracking.FinishStopwatch("Download Bundle: " + this.manifestDef.fileName);
		SingletonManagerBase<BundleManager>.instance.Log("Finished downloading bundle " + this.manifestDef.fileName);
	}

	public void OnDownloadError()
	{
		this.state = DownloadState.Failed;
		this.downloadTimer = 0f;
		this.unloadTimer = SingletonManagerBase<BundleManager>.instance.unloadTime;
		StopwatchTracking.FinishStopwatch("Download Bundle: " + this.manifestDef.fileName);
		SingletonManagerBase<BundleManager>.instance.LogError(string.Concat(new object[]
		{
			"Error downloading: ",
			this.manifestDef.DownloadURL,
			" (",
			this.www.error,
			")"
		}));
		this.www.Dispose();
		this.www = null;
	}

	public string path;

	public ManifestDef manifestDef;

	public AssetBundle bundle;

	/// <summary>
	/// NonSerialized keeps the live request out of the serialized fields.
	/// </summary>
	[NonSerialized]
	public WWW www;

	public DownloadState state;

	public bool isHighPriority;

	public QualityLevel qualityLevel;

	public bool isCached;

	public bool stayLoaded;

	public bool downloadOnly;

	public float priorProgress;

	public int downloadAttemptCount;

	public float unloadTimer;

	public float downloadTimer;

	public bool packed;

	public string packedFileName;
}
