/*
 * Plays the mini game's sound effects and controls its scene music through static calls. The calls
 * go through CoreAudioManager and use audio sources assigned on the single scene instance. Each
 * effect method does nothing when no instance exists, so gameplay code such as gem pickups and the
 * game manager can call it at any time. The rolling sound is started from player movement only
 * while the game isn't paused. Update stops the rolling sound whenever time scale is zero.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace MiniGames.PhantomBlast {
    public class PhantomBlastAudio : MiniGameAudio<PhantomBlastAudio> {
        [Header("UI Sounds")]
        public CoreAudioSource levelSelectSlideSource;
        public CoreAudioSource startLevelDisplayInSource;
        public CoreAudioSource startLevelDisplayOutSource;
        
        [Header("Player Sounds")]
        public CoreAudioSource rollingSound;
        public CoreAudioSource hedgeHogFallSource;
        public CoreAudioSource hedgeHogFlipSource;
        public CoreAudioSource playerCollisionSource;
        
        [Header("Gameplay Sounds")]
        public CoreAudioSource gemCollectedSource;
        public CoreAudioSource moverSfx;

        /// <summary>
        /// Restarts only when the music isn't already playing. Both game setup and every level
        /// start call this, so a track already playing is not cut back to its beginning.
        /// </summary>
        public static void RestartPBMusic() {
            if (CoreSceneMusic.IsPlaying == false) {
                CoreSceneMusic.Restart();
            }
        }

        public static void StopPBMusic() {
            CoreSceneMusic.Stop();
        }

        public static void HandlePlayerMovement() {
            // Each reference is checked, so calling this every frame is harmless before the
            // manager or audio instance exists, or when no rolling source is assigned. The
            // IsPlaying check keeps repeated calls from restarting the sound every frame.
            if (PhantomBlastGameManager.instance != null && PhantomBlastGameManager.instance.IsPaused() == false && instance && instance.rollingSound && instance.rollingSound.IsPlaying == false) {
                CoreAudioManager.PlaySound(instance.rollingSound, 0, null);
            }
        }

        /// <summary>
        /// This is the only effect played at a world position; the others use the non-positional
        /// overload.
        /// </summary>
        public static void PlayMoverSound(Vector3 inPosition) {
            if (instance) {
                CoreAudioManager.PlaySound(instance.moverSfx, inPosition, 0f);
            }
        }

        public static void PlayGemCollected() {
            if (instance) {
                CoreAudioManager.PlaySound(instance.gemCollectedSource, 0, null);
            }
        }
        
        public static void PlayStartLevelDisplayIn() {
            if (instance) {
                CoreAudioManager.PlaySound(instance.startLevelDisplayInSource, 0, null);
            }
        }
        
        public static void PlayStartLevelDisplayOut() {
            if (instance) {
                CoreAudioManager.PlaySound(instance.startLevelDisplayInSource, 0, null);
            }
        }
        
        public static void PlayLevelSelectSlide() {
            if (instance) {
                CoreAudioManager.PlaySound(instance.levelSelectSlideSource, 0, null);
            }
        }
        
        public static void PlayHedgeHogFlip() {
            if (instance) {
                CoreAudioManager.PlaySound(instance.hedgeHogFlipSource, 0, null);
            }
        }
        
        public static void PlayPlayerDeath() {
            if (instance) {
                CoreAudioManager.PlaySound(instance.hedgeHogFallSource, 0, null);
            }
        }

        public static void PlayPlayerCollision() {
            if (instance) {
                CoreAudioManager.PlaySound(instance.playerCollisionSource, 0, null);
            }
        }

        private void Update( ) {
            // HandlePlayerMovement only avoids starting the rolling sound while paused, and does
            // not stop one already playing. This check stops it as soon as time is frozen.
            if( UnityEngine.Time.timeScale == 0f && this.rollingSound.IsPlaying ) {
                this.rollingSound.Stop();
            }
        }
    }
}
