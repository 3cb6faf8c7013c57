/*
 * Drives a window that shows another player's profile card. The card shows their avatar in a
 * render texture, level, names, online state, last login, current location, language flag and
 * pack, with buttons to add or remove a buddy, block, send a jag, visit the den, join their room,
 * trade and pick PVP games. Open records the name and calls SetupBuddyCard, which goes through
 * SetUserInfo and DoAvatarGet until avatar data exists. SetUserInfo then sends den-lock,
 * buddy-room and trade-list requests, whose replies arrive through listeners added in OnOpen and
 * removed in OnClose. OnBuddyRoom turns the room string into room name, shard, node and language,
 * which feed CanTeleportTo, the location label and the flag. MUpdate polls every _timerDuration
 * seconds and keeps the location row and pack panel current each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DeInspektor.Attributes;
using MiniGames;
using UnityEngine;
using UnityEngine.Serialization;
using FENSANOR.NGUI;

/// <summary>
/// Uses the AJPWWindow lifecycle hooks MAwake, OnOpen, MUpdate, MOnDisable, OnClose,
/// OnCloseComplete and MOnDestroy to set up and tear down the card.
/// </summary>
public class UI_BuddyCard : AJPWWindow
{
    /// <summary>
    /// Reference to the open card, set in OnOpen and cleared in OnClose and MOnDestroy; MUpdate's
    /// poll timer only counts down while it is non-null.
    /// </summary>
    public static UI_BuddyCard instance = null;

    /// <summary>
    /// Root object switched by ToggleVisibility; the MUpdate poll timer is paused while it is
    /// inactive.
    /// </summary>
    public GameObject groupOnOff;

    /// <summary>
    /// Shows _buddyDisplayName, the display form of the user name set by UpdateUserName.
    /// </summary>
    [SerializeField] private UILabel _userName;
    /// <summary>
    /// Shows the avatar's localized name once avatar data is present, and is emptied while
    /// DoAvatarGet waits.
    /// </summary>
    [SerializeField] private UILabel _avatarName;
    [SerializeField] private UISprite _avatarNameBG;
    [SerializeField] private GameObject _addBuddyIcon;
    [SerializeField] private GameObject _deleteBuddyIcon;
    /// <summary>
    /// Holds the buddy's language flag, set by UpdateFlagIcon only when that language differs from
    /// the local account language.
    /// </summary>
    [SerializeField] private UITexture _flagIcon;
    public UILabel labelLevel;
    public UI_SpinWithMouse spinScript;
    public UI_SpinWithMouse spinScriptPet;
    public UIButton buttonJoinRoom;
    public UIButton buttonVisitDen;
    public UIButton buttonAddBuddy;
    public UIButton buttonOpenTradeList;
    public UIButton buttonOpenPVPGameList;
    public GameObject groupIsBlocked;
    public GameObject groupIsNotBlocked;
    public GameObject groupRenderTextOff;
    public GameObject groupVisitDenLocked;
    public UITexture renderTexture;
    public UITexture textureBG;
    public bool otherAvatarShown;
    public GameObject groupCantJag;
    public GameObject groupIsGuest;
    public GameObject groupAddButtonGuest_NotMe;
    public GameObject groupAvatarLoading;

    public CoreAudioSource pvpOptionsOpenSound;

    /// <summary>
    /// Set from userInfo.CurrentAvInfo in SetUserInfo; while it is null RequestTradeList sends
    /// nothing and the trade and PVP buttons stay disabled.
    /// </summary>
    public ActorInfo avatarInfo { get; private set; }
    public UserInfo userInfo { get; private set; }

    /// <summary>
    /// Non-null only while BuddyManager lists the shown user as a buddy; re-read by name in
    /// SetUserInfo and every MUpdate poll, and set or cleared by OnBuddyAdded and OnBuddyRemoved.
    /// </summary>
    public BuddyInfo BuddyInfo { get; private set; }

    public bool IsBuddy
    {
        get { return BuddyInfo != null; }
    }

    /// <summary>
    /// Read from BuddyManager in SetUserInfo and changed by the OnUserBlocked and OnUserUnblocked
    /// events; the confirm handlers only send the request.
    /// </summary>
    public bool IsBlocked { get; private set; }

    [Serializable]
    public class BuddyCardTradeList
    {
        public UIGrid grid;
        public UIScrollView scrollView;
        public UI_Trade_Item itemPrefab;
        public GameObject groupTradeListClose;
        public GameObject groupTradeListOpen;

        public bool tradeListOpen;

        public int tempNumberOfItems;

        public GameObject groupTradeLoading;
        public GameObject groupTradeList;
        public UIWidget[] tradeAnchoredObjects;
        public GameObject groupNoItems;
    }

    public BuddyCardTradeList tradeList;
    public GameObject groupCantTrade;


    [Serializable]
    public class BuddyCardGameList
    {
        public UIGrid grid;
        public UIScrollView scrollView;
        public UI_GameItem itemPrefab;
        public GameObject groupGameListClose;
        public GameObject groupGameListOpen;

        public bool gameListOpen;

        public int tempNumberOfItems;

        public GameObject groupTradeLoading; //Lets reuse this
        public GameObject groupGameList;

        public GameObject groupNoItems;
    }

    public BuddyCardGameList gameList;


    /// <summary>
    /// Stops RequestTradeList from sending a second request; cleared in OnOpen, in SetUserInfo and
    /// by OnTradeResponse so that a fresh list can be requested.
    /// </summary>
    private bool _requestedTradeList;

    /// <summary>
    /// Compares the node IP from the last buddy room reply with this client's server IP; a reply
    /// with no '@' part stores the local server IP, so this reads true.
    /// </summary>
    public bool IsOnMyServer
    {
        get
        {
            return _buddyNodeIP == NetworkManager.ServerIP;
        }
    }

    //Info
    private int _yearsSinceLastLogin;
    /// <summary>
    /// Parts of the time since the user's last login, filled by ParseAndSetLastLoginTimestamp and
    /// read by ConvertLastLoginTimeToString.
    /// </summary>
    private int _daysSinceLastLogin;
    private int _hoursSinceLastLogin;
    private int _minutesSinceLastLogin;
    public GameObject groupHide;
    public GameObject groupIsOnline;
    public GameObject groupIsOffline;
    public UILabel labelLastOnline;
    public UISprite spriteBG;

    /// <summary>
    /// Objects shown when the user is in a pack and when they are not; ToggleInPackGroups and
    /// ToggleNotInPackGroups hide both sets while packs are disabled.
    /// </summary>
    [Header("Packs")]
    public GameObject[] inPackGroups;
    public GameObject[] notInPackGroups;

    public UITexture packCrest;
    public GameObject groupInviteToPack;
    [FormerlySerializedAs("packJoinButton")]
    public GameObject packDetailsButton;

    /// <summary>
    /// Pack of the shown user, taken from the avatar get reply or the pack members reply; 0 means
    /// no pack, and MUpdate calls UpdatePackInfo every frame while it is non-zero.
    /// </summary>
    private int _packId;
    private LanguageId _packLanguage;
    private int _packLevel;
    private PackCrestInfo _packCrestInfo;
    private PackInfo _packInfo;
    /// <summary>
    /// Used only to build the hideout name in OnBuddyRoom when the reply has no room display name.
    /// </summary>
    private string _packOwnerUsername;
    private UserNameStatus _packOwnerUsernameStatus;

    [Space]
    public CurrentLocation currentLoc;

    [Serializable]
    public struct CurrentLocation
    {
        public GameObject groupCurrentLocation;
        public UILabel label;
        public GameObject groupLoading;
    }

    private bool _lastFrameOtherAvatarShown;

    /// <summary>
    /// The timer counts down only while the card is open and visible. When it expires it re-reads
    /// BuddyInfo by name and then either asks for an online buddy's room or recomputes the
    /// last-login text. With _timerDuration 5, a card set up at t=0 polls at about t=5, 10 and 15.
    /// If userInfo is still null at expiry, the timer stays negative and polling stops until
    /// SetupBuddyCard resets it.
    /// </summary>
    public override void MUpdate()
    {
        base.MUpdate();

        if (instance != null && groupOnOff.activeSelf && _timer >= 0f)
        {
            _timer -= Time.deltaTime;

            if (_timer < 0f)
            {
                if (userInfo != null)
                {
                    _timer = _timerDuration;
                
                    // Re-read on each poll so that IsBuddy follows BuddyManager's current list;
                    // non-buddies only reset the timer.
                    BuddyInfo = BuddyManager.instance.GetBuddyByUserName(_buddyUsername);

                    if (IsBuddy == true)
                    {
                        if (BuddyInfo.IsOnline == true)
                        {
                            //Buddy is online: request room of buddy.
                            BuddyXtHandler.RequestBuddyRoom(_buddyUsername);
                        }
                        else
                        {
                            ParseAndSetLastLoginTimestamp();
                        }
                    }
                }
            }
        }

        // Evaluated every frame, so the row follows nearby-player and current-room changes as well
        // as buddy state.
        SharedUtils.SetActiveUI(currentLoc.groupCurrentLocation, CanTeleportTo);

        // Refreshed every frame for users in a pack, so the invite and details buttons follow
        // changes in the local player's own pack state.
        if (_packId != 0)
            UpdatePackInfo();

    }

    /// <summary>
    /// On phones the game grid is three columns wide with 250 by 280 cells; other platforms keep
    /// the serialized layout.
    /// </summary>
    public override void MAwake()
    {
        base.MAwake();

        if (PlatformManager.instance.IsPhone())
        {
            gameList.grid.cellWidth = 250f;
            gameList.grid.cellHeight = 280f;
            gameList.grid.maxPerLine = 3;
        }
    }
    

    /// <summary>
    /// Clears both statics so that nothing refers to a destroyed window or keeps the last opened
    /// name.
    /// </summary>
    public override void MOnDestroy()
    {
        base.MOnDestroy();

        instance = null;
        lastUserName = string.Empty;
    }

    /// <summary>
    /// Name most recently passed to Open, stored inside the open callback and emptied in
    /// MOnDestroy.
    /// </summary>
    public static string lastUserName;

    /// <summary>
    /// The card is set up only in the window manager's callback, which records the name and then
    /// calls SetupBuddyCard on the window it supplies.
    /// </summary>
    public static void Open(string inToUserName)
    {
        AJPWWindowManager.OpenWindow<UI_BuddyCard>("UI_Window_BuddyCard", inWindow =>
        {
            lastUserName = inToUserName;

            inWindow.SetupBuddyCard(inToUserName);
        });
    }

    /// <summary>
    /// Registers the event listeners, publishes instance and resets the room state that OnBuddyRoom
    /// fills. This keeps a reopened card from using the previous user's room, shard, node IP or
    /// language. Until a new reply arrives, language checks compare against English.
    /// </summary>
    protected override void OnOpen()
    {
        base.OnOpen();

        SubscribeToEvents();

        instance = this;

        //Reset member vars.
        _buddyRoomNameWithNodeAndShard = string.Empty;
        _buddyRoomName = string.Empty;
        _buddyNodeIP = string.Empty;
        _buddyRoomLevelDef = null;
        _language = LanguageId.English;
        _isValidRoomName = false;
        renderTexture.mainTexture = null;
        // The avatar image is the render texture that UI_BuddyViewer draws the buddy-card avatar
        // into.
        renderTexture.mainTexture = UI_BuddyViewer.instance.renderTextureBuddyCard;

        SetupAvatarViewer(true);
        _requestedTradeList = false;

        // The analytics event is sent only when the manager exists, so the card also works without
        // it.
        if (SingletonManagerBase<AnalyticsManager>.instance != null)
        {
            AnalyticsDef analyticsDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17472");
            SingletonManagerBase<AnalyticsManager>.instance.AJEvent(analyticsDef);
        }
    }
    
    //Loads up the buddy card
    public void SetupBuddyCard(string inUserName)
    {
        // Restarts polling and treats the den as locked behind a loading overlay. The den lock
        // reply or SkipDenLockGet clears the lock, and DisableAvatarLoading hides the overlay.
        _timer = _timerDuration;
        
        // Lets UpdatePackInfo request this user's pack member list once for the new card.
        _requestedPackMemberInfo = false;
        
        _denLocked = true;
        SharedUtils.SetActiveUI(groupVisitDenLocked, _denLocked);
        buttonVisitDen.enabled = !_denLocked;
        SharedUtils.SetActiveUI(groupAvatarLoading, true);

        EnableAddBuddyButton(true);
        
        // An open game list is closed because its items were set up with the previous user's
        // UserInfo.
        if (gameList.gameListOpen)
        {
            ToggleGameList();
        }
        
        // This local shadows the userInfo property. A cached user is passed with inForceUpdate
        // true, so SetUserInfo still sends an avatar get, and an unknown name goes straight to the
        // request.
        UserInfo userInfo = UserInfo.GetByUserName(inUserName);

        if (userInfo != null)
        {
            //make sure that the userInfo is up to date?
            SetUserInfo(userInfo, true);
        }
        else
        {
            DoAvatarGet(inUserName);
        }
    }

    /// <summary>
    /// Fills the card for inUser, which must not be null because its level is read first. When
    /// avatar data is missing or inForceUpdate is set, it shows only level and name, marks the user
    /// offline and calls DoAvatarGet, whose reply calls back here without the flag. Otherwise it
    /// renders the avatar, sends the den-lock and buddy-room requests and refreshes every dependent
    /// control.
    /// </summary>
    public void SetUserInfo(UserInfo inUser, bool inForceUpdate = false)
    {
        userInfo = inUser;
        
        labelLevel.text = inUser.level.ToString();
        
        // Sets _buddyUsername, which the BuddyInfo lookup below and every request in this method
        // use, so it has to run first.
        UpdateUserName();

        BuddyInfo = BuddyManager.instance.GetBuddyByUserName(_buddyUsername);

        if (userInfo != null)
        {
            avatarInfo = userInfo.CurrentAvInfo;
        }

        if (avatarInfo == null || !avatarInfo.HasData || inForceUpdate)
        {
            DoAvatarGet(_buddyUsername);

            // Offline until a buddy room reply arrives; UpdateOnlineOffline also hides the
            // location spinner.
            IsOnline = false;
            UpdateOnlineOffline();
        }
        else
        {
            UI_BuddyViewer.instance.Refresh(avatarInfo, false, false, false, DeviceQualityLevel.High, DeviceQualityLevel.High, UI_BuddyViewer.SpawnedPlayerTransform.buddyCard);

            // The spin control rotates the avatar that the Refresh call above spawned.
            spinScript.target = UI_BuddyViewer.instance.spawnedBuddyCardAvatar.transform;
            
            _avatarName.text = avatarInfo.LocalizedName;

            // The pet spinner shows only when the user has a current pet, and its target is
            // UI_AvatarViewer's card pet parent.
            bool petIsActive = avatarInfo.userInfo.CurrentPetInfo != null;
            
            if (petIsActive)
            {
                //Check if they have a unlocked pet that is selected, if so, provide rotate function
                spinScriptPet.target = UI_AvatarViewer.instance.petParentCard.transform;
            }
            
            SharedUtils.SetActiveUI(spinScriptPet.gameObject, petIsActive);

            if (IsBuddy == true)
            {
                // Den always unlocked for buddies
                SkipDenLockGet();
            }
            else
            {
                // Check if den is locked for non-buddies
                DenXtHandler.RequestDenLockGet(avatarInfo.userName);
            }

            // Sent for buddies and non-buddies alike; OnBuddyRoom uses the reply to set online
            // state, location, language and the join button.
            BuddyXtHandler.RequestBuddyRoom(_buddyUsername);

            IsBlocked = BuddyManager.instance.IsBlocked(_buddyUsername);

            UpdateUserName();
            UpdateTeleportToButton();
            UpdateBuddyAddOrRemoveButton();
            UpdateBlockButton();

            UpdateCanJag();
            UpdateCanTrade();
            UpdatePackInfo();

            // Cleared before RequestTradeList so that an open trade list is reloaded for this
            // user.
            _requestedTradeList = false;

            if (tradeList.tradeListOpen)
            {
                RequestTradeList();
            }

            // Removes trade items left from the previous user; BuildTradeList fills the grid again
            // when the reply arrives.
            foreach (Transform obj in tradeList.grid.transform)
            {
                Destroy(obj.gameObject);
            }

            ParseAndSetLastLoginTimestamp();

            SharedUtils.SetActiveUI(currentLoc.groupLoading, true);
            // A provisional online state from BuddyManager, so non-buddies count as offline until
            // OnBuddyRoom answers.
            IsOnline = BuddyInfo != null ? BuddyInfo.IsOnline : false;
            UpdateOnlineOffline();

            // Members and non-members take their background from different customizer entries. A
            // successful load also ends the loading overlay through DisableAvatarLoading.
            bool hasMemberMembership = avatarInfo.userInfo.isMember;

            if (hasMemberMembership)
            {
                StartCoroutine(SetBackground(hasMemberMembership, CustomizerData.ECustomizerType.CUSTOMIZER_MEMBER));
            }
            else
            {
                StartCoroutine(SetBackground(hasMemberMembership, CustomizerData.ECustomizerType.CUSTOMIZER));
            }

        }
    }

    private void DoAvatarGet(string inUserName)
    {
        // Clears the avatar name and re-anchors its background while the reply is awaited.
        AvatarXtHandler.RequestAvatarGet(inUserName, false);
        _avatarName.text = string.Empty;
        _avatarNameBG.ResetAndUpdateAnchors();

        // Both callbacks are declared before they are assigned so each one can remove the other.
        // Whichever of a "Network.ag" not for someone else or any "Network.v" arrives first
        // cancels both listeners, so only one of them is ever acted on.
        Action<FacilitatorVersionMessage> vCallback = null;
        Action<AvatarGetMessage> agCallback = null;

        agCallback = inMessage =>
        {
            // "Network.ag" replies can be for any user. A reply for someone else is ignored and
            // both listeners stay in place; a not-found reply names no one and ends the wait.
            if (inMessage.AvatarInfo != null && inMessage.AvatarInfo.userName != inUserName)
            {
                return;
            }

            // A not-found reply, one with a null AvatarInfo, reaches OnAvatarGet, which ignores
            // it, and the wait still ends below.
            OnAvatarGet(inMessage);

            CoreMessageManager.RemoveListener<AvatarGetMessage>("Network.ag", agCallback, string.Empty);
            CoreMessageManager.RemoveListener<FacilitatorVersionMessage>("Network.v", vCallback, string.Empty);
        };

        // On a 'Network.v' message, a draining server offers a yes/no popup to reconnect and
        // teleport; otherwise a plain popup is queued. The card closes in both cases.
        vCallback = inMessage =>
        {
            CoreMessageManager.RemoveListener<FacilitatorVersionMessage>("Network.v", vCallback, string.Empty);
            CoreMessageManager.RemoveListener<AvatarGetMessage>("Network.ag", agCallback, string.Empty);

            if (inMessage.IsDraining)
            {
                AJPWWindowManager.QueuePopupYesNo(LocalizationChartData.GetString("21125"), LocalizationChartData.GetString("21054"), button =>
                {
                    if (button == "btn_yes")
                    {
                        // Disconnects first, then turns on automatic login and asks RoomManager to
                        // teleport to a fixed level.
                        NetworkManager.Disconnect(DisconnectReason.Manual);

                        NetworkManager.AutoLogin = true;

                        SingletonManagerBase<RoomManager>.instance.TeleportToLevel("1470", false, true);
                    }
                }, LocalizationChartData.GetString("20491"), LocalizationChartData.GetString("17580"));
                Close();
            }
            else
            {
                AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("21124"));
                Close();
            }
        };

        // Both listeners are added only after both lambdas are assigned, so neither one can run
        // while the other is still null.
        CoreMessageManager.AddListener<AvatarGetMessage>("Network.ag", agCallback, string.Empty);
        CoreMessageManager.AddListener<FacilitatorVersionMessage>("Network.v", vCallback, string.Empty);
    }

    /// <summary>
    /// Stores the pack fields before SetUserInfo because SetUserInfo ends in UpdatePackInfo, which
    /// reads _packId and _packCrestInfo. A reply with no avatar changes nothing.
    /// </summary>
    private void OnAvatarGet(AvatarGetMessage inMsg)
    {
        if (inMsg.AvatarInfo != null)
        {
            _packId = inMsg.PackId;
            _packLanguage = inMsg.PackLanguage;
            _packCrestInfo = inMsg.PackCrestInfo;
            _packOwnerUsername = inMsg.PackOwnerUsername;
            _packOwnerUsernameStatus = inMsg.PackOwnerUsernameStatus;
            SetUserInfo(inMsg.AvatarInfo.userInfo);
        }
    }

    /// <summary>
    /// Loads the customizer data asset, takes the entry for the given type, resolves its buddy-card
    /// background bundle and applies the texture, then starts DisableAvatarLoading. Each load runs
    /// on GCR's coroutine host while this one waits. Missing data or a missing entry stops it early
    /// and leaves the overlay showing; a missing texture only skips the assignment.
    /// </summary>
    private IEnumerator SetBackground(bool inIsMember, CustomizerData.ECustomizerType inCustomizerType)
    {
        string customizerDataPath = "UI/CustomizerData";
        CustomizerData customizerData = null;

        yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<CustomizerData>(customizerDataPath, delegate (CustomizerData loadedAsset)
        {
            customizerData = loadedAsset;
        }, BundleLoadType.LoadAsset, BundleQueue.UI));

        if (customizerData == null)
        {
            yield break;
        }

        CustomizerData.CustomizerInfo customizerInfo = customizerData.GetCustomizerInfo(inCustomizerType);
        if (customizerInfo == null)
        {
            yield break;
        }

        BundleIDDef bundleIDDef = ChartDataObject<BundleIDDef, BundleIDChartData>.GetDefWithDefID(customizerInfo.buddyCardBGBundleID, true);
        Texture bg = null;

        yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<Texture>(bundleIDDef.path, delegate (Texture loadedAsset)
        {
            bg = loadedAsset;
        }, BundleLoadType.LoadAsset, BundleQueue.UI));

        if (bg != null)
        {
            textureBG.mainTexture = null;
            textureBG.mainTexture = bg;
        }

        StartCoroutine(DisableAvatarLoading());
    }

    /// <summary>
    /// Polls once a frame until UI_BuddyViewer exists and its buddy-card player has finished
    /// building accessories, then hides the loading overlay.
    /// </summary>
    private IEnumerator DisableAvatarLoading()
    {
                
        while (UI_BuddyViewer.instance == null || UI_BuddyViewer.instance.spawnedBuddyCardPlayer == null || UI_BuddyViewer.instance.spawnedBuddyCardPlayer.finishedBuildingAccessories == false)
        {
            yield return null;
        }

        SharedUtils.SetActiveUI(groupAvatarLoading, false);
        
    }

    /// <summary>
    /// When the window is disabled, it destroys the trade and game items and drops the render and
    /// flag textures; replies and toggles build the grids again later.
    /// </summary>
    public override void MOnDisable()
    {
        base.MOnDisable();

        SharedUtils.DestroyChildren(tradeList.grid.transform);
        SharedUtils.DestroyChildren(gameList.grid.transform);
        renderTexture.mainTexture = null;
        _flagIcon.mainTexture = null;
    }

    //Den is locked if the user is not a buddy, and the user is locked

    private void OnDenLockGet(DenLockGetMessage inMsg)
    {
        // Replies for other users are ignored, and lowering both names makes 'Name' match 'name'.
        // Because the result is ANDed with !IsBuddy, a buddy's den is never shown locked.
        if (_buddyUsername.ToLower() != inMsg.UserName.ToLower())
        {
            return;
        }

        _denLocked = inMsg.IsLocked && !IsBuddy;
        SharedUtils.SetActiveUI(groupVisitDenLocked, _denLocked);
        buttonVisitDen.enabled = !_denLocked;
    }

    /// <summary>
    /// Used for buddies instead of a den lock request; it sets the same state that an unlocked
    /// reply would.
    /// </summary>
    private void SkipDenLockGet()
    {
        _denLocked = false;
        SharedUtils.SetActiveUI(groupVisitDenLocked, false);
        buttonVisitDen.enabled = true;
    }

    /// <summary>
    /// Called from OnOpen. Each listener here has a matching RemoveListener in OnClose, so no
    /// handler runs on a closed card.
    /// </summary>
    private void SubscribeToEvents()
    {
        CoreMessageManager.AddListener("OnBuddyAdded", OnBuddyAdded, string.Empty);
        CoreMessageManager.AddListener("OnBuddyRemoved", OnBuddyRemoved, string.Empty);
        CoreMessageManager.AddListener("OnBuddyRenamed", OnBuddyRenamed, string.Empty);

        CoreMessageManager.AddListener("OnUserBlocked", OnUserBlocked, string.Empty);
        CoreMessageManager.AddListener("OnUserUnblocked", OnUserUnblocked, string.Empty);
        CoreMessageManager.AddListener("OnBlockedUserRenamed", OnBlockedUserRenamed, string.Empty);

        CoreMessageManager.AddListener("AvatarCreated", OnAvatarCreated, string.Empty);
        CoreMessageManager.AddListener("AvatarDestroyed", OnAvatarDestroyed, string.Empty);
        CoreMessageManager.AddListener<DenLockGetMessage>("Network.dpg", OnDenLockGet, string.Empty);
        CoreMessageManager.AddListener<BuddyRoomMessage>("Network.br", OnBuddyRoom, string.Empty);
        CoreMessageManager.AddListener("Network.tresp", OnTradeResponse, string.Empty);
        CoreMessageManager.AddListener<FacilitatorDisciplineMessage>("Network.fd", OnDisciplined, string.Empty);
        CoreMessageManager.AddListener("Network.OnSfsConnectionLost", OnConnectionLost, string.Empty);
    }

    /// <summary>
    /// Clears instance and removes every listener from SubscribeToEvents, then closes any open list
    /// through the same toggles that the buttons use.
    /// </summary>
    protected override void OnClose()
    {
        base.OnClose();
        instance = null;
        CoreMessageManager.RemoveListener("OnBuddyAdded", OnBuddyAdded, string.Empty);
        CoreMessageManager.RemoveListener("OnBuddyRemoved", OnBuddyRemoved, string.Empty);
        CoreMessageManager.RemoveListener("OnBuddyRenamed", OnBuddyRenamed, string.Empty);

        CoreMessageManager.RemoveListener("OnUserBlocked", OnUserBlocked, string.Empty);
        CoreMessageManager.RemoveListener("OnUserUnblocked", OnUserUnblocked, string.Empty);
        CoreMessageManager.RemoveListener("OnBlockedUserRenamed", OnBlockedUserRenamed, string.Empty);

        CoreMessageManager.RemoveListener("AvatarCreated", OnAvatarCreated, string.Empty);
        CoreMessageManager.RemoveListener("AvatarDestroyed", OnAvatarDestroyed, string.Empty);
        
        CoreMessageManager.RemoveListener<DenLockGetMessage>("Network.dpg", OnDenLockGet, string.Empty);
        CoreMessageManager.RemoveListener<BuddyRoomMessage>("Network.br", OnBuddyRoom, string.Empty);
        CoreMessageManager.RemoveListener("Network.tresp", OnTradeResponse, string.Empty);
        CoreMessageManager.RemoveListener<FacilitatorDisciplineMessage>("Network.fd", OnDisciplined, string.Empty);
        CoreMessageManager.RemoveListener("Network.OnSfsConnectionLost", OnConnectionLost, string.Empty);
        
        if (tradeList.tradeListOpen)
        {
            ToggleTradeList();
        }
        if (gameList.gameListOpen)
        {
            ToggleGameList();
        }
        
    }

    /// <summary>
    /// While the inbox shows its yes/no buttons, the background texture and the spawned buddy-card
    /// player are kept; otherwise both are released.
    /// </summary>
    protected override void OnCloseComplete()
    {
        base.OnCloseComplete();
        if (UI_Inbox.instance != null)
        {
            if (UI_Inbox.instance.groupYesNoButtons.activeSelf == true)
            {
                return;
            }
        }

        textureBG.mainTexture = null;
        UI_BuddyViewer.instance.DestroyBuddyCardPlayer();
    }

    /// <summary>
    /// Sends a request only once avatarInfo exists, and only once until _requestedTradeList is
    /// cleared. The 'Network.tl' listener lasts for one reply, because OnTradeList removes it
    /// whatever user the reply is for.
    /// </summary>
    private void RequestTradeList()
    {
        if (!_requestedTradeList && avatarInfo != null)
        {
            CoreMessageManager.AddListener("Network.tl", OnTradeList, string.Empty);
            TradeXtHandler.RequestTradeList(_buddyUsername);
            _requestedTradeList = true;

            LoadingTradeList(true);
        }
    }

    /**********************
     * BUDDY
     **********************/
    public void UpdateUserName()
    {
        
        // The plain name (false) is the key for requests, buddy lookups and block checks; the
        // display form (true) feeds the label and popups.
        _buddyUsername = userInfo.GetUserName(false);
        _buddyDisplayName = userInfo.GetUserName(true);
        
        _userName.text = _buddyDisplayName;
    }

    /// <summary>
    /// Shows the add icon for non-buddies and the delete icon for buddies who are not guests. It
    /// also refreshes jag and trade state, re-enables the add button, and shows the guest overlay
    /// when the shown user is a guest and the local player is not.
    /// </summary>
    public void UpdateBuddyAddOrRemoveButton()
    {
        SharedUtils.SetActiveUI(_addBuddyIcon, !IsBuddy);
        SharedUtils.SetActiveUI(_deleteBuddyIcon, IsBuddy && userInfo.userNameStatus != UserNameStatus.GuestJammer);

        UpdateCanJag();
        UpdateCanTrade();
        EnableAddBuddyButton(true);
        SharedUtils.SetActiveUI(groupAddButtonGuest_NotMe, userInfo.userNameStatus == UserNameStatus.GuestJammer && !UserInfo.Me.IsGuest);
    }

    /**********************
     * BLOCK
     **********************/

    public void UpdateBlockButton()
    {
        // Exactly one of the two groups is active, following IsBlocked.
        SharedUtils.SetActiveUI(groupIsBlocked, IsBlocked);
        SharedUtils.SetActiveUI(groupIsNotBlocked, !IsBlocked);
    }

    /************
     * ROOM CHECK
     *************/
    public bool CanTeleportTo
    {
        get
        {
            // When the avatar is nearby, the answer is yes for buddies, or for anyone while the
            // local player's room name starts with hideout_. Otherwise it needs a valid room from
            // OnBuddyRoom, buddy status, an online buddy and, when the room's LevelDef is known,
            // an avatar type the local player owns from its allowed list. For example, an online
            // buddy in a known room whose allowed avatars the player lacks gives false.
            if (SharedUtils.IsPlayerNearby(userInfo))
            {
                return IsBuddy == true || SingletonManagerBase<RoomManager>.instance.CurrentRoomName.StartsWith("hideout_");
            }

            return _isValidRoomName == true && IsBuddy &&
                   BuddyInfo.IsOnline == true &&
                  (_buddyRoomLevelDef == null || UserInfo.Me.HasAvatarOfAnyType(_buddyRoomLevelDef.allowedAvatars));
        }
    }

    public void UpdateTeleportToButton()
    {
        // Refreshed on room replies, on SetUserInfo and when an avatar belonging to this user is
        // created or destroyed.
        buttonJoinRoom.isEnabled = CanTeleportTo;
    }

    public void UpdateTradeAndPVPGameButtons()
    {
        // Trade and PVP both need the user online, avatar data present and a room name not marked
        // as a conflicting version.
        buttonOpenPVPGameList.isEnabled = IsOnline && avatarInfo != null && ValidServerVersion();
        buttonOpenTradeList.isEnabled = IsOnline && avatarInfo != null && ValidServerVersion();
    }

    public bool ValidServerVersion()
    {
        // Before any buddy room reply _buddyRoomName is empty, and an empty name counts as valid.
        return !_buddyRoomName.StartsWith("ConflictingVersion");
    }

    public void ToggleVisibility(bool inBool)
    {
        // Hiding the root also pauses the MUpdate poll timer.
        SharedUtils.SetActiveUI(groupOnOff, inBool);
    }

    void SetupAvatarViewer(bool isBuddyCard)
    {
    }

    /*********************
     * RENDER TEXTURE
     **********************/
    public void TurnOffRenderTexture()
    {
        // Swaps the live avatar texture for the placeholder group, and TurnOnRenderTexture
        // reverses this.
        SharedUtils.SetActiveUI(groupRenderTextOff, true);
        SharedUtils.SetActiveUI(renderTexture.gameObject, false);
    }

    public void TurnOnRenderTexture()
    {
        SharedUtils.SetActiveUI(groupRenderTextOff, false);
        SharedUtils.SetActiveUI(renderTexture.gameObject, true);
    }

    /*********************
     * TRADE & GAME LISTS
     *********************/
    public void ToggleTradeList()
    {
        // A guest user or a suspended local trader gets a popup, and a buddy in another language
        // gets the language popup; in all three cases the open state is left as it was. Otherwise
        // the game list is closed first, so that at most one list is open, then the trade list
        // flips and its groups follow.
        bool isGuest = userInfo.userNameStatus == UserNameStatus.GuestJammer;

        if (isGuest)
        {
            AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("21997"));
            return;
        }
        if (UserInfo.Me.IsTradeAndGiftingSuspended)
        {
            AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("20349"));
        }
        else
        {

            if (_language != UserInfo.Me.AccountLanguageId)
            {
                ShowDifferentLanguageCannotPlayPopup();
                return;
            }

            if (gameList.gameListOpen)
            {
                ToggleGameList();
            }

            tradeList.tradeListOpen = !tradeList.tradeListOpen;
            SharedUtils.SetActiveUI(tradeList.groupTradeList, tradeList.tradeListOpen);
            SharedUtils.SetActiveUI(tradeList.groupTradeListClose, tradeList.tradeListOpen);
            SharedUtils.SetActiveUI(tradeList.groupTradeListOpen, !tradeList.tradeListOpen);

            if (tradeList.tradeListOpen)
            {
                // Opening sends a request only if none is pending for this card; see
                // RequestTradeList.
                RequestTradeList();

                CoreAudioManager.PlayUISound(pvpOptionsOpenSound);

                tradeList.tradeListOpen = true;
            }
        }
    }
    private void ShowDifferentLanguageCannotPlayPopup()
    {
        // Uses the display name and the text name of _language, which comes from the last buddy
        // room reply.
        string message = LocalizationChartData.Format("42041", new object[] { _buddyDisplayName, LanguageIDUtil.GetLanguageString(_language) });
        AJPWWindowManager.QueuePopupOK(message);
    }

    public void ToggleGameList()
    {
        // Blocked for a buddy in another language. Otherwise it closes the trade list first, flips
        // the game list, and builds its items when opening or destroys them when closing.
        if (_language != UserInfo.Me.AccountLanguageId)
        {
            ShowDifferentLanguageCannotPlayPopup();
            return;
        }

        if (tradeList.tradeListOpen)
        {
            ToggleTradeList();
        }

        gameList.gameListOpen = !gameList.gameListOpen;
        SharedUtils.SetActiveUI(gameList.groupGameList, gameList.gameListOpen);
        SharedUtils.SetActiveUI(gameList.groupGameListClose, gameList.gameListOpen);
        SharedUtils.SetActiveUI(gameList.groupGameListOpen, !gameList.gameListOpen);

        if (gameList.gameListOpen)
        {
            BuildGameList();

            CoreAudioManager.PlayUISound(pvpOptionsOpenSound);
        }
        else
        {
            //Destroy all
            for (int x = 0; x < gameList.grid.transform.childCount; x++)
            {
                // Indexing up to childCount works here because Destroy removes objects at the end
                // of the frame, so the count does not shrink inside the loop.
                Destroy(gameList.grid.transform.GetChild(x).gameObject);
            }
        }
    }

    void BuildTradeList()
    {
        // Does nothing when tradeItems is null. Otherwise it clears the grid and adds one item per
        // trade item, in Edit mode at half scale, with dragging removed and the close icon hidden.
        // It then re-lays out the grid and scroll view and shows the no-items group when the list
        // is empty.
        if (userInfo.tradeItems != null)
        {
            //Destroy all
            for (int x = 0; x < tradeList.grid.transform.childCount; x++)
            {
                Destroy(tradeList.grid.transform.GetChild(x).gameObject);
            }

            foreach (TradeItem tradeItem in userInfo.tradeItems)
            {
                UI_Trade_Item item = SharedUtils.Instance(tradeList.itemPrefab) as UI_Trade_Item;
                // Parented with a reset local transform so that the grid's Reposition decides
                // where it goes.
                item.transform.parent = tradeList.grid.transform;
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                item.transform.localRotation = Quaternion.identity;
                item.inventoryItemScale = 0.5f;
                item.mode = UI_Trade_Item.Mode.Edit;
                UI_DragItem dragItem = item.gameObject.GetComponent<UI_DragItem>();
                // The bool cast uses Unity's object test, which is false for a missing or
                // destroyed component.
                if ((bool) dragItem)
                {
                    Destroy(dragItem);
                }

                SharedUtils.SetActiveUI(item.spriteCloseIcon.gameObject, false);
                item.SetListener(OnTradeItemClicked);
                item.SetAssigned(tradeItem);
            }

            // Lays out now and also flags repositionNow so that the grid lays out again on its
            // next update.
            tradeList.grid.Reposition();
            tradeList.scrollView.ResetPosition();
            tradeList.grid.repositionNow = true;

            SharedUtils.SetActiveUI(tradeList.groupNoItems, userInfo.tradeItems.Count == 0);
        }
    }

    void OnTradeItemClicked(UI_Trade_Item inItem)
    {
        // A local player who cannot trade gets a popup and nothing else. An assigned item opens a
        // trade request for it, then an open trade list is closed along with the actor UI's host
        // PVP panel.
        if (!UserInfo.Me.CanTrade)
        {
             AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("34788"), LocalizationChartData.GetString("17640"));
             return;
        }

        if (inItem.assigned == true)
        {
            UI_Window_Trade_Request.Open(userInfo, inItem.item);
        }

        if (tradeList.tradeListOpen)
        {
            Avatar_Local.instance.ActorUI.CloseHostPVP();
            ToggleTradeList();
        }
    }

    void BuildGameList()
    {
        // Adds one item per PVP minigame whose level exists and is available, each set up with
        // this user. Items are appended, since ToggleGameList destroys them when the list closes.
        gameList.scrollView.ResetPosition();

        for (int i = 0; i < ChartDataObject<MiniGameDef, MiniGameChartData>.instance.PVPList.Count; i++)
        {
            LevelDef levelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(ChartDataObject<MiniGameDef, MiniGameChartData>.instance.PVPList[i].levelRef);

            if (levelDef == null || !levelDef.IsAvailable)
                continue;

            UI_GameItem item = SharedUtils.Instance(gameList.itemPrefab) as UI_GameItem;
            item.transform.parent = gameList.grid.transform;
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            item.transform.localRotation = Quaternion.identity;
            item.Setup(ChartDataObject<MiniGameDef, MiniGameChartData>.instance.PVPList[i], userInfo);
        }

        gameList.grid.Reposition();
        gameList.scrollView.ResetPosition();
    }


    public void LoadingTradeList(bool inBool)
    {
        // The loading group is shown while a trade list request is pending and hidden when the
        // matching reply is built.
        SharedUtils.SetActiveUI(tradeList.groupTradeLoading, inBool);
    }

    /**********************
     * SUBSCRIBE TO EVENTS
     **********************/
    private void OnBuddyAdded(Message inMessage)
    {
        // Only an event whose BuddyInfo has this card's userInfo updates the card; the new
        // BuddyInfo makes IsBuddy true.
        BuddyInfo buddyInfo = inMessage.GetParam<BuddyInfo>("buddyInfo");

        if (buddyInfo.UserInfo == userInfo)
        {
            if (SingletonManagerBase<AnalyticsManager>.instance != null)
            {
                AnalyticsDef analyticsDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17477");
                SingletonManagerBase<AnalyticsManager>.instance.AJEvent(analyticsDef);
            }
            BuddyInfo = buddyInfo;
            UpdateBuddyAddOrRemoveButton();
            UpdateCanJag();
            UpdateCanTrade();
        }
    }

    private void OnBuddyRemoved(Message inMessage)
    {
        // BuddyInfo is cleared only for this card's user, but jag and trade state are refreshed
        // for any removal, which also closes an open trade list.
        BuddyInfo buddyInfo = inMessage.GetParam<BuddyInfo>("buddyInfo");

        if (buddyInfo.UserInfo == userInfo)
        {
            BuddyInfo = null;
            UpdateBuddyAddOrRemoveButton();
        }

        UpdateCanJag();
        UpdateCanTrade();
    }

    private void OnBuddyRenamed(Message inMessage)
    {
        // Jag and trade state are refreshed for any rename; the name label only for this user.
        BuddyInfo buddyInfo = inMessage.GetParam<BuddyInfo>("buddyInfo");

        UpdateCanJag();
        UpdateCanTrade();
        if (buddyInfo.UserInfo == userInfo)
        {
            UpdateUserName();
        }
    }

    private void OnUserBlocked(Message inMessage)
    {
        // The event carries only a name, compared exactly with the plain user name; IsBlocked
        // changes only on a match.
        string userName = inMessage.GetParam<string>("userName");

        UpdateCanJag();
        UpdateCanTrade();
        if (userInfo.GetUserName(false) == userName)
        {
            IsBlocked = true;
            UpdateBlockButton();
        }
    }

    private void OnUserUnblocked(Message inMessage)
    {
        // Mirrors OnUserBlocked: IsBlocked is cleared only when the name matches exactly.
        string userName = inMessage.GetParam<string>("userName");

        UpdateCanJag();
        UpdateCanTrade();
        if (userInfo.GetUserName(false) == userName)
        {
            IsBlocked = false;
            UpdateBlockButton();
        }
    }

    private void OnBlockedUserRenamed(Message inMessage)
    {
        // A rename whose new name equals this user's current plain name refreshes the label.
        string newUserName = inMessage.GetParam<string>("newUserName");

        UpdateCanJag();
        UpdateCanTrade();
        if (userInfo.GetUserName(false) == newUserName)
        {
            UpdateUserName();
        }
    }

    private void OnAvatarCreated(Message inMessage)
    {
        // Creating or destroying this user's avatar changes whether they are nearby, which
        // CanTeleportTo depends on.
        ActorBase avatar = inMessage.GetParam<ActorBase>("avatar");

        if (userInfo == avatar.userInfo)
        {
            UpdateTeleportToButton();
        }
    }

    private void OnAvatarDestroyed(Message inMessage)
    {
        ActorBase avatar = inMessage.GetParam<ActorBase>("avatar");

        if (userInfo == avatar.userInfo)
        {
            UpdateTeleportToButton();
        }
    }

    /*********************
     * SFS EVENTS
     **********************/

    private string _buddyRoomNameWithNodeAndShard = string.Empty;
    /// <summary>
    /// Room name with any '#' part and '@' node removed, set by OnBuddyRoom.
    /// </summary>
    private string _buddyRoomName = string.Empty;
    /// <summary>
    /// Plain user name set by UpdateUserName and used as the key for every request this card sends.
    /// </summary>
    private string _buddyUsername;
    private string _buddyDisplayName;
    private string _buddyNodeIP = string.Empty;
    /// <summary>
    /// Name seen by the previous UpdateOnlineOffline call, so that a change of status counts as a
    /// logout only for the same user.
    /// </summary>
    private string _lastBuddyUsername;
    private LevelDef _buddyRoomLevelDef;
    private bool _isValidRoomName;
    /// <summary>
    /// Starts locked; a den lock reply or SkipDenLockGet clears it, and BtnClicked_EnterDen does
    /// nothing while it is set.
    /// </summary>
    private bool _denLocked = true;
    /// <summary>
    /// Language from the last buddy room reply. Trade, games, room joins and den visits are refused
    /// when it differs from the local account language.
    /// </summary>
    private LanguageId _language;
    
    /// <summary>
    /// Seconds left until the next MUpdate poll; each poll resets it to _timerDuration.
    /// </summary>
    private float _timer = 5f;
    private float _timerDuration = 5f;

    /// <summary>
    /// Online state seen by the previous UpdateOnlineOffline call, used to detect a change.
    /// </summary>
    private bool _lastOnlineStatus;
    /// <summary>
    /// Written by SetUserInfo and by OnBuddyRoom, where it is true for any room name other than the
    /// three no-room values.
    /// </summary>
    public bool IsOnline;
    private void OnBuddyRoom(BuddyRoomMessage inMessage)
    {
        // Parses the room string into name, shard and node. It derives online state, LevelDef,
        // location label and join button state, then refreshes the flag and the online groups.
        string roomName = inMessage.RoomName;
        string roomDefId = inMessage.RoomDefId;
        string roomDisplayName = inMessage.RoomDisplayName;
        string roomDisplayNameDefID = inMessage.RoomDisplayNameDefID;
        bool roomIsMinigame = inMessage.RoomIsMinigame;
        _language = inMessage.Language;

        // 'Unknown', 'ss' and the empty string count as no room, and IsOnline below follows this
        // flag.
        _isValidRoomName = (roomName != "Unknown" && roomName != "ss" && roomName != string.Empty);

        /*********************
         * IS ONLINE & IS OFFLINE
         **********************/

        IsOnline = _isValidRoomName;

        // For example, 'jungle#7@nodeA' splits into 'jungle#7' and 'nodeA'. That gives
        // _buddyRoomName 'jungle', the full name 'jungle#7@nodeA' and node 'nodeA'.
        string[] roomNameAndIP = roomName.Split('@');

        if (roomNameAndIP[0].Contains("#"))
        {
            _buddyRoomNameWithNodeAndShard = roomNameAndIP[0];
            _buddyRoomName = _buddyRoomNameWithNodeAndShard.Substring(0, _buddyRoomNameWithNodeAndShard.IndexOf("#"));
        }
        else
        {
            _buddyRoomNameWithNodeAndShard = roomNameAndIP[0];
            _buddyRoomName = roomNameAndIP[0];
        }

        // With no '@' part the local server IP is stored, so IsOnMyServer reads true.
        if (roomNameAndIP.Length > 1)
        {
            _buddyRoomNameWithNodeAndShard = _buddyRoomNameWithNodeAndShard + "@" + roomNameAndIP[1];
            _buddyNodeIP = roomNameAndIP[1];
        }
        else
        {
            _buddyNodeIP = NetworkManager.ServerIP;
        }

        // No LevelDef for an empty or Unknown room, a fixed definition and localized name for a
        // conflicting version, and otherwise the definition looked up by roomDefId.
        if (string.IsNullOrEmpty(_buddyRoomName) || _buddyRoomName.StartsWith("Unknown"))
        {
            _buddyRoomLevelDef = null;
        }
        else if (!ValidServerVersion())
        {
            _buddyRoomLevelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefName("1446", false);
            roomDisplayName = LocalizationChartData.GetString("3094");
        }
        else
        {
            _buddyRoomLevelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(roomDefId, false);
        }

        // Without a LevelDef only den and hideout_ rooms stay valid for teleporting; IsOnline has
        // already been set and keeps its value.
        if (_buddyRoomLevelDef == null)
        {
            if (_buddyRoomName.StartsWith("den") == false && _buddyRoomName.StartsWith("hideout_") == false)
            {
                _isValidRoomName = false;
            }
        }

        if (_avatarNameBG != null)
        {
            _avatarNameBG.UpdateAnchors();
        }

        // Buttons are updated before the location branches, and the hideout and minigame cases
        // then override buttonJoinRoom.
        UpdateTeleportToButton();
        UpdateTradeAndPVPGameButtons();
        
        /*********************
         * CURRENT LOCATION
         **********************/

        // hashtag is for party room identification
        if (_buddyRoomLevelDef != null && _buddyRoomLevelDef.defID == "28929") // Minigame_Partyhouse_Room
        {
            // Important note, we don't check the server IP here, we assume worlds are always in our server. If this assumption is wrong, this will break.

            string[] dataSplit = roomNameAndIP[0].Split('#', '|')[1].Split(',');

            // Index is off by one because we include the minigame name for the split
            string userName = dataSplit[1];

            // The host's name is the second comma field after the '#' or '|': 'party#game,host'
            // splits into 'party' and 'game,host', and then into 'host'.
            currentLoc.label.text = LocalizationChartData.Format("28957", new object[] { userName });
        }
        else if (_buddyRoomName.StartsWith("den"))
        {
            // Are we in an instanced den?
            // This info comes from the den ID
            // roomDefId calculated in RequestBuddyRoom
            // use roomDisplayName to get userinfo

            if (IsBuddy == true && SharedUtils.IsPlayerNearby(BuddyInfo) == true)
            {
                // A buddy whose avatar is nearby gets a fixed localized string instead of the den
                // owner's name.
                currentLoc.label.text = LocalizationChartData.GetString("20447");
            }
            else
            {
                // roomDisplayName is looked up as the den owner's user name. A cached UserInfo
                // fills the label at once; otherwise an avatar get is sent and the label stays
                // empty until the matching reply.
                UserInfo denOwnerUserInfo = UserInfo.GetByUserName(roomDisplayName);
                if (denOwnerUserInfo != null)
                {
                    currentLoc.label.text = LocalizationChartData.Format("28956", new object[] { denOwnerUserInfo.GetUserName(true) });
                }
                else
                {
                    // agCallback refers to itself, so it is declared first and assigned after. The
                    // listener is removed on the "Network.ag" reply for this den owner; a reply
                    // about another user is ignored.
                    Action<AvatarGetMessage> agCallback = null;
                    agCallback = agMessage =>
                    {
                        if (agMessage.AvatarInfo.userName == roomDisplayName)
                        {
                            currentLoc.label.text = LocalizationChartData.Format("28956", new object[] { agMessage.AvatarInfo.userInfo.GetUserName(true) });

                            CoreMessageManager.RemoveListener<AvatarGetMessage>("Network.ag", agCallback, string.Empty);
                        }
                    };

                    CoreMessageManager.AddListener<AvatarGetMessage>("Network.ag", agCallback, string.Empty);
                    AvatarXtHandler.RequestAvatarGet(roomDisplayName, false);

                    currentLoc.label.text = string.Empty;
                }
            }
        }
        else if (_buddyRoomName.StartsWith("hideout_"))
        {
            // The label is the fixed nearby string, else the room display name, else a formatted
            // name built from the pack owner. The join button is then disabled unless the local
            // player is in this user's pack.
            if (SharedUtils.IsPlayerNearby(userInfo) == true)
            {
                currentLoc.label.text = LocalizationChartData.GetString("20447");
            }
            else
            {
                string hideoutName;

                // Set to roomDisplayName by default
                if (!string.IsNullOrEmpty(roomDisplayName))
                {
                    hideoutName = roomDisplayName;
                }
                else
                {
                    // Room display name wasn't set correctly so use the pack owner's username
					hideoutName = LocalizationChartData.Format("41981", new object[] { SharedUtils.GetDisplayUserName(_packOwnerUsername, _packOwnerUsernameStatus) });
                }

                currentLoc.label.text = LocalizationChartData.Format("45103", new object[] { hideoutName });
            }

            // NOTE the disable trigger for entering the room
            if (!PackManager.inPack || PackManager.myPackInfo.packId != _packId)
            {
                buttonJoinRoom.isEnabled = false;
            }

        }
        else if (!string.IsNullOrEmpty(roomDisplayNameDefID) && roomDisplayNameDefID != "0" &&
                 roomDisplayNameDefID != "-1" && LocalizationChartData.GetString(roomDisplayNameDefID) != "-1")
        {
            // The localized room name is used only when the def ID is present, is not '0' or '-1',
            // and resolves to something other than '-1'.
            if (IsBuddy == true && SharedUtils.IsPlayerNearby(BuddyInfo) == true)
            {
                currentLoc.label.text = LocalizationChartData.GetString("20447");
            }
            else
            {
                currentLoc.label.text = LocalizationChartData.GetString(roomDisplayNameDefID);
            }
        }
        else
        {
            // Fallback that shows the display name from the reply as it is.
            currentLoc.label.text = roomDisplayName;
        }

        if (roomIsMinigame)
        {
                // Minigame rooms cannot be joined from the card, whatever the checks above
                // decided.
                buttonJoinRoom.isEnabled = false;
        }

        // Runs on GCR's coroutine host rather than on this component.
        GCR.instance.StartCoroutine(UpdateFlagIcon());

        // Runs last so that the online and offline groups reflect the IsOnline value set above.
        UpdateOnlineOffline();
    }

    /**********************
     * FLAGS
     **********************/
    private bool _updateFlagIconRunning;

    private IEnumerator UpdateFlagIcon()
    {

        // _updateFlagIconRunning lets overlapping room replies start only one load at a time; a
        // call while a load is pending returns at once. No flag is shown for offline users or for
        // the local account language. Otherwise the language maps to an image def whose texture is
        // fetched through the object cache. Languages outside the six listed leave the current
        // texture unchanged.
        if (_updateFlagIconRunning == true)
        {
            yield break;
        }

        _updateFlagIconRunning = true;

        if (IsOnline == false || _language == UserInfo.Me.AccountLanguageId)
        {
            _flagIcon.mainTexture = null;
            _updateFlagIconRunning = false;
            yield break;

        }

        if (_language != UserInfo.Me.AccountLanguageId)
        {
            string imageDefID = string.Empty;

            switch (_language)
            {
                case LanguageId.English:
                    imageDefID = "27720";
                    break;
                case LanguageId.French:
                    imageDefID = "27721";
                    break;
                case LanguageId.German:
                    imageDefID = "27722";
                    break;
                case LanguageId.Portuguese:
                    imageDefID = "27723";
                    break;
                case LanguageId.Russian:
                    imageDefID = "39858";
                    break;
                case LanguageId.Spanish:
                    imageDefID = "27719";
                    break;
                default:
                    imageDefID = string.Empty;
                    break;
            }

            if (imageDefID != string.Empty)
            {
                ImageDef iDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(imageDefID);
                yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(iDef.bundleID, this.gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, delegate (Texture2D loadedTexture)
                {

                    // Checked because the texture arrives later, when the UITexture may be gone or
                    // may already show it.
                    if ((_flagIcon != null) && (_flagIcon.mainTexture != loadedTexture))
                    {
                        _flagIcon.mainTexture = loadedTexture;
                    }
                }, AssetQualityLevel.None, string.Empty));
            }
        }


        _updateFlagIconRunning = false;

    }

    /*********************
     * TRADE LIST
     **********************/
    private void OnTradeList(Message inMessage)
    {
        // A reply for another user leaves the grid and the loading group as they are, but still
        // removes the listener.
        if (inMessage.GetParam<UserInfo>("userInfo") == userInfo)
        {
            LoadingTradeList(false);
            BuildTradeList();
        }

        CoreMessageManager.RemoveListener("Network.tl", OnTradeList, string.Empty);
    }

    ////******let the trade_window know to reload
    private void OnTradeResponse(Message inMessage)
    {
        // Any trade response asks for the list again, open or not; RequestTradeList still needs
        // avatarInfo.
        _requestedTradeList = false;
        RequestTradeList();
    }

    private void OnDisciplined(FacilitatorDisciplineMessage inMessage)
    {
        // Only the 'fg' discipline type affects this card, by re-checking trade state.
        switch (inMessage.DisciplineType)
        {
            case "fg":
                UpdateCanTrade();
                break;
            default:
                break;
        }
    }

    private void OnConnectionLost(Message inMessage)
    {
        // Both lists are closed through their toggles when the connection drops.
        if (tradeList.tradeListOpen)
        {
            ToggleTradeList();
        }
        if (gameList.gameListOpen)
        {
            ToggleGameList();
        }
    }

    /*********************
    * disable TRADE button if guest or blocked
    **********************/
    public void UpdateCanTrade()
    {
        // The overlay shows when the local player is suspended, or when the shown user is a guest
        // and the local player is not, because && binds tighter than ||. Every call also closes an
        // open trade list, so buddy and block events close it.
        if (userInfo != null)
        {
            SharedUtils.SetActiveUI(groupCantTrade, UserInfo.Me.IsTradeAndGiftingSuspended || userInfo.userNameStatus == UserNameStatus.GuestJammer && !UserInfo.Me.IsGuest);
        }
        if (tradeList.tradeListOpen)
        {
            ToggleTradeList();
        }
    }
    
    /*********************
     * disable JAG button if NOT BUDDY
     **********************/
    public void UpdateCanJag()
    {
        // Jag overlay for non-buddies, unless the local player is a guest.
        SharedUtils.SetActiveUI(groupCantJag, !IsBuddy && !UserInfo.Me.IsGuest);
        UpdateCanVisit();
    }

    public void UpdateCanVisit()
    {
        if (userInfo != null)
        {
            // Shown when the card's user is a guest and the local player is not.
            SharedUtils.SetActiveUI(groupIsGuest, userInfo.userNameStatus == UserNameStatus.GuestJammer && !UserInfo.Me.IsGuest);
        }
    }
    /*********************
    * ONLINE & OFFLINE INFO
    **********************/
    public void UpdateOnlineOffline()
    {
        // Recomputes the last-login text only when a buddy goes from online to offline while the
        // same user stays shown; a change that comes from switching users is skipped. Both groups
        // are hidden while WorldGameUIManager exists, and the location spinner is hidden on every
        // call.
        if (_lastOnlineStatus != IsOnline)
        {
            if (!IsOnline && IsBuddy && _lastBuddyUsername == _buddyUsername)
            {
                ParseAndSetLastLoginTimestamp();
            }
        }
        
        SharedUtils.SetActiveUI(groupIsOnline, IsOnline && MiniGames.WorldGameUIManager.instance == null);
        SharedUtils.SetActiveUI(groupIsOffline, !IsOnline && MiniGames.WorldGameUIManager.instance == null);
        SharedUtils.SetActiveUI(currentLoc.groupLoading, false);
        
        _lastOnlineStatus = IsOnline;
        _lastBuddyUsername = _buddyUsername;
    }

    /*********************
    * PACKS
    **********************/
    public void ToggleInPackGroups(bool show)
    {
        // Forced off while packs are disabled, whatever the caller asked.
        if (PackManager.packsEnabled == false)
            show = false;
        
        foreach (var g in inPackGroups)
        {
            SharedUtils.SetActiveUI(g, show);
        }
    }
    
    public void ToggleNotInPackGroups(bool show)
    {
        if (PackManager.packsEnabled == false)
            show = false;
        
        foreach (var g in notInPackGroups)
        {
            SharedUtils.SetActiveUI(g, show);
        }
    }

    public void UpdatePackInfo()
    {
        // For a user with no pack, invite is offered when the local player has a pack,
        // joinRequests has no entry for this user, and the pack is unlocked or the player is an
        // admin. Details then shows only if the local player has no pack. For a user in a pack,
        // details shows unless it is the local player's own pack.
        if (PackManager.packsEnabled == false)
        {
            ToggleInPackGroups(false);
            ToggleNotInPackGroups(false);
            return;
        }
        
        ToggleNotInPackGroups(_packId == 0);
        ToggleInPackGroups(_packId != 0);

        // avatar is not in our pack
        if (_packId == 0)
        {
            // NOT in a pack
            if (PackManager.inPack)
            {
                bool hasJoinRequest = PackManager.myPackInfo.joinRequests.ContainsKey(userInfo.GetUserName(false));
                // only admins will invite locked-in players, if they haven't already invited this player
                bool canInvite = PackManager.myPackInfo.locked == false ||
                                 UserInfo.Me.User.packMemberInfo.IsAdmin() == true;
                SharedUtils.SetActiveUI(groupInviteToPack, !hasJoinRequest && canInvite);
            }
            else // not my pack either
            {
                SharedUtils.SetActiveUI(groupInviteToPack, false);
            }
            SharedUtils.SetActiveUI(packDetailsButton, PackManager.inPack == false);
        }
        else // Is in a pack
        {
            SharedUtils.SetActiveUI(groupInviteToPack, false);

            // not my pack
            SharedUtils.SetActiveUI(packDetailsButton, PackManager.inPack == false || _packId != PackManager.myPackInfo.packId);

            if (PackManager.inPack && _packId == PackManager.myPackInfo.packId && UserInfo.Me.User != null && UserInfo.Me.User.packMemberInfo != null && UserInfo.Me.User.packMemberInfo.IsAdmin() && userInfo.packMemberInfo == null)
            {
                // An admin viewing a member of their own pack without member info requests the
                // member list once, keyed by pack ID, and hides both groups that frame;
                // SetupBuddyCard clears the flag.
                if (_requestedPackMemberInfo == false)
                {
                    _requestedPackMemberInfo = true;
                    CoreMessageManager.AddListener<PackMembersMessage>("Network.#pm", OnPackMembers, _packId.ToString());
                    PackXtHandler.RequestPackMembers(_packId);
                    ToggleInPackGroups(false);
                    ToggleNotInPackGroups(false);
                }
            }
            else
            {
                

                // Any other pack member case draws the pack crest from the avatar get reply.
                PackUtils.SetPackCrest(_packCrestInfo, packCrest);
            }
        }
    }

    private bool _requestedPackMemberInfo;

    private void OnPackMembers(PackMembersMessage inMsg)
    {
        // Removes its listener under the same pack ID key and runs UpdatePackInfo again on the
        // next frame.
        CoreMessageManager.RemoveListener<PackMembersMessage>("Network.#pm", OnPackMembers, inMsg.PackId.ToString());
        _packId = inMsg.PackId;
        
        this.DoNextFrame(() => { UpdatePackInfo(); });
    }

    /*********************
     * BUTTONS
     **********************/
    public void BtnClicked_AddOrRemoveBuddy()
    {
        // Buddies get a remove confirmation. Otherwise adding is refused at the buddy limit from
        // chart data, where count >= limit means a limit of 100 stops the 101st, and it is also
        // refused for guests. Else the request is sent, the send animation is queued and the
        // button is disabled until UpdateBuddyAddOrRemoveButton or SetupBuddyCard re-enables it.
        if (IsBuddy)
        {
            AJPWWindowManager.QueuePopupYesNo(string.Format(LocalizationChartData.GetString("2529"), userInfo.GetUserName(true)),
                string.Empty, OnConfirmRemoveBuddy, LocalizationChartData.GetString("19638"), LocalizationChartData.GetString("2561"));
        }
        else
        {
            if (BuddyManager.instance.Buddies.Count >= GlobalChartData.GetIntWithDefID("17901"))
            {
                AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("17902"));
            }
            else if (userInfo.userNameStatus == UserNameStatus.GuestJammer)
            {
                AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("21026"));
            }
            else
            {
                if (SingletonManagerBase<AnalyticsManager>.instance != null)
                {
                    AnalyticsDef analyticsDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17474");
                    SingletonManagerBase<AnalyticsManager>.instance.AJEvent(analyticsDef);
                }

                BuddyXtHandler.RequestBuddyAdd(userInfo.GetUserName(false));
                AJPWWindowManager.QueuePopupSendAnim(
                    string.Format(LocalizationChartData.GetString("2531"), userInfo.GetUserName(true), null, null, null, null, "buddyRequest"));
                EnableAddBuddyButton(false);
            }
        }
    }

    private void OnConfirmRemoveBuddy(string inButton)
    {
        // Only the yes button sends the remove request, and the add button stays disabled until
        // the buddy event refreshes it.
        if (inButton == "btn_yes")
        {
            if (SingletonManagerBase<AnalyticsManager>.instance != null)
            {
                AnalyticsDef analyticsDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17475");
                SingletonManagerBase<AnalyticsManager>.instance.AJEvent(analyticsDef);
            }

            BuddyXtHandler.RequestBuddyRemove(userInfo.GetUserName(false));
            EnableAddBuddyButton(false);
        }
    }

    private void EnableAddBuddyButton(bool inValue)
    {
        // Setting isEnabled, then deactivating and reactivating the object, makes Unity call its
        // enable handlers again.
        buttonAddBuddy.isEnabled = inValue;
        SharedUtils.SetActiveUI(buttonAddBuddy.gameObject, false);
        SharedUtils.SetActiveUI(buttonAddBuddy.gameObject, true);
    }

    public void BtnClicked_SendJag()
    {
        // Buddies get all windows closed, this one included, the HUD loading state, and the mail
        // composer addressed to their plain name; non-buddies get a popup.
        if (IsBuddy == true)
        {
            UI_HUD.instance.Loading(true);
            AJPWWindowManager.CloseAll(true, null);
            UI_Window_Mail_Compose.Open(userInfo.GetUserName(false));
        }
        else
        {
            AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("20445"));
        }
    }

    public void BtnClicked_Report()
    {
        UI_Window_Report.Open(userInfo);
    }

    public void BtnClicked_EnterDen()
    {
        // Clicking while already in this user's den, matched case-insensitively, just closes the
        // card. Guests get a popup and a locked den does nothing. A different language gets the
        // language popup; otherwise the den loads and the card closes.
        if (SingletonManagerBase<RoomManager>.instance.IsDen && string.Equals(SingletonManagerBase<RoomManager>.instance.CurrentDenUserName, userInfo.GetUserName(false), System.StringComparison.OrdinalIgnoreCase))
        {
            Close();
            return;
        }
        bool isGuest = userInfo.userNameStatus == UserNameStatus.GuestJammer;

        if (isGuest)
        {
            AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("21978"));
        }
        else if (!_denLocked)
        {

            if (_language != UserInfo.Me.AccountLanguageId)
            {
                ShowDifferentLanguageCannotPlayPopup();
                return;
            }

            SingletonManagerBase<RoomManager>.instance.LoadDenLevel(userInfo.GetUserName(false), false);
            Close();
        }
    }

    public void BtnClicked_JoinRoom()
    {
        // A nearby avatar is walked to rather than joined, using the mesh base position of the
        // actor found by name. Otherwise language and version are checked, and the join request is
        // sent from the load-screen fade callback.
        if (SharedUtils.IsPlayerNearby(userInfo) == true)
        {
            ActorBase avatarActor = AvatarManager.GetByUserName(userInfo.GetUserName(false));
            Avatar_Local.instance.NavigateToPos(avatarActor.Mesh.OffsetBase.position);
        }
        else
        {
            if (_language != UserInfo.Me.AccountLanguageId)
            {
                ShowDifferentLanguageCannotPlayPopup();
                return;
            }

            if (!ValidServerVersion())
            {
                AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("32138"));
            }
            else
            {
                CoreLoadingManager.FadeToLoadScreen(delegate { BuddyXtHandler.RequestBuddyRoomJoin(userInfo.GetUserName(false)); });
            }
        }
    }

    private void JoinBuddyInDifferentLanguage(bool isBuddyDen = false)
    {
        // A language-specific string, formatted with name and language, is placed inside an outer
        // message; English and unlisted languages share the default. On yes it sets auto-login
        // into the full room name with shard and node, or 'den' plus the name, switches the game
        // language and resets the client.
        string localizedLanguageString= LanguageIDUtil.GetLanguageString(_language);

        string languageSpecificMessage = string.Empty;
        switch (_language)
        {
            case LanguageId.English:
            default:
                languageSpecificMessage = LocalizationChartData.GetString("27431");
                break;
            case LanguageId.Spanish:
                languageSpecificMessage = LocalizationChartData.GetString("27428");
                break;
            case LanguageId.Portuguese:
                languageSpecificMessage = LocalizationChartData.GetString("27427");
                break;
            case LanguageId.French:
                languageSpecificMessage = LocalizationChartData.GetString("27430");
                break;
            case LanguageId.German:
                languageSpecificMessage = LocalizationChartData.GetString("27432");
                break;
            case LanguageId.Russian:
                languageSpecificMessage = LocalizationChartData.GetString("39859");
                break;
        }

        languageSpecificMessage = string.Format(languageSpecificMessage, _buddyDisplayName, localizedLanguageString);
        
        string message = LocalizationChartData.Format("27429", new object[] { _buddyDisplayName, localizedLanguageString, languageSpecificMessage});

        
        AJPWWindowManager.QueuePopupYesNo(message, string.Empty,
            delegate (string button)
            {
                if (button == "btn_yes")
                {
                    NetworkManager.AutoLogin = true;
                    NetworkManager.AutoLoginRoomName = isBuddyDen ? "den" + userInfo.GetUserName(false) : _buddyRoomNameWithNodeAndShard;

                    GlobalSettingsManager.instance.language = LanguageIDUtil.LanguageIdToSystemLanguage(_language);
                    CoreSharedUtils.CoreReset(SplashError.NONE, string.Empty);
                }
            }
            , LocalizationChartData.GetString("2550"), LocalizationChartData.GetString("2551"));

    }

    public void BtnClicked_BlockUnblock()
    {
        // Blocked users are offered unblocking and others blocking, each through a yes/no popup
        // with its own handler.
        if (IsBlocked)
        {
            AJPWWindowManager.QueuePopupYesNo(string.Format(LocalizationChartData.GetString("2527"), userInfo.GetUserName(true)),
                LocalizationChartData.GetString("2581"),
                OnConfirmUnBlock, LocalizationChartData.GetString("18977"), LocalizationChartData.GetString("2561"));
        }
        else
        {
            AJPWWindowManager.QueuePopupYesNo(string.Format(LocalizationChartData.GetString("2528"), userInfo.GetUserName(true)), LocalizationChartData.GetString("2582"),
                OnConfirmBlock, LocalizationChartData.GetString("18976"), LocalizationChartData.GetString("2561"));
        }
    }

    private void OnConfirmBlock(string inButton)
    {
        // Only sends the request; UpdateBlockButton here still reads the old IsBlocked, which the
        // OnUserBlocked event later changes.
        if (inButton == "btn_yes")
        {
            BuddyXtHandler.RequestBuddyBlock(userInfo.GetUserName(false));
            UpdateBlockButton();
        }
    }

    private void OnConfirmUnBlock(string inButton)
    {
        if (inButton == "btn_yes")
        {
            // Same as blocking: OnUserUnblocked later clears IsBlocked.
            BuddyXtHandler.RequestBuddyUnblock(userInfo.GetUserName(false));

            UpdateBlockButton();
        }
    }

    private void ParseAndSetLastLoginTimestamp()
    {
        // These are parts of one elapsed span, not totals: 2 days 5 hours 3 minutes gives Days 2,
        // Hours 5 and Minutes 3. lastLoginTime is subtracted from UtcNow, so it has to be UTC for
        // the span to be right.
        _hoursSinceLastLogin = (DateTime.UtcNow - userInfo.lastLoginTime).Hours;
        _minutesSinceLastLogin = (DateTime.UtcNow - userInfo.lastLoginTime).Minutes;
        _daysSinceLastLogin = (DateTime.UtcNow - userInfo.lastLoginTime).Days;

        labelLastOnline.text = ConvertLastLoginTimeToString();
    }

    private string ConvertLastLoginTimeToString()
    {
        // Picks the largest unit. Over 30 days gives a fixed string, 2 to 30 days a formatted
        // count, and exactly 1 day its own string; hours and then minutes are checked only when
        // days is below 1, in the same way. For example, 0 days 3 hours shows the hours string
        // with 3, and 0 days 0 hours 1 minute shows the one-minute string.
        string LastOnlineString = string.Empty;

        if (_daysSinceLastLogin > 30)
        {
            LastOnlineString = LocalizationChartData.GetString("38086");
        }
        else if (_daysSinceLastLogin > 1)
        {
            LastOnlineString = LocalizationChartData.Format("36487", new object[] { _daysSinceLastLogin });
        }
        else if (_daysSinceLastLogin == 1)
        {
            LastOnlineString = LocalizationChartData.GetString("36681");
        }
        else if (_hoursSinceLastLogin > 1)
        {
            LastOnlineString = LocalizationChartData.Format("36682", new object[] { _hoursSinceLastLogin });
        }
        else if (_hoursSinceLastLogin == 1)
        {
            LastOnlineString = LocalizationChartData.GetString("36684");
        }
        else if (_hoursSinceLastLogin < 1)
        {
            if (_minutesSinceLastLogin > 1)
            {
                LastOnlineString = LocalizationChartData.Format("36683", new object[] { _minutesSinceLastLogin });
            }
            else if (_minutesSinceLastLogin == 1 || _minutesSinceLastLogin < 1) // Handles < 1 situation and == 1 situation.
            {
                LastOnlineString = LocalizationChartData.GetString("36685");
            }
        }

        return LastOnlineString;
    }

    /*
     * PACK BUTTONS
     */
    public void BtnClicked_Pack()
    {
        // Stops if PackManager shows its under-construction popup, otherwise opens the info window
        // for _packId.
        if (PackManager.PopupPacksUnderConstruction())
            return;
        PackUtils.OpenPackInfoWindow(_packId);
    }

    public void BtnClicked_PackInvite()
    {
        // Only for a user with no pack while the local player has one. It invites when the buddy's
        // language matches the pack's and otherwise explains the mismatch; the invite group is
        // hidden afterwards in every case until UpdatePackInfo runs again.
        if (_packId == 0 && PackManager.inPack)
        {
            bool languageIsTheSame = _language == PackManager.myPackInfo.language;
            if (languageIsTheSame == true)
            {
                PackXtHandler.InviteToJoinMyPack(new string[] { userInfo.GetUserName(false) });
                string username = _buddyDisplayName;
                string message = "Pack invite sent to {0}.";
                string title = "Pack Invite";
                message = string.Format(message, username);
                AJPWWindowManager.QueuePopupOK(message, title);
            }
            else // Different language!
            {
                string username = _buddyDisplayName;
                string otherLanguage = LanguageIDUtil.GetLanguageString(PackManager.myPackInfo.language);
                string message = LocalizationChartData.GetString("44741");
                string title = LocalizationChartData.GetString("44742");
                message = string.Format(message, username, otherLanguage);
                AJPWWindowManager.QueuePopupOK(message, title);
            }
        }
        
        SharedUtils.SetActiveUI(groupInviteToPack, false);

    }

}
