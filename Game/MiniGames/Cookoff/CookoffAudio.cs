/*
 * Holds the inspector-assigned audio sources for the cookoff mini-game and exposes static methods
 * that play, stop, mute or pause them through CoreAudioManager. The methods reach the sources
 * through the inherited instance, and every method that touches a source checks for that instance
 * first, so callers can use them freely when no cookoff audio object exists. Music changes go
 * through StopCookoffMusic, which silences scene music and all three cookoff tracks before a new
 * track starts. Looping sounds have paired start and stop methods, and StopCookoffLoops ends them
 * together. The per-frame Update pauses the blender start sound while time is frozen and resumes
 * it afterwards, using a flag that ResetAudio clears.
 */
using UnityEngine;

namespace MiniGames.Cookoff
{
    /// <summary>
    /// Each static wrapper below resolves its sound from the inherited instance and does nothing
    /// with that sound when the instance is missing.
    /// </summary>
    public class CookoffAudio : MiniGameAudio<CookoffAudio>
    {
        /// <summary>
        /// Every source is assigned in the inspector; none are created or looked up in code.
        /// </summary>
        [Header("Music")]
        public CoreAudioSource splashMusic;
        public CoreAudioSource smoothieShackMusic;
        public CoreAudioSource theaterMusic;

        [Header("Customer Sounds")]
        public CoreAudioSource customerEnter;
        public CoreAudioSource customerReceiveOrderItem;
        public CoreAudioSource customerOrderComplete;
        public CoreAudioSource customerOrder;
        public CoreAudioSource customerSatisfied;
        public CoreAudioSource customerImpatient;
        public CoreAudioSource customerAngry;
        public CoreAudioSource customerExit;
        public CoreAudioSource customerPaySmall;
        public CoreAudioSource customerPayLarge;
        public CoreAudioSource customerResultHappy;
        public CoreAudioSource customerResultMedium;
        public CoreAudioSource customerResultAngry;

        /// <summary>
        /// The goal sounds come in three numbered steps for the HUD and three for the results
        /// screen; results steps two and three take a delay, the others play at once.
        /// </summary>
        [Header("Score Sounds")]
        public CoreAudioSource collectTipSmall;
        public CoreAudioSource collectTipLarge;
        public CoreAudioSource goalMetHUD1;
        public CoreAudioSource goalMetHUD2;
        public CoreAudioSource goalMetHUD3;
        public CoreAudioSource goalMetResults1;
        public CoreAudioSource goalMetResults2;
        public CoreAudioSource goalMetResults3;
        public CoreAudioSource gemCounterLp;
        public CoreAudioSource theaterResultStinger;
        public CoreAudioSource smoothieResultStinger;

        [Header("Ice Sounds")]
        public CoreAudioSource iceMachineLp;
        public CoreAudioSource scoopIce;

        [Header("Blender Sounds")]
        public CoreAudioSource blenderStart;
        public CoreAudioSource blenderRunning;
        public CoreAudioSource blenderStop;
        public CoreAudioSource grabBlender;
        public CoreAudioSource fillBlenderWithIce;
        public CoreAudioSource fillBlenderWithOranges;
        public CoreAudioSource fillBlenderWithKiwi;
        public CoreAudioSource fillBlenderWithBlueberries;
        public CoreAudioSource fillBlenderWithStrawberries;
        public CoreAudioSource fillBlenderWithBananas;

        [Header("Glass Sounds")]
        public CoreAudioSource fillGlass;
        public CoreAudioSource grabStraw;
        public CoreAudioSource placeStraw;
        public CoreAudioSource grabParasol;
        public CoreAudioSource placeParasol;

        [Header("Fruit Sounds")]
        public CoreAudioSource grabPineapple;
        public CoreAudioSource grabCoconut;
        public CoreAudioSource placePineapple;
        public CoreAudioSource placeCoconut;
        public CoreAudioSource grabOrange;
        public CoreAudioSource grabKiwi;
        public CoreAudioSource grabBlueberry;
        public CoreAudioSource grabStrawberry;
        public CoreAudioSource grabBanana;
        public CoreAudioSource fillBowlWithFruit;
        public CoreAudioSource giveCustomerFruit;
        
