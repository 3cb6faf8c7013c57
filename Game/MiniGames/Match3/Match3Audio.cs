/*
 * Central sound lookup for the Match3 minigame. Inspector-assigned CoreAudioSource fields, grouped
 * into tiles, player, phantoms, UI and game events, are each exposed through a static method that
 * reads the shared instance from the MiniGameAudio base and hands the source to CoreAudioManager.
 * Every method that touches instance returns silently when it is null, while the two music methods
 * go to CoreSceneMusic and need no instance. Mega attacks pick their source by avatar id and
 * phantom deaths by phantom type.
 */
using UnityEngine;

namespace MiniGames.Match3
{
    public class Match3Audio : MiniGameAudio<Match3Audio>
    {
        /// <summary>
        /// Header and Space only arrange these fields in the Unity inspector; gameplay code reaches
        /// each one only through the static methods below.
        /// </summary>
        [Header("Board Tile SFX")]
        public CoreAudioSource tileSelectedSFX;
        public CoreAudioSource tileDeselectedSFX;
        public CoreAudioSource tileDetachedSFX;
        public CoreAudioSource tileCollectedSFX;
        public CoreAudioSource tilePowerupCollectedSFX;
        public CoreAudioSource tileFallIntoViewSFX;
        public CoreAudioSource tileSettledSFX;
        /// <summary>
        /// Heart, boomseed and link tiles have their own selected and deselected pairs, separate
        /// from the generic tileSelectedSFX and tileDeselectedSFX.
        /// </summary>
        public CoreAudioSource tileHeartSelectedSFX;
        public CoreAudioSource tileHeartDeselectedSFX;
        public CoreAudioSource tileBoomseedSelectedSFX;
        public CoreAudioSource tileBoomseedDeselectedSFX;
        public CoreAudioSource tileLinkSelectedSFX;
        public CoreAudioSource tileLinkDeselectedSFX;
        public CoreAudioSource tileBoomseedExplodeSFX;
        public CoreAudioSource tileHintSFX;

        [Header("Player")]
        public CoreAudioSource playerPoweredUpSFX;
        public CoreAudioSource playerAttackBasicJumpSFX;
        public CoreAudioSource playerAttackBasicPoundSFX;
        public CoreAudioSource playerAttackSuperJumpSFX;
        public CoreAudioSource playerAttackSuperWindBlastSFX;
        public CoreAudioSource playerDeathSFX;

        /// <summary>
        /// One source per avatar for mega attacks; they are reached only through the id switch in
        /// PlayMegaAttackForAvatar.
        /// </summary>
        [Space(8)]
        public CoreAudioSource playerMegaAttackArcticWolfSFX;
        public CoreAudioSource playerMegaAttackBunnySFX;
        public CoreAudioSource playerMegaAttackCheetahSFX;
        public CoreAudioSource playerMegaAttackDeerSFX;
        public CoreAudioSource playerMegaAttackFoxSFX;
        public CoreAudioSource playerMegaAttackHorseSFX;
        public CoreAudioSource playerMegaAttackKoalaSFX;
        public CoreAudioSource playerMegaAttackKomodoSFX;
        public CoreAudioSource playerMegaAttackLemurSFX;
        public CoreAudioSource playerMegaAttackLionSFX;
        public CoreAudioSource playerMegaAttackLynxSFX;
        public CoreAudioSource playerMegaAttackMonkeySFX;
        public CoreAudioSource playerMegaAttackOtterSFX;
        public CoreAudioSource playerMegaAttackPandaSFX;
        public CoreAudioSource playerMegaAttackPenguinSFX;
        public CoreAudioSource playerMegaAttackRacconSFX;
        public CoreAudioSource playerMegaAttackRedPandaSFX;
        public CoreAudioSource playerMegaAttackSealSFX;
        public CoreAudioSource playerMegaAttackSheepSFX;
        public CoreAudioSource playerMegaAttackSnowLeopardSFX;
        public CoreAudioSource playerMegaAttackTigerSFX;
        public CoreAudioSource playerMegaAttackWolfSFX;

