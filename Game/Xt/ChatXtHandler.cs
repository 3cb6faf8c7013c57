/*
 * Sends chat text, emotes and host-PVP markers to the server as two fields: the payload and the
 * ChatType number. It also routes incoming chat and system announcements. Every outgoing call goes
 * through Send, which drops the message while the local avatar is in invisible mode. Incoming chat
 * is re-posted as a typed message chosen by its ChatType. System announcements either open a relog
 * popup at once, open one after a random delay through a coroutine, or show a plain OK popup, and
 * that delay lives in one static field shared by all announcements.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class SpecialEmoteID
{
    /// <summary>
    /// ClearActiveEmote and ClearPersistentEmote send these values as emote def ids.
    /// </summary>
    public static string RemoveActiveEmote = "-1";
    public static string RemoveActivePersistentEmote = "-2";
}

public static class ChatXtHandler
{
    // we don't go through XT for these.
    public static void SendEmote(string inDefID, string inOptionalData = null)
    {
        if (inOptionalData == null)
        {
            Send(inDefID, ChatType.Emote);
        }
        else
        {
            // Optional data travels in the same string after a '|', so def id "12" with data "x"
            // sends "12|x".
            Send(inDefID + "|" + inOptionalData, ChatType.Emote);
        }
    }
    public static void ClearActiveEmote()
    {
        SendEmote(SpecialEmoteID.RemoveActiveEmote);
    }
    public static void ClearPersistentEmote()
    {
        SendEmote(SpecialEmoteID.RemoveActivePersistentEmote);
    }

    #region Make Requests

    public static void ClearHostPvp()
    {
        Send("0", ChatType.HostPVP);
    }

    public static void SendHostPvp(string inDefID)
    {
        // A null def id is sent as "0", the same payload ClearHostPvp sends.
        inDefID = inDefID ?? "0";
        Send(inDefID, ChatType.HostPVP);
    }

    /// <summary>
    /// Request a displayed chat message in text for specific message
    /// </summary>
    /// <param name="inMsg">Message to be sent</param>
    public static void SendTypedChatMessage(string inMsg)
    {
        Send(inMsg, ChatType.Safe);
    }

    /// <summary>
    /// Request a displayed chat message of LocalizationDefId.
    /// inLocalizationDefId is key to ChartLocalizationText.xml
    /// </summary>
    /// <param name="inLocalizationDefId">Message ID to be sent</param>
    public static void SendBubbleChatMessage(string inLocalizationDefId)
    {
        Send(inLocalizationDefId, ChatType.Bubble);
    }

    private static void Send(string inMessage, ChatType inType)
    {
        // The check only applies when a local avatar exists; with no instance, messages are sent.
        if (Avatar_Local.instance != null &&
            Avatar_Local.instance.InvisibleMode == true)
        {
            // If we are in "Invisible" mode, don't send out messages to other users.
            return;
        }

        // The server gets the text first and the ChatType as its integer value second.
        NetworkManager.SendString(new[]
                                  {
                                      inMessage, ((int)inType).ToString()
                                  });
    }

    #endregion
}
namespace Xt
{
    /// <summary>
    /// Opcodes available to send and process.
    /// </summary>
    internal static class ChatHandler
    {
        /// <summary>
        /// A message whose ChatType matches none of the four cases is dropped without being posted.
        /// </summary>
        public static void HandleChatResponse(ChatMessage inMsg)
        {
            //Sometimes we don't have content for emote.
            //That's fine, let's not spam the log.
            if (string.IsNullOrEmpty(inMsg.Data))
            {
                return;
            }

            switch (inMsg.ChatType)
            {
                case ChatType.Safe:
                    CoreMessageManager.SendTaggedMessage<ChatTypedMessage>("Network.uct", new ChatTypedMessage(inMsg));
                    break;

                case ChatType.Bubble:
                    CoreMessageManager.SendTaggedMessage<ChatBubbleMessage>("Network.ucb", new ChatBubbleMessage(inMsg));
                    break;

                case ChatType.Emote:
                    CoreMessageManager.SendTaggedMessage<ChatEmoteMessage>("Network.AvatarShowEmote", new ChatEmoteMessage(inMsg));
                    break;

                case ChatType.HostPVP:
                    CoreMessageManager.SendTaggedMessage<ChatHostPvpMessage>("Network.ucpvp", new ChatHostPvpMessage(inMsg));
                    break;
            }
        }

        public static void HandleSystemAnnounce(SystemAnnouncementMessage inMsg)
        {
            switch (inMsg.LocalizationDefId)
            {
                case "__FORCE_RELOGIN__":
                {
                    // Resetting the shared delay makes the next delayed announcement draw a fresh
                    // random wait.
                    _sysAnnounceRandomTime = -100f;
                    NetworkManager.DisconnectReason = DisconnectReason.Manual;
                    AJPWWindowManager.QueuePopupYesNo(LocalizationChartData.Format("21156", inMsg.MinutesString), LocalizationChartData.GetString("21054"),
                        delegate(string button)
                        {
                            if (button == "btn_yes")
                            {
                                // Yes disconnects with auto login on and teleports to level
                                // "1470". No disconnects with auto login off and calls CoreReset.
                                DoRelogForForcedRelogin();
                            }
                            else
                            {
                                NetworkManager.Disconnect(DisconnectReason.Manual);
                                NetworkManager.AutoLogin = false;
                                CoreSharedUtils.CoreReset(SplashError.NONE);
                            }
                        }
                        , LocalizationChartData.GetString("20491"), LocalizationChartData.GetString("17520"));
                    break;
                }

                case "21052":
                case "21051":
                case "21049":
                case "21050":
                {
                    // These four ids are shown after a random wait instead of at once, and
                    // RandomTimerForRelogPopup picks which popup to show.
                    GCR.instance.StartCoroutine(RandomTimerForRelogPopup(inMsg));
                    break;
                }

                default:
                {
                    // Any other id is formatted with the minutes string and shown in an OK popup
                    // with no callback.
                    AJPWWindowManager.QueuePopupOK(LocalizationChartData.Format(inMsg.LocalizationDefId, inMsg.MinutesString), string.Empty, null);
                    break;
                }
            }
        }

        private static IEnumerator RandomTimerForRelogPopup(SystemAnnouncementMessage inMsg)
        {
            // The wait is drawn once, between 0 and 45 seconds, and reused for every later
            // announcement until a Yes answer or a forced relogin sets it back to -100. For
            // example, a 12.3 s draw delays each following announcement by 12.3 s.
            if (_sysAnnounceRandomTime < 0f)
            {
                _sysAnnounceRandomTime = UnityEngine.Random.Range(0f, 45f);
            }

            yield return new WaitForSeconds(_sysAnnounceRandomTime);
            switch (inMsg.LocalizationDefId)
            {
                case "21052":
                case "21051":
                {
                    AJPWWindowManager.QueuePopupYesNo(LocalizationChartData.Format(inMsg.LocalizationDefId, inMsg.MinutesString), LocalizationChartData.GetString("21054"),
                        delegate(string button)
                        {
                            if (button == "btn_yes")
                            {
                                // Yes opens the update URL and resets the core, while No leaves
                                // the game running and the delay unchanged.
                                Application.OpenURL(CoreSharedUtils.GetAppUpdateURL());
                                CoreSharedUtils.CoreReset(SplashError.NONE);
                                _sysAnnounceRandomTime = -100f;
                            }
                        }
                        , LocalizationChartData.GetString("33321"), LocalizationChartData.GetString("17580"));
                    break;
                }

                case "21049":
                case "21050":
                {
                    AJPWWindowManager.QueuePopupYesNo(LocalizationChartData.Format(inMsg.LocalizationDefId, inMsg.MinutesString), LocalizationChartData.GetString("21054"),
                        delegate(string button)
                        {
                            if (button == "btn_yes")
                            {
                                // Yes asks the server for a drain node hop instead of
                                // disconnecting here.
                                DoRelogForDrain();
                                _sysAnnounceRandomTime = -100f;
                            }
                        }
                        , LocalizationChartData.GetString("20491"), LocalizationChartData.GetString("17580"));
                    break;
                }
            }
        }

        private static void DoRelogForForcedRelogin()
        {
            NetworkManager.Disconnect(DisconnectReason.Manual);
            NetworkManager.AutoLogin = true;
            SingletonManagerBase<RoomManager>.instance.TeleportToLevel("1470", false, true);
        }

        private static void DoRelogForDrain()
        {
            NodeHopXtHandler.RequestDrainNodeHop();
        }

        /// <summary>
        /// A negative value means no delay has been drawn yet, and -100 is the reset value.
        /// </summary>
        private static float _sysAnnounceRandomTime = -100f;
    }//ChatHandler
}//namespace Xt
