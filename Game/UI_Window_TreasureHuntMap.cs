/*
 * Runs the treasure hunt map screen. Opening it clears assets, swaps the music, turns off the
 * player camera and zooms the map pivot, and the tutorial opens only while user var bit "20515", 1
 * is unset. MStart subscribes to the "Nework.js" and "Network.jerr" messages, takes today's hunts
 * from the HUD and builds one create button per hunt. SetTreasureHuntDefinition appends a map's
 * hunts and rebuilds those buttons. The buttons, totalSeconds, avatarInfos and animationSplines
 * lists grow in step, so one index addresses all four. A "Nework.js" message closes the window,
 * and OnClose gives back the camera, the level music and the HUD.
 */
using FENSANOR.NGUI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_Window_TreasureHuntMap : UIWindow
{
    public GameObject groupOnOff;
    public UILabel labelLandName;
    public UITexture textureLandBg;
    public UI_Window_TreasureHuntCreate treasureHuntCreateWindow;
    public UI_Window_TreasureHunt_Start treasureHuntStartWindow;
    public UI_Window_TreasureHuntTutorial tutorialWindow;
    public GameObject pivot;
    public GameObject groupSelectedTreasureHuntInfo;
    public GameObject groupNotSelected;
    public GameObject groupSelected;
    public GameObject createTreasureHuntButtonLocations;
    public GameObject splinesParent;
    public GameObject groupLoading;
    public GameObject groupScrimLoading;
    public GameObject PanelScrollBG;
    public GameObject PanelScrollTexture;
    public GameObject groupCameraFX;
    public UITexture avatarIcon;
    /// <summary>
    /// Holds one entry per create button; CreateTreasureHuntCreateAndCurrentButtons adds a null for
    /// each button and PlaceCreateButtons replaces the list.
    /// </summary>
    private List<UnityEngine.GameObject> animationSplines;
    public UI_Btn_TreasureHunt_Create createTreasureHuntButtonPrefab;
    private TreasureHuntMapDef _jMapDef;
    /// <summary>
    /// Kept index-aligned with treasureHuntCreateButtons; each new button adds a 0 here.
    /// </summary>
    private List<double> totalSeconds;
    const string JS_ERROR_SERVER = "1";
    const string JS_ERROR_NOT_AVAILABLE = "2";
    public List<UI_Btn_TreasureHunt_Create> treasureHuntCreateButtons = new List<UI_Btn_TreasureHunt_Create>();
    private List<ActorInfo> avatarInfos = new List<ActorInfo>();
    
    /// <summary>
    /// Serializable so its button, texture and label references can be set in the Inspector;
    /// stopNumber is written by UpdateToSelectedTreasureHunt and StartTreasureHunt.
    /// </summary>
    [System.Serializable]
    public struct SelectedTreasureHunt
    {
        public GameObject groupNextPrevTreasureHuntButtons;
        public UIButton buttonNextTreasureHunt;
        public UIButton buttonPrevTreasureHunt;
        public UIButton callbackButton;
        public UIButton collectButton;
        public UITexture textureAvatar;
        public UILabel labelAvatarName;
        public UILabel labelDestination;
        public UILabel labelTimeRemaining;
        public int stopNumber;
    }
    private List<TreasureHuntDef> treasureHuntsAvailableToday = new List<TreasureHuntDef>();
    /// <summary>
    /// Keyed by the hunt's index in treasureHuntsAvailableToday; PlaceCreateButtons adds entries
    /// and nothing in this class removes them.
    /// </summary>
    Dictionary<int, TreasureHuntDef> activeTreasureHunts = new Dictionary<int, TreasureHuntDef>();
    public SelectedTreasureHunt selectedTreasureHunt;
    private RuntimeMusicObject avatarTreasureHuntMusicObject;
    public TreasureHuntScheduleDef jScheduleDef;
    /// <summary>
    /// Set in OnOpen and cleared in MOnDisable, MOnDestroy and OnClose, so other code must check it
    /// for null.
    /// </summary>
    public static UI_Window_TreasureHuntMap instance;

    protected override void OnOpen()
    {
        base.OnOpen();
        instance = this;
        Dbg.Log("time=" + NetworkManager.instance.GetCurrentJamaaTime());
        SharedUtils.ClearAssets();
        AudioManager.instance.KillAllActiveMusicObjects();
        AudioManager.instance.PlayMusic("19726", 0.5f);
        // Disabled here and re-enabled in OnClose, so the world camera does not render while the
        // map is open.
        PlayerCamera.instance.cachedCamera.enabled = false;
        // The tutorial's OK button writes this user var, so after that the tutorial is skipped
        // here.
        if (!UserInfo.Me.GetUserVarBit("20515", 1))
            this.tutorialWindow.Open();
        // Zoom cubes this value: from a pivot scale of 1, 1.5 becomes 3.375 and is then clamped to
        // 3.
        Zoom(1.5f);
        UI_HUD.instance.Loading(false);
    }

    public override void MStart()
    {
        base.MStart();
        // Closing on this message is what ends the map once a hunt starts; OnClose removes this
        // listener.
        MessageDispatcher.AddListener("Nework.js", StartTreasureHunthandler);
        MessageDispatcher.AddListener("Network.jerr", this.OnError);
        this.totalSeconds = new List<double>();
        // Must be filled before PlaceCreateButtons, which builds one button per entry.
        treasureHuntsAvailableToday = UI_HUD.instance.GetTreasureHuntsAvailableToday(false);
        PlaceCreateButtons();
    }

    public override void MOnDisable()
    {
        base.MOnDisable();
        instance = null;
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();
        MessageDispatcher.RemoveListener("Network.jerr", this.OnError);
        instance = null;
    }

    private void Loading(bool inLoading)
    {
        SharedUtils.SetActiveUI(groupLoading, inLoading);
    }

    /// <summary>
    /// Rebuilds every create button from treasureHuntsAvailableToday. Old buttons are destroyed and
    /// the parallel lists are replaced, so the index r of each new button matches its hunt. Hunts
    /// completed today get a hidden button, and the rest are shown and recorded in
    /// activeTreasureHunts.
    /// </summary>
    private void PlaceCreateButtons()
    {
        foreach (UI_Btn_TreasureHunt_Create oldButton in treasureHuntCreateButtons)
        {
            // Unity's overloaded null check skips buttons whose objects were already destroyed.
            if (oldButton != null)
                UnityEngine.Object.Destroy(oldButton.gameObject);
        }
        treasureHuntCreateButtons.Clear();
        totalSeconds = new List<double>();
        avatarInfos = new List<ActorInfo>();
        animationSplines = new List<UnityEngine.GameObject>();
        SharedUtils.SetActiveUI(groupSelectedTreasureHuntInfo, false);
        int activeCount = 0;

        for (int r = 0; r < treasureHuntsAvailableToday.Count; r++)
        {
            TreasureHuntDef def = treasureHuntsAvailableToday[r];
            // Appends to treasureHuntCreateButtons, which was cleared above, so the new button is
            // at index r.
            CreateTreasureHuntCreateAndCurrentButtons(r);
            if (UserInfo.Me.treasureHuntDefIdsCompletedToday.Contains(def.defID))
            {
                SharedUtils.SetActive(treasureHuntCreateButtons[r].gameObject, false);
                continue;
            }

            // ContainsValue compares hunt defs, so a hunt already stored under any key is not
            // added again, and a hunt stored earlier keeps its old key.
            if (!activeTreasureHunts.ContainsValue(treasureHuntsAvailableToday[r]))
            {
                activeTreasureHunts[r] = treasureHuntsAvailableToday[r];
            }

            SharedUtils.SetActive(treasureHuntCreateButtons[r].gameObject, true);
            activeCount++;
        }

        // The shown count and the no-hunts popup use the HUD list fetched with true, not the list
        // the buttons were built from.
        int count = UI_HUD.instance.GetTreasureHuntsAvailableToday(true).Count;
        if (count == 0)
        {
            // With no hunts, an OK popup is queued, and so is the notifications registration popup
            // if it was never seen.
            WindowManager.QueuePopupOK(LocalizationChartData.GetString("21251"), string.Empty);
            SharedUtils.QueueRegisterForNotificationsPopupIfNeverSeen();
        }

        UI_HUD.instance.SetTreasureHuntCount(count);
    }

    /// <summary>
    /// Instantiates a create button under createTreasureHuntButtonLocations at the hunt's
    /// mapPosition. It then appends a 0, a null and a null to the other lists, so all four stay the
    /// same length.
    /// </summary>
    private UI_Btn_TreasureHunt_Create CreateTreasureHuntCreateAndCurrentButtons(int inAvailableIndex)
    {
        TreasureHuntDef def = treasureHuntsAvailableToday[inAvailableIndex];
        UI_Btn_TreasureHunt_Create btn_treasureHuntCreate = SharedUtils.Instance(createTreasureHuntButtonPrefab) as UI_Btn_TreasureHunt_Create;
        btn_treasureHuntCreate.transform.parent = createTreasureHuntButtonLocations.transform;
        btn_treasureHuntCreate.transform.localPosition = def.mapPosition;
        btn_treasureHuntCreate.transform.localScale = SharedUtils.One;
        btn_treasureHuntCreate.transform.localRotation = SharedUtils.Identity;
        // Reparenting does not change a GameObject's layer, so it is copied from the locations
        // object.
        btn_treasureHuntCreate.gameObject.layer = createTreasureHuntButtonLocations.gameObject.layer;
        btn_treasureHuntCreate.gameObject.name += " " + def.defName;
        btn_treasureHuntCreate.Setup(inAvailableIndex, false, this, def);
        treasureHuntCreateButtons.Add(btn_treasureHuntCreate);
        totalSeconds.Add(0);
        avatarInfos.Add(null);
        animationSplines.Add(null);
        return btn_treasureHuntCreate;
    }

    /// <summary>
    /// _jMapDef must be assigned first because UpdateSelectedTreasureHuntMap reads it. The map's
    /// hunts are appended before the buttons are rebuilt from the list.
    /// </summary>
    public void SetTreasureHuntDefinition(TreasureHuntMapDef jdef)
    {
        _jMapDef = jdef;
        UpdateSelectedTreasureHuntMap();
        PlaceCreateButtons();
    }

    /// <summary>
    /// Resolves the avatar def's icon image and waits on GCR for the bundle load. It then applies
    /// the texture and resizes the widget to the texture's size; a failed load leaves the texture
    /// unchanged.
    /// </summary>
    private IEnumerator SetAvatarIcon(UITexture texture, string defID)
    {
        AvatarDef avatarDef = AvatarChartData.GetDefWithDefID(defID);
        ImageDef imageDef = ImageChartData.GetDefWithDefID(avatarDef.iconDefID);
        Texture2D asset = null;
        System.Action<Texture2D> callback = delegate(Texture2D loadedAsset)
        {
            asset = loadedAsset;
        };
        string path = imageDef.bundleID;
        yield return GCR.instance.StartCoroutine(BundleManager2.instance.LoadBundledAsset<Texture2D>(path, callback));
        if (asset != null)
        {
            texture.mainTexture = asset;
            texture.MakePixelPerfect();
        }
    }

    /// <summary>
    /// Appends rather than replaces: hunts already in the list stay, and a second call adds each
    /// referenced hunt again. New entries show as buttons only after PlaceCreateButtons runs.
    /// </summary>
    public void UpdateSelectedTreasureHuntMap()
    {
        labelLandName.text = LocalizationChartData.GetString(_jMapDef.localizedNameID);
        foreach (string dtdefID in _jMapDef.treasureHuntRefs)
        {
            TreasureHuntDef thDef = TreasureHuntChartData.GetDefWithDefID(dtdefID);
            treasureHuntsAvailableToday.Add(thDef);
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
        instance = null;
        SharedUtils.ClearAssets();
        // The "Network.jerr" listener is removed in MOnDestroy, since only MStart adds it and a
        // closed window can open again.
        MessageDispatcher.RemoveListener("Nework.js", StartTreasureHunthandler);
        // Undoes the camera, music and HUD changes made in OnOpen.
        PlayerCamera.instance.cachedCamera.enabled = true;
        if (avatarTreasureHuntMusicObject != null)
        {
            avatarTreasureHuntMusicObject.Stop();
        }
        AudioManager.instance.PlayDefaultLevelMusic();
        UI_HUD.instance.TweenIn();
        // Points the buddy card camera back at its own render texture.
        UI_BuddyViewer.instance.buddyCardCamera.targetTexture = UI_BuddyViewer.instance.renderTextureBuddyCard;

        SharedUtils.ClearAssets();
    }

    /// <summary>
    /// Records the stop, then opens the start window by name; the open callback only logs.
    /// </summary>
    public void UpdateToSelectedTreasureHunt(int stopNumber)
    {
        Dbg.LogError("Update " + stopNumber);
        selectedTreasureHunt.stopNumber = stopNumber;
        WindowManager.OpenWindow("UI_Window_TreasureHunt_Start", delegate(UIWindow window)
            {
                Dbg.LogError("Window");            
            });
    }

    private void StartTreasureHunthandler(IMessage inMsg)
    {
        Close();
    }

    public void StartTreasureHunt(int stopNumber, ActorInfo avatarInfo)
    {
        selectedTreasureHunt.stopNumber = stopNumber;
    }

    /// <summary>
    /// Cubes zoomAmount and multiplies it into the x and y scale, each clamped to the range 1 to 3,
    /// and leaves z untouched. From a scale of 3, Zoom(0.5) gives 3 × 0.125 = 0.375, which is
    /// clamped to 1.
    /// </summary>
    public void Zoom(float zoomAmount)
    {
        zoomAmount = Mathf.Pow(zoomAmount, 3);
        pivot.transform.localScale = new Vector3(Mathf.Clamp(pivot.transform.localScale.x * zoomAmount, 1, 3),
            Mathf.Clamp(pivot.transform.localScale.y * zoomAmount, 1, 3), pivot.transform.localScale.z);
    }

    /// <summary>
    /// Every jerr message queues the same localized OK popup, whatever the message carries.
    /// </summary>
    private void OnError(IMessage inMsg)
    {
        WindowManager.QueuePopupOK(LocalizationChartData.GetString("21548"), string.Empty);
    }
}
