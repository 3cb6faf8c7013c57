/*
 * Sends jag requests: listing (once per Init), marking read, deleting, sending and answering buddy
 * requests. The client limits sending with a per-recipient counter kept for the session, and
 * buddies get a higher cap; ResetMessagedPlayers clears the counters.
 */
using System;
using System.Collections.Generic;
using Xt;

public static class JagXtHandler
{
    private static readonly int JAGS_PER_NONBUDDY_PER_SESSION = 5;
    private static readonly int JAGS_PER_BUDDY_PER_SESSION = 25;
    public static readonly string DEFAULT_BUBBLE_CHAT_ENTRY = "29309";

    /// <summary>
    /// Counts jags sent this session, keyed by recipient user name. Each entry starts at 0 and only
    /// grows until it is cleared.
    /// </summary>
    private static Dictionary<string, int> _messagedPlayers = new Dictionary<string, int>();

    /// <summary>
    /// Stops RequestJagList from asking again until Init sets this back to false.
    /// </summary>
    public static bool HasRequestedJagList = false;

    public static void Init()
    {
        HasRequestedJagList = false;
    }

    public static void RequestJagList()
    {
        if(!HasRequestedJagList)
        {
            NetworkManager.MakeRequest("el", new string[0]);
            HasRequestedJagList = true;
        }
    }

    public static void RequestJagRead(int inMessageID)
    {
        NetworkManager.MakeRequest("er", new string[] { inMessageID.ToString() });
    }

    public static void RequestDeleteJags(params int[] inInvIds)
    {
        // Ids are joined with "%" and sent after their count, so ids 3 and 7 become "2" and "3%7".
        // Calling with no ids sends "0" and an empty string.
        string ids = string.Join("%", Array.ConvertAll<int, string>(inInvIds, (i => i.ToString())));
        NetworkManager.MakeRequest("ed", new string[] { inInvIds.Length.ToString(), ids });
    }

    /// <summary>
    /// Purges the list of players that the current player has sent jags to during this session.
    /// </summary>
    public static void ResetMessagedPlayers()
    {
        _messagedPlayers.Clear();
    }

    public static bool RequestSendJag(string inToUserName, string inCardImageDefId, string inStampImageDefId, JagInfo.JagMessageType inJagMessageType, string inMessageText, int inGiftItemIndex = -1)
    {
        if (!_messagedPlayers.ContainsKey(inToUserName))
        {
            _messagedPlayers.Add(inToUserName, 0);
        }

        // Example: a non-buddy who has already been sent 5 jags fails the check below, because 5
        // is not less than 5.
        int maxJagsAllowed = SingletonManagerBase<BuddyManager>.instance.IsBuddy(inToUserName) ? JAGS_PER_BUDDY_PER_SESSION : JAGS_PER_NONBUDDY_PER_SESSION;
        UserInfo userInfo = UserInfo.GetByUserName(inToUserName);

        if (_messagedPlayers[inToUserName] < maxJagsAllowed)
        {
            // The counter goes up before the request is sent.
            _messagedPlayers[inToUserName]++;

            // Null or empty text is replaced by the default bubble entry, and the type is forced
            // to BUBBLE.
            if (string.IsNullOrEmpty(inMessageText))
            {
                inMessageText = DEFAULT_BUBBLE_CHAT_ENTRY;
                inJagMessageType = JagInfo.JagMessageType.BUBBLE;
            }
            NetworkManager.MakeRequest("es", new string[] { inToUserName, inCardImageDefId, inStampImageDefId, ((int)inJagMessageType).ToString(), inMessageText });
            return true;
        }
        else
        {
            AJPWWindowManager.QueuePopupOK(string.Format(LocalizationChartData.GetString("2526"), userInfo.GetUserName(true)), string.Empty);
        }

        // Only the refused path gets here. Because no request went out, it raises a local
        // "Network.es" failure itself.
        CoreMessageManager.SendMessageOld("Network.es", new object[] { "success", false });
        return false;
    }

    public static void RequestBuddyJag(int inMessageID, bool inAcceptBuddyRequest)
    {
        NetworkManager.MakeRequest("eb", new string[] { inMessageID.ToString(), (!inAcceptBuddyRequest) ? "0" : "1" });
    }
}
