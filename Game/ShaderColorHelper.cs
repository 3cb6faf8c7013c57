/*
 * Writes shaderColor into the renderer material's _Color every frame and can run a timed alpha
 * fade. Fade, or setting doFade directly, arms the fade; the next Update sets alpha to startAlpha
 * and starts a countdown from fadeTime. Each later frame interpolates toward endAlpha until the
 * timer drops below zero.
 */
using UnityEngine;

//============================================================================
public class ShaderColorHelper : MonoBehaviour
{
    [Header("Fade")]
    public bool doFade;
    public float endAlpha;
    public Color shaderColor = Color.white;
    public float fadeTime = 1.0f;
    public float startAlpha = 1.0f;

    private Renderer myRenderer;
    /// <summary>
    /// -1 means no fade is running; values of zero or more count down the seconds left.
    /// </summary>
    float _fadeTimer = -1;

    //============================================================================
    void Start()
    {
        myRenderer = GetComponent<Renderer>();

        // If we don't do this then we take one frame to update...
        SetShaderColor();
    }

    //============================================================================
    void Update()
    {
        if (doFade)
        {
            shaderColor.a = startAlpha;
            _fadeTimer = fadeTime;
            doFade = false;
        }
        else if (_fadeTimer >= 0)
        {
            _fadeTimer -= Time.deltaTime;
            // With fadeTime 2, start 1 and end 0, a timer of 1.5 gives progress 0.25 and alpha
            // 0.75. On the frame the timer first goes negative alpha lands exactly on endAlpha,
            // and the fade then stops.
            shaderColor.a = Mathf.Lerp(startAlpha, endAlpha, 1.0f - Mathf.Clamp01(_fadeTimer / fadeTime));
        }

        SetShaderColor();
    }

    //============================================================================
    void SetShaderColor()
    {
        if (myRenderer == null)
        {
            // Without a Renderer on this object the color is never applied.
            return;
        }

        myRenderer.material.SetColor("_Color", shaderColor);
    }

    //============================================================================
    public void Fade()
    {
        doFade = true;
    }

    //============================================================================
    public void Fade(float inTime, float inStartAlpha, float inEndAlpha)
    {
        // The new values are stored and the fade is started on the next Update.
        fadeTime = inTime;
        startAlpha = inStartAlpha;
        endAlpha = inEndAlpha;
        doFade = true;
    }
}
