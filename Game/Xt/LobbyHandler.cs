/*
 * Forwards each lobby message from the server unchanged to CoreMessageManager under "Network."
 * plus a short code. Joins, leaves and aborts reuse the request codes; updates use "lu" and
 * countdowns use "lcd".
 */
namespace Xt
{
    internal static class LobbyHandler
    {
        public static void HandleLobbyJoinMessage(LobbyJoinMessage msg)
        {
            CoreMessageManager.SendMessage("Network.lj", msg);
        }

        public static void HandleLobbyLeaveMessage(LobbyLeaveMessage msg)
        {
            CoreMessageManager.SendMessage("Network.ll", msg);
        }

        public static void HandleLobbyUpdateMessage(LobbyUpdateMessage msg)
        {
            CoreMessageManager.SendMessage("Network.lu", msg);
        }

        public static void HandleLobbyCountdownMessage(LobbyCountdownMessage msg)
        {
            CoreMessageManager.SendMessage("Network.lcd", msg);
        }

        public static void HandleLobbyAbortMessage(LobbyAbortMessage msg)
        {
            CoreMessageManager.SendMessage("Network.la", msg);
        }
    }
}
