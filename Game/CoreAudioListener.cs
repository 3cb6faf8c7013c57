/*
 * Keeps a static reference to the last started listener so any transform can be moved to its
 * position and, optionally, rotation.
 */
using UnityEngine;

[AddComponentMenu("Audio/CoreAudioListener")]
public class CoreAudioListener : MonoBehaviour
{
    private static CoreAudioListener _instance = null;

    public bool matchRotation = false;

    public static void UpdateListenerTransform(Transform inTransform)
    {
        // Does nothing before a listener starts or after one is destroyed.
        if (_instance != null && inTransform != null)
        {
            inTransform.position = _instance.transform.position;

            if (_instance.matchRotation)
                inTransform.rotation = _instance.transform.rotation;
        }
    }

    void Start()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        _instance = null;
    }
}
