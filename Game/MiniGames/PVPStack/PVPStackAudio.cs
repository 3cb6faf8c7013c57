/*
 * Gives the stacking mini-game static methods for playing and stopping its sounds. Each method
 * reads the static instance inherited from MiniGameAudio and passes one CoreAudioSource field, set
 * in the inspector, to CoreAudioManager.PlaySound or StopSound. Every method returns without doing
 * anything when no instance exists, so gameplay code such as CakeLayer.ShowFrosting can call them
 * without first checking that an audio controller is in the scene. Stop methods use the same field
 * as their Play counterparts, so they act on the source the matching Play call started.
 */
using UnityEngine;

namespace MiniGames.PVPStack {
/// <summary>
/// My game audio controller. Attach it to your MiniGame manager.
/// </summary>
public class PVPStackAudio : MiniGameAudio<PVPStackAudio> {

    /// <summary>
    /// These sources are reached only through the static methods below, never through a direct
    /// reference held by callers.
    /// </summary>
    [Header("Gameplay Sounds")]
    public CoreAudioSource  howToPlayMusic;
    public CoreAudioSource  gameplayIntro;
    public CoreAudioSource  gameplayMusic;
    public CoreAudioSource  roomAmbience;
    /// <summary>
    /// The how-to-play animation sounds and the how-to-play music have separate stop methods, so
    /// each must be stopped on its own.
    /// </summary>
    public CoreAudioSource  howToPlayAnimations;
    public CoreAudioSource  badStack;
    public CoreAudioSource  greatStack;
    public CoreAudioSource  heightBonus;
    public CoreAudioSource  layerStacked;
    public CoreAudioSource  layerFrosting;
    public CoreAudioSource  frostingBag;
    public CoreAudioSource  cameraZoomOut;

    /// <summary>
    /// Countdown, timer and results sounds for the mini-game's UI.
    /// </summary>
    [Header("UI Sounds")]
    public CoreAudioSource  countdown321;
    public CoreAudioSource  countdownGo;
    public CoreAudioSource  timerTick;
    public CoreAudioSource  timerFinished;
    public CoreAudioSource  categoryPopup;
    /// <summary>
    /// PlayJudgingCategoryCheck maps these three in order to the Height, Accuracy and GemCount
    /// judging categories.
    /// </summary>
    public CoreAudioSource  roundResultsCheck1;
    public CoreAudioSource  roundResultsCheck2;
    public CoreAudioSource  roundResultsCheck3;
    
    
    // -------------------
    public static void PlayMusicHowToPlay() {
        // Without an instance the call is a no-op rather than a null dereference.
        if (instance != null) {
            CoreAudioManager.PlaySound(instance.howToPlayMusic);
        }
    }
    
    // -------------------
    public static void StopMusicHowToPlay() {
        // Stops the source started by PlayMusicHowToPlay.
        if (instance != null) {
            CoreAudioManager.StopSound(instance.howToPlayMusic);
        }
    }
    
    // -------------------
    public static void PlayMusicGameplayIntro() {
        if (instance != null) {
            CoreAudioManager.PlaySound(instance.gameplayIntro);
        }
    }
    
    // -------------------
    public static void PlayMusicGameplay() {
        if (instance != null) {
            CoreAudioManager.PlaySound(instance.gameplayMusic);
        }
    }
    
    // -------------------
    public static void StartRoomAmbience() {
        if (instance != null) {
            CoreAudioManager.PlaySound(instance.roomAmbience);
        }
    }
    
    // -------------------
    public static void StopRoomAmbience() {
        // Stops the looping source started by StartRoomAmbience.
        if (instance != null) {
            CoreAudioManager.StopSound(instance.roomAmbience);
        }
    }
    
    // -------------------
    public static void PlayBadStack() {
        if (instance != null) {
            CoreAudioManager.PlaySound(instance.badStack);
        }
    }
    
    // -------------------
    public static void PlayGreatStack() {
        if (instance != null) {
            CoreAudioManager.PlaySound(instance.greatStack);
        }
    }
    
    // -------------------
    public static void PlayHeightBonus() {
        if (instance != null) {
            CoreAudioManager.PlaySound(instance.heightBonus);
        }
    }
    
    // -------------------
    public static void PlayLayerStacked() {
        if (instance != null) {
            CoreAudioManager.PlaySound(instance.layerStacked);
        }
    }
    
    // -------------------
    public static void PlayHowToPlayAnimationSounds() {
        if (instance != null) {
            CoreAudioManager.PlaySound(instance.howToPlayAnimations);
        }
    }
    
    // -------------------
    public static void StopHowToPlayAnimationSounds() {
        if (instance != null) {
            CoreAudioManager.StopSound(instance.howToPlayAnimations);
        }
    }
    
    // -------------------
    public static void PlayLayerFrosting() {
        if (instance != null) {
            CoreAudioManager.PlaySound(instance.layerFrosting);
        }
    }
    
    // -------------------
    public static void PlayFrostingBag() {
        if (instance != null) {
            CoreAudioManager.PlaySound(instance.frostingBag);
        }
    }
    
    // -------------------
    public static void PlayCameraZoomOut() {
        if (instance != null) {
            CoreAudioManager.PlaySound(instance.cameraZoomOut);
        }
    }
    
    // -------------------
    public static void PlayCountdown321() {
        if (instance != null) {
            CoreAudioManager.PlaySound(instance.countdown321);
        }
    }

    // -------------------
    public static void PlayCountdownGo() {
        if (instance != null) {
            CoreAudioManager.PlaySound(instance.countdownGo);
        }
    }

    // -------------------
    public static void PlayTimerTick() {
        if (instance != null) {
            CoreAudioManager.PlaySound(instance.timerTick);
        }
    }
    
    // -------------------
    public static void PlayTimerFinished() {
        if (instance != null) {
            CoreAudioManager.PlaySound(instance.timerFinished);
        }
    }
    
    // -------------------
    public static void PlayJudgingCategoryPopup() {
        if (instance != null) {
            CoreAudioManager.PlaySound(instance.categoryPopup);
        }
    }
    
    // -------------------
    public static void PlayJudgingCategoryCheck(JudgingCategory inCheckCount) {
        // The guard comes before the switch because every case reads a field of instance.
        if (instance == null) {
            return;
        }
        
        // Stays null for any category other than the three cases below, so an unhandled category
        // plays no sound.
        CoreAudioSource sound = null;
        switch (inCheckCount) {
            case JudgingCategory.Height:
                sound = instance.roundResultsCheck1;
                break;
            case JudgingCategory.Accuracy:
                sound = instance.roundResultsCheck2;
                break;
            case JudgingCategory.GemCount:
                sound = instance.roundResultsCheck3;
                break;
        }
        
        // Also skips a check sound whose field was left unassigned in the inspector.
        if (sound != null) {
            CoreAudioManager.PlaySound(sound);
        }
    }
    
}
}
