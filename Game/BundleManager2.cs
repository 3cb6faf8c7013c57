using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
#if UNITY_EDITOR
using UnityEditor;
#endif
using System.IO;


public class BundleManager2 : SingletonManagerBase<BundleManager2> {
    public List<BundleDownloadQueue> downloadingBundleQueueList = new List<BundleDownloadQueue>();
    public List<DownloadingBundle> currentDownloadingBundles = new List<DownloadingBundle>();
    public int? overrideConcurrentDownloads;
    public static List<string> streamingAssetsFileList = new List<string>();

    static string[] _lqPostfixes = new string[] { "_LQ", "", "_HQ" };
    static string[] _hqPostfixes = new string[] { "_HQ", "", "_LQ" };

    private static string[] _platformNames;

    private int MaxActiveBundles {
        get {
            GlobalDef maxBundlesDef = ChartDataObject<GlobalDef, GlobalChartData>.GetDefWithDefID("28867");

            if (maxBundlesDef != null) {
                return maxBundlesDef.intValue;
            }

            return 30;
        }
    }

    private int MaxConcurrentDownloads {
        get {
            GlobalDef maxBundlesDef = ChartDataObject<GlobalDef, GlobalChartData>.GetDefWithDefID("2917");

            if (maxBundlesDef != null) {
                return maxBundlesDef.intValue;
            }

            return 3;
        }
    }

    static List<string> _currentLoadingAssetBundles = new List<string>();
    static Dictionary<string, AssetBundle> _loadedGlobalAssetBundles = new Dictionary<string,AssetBundle>();
    static Dictionary<string, AssetBundle> _loadedStandardAssetBundles = new Dictionary<string, AssetBundle>();
    static Dictionary<string, AssetBundle> _loadedLevelAssetBundles = new Dictionary<string, AssetBundle>();

    private Dictionary<BundleQueue, List<DownloadingBundle>> _downloadBundleQueueByID = null;
    public Dictionary<BundleQueue, List<DownloadingBundle>> DownloadBundleQueueByID {
        get {
            if (_downloadBundleQueueByID == null) {
                _downloadBundleQueueByID = new Dictionary<BundleQueue,List<DownloadingBundle>>();

                for (int i=0;i<downloadingBundleQueueList.Count;i++) {
                    _downloadBundleQueueByID.Add(downloadingBundleQueueList[i].queue, downloadingBundleQueueList[i].bundles);
                }
            }

            return _downloadBundleQueueByID;
        }
    }

    public List<DownloadingBundle> CurrentDownloadingBundleQueue {
        get {
            for (int i=0;i<downloadingBundleQueueList.Count;i++) {
                if (downloadingBundleQueueList[i].bundles.Count > 0) {
                    return downloadingBundleQueueList[i].bundles;
                }
            }

            return DownloadBundleQueueByID[BundleQueue.Default];
        }
    }

    public DownloadingBundle GetDownloadingBundleFromQueue(BundleQueue inQueueID, ManifestDef inManifestDef) {
        // Search the queues first
        for (int dbqIndex=0;dbqIndex<downloadingBundleQueueList.Count;dbqIndex++) {
            for (int i=0;i<downloadingBundleQueueList[dbqIndex].bundles.Count;i++) {
                if (downloadingBundleQueueList[dbqIndex].bundles[i].manifestDef.defID == inManifestDef.defID) {
                    return downloadingBundleQueueList[dbqIndex].bundles[i];
                }
            }
        }

        // Search the in progress bundles
        for (int i=0;i<currentDownloadingBundles.Count;i++) {
            if (currentDownloadingBundles[i].manifestDef.defID == inManifestDef.defID) {
                return currentDownloadingBundles[i];
            }
        }

        return null;
    }

    public DownloadingBundle AddDownloadToQueue(BundleQueue inQueueID, ManifestDef inManifestDef) {
        DownloadingBundle enqueuedBundle = GetDownloadingBundleFromQueue(inQueueID, inManifestDef);

        if (enqueuedBundle == null) {
            enqueuedBundle = new DownloadingBundle();
            enqueuedBundle.manifestDef = inManifestDef;
            enqueuedBundle.queue = inQueueID;
            DownloadBundleQueueByID[inQueueID].Add(enqueuedBundle);

        }

        return enqueuedBundle;
    }

