/*
 * Keeps a scrolling log of chat received from the network. Each typed or bubble chat message
 * becomes a row under the table, and the log is capped by a chart-defined maximum. The local
 * user's own messages and pack chat feed entries also go into a repost list, newest first. MUpdate
 * runs every frame and syncs the unread-buddy badge, the mode groups and label, and the show/hide
 * buttons with the current state. Buddy mode hides rows from anyone who is neither a buddy nor the
 * local user. The static chatHistoryOn flag records whether the panel is open, a loading screen
 * closes the panel, and a lost connection clears the log.
 */
using System.Collections.Generic;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_ChatHistory : ManagedBehaviour
{
  /// <summary>
  /// Holds one repost entry: the shown text or localization def ID, plus the chat type that decides
  /// how it is read.
  /// </summary>
  public class ChatHistoryEntry
  {
    public string message;

    public ChatType chatType;
  }

  /// <summary>
  /// Def ID of a GlobalChartData entry whose intValue MStart copies into _maxChatEntries.
  /// </summary>
  [RootSelector("Max Chat Entries", "GlobalChartData", false)]
  public string MaxChatEntriesDefID;

  /// <summary>
  /// Stays 0 if the def is missing, so the log is trimmed to a single row: with one row present,
  /// Count 1 &gt; 0 destroys it before the new row is added.
  /// </summary>
  private int _maxChatEntries;

  /// <summary>
  /// Newest entry is at index 0 because AddToRepost inserts at the front.
  /// </summary>
  public List<ChatHistoryEntry> repostChatList = new List<ChatHistoryEntry>();

  public UI_ChatHistory.Mode mode = UI_ChatHistory.Mode.All;

  /// <summary>
  /// Flipped by ToggleBuddyMode, which derives mode from it.
  /// </summary>
  private bool _buddyModeOn;

  public UIWidget widgetBuddyMode;

  public UILabel labelSetMode;

  public GameObject groupBuddyMode;

  public GameObject groupOffIfBuddyMode;

  public GameObject groupAllMode;

  [Header("Audio")]
  public CoreAudioSource chatBubbleTextSound;

  public CoreAudioSource subTabSelectSound;

  public CoreAudioSource createNameExitSound;

  public CoreAudioSource createNameEnterSound;

  public CoreAudioSource buttonExitSound;

  /// <summary>
  /// Set in MAwake and cleared in MOnDestroy.
  /// </summary>
  public static UI_ChatHistory instance;

  public int maxViewableEntries;

  public List<UI_Item_ChatHistory> historyLog = new List<UI_Item_ChatHistory>();

  private int currentEntries;

  private UserInfo prevUser;

  private UserInfo prevBuddy;

  public UI_ChatHistory.UIChatHistory chatHistory = new UI_ChatHistory.UIChatHistory();

  public GameObject groupOnOff;

  public enum Mode
  {
    All,
    Buddy
  }

  [System.Serializable]
  public class UIChatHistory
  {
    public UI_Item_ChatHistory itemPrefab;

    public float scrollResetThresh;

    public bool hasFlipped = false;

    public GameObject ButtonShow;

    public GameObject ButtonHide;

    public GameObject tweenChatHistory;

    public UIPanel panelChatHistoryPanel;

    public UISprite background;

    public UITable table;

    public UIScrollView scrollView;

    public UIScrollBar scrollBar;

    public bool resetWhenZero;

    /// <summary>
    /// Decremented once per new row, so its parity alternates row by row (0, -1, -2, ...) and is
    /// passed to Setup as the odd/even flag.
    /// </summary>
    public int chatIndex;

    /// <summary>
    /// Raised for each message from a buddy, and set back to 0 when the panel is toggled, closed or
    /// cleared.
    /// </summary>
    public int unreadBuddyMessageCount;

    public UILabel labelUnreadyBuddyMessages;

    public GameObject groupUnreadBuddyMessages;

    public UITweener tweenUnreadBuddyMessage;

    public bool tweenReset = true;

    /// <summary>
    /// Static, so it is shared by every instance and read by MUpdate and OnChatResponse.
    /// </summary>
    public static bool chatHistoryOn = false;
  }

  public override void MStart()
  {
    base.MStart();
    GlobalDef maxEntriesDef = ChartDataObject<GlobalDef, GlobalChartData>.GetDefWithDefID(MaxChatEntriesDefID, true);

    if (maxEntriesDef != null)
    {
      _maxChatEntries = maxEntriesDef.intValue;
    }

    mode = Mode.All;
    CoreMessageManager.AddListener("OnLoadingUIOpen", OnLoadingUIOpen, string.Empty);
  }

  public override void MUpdate()
  {
    base.MUpdate();

    // A reset deferred by ResetChatHistory runs once the scroll bar reaches 1, then the flag is
    // cleared so it runs only once.
    if (chatHistory.scrollBar.value == 1f && chatHistory.resetWhenZero)
    {
      ResetChatHistory(false);
      chatHistory.resetWhenZero = false;
    }

    // The badge shows only when there are unread buddy messages, the panel is closed and the
    // current level ID is not "18713".
    if (chatHistory.unreadBuddyMessageCount > 0 && !UI_ChatHistory.UIChatHistory.chatHistoryOn && SingletonManagerBase<RoomManager>.instance.CurrentLevelID != "18713")
    {
      SharedUtils.SetActiveUI(chatHistory.groupUnreadBuddyMessages, true);
      // For counts up to 99, the label is rewritten only when it no longer matches the number.
      if (chatHistory.unreadBuddyMessageCount > 99 && chatHistory.labelUnreadyBuddyMessages.text != "99+")
      {
        chatHistory.labelUnreadyBuddyMessages.text = "99+";
      }
      else if (chatHistory.labelUnreadyBuddyMessages.text != chatHistory.unreadBuddyMessageCount.ToString())
      {
        chatHistory.labelUnreadyBuddyMessages.text = chatHistory.unreadBuddyMessageCount.ToString();
      }
    }
    else
    {
      SharedUtils.SetActiveUI(chatHistory.groupUnreadBuddyMessages, false);
    }

    // Visibility is reapplied every frame, so changing mode anywhere takes effect on the next
    // update.
    SharedUtils.SetActiveUI(groupAllMode, (mode == UI_ChatHistory.Mode.All));
    SharedUtils.SetActiveUI(groupBuddyMode, (mode == UI_ChatHistory.Mode.Buddy));
    SharedUtils.SetActiveUI(groupOffIfBuddyMode, (mode != UI_ChatHistory.Mode.Buddy));

    if (mode == UI_ChatHistory.Mode.Buddy && labelSetMode.text != "Buddies Only")
    {
      labelSetMode.text = "Buddies Only";
    }
    else if (mode != UI_ChatHistory.Mode.Buddy && labelSetMode.text != "All Players")
    {
      labelSetMode.text = "All Players";
    }

    // Exactly one of the show/hide buttons is active, chosen by chatHistoryOn.
    SharedUtils.SetActiveUI(chatHistory.ButtonHide, UI_ChatHistory.UIChatHistory.chatHistoryOn);
    SharedUtils.SetActiveUI(chatHistory.ButtonShow, !UI_ChatHistory.UIChatHistory.chatHistoryOn);
  }

  public override void MAwake()
  {
    base.MAwake();
    instance = this;
    // Registered in MAwake so chat that arrives before MStart is still logged.
    CoreMessageManager.AddListener<ChatTypedMessage>("Network.uct", OnChatTypedResponse, string.Empty);
    CoreMessageManager.AddListener<ChatBubbleMessage>("Network.ucb", OnChatBubbleResponse, string.Empty);
    CoreMessageManager.AddListener<PackFeedInfoMessage>("PackFeedInfo", OnPackFeedInfo, string.Empty);
    CoreMessageManager.AddListener("Network.OnSfsConnectionLost", ClearChatHistory, string.Empty);
    chatHistory.scrollBar.value = 0f;
  }

  public override void MOnDestroy()
  {
    base.MOnDestroy();
    CoreMessageManager.RemoveListener("OnLoadingUIOpen", OnLoadingUIOpen, string.Empty);
    CoreMessageManager.RemoveListener<PackFeedInfoMessage>("PackFeedInfo", OnPackFeedInfo, string.Empty);
    instance = null;
  }

  private void OnChatTypedResponse(ChatTypedMessage inMsg)
  {
    // Typed chat carries its own text and is logged as Safe.
    OnChatResponse(inMsg.ChatUserId, inMsg.TypedMessage, ChatType.Safe);
  }

  private void OnChatBubbleResponse(ChatBubbleMessage inMsg)
  {
    // Bubble chat carries a def ID, which OnChatResponse resolves through localization.
    OnChatResponse(inMsg.ChatUserId, inMsg.DefId, ChatType.Bubble);
  }

  private void OnPackFeedInfo(PackFeedInfoMessage msg)
  {
    OnPackFeed(msg.feed);
  }

  /// <summary>
  /// Only packChat feeds about the local user are handled. The current chat setting can drop them:
  /// NoChat drops everything, and Bubble drops anything that is not bubble chat.
  /// </summary>
  private void OnPackFeed(PackFeedInfo info, bool isPush = true)
  {
    if (info == null ||
    info.username != UserInfo.Me.UserName ||
    info.feedType != "packChat")
    {
      return;
    }

    PackFeedChat chat = info as PackFeedChat;

    if (chat != null)
    {
      if (UserInfo.Me.ChatSettingCurrent == AccountChatType.NoChat)
      {
        return;
      }

      if (UserInfo.Me.ChatSettingCurrent == AccountChatType.Bubble
      && !chat.IsBubbleChat)
      {
        return;
      }
    }

    if (chat.IsBubbleChat)
    {
      AddToRepost(chat.Message, ChatType.Bubble);
    }
    else
    {
      AddToRepost(chat.Message, ChatType.Safe);
    }
  }

  /// <summary>
  /// Builds a row for a message from a known user, trims the log, updates buddy counts and mode
  /// visibility, and records the local user's own messages for reposting. Empty messages and
  /// unknown SFS users are ignored before any row is created.
  /// </summary>
  private void OnChatResponse(int sfsUserId, string messageOrDefID, ChatType chatType)
  {
    if (string.IsNullOrEmpty(messageOrDefID))
    {
      return;
    }

    UserInfo user = UserInfo.GetBySfsUserId(sfsUserId);

    if (user == null)
    {
      return;
    }

    // The row is parented to the table with a zeroed local transform so the table can lay it out.
    UI_Item_ChatHistory item = (SharedUtils.Instance(chatHistory.itemPrefab)) as UI_Item_ChatHistory;
    currentEntries++;
    item.transform.parent = chatHistory.table.transform;
    item.transform.localPosition = CoreSharedUtils.Zero;
    item.transform.localScale = CoreSharedUtils.One;
    item.transform.localRotation = CoreSharedUtils.Identity;
    // The check happens before the add, so the log holds up to _maxChatEntries + 1 rows; with a
    // max of 50, a log of 51 drops its oldest row and then grows back to 51.
    if (historyLog.Count > _maxChatEntries)
    {
      Destroy(historyLog[0].gameObject);
      historyLog.RemoveAt(0);
    }

    historyLog.Add(item);
    chatHistory.chatIndex--;
    BuddyInfo buddy = SingletonManagerBase<BuddyManager>.instance.GetBuddyByUserName(user.GetUserName(false));
    bool isBuddy = buddy != null;
    if (isBuddy)
    {
      chatHistory.unreadBuddyMessageCount++;
      // The tween plays only when the badge is already visible.
      if (chatHistory.groupUnreadBuddyMessages.activeSelf)
      {
        UIUtils.PlayTweenGroup("UnreadChat", true, true);
      }
    }

    if (UI_ChatHistory.UIChatHistory.chatHistoryOn)
    {
      CoreAudioManager.PlayUISound(chatBubbleTextSound);
    }

    if (user != null)
    {
      string text = string.Empty;
      // Bubble chat is looked up as a localization string, and typed text is shown as sent.
      if (chatType == ChatType.Bubble)
      {
        text = LocalizationChartData.GetString(messageOrDefID);
      }
      else
      {
        text = messageOrDefID;
      }
      item.Setup(user, text, chatHistory.chatIndex, this, SharedUtils.IsOdd(chatHistory.chatIndex), chatHistory.background, false, false);
    }

    SharedUtils.SetActiveUI(item.gameObject, false);
    SharedUtils.SetActiveUI(item.gameObject, true);
    // The username label gets a drag-scroll component so drags that start on the name scroll the
    // list; the collider refresh is delayed by 0.1 seconds.
    item.labelUsername.gameObject.AddComponent<UIDragScrollView>();
    Invoke("ResetUsernameColliders", 0.1f);

    // In buddy mode, a new row stays visible only for a buddy or the local user.
    if (mode == UI_ChatHistory.Mode.Buddy)
    {
      bool isMe = item.IsMe;
      SharedUtils.SetActiveUI(item.gameObject, (isBuddy || isMe));
    }

    // Walking backwards, any repost entry containing the new text is removed. While the list is at
    // or above the chart limit "30768", index 0, the most recently added entry, is removed. The
    // new message is then inserted at the front.
    if (item.IsMe)
    {
      for (int i = repostChatList.Count - 1; i >= 0; i--)
      {
        if (repostChatList[i].message.Contains(messageOrDefID))
        {
          repostChatList.RemoveAt(i);
        }

        if (repostChatList.Count >= GlobalChartData.GetIntWithDefID("30768"))
        {
          repostChatList.RemoveAt(0);
        }
      }

      AddToRepost(messageOrDefID, chatType);
    }
  }

  /// <summary>
  /// Front insertion keeps repostChatList ordered newest first.
  /// </summary>
  private void AddToRepost(string inDefID, ChatType inChatType)
  {
    var entry = new ChatHistoryEntry();
    entry.message = inDefID;
    entry.chatType = inChatType;
    repostChatList.Insert(0, entry);
  }

  /// <summary>
  /// Switches every row between user name and avatar name, and turns the labels off and on to
  /// refresh them after the switch.
  /// </summary>
  public void SetChatHistoryUsernameOrAvatarName()
  {
    if (historyLog != null)
    {
      for (int i = 0; i < historyLog.Count; i++)
      {
        historyLog[i].ToggleUsernameAvatarName();
        historyLog[i].labelMessage.enabled = false;
        historyLog[i].labelMessage.enabled = true;
        if (historyLog[i].labelUsername != null)
        {
          historyLog[i].labelUsername.enabled = false;
          historyLog[i].labelUsername.enabled = true;
        }
      }
    }
  }

  /// <summary>
  /// Flips the mode, shows or hides every existing row to match it, recolours the rows, and forces
  /// a scroll reset.
  /// </summary>
  public void ToggleBuddyMode()
  {
    bool on = true;
    _buddyModeOn = !_buddyModeOn;

    if (!_buddyModeOn)
    {
      mode = UI_ChatHistory.Mode.All;
      for (int i = 0; i < historyLog.Count; i++)
      {
        SharedUtils.SetActiveUI(historyLog[i].gameObject, true);
        historyLog[i].UpdateColors();
      }
    }
    else if (_buddyModeOn == on)
    {
      mode = UI_ChatHistory.Mode.Buddy;
      for (int i = 0; i < historyLog.Count; i++)
      {
        // Each row is deactivated first, then reactivated only if it is a buddy's or the local
        // user's.
        SharedUtils.SetActiveUI(historyLog[i].gameObject, false);
        SharedUtils.SetActiveUI(historyLog[i].gameObject, (historyLog[i].IsBuddy || historyLog[i].IsMe));
        historyLog[i].UpdateColors();
      }
    }

    CoreAudioManager.PlayUISound(subTabSelectSound);
    ResetChatHistory(true);
  }

  /// <summary>
  /// A non-forced call resets the scroll view now only if the bar is beyond scrollResetThresh or at
  /// 0; otherwise it defers the reset until MUpdate sees the bar at 1. For example, with a
  /// threshold of 0.9, a value of 0.95 resets now and 0.5 defers. A forced call resets now and also
  /// arms the deferred reset.
  /// </summary>
  public void ResetChatHistory(bool force)
  {
    if (!force)
    {
      chatHistory.table.repositionNow = true;
      if (chatHistory.scrollBar.value > chatHistory.scrollResetThresh || chatHistory.scrollBar.value == 0f)
      {
        StartCoroutine(ResetScrollView());
      }
      else
      {
        chatHistory.resetWhenZero = true;
      }
    }
    else
    {
      chatHistory.table.repositionNow = true;
      StartCoroutine(ResetScrollView());
      chatHistory.resetWhenZero = true;
    }
  }

  /// <summary>
  /// Waits three frames so the table's pending reposition can apply before the scroll view
  /// recomputes its position.
  /// </summary>
  private System.Collections.IEnumerator ResetScrollView()
  {
    yield return null;
    yield return null;
    yield return null;
    chatHistory.scrollView.ResetPosition();
  }

  /// <summary>
  /// Every table child is expected to carry UI_Item_ChatHistory. Its username label is toggled off
  /// and on to refresh it.
  /// </summary>
  public void ResetUsernameColliders()
  {
    List<Transform> childList = chatHistory.table.GetChildList();
    foreach (Transform child in childList)
    {
      if (child != null)
      {
        UILabel label = child.gameObject.GetComponent<UI_Item_ChatHistory>().labelUsername;
        if (label)
        {
          label.enabled = false;
          label.enabled = true;
        }
      }
    }
  }

  /// <summary>
  /// Opening moves the tween root to y -372 and closing moves it back to zero. While the panel is
  /// open, the background anchors update every frame; while it is closed, they update only on
  /// enable. The unread count is cleared either way.
  /// </summary>
  public void BtnClicked_ToggleChatHistory()
  {
    UI_ChatHistory.UIChatHistory.chatHistoryOn = !UI_ChatHistory.UIChatHistory.chatHistoryOn;
    if (UI_ChatHistory.UIChatHistory.chatHistoryOn)
    {
      chatHistory.tweenChatHistory.transform.localPosition = new Vector3(0f, -372f, 0f);
    }
    else
    {
      chatHistory.tweenChatHistory.transform.localPosition = Vector3.zero;
    }

    chatHistory.panelChatHistoryPanel.ResetAndUpdateAnchors();

    if (UI_ChatHistory.UIChatHistory.chatHistoryOn)
    {
      chatHistory.background.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
      SetChatHistoryUsernameOrAvatarName();
      CoreAudioManager.PlayUISound(createNameExitSound);
    }
    else
    {
      CoreAudioManager.PlayUISound(createNameEnterSound);
      chatHistory.background.updateAnchors = UIRect.AnchorUpdate.OnEnable;
    }

    chatHistory.unreadBuddyMessageCount = 0;
  }

  private void OnLoadingUIOpen(Message inMessage)
  {
    if (UI_ChatHistory.UIChatHistory.chatHistoryOn)
    {
      CloseChatHistory();
    }
  }

  /// <summary>
  /// Applies the closed state directly, without resetting panel anchors, and plays the exit sound.
  /// </summary>
  public void CloseChatHistory()
  {
    UI_ChatHistory.UIChatHistory.chatHistoryOn = false;
    chatHistory.tweenChatHistory.transform.localPosition = Vector3.zero;
    CoreAudioManager.PlayUISound(buttonExitSound);
    chatHistory.unreadBuddyMessageCount = 0;
    chatHistory.background.updateAnchors = UIRect.AnchorUpdate.OnEnable;
  }

  /// <summary>
  /// Runs when the connection is lost. It destroys every row and empties both lists; chatIndex is
  /// not reset, so row parity carries on.
  /// </summary>
  public void ClearChatHistory(Message inMessage)
  {
    chatHistory.unreadBuddyMessageCount = 0;

    for (var i = 0; i < historyLog.Count; i++)
    {
      Destroy(historyLog[i].gameObject);
    }

    historyLog.Clear();
    repostChatList.Clear();
  }
}
