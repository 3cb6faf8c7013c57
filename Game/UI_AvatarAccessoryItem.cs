/*
 * Shows one accessory cell in a clothing list and lets the player put that accessory on, or take
 * it off, the avatar or pet in the viewer. The clothing Setup fills the label and badges and
 * starts coroutines on GCR.instance. These coroutines load the attach-point icon and any set icon,
 * spawn a 3D preview model under scaleTransform, and find out whether the viewer's player or pet
 * already wears the accessory. MUpdate colours the background each frame from that attached state.
 * A click attaches or detaches through the viewer and the equipped info, tells the clothing
 * window, and clears the "new" flag. The trading Setup adds a vertical drag and makes clicks skip
 * attach and detach.
 */
#region Using Directives

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#endregion

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_AvatarAccessoryItem : ManagedBehaviour
{
    #region Variables

    // specific for AvatarAccessories
    private ActorMeshAttachedAccessory _attachedAcc;
    public UILabel labelName;
    private GameObject _clone;
    private bool _isVisible;
    /// <summary>
    /// Resized to spriteBG's dimensions each time this item is enabled.
    /// </summary>
    public UIWidget mainWidget;
    public UISprite spriteBG;
    /// <summary>
    /// Parent of the spawned preview model; SpawnModel activates its game object.
    /// </summary>
    public Transform scaleTransform;

    // toggled visuals
    public GameObject groupIsPartOfSet;
    public UITexture textureIsPartOfset;
    public GameObject groupNewInventoryItem;

    // isNew
    private bool _isNewItem = false;

    // audio
    public CoreAudioSource itemPlacedSound;
    public CoreAudioSource itemRemovedSound;

    // select
    private Color _selectedColor = SharedUtils.SetColor(0, 181, 255, 255);
    /// <summary>
    /// Background colour when nothing is attached and the current level ID equals the value checked
    /// in SetBackgroundColor.
    /// </summary>
    private Color _bestDressedColor = SharedUtils.SetColor(235, 204, 255, 255);
    /// <summary>
    /// Background colour in every other unattached case.
    /// </summary>
    private Color _baseColor = SharedUtils.SetColor(255, 237, 204);

    // for clicking on it
    private int _frameCount = 0;

    // accessory info
    private ClothingInfo _accessoryInfo;
    /// <summary>
    /// Set only by the clothing Setup; the trading Setup passes the current value back unchanged.
    /// </summary>
    private int _inventoryIndex = 0;

    // loading
    public bool isLoading { get; private set; }
    /// <summary>
    /// Hidden while Loading(true) is in effect and shown again by Loading(false).
    /// </summary>
    public UITexture icon;
    private UI_Window_AvatarClothing _clothingWindow;
    public GameObject groupLoading;

    // 3d model
    private GameObject _attachGameObject;

    // page system
    private UI_PageSystemItem _pageSystemItem;

    // sapphire item
    [Header("Sapphire Item")]
    public GameObject groupIsSapphireItem;

    // rare item
    [Header("Rare Item")]
    public GameObject groupIsRare;

    // pet clothing item
    [Header("Pet Clothing Item")]
    public GameObject groupIsPetClothing;

    #endregion Variables

    #region Properties

    // is new
    public bool IsNewItem
    {
        get { return _isNewItem; }
        set { _isNewItem = value; }
    }

    public bool itemReady { get; private set; }

    /// <summary>
    /// True when _attachedAcc is non-null; this decides the background colour and whether a click
    /// attaches or detaches.
    /// </summary>
    private bool _accessoryIsAttached
    {
        get { return _attachedAcc != null; }
    }

    public ClothingInfo AccessoryInfo
    {
        get { return _accessoryInfo; }
    }

    public int InventoryIndex
    {
        get { return _inventoryIndex; }
    }

    /// <summary>
    /// Non-null only after the trading Setup; when set, clicks skip attach and detach.
    /// </summary>
    public UI_Window_Trade TradeWindow { get; private set; }

    #endregion Properties

    #region Manager Calls

    /// <summary>
    /// The clothing window stays null if no customizer instance exists when MStart runs.
    /// </summary>
    public override void MStart()
    {
        base.MStart();
        if (UI_AvatarCustomizer.instance != null)
            _clothingWindow = UI_AvatarCustomizer.instance.windowClothing;
    }

    public override void MOnEnable()
    {
        base.MOnEnable();

        // Keeps the main widget the same size as the background sprite on every enable.
        if (spriteBG != null && mainWidget != null)
        {
            mainWidget.width = spriteBG.width;
            mainWidget.height = spriteBG.height;
        }
    }

    public override void MOnDisable()
    {
        base.MOnDisable();

        // Disabling clears the loading flag and both textures, so a re-enabled item shows no stale
        // icons until its loads run again.
        isLoading = false;
        if (textureIsPartOfset != null)
            textureIsPartOfset.mainTexture = null;
        if (icon != null)
            icon.mainTexture = null;
    }

    #endregion Manager Calls

    #region Initialization Clothing

    // first time setup
    public void Setup(ClothingInfo inInfo, int index, UI_PageSystemItem inPageSystemItem)
    {
        _accessoryInfo = inInfo;
        _inventoryIndex = index;
        _pageSystemItem = inPageSystemItem;

        // get accessorydef
        var cAvatarAccessoryDef = _accessoryInfo.def as AvatarAccessoryDef;

        // set visuals
        labelName.text = LocalizationChartData.GetString(cAvatarAccessoryDef.localizedNameID);

        // find the ActorMeshAccessoryAttachPoint this clothing is for
        ActorMeshAccessoryAttachPoint cActorMeshAccessoryAttachPoint = cAvatarAccessoryDef.attachPoint;

        // find image based on ID
        GCR.instance.StartCoroutine(SetIcon(cActorMeshAccessoryAttachPoint));

        // Shows the set badge, with the set's icon, only when the def belongs to a set.
        GCR.instance.StartCoroutine(CheckIfSet(cAvatarAccessoryDef));

        // update widget size on label 
        if (labelName.text.Length > 23)
        {
            // Names longer than 23 characters shrink to fit a fixed 225x60 box; a 30-character
            // name is scaled down instead of overflowing.
            labelName.overflowMethod = UILabel.Overflow.ShrinkContent;
            labelName.width = 225;
            labelName.height = 60;
        }

        // rename gameObject to be easily found in hierarchy
        name = labelName.text;

        // sapphire item
        bool isSapphireItem = cAvatarAccessoryDef.IsPremium;
        // The sapphire badge follows the def's IsPremium flag.
        SharedUtils.SetActiveUI(groupIsSapphireItem, isSapphireItem);

        // rare item
        SharedUtils.SetActiveUI(groupIsRare, cAvatarAccessoryDef.isRare);

        // The model spawn waits until this object is active, so it can be started before the item
        // is shown.
        GCR.instance.StartCoroutine(SpawnModel());

        // pet item
        SharedUtils.SetActiveUI(groupIsPetClothing, cAvatarAccessoryDef.isPetAccessory);

        // check for new
        bool isNew = UI_HUD.instance != null && UI_HUD.instance.newAvatarAccessoryInfos != null && UI_HUD.instance.newAvatarAccessoryInfos.Contains(inInfo);
        // An item counts as new if it is in either the HUD's avatar list or its pet list; when the
        // HUD is missing it is not new.
        if (!isNew)
            isNew = UI_HUD.instance != null && UI_HUD.instance.newPetAccessoryInfos != null && UI_HUD.instance.newPetAccessoryInfos.Contains(inInfo);

        IsNewItem = isNew;
        SharedUtils.SetActiveUI(groupNewInventoryItem, isNew);

        // update visuals
        UpdateSelectedVisuals();
    }

    /// <summary>
    /// The background colour is recalculated every frame, so attach state changes show without an
    /// explicit refresh.
    /// </summary>
    public override void MUpdate()
    {
        base.MUpdate();

        SetBackgroundColor();
    }

    /// <summary>
    /// Attached wins over the level check; the level check then picks between the two unattached
    /// colours.
    /// </summary>
    private void SetBackgroundColor()
    {
        Color color = Color.white;

        if (_accessoryIsAttached)
            color = _selectedColor;
        else
        {
            // Compares the level ID as a string with this fixed value.
            if (RoomManager.instance.CurrentLevelID == "21886")
                color = _bestDressedColor;
            else
                color = _baseColor;
        }

        // Writes the colour only when it differs, so most frames change nothing.
        if (spriteBG != null && spriteBG.color != color)
            spriteBG.color = color;
    }

    /// <summary>
    /// Loads the set's icon through the object cache and shows the set badge. If no image def is
    /// found, the texture stays null but the badge is still shown.
    /// </summary>
    private IEnumerator CheckIfSet(AvatarAccessoryDef inDef)
    {
        if (inDef != null && inDef.BelongsToSetDef != null)
        {
            ImageDef setImageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(inDef.BelongsToSetDef.iconDefID, true);

            Texture2D myTex = null;

            if (setImageDef != null)
            {
                // Waits for the cached load; the callback hands back the texture that is applied
                // below.
                yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(setImageDef.bundleID, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, loadedTexture =>
                {
                    myTex = loadedTexture;
                }));
            }

            if (textureIsPartOfset != null)
            {
                textureIsPartOfset.mainTexture = myTex;
                textureIsPartOfset.MakePixelPerfect();
            }

            SharedUtils.SetActiveUI(groupIsPartOfSet, true);
        }
        else
            SharedUtils.SetActiveUI(groupIsPartOfSet, false);
    }

    /// <summary>
    /// The icon comes from the sort def for the attach point, not from the accessory itself, so
    /// accessories on the same attach point share one icon.
    /// </summary>
    private IEnumerator SetIcon(ActorMeshAccessoryAttachPoint inAttachpoint)
    {
        AvatarAccessorySortDef sortDef = AvatarAccessorySortChartData.GetDefWithAttachPoint(inAttachpoint);
        ImageDef imageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(sortDef.imageRef, true);

        Texture asset = null;

        // The loaded texture is assigned to the icon once loading finishes.
        yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture>(imageDef.bundleID, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, loadedTexture =>
        {
            asset = loadedTexture;
        }));

        if (icon != null)
            icon.mainTexture = asset;
    }

    /// <summary>
    /// Marks the page item not ready until the preview model has finished loading, then marks it
    /// ready again.
    /// </summary>
    private IEnumerator SpawnModel()
    {
        _pageSystemItem.itemReady = false;

        // wait for gameobject to be enabled
        while (!gameObject.activeInHierarchy)
            yield return null;

        SharedUtils.SetActiveUI(scaleTransform.gameObject, true);

        // Destroy takes effect only at the end of the frame, so yielding once lets the old
        // attachment go before the new one is built.
        if (_attachGameObject != null)
        {
            Destroy(_attachGameObject);
            yield return null;
        }

        // A fresh root at zero position, identity rotation and 0.75 scale holds the model under
        // scaleTransform.
        _attachGameObject = new GameObject("Attachment");

        _attachGameObject.transform.parent = scaleTransform;
        _attachGameObject.transform.localPosition = CoreSharedUtils.Zero;
        _attachGameObject.transform.localRotation = CoreSharedUtils.Identity;
        _attachGameObject.transform.localScale = CoreSharedUtils.One * 0.75f;

        // Puts the model on this item's layer so the same cameras that see the item render it.
        _attachGameObject.SetLayerRecursively(this.gameObject.layer);

        // Hides the icon and shows the loading group while the model spawns.
        Loading(true);

        // spawn the model of this accessory
        yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(_attachGameObject, null, _accessoryInfo.def, _accessoryInfo.color1DefID, _accessoryInfo.color2DefID, _accessoryInfo.color3DefID, _accessoryInfo.color4DefID, true, true, true, null));

        Loading(false);

        _pageSystemItem.itemReady = true;
    }

    #endregion Initialization Clothing

    #region Initialization Trading

    // first time setup
    public void Setup(UI_Window_Trade inTradeWindow, ClothingInfo inItemInfo, UI_PageSystemItem inPageSystemItem)
    {
        // Trading mode is enabled only through this overload; TradeWindow stays null otherwise.
        TradeWindow = inTradeWindow;

        _accessoryInfo = inItemInfo;
        _pageSystemItem = inPageSystemItem;

        // Uses Unity's object truth test, so a destroyed window counts as absent.
        if (inTradeWindow)
        {
            // Makes the cell draggable, limited to vertical movement.
            UI_DragItem cUI_DragItem = gameObject.AddComponent<UI_DragItem>();
            cUI_DragItem.restriction = UIDragDropItem.Restriction.Vertical;
        }

        // Falls through to the clothing Setup for all visuals, icons, model and new-state checks.
        Setup(inItemInfo, _inventoryIndex, _pageSystemItem);
    }

    #endregion Initialization Trading

    #region Update selected visuals

    public void External_UpdateSelectedVisuals()
    {
        UpdateSelectedVisuals();
    }

    private void UpdateSelectedVisuals()
    {
        // Runs on GCR.instance, so a refresh can be requested while this item is inactive.
        GCR.instance.StartCoroutine(WaitForAccessories());
    }

    // start loop
    private IEnumerator WaitForAccessories()
    {
        // Unity's overloaded null check also catches an item that has been destroyed but is still
        // referenced.
        if (this == null || gameObject == null)
            yield break;

        // wait until gameobject becomes active
        while (!gameObject.activeInHierarchy)
            yield return null;

        // wait untill all accessories are spawned
        while (UI_AvatarViewer.instance == null || !UI_AvatarViewer.instance.finishedSpawning)
            yield return null;

        // The viewer's player or pet mesh is searched for this accessory; the result, possibly
        // null, becomes _attachedAcc.
        ActorMeshAttachedAccessory cActorMeshAttachedAccessory = null;
        AvatarAccessoryDef cAvatarAccessoryDef = _accessoryInfo.def as AvatarAccessoryDef;
        if (cAvatarAccessoryDef.isPetAccessory)
        {
            // Leaving early keeps the previous _attachedAcc unchanged.
            if (UI_AvatarViewer.instance.spawnedPetMesh == null)
                yield break;

            // On the checked level, the lookup uses the inventory ID instead of the full info.
            if (RoomManager.instance.CurrentLevelID == "21886")
                cActorMeshAttachedAccessory = UI_AvatarViewer.instance.spawnedPetMesh.GetAttachedAccessoryWithInvId(_accessoryInfo.invId);
            else
                cActorMeshAttachedAccessory = UI_AvatarViewer.instance.spawnedPetMesh.GetAttachedAccessoryWithInfo(_accessoryInfo);
        }
        else
        {
            if (UI_AvatarViewer.instance.spawnedPlayer == null)
                yield break;

            if (RoomManager.instance.CurrentLevelID == "21886")
                cActorMeshAttachedAccessory = UI_AvatarViewer.instance.spawnedPlayer.GetAttachedAccessoryWithInvId(_accessoryInfo.invId);
            else
                cActorMeshAttachedAccessory = UI_AvatarViewer.instance.spawnedPlayer.GetAttachedAccessoryWithInfo(_accessoryInfo);
        }

        SetAttachedAccessory(cActorMeshAttachedAccessory);
    }

    private void SetAttachedAccessory(ActorMeshAttachedAccessory inActorMeshAttachedAccessory)
    {
        _attachedAcc = inActorMeshAttachedAccessory;
    }

    #endregion Update selected visuals

    #region On Click

    // clicking on this cell
    public void OnClick()
    {
        // Lets at most one click start a coroutine per frame; a second call in the same frame is
        // ignored.
        if (_frameCount != UnityEngine.Time.frameCount)
        {
            GCR.instance.StartCoroutine(OnClickCoroutine());
            _frameCount = UnityEngine.Time.frameCount;
        }
    }

    // what happens when you click this cell
    private IEnumerator OnClickCoroutine()
    {
        // In trading mode, a click only refreshes the window and clears the new flag.
        if (!TradeWindow)
        {
            // check for pet accessory
            if (UI_AvatarViewer.instance != null && groupIsPetClothing.activeSelf && UI_AvatarViewer.instance.spawnedPetMesh == null)
            {
                // Shows the popup when a pet accessory is clicked and no pet is spawned; the early
                // exit also leaves the item marked new.
                AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("43819"), string.Empty, null, null);
                yield break;
            }

            if (_accessoryIsAttached)
                Detach();
            else
                yield return GCR.instance.StartCoroutine(Attach());
        }

        // update accessory item visuals
        if (_clothingWindow != null)
            _clothingWindow.UpdateAccessoryItemVisuals();

        // set to not new
        SetNotNew();
    }

    /// <summary>
    /// Removes the info from both HUD lists. Only runs when IsNewItem is true, which Setup sets
    /// only after finding a HUD instance.
    /// </summary>
    private void SetNotNew()
    {
        if (IsNewItem)
        {
            UI_HUD.instance.newAvatarAccessoryInfos.Remove(_accessoryInfo);
            UI_HUD.instance.newPetAccessoryInfos.Remove(_accessoryInfo);
            SharedUtils.SetActiveUI(groupNewInventoryItem, false);
            IsNewItem = false;
        }
    }

    /// <summary>
    /// First unequips in the info whatever already sits on the same attach point, then equips this
    /// item. It then spawns the accessory on the mesh and stores the instance returned by the
    /// callback.
    /// </summary>
    private IEnumerator Attach()
    {
        Loading(true);
        // find the ActorMeshAccessoryAttachPoint this clothing is for
        var cAvatarAccessoryDef = _accessoryInfo.def as AvatarAccessoryDef;
        ActorMeshAttachedAccessory cActorMeshAttachedAccessory = null;
        if (cAvatarAccessoryDef.isPetAccessory)
        {
            // remove the one that is in the same attachpoint if there is one
            ActorMeshAttachedAccessory attachedAcc = UI_AvatarViewer.instance.spawnedPetAvatar.Mesh.GetAttachedAccessoryOnAttachPoint(cAvatarAccessoryDef.attachPoint);
            if (attachedAcc != null)
                UI_AvatarViewer.instance.spawnedPetAvatar.info.SetEquipped(attachedAcc.info, false);

            // add new attachment to pet
            UI_AvatarViewer.instance.spawnedPetAvatar.info.SetEquipped(AccessoryInfo, true);

            yield return GCR.instance.StartCoroutine(
                UI_AvatarViewer.instance.spawnedPetMesh.AttachAccessoryWithInfo(
                    _accessoryInfo,
                    nAttachedAcc =>
                    {
                        cActorMeshAttachedAccessory = nAttachedAcc;
                    }, true));
        }
        else
        {
            // remove the one that is in the same attachpoint if there is one
            ActorMeshAttachedAccessory attachedAcc = UI_AvatarViewer.instance.spawnedPlayer.GetAttachedAccessoryOnAttachPoint(cAvatarAccessoryDef.attachPoint);
            if (attachedAcc != null)
                UI_AvatarViewer.instance.spawnedAvatar.info.SetEquipped(attachedAcc.info, false);

            // add new attachment to player
            UI_AvatarViewer.instance.spawnedAvatar.info.SetEquipped(AccessoryInfo, true);

            yield return GCR.instance.StartCoroutine(
                UI_AvatarViewer.instance.spawnedPlayer.AttachAccessoryWithInfo(
                    _accessoryInfo,
                    nAttachedAcc =>
                    {
                        cActorMeshAttachedAccessory = nAttachedAcc;
                    }, true));
        }

        // Storing the spawned instance makes the next click detach it and turns the background to
        // the selected colour.
        SetAttachedAccessory(cActorMeshAttachedAccessory);

        Loading(false);

        // Plays the placement sound only after the spawn coroutine has finished.
        CoreAudioManager.PlayUISound(itemPlacedSound);

        _clothingWindow.OnAccessoryAttached();
    }

    /// <summary>
    /// The target is chosen by the customizer's current mode, not by the accessory def. If neither
    /// branch applies, the sound, the state clearing and the window callback still run.
    /// </summary>
    private void Detach()
    {
        if (UI_AvatarCustomizer.instance.CurrentMode == UI_AvatarCustomizer.Mode.Pet && UI_AvatarViewer.instance.spawnedPetMesh != null)
        {
            UI_AvatarViewer.instance.spawnedPetMesh.RemoveAttachedAccessory(_attachedAcc);

            // update pet
            UI_AvatarViewer.instance.spawnedPetMesh.UpdateAttachedAccessoriesForCurrentMesh();

            // Update petInfo
            UI_AvatarViewer.instance.spawnedPetAvatar.petInfo.SetEquipped(AccessoryInfo, false);
        }
        else if (UI_AvatarCustomizer.instance.CurrentMode == UI_AvatarCustomizer.Mode.Avatar && UI_AvatarViewer.instance.spawnedPlayer != null)
        {
            UI_AvatarViewer.instance.spawnedPlayer.RemoveAttachedAccessory(_attachedAcc);

            // set player meshes to update
            UI_AvatarViewer.instance.spawnedPlayer.UpdateAttachedAccessoriesForCurrentMesh();

            // Update avatarInfo
            UI_AvatarViewer.instance.spawnedAvatar.avatarInfo.SetEquipped(AccessoryInfo, false);
        }

        CoreAudioManager.PlayUISound(itemRemovedSound);

        SetAttachedAccessory(null);

        _clothingWindow.OnAccessoryDetached();
    }

    /// <summary>
    /// Switches between the icon and the loading group and mirrors the state in isLoading.
    /// </summary>
    private void Loading(bool InBool)
    {
        if (icon != null)
            SharedUtils.SetActiveUI(icon.gameObject, !InBool);

        isLoading = InBool;
        SharedUtils.SetActiveUI(groupLoading, InBool);
    }

    #endregion On Click
}
