/*
 * Gives static entry points that play the hot cocoa machine's sounds through CoreAudioManager,
 * using sources assigned on the singleton instance. Every effect method does nothing when no
 * instance exists. The two light sounds never overlap, because starting either one first stops
 * both. Music goes through CoreSceneMusic instead and does not check the instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MiniGames.HotCocoaMachine {
/// <summary>
/// The sources are assigned in the inspector; the static methods reach them through the inherited
/// instance.
/// </summary>
public class HCMAudio : MiniGameAudio<HCMAudio> {

    [Header ("Game Sounds")]
    public CoreAudioSource              leverRelease;
    public CoreAudioSource		        powerOn;
    public CoreAudioSource              beverageOption;
    public CoreAudioSource              steam;
    public CoreAudioSource              beveragePour;
    public CoreAudioSource              whipMarshOption;
    public CoreAudioSource              enjoy;
    public CoreAudioSource              beverageSelect;
    public CoreAudioSource              whipCream;
    public CoreAudioSource              marshmallow;
    public CoreAudioSource              cupOptionZoom;
    public CoreAudioSource              cupTraySelect;
    public CoreAudioSource              cupOptionEnter;
    public CoreAudioSource              cupOptionExit;
    public CoreAudioSource              lightsSequence;
    public CoreAudioSource              lightsRandomLp;

    /// <summary>
    /// Unlike the effect methods, this does not check for an instance.
    /// </summary>
    public static void PlaySceneMusic() {
        CoreSceneMusic.Restart();
    }

    /// <summary>
    /// Each effect method checks instance before reading its source, so effects can be requested
    /// before the audio object exists or after it is gone.
    /// </summary>
    public static void PlayLeverRelease() {
        if(instance)
            CoreAudioManager.PlaySound(instance.leverRelease);
    }

    public static void PlayPowerOn() {
        if(instance)
            CoreAudioManager.PlaySound(instance.powerOn);
    }

    public static void PlayBeverageOption() {
        if(instance)
            CoreAudioManager.PlaySound(instance.beverageOption);
    }

    public static void PlaySteam() {
        if(instance)
            CoreAudioManager.PlaySound(instance.steam);
    }

    public static void PlayBeveragePour() {
        if(instance)
            CoreAudioManager.PlaySound(instance.beveragePour);
    }

    public static void PlayWhipMarshOption() {
        if(instance)
            CoreAudioManager.PlaySound(instance.whipMarshOption);
    }

    public static void PlayEnjoy() {
        if(instance)
            CoreAudioManager.PlaySound(instance.enjoy);
    }

    public static void PlayBeverageSelect() {
        if(instance)
            CoreAudioManager.PlaySound(instance.beverageSelect);
    }

    public static void PlayWhipCream() {
        if(instance)
            CoreAudioManager.PlaySound(instance.whipCream);
    }

    public static void PlayMarshmallow() {
        if(instance)
            CoreAudioManager.PlaySound(instance.marshmallow);
    }

    public static void PlayCupOptionZoom() {
        if(instance)
            CoreAudioManager.PlaySound(instance.cupOptionZoom);
    }

    public static void PlayCupTraySelect() {
        if(instance)
            CoreAudioManager.PlaySound(instance.cupTraySelect);
    }

    public static void PlayCupOptionEnter() {
        if(instance)
            CoreAudioManager.PlaySound(instance.cupOptionEnter);
    }

    public static void PlayCupOptionExit() {
        if(instance)
            CoreAudioManager.PlaySound(instance.cupOptionExit);
    }

    /// <summary>
    /// Both light sources are stopped before the sequence starts, so the random loop cannot keep
    /// playing under it.
    /// </summary>
    public static void PlayLightsSequence() {
        StopLightLoops();
        if(instance)
            CoreAudioManager.PlaySound(instance.lightsSequence);
    }

    public static void PlayLightsRandomLoop() {
        StopLightLoops();
        if(instance)
            CoreAudioManager.PlaySound(instance.lightsRandomLp);
    }

    /// <summary>
    /// Stops both light sources whichever one is playing, with the same instance check as the play
    /// methods.
    /// </summary>
    static void StopLightLoops() {
        if(instance) {
            CoreAudioManager.StopSound(instance.lightsRandomLp);
            CoreAudioManager.StopSound(instance.lightsSequence);
        }
    }
}

}
