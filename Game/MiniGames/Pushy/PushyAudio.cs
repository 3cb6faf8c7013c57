/*
 * Plays the Pushy mini-game's sounds through static methods that all go through the scene instance
 * registered in Start, so each Play or Stop call needs that instance to be set. Plain cues play on
 * every call. The splash and voice cues are thinned by minMax countdowns, so only some calls make
 * a sound. The run and slide loops are guarded by static flags, so repeated Play or Stop calls
 * start or stop each loop once. Reset rearms the countdowns so the first cue of each kind after it
 * plays.
 */
using UnityEngine;
using System;

namespace MiniGames.Pushy
{
    public class PushyAudio : MiniGameAudio<PushyAudio>
    {
        public CoreAudioSource musPushyhtp;
        public CoreAudioSource gemBagSpawnSource;
        public CoreAudioSource gemBagPickUpSource;
        public CoreAudioSource pushyIntroSource;
        public CoreAudioSource splashBallSource;
        public CoreAudioSource splashSnorkelSource;
        public CoreAudioSource splashTubeSource;
        public CoreAudioSource phntmCheerSource;
        public CoreAudioSource splashLargeSource;
        public CoreAudioSource text321Source;
        public CoreAudioSource textGoSource;
        public CoreAudioSource timerTickSource;
        public CoreAudioSource timesUpSource;
        public CoreAudioSource phntmSmallRunLPSource;
        public CoreAudioSource phntmLargeRunSource;
        public CoreAudioSource slideLPSource;
        public CoreAudioSource phntmVOSmallSource;
        public CoreAudioSource phntmVOLargeSource;
        public CoreAudioSource ambPushySource;
        public CoreAudioSource phntmDiveVOSmallSource;
        public CoreAudioSource phntmDiveVOLargeSource;

        /// <summary>
        /// Each minMax below is a countdown, with bounds set in the Inspector, that decides which
        /// calls of a Play method actually make a sound.
        /// </summary>
        [Header("Ammount of small phantoms between playing phntmVOSmallSource")]
        public minMax numBetweenSmallVO;

        [Header("Ammount of large phantoms between playing phntmVOLargeSource")]
        public minMax numBetweenLargeVO;

        [Header("Ammount of phantoms between playing a small splash effect")]
        public minMax numBetweenSmallSplash;

        [Header("Ammount of phantoms between playing a large splash effect")]
        public minMax numBetweenLargeSplash;

        [Header("Ammount of small phantoms between playing phntmVOSmallSource")]
        public minMax numBetweenSmallDive;

        [Header("Ammount of large phantoms between playing phntmVOLargeSource")]
        public minMax numBetweenLargeDive;

        /// <summary>
        /// Each flag records whether this class started a loop. Being static, the flags belong to
        /// the class rather than to the instance.
        /// </summary>
        private static bool _smallLPplaying;
        private static bool _largeLPplaying;
        private static bool _slideLPplaying;

        /// <summary>
        /// Only the two bounds are serialized; the running count is not saved and starts at 0.
        /// </summary>
        [Serializable]
        public struct minMax
        {
            [SerializeField] private int _minimumValue;
            [SerializeField] private int _maximumValue;
            private int _currentRndValue;
            public int currentRndValue
            {
                // Each read uses up one step: it returns the count and then lowers it by one. Once
                // the count has dropped below zero, the read first draws a new count with
                // Random.Range, whose int form excludes the maximum. Callers play only when a read
                // gives 0 or less. With bounds 2 and 5 starting from 0, the reads give 0 (plays),
                // then a draw of 3 gives 3, 2, 1, 0, so three calls stay silent before the next
                // sound.
                get
                {
                    if (_currentRndValue < 0)
                    {
                        _currentRndValue = UnityEngine.Random.Range(_minimumValue, _maximumValue);
                    }
                    return _currentRndValue--;
                }
                set
                {
                    _currentRndValue = value;
                }
            }
        }

        private static PushyAudio _instance;

        /// <summary>
        /// Setting each count to 0 makes the next read of each return 0, so the first cue of each
        /// kind after a reset plays.
        /// </summary>
        public static void Reset()
        {
            _instance.numBetweenSmallVO.currentRndValue = 0; 
            _instance.numBetweenLargeDive.currentRndValue = 0; 
            _instance.numBetweenSmallDive.currentRndValue = 0;
            _instance.numBetweenLargeSplash.currentRndValue = 0;
            _instance.numBetweenSmallSplash.currentRndValue = 0;
            _instance.numBetweenLargeVO.currentRndValue = 0;
        }

        /// <summary>
        /// Calls made before this component's Start has run find no instance.
        /// </summary>
        private void Start()
        {
            _instance = this;
        }

        public static void PlayGemBagSpawn()
        {
            CoreAudioManager.PlaySound(_instance.gemBagSpawnSource);
        }

        public static void PlayGemBagPickUp()
        {
            CoreAudioManager.PlaySound(_instance.gemBagPickUpSource);
        }

        public static void PlayPushyIntro()
        {
            CoreAudioManager.PlaySound(_instance.pushyIntroSource);
        }

        /// <summary>
        /// The ball, snorkel and tube splashes all read numBetweenSmallSplash, so they share one
        /// budget: a call to any of the three uses up a step.
        /// </summary>
        public static void PlaySplashBall()
        {
            if (_instance.numBetweenSmallSplash.currentRndValue <= 0)
            {
                CoreAudioManager.PlaySound(_instance.splashBallSource);
            }
        }

