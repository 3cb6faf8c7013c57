/*
 * Startup gate: on Awake it reports a non-genuine build and starts a coroutine. Outside the
 * editor, the coroutine first waits until the storage permissions are granted. It then probes for
 * the platform's streaming-assets manifest and downloads the expansion file if the manifest is
 * missing, and only after both steps does it load the Splash scene.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class Permissions : MonoBehaviour
{
    public CommandLineChecker commandLineChecker;
    private void Awake()
    {
        if (Application.genuineCheckAvailable && !Application.genuine)
        {
            Dbg.Report("App not genuine on " + SystemInfo.deviceType);
        }
        
        StartCoroutine(Permission());
    }

    private System.Collections.IEnumerator Permission()
    {
        if(!Application.isEditor)
        {
            if (!AndroidPermissions.permissionAlreadyGranted)
            {
                AndroidPermissions.RequestPermissionExplanation(0);

                // Polls once per frame, because the grant result arrives through an asynchronous
                // callback that sets permissionGranted.
                yield return null;
                while (!AndroidPermissions.permissionGranted)
                {
                    yield return null;
                }

                yield return null;
            }
        }

        var streamingAssetsManifestExists = false;
        var filePath = Path.Combine(Application.streamingAssetsPath, "StreamingAssetsManifest_" + CoreBundleManager.GetSimplePlatformFromRunTime().ToString().ToLower() + ".txt");
        if (filePath.Contains("://"))
        {
            var www = new WWW(filePath);
            yield return www;
            streamingAssetsManifestExists = string.IsNullOrEmpty(www.error);
        }

        if (!streamingAssetsManifestExists && !Application.isEditor)
        {
            Debug.Log("OBB - START");
            yield return StartCoroutine(GooglePlayDownloader.DownloadOBB());
            Debug.Log("OBB - END");
        }

        SceneManager.LoadScene("Splash");
    }

    private void SetPlatformResolution()
    {
        // Divides before multiplying in integer math, so a 1920 by 1080 screen becomes 1440 by
        // 810.
        Screen.SetResolution(Screen.currentResolution.width / 4 * 3, Screen.currentResolution.height / 4 * 3, false);
        SharedUtils.EnableAutoRotate(true, false, ScreenOrientation.LandscapeLeft, null);

    }

}
