/*
 * Sound hooks for the e-book mini game. Each inspector-assigned CoreAudioSource has a static Play
 * method that plays it through CoreAudioManager. Every method first checks the shared instance
 * from MiniGameAudio, so calls made when no audio object exists do nothing.
 */
using UnityEngine;

public class EBookAudio : MiniGameAudio<EBookAudio>
{
    /// <summary>
    /// The sources are set in the inspector; each Play method passes its field to PlaySound
    /// unchanged.
    /// </summary>
    [Header("Gameplay Audio")]
    public CoreAudioSource eBStars;
    public CoreAudioSource pNCardFlipBack;
    public CoreAudioSource eBStickerPickup;
    public CoreAudioSource eBStickerPlaced;
    public CoreAudioSource buttonselect;
    public CoreAudioSource bSPurchase;
    public CoreAudioSource pageTurnNext;
    public CoreAudioSource pageTurnPrev;



    /// <summary>
    /// Static, so callers need no reference to the audio object; the instance check covers scenes
    /// where it is absent.
    /// </summary>
    public static void PlayEBStars()
    {
        if (instance)
        {
            CoreAudioManager.PlaySound(instance.eBStars);
        }
    }
    public static void PlayPNCardFlipBack()
    {
        if (instance)
        {
            CoreAudioManager.PlaySound(instance.pNCardFlipBack);
        }
    }
    public static void PlayEBStickerPickup()
    {
        if (instance)
        {
            CoreAudioManager.PlaySound(instance.eBStickerPickup);
        }
    }
    public static void PlayEBStickerPlaced()
    {
        if (instance)
        {
            CoreAudioManager.PlaySound(instance.eBStickerPlaced);
        }
    }
    public static void PlayButtonselect()
    {
        if (instance)
        {
            CoreAudioManager.PlaySound(instance.buttonselect);
        }
    }
    public static void PlayBSPurchase()
    {
        if (instance)
        {
            CoreAudioManager.PlaySound(instance.bSPurchase);
        }
    }
    public static void PlayPageTurnNext()
    {
        if (instance)
        {
            CoreAudioManager.PlaySound(instance.pageTurnNext);
        }
    }
    public static void PlayPageTurnPrev()
    {
        if (instance)
        {
            CoreAudioManager.PlaySound(instance.pageTurnPrev);
        }
    }
}