        public static void PlaySplashSnorkel()
        {
            if (_instance.numBetweenSmallSplash.currentRndValue <= 0)
            {
                CoreAudioManager.PlaySound(_instance.splashSnorkelSource);
            }
        }

        public static void PlaySplashTube()
        {
            if (_instance.numBetweenSmallSplash.currentRndValue <= 0)
            {
                CoreAudioManager.PlaySound(_instance.splashTubeSource);
            }
        }

        public static void PlayPhntmCheer()
        {
            CoreAudioManager.PlaySound(_instance.phntmCheerSource);
        }

        /// <summary>
        /// Large splashes keep a countdown of their own, apart from the small splashes.
        /// </summary>
        public static void PlaySplashLarge()
        {
            if (_instance.numBetweenLargeSplash.currentRndValue <= 0)
            {
                CoreAudioManager.PlaySound(_instance.splashLargeSource);
            }
        }

        public static void PlayText321()
        {
            CoreAudioManager.PlaySound(_instance.text321Source);
        }

        public static void PlayTextGo()
        {
            CoreAudioManager.PlaySound(_instance.textGoSource);
        }

        public static void PlayTimerTick()
        {
            CoreAudioManager.PlaySound(_instance.timerTickSource);
        }

        public static void PlayTimesUp()
        {
            CoreAudioManager.PlaySound(_instance.timesUpSource);
        }

        /// <summary>
        /// The flag is set before playing, so further calls while the loop runs do nothing until
        /// the matching Stop clears it.
        /// </summary>
        public static void PlayPhntmSmallRunLP()
        {
            if (!_smallLPplaying)
            {
                _smallLPplaying = true;
                CoreAudioManager.PlaySound(_instance.phntmSmallRunLPSource);
            }
        }

        /// <summary>
        /// Stops the loop only if this class started it, so a second Stop does nothing.
        /// </summary>
        public static void StopPhntmSmallRunLP()
        {
            if (_smallLPplaying)
            {
                _smallLPplaying = false;
                CoreAudioManager.StopSound(_instance.phntmSmallRunLPSource);
            }
        }

        public static void PlayPhntmLargeRun()
        {
            if (!_largeLPplaying)
            {
                _largeLPplaying = true;
                CoreAudioManager.PlaySound(_instance.phntmLargeRunSource);
            }
        }

        public static void StopPhntmLargeRun()
        {
            if (_largeLPplaying)
            {
                _largeLPplaying = false;
                CoreAudioManager.StopSound(_instance.phntmLargeRunSource);
            }
        }

        public static void PlaySlideLP()
        {
            if (!_slideLPplaying)
            {
                _slideLPplaying = true;
                CoreAudioManager.PlaySound(_instance.slideLPSource);
            }
        }

        public static void StopSlideLP()
        {
            if (_slideLPplaying)
            {
                _slideLPplaying = false;
                CoreAudioManager.StopSound(_instance.slideLPSource);
            }
        }

        /// <summary>
        /// The countdown is read before the playing check, so a step is used up even when the voice
        /// is already playing and the call stays silent.
        /// </summary>
        public static void PlayPhntmVOSmall()
        {
            if (_instance.numBetweenSmallVO.currentRndValue <= 0 && !CoreAudioManager.IsSoundPlaying(_instance.phntmVOSmallSource))
            {
                CoreAudioManager.PlaySound(_instance.phntmVOSmallSource);
            }
        }

        /// <summary>
        /// The large voice has no countdown; it is held back only while its source is still
        /// playing.
        /// </summary>
        public static void PlayPhntmVOLarge()
        {
            if (!_instance.phntmVOLargeSource.IsPlaying)
            {
                CoreAudioManager.PlaySound(_instance.phntmVOLargeSource);
            }
        }

        /// <summary>
        /// Each voice is checked on its own, so StopSound is called only for one that is playing.
        /// </summary>
        public static void StopPhntmVO()
        {
            if (CoreAudioManager.IsSoundPlaying(_instance.phntmVOSmallSource))
            {
                CoreAudioManager.StopSound(_instance.phntmVOSmallSource);
            }
            if (CoreAudioManager.IsSoundPlaying(_instance.phntmVOLargeSource))
            {
                CoreAudioManager.StopSound(_instance.phntmVOLargeSource);
            }
        }

        /// <summary>
        /// The dive voices use their own two countdowns, separate from the splash and run-voice
        /// counts.
        /// </summary>
        public static void PlayPhntmDiveVOSmall()
        {
            if (_instance.numBetweenSmallDive.currentRndValue <= 0)
            {
                CoreAudioManager.PlaySound(_instance.phntmDiveVOSmallSource);
            }
        }

        public static void PlayPhntmDiveVOLarge()
        {
            if (_instance.numBetweenLargeDive.currentRndValue <= 0)
            {
                CoreAudioManager.PlaySound(_instance.phntmDiveVOLargeSource);
            }
        }

        public static void PlayMusPushyhtp()
        {
            CoreAudioManager.PlaySound(_instance.musPushyhtp);
        }

        public static void PlayAmbPushy()
        {
            CoreAudioManager.PlaySound(_instance.ambPushySource);
        }

        /// <summary>
        /// Hands back to the scene music by restarting it rather than playing a Pushy source.
        /// </summary>
        public static void PlayMainMusic()
        {
            CoreSceneMusic.Restart();
        }

        /// <summary>
        /// The ambience loop is stopped before the static instance is cleared, since after that no
        /// static call can reach the sources.
        /// </summary>
        private void OnDestroy()
        {
            CoreAudioManager.StopSound(_instance.ambPushySource);
            _instance = null;
        }
    }
}