    public override bool HasInitCoroutine() {
        return true;
    }

    public override IEnumerator InitCoroutine() {
        foreach (BundleQueue cBundleQueue in Enum.GetValues(typeof(BundleQueue))) {
            downloadingBundleQueueList.Add(new BundleDownloadQueue { editorQueueName = cBundleQueue.ToString(), queue = cBundleQueue }); 
        }

        yield return GCR.instance.StartCoroutine(LoadStreamingAssetsManifest());
        GCR.instance.StartCoroutine(DownloadBundles());
        yield break;
    }

    private IEnumerator LoadStreamingAssetsManifest() {
        streamingAssetsFileList = new List<string>();

        string filePath = Path.Combine(Application.streamingAssetsPath, "StreamingAssetsManifest.txt");
        string result = string.Empty;;

        if (filePath.Contains("://")) {
            WWW www = new WWW(filePath);

            yield return www;

            if (string.IsNullOrEmpty(www.error)) {
                result = www.text;
            }
        } else if (File.Exists(filePath)) {
            result = File.ReadAllText(filePath);
        }

        if (!string.IsNullOrEmpty(result)) {
            Dbg.Log("Included Bundles File List = " + result);
            string[] resultArray = result.Split(',');

            for (int i=0;i<resultArray.Length;i++) {
                streamingAssetsFileList.Add(resultArray[i]);
            }
        }
    }