        /// <summary>
        /// phantomHeavyDeathSFX is played only for PhantomType.Heavy; every other phantom type
        /// shares phantomDeathSFX.
        /// </summary>
        [Header("Phantoms")]
        public CoreAudioSource phantomHitSFX;
        public CoreAudioSource phantomDeathSFX;
        public CoreAudioSource phantomHeavyDeathSFX;
        public CoreAudioSource phantomSpinSFX;

        /// <summary>
        /// The phantom attack sources sound for the attacking phantom, the avatarHitBy sources for
        /// the avatar being struck; there is no separate spiky hit source.
        /// </summary>
        [Header("Phantom Attacking SFX")]
        public CoreAudioSource phantomStandardAttackSFX;
        public CoreAudioSource phantomSpikyAttackSFX;
        public CoreAudioSource phantomHeavyAttackSFX;
        public CoreAudioSource avatarHitByStandardSFX;
        public CoreAudioSource avatarHitByHeavySFX;

        [Header("Game UI")]
        public CoreAudioSource retryMenuPopupSFX;
        public CoreAudioSource tutorialPopupSFX;
        /// <summary>
        /// The two tutorial tile sources are the only ones here that also have Stop methods.
        /// </summary>
        public CoreAudioSource tutorialTileSelectSFX;
        public CoreAudioSource tutorialTileCollectSFX;
        public CoreAudioSource enemyHealthFlashupSFX;
        public CoreAudioSource enemyPowerUpFillSFX;
        public CoreAudioSource enemyPowerUpFullSFX;
        public CoreAudioSource playerPowerUpFullSFX;

        [Header("Game Events")]
        public CoreAudioSource gameFailStingerSFX;
        public CoreAudioSource gameSuccessStingerSFX;

        /// <summary>
        /// Restarts the scene music through CoreSceneMusic instead of a field of this class, so it
        /// works even when no Match3Audio instance exists.
        /// </summary>
        public static void PlayMatch3Music()
        {
            CoreSceneMusic.Restart();
        }

        /// <summary>
        /// Counterpart to PlayMatch3Music, likewise independent of instance.
        /// </summary>
        public static void StopMatch3Music()
        {
            CoreSceneMusic.Stop();
        }