        public CoreAudioSource destroyItem;
        public CoreAudioSource itemSpawn;
        public CoreAudioSource itemReady;

        /// <summary>
        /// PlayFryerBurnLp swaps fryerLp for fryerBurnLp; popcornLp, fryerLp and fryerBurnLp are
        /// the loops StopCookoffLoops stops.
        /// </summary>
        [Header("Theater Sounds")]
        public CoreAudioSource butterSquirt;
        public CoreAudioSource fryerBurnLp;
        public CoreAudioSource fryerEnter;
        public CoreAudioSource fryerLp;
        public CoreAudioSource itemSelect;
        public CoreAudioSource itemDrop;
        public CoreAudioSource playTimeTickRed;
        public CoreAudioSource popcornLp;
        public CoreAudioSource popcornReady;
        public CoreAudioSource pourSoda;
        public CoreAudioSource sodaReady;

        /// <summary>
        /// Returns early when the splash track is already playing, so repeated calls do not restart
        /// it; otherwise all cookoff and scene music is stopped first so the splash track does not
        /// overlap another track.
        /// </summary>
        public static void PlayMusicSplash()
        {
            if (instance == null || instance.splashMusic == null || instance.splashMusic.IsPlaying) return;
            StopCookoffMusic();
            CoreAudioManager.PlaySound(instance.splashMusic);
        }

        /// <summary>
        /// Clears the pause-tracking flag so the next unfrozen frame in Update does not resume a
        /// blender sound that was paused before the reset.
        /// </summary>
        public static void ResetAudio()
        {
            if (instance)
            {
                instance._blenderWasPlaying = false;
            }
        }

