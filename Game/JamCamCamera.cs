/*
 * After this camera renders, calls PostRender on UI_Window_JamCam.instance if one exists.
 */
using UnityEngine;

public class JamCamCamera : MonoBehaviour
{
    private void OnPostRender()
    {
        if (UI_Window_JamCam.instance != null)
        {
            UI_Window_JamCam.instance.PostRender();
        }
    }
}
