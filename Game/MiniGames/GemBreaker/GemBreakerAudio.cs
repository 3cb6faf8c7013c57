/*
 * Plays Gem Breaker music and sound effects through one scene instance, reached through the
 * MiniGameAudio base's static instance. Each static Play method checks that the instance exists,
 * then plays one assigned CoreAudioSource through the private PlaySound, which skips unassigned
 * sources. The splash and level music methods switch between the splash track and the shared scene
 * music. The camera-shake sound is the only one with extra state: StopCamShake starts a fade that
 * Update runs down, and when the fade ends the sound is stopped and its volume restored.
 */
using MiniGames.GemBreaker;
using UnityEngine;

namespace MiniGames.GemBreaker
{
    public class GemBreakerAudio : MiniGameAudio<GemBreakerAudio>
    {
        [Header("Music")]
        public CoreAudioSource splashMusic;
        [Header("UI Sfx")]
        public CoreAudioSource levelLocked;
        public CoreAudioSource playButtonClicked;
        public CoreAudioSource levelPopup;
        public CoreAudioSource levelSelect;

        [Header("Gem Sfx")]
        public CoreAudioSource gemLaunch;
        public CoreAudioSource gemPop;
        public CoreAudioSource gemCollision;
        public CoreAudioSource gemWallCollision;
        public CoreAudioSource powerup;
        public CoreAudioSource powerupColor;
        public CoreAudioSource powerupBomb;
        public CoreAudioSource powerupDeath;
        public CoreAudioSource combo;
        public CoreAudioSource gemFall;
        public CoreAudioSource rockCrack;
        public CoreAudioSource rockBreak;
        public CoreAudioSource phantomDeath;

        [Header("Gameplay Sfx")]
        public CoreAudioSource addRow;
        public CoreAudioSource camShake;
        /// <summary>
        /// Length in seconds of the camera-shake fade that StopCamShake starts.
        /// </summary>
        public float camShakeFadeOutTime = 1.0f;
        public CoreAudioSource pillar;
        public CoreAudioSource points;
        /// <summary>
        /// Seconds left in a running fade; zero or below means no fade is running.
        /// camShakeOriginalVol holds the volume captured when the fade began.
        /// </summary>
        float camShakeFadeOutCur = 0.0f;
        float camShakeOriginalVol;

        //#############################################
        // Audio functions

        void Update()
        {
            // The volume falls in a straight line with the time left. Example: with a fade time of
            // 1.0, 0.25 s after StopCamShake the time left is 0.75, so t is 0.75 and the volume is
            // 75% of the captured value.
            if (camShakeFadeOutCur > 0.0f)
            {
                camShakeFadeOutCur -= Time.deltaTime;
                if (camShakeFadeOutCur <= 0.0f)
                {
                    // When time runs out the source is stopped and set back to the captured
                    // volume, so the next PlayCamShake starts at that volume rather than at the
                    // faded level.
                    camShake.Stop();
                    camShake.Volume = camShakeOriginalVol;
                }
                else
                {
                    float t = camShakeFadeOutCur / camShakeFadeOutTime;
                    camShake.Volume = Mathf.Lerp(0.0f, camShakeOriginalVol, t);
                }
            }
        }

        /// <summary>
        /// Stops the scene music and starts the splash track. It skips the track when it is
        /// unassigned or already playing, so repeated calls do not restart it.
        /// </summary>
        public static void PlayGBSplashMusic()
        {
            CoreSceneMusic.Stop();
            // Unity's bool conversion is false for a null or destroyed instance, so calls are
            // ignored when no audio object is alive.
            if (MiniGameAudio<GemBreakerAudio>.instance)
            {
                if ((MiniGameAudio<GemBreakerAudio>.instance.splashMusic != null)
                        && (MiniGameAudio<GemBreakerAudio>.instance.splashMusic.IsPlaying == false))
                    CoreAudioManager.PlaySound(MiniGameAudio<GemBreakerAudio>.instance.splashMusic);
            }
        }

        /// <summary>
        /// Stops the splash track when an instance exists, then restarts the scene music whether or
        /// not one does.
        /// </summary>
        public static void PlayGBLevelMusic()
        {
            if (MiniGameAudio<GemBreakerAudio>.instance)
                CoreAudioManager.StopSound(MiniGameAudio<GemBreakerAudio>.instance.splashMusic);

            CoreSceneMusic.Restart();
        }

        public static void PlayPlayButtonClicked()
        {
            if (MiniGameAudio<GemBreakerAudio>.instance)
                MiniGameAudio<GemBreakerAudio>.instance.PlaySound(MiniGameAudio<GemBreakerAudio>.instance.playButtonClicked);
        }

        public static void PlayLevelPopup()
        {
            if (MiniGameAudio<GemBreakerAudio>.instance)
                MiniGameAudio<GemBreakerAudio>.instance.PlaySound(MiniGameAudio<GemBreakerAudio>.instance.levelPopup);
        }

        public static void PlayLevelLocked()
        {
            if (MiniGameAudio<GemBreakerAudio>.instance)
                MiniGameAudio<GemBreakerAudio>.instance.PlaySound(MiniGameAudio<GemBreakerAudio>.instance.levelLocked);
        }

        public static void PlayLevelSelect()
        {
            if (MiniGameAudio<GemBreakerAudio>.instance)
                MiniGameAudio<GemBreakerAudio>.instance.PlaySound(MiniGameAudio<GemBreakerAudio>.instance.levelSelect);
        }

