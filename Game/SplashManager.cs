/*
 * Runs the splash-scene startup. It waits for the splash core and global settings, clears objects
 * left over from earlier scenes, and caches localized error and button strings. It then checks a
 * series of launch gates in order: a pending initError, an internet connection, a version match,
 * and an "updating" flag. The first gate that fails shows its error popup and stops the flow. If
 * all pass, it deinitializes the splash managers, loads the "Main" scene additively, and destroys
 * the splash core object. It also keeps a static registry of persistent objects that are destroyed
 * at the next splash startup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SplashManager : SingletonManagerBase<SplashManager>
{
    /// <summary>
    /// Set from outside before this manager starts. MStartCoroutine shows it as a popup and then
    /// resets it to NONE, so each error is reported once.
    /// </summary>
    [System.NonSerialized] public static SplashError initError = SplashError.NONE;

    /// <summary>
    /// Objects registered here survive scene loads until DestroySceneObjects destroys them and
    /// empties the list.
    /// </summary>
    private static List<GameObject> _doNotDestroyOnLoadList = new List<GameObject>();

    private string _currentVersion;
    private string _storeVersion;
    private string _currentUnityVersion = "?";

    public string 	currentVersion							{ get { return _currentVersion; } }
    public string 	storeVersion							{ get { return _storeVersion; } }
    public string 	currentUnityVersion						{ get { return _currentUnityVersion; } }

    public bool     internetConnected 						{ get; private set; }

    public string 	errorTimeout 							{ get; private set; }
    public string 	errorBundleIncompatible 				{ get; private set; }
    public string 	errorSuspended 							{ get; private set; }
    public string 	errorSuspendedPermanent 				{ get; private set; }
    public string 	errorNoInternet 						{ get; private set; }
    public string 	errorWrongVersion 						{ get; private set; }
    public string 	errorOutOfSpace							{ get; private set; }
    public string 	errorNoCharts							{ get; private set; }
    public string 	errorChart								{ get; private set; }
    public string 	errorWrongUnity							{ get; private set; }
    public string 	errorUpdating							{ get; private set; }
    public string	errorUnencryptedCharts					{ get; private set; }
    public string 	btnRetry								{ get; private set; }
    public string 	btnOk									{ get; private set; }
    public string 	btnUpdate								{ get; private set; }

    public override bool HasInitCoroutine()
    {
        return true;
    }

    public override IEnumerator InitCoroutine()
    {
        Dbg.Log("SplashManager Init");
        // Runs the splash flow on the GCR instance and returns at once, so this manager's init
        // finishes without waiting for any of the checks below.
        GCR.instance.StartCoroutine(MStartCoroutine());
        yield break;
    }

    IEnumerator MStartCoroutine()
    {
        Log("SplashManager MStartCoroutine Splash Screen");
        StopwatchTracking.StartStopwatch("SplashManagerWaitForGlobalSettings");
        // Polls once per frame until the splash core reports it is loaded and the global settings
        // singleton exists; there is no timeout.
        while (!SplashCore.loaded || SingletonManagerBase<GlobalSettingsManager>.instance == null)
        {
            yield return null;
        }
        StopwatchTracking.FinishStopwatch("SplashManagerWaitForGlobalSettings");

        if (SingletonManagerBase<GlobalSettingsManager>.instance == null)
        {
            Dbg.LogError("NULL GLOBAL!");
        }

        //disable sleep settings
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Clears every listener on CoreMessageManager, not only this manager's own, before
        // registering CoreLoaded.
        CoreMessageManager.ClearListeners();
        CoreMessageManager.AddListener("CoreLoaded", CoreLoaded);

        // Waits for DestroySceneObjects to finish, including its two end-of-frame waits, before
        // assets are cleared.
        yield return StartCoroutine(DestroySceneObjects());

        SharedUtils.ClearAssets(true);

        //get splash related localized strings
        errorChart = ChartDataObject<LocalizationDef, LocalizationChartData>.instance.Get("28062", "-1");
        errorTimeout = ChartDataObject<LocalizationDef, LocalizationChartData>.instance.Get("2659", "-1");
        errorBundleIncompatible = ChartDataObject<LocalizationDef, LocalizationChartData>.instance.Get("26525", "-1");
        errorSuspended = ChartDataObject<LocalizationDef, LocalizationChartData>.instance.Get("2665", "-1");
        errorSuspendedPermanent = ChartDataObject<LocalizationDef, LocalizationChartData>.instance.Get("18124", "-1");
        errorNoInternet = ChartDataObject<LocalizationDef, LocalizationChartData>.instance.Get("22002", "-1");
        errorWrongVersion = ChartDataObject<LocalizationDef, LocalizationChartData>.instance.Get("20553", "-1");
        errorOutOfSpace = ChartDataObject<LocalizationDef, LocalizationChartData>.instance.Get("20554", "-1");
        errorNoCharts = ChartDataObject<LocalizationDef, LocalizationChartData>.instance.Get("20555", "-1");
        errorUnencryptedCharts = ChartDataObject<LocalizationDef, LocalizationChartData>.instance.Get("22000", "-1");
        errorUpdating = ChartDataObject<LocalizationDef, LocalizationChartData>.instance.Get("20556", "-1");
        errorWrongUnity = ChartDataObject<LocalizationDef, LocalizationChartData>.instance.Get("20587", "-1");
        btnOk = ChartDataObject<LocalizationDef, LocalizationChartData>.instance.Get("2552", "-1");
        btnRetry = ChartDataObject<LocalizationDef, LocalizationChartData>.instance.Get("18155", "-1");
        btnUpdate = ChartDataObject<LocalizationDef, LocalizationChartData>.instance.Get("20557", "-1");

        // A preset error takes priority over every other check. It ends the flow before the
        // internet and version tests run.
        if (initError != SplashError.NONE)
        {
            UI_Splash.instance.ShowErrorPopup(initError);
            initError = SplashError.NONE;
            yield break;
        }

        //extra internet connect test as a started coroutine
        yield return GCR.instance.StartCoroutine(SharedUtils.InternetConnected((bool connected) => { internetConnected = connected; }));
        if (!internetConnected)
        {
            UI_Splash.instance.ShowErrorPopup(SplashError.NO_INTERNET);
            LogError("NO INTERNET!");
            yield break;
        }

        //make sure that we are ok to launch the game
        _currentVersion = SingletonManagerBase<GlobalSettingsManager>.instance.version;
        Log("_currentVersion: " + _currentVersion);
        // The stringValue of this def is compared to the running version as an exact string. For
        // example, "1.2" and "1.2.0" do not match and produce WRONG_VERSION. If the def is
        // missing, NO_CHARTS is shown instead.
        var globalDef = ChartDataObject<GlobalDef, GlobalChartData>.GetDefWithDefID("17379", true);
        if (globalDef == null)
        {
            LogError("Can't find GlobalDefDefines.REQUIREDVERSION");
            UI_Splash.instance.ShowErrorPopup(SplashError.NO_CHARTS);
            yield break;
        }
        _storeVersion = globalDef.stringValue;
        Log("_storeVersion: " + _storeVersion);
        if (_currentVersion != _storeVersion)
        {
            UI_Splash.instance.ShowErrorPopup(SplashError.WRONG_VERSION);
            yield break;
        }

        // A missing def counts as not updating. Only a def whose boolValue is true blocks launch.
        bool buildUpdating = false;
        var androidBuildDef = ChartDataObject<GlobalDef, GlobalChartData>.GetDefWithDefID("19650", true);
        if (androidBuildDef != null)
        {
            buildUpdating = androidBuildDef.boolValue;
        }
        if (buildUpdating)
        {
            UI_Splash.instance.ShowErrorPopup(SplashError.UPDATING);
            yield break;
        }

        //deinit managers on this scene
        CoreBase<SplashCore>.instance.DeinitManagers();

        yield return null;

        //finally
        LevelManager.LoadLevelAdditive("Main");
        Destroy(CoreBase<SplashCore>.instance.gameObject);
    }

    public override void MUpdate()
    {
        SharedUtils.CheckForAndroidQuit();
    }

    public override void MOnDestroy()
    {
        // Clears the singleton reference so it does not point at a destroyed manager, and removes
        // the listener added at startup.
        _instance = null;
        CoreMessageManager.RemoveListener("CoreLoaded", CoreLoaded);
    }

    public void CoreLoaded(IMessage inMessage)
    {
    }

    public static void RegisterDoNotDestroyOnLoadObject(GameObject inObj)
    {
        // Registering the same object twice is ignored, so each object appears in the list at most
        // once.
        if (_doNotDestroyOnLoadList.Contains(inObj))
        {
            return;
        }
        _doNotDestroyOnLoadList.Add(inObj);
    }
    public static void UnregisterDoNotDestroyOnLoadObject(GameObject inObj)
    {
        // Unregistering an object that was never registered does nothing.
        if (!_doNotDestroyOnLoadList.Contains(inObj))
        {
            return;
        }
        _doNotDestroyOnLoadList.Remove(inObj);
    }

    IEnumerator DestroySceneObjects()
    {
        //clear any outstanding globals
        for (int dontDestroyIndex = 0; dontDestroyIndex < _doNotDestroyOnLoadList.Count; ++dontDestroyIndex)
        {
            // Entries already destroyed elsewhere compare equal to null in Unity and are skipped.
            if (_doNotDestroyOnLoadList[dontDestroyIndex] == null)
            {
                continue;
            }
            Dbg.LogError("Destroying DoNotDestroyObj: " + _doNotDestroyOnLoadList[dontDestroyIndex].name);
            Destroy(_doNotDestroyOnLoadList[dontDestroyIndex]);
        }
        _doNotDestroyOnLoadList.Clear();

        yield return new WaitForEndOfFrame(); //wait till at end of frame since preloaded objects are created at the DontDestroyOnLoad position before our manager inits
        yield return new WaitForEndOfFrame();
    }
}
