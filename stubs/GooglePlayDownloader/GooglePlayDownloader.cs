// Stand-in for the Google Play expansion-file (OBB) downloader plug-in, not the plug-in itself.
// Expansion files come from the Android store, which this machine has not: the download ends at
// once with nothing fetched, and nothing reaches a network.
using System.Collections;
using UnityEngine;

public static class GooglePlayDownloader
{
    public static IEnumerator DownloadOBB()
    {
        Debug.Log("No expansion-file service on " + Application.platform + ": nothing to download");
        yield break;
    }
}
