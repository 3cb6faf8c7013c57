/*
 * Drives the packs window, which shows one of two views. Outside a pack it shows a view with
 * invites and join requests. Inside a pack it shows three tabs: the feed, the members and the
 * settings. Buttons only record a desired tab, and MUpdate sees the change each frame, sets that
 * tab up once, toggles the groups and scales the inactive tabs down. Server messages come in
 * through listeners registered in MStart and feed AddPackFeed, AddPackInvite and the member list,
 * which keep tracked row lists in step with the scene tables. Layout goes through RefreshView,
 * which holds one shared table target across delayed frames, while VerifyChat limits how fast chat
 * can be sent.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FENSANOR.NGUI;
using UnityEngine;

/// <summary>
/// This is the top level window for pack content.
/// It hosts the 3 main tabbed windows:
/// - Pack Chat:     The chat and notifications feed for pack members.
/// - Pack Info:     Pack members and invites list / management.
/// - Pack Settings: Customization menu, pack browsing, leaving and disbanding packs.
/// </summary>
public class UI_Window_Packs : AJPWWindow
{
    /// <summary>
    /// Key handed to the window manager by OpenWindow, CloseWindow and the bundled open.
    /// </summary>
    public static string windowId = "UI_Window_Packs";

    /// <summary>
    /// Set in OnOpen and cleared in OnClose and MOnDestroy, so it is null while the window is not
    /// open.
    /// </summary>
    public static UI_Window_Packs instance;
    /// <summary>
    /// NONE means no tab has been chosen yet; OnOpen and MUpdate replace it with PACKCHAT while the
    /// player is in a pack.
    /// </summary>
    public enum ETab { NONE, PACKCHAT, PACKINFO, PACKSETTINGS }

    // Group elements.
    public GameObject grpOnOff;
    /// <summary>
    /// MUpdate keeps exactly one of grpNoPack and grpPack active each frame, following
    /// PackManager.inPack.
    /// </summary>
    public GameObject grpNoPack;
    public GameObject grpPack;
    public GameObject grpPackChat;
    public GameObject grpPackInfo;
    public GameObject grpPackSettings;

    public TweenPosition   tweenPosition;

    // Notification alerts.
    public UI_PackFeedChangeAlert alertChat;
    /// <summary>
    /// Each alert has its notifications cleared when its tab opens, or for the hideout alert when
    /// the hideout is entered.
    /// </summary>
    public UI_PackFeedChangeAlert alertInfo;
    public UI_PackFeedChangeAlert alertHideout;

    /// <summary>
    /// Common objects of a tab: its group, table, scroll view and row prefab.
    /// </summary>
    [System.Serializable]
    public class TabInfo
    {
        public GameObject   group;
        public UITable      table;
        public UIScrollView scrollview;
        public GameObject   prefab;
        public GameObject   groupTabUnselected;
    }

    /// <summary>
    /// Objects used by the pack chat tab.
    /// </summary>
    [System.Serializable]
    public class PackChatTabInfo : TabInfo
    {
        public GameObject   buttonBubbleChat;
        public GameObject   groupBubbleChat;

        /// <summary>
        /// OnKeyboard tweens the bottom anchor of this widget to lift the chat controls above the
        /// on-screen keyboard.
        /// </summary>
        public UIWidget     keyboardControlWidget;

        public GameObject   groupCantChat;
        public Collider     inputCollider;

        public GameObject   groupNamePending;

        /// <summary>
        /// Its current type decides whether a newly pushed row stays visible in AddPackFeed.
        /// </summary>
        public UI_PackFeedFilter feedFilter;

        // Hide GroupHideoutIcon from the pack UI when the hideout alert is visible - they overlap
        public UI_PackFeedChangeAlert   hideoutAlert;
        public GameObject               groupHideoutIcon;
    }

    /// <summary>
    /// Two groups here, one for pack members and one for pack invites. This objects stores the table and prefab of each to build the lists.
    /// </summary>
    [System.Serializable]
    public class PackInfoTabInfo
    {
        public GameObject   group;
        public GameObject   groupTabUnselected;
        /// <summary>
        /// Member rows are parented here and ordered by MemberSort, and ExpandRequestList slides
        /// this table's y position.
        /// </summary>
        public UITable      tableMembers;

        public UITable      tableInvites;
        /// <summary>
        /// Background whose height grows by 105 units for each tracked invite row when the request
        /// list expands.
        /// </summary>
        public UIWidget     widgetInviteBG;

        public UIScrollView scrollview;

        /// <summary>
        /// Outer table holding both members and invites; RefreshView relays this one when the info
        /// tab is selected.
        /// </summary>
        public UITable      tableAll;

        public UI_Btn_PackMember memberPrefab;
        public GameObject        invitePrefab;

        public GameObject groupRequests;

        /// <summary>
        /// Flipped by BtnClicked_RequestToJoin; while true, UpdateInviteCount re-expands the list
        /// after every count change.
        /// </summary>
        public bool showRequestsToJoin = false;
        public UILabel labelRequestCount;
        public GameObject groupRequestsShown;
        public GameObject groupRequestsNotShown;
    }

    /// <summary>
    /// This tab has some misc options local to the pack.
    /// </summary>
    [System.Serializable]
    public class PackSettingsTabInfo: TabInfo
    {
        public GameObject   lockPackButton;
        public GameObject   unlockPackButton;

        public UILabel      labelPackName;
        public UILabel      labelPackAllegiance;

        public GameObject   groupLeave;
        public GameObject   groupDisband;

        public GameObject groupPendingNameModeration;
        public GameObject groupNameRejected;

        //Output
        public GameObject   grpPackNameEdit;
        public GameObject   grpPackCrestEdit;
        public GameObject   grpInviteBuddies;
        public GameObject   grpUnlockPack;
    }

    /// <summary>
    /// When player is not a member of any pack - found on "grpNoPack".
    /// Hidden when a pack is joined.
    /// </summary>
    [System.Serializable]
    public class PackNone : TabInfo
    {
        public GameObject groupJoinRequest;
        public UITexture textureRequestedPacksCrest;
        public UILabel labelJoinRequest;
        /// <summary>
        /// Filled by UpdateOutgoingJoinRequest with the first key of the player's outgoing
        /// requests, and used to open that pack's info.
        /// </summary>
        public int requestedPackID;
        /// <summary>
        /// Holds the display name wrapped in colour markup, filled by an async callback, so it is
        /// empty or old until that callback has run.
        /// </summary>
        public string _requestedPackName;

    }

    public PackNone                 packNone;
    public PackChatTabInfo          packChat;
    public GameObject               groupPackChatNoFeed;
    public PackInfoTabInfo          packInfo;
    public PackSettingsTabInfo      packSettings;

    // Chat
    public UIInput					inputPackChat;

    // Pack name and members.
    public UILabel chatPackMembers;
    public UILabel[] packName;

    // Lists of invites and members in the pack we're currently in.
    private List<UI_Btn_PackActiveInvite> _packInvites = new List<UI_Btn_PackActiveInvite>();
    /// <summary>
    /// Tracked member rows; removal destroys rows through this list, so it must match the children
    /// of tableMembers.
    /// </summary>
    private List<UI_Btn_PackMember> _packMembersInfo = new List<UI_Btn_PackMember>();
    public List<UI_Btn_PackMember> packMembersInfo { get { return _packMembersInfo; } }

    // Lists of feed messages in the pack we're currently in.
    private LinkedList<UI_Btn_PackChat> _packChats = new LinkedList<UI_Btn_PackChat>();
    /// <summary>
    /// The newest row is First and sits at sibling index 0; the oldest is Last and is the first one
    /// trimmed.
    /// </summary>
    public LinkedList<UI_Btn_PackChat> packChats { get { return _packChats; } }

    // Diplaying invites within pack info tab.
    private bool _showInvites;

    // General.
    private UITable _tableToRepo;
    /// <summary>
    /// _tableToRepo, _scrollViewToRepo and _resetScroll are shared by RefreshView and
    /// OnTableReposition. Only the latest call's target is held, so a second refresh before the
    /// delayed actions run retargets them.
    /// </summary>
    private UIScrollView _scrollViewToRepo;
    private bool _resetScroll;
    /// <summary>
    /// Set to true once BuildPackFeedTable has rebuilt the feed; nothing in this class sets it back
    /// to false.
    /// </summary>
    public bool feedSpawned { get; private set; }

    /// <summary>
    /// -1 means the value has not been captured yet; ExpandRequestList stores the real resting
    /// height and y on its first call.
    /// </summary>
    private float _tableMembersStartY = -1.0f;
    private float _widgetRequestsBGStartH = -1f;

    // In control of tabbed window alignment.
    private ETab _desiredTab = ETab.NONE;
    /// <summary>
    /// _currentTab stays behind _desiredTab until MUpdate has set up the new tab, so a difference
    /// between the two triggers tab setup.
    /// </summary>
    private ETab _currentTab = ETab.NONE;

    /// <summary>
    /// Static, so every instance shares it; while it is true, BuildPackFeedTable and
    /// SetupPackMembers wait a frame at a time before building.
    /// </summary>
    private static bool _requestingMembers = false;

    /// <summary>
    /// The timer counts down one period at a time, and the sent count drops by one each time the
    /// timer expires.
    /// </summary>
    private float 	_chatSquelchTimer = 0.0f;
    private int 	_chatsSquelchSent = 0;

    /// <summary>
    /// Both stay -1 until VerifyChat loads them from a global chart definition; while either is -1,
    /// no squelch logic runs.
    /// </summary>
    private float 	_chatSquelchTime 	= -1f;
    private int 	_chatsSquelchSentMax = -1;

    private bool 	_chatSquelched = false;
    /// <summary>
    /// -1 until the first keyboard message, which records the widget's resting bottom anchor.
    /// </summary>
    private int		_chatControlWidgetStartValue = -1;

    // Done if opening a packs window from the external pack upsell window.
    public static void OpenWindow()
    {
        // Pack under construction!
        if (PackManager.PopupPacksUnderConstruction())
        {
            return;
        }
        
        System.Action<AJPWWindow> callback = (AJPWWindow window) =>
        {
            var module = AJPWWindowManager.GetWindow<UI_Window_Packs>(windowId);
        };

        // A static method has no MonoBehaviour of its own, so the bundle-loading coroutine is
        // started on GCR.instance.
        GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow(windowId, callback));
    }

    public static void CloseWindow()
    {
        AJPWWindowManager.CloseWindow(windowId);
    }

    // The don't touch zone. WARNING, changing anything here may break everything.
    protected override void OnOpen()
    {
        instance = this;
        base.OnOpen();

        if (PackManager.inPack)
        {
            // Set desired tab and ask for packmembers info. This is done at the start because of a bug.
            if (_desiredTab != ETab.PACKSETTINGS && PopupDifferentLanguage())
            {
                _desiredTab = ETab.PACKSETTINGS;
            }
            if (_desiredTab == ETab.NONE)
            {
                _desiredTab = ETab.PACKCHAT;
            }

            // The flag is raised before the request so the feed and member builders wait; the
            // callback lowers it three yields later, and only if the window still exists and is
            // enabled.
            _requestingMembers = true;
            SingletonManagerBase<PackManager>.instance.GetPackMembers(PackManager.myPackInfo, (ICollection<PackMemberInfo> m) =>
            {
                // Unity's overloaded bool test on this is false once the window object has been
                // destroyed.
                if (this && isActiveAndEnabled)
                {
                    MonoBehaviorExt.DoAfterThreeYields(this, () =>
                    {
                        _requestingMembers = false;
                    });
                }
            });
        }
        else
        {
            // Outside a pack only the invite list is needed, so no member request is made.
            SetupPackInvites();
        }

        PackManager.PackStatusCheck();

        // inPack is read again after PackStatusCheck rather than reusing the earlier test.
        if (PackManager.inPack)
        {
            UpdateGlobalPackInfo();
        }

        CloseSocial();
    }
    /// <summary>
    /// Called from both OnOpen and OnClose, so the bubble chat window and any open on-screen
    /// keyboard are closed whenever this window opens or closes.
    /// </summary>
    private void CloseSocial()
    {
        AJPWWindowManager.CloseWindow("UI_Window_BubbleChat", false);
        if (KeyboardManager.instance.IsOpen)
        {
            KeyboardManager.instance.Close();
        }
    }

    // The don't touch zone. WARNING, changing anything here may break everything.
    protected override void OnClose()
    {
        base.OnClose();

        CloseSocial();
        instance = null;
    }

    #region Unity Functions
    public override void MStart()
    {
        base.MStart();

        // Each listener added here is removed in MOnDestroy with the same key and handler, so a
        // new listener needs a matching removal there.
        CoreMessageManager.AddListener<PackFeedInfoMessage>("PackFeedInfo", OnPackFeedInfo);
        CoreMessageManager.AddListener<PackFeedListMessage>("PackFeedList", OnPackFeedList);
        CoreMessageManager.AddListener<PackInviteInfoMessage>("Network.#ii", OnInviteInfo);
        CoreMessageManager.AddListener<KeyboardMessage>("OnKeyboard", OnKeyboard);
    }

    // Unity Functions.
    public override void MOnDestroy()
    {
        base.MOnDestroy();

        CoreMessageManager.RemoveListener<PackFeedInfoMessage>("PackFeedInfo", OnPackFeedInfo);
        CoreMessageManager.RemoveListener<PackFeedListMessage>("PackFeedList", OnPackFeedList);
        CoreMessageManager.RemoveListener<PackInviteInfoMessage>("Network.#ii", OnInviteInfo);
        CoreMessageManager.RemoveListener<KeyboardMessage>("OnKeyboard", OnKeyboard);
        instance = null;
    }

    public override void MOnEnable ()
    {
        base.MOnEnable ();

        // Hides all window content when packs are disabled; MUpdate repeats this check every
        // frame.
        SharedUtils.SetActiveUI(grpOnOff, PackManager.packsEnabled);
    }
    #endregion

    #region Functions
    /// <summary>
    /// Updates a bunch of group states and the pack title and member count.
    /// </summary>
    private void UpdateGlobalPackInfo()
    {
        // Returns early without pack data, leaving the labels and groups as they were.
        if (PackManager.myPackInfo == null)
        {
            return;
        }

        // Every label in packName gets the same pack name.
        for (int i = 0; i < packName.Length; i++)
        {
            // Pack name.
            PackUtils.SetPackName(PackManager.myPackInfo, packName[i]);
        }

        // Pack member count.
        PackUtils.SetPackMembers(PackManager.myPackInfo, chatPackMembers);

        // Pack editing options depend on the role assigned.
        bool isOwner = UserInfo.Me.User.packMemberInfo != null && UserInfo.Me.User.packMemberInfo.role == PackRole.OWNER;
        bool isLeader = UserInfo.Me.User.packMemberInfo != null && UserInfo.Me.User.packMemberInfo.role == PackRole.LEADER;

        // An owner counts as a leader, so owners get every leader option plus crest editing.
        if (!isLeader && isOwner)
        {
            isLeader = true;
        }

        SharedUtils.SetActiveUI(packSettings.grpPackNameEdit, isLeader && PackManager.myPackInfo.CanRename);
        SharedUtils.SetActiveUI(packSettings.grpPackCrestEdit, isOwner);
        // Leaders can always invite; other members can invite only while the pack is unlocked.
        SharedUtils.SetActiveUI(packSettings.grpInviteBuddies, isLeader || !PackManager.myPackInfo.locked);
        SharedUtils.SetActiveUI(packSettings.grpUnlockPack, isLeader);
    }

    /// <summary>
    ///
    /// Pack Message Handling.
    /// 
    /// </summary>
    /// 
    #region Recieving Packs
    private void OnPackFeedList (PackFeedListMessage msg)
    {
        // Each entry takes the same path as a pushed message but with isPush false, so it is
        // listed without the push side effects on members and invites.
        foreach (PackFeedInfo feedInfo in msg.feed)
        {
            OnPackFeed(feedInfo, false);
        }
    }

    /// <summary>
    /// Receives a single pushed feed message.
    /// </summary>
    private void OnPackFeedInfo(PackFeedInfoMessage msg)
    {
        OnPackFeed(msg.feed, true);
    }

    /// <summary>
    /// Pack feed.
    /// </summary>
    private void OnPackFeed(PackFeedInfo info, bool isPush)
    {
        // Every message, listed or pushed, is added as a single row, which turns on the filter
        // hiding and scroll keeping in AddPackFeed.
        AddPackFeed(info, true);
        if (isPush)
        {
            // Only pushed messages change the member and invite lists. The feedType strings must
            // match exactly, and an unknown type only adds the feed row.
            switch (info.feedType)
            {
                case "packJoin":
                    OnFeedJoin(info as PackFeedJoin);
                    break;
                case "packChat":
                    OnFeedChat(info as PackFeedChat);
                    break;
                case "packInvite":
                    OnFeedInvite(info as PackFeedInvite);
                    break;
                case "packLock":
                    OnFeedLock(info as PackFeedLock);
                    break;
                case "packInviteAccept":
                case "packInviteReject":
                case "packInviteCancel":
                    // Accepted, rejected and cancelled invites all remove the invite row by
                    // username.
                    RemovePackInvite(info.username);
                    break;
                case "packLeave":
                case "packKick":
                    RemovePackMember(info.username);
                    break;
                case "packRoleChange":
                    UpdateRoles();
                    break;
            }
        }

        // These run after every message so the labels, the empty-feed hint, the settings layout
        // and the request count follow the latest state.
        UpdateGlobalPackInfo();
        CheckNoFeed();
        CheckPackMemberCount();
        UpdateInviteCount();
    }
    private void CheckNoFeed()
    {
        // The hint shows only when the feed table has no children; rows hidden by the filter still
        // count as children.
        SharedUtils.SetActiveUI(groupPackChatNoFeed, packChat.table.transform.childCount == 0);
    }
    private void CheckPackMemberCount()
    {
        // Only the settings table is repositioned, and only when settings is the desired tab.
        if (_desiredTab == ETab.PACKSETTINGS)
        {
            packSettings.table.repositionNow = true;
        }
    }

    private void OnFeedJoin(PackFeedJoin feed)
    {
        // Handled on the next frame; AddPackMember skips the member if a row with that name
        // already exists.
        MonoBehaviorExt.DoNextFrame(this, () => { AddPackMember(feed.member, true); });
    }

    private void OnFeedChat(PackFeedChat feed)
    {
    }
    
    private void OnFeedInvite(PackFeedInvite msg)
    {
        // In a pack, IsInvite marks an invite the pack sent, and anything else is a player asking
        // to join. Outside a pack, IsInvite marks an invite to this player, and anything else is
        // the player's own join request.
        if (PackManager.inPack)
        {
            // Pack,
            if (msg.info.IsInvite)
            {
                AddPackInvite(msg.info, UI_Btn_PackActiveInvite.InviteMode.OUTGOING_INVITE, true);
            }
            else
            {
                AddPackInvite(msg.info, UI_Btn_PackActiveInvite.InviteMode.INCOMING_JOIN_REQUEST, true);
            }
        }
        else
        {
            // No pack.
            if (msg.info.IsInvite)
            {
                AddPackInvite(msg.info, UI_Btn_PackActiveInvite.InviteMode.INCOMING_INVITE, true);
            }
            else
            {
                UpdateOutgoingJoinRequest();
            }
        }
    }

    private void OnFeedLock(PackFeedLock feed)
    {
        // The two buttons mirror each other, so exactly one of them is visible for the new locked
        // state.
        SharedUtils.SetActiveUI(packSettings.lockPackButton, !feed.locked);
        SharedUtils.SetActiveUI(packSettings.unlockPackButton, feed.locked);        
    }

    /// <summary>
    /// This is 'received invite' message - either at pack window open (request) or responses to join/remove requests.
    /// </summary>
    private void OnInviteInfo (PackInviteInfoMessage msg)
    {
        // Removal here matches by packId, while removals from the feed match by username.
        if (msg.IsRemove)
        {
            RemovePackInvite(msg.info.packId);
        }
        else
        {
            AddPackInvite(msg.info, UI_Btn_PackActiveInvite.InviteMode.INCOMING_INVITE, true);
        }

        // A non-invite entry is a join request, so the outgoing request banner is refreshed.
        if (!msg.info.IsInvite)
        {
            UpdateOutgoingJoinRequest();
        }

        UpdateInviteCount();
    }
    #endregion

    /// <summary>
    /// 
    /// Buttons to deal with.
    /// 
    /// </summary>
    public void BtnClicked_StartAPack()
    {
        // Non-members only see the upsell and go no further.
        if (!UserInfo.Me.User.isMember)
        {
            PackUtils.ShowPackUpsell();
            return;
        }

        // In one specific level an allegiance is picked at random; everywhere else the
        // start-a-pack flow opens.
        bool newPack = RoomManager.instance.CurrentLevelID == "45959";

        if (newPack)
        {
            // Random.Range with int arguments excludes the maximum, so rand is 0 to 4 and is cast
            // straight to PackAlpha.
            int rand = Random.Range(0, 5);
            PackUtils.SelectPackAllegiance((PackAlpha)rand);
        }
        else
        {
            tweenPosition.Toggle();

            PackUtils.StartPack();
        }
    }

    public void BtnClicked_JoinAPack()
    {
        // The loading indicator is switched on before the search window opens, and the window's
        // Setup is given PackAlpha.ANY.
        UI_HUD.instance.Loading(true);
        AJPWWindowManager.OpenWindow<UI_Window_PackSearch>("UI_Window_PackSearch", (UI_Window_PackSearch window) =>
        {
            window.Setup(PackAlpha.ANY);
        });
    }

    public void BtnClicked_RevokeRequest()
    {
        // The stored name still carries its colour markup, so it appears coloured in the
        // confirmation text.
        string message = LocalizationChartData.Format("45821", packNone._requestedPackName);
        AJPWWindowManager.QueuePopupYesNo(message, string.Empty, OnRevokeConfirm, LocalizationChartData.GetString("19638"), LocalizationChartData.GetString("2561"));
    }

    private void OnRevokeConfirm(string inButton)
    {
        // Only the yes button acts; any other button string leaves the request in place.
        if (inButton == "btn_yes")
        {
            if (UserInfo.Me.MyPackRequests.Values.Count == 0)
            {
                AJPWWindowManager.QueuePopupOK("No Outgoing Pack Requests Found");
                return;
            }

            // The loop only takes the first value from the dictionary's enumeration, so one
            // request is deleted even if several exist.
            PackJoinRequestInfo packJoinRequestInfo = null;
            foreach (PackJoinRequestInfo requestInfo in UserInfo.Me.MyPackRequests.Values)
            {
                packJoinRequestInfo = requestInfo;
                break;
            }

            SingletonManagerBase<PackManager>.instance.DeleteJoinRequest(packJoinRequestInfo);
            // The banner is refreshed right after the delete call, from whatever MyPackRequests
            // holds at that moment.
            UpdateOutgoingJoinRequest();
        }
    }

    public void UpdateOutgoingJoinRequest()
    {
        // With no outgoing requests the banner is hidden and no pack lookup is made.
        if (UserInfo.Me.MyPackRequests.Count == 0)
        {
            SharedUtils.SetActiveUI(packNone.groupJoinRequest, false);
            return;
        }

        SharedUtils.SetActiveUI(packNone.groupJoinRequest, true);
        // Like OnRevokeConfirm, only the first key is used, so the banner shows a single request.
        foreach (int tempID in UserInfo.Me.MyPackRequests.Keys)
        {
            packNone.requestedPackID = tempID;
            break;
        }

        // Cleared before the async lookup so the previous pack's text is not shown while waiting.
        packNone.labelJoinRequest.text = string.Empty;

        SingletonManagerBase<PackManager>.instance.GetPackInfo(packNone.requestedPackID, (PackInfo requestedPackInfo) =>
        {
            // Invalid pack info leaves the label empty and the stored name unchanged.
            if (requestedPackInfo.IsValid)
            {
                PackUtils.SetPackCrest(requestedPackInfo.crestInfo, packNone.textureRequestedPacksCrest);
                // NGUI colour markup wraps the name before it is formatted into the localized
                // sentence and stored for the revoke popup.
                string packname = "[D4D4D4FF]" + requestedPackInfo.NameForDisplay + "[-]";
                packNone.labelJoinRequest.text = LocalizationChartData.Format("45822", packname);
                packNone._requestedPackName = packname;
            }

        });
    }

    public void BtnCLicked_JoinRequestOpenPackInfo()
    {
        PackUtils.OpenPackInfoWindow(packNone.requestedPackID);
    }

    // Pack chat tab functions. 

    private void OpenPackChatTab()
    {
        // An empty row list means the feed has to be built from PackManager; otherwise the
        // existing rows are only relaid.
        if (_packChats.Count == 0)
        {
            StartCoroutine(BuildPackFeedTable());
        }
        else
        {
            RefreshView(true);
        }

        // Players who cannot type get the blocked notice and a disabled input collider.
        SharedUtils.SetActiveUI(packChat.groupCantChat, !UserInfo.Me.CanTypeChat);
        packChat.inputCollider.enabled = UserInfo.Me.CanTypeChat;

        CheckNoFeed();

        if (alertChat != null)
        {
            alertChat.ClearNotifications();
        }
    }
    public void BtnClicked_PackChat()
    {
        // Tab buttons only set _desiredTab; MUpdate performs the switch on its next run.
        if (!PackManager.inPack)
        {
            return;
        }

        _desiredTab = ETab.PACKCHAT;
    }
    public void BtnClicked_GotoHideout()
    {
        // Checks run in order: already in own hideout, language mismatch, then under construction.
        // Each one shows a popup and stops the load.
        bool isMyHideout = DenManager.MyHideout;

        if (isMyHideout)
        {
            string title = LocalizationChartData.GetString("45889");
            string message = LocalizationChartData.GetString("45890");
            AJPWWindowManager.QueuePopupOK(title, message);
            return;
        }

        if (PopupDifferentLanguage())
        {
            return;
        }

        if (PackManager.PopupPacksUnderConstruction())
        {
            return;
        }

        if (alertHideout != null)
        {
            alertHideout.ClearNotifications();
        }
        RoomManager.instance.LoadHideoutLevel();
    }

    public void BtnClicked_Chat()
    {
        Chat(this.inputPackChat.value);
    }

    private void ChatSquelchPopup()
    {
        string title = LocalizationChartData.GetString("45941");
        string message = LocalizationChartData.GetString("45940");

        AJPWWindowManager.QueuePopupOK(title, message);
    }

    /// <summary>
    /// Returns false when squelched so the caller knows the bubble was not sent; every send counts
    /// toward the limit in VerifyChat.
    /// </summary>
    public bool BubbleChat(string inLocId)
    {
        if (_chatSquelched)
        {
            ChatSquelchPopup();
            return false;
        }

        PackXtHandler.SendPackBubbleChat(inLocId);
        ++_chatsSquelchSent;
        return true;
    }

    /// <summary>
    /// Sends the text as typed, clears the input and counts the send toward the squelch limit.
    /// </summary>
    public void Chat(string inMessage)
    {
        // Squelched, rude. :P
        if (_chatSquelched)
        {
            ChatSquelchPopup();
            return;
        }

        string name = string.Empty;
        if (UserInfo.Me.BarIsUserName)
        {
            name = UserInfo.Me.User.GetUserName(true);
        }
        else
        {
            name = UserInfo.Me.User.CurrentAvInfo.LocalizedName;
        }

        PackXtHandler.SendPackChatMessage(inMessage);

        inputPackChat.value = string.Empty;
        ++_chatsSquelchSent;
    }

    public void BtnClicked_BubbleChat()
    {
        // Pack bubble chat is for members only; anyone else gets the upsell popup.
        if (!UserInfo.Me.User.isMember)
        {
            UI_Popup_PackUpsell.OpenWindow();
            return;
        }

        UI_Window_BubbleChat.OpenWindow(UI_Window_BubbleChat.Mode.Pack);
    }

    /// <summary>
    ///
    ///  Fills, creates and positions a table containing all messages received for the current pack.
    /// 
    /// </summary>
    IEnumerator BuildPackFeedTable()
    {
        // Waits a frame at a time until the member request started in OnOpen has settled.
        while (_requestingMembers)
        {
            yield return null;
        }

        // Stops if the window was disabled while waiting.
        if (!this.isActiveAndEnabled)
        {
            yield break;
        }

        // Both the table children and the tracked rows are destroyed, so the list and the scene
        // start empty together.
        SharedUtils.DestroyChildren(packChat.table.transform);

        foreach (var obj in _packChats)
        {
            Destroy(obj.gameObject);
        }
        _packChats.Clear();

        // Hmm, not sure why this would be null, but we've got a few server reports.
        if (SingletonManagerBase<PackManager>.instance.feed != null)
        {
            foreach (PackFeedInfo feedInfo in SingletonManagerBase<PackManager>.instance.feed)
            {
                if (feedInfo == null)
                {
                    continue;
                }

                // Rows are added with inSingle false, so there is no filter hiding or scroll
                // keeping per row. Each row goes to the top, so the last feed entry ends up first,
                // and trimming drops the earliest entries once the cap is passed.
                AddPackFeed(feedInfo, false);
            }
        }

        // One relayout with a scroll reset once all the rows exist.
        RefreshView();
        CheckNoFeed();
        feedSpawned = true;
    }

    // Add a message to the ordered list of feed messages.
    void AddPackFeed(PackFeedInfo inInfo, bool inSingle)
    {
        // Non-chat entries without a localization id are dropped; chat entries are kept either
        // way.
        if (inInfo.localizationDefId == null && inInfo.feedType != "packChat")
        {
            return;
        }

        bool isRepeats = false;

        PackFeedChat chat = (inInfo as PackFeedChat);
        if (chat != null)
        {
            // Chat rows follow the account chat setting: NoChat shows no chats, and Bubble shows
            // only bubble chats.
            if (UserInfo.Me.ChatSettingCurrent == AccountChatType.NoChat)
            {
                return;
            }
            if (UserInfo.Me.ChatSettingCurrent == AccountChatType.Bubble && !chat.IsBubbleChat)
            {
                return;
            }
        }

        if (_packChats.Count > 0)
        {
            // The new entry is compared with the newest row. Two notifications 4 minutes apart, or
            // two chats from the same username 4 minutes apart, count as repeats. A chat next to a
            // notification, or anything 5 or more minutes later, does not, and a negative gap also
            // passes the under-5 test.
            UI_Btn_PackChat last = _packChats.First.Value;

            bool infoIsChat = (chat != null);
            bool lastIsChat = (last.info as PackFeedChat) != null;

            // Last message and we're not a chat message, or the other way around
            bool notChat = !lastIsChat && !infoIsChat;

            // We're both chat messages from the same user
            bool chatRepeats = (infoIsChat && lastIsChat && last.info.username == inInfo.username);
            
            // last allows repeats &&
            // Same user with minutes & less
            isRepeats = (notChat || chatRepeats) &&
                (inInfo.ts - last.info.ts).TotalMinutes < 5;
        }


        // The table's half-height before the new row, measured only for single adds, feeds the
        // scroll-keeping math below.
        float tableHeight = (inSingle) ? NGUIMath.CalculateRelativeWidgetBounds(packChat.table.transform).extents.y : 0.0f;

        GameObject newRow = (GameObject)SharedUtils.Instance(packChat.prefab);

        // If the chat tab objects are missing, the new row is destroyed rather than left without a
        // parent.
        if( packChat == null || packChat.table == null) // No idea why these would be null, but they are sometimes.
        {
            Destroy( newRow );
            return;
        }
        newRow.transform.parent        = packChat.table.transform;
        newRow.transform.localPosition = Vector3.zero;
        newRow.transform.localScale    = packChat.prefab.transform.localScale;
        // Index 0 puts the newest row at the top of the table's child order.
        newRow.transform.SetSiblingIndex(0);

        UI_Btn_PackChat rowComp = newRow.GetComponent<UI_Btn_PackChat>();
        if (rowComp != null)
        {
            rowComp.Setup(inInfo, isRepeats);

            // The list order mirrors the child order: AddFirst here matches sibling index 0 above.
            _packChats.AddFirst(rowComp);

            // Trimming runs on every add, before any filter hiding, so hidden rows also count
            // toward the cap.
            TrimPackFeed(false);

            // New single pack messages from the server have the 'single' flag.
            if (inSingle)
            {
                // Hide if the pack chat message doesn't fit the current filter.
                if (inInfo.feedType == "packChat" && packChat.feedFilter.currentType != UI_PackFeedFilter.Type.CHAT)
                {
                    // Rows of the other filter type stay in the list and the table but are hidden,
                    // and the scroll is left alone.
                    SharedUtils.SetActiveUI(rowComp, false);
                    return;
                }
                else if (inInfo.feedType != "packChat" && packChat.feedFilter.currentType != UI_PackFeedFilter.Type.NOTIFICATIONS)
                {
                    SharedUtils.SetActiveUI(rowComp, false);
                    return;
                }


                Debug.Log("tableHeight=" + tableHeight);

                // Calculate how much to scroll down when a new row is added.
                packChat.table.Reposition();

                rowComp.AnimateIn();
                // Turns the scrollbar value into a distance: (1 - value) * table half-height. For
                // example, value 0.9 with a half-height of 400 gives 40.
                float scrollPos = (1.0f - packChat.scrollview.verticalScrollBar.value) * tableHeight;
                            
                Debug.Log("scrollPos=" + scrollPos);

                // Scroll up a little if we're near the top.
                if (scrollPos < 10 || _currentTab != ETab.PACKCHAT)
                {
                    packChat.scrollview.ResetPosition();

                    MonoBehaviorExt.DoAfterThreeYields(LCR.instance, () =>
                    {
                    	packChat.scrollview.ResetPosition();
                    });
                    return;
                }

                // Otherwise the view stays on the same content: the new row's half-height and the
                // table's vertical padding are added, and the total becomes a bar value against
                // the new half-height.
                tableHeight = NGUIMath.CalculateRelativeWidgetBounds(packChat.table.transform).extents.y;
                Debug.Log("new tableHeight=" + tableHeight);

                float rowHeight = NGUIMath.CalculateRelativeWidgetBounds(_packChats.First.Value.transform).extents.y;
                Debug.Log("rowHeight=" + rowHeight);

                scrollPos += rowHeight;
                scrollPos += packChat.table.padding.y;

                Debug.Log("new scrollPos=" + scrollPos);
                // For example, 40 + 30 + 4 = 74 against a new half-height of 430 gives 1 - 74/430,
                // about 0.83.
                packChat.scrollview.verticalScrollBar.value = (1.0f - (scrollPos / tableHeight));
            }
        }
    }

    // Get rid of old messages to preserve framerate and memory.
    void TrimPackFeed(bool refreshTable)
    {
        // Removes from Last, the oldest row, until the count is at most MaxFeedEntries. With a cap
        // of 50 and 51 rows, one row is dropped.
        while (_packChats.Count > PackManager.MaxFeedEntries)
        {
            UI_Btn_PackChat row = _packChats.Last.Value;

            _packChats.RemoveLast();
            Destroy(row.gameObject);
        }

        // Relays only when asked; AddPackFeed passes false.
        if (refreshTable)
        {
            RefreshView(false);
        }
    }

    void OnKeyboard(KeyboardMessage inMessage)
    {
        // The first message records the resting anchor, so later offsets are measured from it and
        // not from a half-tweened value.
        if (_chatControlWidgetStartValue == -1)
        {
            _chatControlWidgetStartValue = packChat.keyboardControlWidget.bottomAnchor.absolute;
        }

        int keyboardOffset = 0;
        
        if(inMessage.opened)
        {
            int padding = 200;
            // For example, a resting anchor of 100 and a keyboard height of 500 give 100 + 500 +
            // 200 = 800.
            keyboardOffset = _chatControlWidgetStartValue + inMessage.keyboardH + padding;
        }
        else
        {
            keyboardOffset = _chatControlWidgetStartValue;
        }

        // The scrollbar is set to 1 before the widget starts moving.
        packChat.scrollview.verticalScrollBar.value = 1.0f;

        // DOTween's int overload animates the integer anchor to the target over 0.3 seconds.
        DOTween.To(() => { return packChat.keyboardControlWidget.bottomAnchor.absolute;}, (x) => {  packChat.keyboardControlWidget.bottomAnchor.absolute = x; }, keyboardOffset, 0.3f).
            SetEase(Ease.InOutCubic);
    }

    IEnumerator SetupPackMembers()
    {
        while (_requestingMembers)
        {
            yield return null;
        }

        // Also stops if the player left the pack while waiting.
        if (!PackManager.inPack || !this.isActiveAndEnabled)
        {
            yield break;
        }

        foreach (UI_Btn_PackMember button in _packMembersInfo)
        {
            Destroy(button.gameObject);
        }
        _packMembersInfo.Clear();

        // One frame is yielded because Unity destroys objects at the end of the frame, and the old
        // rows would otherwise still be children during the reset and rebuild.
        yield return null;
        packInfo.scrollview.ResetPosition();

        foreach (PackMemberInfo memberInfo in PackManager.myPackInfo.PackMembers)
        {
            if (memberInfo == null)
            {
                continue;
            }

            // Added with isSingle false to avoid a relayout per member; a single RefreshView
            // follows.
            AddPackMember(memberInfo, false);
        }

        RefreshView(true);

        PackUtils.SetPackMembers(PackManager.myPackInfo, chatPackMembers);

        TableMembersSort();

    }

    void AddPackMember(PackMemberInfo inInfo, bool isSingle)
    {
        if (inInfo == null || _packMembersInfo == null)
        {
            return;
        }
        
        // The duplicate check compares each row's object name with the username, and a match means
        // the member is already listed.
        UI_Btn_PackMember member = _packMembersInfo.Find((x) => { return x.name == inInfo.username; });
        if (member)
        {
            return;
        }

        if (packInfo.tableMembers == null)
        {
            return;
        }

        Transform packInfoMemberList = packInfo.tableMembers.transform;

        UI_Btn_PackMember memberObj = InstancePackMember(inInfo, packInfoMemberList);
        if (memberObj != null)
        {
            // Only rows that were created are tracked, and the table is resorted on every add.
            _packMembersInfo.Add(memberObj);
            TableMembersSort();
        }

        // Single adds come from live join messages, so the view and the member count label are
        // refreshed here.
        if (isSingle)
        {
            RefreshView(true);
            PackUtils.SetPackMembers(PackManager.myPackInfo, chatPackMembers);
        }
    }

    /// <summary>
    /// Comparison for UITable custom sorting. Online members come before offline ones, then display
    /// names are ordered with culture-aware string.Compare. An online member named Zed sorts before
    /// an offline member named Amy; two online members sort Amy first. A pair where either side
    /// lacks the row component compares equal.
    /// </summary>
    private int MemberSort(Transform inA, Transform inB)
    {
        UI_Btn_PackMember a = inA.GetComponent<UI_Btn_PackMember>();
        UI_Btn_PackMember b = inB.GetComponent<UI_Btn_PackMember>();

        int ret = 0;
        if (a != null && b != null)
        {
            if (a.memberInfo.online != b.memberInfo.online)
            {
                if (a.memberInfo.online)
                {
                    ret = -1;
                }
                else
                {
                    ret = 1;
                }
            }
            else
            {
                ret = string.Compare(a.memberInfo.displayName, b.memberInfo.displayName);
            }
                
        }

        return ret;
    }

    private void TableMembersSort()
    {
        // Online first, then alphabetical order.
        packInfo.tableMembers.sorting = UITable.Sorting.Custom;
        // The sort is applied when the table next repositions, which repositionNow requests.
        packInfo.tableMembers.onCustomSort = MemberSort;
        packInfo.tableMembers.repositionNow = true;
    }

    void SetupPackInvites()
    {
        // Scene rows and the tracked list are cleared together before the rebuild.
        SharedUtils.DestroyChildren(packInfo.tableInvites.transform);
        _packInvites.Clear();

        // We are in a pack, add all outgoing invites and join requests
        if (PackManager.inPack)
        {
            // Only admins see the pack's outgoing invites and incoming requests; for anyone else
            // the list stays empty and the count is not updated here.
            bool inPackAdmin = UserInfo.Me.User.packMemberInfo != null && UserInfo.Me.User.packMemberInfo.IsAdmin();
            if (inPackAdmin)
            {
                if (PackManager.myPackInfo.joinRequests.Values.Count > 0)
                {
                    foreach (PackJoinRequestInfo info in PackManager.myPackInfo.joinRequests.Values)
                    {
                        if (info.IsInvite)
                        {
                            AddPackInvite(info, UI_Btn_PackActiveInvite.InviteMode.OUTGOING_INVITE, false);
                        }
                        else
                        {
                            AddPackInvite(info, UI_Btn_PackActiveInvite.InviteMode.INCOMING_JOIN_REQUEST, false);
                        }
                    }
                }

                UpdateInviteCount();
            }
        }
        else
        {
            // Populate incoming pack invites.
            foreach (PackJoinRequestInfo info in UserInfo.Me.MyPackInvites.Values)
            {
                // Outside a pack the list shows the invites this player has received, plus the
                // outgoing join request banner.
                AddPackInvite(info, UI_Btn_PackActiveInvite.InviteMode.INCOMING_INVITE, false);
            }

            UpdateOutgoingJoinRequest();
        }
        // One relayout after all the rows are in, since they were added with isSingle false.
        RefreshView(true);
    }

    /// <summary>
    /// 
    /// Member invites, both incoming and pending within a pack.
    /// 
    /// </summary>
    void AddPackInvite(PackJoinRequestInfo inInvite, UI_Btn_PackActiveInvite.InviteMode mode, bool isSingle)
    {
        Debug.Log("AddPackInvite: " + inInvite.packId);
        UITable table;
        GameObject prefab;

        // In a pack the invites table is used and outside one the no-pack table is used, with the
        // packInfo invite prefab in both cases.
        if (PackManager.inPack)
        {
            table = packInfo.tableInvites;
            prefab = packInfo.invitePrefab;

            // We already have this request, pop the old one
            UI_Btn_PackActiveInvite tryInvite = _packInvites.Find((UI_Btn_PackActiveInvite x) => { return x.requestInfo.username == inInvite.username; });
            if(tryInvite)
            {
                RemovePackInvite(inInvite.username);
            }
        }
        else
        {
            table = packNone.table;
            prefab = packInfo.invitePrefab;

            // We already have this request, pop the old one
            UI_Btn_PackActiveInvite tryInvite = _packInvites.Find((UI_Btn_PackActiveInvite x) => { return x.requestInfo.packId == inInvite.packId; });
            if (tryInvite)
            {
                RemovePackInvite(inInvite.otherUsername);
            }
        }

        Transform inParent = table.transform;

        // Incoming rows go to index 0. Outgoing rows go before the first existing outgoing row or
        // the first child without an invite component, so they land after the leading incoming
        // rows. Children [incoming, incoming, outgoing] put a new outgoing row at index 2; with no
        // stopping child it goes at the end.
        int siblingIndex = 0;

        // Pack invites have to go last. Put them after out going

        if (mode == UI_Btn_PackActiveInvite.InviteMode.OUTGOING_JOIN_REQUEST || mode == UI_Btn_PackActiveInvite.InviteMode.OUTGOING_INVITE)
        {
            int i = 0;
            for (; i < inParent.childCount; i++)
            {
                Transform child = inParent.GetChild(i);

                UI_Btn_PackActiveInvite invite = child.GetComponent<UI_Btn_PackActiveInvite>();

                if (invite == null)
                {
                    break;
                }
                else if (invite.Mode == UI_Btn_PackActiveInvite.InviteMode.OUTGOING_JOIN_REQUEST || invite.Mode == UI_Btn_PackActiveInvite.InviteMode.OUTGOING_INVITE)
                {
                    break;
                }
            }

            siblingIndex = i;
        }        

        GameObject newRow = (GameObject)SharedUtils.Instance(prefab);

        // With no parent table the instantiated row is destroyed.
        if (inParent == null)
        {
            Destroy(newRow);
            return;
        }
        
        newRow.transform.parent = inParent;
        newRow.transform.localPosition = Vector3.zero;
        newRow.transform.localScale = prefab.transform.localScale;
        newRow.transform.SetSiblingIndex(siblingIndex);

        UI_Btn_PackActiveInvite comp = newRow.GetComponent<UI_Btn_PackActiveInvite>();
        // Rows without the component are destroyed and not tracked.
        if (comp != null)
        {
            comp.Setup(inInvite, mode);
            _packInvites.Add(comp);
        }
        else
        {
            Destroy(newRow);
        }

        if (isSingle)
        {
            RefreshView(true);
        }

        UpdateInviteCount();
    }

    public void RemovePackInvite(string username)
    {
        // Matches by the request's username; with no match only the count is refreshed.
        UI_Btn_PackActiveInvite invite = _packInvites.Find((UI_Btn_PackActiveInvite x) => { return x.requestInfo.username == username; });
        
        if (invite)
        {
            RemovePackInvite(invite);
        }

        UpdateInviteCount();
    }

    public void RemovePackInvite(int packId)
    {
        // Matches by packId, for removals that arrive by pack rather than by user.
        UI_Btn_PackActiveInvite invite = _packInvites.Find((UI_Btn_PackActiveInvite x) => { return x.requestInfo.packId == packId; });
        
        if (invite)
        {
            RemovePackInvite(invite);
        }

        UpdateInviteCount();
    }

    /// <summary>
    /// Destroys the row and drops it from the tracked list together so both stay in step, then
    /// relays the current tab.
    /// </summary>
    public void RemovePackInvite(UI_Btn_PackActiveInvite invite)
    {
        Destroy(invite.gameObject);
        _packInvites.Remove(invite);

        RefreshView(true);
    }

    public void UpdateRoles()
    {
        // Each row refreshes its own role display; no rows are added or removed.
        foreach (var member in _packMembersInfo)
        {
            member.UpdateRole();
        }
    }

    public void RemovePackMember(string username)
    {
        // Unknown usernames are ignored.
        UI_Btn_PackMember member = _packMembersInfo.Find((x) => { return x.memberInfo.username == username; });

        if(member == null)
        {
            return;
        }

        Destroy(member.gameObject);
        _packMembersInfo.Remove(member);

        // Relays without a scroll reset, then resorts the remaining members.
        RefreshView(false);
        TableMembersSort();
    }
    public void BtnClicked_PackInfo()
    {
        if (!PackManager.inPack)
        {
            return;
        }
        _desiredTab = ETab.PACKINFO;
    }
    public void BtnClicked_ShowInvites()
    {
        // Each press flips between rebuilding all the invite rows and destroying them.
        _showInvites = !_showInvites;
        
        if (_showInvites)
        {
            SetupPackInvites();
        }
        else
        {
            foreach (UI_Btn_PackActiveInvite invite in _packInvites)
            {
                Destroy(invite.gameObject);
            }
            _packInvites.Clear();
        }
    }

    private void OpenPackInfoTab()
    {
        // Invites are built at once, while members are built by a coroutine that waits for the
        // member request to finish.
        SetupPackInvites();

        StartCoroutine(SetupPackMembers());

        if (alertInfo != null)
        {
            alertInfo.ClearNotifications();
        }
    }

    private void UpdateInviteCount()
    {
        // Outside a pack there is no request count to show.
        if (!PackManager.inPack)
        {
            return;
        }

        // Counts every joinRequests entry, invites and join requests alike.
        int count = PackManager.myPackInfo.joinRequests.Values.Count;
        bool hasRequests = (count > 0);

        SharedUtils.SetActiveUI(packInfo.groupRequests, hasRequests);

        // The outer table is relaid because the requests group may have appeared or gone.
        packInfo.tableAll.repositionNow = true;

        if (!hasRequests)
        {
            return;
        }

        // Two-digit padding: 7 shows as 07, 12 as 12 and 120 as 120.
        packInfo.labelRequestCount.text = count.ToString("00");

        if (packInfo.showRequestsToJoin)
        {
            // Re-expanding resizes the background to the current number of tracked invite rows.
            ExpandRequestList(true);
        }
    }

    public void BtnClicked_RequestToJoin()
    {
        packInfo.showRequestsToJoin = !packInfo.showRequestsToJoin;
        ExpandRequestList(packInfo.showRequestsToJoin);
    }

    private void ExpandRequestList(bool inValue, bool forceClose = false)
    {
        packInfo.tableInvites.repositionNow = true;
        // -1 means nothing has been captured yet; the first call stores the resting height and y,
        // and every later size is measured from them.
        if (_widgetRequestsBGStartH == -1)
        {
            _widgetRequestsBGStartH = packInfo.widgetInviteBG.height;
            _tableMembersStartY = packInfo.tableMembers.transform.localPosition.y;
        }

        const int WidgetRequestListTotal = 105;

        // For example, 3 tracked invites give 3 * 105 = 315, so the background grows by 315 and
        // the members table moves 315 lower.
        float moveSize = _packInvites.Count * WidgetRequestListTotal;

        // Running tweens are killed first, so quick toggles do not leave an opening tween and a
        // closing tween working against each other.
        packInfo.widgetInviteBG.DOKill();
        packInfo.tableMembers.transform.DOKill();

        if (inValue)
        {
            // The invites table is shown only once the background has finished growing.
            DOTween.To(() => { return packInfo.widgetInviteBG.height; }, (x) => { packInfo.widgetInviteBG.height = x; }, Mathf.RoundToInt(_widgetRequestsBGStartH + moveSize), 0.25f).
                SetEase(Ease.InOutCubic).OnComplete(OnRequestListOpened);

            packInfo.tableMembers.transform.DOLocalMoveY(_tableMembersStartY - moveSize, 0.25f).
                    SetEase(Ease.InOutCubic);
        }
        else
        {
            // On close the invites table is hidden at once, before the background shrinks.
            SharedUtils.SetActiveUI(packInfo.tableInvites.gameObject, false);

            DOTween.To(() => { return packInfo.widgetInviteBG.height; }, (x) => { packInfo.widgetInviteBG.height = x; }, Mathf.RoundToInt(_widgetRequestsBGStartH), 0.25f).
                SetEase(Ease.InOutCubic).OnComplete(OnRequestListClosed);
            
            packInfo.tableMembers.transform.DOLocalMoveY(_tableMembersStartY, 0.25f).
                    SetEase(Ease.InOutCubic);
        }
    }

    private void OnRequestListOpened()
    {
        SharedUtils.SetActiveUI(packInfo.tableInvites.gameObject, true);
    }

    private void OnRequestListClosed()
    {
        SharedUtils.SetActiveUI(packInfo.tableInvites.gameObject, false);
    }

    private void UpdateRequestUI()
    {
        SharedUtils.SetActiveUI(packInfo.groupRequestsShown, packInfo.showRequestsToJoin);
        SharedUtils.SetActiveUI(packInfo.groupRequestsNotShown, !packInfo.showRequestsToJoin);        
    }

    public void BtnClicked_LockPack()
    {
        // Only sends the request; the lock buttons swap when the packLock message reaches
        // OnFeedLock.
        PackXtHandler.RequestLockPack(true);
    }

    public void BtnClicked_UnlockPack()
    {
        PackXtHandler.RequestLockPack(false);
    }

    public void BtnClicked_Invite()
    {
        PackUtils.InviteBuddies(PackManager.myPackInfo);
    }

    public void BtnClicked_SearchPacks()
    {
        UI_HUD.instance.Loading(true);
        AJPWWindowManager.OpenWindow<UI_Window_PackSearch>("UI_Window_PackSearch", (UI_Window_PackSearch window) =>
        {
            window.Setup(PackAlpha.ANY);
        });
    }

    public void BtnClicked_LeavePack()
    {
        PackManager.LeavePack();
    } 

    public void BtnClicked_DisbandPack()
    {
        PackManager.DisbandPack();
    }

    public void BtnClicked_EditCrest()
    {
        PackManager.EditCrest();
    }

    public void BtnClicked_EditName()
    {
        PackManager myPackMan = SingletonManagerBase<PackManager>.instance;

        // Pack info is fetched by the player's pack id, and the rename window gets the callback's
        // result rather than PackManager.myPackInfo.
        myPackMan.GetPackInfo(UserInfo.Me.User.packMemberInfo.packId, delegate(PackInfo packInfoCallback)
        {
            PackManager.OpenPackRename(packInfoCallback);
        });
    }

    

    public void BtnClicked_ViewPackCertificate()
    {
        UI_Window_PackCertificate.OpenWindow(PackManager.myPackInfo, true);
    }

    public void BtnClicked_PackSettings()
    {
        if (!PackManager.inPack)
        {
            return;
        }
        
        _desiredTab = ETab.PACKSETTINGS;
    }    

    private void OpenPackSettingsTab()
    {
        int pendingRequestCount = -1;

        if (UserInfo.Me.User.packMemberInfo != null && (UserInfo.Me.User.packMemberInfo.role == PackRole.OWNER ||
            UserInfo.Me.User.packMemberInfo.role == PackRole.LEADER))
        {
            if (PackManager.myPackInfo.joinRequests != null && PackManager.myPackInfo.joinRequests.Count > 0)
            {
                pendingRequestCount = PackManager.myPackInfo.joinRequests.Count;
            }
        }

        // Name, allegiance and lock buttons are filled from PackManager.myPackInfo each time the
        // tab opens; after that the lock buttons follow OnFeedLock.
        packSettings.labelPackName.text = PackManager.myPackInfo.NameForDisplay;
        PackUtils.SetAllegianceName(PackManager.myPackInfo.packAllegiance, packSettings.labelPackAllegiance);

        SharedUtils.SetActiveUI(packSettings.lockPackButton, !PackManager.myPackInfo.locked);
        SharedUtils.SetActiveUI(packSettings.unlockPackButton, PackManager.myPackInfo.locked);

        CheckPackMemberCount();
    }
    
    private UI_Btn_PackMember InstancePackMember(PackMemberInfo inInfo, Transform inParent)
    {
        // Returns null on missing input or tab data, which AddPackMember treats as nothing to
        // track.
        if (inInfo == null || inParent == null || packInfo == null)
        {
            return null;
        }
        
        UI_Btn_PackMember newMember = (UI_Btn_PackMember)SharedUtils.Instance(packInfo.memberPrefab);

        newMember.transform.parent = inParent;
        newMember.transform.localScale = packInfo.memberPrefab.transform.localScale;
        newMember.transform.localPosition = Vector3.zero;

        newMember.Setup(inInfo);
        
        // If the parent was not set, the new row is destroyed and null is returned.
        if(newMember.transform.parent == null)
        {
            Destroy(newMember.gameObject);
            return null;
        }

        return newMember;
    }

    private void SettingsPackMembers(ICollection<PackMemberInfo> inPackMembersInfos)
    {
        // Resets the scroll before and after requesting a reposition of the settings table.
        packSettings.scrollview.ResetPosition();
        packSettings.table.repositionNow = true;
        packSettings.scrollview.ResetPosition();
    }  

    private bool PopupDifferentLanguage()
    {
        // On a mismatch between pack and account language, queues a popup with the pack's language
        // name formatted into the title and returns true, so callers redirect to settings or stop.
        if (PackManager.myPackInfo.language != UserInfo.Me.AccountLanguageId)
        {
            string packLanguage = LanguageIDUtil.GetLanguageString( PackManager.myPackInfo.language);
            string title = LocalizationChartData.GetString("45191");
            string message = LocalizationChartData.GetString("45192");

            title = string.Format(title, packLanguage);

            AJPWWindowManager.QueuePopupOK(title, message);

            return true;
        }
        return false;
    }

    #endregion

    // Start tab locking, etc. Also chat timer.
    public override void MUpdate()
    {
        base.MUpdate();
        
        // Visible name stuff.
        if (PackManager.myPackInfo != null)
        {
            // Polled every frame, so changes in moderation state show without any message.
            SharedUtils.SetActiveUI(packSettings.groupPendingNameModeration, PackManager.myPackInfo.NamePendingApproval);
            SharedUtils.SetActiveUI(packSettings.groupNameRejected, PackManager.myPackInfo.NeedsNewName);
        }

        // Deal with packs enabled/no pack paradoxical errors.
        SharedUtils.SetActiveUI(grpOnOff, PackManager.packsEnabled);
        SharedUtils.SetActiveUI(grpNoPack, !PackManager.inPack);
        SharedUtils.SetActiveUI(grpPack, PackManager.inPack);

        if (PackManager.inPack)
        {
            // Pack under construction!
            if (PackManager.PopupPacksUnderConstruction())
            {
                // This returns from MUpdate entirely, so tab handling and VerifyChat are skipped
                // for that frame.
                return;
            }

            // Go to the chat tab if nothing else
            if (_desiredTab == ETab.NONE)
            {
                _desiredTab = ETab.PACKCHAT;
            }

            // Update the actives.
            SharedUtils.SetActiveUI(packInfo.groupTabUnselected, !(_desiredTab == ETab.PACKINFO));
            SharedUtils.SetActiveUI(packChat.groupTabUnselected, !(_desiredTab == ETab.PACKCHAT));
            SharedUtils.SetActiveUI(packSettings.groupTabUnselected, !(_desiredTab == ETab.PACKSETTINGS));

            SharedUtils.SetActiveUI(packChat.groupHideoutIcon, !packChat.hideoutAlert.group.activeSelf);

            // Show greyout for pack name if it needs approval or had to be rejected
            SharedUtils.SetActiveUI(packChat.groupNamePending, PackManager.myPackInfo.NamePendingApproval);

            // If we're the only pack member, we can disband, otherwise we can leave.
            bool isOnlyMember = PackManager.myPackInfo.MemberCount <= 1;
            // A MemberCount of 1 or less shows disband; 2 or more shows leave.
            SharedUtils.SetActiveUI(packSettings.groupLeave, !isOnlyMember);
            SharedUtils.SetActiveUI(packSettings.groupDisband, isOnlyMember);

            // if we are switching tabs.
            if (_currentTab != _desiredTab)
            {
                // Warn on Language.
                if (_desiredTab != ETab.PACKSETTINGS && PopupDifferentLanguage())
                {
                    // A language mismatch sends any other tab to settings, and the popup repeats
                    // on every such attempt.
                    _desiredTab = ETab.PACKSETTINGS;
                }
                
                // Setup the destination tab.
                if (_desiredTab == ETab.PACKCHAT)
                {
                    // Each tab's setup runs once per switch, because _currentTab is updated below.
                    OpenPackChatTab();
                }
                else if (_desiredTab == ETab.PACKINFO)
                {
                    OpenPackInfoTab();
                }
                else if (_desiredTab == ETab.PACKSETTINGS)
                {
                    OpenPackSettingsTab();
                }

                // Show the desired tab.
                SharedUtils.SetActiveUI(grpPackChat, _desiredTab == ETab.PACKCHAT);
                SharedUtils.SetActiveUI(grpPackInfo, _desiredTab == ETab.PACKINFO);
                SharedUtils.SetActiveUI(grpPackSettings, _desiredTab == ETab.PACKSETTINGS);

                CoreSharedUtils.ClearAssets(true);

                // Set last, so the next frame sees no difference until a button changes
                // _desiredTab again.
                _currentTab = _desiredTab;
            }

            // Shrink the inactive tabs and reset scale for the active tab.
            Vector3 vInActive = new Vector3(0.8f, 0.8f, 0.8f);
            // All tabs are set to 0.8 scale every frame and the current tab is reset to 1 right
            // after, so only _currentTab shows at full size.
            packChat.group.transform.localScale = vInActive;
            packInfo.group.transform.localScale = vInActive;
            packSettings.group.transform.localScale = vInActive;

            switch(_currentTab)
            {
                case ETab.PACKCHAT:
                    packChat.group.transform.localScale = Vector3.one;
                    break;
                case ETab.PACKINFO:
                    packInfo.group.transform.localScale = Vector3.one;
                    break;
                case ETab.PACKSETTINGS:
                    packSettings.group.transform.localScale = Vector3.one;
                    break;
            }
        }
        
        // Runs every frame, also outside a pack, unless the under-construction return above was
        // taken.
        VerifyChat();
    }

    void VerifyChat()
    {
        // Until the chart definition is found, the values stay -1 and the method returns every
        // frame, so chat is never squelched.
        if (_chatSquelchTime == -1 || _chatsSquelchSentMax == -1)
        {
            var chatInfo = ChartDataObject<GlobalDef, GlobalChartData>.GetDefWithDefID("45930", true);

            if (chatInfo != null)
            {
                _chatSquelchTime = chatInfo.floatValue;
                // The timer starts full, one whole period before the first decrement.
                _chatSquelchTimer = _chatSquelchTime;
                _chatsSquelchSentMax = chatInfo.intValue;
            }

            return;
        }

        // Count down from x to be sent chats down to zero.
        if (_chatsSquelchSent >= 0)
        {
            // With a 10 s period and a max of 3, the third send within a period sets squelched;
            // when the 10 s pass, the count drops to 2 and the next frame lifts the squelch.
            _chatSquelched = _chatsSquelchSent >= _chatsSquelchSentMax;

            if (_chatSquelchTimer > 0.0f)
            {
                _chatSquelchTimer -= Time.deltaTime;

                if (_chatSquelchTimer <= 0.0f)
                {
                    // The count drops every period even from zero, and at -1 the countdown stops
                    // until a send brings the count back to 0.
                    --_chatsSquelchSent;
                    _chatSquelchTimer = _chatSquelchTime;
                }
            }
        }
        // reset
        else
        {
            // Below zero the timer is held full and the squelch is cleared.
            _chatSquelchTimer = _chatSquelchTime;
            _chatSquelched = false;
        }
    }

    public void RefreshView(bool inResetScroll = true)
    {    	
        // The table is chosen by _desiredTab, not _currentTab, so during a switch the destination
        // tab is relaid.
        if (!PackManager.inPack)
        {
            RefreshView(packNone.table, packNone.scrollview, inResetScroll);
            return;
        }

        switch (_desiredTab)
        {
            case ETab.PACKCHAT:
                RefreshView(packChat.table, packChat.scrollview, inResetScroll);
                break;
            case ETab.PACKINFO:
                RefreshView(packInfo.tableAll, packInfo.scrollview, inResetScroll);
                break;
            case ETab.PACKSETTINGS:
                RefreshView(packSettings.table, packSettings.scrollview, inResetScroll);
                break;
            case ETab.NONE:
                RefreshView(packNone.table, packNone.scrollview, inResetScroll);
                break;
        }
    }

    // Toggle everything on and off real quick.
    public void RefreshView(UITable table, UIScrollView scrollview, bool resetScrollview = true)
    {
        // Optional immediate scroll reset; OnTableReposition repeats it after the reposition when
        // the flag is set.
        if (resetScrollview)
        {
            scrollview.ResetPosition();
        }
        
        _tableToRepo = table;
        _scrollViewToRepo = scrollview;
        _resetScroll = resetScrollview;

        // The table is switched off now and back on three yields later, then subscribed and asked
        // to reposition. The delayed action reads the shared fields, so it acts on whatever table
        // the latest call stored.
        SharedUtils.SetActiveUI(_tableToRepo, false);
        MonoBehaviorExt.DoAfterThreeYields(LCR.instance, () =>
        {
            SharedUtils.SetActiveUI(_tableToRepo, true);
        	_tableToRepo.onReposition += OnTableReposition;
            _tableToRepo.repositionNow = true;            
        });
    }

    /// <summary>
    /// One-shot handler that unsubscribes on its first call, so each RefreshView gets a single
    /// callback.
    /// </summary>
    private void OnTableReposition()
    {
        if (_resetScroll)
        {
            _scrollViewToRepo.ResetPosition();
        }
        
        _tableToRepo.onReposition -= OnTableReposition;
        
        // A second reposition three yields later. The info tab's member table is resorted, and the
        // no-pack scroll view is reset again.
        MonoBehaviorExt.DoAfterThreeYields(LCR.instance, () =>
        {
            _tableToRepo.repositionNow = true;

            if (_tableToRepo == packInfo.tableAll)
            {
                TableMembersSort();
            }

            if (_tableToRepo == packNone.table)
            {
                packNone.scrollview.ResetPosition();
            }
        });
    }
}
