/*
 * Quit dialog that pauses the mini-game while it is open, shows the currency earned so far, and
 * reports the player's choice once it has closed.
 */
using UnityEngine;

namespace MiniGames.UI
{
    public class MGUIQuitConfirmation : MGUIGroup
    {
        public MGUICancelConfirmEvent OnConfirmationReceived;
        [SerializeField] UILabel _currencyEarnedLabel;

        bool _confirmed;

        public void Open(int inCurrencyEarned)
        {
            // Calls Pause on MiniGameBase.baseInstance, so an instance is needed whenever this
            // opens.
            MiniGameBase.baseInstance.Pause();
            _currencyEarnedLabel.text = inCurrencyEarned.ToString();
            Open();
        }
        
        protected override void OnOpenComplete()
        {
            base.OnOpenComplete();
        }

        /// <summary>
        /// The game is unpaused at the click, before the close animation ends and before
        /// OnConfirmationReceived is raised.
        /// </summary>
        public void BtnClicked_Cancel()
        {
            if (IsOpen)
            {
                _confirmed = false;
                Close();
                MiniGameBase.baseInstance.UnPause();
            }
        }
        
        public void BtnClicked_Confirm()
        {
            if (IsOpen)
            {
                _confirmed = true;
                Close();
                MiniGameBase.baseInstance.UnPause();
            }
        }

        protected override void OnCloseComplete()
        {
            base.OnCloseComplete();
            OnConfirmationReceived.Invoke(_confirmed);
        }
    }
}
