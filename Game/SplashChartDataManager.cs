/*
 * Downloads and reloads the splash chart objects held in this manager's public fields, using
 * reflection, and holds splash completion until those downloads finish. InitCoroutine caches the
 * public instance fields and then starts one DownloadChart coroutine per chart that has a public
 * initMode field. Each coroutine keeps its field name in _downloadingChartList while it runs.
 * FinishCoroutine polls that list every frame and checks internet connectivity on each pass.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class SplashChartDataManager : SingletonManagerBase<SplashChartDataManager>
{
    public GlobalChartData globalChartData;
    public URLChartData urlChartData;
    public LocalizationChartData localizationChartData;
    public ManifestChartData manifestChartData;

    /// <summary>
    /// InitCoroutine fills this array, so DownloadAndReloadAllCharts must run after it.
    /// </summary>
    private static FieldInfo[] _fields;
    /// <summary>
    /// Holds the field names of charts whose download is in progress; FinishCoroutine waits until
    /// this list is empty.
    /// </summary>
    private List<string> _downloadingChartList = new List<string>();

    public override bool HasInitCoroutine()
    {
        return true;
    }

    public override IEnumerator InitCoroutine()
    {
        _fields = GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);

        DownloadAndReloadAllCharts();

        yield break;
    }

    private IEnumerator DownloadChart(FieldInfo inField)
    {
        _downloadingChartList.Add(inField.Name);

        // The chart object's StartDownloadCSVChartRunTime and SetInstance methods are looked up by
        // name and invoked, in that order.
        MethodInfo methodDownload = inField.GetValue(this).GetType().GetMethod("StartDownloadCSVChartRunTime");
        methodDownload.Invoke(inField.GetValue(this), null);
        
        MethodInfo methodSetInstance = inField.GetValue(this).GetType().GetMethod("SetInstance", BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
        methodSetInstance.Invoke(inField.GetValue(this), null);

        FieldInfo fieldIsDownloading = inField.GetValue(this).GetType().GetField("isDownloading", BindingFlags.Instance | BindingFlags.Public);

        // The do-while reads the chart's public isDownloading flag before each yield, so the
        // reload happens one frame after the flag is seen as false at the earliest.
        bool isDownloading = false;
        do
        {
            isDownloading = (bool)fieldIsDownloading.GetValue(inField.GetValue(this));
            yield return null;
        } while (isDownloading);

        // Reload chart
        MethodInfo methodLazyReload = inField.GetValue(this).GetType().GetMethod("LazyReload", BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
        // Removing the name only after LazyReload has run lets FinishCoroutine treat the chart as
        // fully reloaded.
        methodLazyReload.Invoke(inField.GetValue(this), null);

        _downloadingChartList.Remove(inField.Name);

        yield break;
    }

    public void DownloadAndReloadAllCharts()
    {
        Dbg.Log("Downloading and reloading all splash charts");

        if (GlobalSettingsManager.instance == null)
        {
            Dbg.LogError("************************* GlobalSettingsManager.instance is NULL");
            return;
        }

        // Only ONLINE_WITHOUT_DOWNLOAD starts downloads; any other mode queues nothing, so
        // FinishCoroutine's wait loop exits at once.
        if (GlobalSettingsManager.instance.chartMode != ChartMode.ONLINE_WITHOUT_DOWNLOAD)
        {
            return;
        }

        for (int i = 0; i < _fields.Length; i++)
        {
            // Charts whose type lacks a public instance initMode field are skipped.
            FieldInfo fieldInitMode = _fields[i].GetValue(this).GetType().GetField("initMode", BindingFlags.Instance | BindingFlags.Public);
            if(fieldInitMode == null)
            {
                continue;
            }

            // These coroutines run on GCR's instance and are not awaited here.
            GCR.instance.StartCoroutine(DownloadChart(_fields[i]));
        }
    }

    public override bool HasFinishCoroutine()
    {
        return true;
    }

    public override IEnumerator FinishCoroutine()
    {
        bool internetConnected = false;
        yield return GCR.instance.StartCoroutine(SharedUtils.InternetConnected(connected =>
        {
            internetConnected = connected;
        }));

        if (internetConnected == false)
        {
            UI_Splash.instance.ShowErrorPopup(SplashError.NO_INTERNET);
            LogError("NO INTERNET!");
            yield break;
        }

        // Each pass rechecks connectivity, so a lost connection ends the wait with the error popup
        // even while names remain in the list.
        while (_downloadingChartList.Count > 0)
        {
            yield return GCR.instance.StartCoroutine(SharedUtils.InternetConnected(connected =>
            {
                internetConnected = connected;
            }));

            if (internetConnected == false)
            {
                UI_Splash.instance.ShowErrorPopup(SplashError.NO_INTERNET);
                LogError("NO INTERNET!");
                yield break;
            }

            Log("Downloading splash charts...");

            yield return null;
        }

        yield break;
    }
}
