/*
 * Static entry points let checkers gameplay code trigger sounds without holding a reference to
 * this component, routing each call through the instance that Start stores in _instance and
 * OnDestroy clears. Most play methods check that instance first and quietly do nothing when none
 * is registered, so calls made before Start or after destruction are ignored. Update polls the
 * tutorial blinkers every frame and plays a blink cue only when one changes from hidden to
 * visible. RestartMusic leaves scene music alone if it is already playing.
 */
using System;
using UnityEngine;

namespace MiniGames.PVPCheckers
{
    public class CheckerAudio : MiniGameAudio<CheckerAudio>
    {
        /// <summary>
        /// Each source is assigned in the inspector and handed to CoreAudioManager.PlaySound by its
        /// matching play method.
        /// </summary>
        public CoreAudioSource CheckerMoveSource;
        public CoreAudioSource CheckerSelectSource;
        public CoreAudioSource GemsDropSource;
        public CoreAudioSource GemBagDropSource;
        public CoreAudioSource ShatterCheckerSource;
        public CoreAudioSource HurryUpSource;
        public CoreAudioSource EmotePopupSource;

        public CoreAudioSource PhantomDeathSource;
        public CoreAudioSource PhantomJumpSource;
        public CoreAudioSource ZiosDeathSource;

        public CoreAudioSource SpawnZios;
        public CoreAudioSource SpawnPhantom;

        public CoreAudioSource TimerPopUp;
        public CoreAudioSource TimerTick;
        public CoreAudioSource TimesUp;

        public CoreAudioSource TutCheckerMove;
        public CoreAudioSource TutTargetBlink;
        public CoreAudioSource TutZiosCrowned;
        public CoreAudioSource ZiosFailedSource;
        public CoreAudioSource ZiosJumpSource;
        public CoreAudioSource ZiosSuccessSource;

        public CoreAudioSource PopUpPlayerName;
        public CoreAudioSource PlayerFirstPlace;
        public CoreAudioSource PlayerSecondPlace;

        /// <summary>
        /// Polled by Update, where each element keeps its own last visibility so cues fire per
        /// blinker.
        /// </summary>
        public TutorialBlinker[] TutorialBlinkers;

        /// <summary>
        /// Shared by the static methods, which use it in place of a passed-in reference to reach
        /// the inspector-assigned sources.
        /// </summary>
        private static CheckerAudio _instance;

        public static void PlayCheckerMove()
        {
            // The implicit UnityEngine.Object bool conversion is false both for null and for a
            // destroyed component, so this guard also covers a torn-down scene.
            if (_instance)
            {
                CoreAudioManager.PlaySound(_instance.CheckerMoveSource, 0);
            }
        }
        public static void PlayCheckerSelect()
        {
            if (_instance)
            {
                CoreAudioManager.PlaySound(_instance.CheckerSelectSource, 0);
            }
        }
        public static void PlayGemBagDrop()
        {
            if (_instance)
            {
                CoreAudioManager.PlaySound(_instance.GemBagDropSource, 0);
            }
        }
        public static void PlayGemsDrop()
        {
            if (_instance)
            {
                CoreAudioManager.PlaySound(_instance.GemsDropSource, 0);
            }
        }
        public static void PlayShatterCheckers()
        {
            if (_instance)
            {
                CoreAudioManager.PlaySound(_instance.ShatterCheckerSource, 0);
            }
        }
        public static void PlayHurryUp()
        {
            if (_instance)
            {
                CoreAudioManager.PlaySound(_instance.HurryUpSource, 0);
            }
        }
        public static void PlayEmotePopup()
        {
            if (_instance)
            {
                CoreAudioManager.PlaySound(_instance.EmotePopupSource, 0);
            }
        }

        public static void PlayPhantomDeath()
        {
            if (_instance)
            {
                CoreAudioManager.PlaySound(_instance.PhantomDeathSource, 0);
            }
        }
        public static void PlayZiosDeath()
        {
            if (_instance)
            {
                CoreAudioManager.PlaySound(_instance.ZiosDeathSource, 0);
            }
        }