        /// <summary>
        /// Stops any other music before starting the smoothie track, and unmutes the ice machine
        /// loop that StopCookoffLoops mutes.
        /// </summary>
        public static void PlayMusicSmoothieShack()
        {
            StopCookoffMusic();
            UnMuteIceMachineLp();
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.smoothieShackMusic);
            }
        }

        /// <summary>
        /// Same switching order as the smoothie track, but leaves the ice machine loop muted or
        /// unmuted as it was.
        /// </summary>
        public static void PlayMusicTheater()
        {
            StopCookoffMusic();
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.theaterMusic);
            }
        }

        /// <summary>
        /// Stops only the scene music and leaves any cookoff track playing; StopCookoffMusic stops
        /// both.
        /// </summary>
        public static void StopSceneMusic()
        {
            CoreSceneMusic.Stop();
        }

        /// <summary>
        /// Scene music is stopped even when no instance exists; the three cookoff tracks are
        /// stopped only when one does.
        /// </summary>
        public static void StopCookoffMusic()
        {
            CoreSceneMusic.Stop();
            if (instance)
            {
                CoreAudioManager.StopSound(instance.splashMusic);
                CoreAudioManager.StopSound(instance.smoothieShackMusic);
                CoreAudioManager.StopSound(instance.theaterMusic);
            }
        }

        /// <summary>
        /// Stingers play on top of whatever music is running; nothing here stops the current track
        /// first.
        /// </summary>
        public static void PlayTheaterResultsStinger()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.theaterResultStinger);
            }
        }

        public static void PlaySmoothieResultsStinger()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.smoothieResultStinger);
            }
        }

        /// <summary>
        /// Changes mute state only, so the loop is heard again only if it is still playing.
        /// </summary>
        public static void UnMuteIceMachineLp()
        {
            if (instance)
            {
                CoreAudioManager.MuteSound(instance.iceMachineLp, false);
            }
        }

        public static void MuteIceMachineLp()
        {
            if (instance)
            {
                CoreAudioManager.MuteSound(instance.iceMachineLp, true);
            }
        }

        /// <summary>
        /// Ice filling has its own method because GetBlenderFillSound has no case for ice and
        /// returns null for it.
        /// </summary>
        public static void PlayFillBlenderWithIce()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.fillBlenderWithIce);
            }
        }

        public static void PlayPlaceStraw()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.placeStraw);
            }
        }

        public static void PlayPlaceParasol()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.placeParasol);
            }
        }

        /// <summary>
        /// PlayBeginDrag plays this same source when a Straw drag begins.
        /// </summary>
        public static void PlayGrabStraw()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.grabStraw);
            }
        }

        /// <summary>
        /// PlayBeginDrag plays this same source when a Parasol drag begins.
        /// </summary>
        public static void PlayGrabParasol()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.grabParasol);
            }
        }

        public static void PlayFillGlass()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.fillGlass);
            }
        }

        /// <summary>
        /// Small and large payments are separate calls, whereas PlayCollectTip picks between its
        /// pair from a flag.
        /// </summary>
        public static void PlayCustomerPayLarge()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.customerPayLarge);
            }
        }

        public static void PlayCustomerPaySmall()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.customerPaySmall);
            }
        }

        /// <summary>
        /// inLarge true plays collectTipLarge, false plays collectTipSmall.
        /// </summary>
        public static void PlayCollectTip(bool inLarge)
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(inLarge ? instance.collectTipLarge : instance.collectTipSmall);
            }
        }

        public static void PlayGemCounterLp(float inDuration)
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.gemCounterLp);
            }
        }

        public static void PlayFillBowlWithFruit()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.fillBowlWithFruit);
            }
        }

        public static void PlayGiveCustomerFruit()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.giveCustomerFruit);
            }
        }

        /// <summary>
        /// The fill sound comes from GetBlenderFillSound; for a type it does not map, such as
        /// FruitIce, the source handed to PlaySound is null.
        /// </summary>
        public static void PlayFillBlenderWithFruit(ModificationType inModificationType)
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.GetBlenderFillSound(inModificationType));
            }
        }

        public static void PlayCustomerEnter()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.customerEnter);
            }
        }

        public static void PlayCustomerOrder()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.customerOrder);
            }
        }

        public static void PlayItemReady()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.itemReady);
            }
        }

        public static void PlayItemSpawn()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.itemSpawn);
            }
        }

        public static void PlayCustomerSatisfied()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.customerSatisfied);
            }
        }

        public static void PlayCustomerImpatient()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.customerImpatient);
            }
        }

        public static void PlayCustomerAngry()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.customerAngry);
            }
        }

        public static void PlayCustomerExit()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.customerExit);
            }
        }

        public static void PlayCustomerReceiveOrderItem()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.customerReceiveOrderItem);
            }
        }

        public static void PlayCustomerOrderComplete()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.customerOrderComplete);
            }
        }

        /// <summary>
        /// One result sound per outcome; the caller decides which of the three applies.
        /// </summary>
        public static void PlayCustomerResultHappy()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.customerResultHappy);
            }
        }

        public static void PlayCustomerResultMedium()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.customerResultMedium);
            }
        }

        public static void PlayCustomerResultAngry()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.customerResultAngry);
            }
        }

        /// <summary>
        /// HUD goal sounds play at once, unlike results steps two and three.
        /// </summary>
        public static void PlayGoalMetHUD1()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.goalMetHUD1);
            }
        }

        public static void PlayGoalMetHUD2()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.goalMetHUD2);
            }
        }

        public static void PlayGoalMetHUD3()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.goalMetHUD3);
            }
        }

        public static void PlayGoalMetResults1()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.goalMetResults1);
            }
        }

        /// <summary>
        /// The caller's delay is passed unchanged to PlaySound; PlayGoalMetResults1 takes none, so
        /// steps two and three can follow it.
        /// </summary>
        public static void PlayGoalMetResults2(float inDelay)
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.goalMetResults2, inDelay);
            }
        }

        public static void PlayGoalMetResults3(float inDelay)
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.goalMetResults3, inDelay);
            }
        }

        public static void PlayGrabBlender()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.grabBlender);
            }
        }

        public static void PlayItemDestroy()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.destroyItem);
            }
        }

        public static void PlayButterSquirt()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.butterSquirt);
            }
        }

        /// <summary>
        /// Stops the normal fryer loop first so the burn loop replaces it instead of playing on top
        /// of it.
        /// </summary>
        public static void PlayFryerBurnLp()
        {
            StopFryerLp();

            if (instance)
            {
                CoreAudioManager.PlaySound(instance.fryerBurnLp);
            }
        }

        /// <summary>
        /// Does not restart the normal fryer loop; PlayFryerLp must be called if it should resume.
        /// </summary>
        public static void StopFryerBurnLp()
        {
            if (instance)
            {
                CoreAudioManager.StopSound(instance.fryerBurnLp);
            }
        }

        /// <summary>
        /// Plays the one-shot entry sound and then starts the fryer loop; the loop call sits
        /// outside the instance check, but PlayFryerLp checks again itself.
        /// </summary>
        public static void PlayFryerEnter()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.fryerEnter);
            }

            PlayFryerLp();
        }

        public static void PlayFryerLp()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.fryerLp);
            }
        }

        public static void StopFryerLp()
        {
            if (instance)
            {
                CoreAudioManager.StopSound(instance.fryerLp);
            }
        }

        /// <summary>
        /// PlayBeginDrag also falls back to this sound for any item type without its own grab
        /// sound.
        /// </summary>
        public static void PlayItemSelect()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.itemSelect);
            }
        }

        public static void PlayItemDrop()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.itemDrop);
            }
        }

        public static void PlayPlayTimeTickRed()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.playTimeTickRed);
            }
        }

        /// <summary>
        /// Started here and stopped by StopPopcornLp or StopCookoffLoops.
        /// </summary>
        public static void PlayPopcornLp()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.popcornLp);
            }
        }

        /// <summary>
        /// Ends the cookoff loops at once: popcorn, fryer and burn loops are stopped, while the ice
        /// machine loop is only muted and comes back through UnMuteIceMachineLp or
        /// PlayMusicSmoothieShack.
        /// </summary>
        public static void StopCookoffLoops()
        {
            StopPopcornLp();
            MuteIceMachineLp();
            StopFryerLp();
            StopFryerBurnLp();
        }

        public static void StopPopcornLp()
        {
            if (instance)
            {
                CoreAudioManager.StopSound(instance.popcornLp);
            }
        }

        public static void PlayPopcornReady()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.popcornReady);
            }
        }

        public static void PlayPourSoda()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.pourSoda);
            }
        }

        public static void PlaySodaReady()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.sodaReady);
            }
        }

        /// <summary>
        /// Starts the one-shot start sound and the running loop together; PlayBlenderStop later
        /// ends the loop.
        /// </summary>
        public static void PlayBlenderStart()
        {
            if (instance)
            {
                CoreAudioManager.PlaySound(instance.blenderStart);
                CoreAudioManager.PlaySound(instance.blenderRunning);
            }
        }

        /// <summary>
        /// Stops the running loop before playing the stop sound so the two do not overlap.
        /// </summary>
        public static void PlayBlenderStop()
        {
            if (instance)
            {
                CoreAudioManager.StopSound(instance.blenderRunning);
                CoreAudioManager.PlaySound(instance.blenderStop);
            }
        }

        /// <summary>
        /// Chooses a grab sound from the dragged item's type: FruitIce scoops ice, Straw and
        /// Parasol use their grab sounds, the five fruits each have their own, and any other type
        /// falls back to itemSelect.
        /// </summary>
        public static void PlayBeginDrag(ModificationType inModificationType)
        {
            // Returns before the switch so no case reads from a missing instance.
            if (instance == null) return;

            switch (inModificationType)
            {
                case ModificationType.FruitIce:
                    CoreAudioManager.PlaySound(instance.scoopIce);
                    break;
                case ModificationType.Straw:
                    CoreAudioManager.PlaySound(instance.grabStraw);
                    break;
                case ModificationType.Parasol:
                    CoreAudioManager.PlaySound(instance.grabParasol);
                    break;
                case ModificationType.FruitOrange:
                    CoreAudioManager.PlaySound(instance.grabOrange);
                    break;
                case ModificationType.FruitKiwi:
                    CoreAudioManager.PlaySound(instance.grabKiwi);
                    break;
                case ModificationType.FruitBlueberry:
                    CoreAudioManager.PlaySound(instance.grabBlueberry);
                    break;
                case ModificationType.FruitStrawberry:
                    CoreAudioManager.PlaySound(instance.grabStrawberry);
                    break;
                case ModificationType.FruitBanana:
                    CoreAudioManager.PlaySound(instance.grabBanana);
                    break;
                default:
                    CoreAudioManager.PlaySound(instance.itemSelect);
                    break;
            }
        }

        /// <summary>
        /// Only Pineapple and Coconut have grab sounds; any other bowl type plays nothing.
        /// </summary>
        public static void PlayFruitBowlGrabbed(FruitBowlType inBowlType)
        {
            if (instance == null) return;

            switch (inBowlType)
            {
                case FruitBowlType.Pineapple:
                    CoreAudioManager.PlaySound(instance.grabPineapple);
                    break;
                case FruitBowlType.Coconut:
                    CoreAudioManager.PlaySound(instance.grabCoconut);
                    break;
            }
        }

        /// <summary>
        /// Mirrors PlayFruitBowlGrabbed with the place sounds; other bowl types again play nothing.
        /// </summary>
        public static void PlayFruitBowlPlaced(FruitBowlType inBowlType)
        {
            if (instance == null) return;

            switch (inBowlType)
            {
                case FruitBowlType.Pineapple:
                    CoreAudioManager.PlaySound(instance.placePineapple);
                    break;
                case FruitBowlType.Coconut:
                    CoreAudioManager.PlaySound(instance.placeCoconut);
                    break;
            }
        }

        /// <summary>
        /// Maps the five fruit types to their fill sounds; any other type, FruitIce and Straw
        /// included, returns null.
        /// </summary>
        CoreAudioSource GetBlenderFillSound(ModificationType inModificationType)
        {
            switch (inModificationType)
            {
                case ModificationType.FruitOrange:
                    return fillBlenderWithOranges;
                case ModificationType.FruitBanana:
                    return fillBlenderWithBananas;
                case ModificationType.FruitStrawberry:
                    return fillBlenderWithStrawberries;
                case ModificationType.FruitKiwi:
                    return fillBlenderWithKiwi;
                case ModificationType.FruitBlueberry:
                    return fillBlenderWithBlueberries;
                default:
                    return null;
            }
        }

        /// <summary>
        /// True only while Update has paused blenderStart because time was frozen; ResetAudio
        /// clears it.
        /// </summary>
        bool _blenderWasPlaying;
        /// <summary>
        /// Treats a timeScale of zero as paused: a playing blenderStart is paused and flagged, and
        /// the first frame with timeScale above zero resumes the flagged sound. Example: timeScale
        /// goes from 1 to 0 mid-sound, so it is paused and the flag set; when it returns to 1 the
        /// sound is unpaused and the flag cleared.
        /// </summary>
        void Update()
        {
            if (Time.timeScale > 0f)
            {
                if (_blenderWasPlaying)
                {
                    CoreAudioManager.UnPauseSound(blenderStart);
                }

                // Cleared on every unfrozen frame so a sound is resumed at most once and a later
                // freeze starts fresh.
                _blenderWasPlaying = false;
            }
            else if (blenderStart.IsPlaying)
            {
                CoreAudioManager.PauseSound(blenderStart);
                _blenderWasPlaying = true;
            }
        }
    }
}
