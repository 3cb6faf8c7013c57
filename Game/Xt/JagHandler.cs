/*
 * Forwards jag replies and pushes to CoreMessageManager under "Network." keys and keeps the user's
 * unread jag count up to date.
 */
using Xt;

namespace Xt
{
    internal static class JagHandler
    {
        public static void HandleJagList(JagListXtMessage inMsg)
        {
            CoreMessageManager.SendMessage("Network.el", inMsg);
        }

        public static void HandleJagRead(JagReadXtMessage inMsg)
        {
            // Only a successful read lowers the count. A failed read is still forwarded.
            if (inMsg.Success)
            {
                UserInfo.Me.NumUnreadJags--;
            }

            CoreMessageManager.SendMessage("Network.er", inMsg);
        }

        public static void HandleJagDelete(JagDeleteXtMessage inMsg)
        {
            CoreMessageManager.SendMessage("Network.ed", inMsg);
        }

        public static void HandleJagPush(JagPushXtMessage inMsg)
        {
            // Each pushed jag is counted as unread before listeners are told.
            UserInfo.Me.NumUnreadJags++;

            CoreMessageManager.SendMessage("Network.ep", inMsg);
        }

        public static void HandleJagUpdate(JagUpdateXtMessage inMsg)
        {
            CoreMessageManager.SendMessage("Network.eu", inMsg);
        }
    }
}
