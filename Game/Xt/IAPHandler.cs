/*
 * Forwards purchase verification replies and the list of available purchases, unchanged, under
 * "Network.yiv" and "Network.yil".
 */
using UnityEngine;

namespace Xt
{
    internal static class IAPHandler
    {
        public static void HandleVerification(IAPVerificationMessage inMsg)
        {
            CoreMessageManager.SendMessage("Network.yiv", inMsg);
        }

        public static void HandleAvailableIAPs(IAPAvailableListMessage inMsg)
        {
            CoreMessageManager.SendMessage("Network.yil", inMsg);
        }
    }
}
