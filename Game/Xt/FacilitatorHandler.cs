/*
 * Handles facilitator messages from the server, mostly by forwarding them on CoreMessageManager
 * under "Network." keys, and runs the suspension flow. DisplaySuspendedPopup either kicks at once
 * or shows a popup backed by an auto-close timer. Kick stops that timer, closes every window and
 * resets to a suspended splash screen, so the popup button, the timer and direct calls all end in
 * the same reset.
 */
using UnityEngine;
using System.Collections;

namespace Xt
{
    internal static class FacilitatorHandler
    {
        /// <summary>
        /// Holds the pending auto-close timer, if there is one. At most one runs, because starting
        /// a new timer or kicking stops the old one.
        /// </summary>
        private static Coroutine _suspensionAutoCloseCoroutine;

        public static void HandleChangeLanguage(FacilitatorChangeLanguageMessage inMsg)
        {
            CoreMessageManager.SendMessage("Network.fl", inMsg);
        }

        public static void HandleConnectionCheck(FacilitatorConnectionCheckMessage inMsg)
        {
            // Only sets the flag that FacilitatorXtHandler reads; the message content is not used.
            FacilitatorXtHandler.SocketConnectionCheckPassed = true;
        }

        public static void HandleCurrencyUpdate(FacilitatorCurrencyUpdateMessage inMsg)
        {
            // The balance is always sent on the old bus. The gifted event follows only when there
            // is a gift type and the change is positive.
            CoreMessageManager.SendMessageOld("Network.cu", new object[] { "currencyType", inMsg.CurrencyType, "currencyBalance", inMsg.CurrencyBalance });
            if (inMsg.CurrencyGiftType != CurrencyGiftType.None && inMsg.CurrencyChange > 0)
            {
                CoreMessageManager.SendMessage("OnCurrencyGifted", inMsg);
            }
        }

        public static void HandleDisciplined(FacilitatorDisciplineMessage inMsg)
        {
            CoreMessageManager.SendMessage("Network.fd", inMsg);
        }

        public static void HandleInventorySizeIncrease(FacilitatorInventorySizeIncreaseMessage inMsg)
        {
        }

        public static void HandleJamaaTime(FacilitatorJamaaTimeMessage inMsg)
        {
        }

        public static void HandleKick(FacilitatorKickMessage inMsg)
        {
        }

        public static void HandleSuspend(FacilitatorSuspendMessage inMsg)
        {
        }

        public static void HandleVersion(FacilitatorVersionMessage inMsg)
        {
            CoreMessageManager.SendMessage("Network.v", inMsg);
        }

        public static void HandleWarning(FacilitatorWarningMessage inMsg)
        {
            CoreMessageManager.SendMessage("Network.ucf", inMsg);
        }

        public static void DisplaySuspendedPopup(int expiresInSeconds, DisciplineReason reason = DisciplineReason.None)
        {
            // Pending popups are dropped first. Any reason other than Language kicks at once, and
            // the kick is permanent only when expiresInSeconds is -1.
            AJPWWindowManager.ClearPopupQueue();

            // Only language discipline shows the popup
            if (reason != DisciplineReason.Language)
            {
                // Kick message
                Kick(expiresInSeconds == -1);
                return;
            }

            AJPWWindowManager.QueuePopupOK(
                LocalizationChartData.Format("17426", new object[]
                    {
                        SharedUtils.LocalizeTimeSimple(expiresInSeconds)
                    }),
                LocalizationChartData.Format("17424"),
                delegate(string btn)
                {
                    Kick(false);
                }, null);

            // Stops an earlier timer so that only the newest one can fire.
            if (_suspensionAutoCloseCoroutine != null)
            {
                GCR.instance.StopCoroutine(_suspensionAutoCloseCoroutine);
            }
            _suspensionAutoCloseCoroutine = GCR.instance.StartCoroutine(SuspensionAutoCloseDelay());
        }

        private static IEnumerator SuspensionAutoCloseDelay()
        {
            // The wait in seconds comes from a global chart entry. If OK is pressed first, Kick
            // stops this routine before it gets this far.
            yield return new WaitForSeconds(GlobalChartData.GetIntWithDefID("34572"));
            Kick(false);
        }

        private static void Kick(bool inPermanent)
        {
            // Clearing the field here covers both the OK button and direct kicks, so the timer
            // cannot fire after a reset.
            if (_suspensionAutoCloseCoroutine != null)
            {
                GCR.instance.StopCoroutine(_suspensionAutoCloseCoroutine);
                _suspensionAutoCloseCoroutine = null;
            }

            AJPWWindowManager.CloseAll();

            if (inPermanent)
            {
                UI_Reset.instance.Reset(SplashError.SUSPENDED_PERMANENT);
            }
            else
            {
                UI_Reset.instance.Reset(SplashError.SUSPENDED);
            }
        }
    }
}
