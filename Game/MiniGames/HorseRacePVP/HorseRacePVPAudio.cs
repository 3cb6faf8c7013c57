/*
 * Plays the sounds of the player-versus-player horse race through static methods that reach the
 * scene's single audio instance. Every method that reads a field first checks that the instance
 * exists and does nothing otherwise, so callers do not need to check. Music calls stop the scene
 * music and all six derby tracks before starting an intro or a stinger, and level numbers 0 to 2
 * choose among three variants, so any other level plays nothing. Start picks one gallop loop for
 * the other horses once, and PlayHorse2Gallop spaces those gallops out with a countdown held on
 * the instance.
 */
using UnityEngine;

namespace MiniGames.HorseRacePVP
{
    public class HorseRacePVPAudio : MiniGameAudio<HorseRacePVPAudio> 
    {
        [Header("Music")]
        public CoreAudioSource derbyIntro1;
        public CoreAudioSource derbyIntro2;
        public CoreAudioSource derbyIntro3;
        public CoreAudioSource musicLevel1;
        public CoreAudioSource musicLevel2;
        public CoreAudioSource musicLevel3;
        public CoreAudioSource stngrDerbyFail1;
        public CoreAudioSource stngrDerbyFail2;
        public CoreAudioSource stngrDerbyFail3;
        public CoreAudioSource stngrDerbyWin1;
        public CoreAudioSource stngrDerbyWin2;
        public CoreAudioSource stngrDerbyWin3;
        

        [Header("Gameplay Audio")]
        public CoreAudioSource popGreatJump;

        public CoreAudioSource horse1GallopLp;
        public CoreAudioSource[] horse2GallopLp;
        /// <summary>
        /// The time left before the other horses' gallop can play again. It counts down by the
        /// frame time given to PlayHorse2Gallop.
        /// </summary>
        private float _otherPlayerGallopTimeCur;
        public float otherPlayerGallopTime = 0.6f;
        /// <summary>
        /// Picked once in Start from horse2GallopLp. It stays null when that array is empty.
        /// </summary>
        private CoreAudioSource _gallopSound2;

        public CoreAudioSource horseMud;
        public CoreAudioSource horseWater;
        public CoreAudioSource horseHay;
        public CoreAudioSource horseAgave;
        public CoreAudioSource horseBramble;
        public CoreAudioSource horseBushes;
        public CoreAudioSource horseCactus;
        public CoreAudioSource horseGoop;
        public CoreAudioSource horseGrass;
        public CoreAudioSource horseSpore;
        public CoreAudioSource horseWatcher;
        public CoreAudioSource horseWhine;
        public CoreAudioSource horseTurbo;
        public CoreAudioSource horseJump;

        public CoreAudioSource horsePopUpReady;
        public CoreAudioSource horsePopUpSet;
        public CoreAudioSource horsePopUpGo;

        public CoreAudioSource crossFinishLine;

        public CoreAudioSource gemBagPickup;


        /// <summary>
        /// Stops the scene music and the three intro and three level tracks, but not the win or
        /// fail stingers.
        /// </summary>
        public static void StopHorseRacePVPMusic()
        {
            CoreSceneMusic.Stop();

            if(instance)
            {
                CoreAudioManager.StopSound(instance.derbyIntro1);
                CoreAudioManager.StopSound(instance.derbyIntro2);
                CoreAudioManager.StopSound(instance.derbyIntro3);
                CoreAudioManager.StopSound(instance.musicLevel1);
                CoreAudioManager.StopSound(instance.musicLevel2);
                CoreAudioManager.StopSound(instance.musicLevel3);
            }        
        }

        /// <summary>
        /// Intros are used here, while the level loops are started by PlayHorsePopUpSet. A level
        /// outside 0 to 2 leaves everything stopped.
        /// </summary>
        public static void PlayHorseRacePVPMusic(int inLevel)
        {
            // Always stop other music before playing
            StopHorseRacePVPMusic();

            if(instance)
            {
                switch(inLevel)
                {
                    case 0: CoreAudioManager.PlaySound(instance.derbyIntro1);break;
                    case 1: CoreAudioManager.PlaySound(instance.derbyIntro2);break;
                    case 2: CoreAudioManager.PlaySound(instance.derbyIntro3);break;
                }
            }   
        }

        public static void PlayPopGreatJump()
        {
            if(instance)
            {
                CoreAudioManager.PlaySound(instance.popGreatJump);
            }            
        }

        public static void PlayStngrDerbyFail(int inLevel)
        {
            // Music is stopped first so the fail stinger plays on its own.
            StopHorseRacePVPMusic();

            if(instance)
            {
                switch(inLevel)
                {
                    case 0: CoreAudioManager.PlaySound(instance.stngrDerbyFail1);break;
                    case 1: CoreAudioManager.PlaySound(instance.stngrDerbyFail2);break;
                    case 2: CoreAudioManager.PlaySound(instance.stngrDerbyFail3);break;
                }
                
            }            
        }

        public static void PlayStngrDerbyWin(int inLevel)
        {
            // Music is stopped first so the win stinger plays on its own.
            StopHorseRacePVPMusic();

            if(instance)
            {
                switch(inLevel)
                {
                    case 0: CoreAudioManager.PlaySound(instance.stngrDerbyWin1);break;
                    case 1: CoreAudioManager.PlaySound(instance.stngrDerbyWin2);break;
                    case 2: CoreAudioManager.PlaySound(instance.stngrDerbyWin3);break;
                }
            }        
        }