        public static void PlayPhantomJump()
        {
            if (_instance)
            {
                CoreAudioManager.PlaySound(_instance.PhantomJumpSource, 0);
            }
        }
        public static void PlayZiosJump()
        {
            if (_instance)
            {
                CoreAudioManager.PlaySound(_instance.ZiosJumpSource, 0);
            }
        }
        public static void PlayZiosFailed()
        {
            if (_instance)
            {
                CoreAudioManager.PlaySound(_instance.ZiosFailedSource, 0);
            }
        }
        public static void PlayZiosSuccess()
        {
            if (_instance)
            {
                CoreAudioManager.PlaySound(_instance.ZiosSuccessSource, 0);
            }
        }

        public static void PlaySpawnZios()
        {
            if (_instance)
            {
                CoreAudioManager.PlaySound(_instance.SpawnZios, 0);
            }
        }
        public static void PlaySpawnPhantom()
        {
            if (_instance)
            {
                CoreAudioManager.PlaySound(_instance.SpawnPhantom, 0);
            }
        }

        public static void PlayTimerPopUp()
        {
            if (_instance)
            {
                CoreAudioManager.PlaySound(_instance.TimerPopUp, 0);
            }
        }
        public static void PlayTimerTick()
        {
            if (_instance)
            {
                CoreAudioManager.PlaySound(_instance.TimerTick, 0);
            }
        }
        public static void PlayTimesUp()
        {
            if (_instance)
            {
                CoreAudioManager.PlaySound(_instance.TimesUp, 0);
            }
        }

        /// <summary>
        /// Unlike the other players, this method and the next are instance methods, so callers need
        /// a reference to the component.
        /// </summary>
        public void PlayTutCheckerMove()
        {
            CoreAudioManager.PlaySound(_instance.TutCheckerMove, 0);
        }
        public void PlayTutZiosCrowned()
        {
            if (_instance)
            {
                CoreAudioManager.PlaySound(_instance.TutZiosCrowned, 0);
            }
        }

        public static void PlayPopUpPlayerName()
        {
            if (_instance)
            {
                CoreAudioManager.PlaySound(_instance.PopUpPlayerName, 0);
            }
        }
        public static void PlayPlayerFirstPlace()
        {
            if (_instance)
            {
                CoreAudioManager.PlaySound(_instance.PlayerFirstPlace, 0);
            }
        }
        public static void PlayPlayerSecondPlace()
        {
            if (_instance)
            {
                CoreAudioManager.PlaySound(_instance.PlayerSecondPlace, 0);
            }
        }

        /// <summary>
        /// Checking IsPlaying first means a call while music is running does not jump it back to
        /// the start.
        /// </summary>
        public static void RestartMusic()
        {
            if (!CoreSceneMusic.IsPlaying)
            {
                CoreSceneMusic.Restart();
            }
        }

        /// <summary>
        /// Registration happens here rather than at construction, so a guarded static call made
        /// before this component's first frame plays nothing.
        /// </summary>
        void Start()
        {
            _instance = this;
        }
        void Update()
        {
            // Skips polling entirely while no component is registered.
            if (_instance == null) return;

            // Tutorial blink checker
            var blinkers = TutorialBlinkers;
            for (int i = 0; i < blinkers.Length; i++)
            {
                var blinker = blinkers[i];
                // Null entries and blinkers without a texture are skipped, and their stored
                // visibility stays as it was.
                if (blinker != null && blinker.Texture != null)
                {
                    // Alpha above 0.5 counts as visible; for example, alpha moving from 0.3 to 0.8
                    // plays the cue once, staying at 0.8 plays nothing more, and dropping to 0.2
                    // re-arms it for the next rise.
                    bool isVisible = blinker.Texture.alpha > 0.5f;
                    if (isVisible && !blinker.WasVisible)
                    {
                        CoreAudioManager.PlaySound(_instance.TutTargetBlink, 0);
                    }
                    // Stored every frame so that only the hidden-to-visible transition, not a
                    // steady visible state, triggers the sound.
                    blinker.WasVisible = isVisible;
                }
            }
        }

        void OnDestroy()
        {
            _instance = null;
        }
    }

    /// <summary>
    /// Serializable so the inspector can show Texture; _wasVisible is private without
    /// SerializeField, so it is not saved, starts false, and a texture already visible on the first
    /// polled frame plays the cue.
    /// </summary>
    [Serializable]
    public class TutorialBlinker
    {
        public UITexture Texture;
        bool _wasVisible;

        public bool WasVisible
        {
            get => _wasVisible;
            set => _wasVisible = value;
        }
    }
}
