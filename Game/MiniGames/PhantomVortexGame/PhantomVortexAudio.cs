/*
 * Gives gameplay code static calls for this mini-game's sounds, routed to one registered component
 * and its assigned audio sources. The instance registers in Start and clears in OnDestroy, so
 * calls made before Start or after destruction do nothing. Sources left unassigned are skipped.
 * Music pause and resume go straight to CoreSceneMusic and work without the instance.
 */
using UnityEngine;

namespace MiniGames.PhantomVortexGame
{
    public class PhantomVortexAudio : MonoBehaviour
    {
        [SerializeField]
        CoreAudioSource _candyFall;
        [SerializeField]
        CoreAudioSource _lightShaftOff;
        [SerializeField]
        CoreAudioSource _lightShaftOn;
        [SerializeField]
        CoreAudioSource _phntmDeath;
        [SerializeField]
        CoreAudioSource _stingerFail;
        [SerializeField]
        CoreAudioSource _stingerSuccess;
        [SerializeField]
        CoreAudioSource _torchActiveLP;
        [SerializeField]
        CoreAudioSource _torchCollision;
        [SerializeField]
        CoreAudioSource _popUpGrow;
        [SerializeField]
        CoreAudioSource _torchFlameLP;

        /// <summary>
        /// If several of these components exist, the last one to run Start receives the calls, and
        /// destroying any of them clears the reference.
        /// </summary>
        private static PhantomVortexAudio _instance = null;

        /// <summary>
        /// Stops both looping sources, the torch active loop and the torch flame loop.
        /// </summary>
        public static void StopLoops()
        {
            if (_instance != null)
            {
                _instance.StopSound(_instance._torchActiveLP);
                _instance.StopSound(_instance._torchFlameLP);
            }
        }

        /// <summary>
        /// The candy fall is the only sound here played at a world position.
        /// </summary>
        public static void PlayCandyFall(Vector3 inPosition)
        {
            if (_instance != null)
            {
                _instance.PlaySoundAtPosition(_instance._candyFall, inPosition);
            }
        }

        public static void PlayLightShaftOff()
        {
            if (_instance != null)
            {
                _instance.PlaySound(_instance._lightShaftOff);
            }
        }

        public static void PlayLightShaftOn()
        {
            if (_instance != null)
            {
                _instance.PlaySound(_instance._lightShaftOn);
            }
        }

        public static void PlayPhntmDeath()
        {
            if (_instance != null)
            {
                _instance.PlaySound(_instance._phntmDeath);
            }
        }

        public static void PlayStingerFail()
        {
            if (_instance != null)
            {
                _instance.PlaySound(_instance._stingerFail);
            }
        }

        public static void PlayStingerSuccess()
        {
            if (_instance != null)
            {
                _instance.PlaySound(_instance._stingerSuccess);
            }
        }

        public static void PlayTorchActiveLP()
        {
            if (_instance != null)
            {
                _instance.PlaySound(_instance._torchActiveLP);
            }
        }

        public static void StopTorchActiveLP()
        {
            if (_instance != null)
            {
                _instance.StopSound(_instance._torchActiveLP);
            }
        }

        public static void PlayTorchCollision()
        {
            if (_instance != null)
            {
                _instance.PlaySound(_instance._torchCollision);
            }
        }

        public static void PlayPopUpGrow()
        {
            if (_instance != null)
            {
                _instance.PlaySound(_instance._popUpGrow);
            }
        }

        public static void PlayTorchFlameLP()
        {
            if (_instance != null)
            {
                _instance.PlaySound(_instance._torchFlameLP);
            }
        }

        public static void PauseMusic()
        {
            CoreSceneMusic.Pause();
        }

        public static void ResumeMusic()
        {
            CoreSceneMusic.Resume();
        }

        void Start()
        {
            // Registration happens in Start, so calls from other objects' Awake, or from a Start
            // that runs earlier, may be dropped.
            _instance = this;
        }

        /// <summary>
        /// Each helper ignores a source left unassigned in the Inspector.
        /// </summary>
        void PlaySound(CoreAudioSource inSource)
        {
            if(inSource != null)
            {
                inSource.Play();
            }
        }

        void PlaySoundAtPosition(CoreAudioSource inSource, Vector3 inPosition)
        {
            if (inSource != null)
            {
                inSource.PlayAtPosition(inPosition);
            }
        }

        void StopSound(CoreAudioSource inSource)
        {
            if(inSource != null)
            {
                inSource.Stop();
            }
        }

        void OnDestroy()
        {
            // Clearing the reference turns later static calls into no-ops rather than calls on a
            // destroyed object.
            _instance = null;
        }
    }
}
