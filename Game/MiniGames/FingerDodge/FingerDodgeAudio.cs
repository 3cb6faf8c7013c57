/*
 * Static entry points that play the finger-dodge mini-game's sounds through CoreAudioManager,
 * using the clips assigned on the singleton instance inherited from MiniGameAudio. Each call does
 * nothing when no instance exists, so callers need no checks of their own. The direction-change
 * and pickup sounds pass a world position with the clip. PlayFailStinger stops the scene music
 * before its stinger, and RestartMusic starts it again.
 */
using UnityEngine;

namespace MiniGames.FingerDodge
{
    public class FingerDodgeAudio : MiniGameAudio<FingerDodgeAudio> 
    {
        /// <summary>
        /// Clip slots are assigned on the instance; each static Play method reads exactly one of
        /// them.
        /// </summary>
        public CoreAudioSource touchStart;
        public CoreAudioSource failStinger;
        public CoreAudioSource snowImpact;
        public CoreAudioSource gameOver;
        public CoreAudioSource introSplash;
        public CoreAudioSource impactSFX;
        public CoreAudioSource changeDirectionSmall;
        public CoreAudioSource changeDirectionLarge;
        public CoreAudioSource changeDirectionWatcher;
        public CoreAudioSource goalCompleteSFX;
        public CoreAudioSource meterMarker;
        public CoreAudioSource pickUpRed;
        public CoreAudioSource pickUpBlue;
        public CoreAudioSource pickUpYellow;
        public CoreAudioSource pickUpGreen;
        public CoreAudioSource pickUpPurple;

        /// <summary>
        /// With no FingerDodgeAudio instance alive, this and the other Play calls drop the sound
        /// without error.
        /// </summary>
        public static void PlayTouchStart()
        {
            if(instance != null)
            {
                CoreAudioManager.PlaySound(instance.touchStart, 0);
            }
        }

        /// <summary>
        /// Music is stopped before the instance check, so it stops even when the stinger itself
        /// cannot play.
        /// </summary>
        public static void PlayFailStinger()
        {
            CoreSceneMusic.Stop();
            if(instance != null)
            {
                CoreAudioManager.PlaySound(instance.failStinger, 0);
            }
        }
        
        public static void PlaySnowImpact()
        {
            if(instance != null)
            {
                CoreAudioManager.PlaySound(instance.snowImpact, 0);
            }
        }
        
        public static void PlayGameOver()
        {
            if(instance != null)
            {
                CoreAudioManager.PlaySound(instance.gameOver, 0);
            }
        }
        
        public static void PlayIntroSplash()
        {
            if(instance != null)
            {
                CoreAudioManager.PlaySound(instance.introSplash, 0);
            }
        }
        
        public static void PlayImpactSFX()
        {
            if(instance != null)
            {
                CoreAudioManager.PlaySound(instance.impactSFX, 0);
            }
        }
        
        /// <summary>
        /// Positional overload: the clip is played at inPosition in the world rather than without a
        /// position.
        /// </summary>
        public static void PlayChangeDirectionSmall(Vector3 inPosition)
        {
            if(instance != null)
            {
                CoreAudioManager.PlaySound(instance.changeDirectionSmall, inPosition, 0);
            }
        }
        
        /// <summary>
        /// Same as the small direction change, but uses the large clip.
        /// </summary>
        public static void PlayChangeDirectionLarge(Vector3 inPosition)
        {
            if(instance != null)
            {
                CoreAudioManager.PlaySound(instance.changeDirectionLarge, inPosition, 0);
            }
        }
        
        /// <summary>
        /// Same positional call, using the watcher clip.
        /// </summary>
        public static void PlayChangeDirectionWatcher(Vector3 inPosition)
        {
            if(instance != null)
            {
                CoreAudioManager.PlaySound(instance.changeDirectionWatcher, inPosition, 0);
            }
        }
        
        public static void PlayGoalCompleteSFX()
        {
            if(instance != null)
            {
                CoreAudioManager.PlaySound(instance.goalCompleteSFX, 0);
            }
        }
        
        /// <summary>
        /// Non-positional, like the touch, fail, impact and goal sounds.
        /// </summary>
        public static void PlayMeterMarker()
        {
            if(instance != null)
            {
                CoreAudioManager.PlaySound(instance.meterMarker, 0);
            }
        }
        
        /// <summary>
        /// Each of the five pickup colours has its own positional clip and method.
        /// </summary>
        public static void PlayPickUpRed(Vector3 inPosition)
        {
            if(instance != null)
            {
                CoreAudioManager.PlaySound(instance.pickUpRed, inPosition, 0);
            }
        }
        
        public static void PlayPickUpYellow(Vector3 inPosition)
        {
            if(instance != null)
            {
                CoreAudioManager.PlaySound(instance.pickUpYellow, inPosition, 0);
            }
        }
        
        public static void PlayPickUpPurple(Vector3 inPosition)
        {
            if(instance != null)
            {
                CoreAudioManager.PlaySound(instance.pickUpPurple, inPosition, 0);
            }
        }
        
        public static void PlayPickUpGreen(Vector3 inPosition)
        {
            if(instance != null)
            {
                CoreAudioManager.PlaySound(instance.pickUpGreen, inPosition, 0);
            }
        }
        
        public static void PlayPickUpBlue(Vector3 inPosition)
        {
            if(instance != null)
            {
                CoreAudioManager.PlaySound(instance.pickUpBlue, inPosition, 0);
            }
        }

        /// <summary>
        /// Pairs with PlayFailStinger, which stops the scene music.
        /// </summary>
        public static void RestartMusic()
        {
            CoreSceneMusic.Restart();
        }
    }
}
