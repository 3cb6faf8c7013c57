/*
 * Static entry points that play and stop this mini-game's sounds through CoreAudioManager, using
 * the sources assigned in the inspector on the single shared instance. Every method first checks
 * instance, so a call made while no audio object exists, or after it is destroyed, does nothing.
 * Obstacle and gem sounds are chosen by matching an integer index against EObstacle or EGemType
 * values, with a fallback sound for indices that match no case. The beehive and bird loops are
 * reference counted so several requesters can share one playing loop, and the spoken countdown is
 * a coroutine run on the instance.
 */
using UnityEngine;
using System.Collections;
using MiniGames.PVP;

namespace MiniGames.PVPWoodChop
{
    /// <summary>
    /// The static instance comes from MiniGameAudio; every public method here is static and reaches
    /// the serialized sources through that instance.
    /// </summary>
    public class PVPWoodChopAudio : MiniGameAudio<PVPWoodChopAudio>
    {
        #region Unity_Inspector_Fields
        [Header("Gameplay Audio")]
        [SerializeField]
        private CoreAudioSource _music;
        [SerializeField]
        private CoreAudioSource _intro;
        [SerializeField]
        private CoreAudioSource _stngrFail;
        [SerializeField]
        private CoreAudioSource _stngrWin;
        [SerializeField]
        private CoreAudioSource _chomp;
        [SerializeField]
        private CoreAudioSource _logImp;

        [Header("Obstacles")]
        [SerializeField]
        private CoreAudioSource _beeHiveImp;
        [SerializeField]
        private CoreAudioSource _beeHiveLoop;
        /// <summary>
        /// Number of PlayBeehiveLoop calls not yet matched by StopBeehiveLoop; the loop sound
        /// starts when this goes from zero to one and stops when it returns to zero.
        /// </summary>
        private int _beeHiveLoopRequestCount = 0;

        [SerializeField]
        private CoreAudioSource _birdImp;
        [SerializeField]
        private CoreAudioSource _birdLoop;
        /// <summary>
        /// Same counting as _beeHiveLoopRequestCount, applied to the bird loop.
        /// </summary>
        private int _birdLoopRequestCount = 0;

        [SerializeField]
        private CoreAudioSource _snakeImp;
        [SerializeField]
        private CoreAudioSource _treeImp;
        [SerializeField]
        private CoreAudioSource _spiderImp;
        /// <summary>
        /// Played by PlayImpactPlayer.
        /// </summary>
        [SerializeField]
        private CoreAudioSource _playerImp;
        /// <summary>
        /// Played by PlayImpactOpponent.
        /// </summary>
        [SerializeField]
        private CoreAudioSource _playerImp2;

        [Header("GemSounds")]
        [SerializeField]
        private CoreAudioSource _gemBlue;
        [SerializeField]
        private CoreAudioSource _gemGreen;
        [SerializeField]
        private CoreAudioSource _gemPurple;
        [SerializeField]
        private CoreAudioSource _gemRed;
        [SerializeField]
        private CoreAudioSource _gemYellow;
        [SerializeField]
        private CoreAudioSource _gemGroup;

        [Header("UI Sounds")]
        [SerializeField]
        private CoreAudioSource _text321;
        [SerializeField]
        private CoreAudioSource _textGo;
        [SerializeField]
        private CoreAudioSource _howToPlay;
        [SerializeField]
        private CoreAudioSource _timer;
        [SerializeField]
        private CoreAudioSource _timesUp;
        #endregion

