/*
 * Plays a particle effect in a popup and closes the popup when the effect's duration ends. Open
 * loads the bundled window, assigns the style, and enables the matching particle system. It also
 * hides the loading state on the parent-challenge window if that window exists.
 */
using System;
using DG.Tweening;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_Particles : AJPWWindow
{
    public Style particleStyle;
    public ParticleSystem particleStars;
    private float duration;

    public static void Open(Style inStyle)
    {
        Action<AJPWWindow> completeCallback = delegate(AJPWWindow window)
        {
            UI_Popup_Particles popup = AJPWWindowManager.GetWindow("UI_Popup_Particles") as UI_Popup_Particles;
            popup.particleStyle = inStyle;
            popup.EnableParticle();
            if (UI_Window_ParentChallenge.instance != null)
            {
                UI_Window_ParentChallenge.instance.Loading(false);
            }
        };
        GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Popup_Particles", completeCallback));
    }

    public void EnableParticle()
    {
        // The stars system is active only for Style.Stars.
        SharedUtils.SetActiveUI(particleStars.gameObject, particleStyle == Style.Stars);
        switch (particleStyle)
        {
            case Style.Stars:
                duration = particleStars.main.duration;
                break;
        }
        // With Style.None the switch leaves duration at its previous value, which is 0 on a fresh
        // instance, so Close is scheduled with no delay.
        Invoke("Close", duration);
    }

    public enum Style
    {
        None,
        Stars,
    }
}
