/*
 * Gives static entry points for the hidden-image sound cues. Each entry point does nothing when no
 * singleton instance exists. Otherwise it passes its assigned CoreAudioSource to PlaySound, which
 * skips unassigned sources. The star cues take an optional delay that is forwarded to the source,
 * so star sounds can be staggered.
 */
using UnityEngine;

namespace MiniGames.HiddenImage
{
    public class HiddenImageAudio : MiniGameAudio<HiddenImageAudio>
    {
        public CoreAudioSource levelSelectedSource;

        public CoreAudioSource infoInSource;

        public CoreAudioSource infoOutSource;

        public CoreAudioSource correctItemSource;

        public CoreAudioSource wrongItemSource;

        public CoreAudioSource hintButtonSource;

        public CoreAudioSource playButtonSource;

        public CoreAudioSource tick321Source;

        public CoreAudioSource tickGoSource;

        /// <summary>
        /// One source per star, played through PlayStar1 to PlayStar3.
        /// </summary>
        public CoreAudioSource star1Source;
        public CoreAudioSource star2Source;
        public CoreAudioSource star3Source;

        public CoreAudioSource exitButtonSource;

        //-------------------------------
        // Play Methods
        //-------------------------------

        public static void PlayLevelSelected()
        {
            // The instance check lets these static calls be made when no audio object is present,
            // without error.
            if (instance) instance.PlaySound(instance.levelSelectedSource);
        }

        public static void PlayInfoIn()
        {
            if (instance) instance.PlaySound(instance.infoInSource);
        }

        public static void PlayInfoOut()
        {
            if (instance) instance.PlaySound(instance.infoOutSource);
        }

        public static void PlayCorrectItem()
        {
            if (instance) instance.PlaySound(instance.correctItemSource);
        }

        public static void PlayWrongItem()
        {
            if (instance) instance.PlaySound(instance.wrongItemSource);
        }

        public static void PlayHintButton()
        {
            if (instance) instance.PlaySound(instance.hintButtonSource);
        }

        public static void PlayPlayButton()
        {
            if (instance) instance.PlaySound(instance.playButtonSource);
        }

        public static void Play321Tick()
        {
            if (instance) instance.PlaySound(instance.tick321Source);
        }

        public static void PlayGoTick()
        {
            if (instance) instance.PlaySound(instance.tickGoSource);
        }


        public static void PlayExit()
        {
            if (instance) instance.PlaySound(instance.exitButtonSource);
        }

        /// <summary>
        /// inDelay is passed through to CoreAudioSource.Play, so several stars can be queued in one
        /// frame with different delays.
        /// </summary>
        public static void PlayStar1(float inDelay = 0.0f)
        {
            if (instance) instance.PlaySound(instance.star1Source, inDelay);
        }

        public static void PlayStar2(float inDelay = 0.0f)
        {
            if (instance) instance.PlaySound(instance.star2Source, inDelay);
        }

        public static void PlayStar3(float inDelay = 0.0f)
        {
            if (instance) instance.PlaySound(instance.star3Source, inDelay);
        }

        /// <summary>
        /// The null check lets any source be left unassigned in the inspector, which silences that
        /// cue.
        /// </summary>
        void PlaySound(CoreAudioSource src, float inDelay = 0.0f)
        {
            if (src != null) {
                src.Play(inDelay);
            }
        }
    }
}