        #region Public_Methods
        public static void PlayIntro()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance._intro, 0.0f, null);
            }
        }

        public static void PlayWoodChopMusic()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance._music, 0.0f, null);
            }
        }

        public static void PlayStingerWin()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance._stngrWin, 0.0f, null);
            }
        }

        public static void PlayStingerFail()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance._stngrFail, 0.0f, null);
            }
        }

        public static void PlayImpactPlayer()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance._playerImp, 0.0f, null);
            }
        }

        public static void PlayImpactOpponent()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance._playerImp2, 0.0f, null);
            }
        }

        /// <summary>
        /// Matches the index against EObstacle values to pick an impact sound; any index that
        /// matches none of the four cases plays the beehive impact.
        /// </summary>
        public static void PlayImpactObstacle(int inObstacleIndex)
        {
            if (instance)
            {
                switch (inObstacleIndex)
                {
                    case (int)EObstacle.BEEHIVE:
                        PlayImpactBeehive();
                        break;
                    case (int)EObstacle.SNAKE:
                        PlayImpactSnake();
                        break;
                    case (int)EObstacle.SPIDER:
                        PlayImpactSpider();
                        break;
                    case (int)EObstacle.BIRD:
                        PlayImpactBird();
                        break;
                    default:
                        PlayImpactBeehive();
                        break;
                }
            }
        }

        //Obstacle Audio Loops
        public static void PlayBeehiveLoop()
        {
            if (instance)
            {
                // Only the first outstanding request starts the sound; later ones just raise the
                // count. Example: two hives call this, the count becomes 2 and the loop was
                // started once.
                if (instance._beeHiveLoopRequestCount <= 0)
                {
                    instance._beeHiveLoopRequestCount = 1;
                    CoreAudioManager.PlaySound(instance._beeHiveLoop, 0.0f, null);
                }
                else
                {
                    instance._beeHiveLoopRequestCount++;
                }
            }
        }

        public static void StopBeehiveLoop()
        {
            // Stops beyond the number of plays are ignored by the count check, so the count never
            // drops below zero here. Example: at count 2, one stop leaves 1 and the loop keeps
            // playing; the second brings it to 0 and stops the sound.
            if (instance && instance._beeHiveLoopRequestCount > 0)
            {
                instance._beeHiveLoopRequestCount--;

                if (instance._beeHiveLoopRequestCount <= 0)
                {
                    CoreAudioManager.StopSound(instance._beeHiveLoop);
                }
            }
        }

        public static void PlayBirdLoop()
        {
            if (instance)
            {
                // Same scheme as PlayBeehiveLoop: the bird loop starts only on the first
                // outstanding request.
                if (instance._birdLoopRequestCount <= 0)
                {
                    instance._birdLoopRequestCount = 1;
                    CoreAudioManager.PlaySound(instance._birdLoop, 0.0f, null);
                }
                else
                {
                    instance._birdLoopRequestCount++;
                }
            }
        }

        public static void StopBirdLoop()
        {
            // Stops the bird loop only when the last outstanding request is released.
            if (instance && instance._birdLoopRequestCount > 0)
            {
                instance._birdLoopRequestCount--;

                if (instance._birdLoopRequestCount <= 0)
                {
                    CoreAudioManager.StopSound(instance._birdLoop);
                }
            }
        }

        /// <summary>
        /// Stops both loops whatever their counts; zeroing the counts means the next PlayBirdLoop
        /// or PlayBeehiveLoop starts its sound again and later unmatched Stop calls are ignored.
        /// </summary>
        public static void StopObstacleLoops()
        {
            if (instance)
            {
                //Force these zero in case of cleanup getting defered this frame
                instance._birdLoopRequestCount = 0;
                instance._beeHiveLoopRequestCount = 0;

                CoreAudioManager.StopSound(instance._birdLoop);
                CoreAudioManager.StopSound(instance._beeHiveLoop);
            }
        }

        /// <summary>
        /// The four impact helpers are reached only through PlayImpactObstacle; each repeats the
        /// instance check so it can also be called on its own.
        /// </summary>
        private static void PlayImpactBeehive()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance._beeHiveImp, 0.0f, null);
            }
        }

        private static void PlayImpactBird()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance._birdImp, 0.0f, null);
            }
        }

        private static void PlayImpactSnake()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance._snakeImp, 0.0f, null);
            }
        }

        private static void PlayImpactSpider()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance._spiderImp, 0.0f, null);
            }
        }
        //End Obstacle Sounds

        public static void PlayGemCollect(int inGemObjectIndex)
        {
            // The index comes from a gem's _gemObjectIndex and is compared with EGemType values;
            // an index that matches no case, such as the -1 a gem holds before SpawnGem runs,
            // plays the blue gem sound.
            if (instance)
            {
                switch (inGemObjectIndex)
                {
                    case (int)EGemType.BLUE:
                        PlayBlueGem();
                        break;
                    case (int)EGemType.GREEN:
                        PlayGreenGem();
                        break;
                    case (int)EGemType.PURPLE:
                        PlayPurpleGem();
                        break;
                    case (int)EGemType.RED:
                        PlayRedGem();
                        break;
                    case (int)EGemType.YELLOW:
                        PlayYellowGem();
                        break;
                    case (int)EGemType.GROUP:
                        PlayGemGroup();
                        break;
                    default:
                        PlayBlueGem();
                        break;
                }
            }
        }

        //Gem Sounds
        private static void PlayBlueGem()
        {
            // These gem helpers are private and reached only through PlayGemCollect.
            if (instance)
            {
                CoreAudioManager.PlaySound(instance._gemBlue, 0.0f, null);
            }
        }

        private static void PlayGreenGem()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance._gemGreen, 0.0f, null);
            }
        }

        private static void PlayPurpleGem()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance._gemPurple, 0.0f, null);
            }
        }

        private static void PlayRedGem()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance._gemRed, 0.0f, null);
            }
        }

        private static void PlayYellowGem()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance._gemYellow, 0.0f, null);
            }
        }

        private static void PlayGemGroup()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance._gemGroup, 0.0f, null);
            }
        }
        //End Gem Sounds

        public static void PlayChop()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance._chomp, 0.0f, null);
            }
        }

        public static void PlayTreeFallImpact()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance._treeImp, 0.0f, null);
            }
        }

        public static void PlayLogPileImpact()
        {
            if (instance)
            {
                // The only call in this class that passes a non-zero second argument (0.7) to
                // PlaySound; every other sound here passes 0.
                CoreAudioManager.PlaySound(instance._logImp, 0.7f, null);
            }
        }

        public static void PlayCountdown()
        {
            if (instance)
            {
                // The routine runs on the audio instance, so it stops if that object is disabled
                // or destroyed; calling this twice runs two overlapping countdowns.
                instance.StartCoroutine(instance.PlayCountdownRoutine());
            }
        }

        /// <summary>
        /// Timeline from the call: first _text321 at 1 s, second at 2 s, third at 3 s, _textGo at 4
        /// s, each after a one-second WaitForSeconds that follows scaled time.
        /// </summary>
        private IEnumerator PlayCountdownRoutine()
        {
            yield return new WaitForSeconds(1.0f);
            CoreAudioManager.PlaySound(_text321, 0.0f, null);
            yield return new WaitForSeconds(1.0f);
            CoreAudioManager.PlaySound(_text321, 0.0f, null);
            yield return new WaitForSeconds(1.0f);
            CoreAudioManager.PlaySound(_text321, 0.0f, null);
            yield return new WaitForSeconds(1.0f);
            CoreAudioManager.PlaySound(_textGo, 0.0f, null);
        }

        public static void PlayHowToPlay()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance._howToPlay, 0.0f, null);
            }
        }

        /// <summary>
        /// Stops only the _howToPlay source started by PlayHowToPlay.
        /// </summary>
        public static void StopHowToPlay()
        {
            if (instance)
            {
                CoreAudioManager.StopSound(instance._howToPlay);
            }
        }

        public static void PlayTimerTick()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance._timer, 0.0f, null);
            }
        }

        public static void PlayTimesUp()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance._timesUp, 0.0f, null);
            }
        }
        #endregion
    }
}
