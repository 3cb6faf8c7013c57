/*
 * Overrides the popup green and red button handlers of MiniGameUIActions with empty bodies, so
 * these presses do nothing for any popup type here.
 */
using UnityEngine;
using DG.Tweening;

namespace MiniGames.Bowling
{
    public class BowlingUIActions : MiniGameUIActions
    {

        void Start()
        {
        }


        #region --- popup UI functions ----

        void PopupClosed() {
        }

        public override void ButtonGreen(MiniGamePopupType inType) {
        }

        public override void ButtonRed(MiniGamePopupType inType) {
        }

        #endregion --- popup UI functions ---
    }
}
