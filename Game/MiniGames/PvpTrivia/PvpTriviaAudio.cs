/*
 * Maps each trivia sound effect to a static method that reads one inspector-assigned
 * CoreAudioSource from the singleton instance and hands it to CoreAudioManager. Play methods call
 * PlaySound, and the two Stop methods call StopSound, so the only state they share is the instance
 * and its fields. Only the timer tick and the red-timer sound have stop methods here. Whoever
 * starts either of those is responsible for stopping it later through the matching call.
 */
using UnityEngine;

#pragma warning disable 0618

namespace MiniGames.PvpTrivia
{
    /// <summary>
    /// Static front end for the trivia game's sounds. Every Play and Stop method returns quietly
    /// when no instance exists, so callers never need to check.
    /// </summary>
    public class PvpTriviaAudio : MiniGameAudio<PvpTriviaAudio>
    {
        /// <summary>
        /// Each field is assigned in the inspector. The methods check only the instance, not the
        /// field, so an unassigned field is still passed to CoreAudioManager.
        /// </summary>
        [Header("Gameplay Audio")]
        public CoreAudioSource	correctNumbSFX;
        public CoreAudioSource	clockEnterSFX;
        /// <summary>
        /// The field and its method keep the spelling clocklExitSFX. Renaming a public serialized
        /// field would drop its inspector assignment in existing scenes and prefabs.
        /// </summary>
        public CoreAudioSource	clocklExitSFX;
        public CoreAudioSource	stoneRiseSFX;
        public CoreAudioSource	gemBagDropSFX;
        public CoreAudioSource	successSFX;
        public CoreAudioSource	successConfetSFX;
        public CoreAudioSource	successFinalSFX;
        public CoreAudioSource	incorrectSFX;
        public CoreAudioSource	correctSFX;
        public CoreAudioSource	finalFailSFX;
        public CoreAudioSource	failCheerSFX;
        public CoreAudioSource	ansSelectSFX;
        public CoreAudioSource	jamWaitSFX;
        public CoreAudioSource	questnEnterSFX;
        public CoreAudioSource	questnExitSFX;
        public CoreAudioSource	signLrgeEnterSFX;
        public CoreAudioSource	signLrgeExitSFX;
        /// <summary>
        /// Looping timer tick. PlayTimerLPSFX starts it on each question, and it is stopped by
        /// StopTimerLPSFX when the player answers, the timer flashes or the game ends.
        /// </summary>
        public CoreAudioSource	timerLPSFX;
        /// <summary>
        /// Started by PlayTimerRedSFX and stopped by StopTimerFlash, which is the only method in
        /// this class that stops it.
        /// </summary>
        public CoreAudioSource	timerRedSFX;
        /// <summary>
        /// Played once through PlayTimerUpSFX. No method in this class stops it.
        /// </summary>
        public CoreAudioSource	timerUpSFX;

        /// <summary>
        /// Every Play method reads its field from the instance at call time, so a source reassigned
        /// on the instance takes effect on the next call.
        /// </summary>
        public static void PlayCorrectNumbSFX()
        {
            // Unity's bool conversion on an object also returns false for a destroyed instance, so
            // calls made during scene teardown do nothing.
            if(instance)
                CoreAudioManager.PlaySound(instance.correctNumbSFX);
        }

        public static void PlaySignLrgeEnterSFX()
        {
            if(instance)
                CoreAudioManager.PlaySound(instance.signLrgeEnterSFX);
        }

        public static void PlayClockEnterSFX()
        {
            if(instance)
                CoreAudioManager.PlaySound(instance.clockEnterSFX);
        }

        public static void PlayClocklExitSFX()
        {
            if(instance)
                CoreAudioManager.PlaySound(instance.clocklExitSFX);
        }

        public static void PlayStoneRiseSFX()
        {
            if(instance)
                CoreAudioManager.PlaySound(instance.stoneRiseSFX);
        }

        public static void PlayGemBagDropSFX()
        {
            if(instance)
                CoreAudioManager.PlaySound(instance.gemBagDropSFX);
        }

        public static void PlaySuccessSFX()
        {
            if(instance)
                CoreAudioManager.PlaySound(instance.successSFX);
        }

        public static void PlaySuccessConfetSFX()
        {
            if(instance)
                CoreAudioManager.PlaySound(instance.successConfetSFX);
        }

        public static void PlaySuccessFinalSFX()
        {
            if(instance)
                CoreAudioManager.PlaySound(instance.successFinalSFX);
        }

        public static void PlayIncorrectSFX()
        {
            if(instance)
                CoreAudioManager.PlaySound(instance.incorrectSFX);
        }

        public static void PlayCorrectSFX()
        {
            if(instance)
                CoreAudioManager.PlaySound(instance.correctSFX);
        }

        public static void PlayTimerRedSFX()
        {
            if(instance)
                CoreAudioManager.PlaySound(instance.timerRedSFX);
        }

        public static void PlayTimerUpSFX()
        {
            if(instance)
                CoreAudioManager.PlaySound(instance.timerUpSFX);
        }

        public static void PlayFinalFailSFX()
        {
            if(instance)
                CoreAudioManager.PlaySound(instance.finalFailSFX);
        }

        public static void PlayFailCheerSFX()
        {
            if(instance)
                CoreAudioManager.PlaySound(instance.failCheerSFX);
        }


        public static void PlayAnsSelectSFX()
        {
            if(instance)
                CoreAudioManager.PlaySound(instance.ansSelectSFX);
        }

        public static void PlayJamWaitSFX()
        {
            if(instance)
                CoreAudioManager.PlaySound(instance.jamWaitSFX);
        }

        public static void PlayQuestnEnterSFX()
        {
            if(instance)
                CoreAudioManager.PlaySound(instance.questnEnterSFX);
        }

        public static void PlayQuestnExitSFX()
        {
            if(instance)
                CoreAudioManager.PlaySound(instance.questnExitSFX);
        }

        public static void PlaySignLrgeExitSFX()
        {
            if(instance)
                CoreAudioManager.PlaySound(instance.signLrgeExitSFX);
        }

        public static void PlayTimerLPSFX()
        {
            if(instance)
                CoreAudioManager.PlaySound(instance.timerLPSFX);
        }

        /// <summary>
        /// Needed because the timer tick keeps playing until it is stopped explicitly.
        /// </summary>
        public static void StopTimerLPSFX()
        {
            // Uses the same field that PlayTimerLPSFX started, so both calls act on the same
            // source.
            if(instance)
                CoreAudioManager.StopSound(instance.timerLPSFX);
        }

        /// <summary>
        /// Despite its name, this only stops the red-timer sound. No visual flash is touched here.
        /// </summary>
        public static void StopTimerFlash()
        {
            if(instance)
                CoreAudioManager.StopSound(instance.timerRedSFX);
        }
  }
}
