/*
 * Drives the in-game heads-up display, a single live instance reached through the static instance
 * property. MAwake registers message listeners and a touch-hold handler and caches colliders and
 * tutorial objects. MOnDestroy removes those listeners. MOnEnable and OnDisable add and remove the
 * avatar-purchase and IAP listeners. Each frame, MUpdate rechecks the current room, the owned den
 * state, the avatar icon and a chain of open windows, then shows or hides groupOnOff. Network and
 * login messages feed badge counters for jags, treasure hunts, buddies, IAP promotions and
 * mini-game rewards. Button handlers open windows, usually after showing the shared loading
 * indicator through Loading(true).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FENSANOR.NGUI;

public class UI_HUD : FENSANOR.NGUI.AJPWWindow
{
    /// <summary>
    /// Set in MAwake and cleared in MOnDestroy. MUpdate also puts this object back into it, so
    /// whichever HUD is updating becomes the one reached through instance.
    /// </summary>
    private static UI_HUD _instance = null;

    public static UI_HUD instance
    {
        get { return _instance; }
    }

    public UI_PackFeedChangeAlert alertAll;

    /// <summary>
    /// Each entry pairs a calendar def with sprite colours and objects to hide. SetupCalendarSkin
    /// applies them once, during MAwake.
    /// </summary>
    public CustomDateInfo[] customDateInfo;
    public UIKeyboardTopBar keyboardTopBar;
    public UI_Currency currency;

    private static Camera _hudCamera;

    /// <summary>
    /// Looked up lazily from the HUD's parents and cached after the first non-null result. It reads
    /// instance.transform, so it must not be used before MAwake has set _instance.
    /// </summary>
    public static Camera hudCamera
    {
        get
        {
            if (_hudCamera == null)
            {
                _hudCamera = NGUITools.FindInParents<Camera>(instance.transform);
            }
            return _hudCamera;
        }
    }

    public RenderTexture renderTextureBuddyConfirm;
    public RenderTexture renderTextureBuddyCard;
    public RenderTexture renderTextureAvatarViewer;

    [Header("Audio")]
    public CoreAudioSource buttonSelectSound;
    public CoreAudioSource jagCounterSound;

    private GameObject m_mainCamera;

    public GameObject groupOnOff;
    public UIGrid gridTLMenu;
    public GameObject groupTopLeft;
    public GameObject groupBR_HUD;
    public GameObject groupBR_DEN;
    public GameObject groupDenHotSpotButton;
    public UITexture hotspotIcon;
    public UI_MoviePlayer prefabMoviePlayer;
    public GameObject prefabPageCounter;
    public GameObject[] groupBundleLoadInfo;
    public UILabel[] labelBundleName;
    public UISlider[] sliderBundleLoadInfo;
    public GameObject unreadJagsIcon;
    public UILabel unreadJagsNumber;
    public GameObject groupStoreButton;
    public UIButton chatButton;
    public GameObject groupChatCloseButton;
    public UIButton bubbleChatButton;
    public GameObject groupBubbleChatCloseButton;
    public GameObject groupBubbleChatOff;
    public UILabel labelUsername;
    public UILabel labelCurrentLevel;
    public UILabel labelTutorial;
    public UIButton avatarButton;
    public UIButton emoteButton;
    public UIButton bubbleChatButtonClose;
    public UIButton currencyButton;
    public UIButton actionButton;
    /// <summary>
    /// Mirrors the last argument to HoldTween: true while the fade tween group is played forward.
    /// </summary>
    public bool fadedHUD;
    /// <summary>
    /// Found in the parents on the first MOnEnable. HoldTween disables it while the HUD is faded.
    /// </summary>
    private UnityEngine.EventSystems.PhysicsRaycaster physicsRaycaster;
    public GameObject groupCurrentTreasureHunts;
    public UILabel labelCurrentTreasureHunts;
    public GameObject groupCurrentTreasureHunts2;
    public GameObject groupBuddyListAlert;
    public UILabel labelBuddyListAlert;
    public GameObject groupIAPAvailableAlert;
    public UILabel labelIAPAvailableAlert;
    public GameObject groupMiniGameRewardAlert;
    public UILabel labelMiniGameRewardAlert;
    public Transform tranformRightCenter;
    public GameObject groupLoading;
    public GameObject groupBubblechatMenuClose;
    public GameObject groupActionsMenuClose;
    public GameObject groupEmotesMenuClose;
    public GameObject groupCantTrade;
    public GameObject skinButtonMaster2;
    /// <summary>
    /// When false, MUpdate ignores the Return key as a shortcut for opening chat.
    /// </summary>
    public bool chatOnEnter = true;
    /// <summary>
    /// HoldTween sets this to the inverse of its fade argument, so it is false while the HUD is
    /// faded.
    /// </summary>
    public bool fadeIfInactive = true;

    /// <summary>
    /// Order matters here. _instance is set first, so hudCamera and static callers work during the
    /// steps that follow. buttonMap, bubbleChatButton, chatButton, emoteButton and actionButton
    /// must already be assigned, because the collider caching dereferences them.
    /// </summary>
    public override void MAwake()
    {
        base.MAwake();
        _instance = this;
        // If the HUD has its own UIPanel and the HUD camera exists, the panel is anchored to that
        // camera with zero offsets.
        UIPanel p = gameObject.GetComponent<UIPanel>();
        if (p != null && UI_HUD_Camera.cam != null)
        {
            p.SetAnchor(UI_HUD_Camera.cam.gameObject, 0, 0, 0, 0);
        }

        UpdateUsernameLabel();

        // Cached so MUpdate can switch the map button's hit area on and off without a GetComponent
        // call every frame.
        _colliderButtonMap = buttonMap.GetComponent<BoxCollider>();

        // These listeners and the touch-hold subscription are removed in MOnDestroy.
        CoreMessageManager.AddListener("OnLogin", OnLoginEvent);
        CoreMessageManager.AddListener<FacilitatorCurrencyUpdateMessage>("OnCurrencyGifted", OnCurrencyGifted);
        CoreMessageManager.AddListener("OnHUDButtonPress", OnHudButtonPress);
        CoreMessageManager.AddListener("OnBuddyAdded", UpdateBuddyListAlert);
        CoreMessageManager.AddListener("OnMiniGameRewardUpdate", UpdateMiniGameRewardAlert);
        CoreMessageManager.AddListener<JagPushXtMessage>("Network.ep", OnJagPush);
        CoreMessageManager.AddListener<JagReadXtMessage>("Network.er", OnJagRead);
        CoreMessageManager.AddListener("Network.zg", OnUserVarGet);
        CoreMessageManager.AddListener<AvatarKillMessage>("Network.ak", OnAvatarKill);
        CoreMessageManager.AddListener<FacilitatorDisciplineMessage>("Network.fd", OnDisciplined);
        CoreMessageManager.AddListener("LevelLoaded", OnLevelLoaded);

        // Pressing and releasing a touch-hold fades the HUD in and out through OnTouchHold.
        SingletonManagerBase<TouchManager>.instance.OnTouchHold += OnTouchHold;

        // Both calls run once. Colliders or calendar skin objects added under the HUD later are
        // not picked up.
        FindColliders();
        SetupCalendarSkin();

        // The tutorial objects are captured once here, including inactive children.
        // ToggleTutorialElements and TurnOnAllTutorialObjects work only on this array.
        _tutorialObjects = gameObject.GetComponentsInChildren<UI_TutorialObject>();
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();
        CoreMessageManager.RemoveListener("OnBuddyAdded", UpdateBuddyListAlert);
        CoreMessageManager.RemoveListener("OnMiniGameRewardUpdate", UpdateMiniGameRewardAlert);
        CoreMessageManager.RemoveListener("Network.zg", OnUserVarGet);
        CoreMessageManager.RemoveListener("LevelLoaded", OnLevelLoaded);
        CoreMessageManager.RemoveListener("OnLogin", OnLoginEvent);
        CoreMessageManager.RemoveListener<FacilitatorCurrencyUpdateMessage>("OnCurrencyGifted", OnCurrencyGifted);
        CoreMessageManager.RemoveListener("OnHUDButtonPress", OnHudButtonPress);
        CoreMessageManager.RemoveListener<JagPushXtMessage>("Network.ep", OnJagPush);
        CoreMessageManager.RemoveListener<JagReadXtMessage>("Network.er", OnJagRead);
        CoreMessageManager.RemoveListener<AvatarKillMessage>("Network.ak", OnAvatarKill);
        CoreMessageManager.RemoveListener<FacilitatorDisciplineMessage>("Network.fd", OnDisciplined);
        // The TouchManager singleton may already be gone during shutdown, so it is null-checked
        // before unsubscribing.
        if (SingletonManagerBase<TouchManager>.instance != null)
        {
            SingletonManagerBase<TouchManager>.instance.OnTouchHold -= OnTouchHold;
        }

        // Clearing the static reference stops callers from reaching a destroyed HUD through
        // instance.
        _instance = null;
    }

    public override void MOnEnable()
    {
        base.MOnEnable();
        // These two listeners exist only while the HUD is enabled. Purchases and IAP lists that
        // arrive while it is disabled do not update the badges.
        CoreMessageManager.AddListener<AvatarBuyMessage>("Network.aa", OnAvatarPurchase);
        CoreMessageManager.AddListener<IAPAvailableListMessage>("Network.yil", OnIAPAvailable);

        if (physicsRaycaster == null)
        {
            physicsRaycaster = gameObject.GetComponentInParent<UnityEngine.EventSystems.PhysicsRaycaster>();
        }

        // Both badges are refreshed on every enable, because messages sent while disabled were not
        // seen. Passing null is allowed because UpdateMiniGameRewardAlert never reads its
        // argument.
        UpdateTreasureHuntCount();
        UpdateMiniGameRewardAlert(null);

        // In level "18713" both the pack button and the pack alert group stay hidden. The alert
        // group also needs the player to be in a pack.
        bool keyboardDebut = (SingletonManagerBase<RoomManager>.instance.CurrentLevelID == "18713");
        SharedUtils.SetActiveUI(groupPackButton, PackManager.packsEnabled && !keyboardDebut);
        SharedUtils.SetActiveUI(alertAll.group, PackManager.packsEnabled && PackManager.inPack && !keyboardDebut);
    }

    public override void OnDisable()
    {
        base.OnDisable();
        CoreMessageManager.RemoveListener<AvatarBuyMessage>("Network.aa", OnAvatarPurchase);
        CoreMessageManager.RemoveListener<IAPAvailableListMessage>("Network.yil", OnIAPAvailable);
    }

    /// <summary>
    /// Any avatar kill may change which allowed avatars the player owns, so the treasure-hunt badge
    /// is recomputed.
    /// </summary>
    private void OnAvatarKill(AvatarKillMessage inMessage)
    {
        UpdateTreasureHuntCount();
    }

    /// <summary>
    /// A skin applies only when its calendar def is available now. When several skins are
    /// available, they are applied in array order, so the later skin's colour wins on any sprite
    /// they share.
    /// </summary>
    void SetupCalendarSkin()
    {
        // Go through each skin we have
        for (int i = 0; i < customDateInfo.Length; i++)
        {
            CustomDateInfo skin = customDateInfo[i];
            // Null skins and null sprites are skipped, so partly filled inspector arrays do not
            // throw.
            if (skin == null)
            {
                continue;
            }

            // Check if this skin is available
            bool skinAvailable = SharedUtils.CalendarDateIsAvailable(skin.calendarDefID);
            if (skinAvailable)
            {
                // Change the colors on all sprites
                for (int n = 0; n < customDateInfo[i].spriteColorGroups.sprites.Length; n++)
                {
                    UISprite sprite = customDateInfo[i].spriteColorGroups.sprites[n];
                    if (sprite == null)
                    {
                        continue;
                    }

                    sprite.color = customDateInfo[i].spriteColorGroups.spriteColor;
                }

                // Turn off any objects that we don't want on that day
                for (int n = 0; n < customDateInfo[i].objectsOffIfAvailable.Length; n++)
                {
                    SharedUtils.SetActiveUI(customDateInfo[i].objectsOffIfAvailable[n], false);
                }
            }
        }
    }

    /// <summary>
    /// Inspector data for SetupCalendarSkin. calendarDefID is passed to
    /// SharedUtils.CalendarDateIsAvailable, and the other two fields are used only when that
    /// returns true.
    /// </summary>
    [Serializable]
    public class CustomDateInfo
    {
        [RootSelector("CalendarRef", "CalendarChartData", false, true)]
        public string calendarDefID = null;
        public GameObject[] objectsOffIfAvailable = null;
        public ColorSprites spriteColorGroups = null;
        [Serializable]
        public class ColorSprites
        {
            public UISprite[] sprites = null;
            public Color spriteColor;
        }
    }

    [Serializable]
    public class UIKeyboardTopBar
    {
        public GameObject groupKeyboardTopBar;
        public UILabel labelKeyboardTopBar;
    }

    /// <summary>
    /// While the loading canvas is active, a hold never fades the HUD and always forces it back in.
    /// Otherwise the hold state is passed straight to HoldTween.
    /// </summary>
    private void OnTouchHold(bool inHold)
    {
        if (UI_Loading.instance != null
            && UI_Loading.instance.canvas.gameObject.activeSelf)
        {
            // If the loading screen is active, fade the game back in
            HoldTween(false, false);

            return;
        }

        // Tween depending on the hold state
        HoldTween(inHold, inHold);
    }

    /// <summary>
    /// A count of 0 or less hides the group. The "n0" format groups digits for the current culture,
    /// for example 1234 becomes "1,234" under an English culture.
    /// </summary>
    public void SetTreasureHuntCount(int inTreasureHuntCount)
    {
        SharedUtils.SetActiveUI(groupCurrentTreasureHunts, inTreasureHuntCount > 0);

        if (labelCurrentTreasureHunts != null)
        {
            labelCurrentTreasureHunts.text = inTreasureHuntCount.ToString("n0");
        }
    }

    /// <summary>
    /// A hunt counts only if it exists, is available, lists at least one allowed avatar and is not
    /// in today's completed list. When includeOnlyPlayable is true, the player must also own at
    /// least one of the allowed avatars. Example: allowedAvatars [A, B] and the player owns 0 A and
    /// 2 B, so foundPlayable is true and the hunt counts unless it was completed today. With
    /// includeOnlyPlayable false, owning neither avatar still counts.
    /// </summary>
    private bool TreasureHuntAvailable(TreasureHuntDef inTreasureHuntDef, bool includeOnlyPlayable)
    {
        if (inTreasureHuntDef == null)
        {
            return false;
        }

        if (!inTreasureHuntDef.IsAvailable)
        {
            return false;
        }

        bool foundPlayable = false;

        // The loop does not break on the first match. It only sets a flag, so the result is the
        // same whichever avatar matches.
        for (int w = 0; w < inTreasureHuntDef.allowedAvatars.Count; w++)
        {
            if (UserInfo.Me.GetNumAvatarsWithDefID(inTreasureHuntDef.allowedAvatars[w]) > 0)
            {
                foundPlayable = true;
            }
        }

        bool foundInCompleted = UserInfo.Me.treasureHuntDefIdsCompletedToday.Contains(inTreasureHuntDef.defID);

        if (inTreasureHuntDef != null && inTreasureHuntDef.allowedAvatars.Count > 0 && !foundInCompleted)
        {
            if (foundPlayable || (!includeOnlyPlayable))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Hunts are sorted into three lists by the date type of their schedule's calendar, and only
    /// one list is returned. The priority is RANGE, then any other date type, then EVERYDAY.
    /// Example: a RANGE schedule with no available hunts and an EVERYDAY schedule with two
    /// available hunts leaves resultRange and resultFallback empty, so the two everyday hunts are
    /// returned. A caller always gets a new list, never null.
    /// </summary>
    public List<TreasureHuntDef> GetTreasureHuntsAvailableToday(bool includeOnlyPlayable = true)
    {
        if (ChartDataObject<TreasureHuntDef, TreasureHuntChartData>.instance == null)
        {
            return new List<TreasureHuntDef>();
        }

        List<TreasureHuntDef> resultRange = new List<TreasureHuntDef>();
        List<TreasureHuntDef> resultEveryday = new List<TreasureHuntDef>();
        List<TreasureHuntDef> resultFallback = new List<TreasureHuntDef>();

        for (int i = 0; i < ChartDataObject<TreasureHuntScheduleDef, TreasureHuntScheduleChartData>.instance.defList.Count; i++)
        {
            TreasureHuntScheduleDef tshDef = ChartDataObject<TreasureHuntScheduleDef, TreasureHuntScheduleChartData>.instance.defList[i];
            if (tshDef == null)
            {
                continue;
            }

            // Schedules whose calendar def is not available right now are skipped entirely.
            CalendarDef calDef = ChartDataObject<CalendarDef, CalendarChartData>.GetDefWithDefID(tshDef.dateRef);
            if (!calDef.IsAvailable)
            {
                continue;
            }

            // Found a range, go through all the treasure hunts and see if we can do it
            if (calDef.dateType == CalendarDef.EDate.RANGE)
            {
                // The three branches below are the same except for which list they fill. A change
                // to one must be copied to the others.
                for (int z = 0; z < tshDef.treasureHuntRefArray.Count; z++)
                {
                    TreasureHuntDef treasureHuntDef = ChartDataObject<TreasureHuntDef, TreasureHuntChartData>.GetDefWithDefID(tshDef.treasureHuntRefArray[z]);
                    if (treasureHuntDef == null)
                    {
                        continue;
                    }

                    bool available = TreasureHuntAvailable(treasureHuntDef, includeOnlyPlayable);

                    if (available)
                    {
                        resultRange.Add(treasureHuntDef);
                    }
                }
            }
            else if (calDef.dateType == CalendarDef.EDate.EVERYDAY)
            {
                for (int z = 0; z < tshDef.treasureHuntRefArray.Count; z++)
                {
                    TreasureHuntDef treasureHuntDef = ChartDataObject<TreasureHuntDef, TreasureHuntChartData>.GetDefWithDefID(tshDef.treasureHuntRefArray[z]);
                    if (treasureHuntDef == null)
                    {
                        continue;
                    }

                    bool available = TreasureHuntAvailable(treasureHuntDef, includeOnlyPlayable);

                    if (available)
                    {
                        resultEveryday.Add(treasureHuntDef);
                    }
                }
            }
            // Fallback
            else
            {
                for (int z = 0; z < tshDef.treasureHuntRefArray.Count; z++)
                {
                    TreasureHuntDef treasureHuntDef = ChartDataObject<TreasureHuntDef, TreasureHuntChartData>.GetDefWithDefID(tshDef.treasureHuntRefArray[z]);
                    if (treasureHuntDef == null)
                    {
                        continue;
                    }

                    bool available = TreasureHuntAvailable(treasureHuntDef, includeOnlyPlayable);

                    if (available)
                    {
                        resultFallback.Add(treasureHuntDef);
                    }
                }
            }
        }

        // Over all return
        if (resultRange.Count > 0)
        {
            return resultRange;
        }
        else if (resultFallback.Count > 0)
        {
            return resultFallback;
        }
        else if (resultEveryday.Count > 0)
        {
            return resultEveryday;
        }

        return new List<TreasureHuntDef>();
    }

    /// <summary>
    /// The badge uses the default includeOnlyPlayable of true, so it counts only hunts the player
    /// can enter with an avatar they own. BtnClicked_TreasureHunts counts with false.
    /// </summary>
    public void UpdateTreasureHuntCount()
    {
        int count = GetTreasureHuntsAvailableToday().Count;
        SetTreasureHuntCount(count);
    }

    public List<Rect> GetIgnoredTouchRegions()
    {
        return null;
    }

    /// <summary>
    /// A null ID clears the icon texture. Otherwise the icon is loaded through the image-def
    /// helper.
    /// </summary>
    public void SetHotspotIcon(string inImageDefID)
    {
        if (inImageDefID == null)
        {
            hotspotIcon.mainTexture = null;
        }
        else
        {
            SharedUtils.SetIconUsingImageDefID(inImageDefID, hotspotIcon, SharedUtils.EImageQuality.DeviceHigh, null, true, true, true);
        }
    }

    /// <summary>
    /// Nothing here runs until Core.Loaded is true. After that it runs every frame, so each check
    /// below repeats continuously and is not an event.
    /// </summary>
    public override void MUpdate()
    {
        base.MUpdate();

        if (!Core.Loaded)
        {
            return;
        }

        if (_instance != this)
        {
            _instance = this;
        }

        // Disable all buttons in the debut room
        bool keyboardDebut = (SingletonManagerBase<RoomManager>.instance.CurrentLevelID == "18713");
        SharedUtils.SetActiveUI(groupPackButton, PackManager.packsEnabled && !keyboardDebut);
        SharedUtils.SetActiveUI(groupCurrentTreasureHunts2, !keyboardDebut);
        SharedUtils.SetActiveUI(labelTutorial.gameObject, keyboardDebut);
        SharedUtils.SetActiveUI(labelCurrentLevel.gameObject, !keyboardDebut);
        buttonNamebadge.enabled = !keyboardDebut;
        // The disabled colour is compared before it is written, so the colour of both buttons is
        // assigned only on the frame the room state flips. buttonMap's colour stands in for both
        // buttons.
        if (keyboardDebut && buttonMap.disabledColor != SharedUtils.SetColor(0, 0, 0, 110))
        {
            buttonDen.disabledColor = SharedUtils.SetColor(0, 0, 0, 110);
            buttonMap.disabledColor = SharedUtils.SetColor(0, 0, 0, 110);
        }
        else if (!keyboardDebut && buttonMap.disabledColor != SharedUtils.SetColor(0, 0, 0, 0))
        {
            buttonDen.disabledColor = SharedUtils.SetColor(0, 0, 0, 0);
            buttonMap.disabledColor = SharedUtils.SetColor(0, 0, 0, 0);
        }

        if (Avatar_Local.instance != null && Avatar_Local.instance.Mover != null
            && _colliderButtonMap != null)
        {
            // The map button can be hit only while the local avatar is moving freely in the world
            // and the room is not "18713".
            _colliderButtonMap.enabled = Avatar_Local.instance.Mover.State == ActorMoverState.MoveInWorld && !keyboardDebut;
        }

        bool inDen = DenManager.MyDen;

        // The den and normal bottom-right groups are mutually exclusive and depend on
        // DenManager.MyDen.
        SharedUtils.SetActiveUI(groupBR_DEN, inDen);
        SharedUtils.SetActiveUI(groupDenHotSpotButton, inDen && SingletonManagerBase<HotSpotManager>.instance != null);
        SharedUtils.SetActiveUI(groupBR_HUD, !inDen);
        SharedUtils.SetActiveUI(groupIsGuest, UserInfo.Me.IsGuest);

        // This block runs only on the first frame after the level ID changes. _lastLevel starts
        // empty, so it also runs on the first loaded frame.
        if (_lastLevel != SingletonManagerBase<RoomManager>.instance.CurrentLevelID)
        {
            // The store button is shown only in the three store interiors named here.
            SharedUtils.SetActiveUI(groupStoreButton, SingletonManagerBase<RoomManager>.instance.CurrentLevelID == "Jamaa/Interior_Jam_Mart"
                || SingletonManagerBase<RoomManager>.instance.CurrentLevelID == "Sarepia_Forest/Interior_Flag_Store"
                || SingletonManagerBase<RoomManager>.instance.CurrentLevelID == "Jamaa/Interior_Store"
            );
            _lastLevel = SingletonManagerBase<RoomManager>.instance.CurrentLevelID;
            // The HUD tweens in only for WORLD, DEN and HIDEOUT levels. Other level types keep
            // whatever tween state they had.
            bool areWeInGame = (SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.levelType == ELevelType.WORLD || SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.levelType == ELevelType.DEN || SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.levelType == ELevelType.HIDEOUT);

            if (areWeInGame)
            {
                TweenIn();
            }
        }

        // See if the user has pressed enter to chat
        if (Input.GetKeyDown(KeyCode.Return) && chatOnEnter && isVisible
            && SingletonManagerBase<RoomManager>.instance.IsWorld
            && UI_Window_Packs.instance == null)
        {
            OpenChat();
        }

        // Check if the avatar icon is correct
        if (Avatar_Local.instance != null
            && Avatar_Local.instance.AvatarIcon != null)
        {
            // When the avatar icon texture changes, a previously held icon causes
            // CoreSharedUtils.ClearAssets before the new icon is shown. The first icon assigned
            // skips that clear.
            if (_avatarIcon == null
                || _avatarIcon != Avatar_Local.instance.AvatarIcon)
            {
                if (_avatarIcon != null)
                {
                    _avatarIcon = null;
                    CoreSharedUtils.ClearAssets(false, true);
                }

                _avatarIcon = Avatar_Local.instance.AvatarIcon;
                UpdateAvatarIcon();
            }
        }

        // Visibility starts true, and each check below can only turn it off. The first match
        // decides, and later checks are skipped through the visible guard.
        bool visible = true;

        if (visible && SingletonManagerBase<HotSpotManager>.instance != null && SingletonManagerBase<HotSpotManager>.instance.currentHotSpotState != HotSpotManager.EHotSpotState.NONE)
        {
            visible = false;
        }

        if (visible && SingletonManagerBase<DenManager>.instance != null && SingletonManagerBase<DenManager>.instance.isCustomizing)
        {
            visible = false;
        }

        if (visible && SingletonManagerBase<RoomManager>.instance != null && SingletonManagerBase<RoomManager>.instance.CurrentLevelDef != null)
        {
            // Main menu, lobby and mini-game levels always hide the HUD.
            if (SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.levelType == ELevelType.MAIN_MENU)
            {
                visible = false;
            }
            else if (SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.levelType == ELevelType.LOBBY)
            {
                visible = false;
            }
            else if (SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.levelType == ELevelType.MINIGAME)
            {
                visible = false;
            }
        }

        // Any of these windows being open or opening hides the HUD until it closes.
        if (visible && UI_Window_Account_Login.instance != null && UI_Window_Account_Login.instance.IsOpenOrOpening)
        {
            visible = false;
        }

        if (visible && UI_Window_AvatarSwitch.instance != null && UI_Window_AvatarSwitch.instance.IsOpenOrOpening)
        {
            visible = false;
        }

        if (visible && UI_Window_AvatarCreate.instance != null && UI_Window_AvatarCreate.instance.IsOpenOrOpening)
        {
            visible = false;
        }

        if (visible && UI_Window_DailyGifts.instance != null && UI_Window_DailyGifts.instance.IsOpenOrOpening)
        {
            visible = false;
        }

        if (visible && UI_Window_FittingRoom.instance != null && UI_Window_FittingRoom.instance.IsOpenOrOpening)
        {
            visible = false;
        }

        if (visible && UI_Window_Map3D.instance != null && UI_Window_Map3D.instance.IsOpenOrOpening)
        {
            visible = false;
        }

        if (visible && UI_Window_PetShop.instance != null && UI_Window_PetShop.instance.IsOpenOrOpening)
        {
            visible = false;
        }

        if (visible && UI_Window_IAP.instance != null && UI_Window_IAP.instance.IsOpenOrOpening)
        {
            visible = false;
        }

        if (visible && UI_AvatarCustomizer.instance != null && UI_AvatarCustomizer.instance.IsOpenOrOpening)
        {
            visible = false;
        }

        if (visible && UI_Shop.instance != null && UI_Shop.instance.IsOpenOrOpening)
        {
            visible = false;
        }

        // Update visibility
        SetVisibility(visible);
    }

    /// <summary>
    /// Starts empty so the room-change block in MUpdate runs on the first loaded frame.
    /// </summary>
    private string _lastLevel = string.Empty;

    /// <summary>
    /// The last visibility computed by MUpdate. It also decides whether the Return key may open
    /// chat.
    /// </summary>
    private bool isVisible = true;

    /// <summary>
    /// The HUD root is switched only when its hierarchy-active state differs from the requested
    /// value, which avoids calling SetActiveUI every frame.
    /// </summary>
    private void SetVisibility(bool inValue)
    {
        isVisible = inValue;

        if (groupOnOff.activeInHierarchy != isVisible)
        {
            SharedUtils.SetActiveUI(groupOnOff, isVisible);
        }
    }

    /// <summary>
    /// One UI movie player is attached per MoviePlayer. Any existing child on the target counts as
    /// already set up, so calling this again is a no-op. The new player is parented at the target's
    /// origin with no rotation and scaled to 0.005 before Setup is given the source player.
    /// </summary>
    public void ExternalMoviePlayer(MoviePlayer inMoviePlayer)
    {
        if (inMoviePlayer == null
            || inMoviePlayer.transform.childCount > 0)
        {
            return;
        }

        UI_MoviePlayer newMoviePlayer = SharedUtils.Instance(prefabMoviePlayer, inMoviePlayer.transform.position, CoreSharedUtils.Identity) as UI_MoviePlayer;
        newMoviePlayer.transform.parent = inMoviePlayer.transform;
        newMoviePlayer.transform.localPosition = CoreSharedUtils.Zero;
        newMoviePlayer.transform.localRotation = CoreSharedUtils.Identity;
        newMoviePlayer.transform.localScale = CoreSharedUtils.One * 0.005f;
        newMoviePlayer.Setup(inMoviePlayer);
    }

    public void BtnClicked_Den()
    {
        // Loads the local user's own den by username, then closes every open window.
        SingletonManagerBase<RoomManager>.instance.LoadDenLevel(UserInfo.Me.UserName);
        AJPWWindowManager.CloseAll();
    }

    /// <summary>
    /// Hides the currency panel and plays the "UI_HUD" tween group forward. TweenIn plays the same
    /// group in reverse.
    /// </summary>
    public void TweenOut()
    {
        currency.HideCurrency();
        UIUtils.PlayTweenGroup("UI_HUD", true);
    }

    public void TweenIn()
    {
        UIUtils.PlayTweenGroup("UI_HUD", false);
    }

    /// <summary>
    /// Fading (InBool true) plays the "UI_HUD_Fade" group forward, sets fadeIfInactive to false and
    /// disables the physics raycaster, so world objects stop receiving clicks. Unfading restores
    /// all three.
    /// </summary>
    public void HoldTween(bool InBool, bool disableColliders)
    {
        UIUtils.PlayTweenGroup("UI_HUD_Fade", InBool, false);
        fadedHUD = InBool;

        if (InBool == false)
        {
            fadeIfInactive = true;
        }
        else
        {
            fadeIfInactive = false;
        }

        if (physicsRaycaster)
        {
            physicsRaycaster.enabled = !InBool;
        }
    }

    public void SetRoomName(string inDisplayName, string inDisplayNameDefID)
    {
        // A def ID of "0" is treated as absent, like an invalid ID, and the raw display name is
        // shown instead.
        if (BaseDef.isValidDefID(inDisplayNameDefID) && inDisplayNameDefID != "0")
        {
            labelCurrentLevel.text = LocalizationChartData.GetString(inDisplayNameDefID);
        }
        else
        {
            labelCurrentLevel.text = inDisplayName;
        }
    }

    /// <summary>
    /// Shows or hides every bundle-load info group together.
    /// </summary>
    public void ToggleBundleLoadInfo(bool inBool)
    {
        for (int i = 0; i < groupBundleLoadInfo.Length; i++)
        {
            SharedUtils.SetActiveUI(groupBundleLoadInfo[i], inBool);
        }
    }

    private void OnLoginEvent(Message inMessage)
    {
        LoginStatus status = inMessage.GetParam<LoginStatus>("status");
        // Badges are refreshed only on a successful login. The IAP promo count is skipped if the
        // IAP manager does not exist yet.
        if (status == LoginStatus.Success)
        {
            UpdateUnreadJags();
            UpdateCanChat();
            UpdateCanTrade();
            if (SingletonManagerBase<IAPManager>.instance != null)
            {
                UpdateIAPPromoCount(SingletonManagerBase<IAPManager>.instance.GetAllAvailableIAPDefs());
            }
        }
    }

    private void OnDisciplined(FacilitatorDisciplineMessage inMessage)
    {
        // Discipline code "fc" refreshes the chat-blocked indicator and "fg" refreshes the
        // trade-blocked indicator. Any other code is ignored.
        switch (inMessage.DisciplineType)
        {
            case "fc":
                UpdateCanChat();
                break;

            case "fg":
                UpdateCanTrade();
                break;
        }
    }

    /// <summary>
    /// Reads bits of user var "20515" to choose a tutorial window for the current room. The den
    /// window needs bit 0 clear, and the aquarium window needs bit 0 set, so at most one of those
    /// two opens in a single call. The hideout window uses bit 16 and the level "37842" window uses
    /// bit 13.
    /// </summary>
    private void CheckTutorials()
    {
        // Check that we have logged in
        if (!NetworkManager.IsLoggedIn || NetworkManager.IsFakeServerMode)
        {
            return;
        }

        bool foundDenTutorial = UserInfo.Me.GetUserVarBit("20515", 0);
        bool foundHideoutTutorial = UserInfo.Me.GetUserVarBit("20515", 16);

        // Den
        bool inDen = DenManager.MyDen;
        if (inDen && foundDenTutorial == false)
        {
            AJPWWindowManager.OpenWindow<UI_Window_DenTutorial>("UI_Window_DenTutorial");
        }

        bool inHideout = DenManager.MyHideout;
        if (inHideout && foundHideoutTutorial == false)
        {
            AJPWWindowManager.OpenWindow<UI_Window_HideoutTutorial>("UI_Window_HideoutTutorial");
        }

        bool foundAquariumTutorial = UserInfo.Me.GetUserVarBit("20515", 10);
        if (inDen && foundDenTutorial && foundAquariumTutorial == false && SingletonManagerBase<HotSpotManager>.instance != null)
        {
            AJPWWindowManager.OpenWindow<UI_Window_DenTutorialAquarium>("UI_Window_DenTutorialAquarium");
        }

        // Show carnival tutorial
        bool carnivalBit = UserInfo.Me.GetUserVarBit("20515", 13);
        if (SingletonManagerBase<RoomManager>.instance.CurrentLevelID == "37842")
        {
            if (!carnivalBit)
            {
                AJPWWindowManager.OpenWindow<UI_Window_Tutorial_Carnival>("UI_Window_Tutorial_Carnival");
            }
        }
    }

    /// <summary>
    /// Runs on every "LevelLoaded" message. It tweens the HUD in and checks tutorials for the new
    /// room. After leaving level "18713", it also starts PostTutorialFix.
    /// </summary>
    private void OnLevelLoaded(Message inMessage)
    {
        TweenIn();

        SharedUtils.SetActiveUI(groupDenHotSpotButton, SingletonManagerBase<HotSpotManager>.instance != null);
        CheckTutorials();

        // Check if we're in the debut room and we've finished the tutorial
        if (SingletonManagerBase<RoomManager>.instance != null && SingletonManagerBase<RoomManager>.instance.PreviousLevelDef == ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID("18713"))
        {
            StartCoroutine(PostTutorialFix());
        }

        // When the HUD root is active, it is hidden and shown again so its children re-enable for
        // the new level. SetVisibility only acts on a change, so this forces the toggle.
        if (groupOnOff.activeSelf)
        {
            SetVisibility(false);
            SetVisibility(true);
        }

        // Update currency
        currencyButton.isEnabled = false;
        currencyButton.isEnabled = true;
        currency.HideCurrency();

        // Update username
        UpdateUsernameLabel();

        TravelingSalesman.Check();
    }

    /// <summary>
    /// Unfades the HUD and turns every tutorial object on. It then waits three frames before
    /// repositioning the top-left grid and re-toggling its group, so the layout sees the newly
    /// activated children.
    /// </summary>
    private IEnumerator PostTutorialFix()
    {
        OnTouchHold(false);
        TurnOnAllTutorialObjects();

        yield return null;
        yield return null;
        yield return null;

        gridTLMenu.Reposition();
        SharedUtils.SetActiveUI(groupTopLeft, false);
        SharedUtils.SetActiveUI(groupTopLeft, true);
    }

    public void UpdateCanChat()
    {
        SharedUtils.SetActiveUI(groupBubbleChatOff, !UserInfo.Me.CanBubbleChat);
    }

    public void UpdateCanTrade()
    {
        SharedUtils.SetActiveUI(groupCantTrade, UserInfo.Me.IsTradeAndGiftingSuspended);
    }

    public void UpdateUnreadJags()
    {
        int unreadJags = UserInfo.Me.NumUnreadJags;
        // The "#" format gives an empty string for 0. The icon is hidden in that case anyway,
        // because it shows only when the count is above 0.
        unreadJagsNumber.text = unreadJags.ToString("#");
        SharedUtils.SetActiveUI(unreadJagsIcon, unreadJags > 0);
    }

    public void BtnClicked_Store2D()
    {
    }

    public void BtnClicked_SwitchAvatar()
    {
        Loading(true);
        UI_AvatarCustomizer.Open(UI_AvatarCustomizer.Mode.Avatar, UI_Window_AvatarClothing.Menu.Switch);
    }

    public void UpdateUsernameLabel()
    {
        if (UserInfo.Me.User != null)
        {
            labelUsername.text = UserInfo.Me.User.GetUserName(true);
        }
    }

    #region Chat and Emote Buttons

    /// <summary>
    /// The four PlayClickTween_* methods each play their named tween group forward. Open and close
    /// handlers call them after opening or closing the matching window.
    /// </summary>
    public void PlayClickTween_Actions()
    {
        UIUtils.PlayTweenGroup("Actions_Click", true);
    }

    public void PlayClickTween_Emotes()
    {
        UIUtils.PlayTweenGroup("Emotes_Click", true);
    }

    public void PlayClickTween_BubbleChat()
    {
        UIUtils.PlayTweenGroup("BubbleChat_Click", true);
    }

    public void PlayClickTween_Chat()
    {
        UIUtils.PlayTweenGroup("KeyboardChat_Click", true);
    }

    public void PlayClickTween_JamCam()
    {
        // This overload takes the HUD GameObject and a numeric group rather than a group name.
        UIUtils.PlayTweenGroup(this.gameObject, 92, true);
    }

    public void CloseEmoteWindow()
    {
        AJPWWindowManager.CloseWindow("UI_Window_Emotes", animating: true);
    }

    public void CloseActionsWindow()
    {
        AJPWWindowManager.CloseWindow("UI_Window_Actions", animating: true);
    }

    public void CloseChatWindow()
    {
        AJPWWindowManager.CloseWindow("UI_Window_Chat", animating: true);
    }

    public void CloseBubbleChatWindow()
    {
        // The bubble-chat window closes without animation, unlike the emote, actions and chat
        // windows above.
        AJPWWindowManager.CloseWindow("UI_Window_BubbleChat", animating: false);
    }

    #endregion Chat and Emote Buttons

    public void ToggleDenCustomizeButton(bool inBool)
    {
        SharedUtils.SetActiveUI(groupBR_DEN, inBool);
    }

    /// <summary>
    /// Each bottom-right group that is active is toggled off and on to re-run its enable handling.
    /// Inactive groups are left as they are.
    /// </summary>
    public void RefreshDenButtons()
    {
        if (groupBR_DEN.activeSelf)
        {
            SharedUtils.SetActiveUI(groupBR_DEN, false);
            SharedUtils.SetActiveUI(groupBR_DEN, true);
        }

        if (groupBR_HUD.activeSelf)
        {
            SharedUtils.SetActiveUI(groupBR_HUD, false);
            SharedUtils.SetActiveUI(groupBR_HUD, true);
        }
    }

    public void ToggleChatCloseButton(bool inBool)
    {
        SharedUtils.SetActiveUI(groupChatCloseButton, inBool);
    }

    public void ToggleBubbleChatCloseButton(bool inBool)
    {
        SharedUtils.SetActiveUI(groupBubbleChatCloseButton, inBool);
        // The bubble-chat open button and its close button are shown in opposite states.
        SharedUtils.SetActiveUI(bubbleChatButton.gameObject, !inBool);
    }

    #region Customization Buttons

    public void BtnClicked_Mode_Customize()
    {
        // Make sure we're not loading actions
        if (Avatar_Local.instance == null
            || Avatar_Local.instance.Mover.State != ActorMoverState.MoveInWorld)
        {
            return;
        }

        AJPWWindowManager.CloseAll(true);

        // Close the chat history panel
        SharedUtils.SetActiveUI(UI_ChatHistory.instance.chatHistory.panelChatHistoryPanel.gameObject, false);

        UI_DenCustomize.Open(UI_DenCustomize.Menu.Furniture);
    }

    public void BtnClicked_CustomizeAvatar()
    {
        Loading(true);
        UI_AvatarCustomizer.Open(UI_AvatarCustomizer.Mode.Avatar, UI_Window_AvatarClothing.Menu.Clothing);
    }

    #endregion Customization Buttons

    public void BtnClicked_OpenBuddyList()
    {
        Loading(true);
        AJPWWindowManager.OpenWindow<UI_BuddyList>("UI_Window_BuddyList");
    }

    public void BtnClicked_Settings()
    {
        Loading(true);
        AJPWWindowManager.OpenWindow<UI_Settings>("UI_Window_Settings");
    }

    public void BtnClicked_JagInbox()
    {
        Loading(true);
        AJPWWindowManager.OpenWindow<UI_Inbox>("UI_Window_Mail");
    }

    public void BtnClicked_TreasureHunts()
    {
        // Counts with includeOnlyPlayable false. A hunt the player has no avatar for still leads
        // into the mini-game. Only an empty list shows the popup, and that also queues the
        // notifications popup.
        int count = GetTreasureHuntsAvailableToday(false).Count;
        if (count == 0)
        {
            AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("21251"));

            SharedUtils.QueueRegisterForNotificationsPopupIfNeverSeen();
        }
        else
        {
            Loading(true);
            // Loads mini-game def "20979" with two "0" parameters.
            SharedUtils.LoadMiniGame(ChartDataObject<MiniGameDef, MiniGameChartData>.GetDefWithDefID("20979"), new List<string> { "0", "0" });
        }
    }

    public void OpenChat()
    {
        // When Russian is selected but not supported, a popup is shown and chat does not open.
        if (SharedUtils.RussianSupported == false && GlobalSettingsManager.instance.language == UnityEngine.SystemLanguage.Russian)
        {
            string message_string = LocalizationChartData.GetString("43032");
            string buttonYes = "";

            AJPWWindowManager.QueuePopupOK(message_string, buttonYes);
            return;
        }

        // The custom keyboard is opened only if it is not already open. Without it, the chat
        // window is opened instead.
        if (KeyboardManager.CustomKeyboardAvailable)
        {
            if (!SingletonManagerBase<KeyboardManager>.instance.IsOpen)
            {
                SingletonManagerBase<KeyboardManager>.instance.Open(KeyboardType.Chat);
            }
        }
        else
        {
            AJPWWindowManager.OpenWindow<UI_Window_Chat>("UI_Window_Chat");
        }
    }

    public void BtnClicked_Chat()
    {
        OpenChat();
    }

    public void BtnClicked_OpenTradeWindow()
    {
        Loading(true);
        // Loading(true) has already been shown when trade is suspended, so this early return
        // clears it.
        if (UserInfo.Me.IsTradeAndGiftingSuspended)
        {
            Loading(false);
            AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("20349"));
            return;
        }
        // OpenBundledWindow runs on the GCR object, so the download continues even if this HUD is
        // disabled.
        GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_Trade", OnTradeWindowDownloaded));
        // The HUD root is hidden while the bundled trade window downloads. OnTradeWindowDownloaded
        // clears the loading indicator and puts the window in edit mode.
        SharedUtils.SetActiveUI(groupOnOff, false);
    }

    private void OnTradeWindowDownloaded(FENSANOR.NGUI.AJPWWindow inWindow)
    {
        Loading(false);
        UI_Window_Trade window = AJPWWindowManager.GetWindow("UI_Window_Trade") as UI_Window_Trade;
        if (window)
        {
            window.SetMode(UI_Window_Trade.Mode.Edit);
        }
    }

    public void BtnClicked_OpenMap()
    {
        Loading(true);
        GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_Map3D", OnMapDownloaded));
    }

    private void OnMapDownloaded(FENSANOR.NGUI.AJPWWindow inWindow)
    {
        Loading(false);
        // The map callback closes all other windows before setting up the map, so only the map
        // remains.
        AJPWWindowManager.CloseAll(true);

        UI_Window_Map3D.instance.Setup();
    }

    private void OnUserVarGet(Message inMessage)
    {
        UpdateBuddyListAlert();
    }

    void UpdateBuddyListAlert(Message inMessage)
    {
        UpdateBuddyListAlert();
    }

    /// <summary>
    /// The alert is switched off first and then re-enabled only when the achievement manager
    /// reports uncollected mini-game rewards above 0. A missing manager leaves it hidden.
    /// </summary>
    void UpdateMiniGameRewardAlert(Message inMessage)
    {
        groupMiniGameRewardAlert.SetActive(false);

        if (SingletonManagerBase<AchievementManager>.instance &&
            SingletonManagerBase<AchievementManager>.instance.UncollectedMiniGameRewards > 0)
        {
            groupMiniGameRewardAlert.SetActive(true);
            labelMiniGameRewardAlert.text = "!";
        }
    }

    /// <summary>
    /// A pushed jag updates the counter, plays the counter sound and plays the "OnJagReceived"
    /// tween. A read jag only updates the counter.
    /// </summary>
    void OnJagPush(JagPushXtMessage inMessage)
    {
        UpdateUnreadJags();

        CoreAudioManager.PlayUISound(jagCounterSound);
        UIUtils.PlayTweenGroup("OnJagReceived", true);
    }

    void OnJagRead(JagReadXtMessage inMessage)
    {
        UpdateUnreadJags();
    }

    public void UpdateBuddyListAlert()
    {
        UpdateBuddyAlert();
    }

    /// <summary>
    /// The label always shows the buddy count. The alert group is shown only when bit 2 of user var
    /// "20515" is clear, the player has at least one buddy and the room is not "18713".
    /// </summary>
    private void UpdateBuddyAlert()
    {
        labelBuddyListAlert.text = SingletonManagerBase<BuddyManager>.instance.Buddies.Count.ToString();

        bool hideOutBit = UserInfo.Me.GetUserVarBit("20515", 2);

        SharedUtils.SetActiveUI(groupBuddyListAlert, hideOutBit == false && SingletonManagerBase<BuddyManager>.instance.Buddies.Count > 0 && SingletonManagerBase<RoomManager>.instance.CurrentLevelID != "18713");
    }

    void OnCurrencyGifted(FacilitatorCurrencyUpdateMessage inMessage)
    {
        string popupString = null;
        // A change of exactly 1 uses one string ID and any other amount uses a second one, for
        // each currency. Currency types not listed leave popupString null, so no popup is shown.
        switch (inMessage.CurrencyType)
        {
            case CurrencyType.Gems:
                if (inMessage.CurrencyChange == 1)
                {
                    popupString = "17200";
                }
                else
                {
                    popupString = "17202";
                }

                break;
            case CurrencyType.Sapphires:
                if (inMessage.CurrencyChange == 1)
                {
                    popupString = "17203";
                }
                else
                {
                    popupString = "17201";
                }

                break;
            case CurrencyType.Tickets:
                if (inMessage.CurrencyChange == 1)
                {
                    popupString = "38737";
                }
                else
                {
                    popupString = "38736";
                }

                break;
        }

        if (popupString != null)
        {
            // Only gifts from InGameMod or WebAdminPanel produce a popup. The amount is formatted
            // into the chosen localized string.
            switch (inMessage.CurrencyGiftType)
            {
                case CurrencyGiftType.InGameMod:
                case CurrencyGiftType.WebAdminPanel:
                    AJPWWindowManager.QueuePopupOK(LocalizationChartData.Format(popupString, SharedUtils.FormatNumber(inMessage.CurrencyChange)));
                    break;
            }
        }
    }

    public UITexture textureAvatarCustomize;

    /// <summary>
    /// The texture currently shown is unloaded through Resources.UnloadAsset before the new icon
    /// replaces it, unless it is already the new icon. MakePixelPerfect then resizes the widget to
    /// the texture.
    /// </summary>
    public void UpdateAvatarIcon()
    {
        if (textureAvatarCustomize.mainTexture != _avatarIcon)
        {
            Resources.UnloadAsset(textureAvatarCustomize.mainTexture);
        }

        textureAvatarCustomize.mainTexture = _avatarIcon;
        textureAvatarCustomize.MakePixelPerfect();
    }

    private Texture2D _avatarIcon = null;

    public GameObject groupAvatarSwitching = null;

    public void BtnClicked_BubbleChat()
    {
        UI_Window_BubbleChat.OpenWindow(UI_Window_BubbleChat.Mode.Chat);
        PlayClickTween_BubbleChat();

        // Opening bubble chat also closes the packs window.
        AJPWWindowManager.CloseWindow("UI_Window_Packs");
    }

    public void BtnClicked_BubbleChatClose()
    {
        UI_Window_BubbleChat.CloseWindow();
        PlayClickTween_BubbleChat();
    }

    public void BtnClicked_Actions()
    {
        WindowUtils.OpenActions();
        PlayClickTween_Actions();
    }

    public void BtnClicked_ActionsClose()
    {
        AJPWWindowManager.CloseWindow("UI_Window_Actions");
        PlayClickTween_Actions();
    }

    public void BtnClicked_Emotes()
    {
        WindowUtils.OpenEmotes();
        PlayClickTween_Emotes();
    }

    public void BtnClicked_EmotesClose()
    {
        // Don't close the emote window if it's debutRoom (can't open it again)
        if (SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.defID != "18713")
        {
            AJPWWindowManager.CloseWindow("UI_Window_Emotes");
            PlayClickTween_Emotes();
        }
    }

    #region Debug

    public void DebugHideUI()
    {
        SharedUtils.SetActiveUI(UI_Debug.instance.groupOnOff, false);
        SharedUtils.SetActiveUI(groupDebugHUDOn, true);
    }

    public void DebugShowUI()
    {
        SharedUtils.SetActiveUI(UI_Debug.instance.groupOnOff, true);
        SharedUtils.SetActiveUI(groupDebugHUDOn, false);
    }

    public void BtnClicked_LogOut()
    {
        AJPWWindowManager.QueuePopupYesNo(LocalizationChartData.GetString("17697"), string.Empty, OnConfirmLogOut, LocalizationChartData.GetString("17520"), LocalizationChartData.GetString("2561"));
    }

    private void OnConfirmLogOut(string inButton)
    {
        // Only the "btn_yes" button resets the core and closes the settings window. Any other
        // button leaves the session as it is.
        if (inButton == "btn_yes")
        {
            CoreSharedUtils.CoreReset(SplashError.NONE);
            AJPWWindowManager.CloseWindow("UI_Window_Settings");
        }
    }

    #endregion Debug

    #region Toggle BoxColliders

    /// <summary>
    /// The collider arrays below are filled once by FindColliders during MAwake and reused by
    /// ToggleBoxColliders.
    /// </summary>
    private BoxCollider[] _allColliders = null;
    private BoxCollider[] _bubbleChatColliders = null;
    private BoxCollider[] _chatKeyboardColliders = null;
    private BoxCollider[] _emoteColliders = null;
    private BoxCollider[] _actionColliders = null;

    private void FindColliders()
    {
        _allColliders = GetComponentsInChildren<BoxCollider>();
        _bubbleChatColliders = bubbleChatButton.GetComponentsInChildren<BoxCollider>();
        _chatKeyboardColliders = chatButton.GetComponentsInChildren<BoxCollider>();
        _emoteColliders = emoteButton.GetComponentsInChildren<BoxCollider>();
        _actionColliders = actionButton.GetComponentsInChildren<BoxCollider>();
    }

    /// <summary>
    /// Sets every HUD collider to inValue. When disabling with inKeepSocialButtonsEnabled true, the
    /// bubble-chat, chat, emote and action colliders are switched back on afterwards. The social
    /// arrays are subsets of _allColliders, so the order matters. "OnHUDToggleColliders" is then
    /// sent on every call.
    /// </summary>
    public void ToggleBoxColliders(bool inValue, bool inKeepSocialButtonsEnabled = false)
    {
        for (int i = 0; i < _allColliders.Length; i++)
        {
            _allColliders[i].enabled = inValue;
        }

        // Re-enable the social buttons
        if (inKeepSocialButtonsEnabled && !inValue)
        {
            for (int i = 0; i < _bubbleChatColliders.Length; i++)
            {
                _bubbleChatColliders[i].enabled = true;
            }
            for (int i = 0; i < _chatKeyboardColliders.Length; i++)
            {
                _chatKeyboardColliders[i].enabled = true;
            }
            for (int i = 0; i < _emoteColliders.Length; i++)
            {
                _emoteColliders[i].enabled = true;
            }
            for (int i = 0; i < _actionColliders.Length; i++)
            {
                _actionColliders[i].enabled = true;
            }
        }

        CoreMessageManager.SendMessageOld("OnHUDToggleColliders", new object[0]);
    }

    #endregion Toggle BoxColliders

    #region Blocking Input

    public GameObject groupBlockInput = null;

    public void ToggleInputBlocker(bool InValue)
    {
        SharedUtils.SetActiveUI(groupBlockInput, InValue);
    }

    #endregion Blocking Input

    #region Inventory Animations

    public GameObject groupInventoryAddedClothing = null;
    public GameObject groupInventoryAddedDenItem = null;

    public List<DenAccessoryInfo> newDenItemInfos = new List<DenAccessoryInfo>();

    public List<ClothingInfo> newAvatarAccessoryInfos = new List<ClothingInfo>();

    public List<ClothingInfo> newPetAccessoryInfos = new List<ClothingInfo>();

    public List<DenRoomItemInfo> newDenInfos = new List<DenRoomItemInfo>();

    public HashSet<string> denVisitors = new HashSet<string>();

    public AvatarAccessorySetDef currentAccessorySet = null;

    /// <summary>
    /// The tween plays and the group is toggled off and on to restart it. One second later it is
    /// hidden again by a coroutine on GCR, whose lifetime does not depend on this HUD. The den-item
    /// version below works the same way.
    /// </summary>
    public void PlayInventoryAddedClothing()
    {
        UIUtils.PlayTweenGroup("InventoryAddedClothing", true);
        SharedUtils.SetActiveUI(groupInventoryAddedClothing, false);
        SharedUtils.SetActiveUI(groupInventoryAddedClothing, true);

        GCR.instance.StartCoroutine(ToggleObject(groupInventoryAddedClothing, 1.0f, false));
    }

    public void PlayInventoryAddedDenItem()
    {
        UIUtils.PlayTweenGroup("InventoryAddedDenItem", true);
        SharedUtils.SetActiveUI(groupInventoryAddedDenItem, false);
        SharedUtils.SetActiveUI(groupInventoryAddedDenItem, true);

        GCR.instance.StartCoroutine(ToggleObject(groupInventoryAddedDenItem, 1.0f, false));
    }

    //Coroutine
    IEnumerator ToggleObject(GameObject inObject, float InDelay, bool InValue)
    {
        //Delay function
        yield return new WaitForSeconds(InDelay);

        SharedUtils.SetActiveUI(inObject, InValue);
    }

    #endregion Inventory Animations

    #region HUD

    private void OnHudButtonPress(Message inMessage)
    {
    }

    public GameObject groupDebugHUDOn;
    public GameObject groupIsGuest;
    public GameObject sharedLoading;

    public void BtnClicked_ToggleCurrency()
    {
        currency.ToggleCurrency();
    }

    #endregion HUD

    #region Game Navigation

    public void BtnClicked_Parties()
    {
        Loading(true);
        AJPWWindowManager.CloseAll(true);
        AJPWWindowManager.OpenWindow<UI_Window_Parties>("UI_Window_Parties");
        if (currency.IsOn)
        {
            currency.HideCurrency();
        }
    }

    public void BtnClicked_Games()
    {
        Loading(true);
        AJPWWindowManager.OpenWindow<UI_Window_Games>("UI_Window_Games");
    }

    public void BtnClicked_DailyGifts()
    {
        Loading(true);
        AJPWWindowManager.OpenWindow<UI_Window_DailyGifts>("UI_Window_DailyGifts");
    }

    public void BtnClicked_Subscription()
    {
        // Unredeemed purchases take precedence. If the IAP manager has not initialized, a "not
        // ready" popup is shown instead of the subscription window. BtnClicked_IAP follows the
        // same order.
        if (SingletonManagerBase<IAPManager>.instance.HasUnredeemedPurchases)
        {
            SingletonManagerBase<IAPManager>.instance.ShowRedeemPopup();
        }
        else if (!SingletonManagerBase<IAPManager>.instance.IsInitialized)
        {
            PopupIapNotReady();
        }
        else
        {
            UI_Window_Subscription.Open();
        }
    }

    public static void PopupIapNotReady()
    {
        AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("47293"));
    }

    public void BtnClicked_IAP()
    {
        if (SingletonManagerBase<IAPManager>.instance.HasUnredeemedPurchases)
        {
            SingletonManagerBase<IAPManager>.instance.ShowRedeemPopup();
        }
        else if (!SingletonManagerBase<IAPManager>.instance.IsInitialized)
        {
            PopupIapNotReady();
        }
        else
        {
            Loading(true);
            UI_Window_IAP.Open(UI_Window_IAP.Mode.SAPPHIRES);
        }
    }

    public void BtnClicked_MembershipRenew()
    {
        AJPWWindowManager.CloseWindow("UI_Window_IAP");
        UI_Window_IAP.Open(UI_Window_IAP.Mode.MEMBERSHIP_RENEW);
    }

    #endregion Game Navigation

    #region Account and Social

    private BoxCollider _colliderButtonMap = null;
    public UIButton buttonMap = null;
    public UIButton buttonDen = null;
    public BoxCollider buttonNamebadge = null;

    public void UpdateGuestLockedButtons()
    {
        // Every UI_ButtonLock under the HUD, including inactive ones, rechecks its lock through a
        // coroutine started on GCR.
        UI_ButtonLock[] locked = gameObject.transform.GetComponentsInChildren<UI_ButtonLock>();
        for (int i = 0; i < locked.Length; i++)
        {
            if (locked[i] != null)
            {
                GCR.instance.StartCoroutine(locked[i].CheckLock(true));
            }
        }
    }

    public void BtnClicked_NameBadge()
    {
    }

    #endregion Account and Social

    public void Loading(bool inBool)
    {
        SharedUtils.SetActiveUI(groupLoading, inBool);
    }

    public void BtnClicked_ChangeDen()
    {
        if (UI_ChatHistory.instance != null)
        {
            UI_ChatHistory.instance.CloseChatHistory();
        }
        UI_DenCustomize.Open(UI_DenCustomize.Menu.Switch);
    }

    public void BtnClicked_HotSpotButton()
    {
        if (SingletonManagerBase<HotSpotManager>.instance != null)
        {
            SingletonManagerBase<HotSpotManager>.instance.BtnClicked_HotSpotButton();
        }
    }

    public void BtnClicked_DenBuddyCard()
    {
        string myName = string.Empty;
        if (Avatar_Local.instance != null
            && Avatar_Local.instance.info != null
            && Avatar_Local.instance.info.userInfo != null)
        {
            myName = Avatar_Local.instance.info.userInfo.GetUserName(true);
        }

        // The buddy card opens only in someone else's den. Clicks are ignored when there is no den
        // owner name, when the owner matches the local avatar's name or when DenManager.MyDen is
        // true.
        if (string.IsNullOrEmpty(SingletonManagerBase<RoomManager>.instance.CurrentDenUserName)
            || myName == SingletonManagerBase<RoomManager>.instance.CurrentDenUserName
            || DenManager.MyDen)
        {
            return;
        }

        UI_BuddyCard.Open(SingletonManagerBase<RoomManager>.instance.CurrentDenUserName);
    }

    public UIButton buttonBackToOriginLanguage;
    public UILabel labelOriginLanguage;

    public void BtnClicked_BackToOriginLanguage()
    {
        Loading(true);
        // The listener is added just before the request and removed in OnLanguageChanged, so it
        // handles a single reply.
        CoreMessageManager.AddListener<FacilitatorChangeLanguageMessage>("Network.fl", OnLanguageChanged);
        FacilitatorXtHandler.RequestChangeLanguage(LanguageIDUtil.SystemLanguageToLanguageId(Application.systemLanguage));
    }

    private void OnLanguageChanged(FacilitatorChangeLanguageMessage inMessage)
    {
        CoreMessageManager.RemoveListener<FacilitatorChangeLanguageMessage>("Network.fl", OnLanguageChanged);

        // Reautologin
        NetworkManager.AutoLogin = true;
        // After the reset, auto-login returns to the current world room. Any other level type
        // returns to level "1446" instead. '/' is replaced by '.', for example
        // "Jamaa/Interior_Store" becomes "Jamaa.Interior_Store".
        if (SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.levelType == ELevelType.WORLD)
        {
            NetworkManager.AutoLoginRoomName = SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.defName.Replace('/', '.');
        }
        else
        {
            NetworkManager.AutoLoginRoomName = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID("1446").defName.Replace('/', '.');
        }

        GlobalSettingsManager.instance.language = Application.systemLanguage;
        CoreSharedUtils.CoreReset(SplashError.NONE);
    }

    private void OnAvatarPurchase(AvatarBuyMessage inMessage)
    {
        UpdateTreasureHuntCount();
    }

    private void OnIAPAvailable(IAPAvailableListMessage inMessage)
    {
        UpdateIAPPromoCount(inMessage.AvailableIAPDefs);
    }

    /// <summary>
    /// Counts the IAP defs marked as promotions. The badge is shown only for a count above 0, and
    /// the label uses the culture's digit grouping.
    /// </summary>
    private void UpdateIAPPromoCount(List<IAPDef> inIAPDefs)
    {
        // Count the number in promotion
        int countInPromotion = 0;
        foreach (IAPDef def in inIAPDefs)
        {
            if (def.isPromotion)
            {
                countInPromotion++;
            }
        }
        SharedUtils.SetActiveUI(groupIAPAvailableAlert, countInPromotion > 0);
        if (labelIAPAvailableAlert != null)
        {
            labelIAPAvailableAlert.text = countInPromotion.ToString("n0");
        }
    }

    #region Tutorial toggling

    private UI_TutorialObject[] _tutorialObjects = null;

    /// <summary>
    /// If the tutorial has ended, all objects are shown regardless of the arguments. Type NONE sets
    /// every object to inValue. Any other type hides all objects, then sets only those of that type
    /// to inValue. Example: CURRENCY with true leaves only the currency objects active.
    /// </summary>
    public void ToggleTutorialElements(UI_TutorialObject.Type inType, bool inValue)
    {
        // If the tutorial has ended, show all the elements
        if (TutorialManager.instance != null && TutorialManager.instance.TutorialEnded)
        {
            TurnOnAllTutorialObjects();
            return;
        }

        // Toggle all the elements with them turning on
        for (int i = 0; i < _tutorialObjects.Length; i++)
        {
            if (inType == UI_TutorialObject.Type.NONE)
            {
                SharedUtils.SetActiveUI(_tutorialObjects[i].gameObject, inValue);
            }
            else
            {
                SharedUtils.SetActiveUI(_tutorialObjects[i].gameObject, false);

                if (inType == _tutorialObjects[i].type)
                {
                    SharedUtils.SetActiveUI(_tutorialObjects[i].gameObject, inValue);
                }
            }
        }

        // Force a refresh of the currency elements
        if (inType == UI_TutorialObject.Type.NONE || inType == UI_TutorialObject.Type.CURRENCY)
        {
            if (inValue)
            {
                for (int i = 0; i < _tutorialObjects.Length; i++)
                {
                    if (_tutorialObjects[i].type == UI_TutorialObject.Type.CURRENCY)
                    {
                        UIGrid grid = _tutorialObjects[i].gameObject.GetComponentInChildren<UIGrid>();
                        if (grid)
                        {
                            grid.Reposition();
                        }

                        SharedUtils.SetActiveUI(_tutorialObjects[i].gameObject, false);
                        SharedUtils.SetActiveUI(_tutorialObjects[i].gameObject, true);
                        return;
                    }
                }
            }
        }
    }

    private void TurnOnAllTutorialObjects()
    {
        for (int i = 0; i < _tutorialObjects.Length; i++)
        {
            SharedUtils.SetActiveUI(_tutorialObjects[i].gameObject, true);
        }
    }

    #endregion Tutorial toggling

    #region Movie Screen

    public GameObject groupMovieScreen;
    public UITexture movieScreenTexture;

    /// <summary>
    /// Both branches reset the touch counter, so each activation or deactivation starts counting
    /// from zero. Deactivation also drops the render texture reference.
    /// </summary>
    public void SetMovieScreenActive(bool inActive, RenderTexture inRenderTexture = null)
    {
        SharedUtils.SetActiveUI(groupMovieScreen, inActive);
        if (inActive)
        {
            movieScreenTexture.mainTexture = inRenderTexture;
            movieScreenTouches = 0;
        }
        else
        {
            movieScreenTexture.mainTexture = null;
            movieScreenTouches = 0;
        }
    }

    /// <summary>
    /// Increased by each movie-screen click and reset only by SetMovieScreenActive.
    /// </summary>
    public int movieScreenTouches { get; private set; }

    public void BtnClicked_MovieScreen()
    {
        movieScreenTouches++;
    }

    #endregion Movie Screen

    #region Pack Button

    public GameObject groupPackButton;

    /// <summary>
    /// Toggles the packs window. Pack notifications are cleared only when it opens.
    /// </summary>
    public void BtnClicked_Packs()
    {
        if (UI_Window_Packs.instance != null)
        {
            UI_Window_Packs.CloseWindow();
        }
        else
        {
            UI_Window_Packs.OpenWindow();

            if (alertAll != null)
                alertAll.ClearNotifications();
        }

    }

    #endregion Pack Button

    #region HUD AR

    public void BtnClicked_AR()
    {
        bool permitted = AR_NativeBridge.CameraHasAuthorization();

        // In the editor, camera permission is always treated as granted.
        if (Application.isEditor)
            permitted = true;

        // When bit 15 of user var "20515" is clear, a yes/no popup is shown first and GotoAR runs
        // only on "btn_yes". When the bit is set, missing permission shows a popup and stops, and
        // granted permission goes straight to AR.
        bool firstTime = UserInfo.Me.GetUserVarBit("20515", 15);
        // If we don't have permission and this is not the first time
        if (!permitted && firstTime)
        {
            AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("45482"), string.Empty);

            return;
        }

        if (!firstTime)
        {
            AJPWWindowManager.QueuePopupYesNo(LocalizationChartData.GetString("45156"), string.Empty, OnConfirmARPopup, LocalizationChartData.GetString("2553"), LocalizationChartData.GetString("2561"));
        }
        else
        {
            GotoAR();
        }
    }

    private void OnConfirmARPopup(string inButton)
    {
        if (inButton == "btn_yes")
        {
            GotoAR();
        }
    }

    private void GotoAR()
    {
        // Loads mini-game def "45163" with no extra parameters.
        MiniGameDef def = ChartDataObject<MiniGameDef, MiniGameChartData>.GetDefWithDefID("45163");
        SharedUtils.LoadMiniGame(def);
    }

    #endregion HUD AR
}
