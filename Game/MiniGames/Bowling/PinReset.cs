/*
 * Relays a pin-reset-ready call to the shared bowling game manager instance.
 */
using UnityEngine;


namespace MiniGames.Bowling
{
    public class PinReset : MonoBehaviour
    {
        public PinReset()
        {
        }

        public void PinResetReady() {
            var bowlingGameManager = MiniGameBase<BowlingGameManager, BowlingData>.instance;

            // Skipped when no manager instance is available.
            if ( bowlingGameManager ) {
                bowlingGameManager.PinResetReady();
            }
        }
    }

}   // namespace MiniGames.Bowling
