/*
 * Handles minigame replies that arrive as string arrays with fields from index 2 or 3, and reports
 * the results on the old message bus. It closes the loops that MinigameXtHandler opens: PvP
 * replies and game starts clear waitingForMp, and a gem serial from the server releases one queued
 * gem award.
 */
using Xt;

namespace Xt
{
    internal static class MinigameHandler
    {
        public static void HandlePvP(string[] inData)
        {
            // Code "0" is a new invite. Any other code ends an invite and is passed on as the
            // message value.
            switch (inData[3])
            {
                // Invite made
                case "0":
                {
                    // While the account registration window is open, the invite is declined at
                    // once. This return skips the waitingForMp reset at the end.
                    if (UI_Window_Account_Register.instance != null && UI_Window_Account_Register.instance.IsOpen)
                    {
                        MinigameXtHandler.sendMinigamePvpInviteReply(inData[2], false);
                        return;
                    }
                    else
                    {
                        string userName = inData[4];
                        // The name status at index 5 can replace the sender's name with a
                        // localized string before the invite popup opens.
                        UserNameStatus nameChangeStatus = (UserNameStatus)int.Parse(inData[5]);
                        if (nameChangeStatus == UserNameStatus.OffensiveUserName)
                        {
                            userName = LocalizationChartData.GetString("20970");
                        }
                        else if (nameChangeStatus == UserNameStatus.NewJammer)
                        {
                            userName = LocalizationChartData.GetString("2525");
                        }

                        UI_Popup_GameInvite.Open(inData[2], userName);
                    }
                }
                break;

                default:
                {
                    string inviteEnd = inData[3];
                    CoreMessageManager.SendMessageOld("Nework.mpic", new object[] { "message", inviteEnd });
                    // Every open game invite is closed by a coroutine.
                    LCR.instance.StartCoroutine(AJPWWindowManager.KillAllGameInvites());
                }
                break;
            }
            MinigameXtHandler.waitingForMp = false;
        }

        public static void HandleLeave(string[] inData)
        {
            CoreMessageManager.SendMessageOld("Network.ml", new object[] { "message", inData });
        }

        public static void HandleMMMessage(string[] inData)
        {
            CoreMessageManager.SendMessageOld("Network.mm", new object[] { "message", inData });
        }

        public static void HandleInfo(string[] inData)
        {
        }

        public static void HandleJoin(string[] inData)
        {
            // The join result code is at index 2.
            int response = 2;

            bool success = false;
            string errorMessage = string.Empty;

            switch(inData[response++])
            {
                // "pf" fails with no message, "cf" fails with a localized message, and any other
                // code counts as success.
                case "pf":
                {
                } break;
                case "cf":
                {
                    errorMessage = LocalizationChartData.GetString("33373");
                } break;
                default:
                {
                    success = true;
                } break;
            }

            CoreMessageManager.SendMessageOld("Network.mj", new object[] { "success", success, "message", errorMessage });
        }

        public static void HandleStart(string[] inData)
        {
            MinigameXtHandler.waitingForMp = false;
            CoreMessageManager.SendMessageOld("Network.ms", new object[] { "message", inData });
        }

        public static void HandleGems(string[] inData)
        {
            // Stores the one-use serial. If no award is queued, the serial is kept for the next
            // GiveGems call.
            MinigameXtHandler.serialGems = int.Parse(inData[2]);

            if (MinigameXtHandler.gemQueue.Count > 0)
            {
                MinigameXtHandler.GiveGems(MinigameXtHandler.gemQueue.Dequeue());
            }
        }

        public static void HandlePayment(string[] inData)
        {
            // Only "1" at index 2 counts as success, and int.Parse throws on a non-number.
            bool success = int.Parse(inData[2]) == 1;
            CoreMessageManager.SendMessageOld("Network.mpc", new object[] { "success", success });
        }
    }
}
