/*
 * Confirmation dialog built on MGUIGroup. Open fills in the title and message, shows one coloured
 * confirm button and one coloured cancel button out of three variants each, and opens the group.
 * The shorter overloads supply localized default button texts, a green confirm button and a red
 * cancel button. A button click records the choice and closes the group, and
 * OnConfirmationReceived reports that choice only after the close has fully finished.
 */
using DG.Tweening.Core.Easing;
using UnityEngine;
using UnityEngine.UI;

namespace MiniGames.UI
{
    public class MGUICancelConfirmGroup : MGUIGroup
    {
        public enum ButtonType
        {
            Green,
            Red,
            Blue
        }
        
        public MGUICancelConfirmEvent OnConfirmationReceived;
        [SerializeField] UILabel _titleLabel;
        [SerializeField] UILabel _messageLabel;

        [Header("Confirm Button")]
        [SerializeField] MGUIButtonLabelPair _confirmButtonGreen;
        [SerializeField] MGUIButtonLabelPair _confirmButtonRed;
        [SerializeField] MGUIButtonLabelPair _confirmButtonBlue;
        
        [Header("Cancel Button")]
        [SerializeField] MGUIButtonLabelPair _cancelButtonGreen;
        [SerializeField] MGUIButtonLabelPair _cancelButtonRed;
        [SerializeField] MGUIButtonLabelPair _cancelButtonBlue;

        /// <summary>
        /// The variants chosen by the last Open call; the other variants in each set are hidden.
        /// </summary>
        MGUIButtonLabelPair _confirmButton;
        MGUIButtonLabelPair _cancelButton;
        
        /// <summary>
        /// Kept from the button click until the close completes, when it is passed to listeners.
        /// </summary>
        bool _confirmed;

        /// <summary>
        /// The default button texts come from the localization chart, looked up by fixed definition
        /// IDs.
        /// </summary>
        public void Open(string inTitle, string inMessage)
        {
            Open(inTitle, inMessage
                , ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID("2550", true).localizedString
                , ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID("2551", true).localizedString);
        }
        public void Open(string inTitle, string inMessage, string inConfirmButtonText, string inCancelButtonText)
        {
            Open(inTitle, inMessage, inConfirmButtonText, ButtonType.Green, inCancelButtonText, ButtonType.Red);
        }
        
        public void Open(string inTitle, string inMessage
            , string inConfirmButtonText, ButtonType inConfirmButtonType
            , string inCancelButtonText, ButtonType inCancelButtonType)
        {
            _titleLabel.text = inTitle;
            _messageLabel.text = inMessage;
            
            // All three variants are hidden first, so that after reopening with a different colour
            // only the chosen one is visible.
            _confirmButtonGreen.SetActive(false);
            _confirmButtonRed.SetActive(false);
            _confirmButtonBlue.SetActive(false);

            switch (inConfirmButtonType)
            {
                case ButtonType.Green: _confirmButton = _confirmButtonGreen; break;
                case ButtonType.Red: _confirmButton = _confirmButtonRed; break;
                case ButtonType.Blue: _confirmButton = _confirmButtonBlue; break;
            }
            
            _confirmButton.SetActive(true);
            _confirmButton.label.text = inConfirmButtonText;

            _cancelButtonGreen.SetActive(false);
            _cancelButtonRed.SetActive(false);
            _cancelButtonBlue.SetActive(false);

            switch (inCancelButtonType)
            {
                case ButtonType.Green: _cancelButton = _cancelButtonGreen; break;
                case ButtonType.Red: _cancelButton = _cancelButtonRed; break;
                case ButtonType.Blue: _cancelButton = _cancelButtonBlue; break;
            }
            
            _cancelButton.SetActive(true);
            _cancelButton.label.text = inCancelButtonText;

            Open();
        }

        /// <summary>
        /// Clicks while the dialog is still opening or already closing are ignored because IsOpen
        /// is false then. As a result, a double click cannot close the dialog or report the result
        /// twice.
        /// </summary>
        public void BtnClicked_Cancel()
        {
            if (IsOpen)
            {
                _confirmed = false;
                Close();
            }
        }
        
        public void BtnClicked_Confirm()
        {
            if (IsOpen)
            {
                _confirmed = true;
                Close();
            }
        }

        /// <summary>
        /// Listeners run after the base close handling, so the group's object is already inactive
        /// by then.
        /// </summary>
        protected override void OnCloseComplete()
        {
            base.OnCloseComplete();
            OnConfirmationReceived.Invoke(_confirmed);
        }
    }
}
