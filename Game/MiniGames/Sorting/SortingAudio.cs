/*
 * Plays the sorting game's sounds through static calls on the shared MiniGameAudio instance, with
 * clips assigned in the inspector. Every static method except the two music calls does nothing
 * while no instance exists. Item pickup and collision sounds are chosen by item type. The conveyor
 * loop has its own lifecycle: it starts with a start sound, can be paused and resumed, and stops
 * with an end sound. It is also stopped whenever this component is disabled.
 */
using UnityEngine;

namespace MiniGames.Sorting
{
    public class SortingAudio : MiniGameAudio<SortingAudio>
    {
        [Header("Sounds")]
        public CoreAudioSource itemSpawned;
        public CoreAudioSource itemMatch;
        public CoreAudioSource itemMiss;
        public CoreAudioSource itemIncinerated;
        
        public CoreAudioSource itemPickedUpA;
        public CoreAudioSource itemPickedUpB;
        public CoreAudioSource itemPickedUpC;
        public CoreAudioSource badItemPickedUpA;
        public CoreAudioSource badItemPickedUpB;
        public CoreAudioSource badItemPickedUpC;
        
        public CoreAudioSource waveComplete;
        public CoreAudioSource waveCompleteStinger;
        
        public CoreAudioSource gameOver;
        public CoreAudioSource gameOverStinger;
        
        public CoreAudioSource uiHeartLoss;
        public CoreAudioSource uiHeartsRestored;
        public CoreAudioSource uiMissScrimFlash;
        
        public CoreAudioSource itemCollisionA;
        public CoreAudioSource itemCollisionB;
        public CoreAudioSource itemCollisionC;
        public CoreAudioSource badItemCollisionA;
        public CoreAudioSource badItemCollisionB;
        public CoreAudioSource badItemCollisionC;
        
        public CoreAudioSource conveyorStart;
        public CoreAudioSource conveyorLoop;
        public CoreAudioSource conveyorEnd;

        
        /// <summary>
        /// Music goes through CoreSceneMusic, not this instance, so it works even when no
        /// SortingAudio instance exists.
        /// </summary>
        public static void PlayMainMusic()
        {
            CoreSceneMusic.Restart();
        }
        
        public static void StopMainMusic()
        {
            CoreSceneMusic.Stop();
        }
        
        /// <summary>
        /// Each one-shot method below follows the same pattern: it checks the instance, then hands
        /// one assigned source to CoreAudioManager.
        /// </summary>
        public static void PlayItemSpawned()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.itemSpawned);
            }
        }

        public static void PlayItemMatch()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.itemMatch);
            }
        }

        public static void PlayItemMiss()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.itemMiss);
            }
        }

        public static void PlayItemIncinerated()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.itemIncinerated);
            }
        }

        public static void PlayUIHeartLost()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.uiHeartLoss);
            }
        }

        public static void PlayUIHeartsRestored()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.uiHeartsRestored);
            }
        }

        public static void PlayMissScrimFlash()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.uiMissScrimFlash);
            }
        }

        /// <summary>
        /// Only types A, B, C, BadA, BadB and BadC have a sound here. Any other SortingItemType
        /// value, such as the Bad type used in SortingInputManager, plays nothing.
        /// </summary>
        public static void PlayItemPickedUp(SortingItemType inItemType)
        {
            if (instance)
            {
                switch (inItemType)
                {
                    case SortingItemType.A:
                        CoreAudioManager.PlaySound(instance.itemPickedUpA);
                        break;
                    case SortingItemType.B:
                        CoreAudioManager.PlaySound(instance.itemPickedUpB);
                        break;
                    case SortingItemType.C:
                        CoreAudioManager.PlaySound(instance.itemPickedUpC);
                        break;
                    case SortingItemType.BadA:
                        CoreAudioManager.PlaySound(instance.badItemPickedUpA);
                        break;
                    case SortingItemType.BadB:
                        CoreAudioManager.PlaySound(instance.badItemPickedUpB);
                        break;
                    case SortingItemType.BadC:
                        CoreAudioManager.PlaySound(instance.badItemPickedUpC);
                        break;
                }
            }
        }

        /// <summary>
        /// Uses the same mapping from type to sound as PlayItemPickedUp, so any unlisted type is
        /// silent.
        /// </summary>
        public static void PlayItemCollide(SortingItemType inItemType)
        {
            if (instance)
            {
                switch (inItemType)
                {
                    case SortingItemType.A:
                        CoreAudioManager.PlaySound(instance.itemCollisionA);
                        break;
                    case SortingItemType.B:
                        CoreAudioManager.PlaySound(instance.itemCollisionB);
                        break;
                    case SortingItemType.C:
                        CoreAudioManager.PlaySound(instance.itemCollisionC);
                        break;
                    case SortingItemType.BadA:
                        CoreAudioManager.PlaySound(instance.badItemCollisionA);
                        break;
                    case SortingItemType.BadB:
                        CoreAudioManager.PlaySound(instance.badItemCollisionB);
                        break;
                    case SortingItemType.BadC:
                        CoreAudioManager.PlaySound(instance.badItemCollisionC);
                        break;
                }
            }
        }

        /// <summary>
        /// The one-shot start sound and the loop begin together. The loop is passed an extra 0.5
        /// argument that the other calls do not use.
        /// </summary>
        public static void PlayStartConveyors()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.conveyorStart);
                CoreAudioManager.PlaySound(instance.conveyorLoop, 0.5f);
            }
        }

        /// <summary>
        /// Only the loop is paused. Start and end sounds that are already playing continue.
        /// </summary>
        public static void PauseConveyors()
        {
            if (instance)
            {
                CoreAudioManager.PauseSound(instance.conveyorLoop);
            }
        }

        public static void ResumeConveyors()
        {
            if (instance)
            {
                CoreAudioManager.UnPauseSound(instance.conveyorLoop);
            }
        }

        /// <summary>
        /// The loop is stopped before the end sound plays, so the two never overlap.
        /// </summary>
        public static void PlayStopConveyors()
        {
            if (instance)
            {
                CoreAudioManager.StopSound(instance.conveyorLoop);
                CoreAudioManager.PlaySound(instance.conveyorEnd);
            }
        }

        public static void PlayGameOver()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.gameOver);
            }
        }

        public static void PlayGameOverStinger()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.gameOverStinger);
            }
        }

        public static void PlayWaveComplete()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.waveComplete);
            }
        }

        public static void PlayWaveCompleteStinger()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.waveCompleteStinger);
            }
        }

        /// <summary>
        /// Stopping the loop here keeps it from continuing after the audio object is disabled, even
        /// if PlayStopConveyors was never called.
        /// </summary>
        private void OnDisable()
        {
            CoreAudioManager.StopSound(conveyorLoop);
        }
    }
}