        public static void PlayGemLaunched()
        {
            if (MiniGameAudio<GemBreakerAudio>.instance)
                MiniGameAudio<GemBreakerAudio>.instance.PlaySound(MiniGameAudio<GemBreakerAudio>.instance.gemLaunch);
        }

        public static void PlayGemPopped()
        {
            if (MiniGameAudio<GemBreakerAudio>.instance)
                MiniGameAudio<GemBreakerAudio>.instance.PlaySound(MiniGameAudio<GemBreakerAudio>.instance.gemPop);
        }

        public static void PlayRockBroke()
        {
            if (MiniGameAudio<GemBreakerAudio>.instance)
                MiniGameAudio<GemBreakerAudio>.instance.PlaySound(MiniGameAudio<GemBreakerAudio>.instance.rockBreak);
        }

        public static void PlayRockCracked()
        {
            if (MiniGameAudio<GemBreakerAudio>.instance)
                MiniGameAudio<GemBreakerAudio>.instance.PlaySound(MiniGameAudio<GemBreakerAudio>.instance.rockCrack);
        }

        public static void PlayGemCollisionWithGem()
        {
            if (MiniGameAudio<GemBreakerAudio>.instance)
                MiniGameAudio<GemBreakerAudio>.instance.PlaySound(MiniGameAudio<GemBreakerAudio>.instance.gemCollision);
        }

        public static void PlayGemCollisionWithWall()
        {
            if (MiniGameAudio<GemBreakerAudio>.instance)
                MiniGameAudio<GemBreakerAudio>.instance.PlaySound(MiniGameAudio<GemBreakerAudio>.instance.gemWallCollision);
        }

        public static void PlayAddGemRow()
        {
            if (MiniGameAudio<GemBreakerAudio>.instance)
                MiniGameAudio<GemBreakerAudio>.instance.PlaySound(MiniGameAudio<GemBreakerAudio>.instance.addRow);
        }

        /// <summary>
        /// Plays the generic powerup source.
        /// </summary>
        public static void PlayChain()
        {
            if (MiniGameAudio<GemBreakerAudio>.instance)
                MiniGameAudio<GemBreakerAudio>.instance.PlaySound(MiniGameAudio<GemBreakerAudio>.instance.powerup);
        }

        public static void PlayPowerupColor()
        {
            if (MiniGameAudio<GemBreakerAudio>.instance)
                MiniGameAudio<GemBreakerAudio>.instance.PlaySound(MiniGameAudio<GemBreakerAudio>.instance.powerupColor);
        }

        public static void PlayPowerupBomb()
        {
            if (MiniGameAudio<GemBreakerAudio>.instance)
                MiniGameAudio<GemBreakerAudio>.instance.PlaySound(MiniGameAudio<GemBreakerAudio>.instance.powerupBomb);
        }

        public static void PlayPowerupDeath()
        {
            if (MiniGameAudio<GemBreakerAudio>.instance)
                MiniGameAudio<GemBreakerAudio>.instance.PlaySound(MiniGameAudio<GemBreakerAudio>.instance.powerupDeath);
        }

        public static void PlayPoints()
        {
            if (MiniGameAudio<GemBreakerAudio>.instance)
                MiniGameAudio<GemBreakerAudio>.instance.PlaySound(MiniGameAudio<GemBreakerAudio>.instance.points);
        }

        public static void PlayCombo()
        {
            if (MiniGameAudio<GemBreakerAudio>.instance)
                MiniGameAudio<GemBreakerAudio>.instance.PlaySound(MiniGameAudio<GemBreakerAudio>.instance.combo);
        }

        public static void PlayGemFall()
        {
            if (MiniGameAudio<GemBreakerAudio>.instance)
                MiniGameAudio<GemBreakerAudio>.instance.PlaySound(MiniGameAudio<GemBreakerAudio>.instance.gemFall);
        }

        public static void PlayPhantomDeath()
        {
            if (MiniGameAudio<GemBreakerAudio>.instance)
                MiniGameAudio<GemBreakerAudio>.instance.PlaySound(MiniGameAudio<GemBreakerAudio>.instance.phantomDeath);
        }

        /// <summary>
        /// Starts the shake sound at its current volume; StopCamShake later fades it out instead of
        /// cutting it off.
        /// </summary>
        public static void PlayCamShake()
        {
            if (MiniGameAudio<GemBreakerAudio>.instance)
                MiniGameAudio<GemBreakerAudio>.instance.PlaySound(MiniGameAudio<GemBreakerAudio>.instance.camShake);
        }

        public static void PlayPillar()
        {
            if (MiniGameAudio<GemBreakerAudio>.instance)
                MiniGameAudio<GemBreakerAudio>.instance.PlaySound(MiniGameAudio<GemBreakerAudio>.instance.pillar);
        }

        /// <summary>
        /// Does not stop the sound itself. It starts the fade in Update by setting the time left to
        /// the full fade time and saving the current volume to restore afterwards.
        /// </summary>
        public static void StopCamShake()
        {
            if (MiniGameAudio<GemBreakerAudio>.instance)
            {
                MiniGameAudio<GemBreakerAudio>.instance.camShakeFadeOutCur
                    = MiniGameAudio<GemBreakerAudio>.instance.camShakeFadeOutTime;
                MiniGameAudio<GemBreakerAudio>.instance.camShakeOriginalVol
                    = MiniGameAudio<GemBreakerAudio>.instance.camShake.Volume;
            }
        }

        /// <summary>
        /// Unassigned sources are skipped, so a missing clip in the inspector stays silent instead
        /// of causing an error.
        /// </summary>
        void PlaySound(CoreAudioSource src)
        {
            if (src != null)
                src.Play();
        }
    }
}
