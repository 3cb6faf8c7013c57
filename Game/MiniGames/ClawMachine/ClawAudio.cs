/*
 * Holds the claw game's sound sources as inspector fields and exposes static methods that play or
 * stop them through CoreAudioManager, using the instance inherited from MiniGameAudio.
 * Claw3DGameManager calls these as a round moves along: pay-to-play when the menu shows, open and
 * close when the claw tweens start, and retract when the hold delay runs out.
 * StopLoopingClawSounds is the only method here that stops sounds. The game calls it when the
 * joystick is centred, when the claw closes and when the claw gets back to its resting height.
 */
using UnityEngine;

namespace MiniGames.ClawMachine
{
    /// <summary>
    /// Gathers the claw game's sounds. Each static Play method does nothing when no instance
    /// exists.
    /// </summary>
    public class ClawAudio : MiniGameAudio<ClawAudio>
    {
        /// <summary>
        /// The sources above the blank line belong to menus, popups and buttons. The five below it
        /// belong to claw motion.
        /// </summary>
        [Header("Gameplay Audio")]
        public CoreAudioSource payToPlay;
        public CoreAudioSource popupGo;
        public CoreAudioSource prize;
        public CoreAudioSource itemPickup;
        public CoreAudioSource popupWinner;
        public CoreAudioSource popupGoodTry;
        public CoreAudioSource dropButton;
        public CoreAudioSource insertCoin;

        public CoreAudioSource close;
        public CoreAudioSource open;
        public CoreAudioSource servo;
        public CoreAudioSource lower;
        public CoreAudioSource retract;

        public static void PlayPayToPlay()
        {
            if (instance){CoreAudioManager.PlaySound(instance.payToPlay);}
        }
        public static void PlayPopupGo()
        {
            if (instance) { CoreAudioManager.PlaySound(instance.popupGo); }
        }
        public static void PlayPrize()
        {
            if (instance) { CoreAudioManager.PlaySound(instance.prize); }
        }
        public static void PlayItemPickup()
        {
            if (instance) { CoreAudioManager.PlaySound(instance.itemPickup); }
        }
        public static void PlayPopupWinner()
        {
            if (instance) { CoreAudioManager.PlaySound(instance.popupWinner); }
        }
        public static void PlayPopupGoodTry()
        {
            if (instance) { CoreAudioManager.PlaySound(instance.popupGoodTry); }
        }
        public static void PlayDropButton()
        {
            if (instance) { CoreAudioManager.PlaySound(instance.dropButton); }
        }
        public static void PlayInsertCoin()
        {
            if (instance) { CoreAudioManager.PlaySound(instance.insertCoin); }
        }
        public static void PlayClose()
        {
            if (instance) { CoreAudioManager.PlaySound(instance.close); }
        }
        public static void PlayOpen()
        {
            if (instance) { CoreAudioManager.PlaySound(instance.open); }
        }
        /// <summary>
        /// HandleInput calls this on every frame the crane is steered, so the same source is asked
        /// to play again and again.
        /// </summary>
        public static void PlayServo()
        {
            if (instance) { CoreAudioManager.PlaySound(instance.servo); }
        }
        public static void PlayLower()
        {
            if (instance) { CoreAudioManager.PlaySound(instance.lower); }
        }
        /// <summary>
        /// MUpdate plays this in the frame the hold delay first reaches zero, just before the claw
        /// starts to rise.
        /// </summary>
        public static void PlayRetract()
        {
            if (instance) { CoreAudioManager.PlaySound(instance.retract); }
        }
        /// <summary>
        /// Stops the lower, servo and retract sounds, which keep playing until stopped. PlayServo
        /// is called every frame while the crane moves.
        /// </summary>
        public static void StopLoopingClawSounds()
        {
            if (instance)
            {
                CoreAudioManager.StopSound(instance.lower);
                CoreAudioManager.StopSound(instance.servo);
                CoreAudioManager.StopSound(instance.retract);
            }
        }


    }
}