        /// <summary>
        /// The instance check makes each play method a silent no-op when no Match3Audio exists, so
        /// callers need no guard of their own.
        /// </summary>
        public static void PlayTileSelected()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.tileSelectedSFX);
            }
        }

        public static void PlayTileDeselected()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.tileDeselectedSFX);
            }
        }

        /// <summary>
        /// Detached, collected and powerup-collected are three separate sources, so a powerup tile
        /// is not given the plain collected sound by this class.
        /// </summary>
        public static void PlayTileDetached()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.tileDetachedSFX);
            }
        }

        public static void PlayTileCollected()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.tileCollectedSFX);
            }
        }

        public static void PlayTilePowerupCollected()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.tilePowerupCollectedSFX);
            }
        }

        /// <summary>
        /// Falling into view and settling are separate cues, tileFallIntoViewSFX and
        /// tileSettledSFX, each played only when its own method is called.
        /// </summary>
        public static void PlayTileFallIntoView()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.tileFallIntoViewSFX);
            }
        }

        public static void PlayTileSettled()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.tileSettledSFX);
            }
        }

        /// <summary>
        /// Heart tile selection uses tileHeartSelectedSFX rather than the generic tileSelectedSFX;
        /// PlayTileHeartDeselected below is its pair.
        /// </summary>
        public static void PlayTileHeartSelected()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.tileHeartSelectedSFX);
            }
        }

        public static void PlayTileHeartDeselected()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.tileHeartDeselectedSFX);
            }
        }

        /// <summary>
        /// Boomseed selection sounds only; the explosion itself is played by
        /// PlayTileBoomseedExplode.
        /// </summary>
        public static void PlayTileBoomseedSelected()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.tileBoomseedSelectedSFX);
            }
        }

        public static void PlayTileBoomseedDeselected()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.tileBoomseedDeselectedSFX);
            }
        }

        /// <summary>
        /// Link tiles follow the same select and deselect pairing as hearts and boomseeds.
        /// </summary>
        public static void PlayTileLinkSelected()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.tileLinkSelectedSFX);
            }
        }

        public static void PlayTileLinkDeselected()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.tileLinkDeselectedSFX);
            }
        }

        public static void PlayTileBoomseedExplode()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.tileBoomseedExplodeSFX);
            }
        }

        public static void PlayTileHint()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.tileHintSFX);
            }
        }

        /// <summary>
        /// Plays playerPoweredUpSFX, a different source from playerPowerUpFullSFX, which
        /// PlayPlayerPowerUpFull plays.
        /// </summary>
        public static void PlayPlayerPoweredUp()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.playerPoweredUpSFX);
            }
        }

        /// <summary>
        /// The basic attack has a jump cue here and a pound cue in PlayPlayerAttackBasicPound; each
        /// must be called on its own.
        /// </summary>
        public static void PlayPlayerAttackBasicJump()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.playerAttackBasicJumpSFX);
            }
        }

        /// <summary>
        /// Match3AttackEffects.CameraShake calls this on every basic attack, after the shake and
        /// the pound effect have started.
        /// </summary>
        public static void PlayPlayerAttackBasicPound()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.playerAttackBasicPoundSFX);
            }
        }

        /// <summary>
        /// The super attack likewise has two cues, a jump and a wind blast, in separate methods.
        /// </summary>
        public static void PlayPlayerAttackSuperJump()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.playerAttackSuperJumpSFX);
            }
        }

        public static void PlayPlayerAttackSuperWindBlast()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.playerAttackSuperWindBlastSFX);
            }
        }

        /// <summary>
        /// Picks a mega-attack source by exact, case-sensitive match on the avatar id string. An id
        /// not in the list, or a null id, matches no case and leaves sfx null, and that null is
        /// still passed to PlaySound.
        /// </summary>
        public static void PlayMegaAttackForAvatar(string inAvatarId)
        {
            if (instance != null)
            {
                CoreAudioSource sfx = null;

                switch (inAvatarId)
                {
                    case "25852":
                        sfx = instance.playerMegaAttackArcticWolfSFX;
                        break;
                    case "2":
                        sfx = instance.playerMegaAttackBunnySFX;
                        break;
                    case "33395":
                        sfx = instance.playerMegaAttackCheetahSFX;
                        break;
                    case "35043":
                        sfx = instance.playerMegaAttackDeerSFX;
                        break;
                    case "16954":
                        sfx = instance.playerMegaAttackFoxSFX;
                        break;
                    case "28527":
                        sfx = instance.playerMegaAttackHorseSFX;
                        break;
                    case "38593":
                        sfx = instance.playerMegaAttackKoalaSFX;
                        break;
                    case "42552":
                        sfx = instance.playerMegaAttackKomodoSFX;
                        break;
                    case "34207":
                        sfx = instance.playerMegaAttackLemurSFX;
                        break;
                    case "33324":
                        sfx = instance.playerMegaAttackLionSFX;
                        break;
                    case "38969":
                        sfx = instance.playerMegaAttackLynxSFX;
                        break;
                    case "2032":
                        sfx = instance.playerMegaAttackMonkeySFX;
                        break;
                    case "38065":
                        sfx = instance.playerMegaAttackOtterSFX;
                        break;
                    case "2035":
                        sfx = instance.playerMegaAttackPandaSFX;
                        break;
                    case "36110":
                        sfx = instance.playerMegaAttackPenguinSFX;
                        break;
                    case "30483":
                        sfx = instance.playerMegaAttackRacconSFX;
                        break;
                    case "41064":
                        sfx = instance.playerMegaAttackRedPandaSFX;
                        break;
                    case "37397":
                        sfx = instance.playerMegaAttackSealSFX;
                        break;
                    case "37162":
                        sfx = instance.playerMegaAttackSheepSFX;
                        break;
                    case "35310":
                        sfx = instance.playerMegaAttackSnowLeopardSFX;
                        break;
                    case "2033":
                        sfx = instance.playerMegaAttackTigerSFX;
                        break;
                    case "2034":
                        sfx = instance.playerMegaAttackWolfSFX;
                        break;
                }

                CoreAudioManager.PlaySound(sfx);
            }
        }

        public static void PlayPlayerDeath()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.playerDeathSFX);
            }
        }

        public static void PlayPhantomHit()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.phantomHitSFX);
            }
        }

        /// <summary>
        /// Only PhantomType.Heavy gets the heavy death sound; any other value falls through to
        /// phantomDeathSFX.
        /// </summary>
        public static void PlayPhantomDeath(PhantomType inPhantomType)
        {
            if (instance != null)
            {
                if (inPhantomType == PhantomType.Heavy)
                {
                    CoreAudioManager.PlaySound(instance.phantomHeavyDeathSFX);
                }
                else
                {
                    CoreAudioManager.PlaySound(instance.phantomDeathSFX);
                }
            }
        }

        /// <summary>
        /// Plays phantomSpinSFX whenever called; nothing here ties it to an attack or a death.
        /// </summary>
        public static void PlayPhantomSpin()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.phantomSpinSFX);
            }
        }

        /// <summary>
        /// There is one method per phantom attack style, standard, spiky and heavy; the avatar's
        /// reaction is a separate call to PlayAvatarHitByStandard or PlayAvatarHitByHeavy.
        /// </summary>
        public static void PlayPhantomStandardAttack()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.phantomStandardAttackSFX);
            }
        }

        public static void PlayPhantomSpikyAttack()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.phantomSpikyAttackSFX);
            }
        }

        public static void PlayPhantomHeavyAttack()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.phantomHeavyAttackSFX);
            }
        }

        public static void PlayAvatarHitByStandard()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.avatarHitByStandardSFX);
            }
        }

        /// <summary>
        /// Heavy hits have their own avatar reaction source; standard and any other hit would use
        /// PlayAvatarHitByStandard.
        /// </summary>
        public static void PlayAvatarHitByHeavy()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.avatarHitByHeavySFX);
            }
        }

        public static void PlayRetryPopup()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.retryMenuPopupSFX);
            }
        }

        /// <summary>
        /// The tutorial has its own popup and tile sounds, kept apart from the gameplay tile
        /// sources above.
        /// </summary>
        public static void PlayTutorialPopup()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.tutorialPopupSFX);
            }
        }

        public static void PlayTutorialTileSelect()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.tutorialTileSelectSFX);
            }
        }

        public static void PlayTutorialTileCollect()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.tutorialTileCollectSFX);
            }
        }

        /// <summary>
        /// Counterpart to PlayTutorialTileSelect; it passes the same source to
        /// CoreAudioManager.StopSound, so it can cut off a sound that the play method started.
        /// </summary>
        public static void StopTutorialTileSelect()
        {
            if (instance != null)
            {
                CoreAudioManager.StopSound(instance.tutorialTileSelectSFX);
            }
        }

        /// <summary>
        /// Same pairing for the tutorial collect sound.
        /// </summary>
        public static void StopTutorialTileCollect()
        {
            if (instance != null)
            {
                CoreAudioManager.StopSound(instance.tutorialTileCollectSFX);
            }
        }

        /// <summary>
        /// Enemy HUD cues: a health flash and a power meter with separate fill and full sources;
        /// none of these methods checks the meter's state.
        /// </summary>
        public static void PlayEnemyHealthFlashup()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.enemyHealthFlashupSFX);
            }
        }

        public static void PlayEnemyPowerUpFill()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.enemyPowerUpFillSFX);
            }
        }

        public static void PlayEnemyPowerUpFull()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.enemyPowerUpFullSFX);
            }
        }

        /// <summary>
        /// The player's power-full cue is distinct from the enemy's enemyPowerUpFullSFX.
        /// </summary>
        public static void PlayPlayerPowerUpFull()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.playerPowerUpFullSFX);
            }
        }

        /// <summary>
        /// Fail and success stingers are independent calls; nothing here stops one when the other
        /// plays.
        /// </summary>
        public static void PlayGameFailStinger()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.gameFailStingerSFX);
            }
        }

        public static void PlayGameSuccessStinger()
        {
            if (instance != null)
            {
                CoreAudioManager.PlaySound(instance.gameSuccessStingerSFX);
            }
        }
    }
}
