/*
 * Downloads the asset bundles queued in a static list and shows progress while they load.
 * SetDownloadListToLevelPreload fills the list before the window opens; OnOpen resets the
 * progress, starts DownloadBundlesInList after three frames and rotates a tip text every 7 s. The
 * download loop starts idle items, removes finished ones and raises the target progress, while
 * MUpdate eases the bar toward that target and closes the window once it shows 100%.
 */
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;

public class UI_Window_Downloader : AJPWWindow
{	
	/// <summary>
	/// state is set only by Download: Downloading at its first step and Finished when the bundle
	/// load returns.
	/// </summary>
	class DownloadItem
	{
		public string bundlePath;
		public DownloadState state;
		//Begins the download
		public IEnumerator Download()
		{
			state = DownloadState.Downloading;
			yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<UnityEngine.Object>(bundlePath, null, BundleLoadType.DownloadAsset, BundleQueue.HighPriority));
			state = DownloadState.Finished;
		}
	}
	
	public static UI_Window_Downloader instance = null;
	
	private ListDef _bundleDownloaderDownloadingUpdatesDef;
	
	/// <summary>
	/// Static so a static method can fill it before any window instance exists.
	/// </summary>
	static List<DownloadItem> _downloadList = new List<DownloadItem>();
	private float _desiredProgress = 0;
	private float _currentProgress = 0;
	public UISlider progressBar;
	public UILabel labelDebug;
	public UILabel labelDownloadInfo;
	public UILabel labelDownloadPercent;
	//Don't close when 100% if false
	private bool _canClose;
	private float _currentItemNumber = 0;
	private float _totalItemNumber = 0;
	
    //list of bundle paths whose sub assets shouldn't be loaded during the download stage
    //so that we don't load extra resources causing memory issue on the platform
    [System.NonSerialized]
	static List<string> _initExcludeBundlePathList = null;
    public static List<string> InitExcludeBundlePathList
    {
        get
        {
            // Every read fetches the chart list again and overwrites the static field.
            _initExcludeBundlePathList = ListChartData.GetStringListWithDefID("27295");
            return _initExcludeBundlePathList;
        }
    }

	public static bool HasDownloadInList
	{
		get{	return	_downloadList.Count > 0;}
	}
	
	private float _fadeMultiplier
	{
		get{ return UnityEngine.Time.deltaTime * 2f;}
	}
	/// <summary>
	/// Caps the bar at 0.5 per second, so a full bar takes at least 2 s; at 60 fps each frame moves
	/// it at most about 0.0083.
	/// </summary>
	private float _maxDelta
	{
		get{ return UnityEngine.Time.deltaTime * 0.5f;}
	}
	
	public override void MUpdate()
	{
		base.MUpdate();
		_currentProgress = UnityEngine.Mathf.MoveTowards(_currentProgress, _desiredProgress, _maxDelta);
		progressBar.value = _currentProgress;
		// Rounded, so a bar at 0.996 already reads 100% and can trigger the close.
		int progress = UnityEngine.Mathf.RoundToInt(progressBar.value * 100);
		labelDownloadPercent.text = progress.ToString() + "%";
		
		//Only close when canClose AND it's 100%
		if( (progress >= 100) && (_canClose))
		{
			_canClose = false;
			Close(true, false);
		}
	}

	public void OnProgressValueChanged()
	{
	}

	public override void MOnDisable()
	{
		base.MOnDisable();
	}
	
	public override void MOnDestroy()
	{
		base.MOnDestroy();
		instance = null;
	}
	
	protected override void OnOpen()
	{
		base.OnOpen();
		instance = this;
		_desiredProgress = 0;
		_currentProgress = 0;
		progressBar.value = 0;
		_canClose = true;
		labelDebug.text = string.Empty;
		// The download runs on the shared GCR runner, while the tip rotation runs on this window
		// and stops when it is disabled.
		GCR.instance.StartCoroutine(OpenDownloadAndClose());
		StartCoroutine(UpdateDownloadInfo());
	}
	
	private IEnumerator OpenDownloadAndClose()
	{
		yield return null;
		yield return null;
		yield return null;
		yield return GCR.instance.StartCoroutine(DownloadBundlesInList());
	}
	
	public string GetCurrentDownloadItemPathAndState()
	{
		if(_downloadList.Count > 0)
		{
			return "Bundle Path(" + _downloadList[0].bundlePath + ") - State(" + _downloadList[0].state + ") - Remaining(" + _downloadList.Count + ")";
		}
		return "_downloadList is Clear";
	}
	
	private IEnumerator UpdateDownloadInfo()
	{
		while(true)
		{
			if(_bundleDownloaderDownloadingUpdatesDef == null)
				_bundleDownloaderDownloadingUpdatesDef = ChartDataObject<ListDef, ListChartData>.GetDefWithDefID("27361", true);
			
			int rndIdx = SharedUtils.Randomize(0, _bundleDownloaderDownloadingUpdatesDef.refs.Count - 1);

			// The random index is checked against the list before use; an out-of-range result
			// leaves the label unchanged.
			if ( (rndIdx >= 0) && (rndIdx < _bundleDownloaderDownloadingUpdatesDef.refs.Count) )
			{
				string stringToLoc = LocalizationChartData.GetString(_bundleDownloaderDownloadingUpdatesDef.refs[rndIdx]);
				
				labelDownloadInfo.text = stringToLoc;
			}

			yield return new UnityEngine.WaitForSeconds(7f);
		}
	}
	
	public static void SetDownloadListToLevelPreload(LevelDef inLevelDef)
	{
		// Cleared first, so only the level given here is queued.
		_downloadList.Clear();
		
		//list of initial preloaded bundle path root names
		List<string> preloadBundleDirList = new List<string>();
		
		//find out the current level bundle path from the client archive
		string levelDirPath = CoreBundleManager.RepairBundleIDString("/Levels/"+ inLevelDef.BundleID);
		ManifestDef levelManifestDef = ChartDataObject<ManifestDef,ManifestChartData>.GetDefWithDefName(levelDirPath, true);
		// The level bundle is queued only if its manifest exists and is not cached yet.
		if (levelManifestDef != null && !levelManifestDef.IsCached)
		{
			_downloadList.Add(new DownloadItem() {bundlePath = levelManifestDef.lowerDefName});
		}
				
		//find out the current level initial preloaded bundle dirs from the client archive if not cached yet
		for (int i=0; i <preloadBundleDirList.Count; ++i)
		{ 
			string preloadBundlePath = CoreBundleManager.RepairBundleIDString(preloadBundleDirList[i]);
			
			//Collect every manifest below this path
			List<ManifestDef> manifests = new List<ManifestDef>();
			for(int j = 0; j < ChartDataObject<ManifestDef, ManifestChartData>.instance.defList.Count; ++j)
			{
				if(ChartDataObject<ManifestDef, ManifestChartData>.instance.defList[j].defName.StartsWith(preloadBundlePath))
				{
					manifests.Add(ChartDataObject<ManifestDef, ManifestChartData>.instance.defList[j]);
				}
			}
			
			foreach(ManifestDef manifest in manifests)
			{
				if(!manifest.IsCached)
				{
					_downloadList.Add(new DownloadItem() {bundlePath = manifest.lowerDefName});
				}
			}
		}
	}
	
	
	public IEnumerator DownloadBundlesInList()
	{
		// Overrides the bundle manager's concurrent download count from chart data for the length
		// of this download, then resets it to null.
		BundleManager.instance.overrideConcurrentDownloads = GlobalChartData.GetIntWithDefID("27591", 0);
		
		int bundleCountToDownload = _downloadList.Count;
		
		_totalItemNumber = bundleCountToDownload;
		_currentItemNumber = 0;

		while(_downloadList.Count > 0)
		{
			// Looks at no more than the first 50 items per frame.
			for(int i = 0; i < 50; ++i)
			{
				if(i >= _downloadList.Count)
					break;
				switch(_downloadList[i].state)
				{
				case DownloadState.Finished:
					_currentItemNumber++;
					// Float division: after 3 of 8 bundles the target is 0.375.
					_desiredProgress = _currentItemNumber/_totalItemNumber;
					_downloadList.RemoveAt(i);
					// Stepping back keeps the item that shifted into slot i from being skipped.
					i--;
					break;
				case DownloadState.Idle:
					// Download sets Downloading before its first yield, so the next pass does not
					// start it again.
					GCR.instance.StartCoroutine(_downloadList[i].Download());
					break;
				case DownloadState.Downloading:
					{
						labelDebug.text = string.Empty;
						break;
					}
				}
			}
			yield return new UnityEngine.WaitForEndOfFrame();
		}
		
		
		BundleManager.instance.overrideConcurrentDownloads = null;
	}
}
