/*
 * Keeps the client's copy of the player's Jag messages, keyed by message ID and updated from
 * server messages. A full list replaces the cache, a push adds one entry, an update changes its
 * text, a read sets its flag, and a delete removes entries. Losing the connection or a core reset
 * clears the cache and resets JagXtHandler.HasRequestedJagList. JagInfo picks the text to show
 * when it is built. This reads JagManager's OldBubbleChatPattern, so MStart must run before any
 * JagInfo is built.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

[Serializable]
public class JagInfo
{
    public enum JagMessageType
    {
        BUBBLE, // 0
        LIMITED,// 1
        BUDDY, // 2
        AJHQ // 3
    };

    public JagInfo(int inMessageID, string inSenderUserName, string inCardImageDefId, string inStampImageDefId, bool inIsRead, string inMessageText, JagMessageType inType, AccountType inSenderAccountType, int inSenderNameBarData, UserNameStatus inUserNameStatus, LanguageId inLanguage, long inSentTs)
    {
        MessageID = inMessageID;
        SenderUserName = inSenderUserName;
        CardImageDefId = inCardImageDefId;
        StampImageDefId = inStampImageDefId;
        IsRead = inIsRead;
        Type = inType;
        SenderAccountType = inSenderAccountType;
        SenderNameBarData = inSenderNameBarData;
        UserNameStatus = inUserNameStatus;
        Language = inLanguage;
        SentTs = inSentTs;

        int tempInt = -1;
        // Numeric text is used as a localization ID. "1" parses here and never reaches the
        // pattern, while "11,4" fails to parse because of the comma and is checked against
        // OldBubbleChatPattern next.
        if (Int32.TryParse(inMessageText, out tempInt))
        {
            MessageText = LocalizationChartData.GetString(inMessageText); //All pss localized messages will be just the def id in the message, so verify if its a valid int
        }
        else if (inLanguage != UserInfo.Me.AccountLanguageId || SingletonManagerBase<JagManager>.instance.OldBubbleChatPattern.IsMatch(inMessageText))
        {
            //If sent in a different language, or is a old pss chat message, show translate message to local language. Currently old chats have format "%PSSInteger%,%color%" or "%color%" like "11,4"
            MessageText = LocalizationChartData.GetString(JagXtHandler.DEFAULT_BUBBLE_CHAT_ENTRY);
        }
        else
        {
            // Reached only for non-numeric text in the reader's own language that does not match
            // the old pattern.
            MessageText = inMessageText; //Otherwise just show message in their own language            
        }
    }

    public int MessageID { get; private set; }

    public string SenderUserName { get; set; }

    public string CardImageDefId { get; private set; }

    public string StampImageDefId { get; private set; }

    public bool IsRead { get; set; }

    public string MessageText { get; set; }

    public AccountType SenderAccountType { get; private set; }

    public JagMessageType Type { get; private set; }

    public int SenderNameBarData { get; private set; }

    public UserNameStatus UserNameStatus { get; set; }

    public LanguageId Language { get; set; }

    public long SentTs { get; set; }
}

public class JagManager : SingletonManagerBase<JagManager>
{
    public Regex OldBubbleChatPattern { get; private set; }

    private Dictionary<int, JagInfo> _jagsByID = new Dictionary<int, JagInfo>();

    public ICollection<JagInfo> JagList { get { return _jagsByID.Values; } }

    public JagInfo GetJagByID(int inID)
    {
        JagInfo jag = null;
        // Returns null for an ID not in the cache.
        _jagsByID.TryGetValue(inID, out jag);

        return jag;
    }

    public override void MStart()
    {
        base.MStart();
        //The pattern here means chats like "31,1", "12,0" and "1" are all valid. Will need to change this if add a new bubble chat that we can't standardize this way
        OldBubbleChatPattern = new Regex(@"(^[0-9]{1,2},[0-9]{1,2}$)|(^[0-9]{1,2}$)");
        CoreMessageManager.AddListener<JagListXtMessage>("Network.el", OnJagList);
        CoreMessageManager.AddListener<JagReadXtMessage>("Network.er", OnJagRead);
        CoreMessageManager.AddListener<JagDeleteXtMessage>("Network.ed", OnJagDelete);
        CoreMessageManager.AddListener<JagPushXtMessage>("Network.ep", OnJagPush);
        CoreMessageManager.AddListener<JagUpdateXtMessage>("Network.eu", OnJagUpdate);

        CoreMessageManager.AddListener("Network.OnSfsConnectionLost", OnConnectionLost);
        CoreMessageManager.AddListener("CoreReset", OnConnectionLost);
    }

    private void OnConnectionLost(Message inMessage)
    {
        _jagsByID.Clear();
        // Resetting the flag lets the list be requested again after reconnecting.
        JagXtHandler.HasRequestedJagList = false;
    }

    private void OnJagList(JagListXtMessage inMessage)
    {
        _jagsByID.Clear();

        for (int i = 0; i < inMessage.JagArray.Length; ++i)
        {
            // Dictionary.Add throws if the array repeats a MessageID.
            _jagsByID.Add(inMessage.JagArray[i].MessageID, inMessage.JagArray[i]);
        }

        CoreMessageManager.SendMessage<JagListUpdatedMessage>("OnJagListUpdated", new JagListUpdatedMessage());
    }

    private void OnJagRead(JagReadXtMessage inMessage)
    {
        // The cached copy is marked read only when the server reports success.
        if (inMessage.Success == true)
        {
            GetJagByID(inMessage.MessageID).IsRead = true;
        }
    }

    private void OnJagDelete(JagDeleteXtMessage inMessage)
    {
        if (inMessage.Success == true)
        {
            DeleteJags(inMessage.DeletedMessageIDs);
        }
        else
        {
            AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("2672"), string.Empty);
        }
    }

    /// <summary>
    /// IDs not in the cache are skipped, but the broadcast still carries the full array passed in.
    /// </summary>
    public void DeleteJags(int[] inDeletedMessageIDs)
    {
        for (int i = 0; i < inDeletedMessageIDs.Length; ++i)
        {
            _jagsByID.Remove(inDeletedMessageIDs[i]);
        }

        CoreMessageManager.SendMessage<JagDeleteMessage>("OnJagDelete", new JagDeleteMessage(inDeletedMessageIDs));
    }

    private void OnJagPush(JagPushXtMessage inMessage)
    {
        // Add throws if the ID is already cached, and no list-updated message is sent for a push.
        _jagsByID.Add(inMessage.Jag.MessageID, inMessage.Jag);
    }

    private void OnJagUpdate(JagUpdateXtMessage inMessage)
    {
        JagInfo jag = null;
        _jagsByID.TryGetValue(inMessage.MessageID, out jag);

        // Unknown IDs are ignored; the new text is stored as is, without the localization choice
        // made in the JagInfo constructor.
        if (jag != null)
        {
            jag.MessageText = inMessage.NewMessage;
        }
    }
}