    private IEnumerator DownloadBundles() {
        float downloadTimeout = GlobalChartData.GetFloatWithDefID("26504");

        while (true) {
            int consecutiveBundleDownloadMax = overrideConcurrentDownloads.HasValue ? overrideConcurrentDownloads.Value : MaxConcurrentDownloads;

            while (currentDownloadingBundles.Count < consecutiveBundleDownloadMax && CurrentDownloadingBundleQueue.Count > 0) {
                DownloadingBundle newBundle = CurrentDownloadingBundleQueue[0];
                CurrentDownloadingBundleQueue.RemoveAt(0);
                currentDownloadingBundles.Add(newBundle);
                newBundle.StartDownload();
            }

            for (int i=0;i<currentDownloadingBundles.Count;i++) {
                DownloadingBundle cDownloadingBundle = currentDownloadingBundles[i];

                switch (cDownloadingBundle.state) {
                    case DownloadState.Idle:
                        break;

                    case DownloadState.Downloading:
                        if (cDownloadingBundle.www.error != null || cDownloadingBundle.downloadTimer > downloadTimeout) {
                            LogError("Download failed: " + cDownloadingBundle.manifestDef.DownloadURL + " due to " + (cDownloadingBundle.www.error != null ? cDownloadingBundle.www.error : " timeout") + ", attempt " + cDownloadingBundle.downloadAttemptCount);

                            if (cDownloadingBundle.downloadAttemptCount < 3) {

                                // If the download failed, we should add the download back on the queue to retry
                                DownloadBundleQueueByID[cDownloadingBundle.queue].Add(cDownloadingBundle);
                                cDownloadingBundle.downloadAttemptCount++;
                            } else {
                                cDownloadingBundle.OnDownloadError();
                            }

                            currentDownloadingBundles.RemoveAt(i);
                            i--;
                        } else if (cDownloadingBundle.www.isDone) {
                            cDownloadingBundle.OnDownloadSuccess();
                            currentDownloadingBundles.RemoveAt(i);
                            i--;
                        } else {
                            if (cDownloadingBundle.priorProgress != cDownloadingBundle.www.progress) {
                                cDownloadingBundle.downloadTimer = 0;
                                cDownloadingBundle.priorProgress = cDownloadingBundle.www.progress;
                            }

                            cDownloadingBundle.downloadTimer += Time.deltaTime;
                        }
                        break;
                    default:
                        break;
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }

    public static T[] GetLocalAssetsAtPath<T>(string path) where T : class {

        Dbg.LogError("Attempted to load local assets instead of bundle on device: " + Application.dataPath + "/" + path);
        return null;
    }

    public static string RepairBundleIDString(string inString) {
        if (string.IsNullOrEmpty(inString) || inString == "-1") {
            return inString;
        }

        inString = inString.ToLower();

        inString = inString.Replace("//", "/");
        inString = inString.Replace('_', '/');

        // First character of the id should always be a forward slash
        if (inString[0] != '/') {
            inString = '/' + inString;
        }

        int lastIndex = inString.LastIndexOf('/');

        // Last character for the id should always be a forward slash
        if (lastIndex != inString.Length - 1) {
            inString = inString + '/';
        }

        return inString;
    }

    private ManifestDef GetManifestDefForPathWithQualityLevel(string inPath, QualityLevel inQuality) {
        QualityLevel cQualityLevel = inQuality == QualityLevel.Unknown ? (SingletonManagerBase<GlobalSettingsManager>.instance.quality == GlobalSettingsData.AssetQuality.Low ? QualityLevel.Low : QualityLevel.High) : inQuality;

        string[] postFixes;

        if (cQualityLevel == QualityLevel.Low) {
            postFixes = _lqPostfixes;
        } else {
            postFixes = _hqPostfixes;
        }

        ManifestDef manifestDef = null;

        for (int i=0;i<postFixes.Length;i++) {
            string bundlePath = inPath;

            // Clean up the path
            bundlePath = bundlePath.Replace("//", "/");

            // Remove the last character if it's a forward slash as we need to append the _LQ or _HQ to the end
            int lastIndex = bundlePath.LastIndexOf('/');

            if (lastIndex == bundlePath.Length - 1) {
                bundlePath = bundlePath.Substring(0, bundlePath.Length - 1);
            }

            bundlePath = bundlePath + postFixes[i] + '/';

            string manifestName = GetBundleFileName(bundlePath);

            manifestDef = ManifestChartData.GetDefWithDefID(manifestName, false);

            if (manifestDef != null) {
                return manifestDef;
            }
        }

        Debug.LogError("Unable to find manifest def with path: " + inPath);

        return null;
    }


    private static Dictionary<string, AssetBundle> GetAssetBundleListForType(BundleLoadType inType) {
        switch (inType) {
            case BundleLoadType.GlobalAsset:
                return _loadedGlobalAssetBundles;
            case BundleLoadType.Level:
                return _loadedLevelAssetBundles;
            default:
                return _loadedStandardAssetBundles;
        }
    }
    
    private IEnumerator LoadAssetBundle52(ManifestDef inDef, BundleLoadType inType, Action<AssetBundle> inResult) {
        AssetBundle retBundle = null;

        while (_currentLoadingAssetBundles.Contains(inDef.defID)) {
            yield return null;
        }

        Dictionary<string, AssetBundle> bundleList = GetAssetBundleListForType(inType);

        if (bundleList.ContainsKey(inDef.defID)) {
            retBundle = bundleList[inDef.defID];
        } else {
            _currentLoadingAssetBundles.Add(inDef.defID);

            WWW www;
            if (inDef.IsIncluded) {
                www = new WWW(inDef.BundleIncludedFilePath);
            } else {
                www = new WWW("file://" + inDef.BundleCacheFilePath);
            }

            while (!www.isDone) {
                yield return null;
            }

            bool loadedBySomeoneElseWhileWaiting = false;

            if (bundleList.ContainsKey(inDef.defID)) {
                loadedBySomeoneElseWhileWaiting = true;
                retBundle = bundleList[inDef.defID];
            } else {
                retBundle = www.assetBundle;
            }

            _currentLoadingAssetBundles.Remove(inDef.defID);

            if (retBundle == null) {
                www.Dispose();
                LogError("Unable to load assetbundle at: " + inDef.BundleCacheFilePath);
                inResult(null);
                yield break;
            }

            if (!loadedBySomeoneElseWhileWaiting) {
                bundleList.Add(inDef.defID, retBundle);
            }

            www.Dispose();
        }

        inResult(retBundle);

    }

    public void UnloadAssetBundle(ManifestDef inDef, BundleLoadType inType, bool inFullUnload) {
        Dictionary<string, AssetBundle> bundleList = GetAssetBundleListForType(inType);
        if (bundleList.ContainsKey(inDef.defID)) {
            bundleList[inDef.defID].Unload(inFullUnload);
            bundleList.Remove(inDef.defID);
        }
    }

    // Note this function should only be called if the Game manager detects there has been a memory warning, or at specific loading times.
    // Unloading asset bundle during gameplay without looking carefully at the implications could result in missing textures or notjng
    // existing when called for.
    public static void UnloadAllAssetBundles(BundleLoadType inType, bool inFullUnload) {
        Dictionary<string, AssetBundle> bundleList = GetAssetBundleListForType(inType);

        foreach (KeyValuePair<string, AssetBundle> cPair in bundleList) {
            if (cPair.Value != null) {
                cPair.Value.Unload(inFullUnload);
            }
        }

        bundleList.Clear();
    }

    // This is just a no-holds-barred, unload everything. Used at HardReset to guarantee asset bundles are
    // removed from memory
    public static void ForceUnloadAllAssetBundles() {
        foreach (BundleLoadType cType in Enum.GetValues(typeof(BundleLoadType))) {
            UnloadAllAssetBundles(cType, true);
        }
    }

    public IEnumerator LoadBundledAsset<T>(string inPath, Action<T> inResult, BundleLoadType inType = BundleLoadType.LoadAsset, BundleQueue inQueue = BundleQueue.Default, QualityLevel inQuality = QualityLevel.Unknown) where T:UnityEngine.Object {
        if (SingletonManagerBase<GlobalSettingsManager>.instance.bundleMode == ASBundleMode.UseIncludedBundles) {
            switch (inType) {
                case BundleLoadType.DownloadAsset:
                case BundleLoadType.Level:
                    yield break;
                case BundleLoadType.LoadAsset:
                case BundleLoadType.InstantiateAsset:
                case BundleLoadType.GlobalAsset:
                    if (inResult == null) {
                        if (inType == BundleLoadType.LoadAsset || inType == BundleLoadType.InstantiateAsset) {
                            LogError("Null result paramater for when loading " + inPath + " as type " + inType);
                            yield break;
                        }
                    }

                    if (SingletonManagerBase<GlobalSettingsManager>.instance.bundleEmulateSlowBundlesInEditor) {
                        yield return new WaitForSeconds(0.2f);
                    }

                    T loadedLocalAsset = LoadLocalAsset<T>(inPath, inQuality);

                    if (inType == BundleLoadType.InstantiateAsset) {
                        yield return null;
                        T assetInstance = UnityEngine.Object.Instantiate(loadedLocalAsset, Vector3.zero, Quaternion.identity) as T;
                        if (assetInstance == null) {
                            SingletonManagerBase<BundleManager2>.instance.LogError("Unable to instantiate BundledAssets/" + inPath);
                            inResult(null);
                            yield break;
                        }

                        inResult(assetInstance);
                    } else if (inResult != null) {
                        inResult(loadedLocalAsset);
                    }

                    break;
            }
            yield break;
        }

        StopwatchTracking.StartStopwatch("Load Bundle: " + inPath);

        // Find the ManifestDef
        ManifestDef cDef = GetManifestDefForPathWithQualityLevel(inPath, inQuality);

        if (cDef == null) {
            SingletonManagerBase<BundleManager>.instance.LogError("Can't find manifestdef for " + inPath);

            if (inResult != null) {
                inResult(null);
            }

            StopwatchTracking.FinishStopwatch("Load Bundle: " + inPath);
            yield break;
        }

        AssetBundle cBundle = null;
        bool isCached = cDef.IsCached;
        bool isIncluded = cDef.IsIncluded;

        // Check if bundle is cached. If not, add the bundle to the download queue
        if (!isCached && !isIncluded) {
            DownloadingBundle enqueuedBundle = AddDownloadToQueue(inQueue, cDef);

            while (enqueuedBundle.state == DownloadState.Idle || enqueuedBundle.state == DownloadState.Downloading) {
                yield return null;
            }

            isCached = cDef.IsCached;

            if (!isCached || enqueuedBundle.state == DownloadState.Failed) {
                LogError("Unable to load asset " + inPath + " as file did not download or cache correctly");

                if (inResult != null) {
                    inResult(null);
                }

                StopwatchTracking.FinishStopwatch("Load Bundle: " + inPath);
                yield break;
            }
        }

        switch (inType) {
            case BundleLoadType.DownloadAsset:
                break;
            case BundleLoadType.LoadAsset:
            case BundleLoadType.InstantiateAsset:
            case BundleLoadType.GlobalAsset:
            case BundleLoadType.Level:
                if (inResult == null) {
                    if (inType == BundleLoadType.LoadAsset || inType == BundleLoadType.InstantiateAsset) {
                        LogError("Null result paramater for when loading " + inPath + " as type " + inType);
                        yield break;
                    }
                }

                // Enforce bundle limits
                if (inType == BundleLoadType.LoadAsset || inType == BundleLoadType.InstantiateAsset) {
                    Dictionary<string, AssetBundle> bundleList = GetAssetBundleListForType(inType);

                    if (!bundleList.ContainsKey(cDef.defID)) {
                        while (bundleList.Count >= MaxActiveBundles) {
                            Log("Bundle " + inPath + " waiting on MaxActiveBundles of " + MaxActiveBundles + "...");
                            yield return null;
                        }
                    }
                }

                int retries = 0;

                while (retries < 10 && cBundle == null) {
                    if (retries > 0) {
                            Dbg.Log("Retry Loading Bundle: " + cDef.defName);
                    }

                    yield return GCR.instance.StartCoroutine(LoadAssetBundle52(cDef, inType, (loadedBundle) => {
                        cBundle = loadedBundle;
                    }));

                    if (cBundle != null) {
                        break;
                    }

                    yield return null;

                    retries++;
                    LogError("Failed loading bundle " + inPath + ", retry " + retries);
                }

                if (cBundle == null) {
                    Dbg.Report("----------------------------- Failed Loading " + inPath);
                    
                    if (inResult != null) {
                        inResult(null);
                    }
                    
                    StopwatchTracking.FinishStopwatch("Load Bundle: " + inPath);

                    string locTitle = string.Empty;
                    string locBody = string.Empty;

                    locTitle = LocalizationChartData.GetString("26526");
                    locBody = LocalizationChartData.GetString("26525");

                    Dbg.Report("Incompatible Failure: " + cDef.defID);
                    
                    if (cDef != null) {
                        cDef.DeleteFromCache();
                    }

                    SharedUtils.PopupErrorAndResetCoreWithStrings(locBody, locTitle);

                    yield break;
                }

                T loadedAsset = null;

                if (inType != BundleLoadType.Level) {
                    List<string> assets = new List<string>(cBundle.GetAllAssetNames());
                    loadedAsset = cBundle.LoadAsset<T>(assets[0]);

                    if (loadedAsset == null) {
                        LogError("Unable to load asset " + inPath + " from bundle");
                        yield break;
                    }
                }

                switch(inType) {
                    case BundleLoadType.Level:
                        break;
                    case BundleLoadType.GlobalAsset:
                        if (inResult != null) {
                            inResult(loadedAsset);
                        }
                        break;
                    case BundleLoadType.LoadAsset:
                        inResult(loadedAsset);
                        UnloadAssetBundle(cDef, inType, false);
                        break;
                    case BundleLoadType.InstantiateAsset:
                        yield return null;
                        T assetInstance = UnityEngine.Object.Instantiate(loadedAsset, default(Vector3), default(Quaternion)) as T;
                        if (assetInstance == null) {
                            SingletonManagerBase<BundleManager2>.instance.LogError("Unable to instantiate BundledAssets/" + inPath);
                            inResult(null);
                            yield break;
                        }

                        inResult(assetInstance);
                        UnloadAssetBundle(cDef, inType, false);
                        break;
                }
                break;
        }
    }

    private T LoadLocalAsset<T>(string inPath, QualityLevel inQuality) where T:UnityEngine.Object {
        return CoreBundleManager.LoadLocalBundleAsset<T>(inPath, inQuality);
    }

    public static SimplePlatform GetSimplePlatformFromBuildTarget() {
        return SimplePlatform.Unknown;
    }

    public static SimplePlatform GetSimplePlatformFromRunTime() {
        switch (Application.platform) {
            case RuntimePlatform.WindowsPlayer:
                return SimplePlatform.WIN32;
            case RuntimePlatform.OSXPlayer:
                return SimplePlatform.OSX;
            case RuntimePlatform.Android:
                return SimplePlatform.Android;
            case RuntimePlatform.IPhonePlayer:
                return SimplePlatform.iOS;
            default:
                Dbg.LogError("Application.platform: " + Application.platform + " not supported per case");
                return SimplePlatform.WIN32;
        }
    }

    private static string[] PlatformNames {
        get {
            if (_platformNames == null) {
                _platformNames = Enum.GetNames(typeof(SimplePlatform));

                for (int i=0;i<_platformNames.Length;i++) {
                    _platformNames[i] = _platformNames[i].ToLower();
                }
            }

            return _platformNames;
        }
    }

    public static string GetBundleIDFromFileName(string inBundleFileName) {
        string retString = inBundleFileName.ToLower();

        // Remove the simple platform name, doing this by scanning to see if it exists may be the most robust way (ends up being more bullet proof if you add/remove any simple platform names).
        for (int i=0;i<PlatformNames.Length;i++) {
            string platformName = PlatformNames[i] + '_';
            int subIndex = retString.IndexOf(platformName);
            if (subIndex == 0) {
                retString = retString.Substring(platformName.Length);
                break;
            }
        }

        retString = retString.Replace(".unity3d", string.Empty);
        retString = retString.Replace('_', '/');
        retString = RepairBundleIDString(retString);
        retString = retString.Replace("/lq", "_lq");
        retString = retString.Replace("/hq", "_hq");
        return retString;
    }

    public static string GetBundleName(string inBundlePath) {
        inBundlePath = inBundlePath.Replace("\\", "/");
        inBundlePath = inBundlePath.Replace("//", "/");

        // Skip a leading forward slash
        int startIndex = 0;
        if (inBundlePath[0] == '/') {
            startIndex = 1;
        }

        // Strip the trailing forward slash
        if (inBundlePath[inBundlePath.Length - 1] == '/') {
            inBundlePath = inBundlePath.Substring(startIndex, inBundlePath.Length - 1 - startIndex);
        }

        string fileName = inBundlePath
            .Replace(Application.dataPath + "/BundledAssets/Resources/", string.Empty)
            .Replace(Application.dataPath + "/BundledAssets/", string.Empty)
            .Replace("/", "_");
        return fileName;
    }

    static Dictionary<string, string> _getBundleFileNameCache = new Dictionary<string, string>();
    public static string GetBundleFileName(string inBundlePath, bool inEditorMode = false) {
        if (Application.isPlaying && _getBundleFileNameCache.ContainsKey(inBundlePath)) {
            return _getBundleFileNameCache[inBundlePath];
        }

        // Sanitize and enforce consistent paths and lowercase for what is returned
        inBundlePath = inBundlePath.Replace("\\", "/");
        inBundlePath = inBundlePath.Replace("//", "/");

        string simplePlatform = inEditorMode ? BundleManager2.GetSimplePlatformFromBuildTarget().ToString() : GetSimplePlatformFromRunTime().ToString();
        string fileName = simplePlatform + "_" +
            (inBundlePath
            .Replace(Application.dataPath + "/BundledAssets/Resources/", string.Empty)
            .Replace(Application.dataPath + "/BundledAssets/", string.Empty)
            .Replace("/", "_")) + ".unity3d";

        fileName = fileName.Replace("__", "_");
        fileName = fileName.Replace("_.unity3d", inEditorMode ? ".unity3d" : string.Empty);
        fileName = fileName.ToLower();

        if (Application.isPlaying) {
            _getBundleFileNameCache[inBundlePath] = fileName;
        }

        return fileName;
    }
}