        public static void PlayPVPHorseSplashMusic()
        {
            // Touches only the scene music, so it needs no instance check and does not stop the
            // derby tracks.
            CoreSceneMusic.Restart();
        }

        public static void PlayHorse1Gallop()
        {
            if(instance)
            {
                CoreAudioManager.PlaySound(instance.horse1GallopLp);
            }
        }

        public static void PlayHorse2Gallop(float inFrameTime, Vector3 inPosition)
        {
            if(instance)
            {
                // The gallop plays on the first call and then rests. With otherPlayerGallopTime
                // 0.6 and a frame time of 0.1, the six calls after a play each subtract 0.1, so
                // the next play comes on the seventh call after, or one later if float rounding
                // leaves a tiny remainder above zero.
                if(instance._otherPlayerGallopTimeCur <= 0)
                {
                    CoreAudioManager.PlaySound(instance._gallopSound2, inPosition);
                    instance._otherPlayerGallopTimeCur = instance.otherPlayerGallopTime;
                }
                else
                {
                    instance._otherPlayerGallopTimeCur -= inFrameTime;
                }
            }
        }

        public static void PlayObstacleSound(HorseRacePVPHurdle.HurdleType inType, Vector3 inPosition)
        {
            // Unlike the other methods, this one returns early when there is no instance instead
            // of wrapping its body.
            if(instance == null)
            {
                return;
            }
           
            // Each hurdle type plays its own sound at the given position, and a type without a
            // case here plays nothing.
            switch(inType)
            {
                case(HorseRacePVPHurdle.HurdleType.Agave):
                    CoreAudioManager.PlaySound(instance.horseAgave, inPosition);
                break;
                case(HorseRacePVPHurdle.HurdleType.Bramble):
                    CoreAudioManager.PlaySound(instance.horseBramble, inPosition);
                break;
                case(HorseRacePVPHurdle.HurdleType.Bushes):
                    CoreAudioManager.PlaySound(instance.horseBushes, inPosition);
                break;
                case(HorseRacePVPHurdle.HurdleType.Cactus):
                    CoreAudioManager.PlaySound(instance.horseCactus, inPosition);
                break;
                case(HorseRacePVPHurdle.HurdleType.Goop):
                    CoreAudioManager.PlaySound(instance.horseGoop, inPosition);
                break;
                case(HorseRacePVPHurdle.HurdleType.Grass):
                    CoreAudioManager.PlaySound(instance.horseGrass, inPosition);
                break;
                case(HorseRacePVPHurdle.HurdleType.Hay):
                    CoreAudioManager.PlaySound(instance.horseHay, inPosition);
                break;
                case(HorseRacePVPHurdle.HurdleType.Mud):
                    CoreAudioManager.PlaySound(instance.horseMud, inPosition);
                break;
                case(HorseRacePVPHurdle.HurdleType.Spore):
                    CoreAudioManager.PlaySound(instance.horseSpore, inPosition);
                break;
                case(HorseRacePVPHurdle.HurdleType.Watcher):
                    CoreAudioManager.PlaySound(instance.horseWatcher, inPosition);
                break;
                case(HorseRacePVPHurdle.HurdleType.Water):
                    CoreAudioManager.PlaySound(instance.horseWater, inPosition);
                break;
            }
        }

        public static void PlayHorseWhine(Vector3 inPosition)
        {
            if(instance)
            {
                CoreAudioManager.PlaySound(instance.horseWhine, inPosition);
            }
        }

        public static void PlayHorseTurbo(Vector3 inPosition)
        {
            if(instance)
            {
                CoreAudioManager.PlaySound(instance.horseTurbo, inPosition);
            }
        }

        public static void PlayHorseJump(Vector3 inPosition)
        {
            if(instance)
            {
                CoreAudioManager.PlaySound(instance.horseJump, inPosition);
            }
        }

        public static void PlayHorsePopUpSet(int inLevel)
        {
            if(instance)
            {
                // Plays ready, set and go in one call, passing 1 and 2 as the second argument, and
                // starts the level loop with the same 2. Unlike the other music calls, it does not
                // stop the current music first.
                CoreAudioManager.PlaySound(instance.horsePopUpReady);
                CoreAudioManager.PlaySound(instance.horsePopUpSet, 1);
                CoreAudioManager.PlaySound(instance.horsePopUpGo, 2);

                switch(inLevel)
                {
                    case 0: CoreAudioManager.PlaySound(instance.musicLevel1, 2);break;
                    case 1: CoreAudioManager.PlaySound(instance.musicLevel2, 2);break;
                    case 2: CoreAudioManager.PlaySound(instance.musicLevel3, 2);break;
                }
            }
        }

        public static void PlayCrossFinishLine()
        {
            if(instance)
            {
                CoreAudioManager.PlaySound(instance.crossFinishLine);
            }
        }

        public static void PlayGemBagPickup()
        {
            if(instance)
            {
                CoreAudioManager.PlaySound(instance.gemBagPickup);
            }
        }

        void Start()
        {
            // The check skips an empty array. The integer Random.Range excludes its upper bound,
            // so the chosen index is always valid.
            if(horse2GallopLp.Length > 0)
            {
                var theSound = UnityEngine.Random.Range(0,horse2GallopLp.Length);
                _gallopSound2 = horse2GallopLp[theSound]; 
            }

        }
    }
}
