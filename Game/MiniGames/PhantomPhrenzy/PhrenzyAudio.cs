/*
 * Plays the Phantom Phrenzy mini-game's music, ambience and effects through static methods that
 * act on one shared instance, and most of them guard against that instance being missing. Music
 * changes usually go through StopPTMusic first so tracks do not overlap. Several changes are
 * deferred: a method arms a countdown field, and Update ticks every countdown through
 * HandleCompletionMethod, which calls the paired method once when it runs out. The boss stingers
 * and the puppy intro share one stored follow-up, _musicTransitionCompleteMethod, so the latest
 * caller decides which music starts next. Enemy float loops are cloned per enemy, attached to its
 * transform and tracked in a list so they can be stopped singly or paused and resumed together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.PhantomPhrenzy
{
    /// <summary>
    /// Each public CoreAudioSource is set in the Inspector, and the play methods hand them to
    /// CoreAudioManager without a null check. The exceptions are PlayIntroMusic, which checks its
    /// source, and the float path, which goes through CreateClone.
    /// </summary>
    public class PhrenzyAudio : MiniGameAudio<PhrenzyAudio> 
    {
        [Header("UI")]
        public CoreAudioSource howToPlayPopUp;
        public CoreAudioSource pawTutorialPopUp;        
        public CoreAudioSource pawSwipeTutorial;
        
        [Header("Music")]
        public CoreAudioSource splashMusic;
        public CoreAudioSource mainHallMusic;
        public CoreAudioSource throneRoomMusic;
        public CoreAudioSource forestMusic; 
        public CoreAudioSource dungeonMusic;
        public CoreAudioSource musPTbossBattle;
        public CoreAudioSource princeBossBattleMusic;
        public CoreAudioSource endingMusic;
        
        /// <summary>
        /// Played when a boss enters or leaves. Each use also arms _stingerBossDelayTimeCur so the
        /// next music waits until the stinger has had its time.
        /// </summary>
        public CoreAudioSource stingerBossIn;
        public CoreAudioSource stingerBossOut;        
        
        [Header("Gameplay Audio")]
        public CoreAudioSource stingerDeath;
        public CoreAudioSource successStinger;
        /// <summary>
        /// Ambience loops started by HandleLevelChange. They are stopped only by StopAll, not by
        /// StopPTMusic.
        /// </summary>
        public CoreAudioSource ambDungeonLp;
        public CoreAudioSource ambForestLp;        
        public CoreAudioSource ambHallLp;        
        public CoreAudioSource ambThroneLp;    
        public CoreAudioSource ambTurretLp;    
        public CoreAudioSource lvlsuccessStinger;
        public CoreAudioSource bookPopUp;
        public CoreAudioSource bookPopUpClosed;

        [Header("Phantom Sounds")]
        public CoreAudioSource phntmHit;
        public CoreAudioSource phntmDeath;
        /// <summary>
        /// Templates only: PlayPhntmFloat plays clones of these four sources, never the fields
        /// themselves.
        /// </summary>
        public CoreAudioSource protoFloat;
        public CoreAudioSource standardFloat;
        public CoreAudioSource spikeyFloat;
        public CoreAudioSource heavyFloat;        
        
        [Header("Miniboss Sounds")]
        public CoreAudioSource minibossEnter;
        public CoreAudioSource minibossJump;
        public CoreAudioSource minibossWalk;
        public CoreAudioSource minibossAttack;
        public CoreAudioSource minibossExit;

        [Header("Puppy Sounds")]
        public CoreAudioSource puppyIntro;
        public CoreAudioSource puppyIntroStinger;
        public CoreAudioSource puppyHit;
        public CoreAudioSource puppyJump;
        public CoreAudioSource gestureCompleteStinger;

        [Header("Throne Room Boss")]
        public CoreAudioSource phntmKingDeath;
        public CoreAudioSource phntmKingPeek;
        public CoreAudioSource phntmKingAttackReset;
        public CoreAudioSource phntmKingApproach;
        public CoreAudioSource phntmKingJumpOffThrone;
        public CoreAudioSource phntmKingJumpFromBehindThrone;
        public CoreAudioSource phntmKingRetreat;
        public CoreAudioSource phntmKingDeathStinger;
        public CoreAudioSource phntmKingAttack;

        [Header("Dragon Boss")]
        public CoreAudioSource phntmDragonAttack;
        public CoreAudioSource phntmDragonDeath;
        public CoreAudioSource dragonTakeDamage;
        public CoreAudioSource dragonCommandWave;
        public CoreAudioSource phntmDragonBattleIntro;
        public CoreAudioSource phntmDragonBattleIntroStinger;
        public CoreAudioSource turretMusic;
        public CoreAudioSource dragonWaitingStinger;
        public CoreAudioSource dragonAttackingStinger;

        /// <summary>
        /// Countdown timers in seconds, reduced by Time.deltaTime in Update. A value above zero
        /// means a follow-up call is pending; zero or below means idle.
        /// </summary>
        private float _pawSwipeTimerCur;           
        private float _phntmKingDeathDelayCur;   
        private float _dragonBossIntroTimeCur;    
        private float _stingerBossDelayTimeCur;   
        private float _puppyIntroDelayTimeCur;   
        
        /// <summary>
        /// pawSwipeTime is the repeat interval of the swipe loop, and pawSwipeDelay is the delay
        /// passed to each PlaySound of that sound. With the defaults a swipe is requested every 2
        /// seconds and each one starts 0.4 later.
        /// </summary>
        public float pawSwipeTime = 2.0F;
        public float pawSwipeDelay = 0.4f;         
        
        /// <summary>
        /// Seconds to wait after a boss-in or boss-out stinger before the stored follow-up music
        /// starts; copied into _stingerBossDelayTimeCur.
        /// </summary>
        public float stingerBossInDelayTime = 0.5f;           
        public float stingerBossOutDelayTime = 0.5f; 
        /// <summary>
        /// Seconds between the puppy intro and the level music chosen in HandleLevelChange.
        /// </summary>
        public float puppyIntroDelay = 2.5f;       
        
        /// <summary>
        /// Delay before the king's death stinger. PlayPhntmKingDeath raises it to a tiny positive
        /// value, so a zero or negative setting still fires the stinger.
        /// </summary>
        public float phntmKingDeathStingerDelay = 1.0f;       

        /// <summary>
        /// dragonIntroDelay delays the intro sound itself, while dragonBossIntroTime is how long
        /// after PlayDragonBossIntro the turret music starts.
        /// </summary>
        public float dragonIntroDelay = 0.5f;
        public float dragonBossIntroTime = 11.85f;
        
        /// <summary>
        /// Parameterless callback that the static Play...Music methods fit, so they can be stored
        /// and run later from Update.
        /// </summary>
        private delegate void CompletionMethod();
        /// <summary>
        /// Shared by _stingerBossDelayTimeCur and _puppyIntroDelayTimeCur, so whichever timer runs
        /// out calls the method stored last. A later assignment replaces an earlier pending one.
        /// </summary>
        private CompletionMethod _musicTransitionCompleteMethod; 
        
        /// <summary>
        /// Clones made by PlayPhntmFloat, one per call. Entries whose object was destroyed
        /// elsewhere stay in the list and are skipped by the null checks below.
        /// </summary>
        private List<CoreAudioSource> _phntmLoops = new List<CoreAudioSource>();
        
        /// <summary>
        /// Stops only the five ambience loops; music and effects are left to StopPTMusic and the
        /// other stop methods.
        /// </summary>
        public static void StopAll()
        {
            if (instance == null)
                return;

            CoreAudioManager.StopSound(instance.ambDungeonLp);
            CoreAudioManager.StopSound(instance.ambForestLp);
            CoreAudioManager.StopSound(instance.ambHallLp);
            CoreAudioManager.StopSound(instance.ambThroneLp);
            CoreAudioManager.StopSound(instance.ambTurretLp);
        }
        
        
        #region Music
        /// <summary>
        /// Starts the splash track only when it is assigned and not already playing, so a repeat
        /// call while it plays does not restart it.
        /// </summary>
        public static void PlayIntroMusic(float inDelay = 0F)
        {
            if (instance && instance.splashMusic != null && !instance.splashMusic.IsPlaying)
            {
                // Make sure the other music is stopped so they do not overlap.
                CoreSceneMusic.Stop();
                StopPTMusic();
                CoreAudioManager.PlaySound(instance.splashMusic, inDelay, null);
            }
        }
        /// <summary>
        /// The stop step runs even without an instance, because StopPTMusic has its own guard.
        /// </summary>
        public static void PlayEndingMusic()
        {
            StopPTMusic();
            if (instance)
                CoreAudioManager.PlaySound(instance.endingMusic, 0F, null);
        }
        /// <summary>
        /// Stops the general music channel and then every music source held here. Any Play...Music
        /// call that runs this first is left with only its own track sounding.
        /// </summary>
        public static void StopPTMusic()
        {
            if (instance == null)
                return;

            CoreAudioManager.StopMusic();
            CoreAudioManager.StopSound(instance.splashMusic);
            CoreAudioManager.StopSound(instance.mainHallMusic);
            CoreAudioManager.StopSound(instance.throneRoomMusic);
            CoreAudioManager.StopSound(instance.forestMusic);
            CoreAudioManager.StopSound(instance.dungeonMusic);
            CoreAudioManager.StopSound(instance.turretMusic);            
            CoreAudioManager.StopSound(instance.princeBossBattleMusic);
            CoreAudioManager.StopSound(instance.musPTbossBattle);
            CoreAudioManager.StopSound(instance.endingMusic);
        }
        /// <summary>
        /// Stops only the two tracks used in the throne room fight, leaving ambience and the other
        /// music alone.
        /// </summary>
        public static void StopPhntmKingBossMusic()
        {
            if (instance == null)
                return;

            CoreAudioManager.StopSound(instance.throneRoomMusic);
            CoreAudioManager.StopSound(instance.princeBossBattleMusic);
        }
        /// <summary>
        /// Runs from Update as the follow-up queued by PlayMinibossEnter, once the boss-in stinger
        /// delay ends.
        /// </summary>
        public static void PlayBossMusic()
        {
            StopPTMusic();

            if (instance)
                CoreAudioManager.PlaySound(instance.musPTbossBattle, 0F, null);
        }
#endregion
#region Environment Music
        public static void PlayMainHallMusic()
        {
            if (instance)
            {
                StopPTMusic();
                CoreAudioManager.PlaySound(instance.mainHallMusic, 0F, null);
            }            
        }
        
        /// <summary>
        /// Queued by PlayPhntmKingJumpOffThrone, so it runs from Update after
        /// stingerBossInDelayTime.
        /// </summary>
        public static void PlayPrinceBossBattleMusic()
        {
            StopPTMusic();
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.princeBossBattleMusic, 0F, null);
            }
        }

        public static void PlayThroneRoomMusic()
        {
            if (instance)
            {
                StopPTMusic();
                CoreAudioManager.PlaySound(instance.throneRoomMusic, 0F, null);
            }            
        }
        
        public static void PlayForestMusic()
        {
            if (instance)
            {
                StopPTMusic();
                CoreAudioManager.PlaySound(instance.forestMusic, 0F, null);
            }           
        }

        public static void PlayDungeonMusic()
        {
            if (instance)
            {
                StopPTMusic();
                CoreAudioManager.PlaySound(instance.dungeonMusic, 0F, null);
            }            
        }
        
        /// <summary>
        /// Unlike the other music methods this does not call StopPTMusic. It runs when the timer
        /// armed by PlayDragonBossIntro expires, and that method has already stopped the music.
        /// </summary>
        public static void PlayTurretMusic()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.turretMusic, 0F, null);
            }           
        }
        
        /// <summary>
        /// Maps a level index to its ambience loop and music. Indexes 0 to 3 (forest, dungeon, main
        /// hall, throne room) start the puppy intro with that level's music as the follow-up; for
        /// level 1 the dungeon music begins puppyIntroDelay seconds later, 2.5 by default. Index 4
        /// starts the dragon intro instead, and any other index only stops the music.
        /// </summary>
        public static void HandleLevelChange(int inNewLevel)
        {
            if (instance == null)
                return;

            // Clears the previous level's music before the new sounds start. Ambience loops from
            // an earlier level are not stopped here.
            StopPTMusic();

            switch (inNewLevel)
            {
                case 0:
                    CoreAudioManager.PlaySound(instance.ambForestLp, 0, null);
                    instance.PlayPuppyIntro(PlayForestMusic);
                    break;
                case 1:
                    instance.PlayPuppyIntro(PlayDungeonMusic);
                    CoreAudioManager.PlaySound(instance.ambDungeonLp, 0, null);
                    break;
                case 2:
                    instance.PlayPuppyIntro(PlayMainHallMusic);
                    CoreAudioManager.PlaySound(instance.ambHallLp, 0, null);
                    break;
                case 3:
                    instance.PlayPuppyIntro(PlayThroneRoomMusic);
                    CoreAudioManager.PlaySound(instance.ambThroneLp, 0, null);
                    break;
                case 4:
                    CoreAudioManager.PlaySound(instance.ambTurretLp, 0, null);
                    PlayDragonBossIntro();
                    break;
            }           
        }
       #endregion
     #region UI
        public static void PlayPhntmHit()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.phntmHit, 0F, null);
            }            
        }
        public static void PlayHowToPlayPopup()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.howToPlayPopUp, 0, null);
            }            
        }
        /// <summary>
        /// Plays the popup sound and starts the repeating swipe. PlayPawSwipe re-arms
        /// _pawSwipeTimerCur each time, so Update keeps calling it every pawSwipeTime seconds until
        /// EndPawSwipeTutorial.
        /// </summary>
        public static void BeginPawSwipeTutorial()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.pawTutorialPopUp, 0, null);
                instance.PlayPawSwipe();                   
            }            
        }
        public static void EndPawSwipeTutorial()
        {
            if (instance)
            {
                CoreAudioManager.StopSound(instance.pawSwipeTutorial);
                // Zeroing the timer ends the loop, because HandleCompletionMethod ignores timers
                // that are not above zero.
                instance._pawSwipeTimerCur = 0F;                
            }            
        }
        #endregion       
       #region GameplayAudio
        //King/Prince Boss
        public static void PlayPhntmKingDeath()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.phntmKingDeath, 0, null);                 
                // The stinger is deferred through _phntmKingDeathDelayCur. A delay of 0 would
                // leave the timer at 0, which Update never ticks, so the stinger would never play;
                // the 0.0001 floor makes it fire on the next frame instead.
                instance._phntmKingDeathDelayCur = Mathf.Max(instance.phntmKingDeathStingerDelay, 0.0001f);
            }            
        }
        public static void PlayPhntmKingPeek()
        {            
            if (instance)
            {                
                CoreAudioManager.PlaySound(instance.phntmKingPeek, 0, null);
            }            
        }
        public static void PlayPhntmKingAttackReset()
        {            
            if (instance)
            {                
                CoreAudioManager.PlaySound(instance.phntmKingAttackReset, 0, null);
            }           
        }
        public static void PlayPhntmKingApproach()
        {           
            if (instance)
            { 
                CoreAudioManager.PlaySound(instance.phntmKingApproach, 0, null);
            }            
        }
        /// <summary>
        /// inInitial picks the first jump off the throne over the later jump from behind it. Both
        /// then play the boss-in stinger and queue the prince battle music for after
        /// stingerBossInDelayTime.
        /// </summary>
        public static void PlayPhntmKingJumpOffThrone(bool inInitial)
        {           
            if (instance)
            {                
                if (inInitial)
                    CoreAudioManager.PlaySound(instance.phntmKingJumpOffThrone, 0, null);
                else
                    CoreAudioManager.PlaySound(instance.phntmKingJumpFromBehindThrone, 0, null);

                CoreAudioManager.PlaySound(instance.stingerBossIn, 0, null);
                instance._stingerBossDelayTimeCur = instance.stingerBossInDelayTime;
                // Overwrites any follow-up left by the puppy intro, so if that timer is still
                // running it will also start the battle music when it expires.
                instance._musicTransitionCompleteMethod = PlayPrinceBossBattleMusic;
            }           
        }
        /// <summary>
        /// Mirror of the jump: the boss-out stinger plays, then the throne room music starts after
        /// stingerBossOutDelayTime.
        /// </summary>
        public static void PlayPhntmKingRetreat()
        {
            if (instance)
            {                
                CoreAudioManager.PlaySound(instance.phntmKingRetreat, 0, null);
                CoreAudioManager.PlaySound(instance.stingerBossOut, 0, null);
                instance._stingerBossDelayTimeCur = instance.stingerBossOutDelayTime;
                instance._musicTransitionCompleteMethod = PlayThroneRoomMusic;
            }           
        }
        /// <summary>
        /// Runs from Update when the death delay ends. It stops the throne room and battle tracks
        /// before the stinger so they do not play over it.
        /// </summary>
        public static void PlayPhntmKingDeathStinger()
        {
            StopPhntmKingBossMusic();
            CoreAudioManager.PlaySound(instance.phntmKingDeathStinger, 0, null);
        }
        public static void PlayPhntmKingAttack()
        {            
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.phntmKingAttack, 0, null);
            }            
        }         

        //Dragon
        public static void SetDragonBossModeWaiting()
        {           
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.dragonWaitingStinger, 0, null);
            }            
        }
        public static void PlayDragonAttackStinger()
        {            
            if (instance)
            {                
                CoreAudioManager.PlaySound(instance.dragonAttackingStinger, 0, null);
            }           
        }
        public static void SetDragonBossModeAttacking()
        {          
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.phntmDragonAttack, 0, null);
            }           
        }
        /// <summary>
        /// Stops all music so the death sound plays alone.
        /// </summary>
        public static void PlayphntmDragonDeath()
        {            
            if (instance)
            {                
                StopPTMusic();
                CoreAudioManager.PlaySound(instance.phntmDragonDeath, 0, null);
            }           
        }
        public static void PlayDragonTakeDamage()
        {            
            if (instance)
            {                
                CoreAudioManager.PlaySound(instance.dragonTakeDamage, 0, null);
            }           
        }
        public static void PlayDragonCommandWave()
        {           
            if (instance)
            {                
                CoreAudioManager.PlaySound(instance.dragonCommandWave, 0.1f, null);
            }            
        }
        
        //Puppy
        public static void PlayPuppyHit()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.puppyHit, 0, null);
            }           
        }
        public static void PlayBookPopUp()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.bookPopUp, 0, null);
            }
        }
        public static void PlayBookPopUpClosed()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.bookPopUpClosed, 0, null);
            }
        }
        public static void PlayPuppyJump()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.puppyJump, 0, null);
            }
        }

        //General
        public static void PlayStingerDeath()
        {
            // Stops the walk loop and all music before the death stinger; both stop methods return
            // on their own when there is no instance.
            StopMinibossWalk();
            StopPTMusic();
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.stingerDeath, 0, null);
            }            
        }
        public static void PlaySuccessStinger()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.successStinger, 0, null);
            }
        }
        
        //Phantom Sounds
        public static void PlayPhntmDeath()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.phntmDeath,0, null);
            }
        }
        /// <summary>
        /// Each call clones the type's template, so several phantoms can float at once, each with
        /// its own loop. The clone is parented to inTransform at its local origin so the sound
        /// follows that enemy, and the list entry lets StopPhntmFloat find it by that parent. Types
        /// other than Proto, Spiky and Heavy use the standard float.
        /// </summary>
        public static void PlayPhntmFloat(Transform inTransform, EnemyType inType)
        {
            if (instance)
            {
                CoreAudioSource source = null;
                switch (inType)
                {
                    case (EnemyType.Proto):
                        source = instance.protoFloat;
                        break;
                    case (EnemyType.Spiky):
                        source = instance.spikeyFloat;
                        break;
                    case (EnemyType.Heavy):
                        source = instance.heavyFloat;
                        break;
                    default:
                        source = instance.standardFloat;
                        break;
                }

                CoreAudioSource clone = instance.CreateClone(source);
                if (clone)
                {
                    clone.transform.parent = inTransform;
                    clone.transform.localPosition = Vector3.zero;
                    instance._phntmLoops.Add(clone);
                    
                    CoreAudioManager.PlaySound(clone, 0, null);
                }
            }
        }
        /// <summary>
        /// Finds the first tracked clone whose parent is inTransform, removes it from the list and
        /// destroys its object. If two clones share a parent, each call removes one of them; with
        /// no match nothing happens.
        /// </summary>
        public static void StopPhntmFloat(Transform inTransform)
        {
            if (instance)
            {
                CoreAudioSource source = null;
                for (int i = 0; i < instance._phntmLoops.Count; i++)
                {
                    CoreAudioSource loop = instance._phntmLoops[i];
                    if (loop != null && loop.transform.parent == inTransform)
                    {
                        source = loop;
                        // Removing inside the loop is fine only because the loop breaks right
                        // after, so no index is skipped.
                        instance._phntmLoops.Remove(loop);
                        break;
                    }
                }
                if (source != null)
                    Destroy(source.gameObject);
            }
        }

        /// <summary>
        /// Pause and resume act on every live float clone and touch no music or other effects.
        /// </summary>
        public static void PausePhntmFloat()
        {
            if (instance == null)
                return;

            for (int i = 0; i < instance._phntmLoops.Count; i++)
            {
                CoreAudioSource loop = instance._phntmLoops[i];
                if (loop != null)
                {
                    loop.Pause();
                }
            }
        }

        public static void ResumePhntmFloat()
        {
            if (instance == null)
                return;

            for (int i = 0; i < instance._phntmLoops.Count; i++)
            {
                CoreAudioSource loop = instance._phntmLoops[i];
                if (loop != null)
                {
                    loop.Resume();
                }
            }
        }

        public static void OnGamePaused()
        {
            if (instance)
            {
                PausePhntmFloat();
            }
        }

        public static void OnGameUnPaused()
        {
            if (instance)
            {
                ResumePhntmFloat();
            }
        }     

        //MainLvl SFX
        public static void PlayLvlsuccessStinger(int inLevel)
        {
            StopMinibossWalk();
            if (inLevel < 3)
            {
                StopPTMusic();
                if (instance)
                {
                    CoreAudioManager.PlaySound(instance.lvlsuccessStinger, 0, null);
                }
            }           
        }
        
        //Miniboss SFX
        public static void PlayMinibossEnter()
        {
            // Boss-in stinger plus miniboss battle music queued for after stingerBossInDelayTime.
            // PlayMinibossExit undoes this by queuing the main hall music.
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.minibossEnter, 0, null);
                CoreAudioManager.PlaySound(instance.stingerBossIn, 0, null);
                instance._stingerBossDelayTimeCur = instance.stingerBossInDelayTime;
                instance._musicTransitionCompleteMethod = PlayBossMusic;
            }            
        }
        public static void PlayMinibossJump()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.minibossJump, 0, null);
            }           
        }
        public static void PlayMinibossAttack()
        {            
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.minibossAttack, 0, null);
            }            
        }
        public static void PlayMinibossExit()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.minibossExit, 0, null);
                CoreAudioManager.PlaySound(instance.stingerBossOut, 0, null);
                instance._stingerBossDelayTimeCur = instance.stingerBossOutDelayTime;
                instance._musicTransitionCompleteMethod = PlayMainHallMusic;
            }            
        }
        
        public static void PlayMinibossWalk()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.minibossWalk, 0, null);
            }            
        }     

        /// <summary>
        /// Called by the death and level success stingers so the walk sound does not continue after
        /// those moments.
        /// </summary>
        public static void StopMinibossWalk()
        {            
            if (instance)
            {                
                CoreAudioManager.StopSound(instance.minibossWalk);             
            }            
        }
        
        /// <summary>
        /// Stops music and arms _dragonBossIntroTimeCur so Update starts the turret music
        /// dragonBossIntroTime seconds later, 11.85 by default. The intro plays after
        /// dragonIntroDelay, and its stinger plays at once.
        /// </summary>
        public static void PlayDragonBossIntro()
        {
            if (instance)
            {
                StopPTMusic();
                instance._dragonBossIntroTimeCur = instance.dragonBossIntroTime;
                CoreAudioManager.PlaySound(instance.phntmDragonBattleIntro, instance.dragonIntroDelay, null);
                CoreAudioManager.PlaySound(instance.phntmDragonBattleIntroStinger, 0, null);

            }
        }
        public static void PlayGestureSuccessStinger()
        {            
            if (instance)
            {                
                CoreAudioManager.PlaySound(instance.gestureCompleteStinger, 0, null);
            }            
        }
       #endregion
  
        
        /// <summary>
        /// Ticks all five timers each frame. The last two share the stored follow-up, so only the
        /// method set last is ever called by either.
        /// </summary>
        void Update()
        {           
            HandleCompletionMethod(ref _pawSwipeTimerCur, PlayPawSwipe);            
            HandleCompletionMethod(ref _phntmKingDeathDelayCur, PlayPhntmKingDeathStinger); 
            HandleCompletionMethod(ref _dragonBossIntroTimeCur, PlayTurretMusic);
            HandleCompletionMethod(ref _stingerBossDelayTimeCur, _musicTransitionCompleteMethod);
            HandleCompletionMethod(ref _puppyIntroDelayTimeCur, _musicTransitionCompleteMethod);            
        }
        
        /// <summary>
        /// Re-arms its own timer, so each call schedules the next one and the swipe repeats.
        /// </summary>
        void PlayPawSwipe()
        {
            CoreAudioManager.PlaySound(pawSwipeTutorial, pawSwipeDelay, null);
            _pawSwipeTimerCur = pawSwipeTime;        
        }
    
        /// <summary>
        /// Stores the level's music as the follow-up and arms the puppy timer, so the music starts
        /// from Update after puppyIntroDelay seconds.
        /// </summary>
        void PlayPuppyIntro(CompletionMethod inMusicTransitionMethod)
        {
            _musicTransitionCompleteMethod = inMusicTransitionMethod;
            _puppyIntroDelayTimeCur = puppyIntroDelay;
            CoreAudioManager.PlaySound(puppyIntro, 0F, null);
            CoreAudioManager.PlaySound(puppyIntroStinger, 0F, null);
        }

        /// <summary>
        /// Returns null in three cases: the source is missing, SharedUtils.Instance does not give
        /// back a GameObject, or that object has no CoreAudioSource. PlayPhntmFloat plays nothing
        /// in each of these cases.
        /// </summary>
        CoreAudioSource CreateClone(CoreAudioSource inSource)
        {
            if (inSource == null)
            {
                CoreAudioManager.LogWithManager("PhrenzyAudio attempted to create a clone from a null source.");
                return null;
            }

            CoreAudioManager.LogWithManager("PhrenzyAudio is creating a clone of " + inSource.name + ".");
            
            GameObject cloneSound = SharedUtils.Instance(inSource.gameObject) as GameObject;
            if (cloneSound)
            {
                CoreAudioSource clone = cloneSound.GetComponent<CoreAudioSource>();
                return clone;
            }
            
            return null;
        }
        
        /// <summary>
        /// Counts inTimer down by the frame time and calls inMethod once, on the frame the timer
        /// first reaches zero or below; after that the timer stays non-positive and is skipped. For
        /// example, 0.5 with 0.2-second frames goes 0.3, 0.1, -0.1, so the call comes on the third
        /// frame. A null method lets the timer run out silently.
        /// </summary>
        private void HandleCompletionMethod(ref float inTimer, CompletionMethod inMethod)
        {
            if (inTimer > 0)
            {
                inTimer -= Time.deltaTime;
                if (inTimer <= 0 && inMethod != null)
                {
                    inMethod();
                }
            }   
        }       
    }
}
