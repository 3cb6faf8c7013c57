/*
 * Slides this object's local position between two authored positions according to the camera's
 * aspect ratio. Start places it once, and Update places it again whenever the aspect has changed
 * since the last placement, which catches window or screen resizes.
 */
using UnityEngine;

public class FallingPhantoms3DUI : MonoBehaviour
{
    public Camera cam;
    public Vector3 position_4x3;
    public Vector3 position_16x9;

    /// <summary>
    /// Aspect used for the last placement; Update compares it with the live camera aspect to decide
    /// when to recompute.
    /// </summary>
    private float currentAspect;

    void Start()
    {
        ResetPosition();
    }

    void Update()
    {
        if (!Mathf.Approximately(currentAspect, cam.aspect))
        {
            ResetPosition();
        }
    }

    [ContextMenu("Set Standard Position from Current Value")]
    private void SetStandardPositionFromCurrentValue()
    {
        position_4x3 = transform.localPosition;
    }

    [ContextMenu("Set Widescreen Position from Current Value")]
    private void SetWidescreenPositionFromCurrentValue()
    {
        position_16x9 = transform.localPosition;
    }

    private void ResetPosition()
    {
        //4:3
        float standardAspect = 4.0f / 3.0f;
        //16:9
        float wideAspect = 16.0f / 9.0f;
        // Maps 4:3 to 0 and 16:9 to 1, clamped at both ends; for example, an aspect of 1.5 gives
        // (1.5 - 1.333) / (1.778 - 1.333) ≈ 0.375 of the way toward the widescreen position.
        float aspectRange = Mathf.Clamp01((cam.aspect - standardAspect) / (wideAspect - standardAspect));
        transform.localPosition = Vector3.Lerp(position_4x3, position_16x9, aspectRange);

        currentAspect = cam.aspect;
    }
}
