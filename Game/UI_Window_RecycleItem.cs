/*
 * Lists the player's owned items of one category in a paged grid and sends server requests to
 * recycle the chosen ones. Setup picks the category, registers the network reply handler for it,
 * turns batch mode on for the three accessory categories, and rebuilds the list through a
 * coroutine that waits for the screen to reach landscape. In single mode a button click opens a
 * confirm panel with a preview and cost text, and Confirm_Yes sends one request; in batch mode
 * ModifyRecycleList builds a selection and a running total, and the batch confirm panel sends
 * grouped requests. Every reply lands in OnRecycle, which clears the selection and rebuilds the
 * list. MUpdate mirrors the current state onto the UI every frame, and MOnDisable removes the
 * listener for whichever category is current and restores the prior orientation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Window_RecycleItem : AJPWWindow
{
    /// <summary>
    /// Set by Setup through BatchModeON or BatchModeOFF; MUpdate shows the matching group and
    /// BtnClicked_CloseRecycle asks before closing only in BATCH with a non-empty selection.
    /// </summary>
    public RecycleMode mode = RecycleMode.SINGLE;
    /// <summary>
    /// Rebuilt on every SpawnItems; MUpdate also reads its current page buttons each frame to sync
    /// their selected highlight with _itemsToRecycle.
    /// </summary>
    public UI_PageSystem.PageSystemInfo pageSystemInfo;
    /// <summary>
    /// Counts calls to IncreaseRecycleItemsCycled since the last asset clear.
    /// </summary>
    private int _recycleItemsCycled = 0;
    /// <summary>
    /// Set in MOnEnable and cleared in MOnDisable and MOnDestroy, so instance is null whenever the
    /// window is not enabled.
    /// </summary>
    private static UI_Window_RecycleItem _instance;
    public UI_Btn_RecycleItem recycleItemPrefab;
    public GameObject recycleConfirm;
    public GameObject groupProcessing;
    public UILabel labelWindowTitle;
    public UITexture spriteIconConfirm;
    public UITexture texureConfirm;
    public UILabel labelConfirm;
    public UILabel labelButtonConfirm;
    public Transform confirmObjectParent;
    public Transform confirmObjectParentAvatar;
    public GameObject groupConfirmLoading;
    /// <summary>
    /// Filled once in MAwake so ConfirmLoading can toggle every button in the confirm panel.
    /// </summary>
    private UIButton[] _confirmButtons;
    /// <summary>
    /// Stays NONE until Setup runs; while NONE, MUpdate only shows the loading group and
    /// CreatePageSystemCoroutine waits.
    /// </summary>
    private ERecycleType _recycleType;
    /// <summary>
    /// The item button chosen for the single-item confirm panel; BtnClicked_Confirm_Yes turns it
    /// into a RecItem.
    /// </summary>
    private UI_Btn_RecycleItem _itemToRecycle;
    public UI_SpinWithMouse spinScript;
    public GameObject groupLoading;
    public UILabel labelCurrentInventory;
    public GameObject groupInventory;
    public GameObject groupInventoryCount;
    public UI_SortList sortList;
    public GameObject groupSortMenu;
    private bool _setup;

    [Header("Batch Recycling")]
    public GameObject groupBatchRecycleButton;
    public GameObject groupBatchModeON;
    public GameObject groupBatchModeOFF;
    public UILabel labelBatchCount;
    public UILabel labelTotalRecycleAmount;
    public UIButton buttonBatchRecycle;
    public UIButton buttonDeselectAll;

    /// <summary>
    /// Sum of recycleCost over the current selection, kept in step by UpdateTotalRecycleAmount;
    /// reset to 0 by BatchModeON, BatchModeOFF and BtnClicked_DeselectAll.
    /// </summary>
    private int _totalRecycleAmount = 0;

    [Header("Batch Recycling Confirm")]
    public GameObject groupBatchRecycleConfirm;
    public UI_BatchRecycleItem batchConfirmItem;
    public UIGrid gridBatchConfirm;
    public UIScrollView scrollBatchConfirm;
    public UILabel labelBatchConfirmMessage;
    public GameObject groupCloseWarning;
    [Header("Audio")]
    public CoreAudioSource createNameEnterSound;
    public CoreAudioSource createNameExitSound;
    /// <summary>
    /// Item list shown for HOTSPOT. The two-argument Setup stores the caller's list reference, so
    /// entries OnRecycle removes also leave the caller's list.
    /// </summary>
    private List<HotspotItemInfo> _overridingHotSpotItemInfos = new List<HotspotItemInfo>();
    /// <summary>
    /// Current selection. Single mode uses it too: BtnClicked_Confirm_Yes appends the chosen item
    /// and sends entry 0.
    /// </summary>
    private List<RecItem> _itemsToRecycle = new List<RecItem>();
    /// <summary>
    /// True from the moment a request is sent until OnRecycle runs; MUpdate feeds it to the
    /// processing overlay each frame.
    /// </summary>
    private bool _recycling = false; 

    /// <summary>
    /// Orientation and rotation lock captured by RotateFromPortrait so RotateToPortrait can restore
    /// them; the wait flag holds list building back until the landscape turn reports back.
    /// </summary>
    private ScreenOrientation _priorScreenOrientation;
    private bool _screenRotationDisabled;
    private bool _waitForScreenRotation;

    public static UI_Window_RecycleItem instance
    {
        get{ return _instance; }
    }

    public ERecycleType RecycleType
    {
        get { return _recycleType; }
    }

    public override void MAwake()
    {
        base.MAwake();
        // Passing true includes inactive children, needed because recycleConfirm is hidden most of
        // the time.
        _confirmButtons = recycleConfirm.GetComponentsInChildren<UIButton>( true );
    }

    /// <summary>
    /// Clears loaded assets periodically. From 0, calls one through 25 only count up; the 26th
    /// makes the counter 26, which exceeds 25, so it resets to 0 and ClearAssets runs.
    /// </summary>
    public void IncreaseRecycleItemsCycled()
    {
        _recycleItemsCycled++;
        if( _recycleItemsCycled > 25 )
        {
            _recycleItemsCycled = 0;
            CoreSharedUtils.ClearAssets( true );
        }
    }

    /// <summary>
    /// One pending recycle: the item info and the inventory id found by GetInvID, which is -1 when
    /// the lookup failed.
    /// </summary>
    public class RecItem
    {
        public PurchasedItemInfo purchasedItemInfo;
        public int invID;
    }

    /// <summary>
    /// NONE means Setup has not run yet; every other value selects a listener, an item source and a
    /// request type.
    /// </summary>
    public enum ERecycleType
    {
        NONE,
        DEN,
        DEN_ACC,
        AVATAR,
        AVATAR_ACC,
        PET,
        DEN_AUDIO,
        HOTSPOT,
        PET_ACC
    }

    public enum RecycleMode
    {
        SINGLE,
        BATCH
    }

    /// <summary>
    /// Registers the static instance and starts the turn to landscape as soon as the window is
    /// enabled.
    /// </summary>
    public override void MOnEnable()
    {
        base.MOnEnable();
        _instance = this;
        RotateFromPortrait();
    }
    
    protected override void OnOpen()
    {
        base.OnOpen();
        // Closes the store item popup and hides the avatar customizer's clothing window and toggle
        // group while this window is open; OnClose undoes both.
        AJPWWindowManager.CloseWindow( "UI_Popup_StoreItem", true );

        if( UI_AvatarCustomizer.instance != null )
        {
            UI_AvatarCustomizer.instance.windowClothing.Close();
            SharedUtils.SetActiveUI( UI_AvatarCustomizer.instance.groupOnOff, false );
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
        if( UI_AvatarCustomizer.instance != null )
        {
            // Reopens the clothing window, shows its toggle group again and restarts its accessory
            // population through GCR.instance, then closes any currency popup left open by a
            // confirm panel.
            UI_AvatarCustomizer.instance.windowClothing.Open( false );
            SharedUtils.SetActiveUI( UI_AvatarCustomizer.instance.groupOnOff, true );
			GCR.instance.StartCoroutine(UI_AvatarCustomizer.instance.windowClothing.PopulateAccessories());
        }
        CloseCurrencyWindow();
    }

    /// <summary>
    /// Records the current orientation and rotation lock. Only from portrait or upside-down
    /// portrait does it request LandscapeLeft and raise _waitForScreenRotation, which the
    /// completion callback clears; from landscape the flag stays false and nothing turns.
    /// </summary>
    private void RotateFromPortrait()
    {
        _priorScreenOrientation = Screen.orientation;
        _screenRotationDisabled = SharedUtils.IsAllRotationDisabled();

        bool doWait = ( _priorScreenOrientation == ScreenOrientation.Portrait || _priorScreenOrientation == ScreenOrientation.PortraitUpsideDown );
        _waitForScreenRotation = doWait;
        if( doWait )
        {
            SharedUtils.EnableAutoRotate( true, false, ScreenOrientation.LandscapeLeft, () =>
            {
                _waitForScreenRotation = false;
            } );
        }
    }

    private void RotateToPortrait()
    {
        // Acts only if the window was opened in a portrait orientation. A prior rotation lock is
        // restored with DisableAutoRotate, otherwise auto-rotate is re-enabled; both callbacks put
        // Screen.orientation back to the saved value.
        if( _priorScreenOrientation == ScreenOrientation.Portrait || _priorScreenOrientation == ScreenOrientation.PortraitUpsideDown )
        {
            if( _screenRotationDisabled )
            {
                SharedUtils.DisableAutoRotate( _priorScreenOrientation, () =>
                {
                    Screen.orientation = _priorScreenOrientation;
                } );
            }
            else
            {
                SharedUtils.EnableAutoRotate( false, true, _priorScreenOrientation, () =>
                {
                    Screen.orientation = _priorScreenOrientation;
                } );
            }
        }
    }

    protected override void OnOpenComplete()
    {
        base.OnOpenComplete();
        // Hides the HUD loading indicator once the open animation has finished.
        if( UI_HUD.instance != null )
            UI_HUD.instance.Loading( false );
    }

    public override void MOnDisable()
    {
        base.MOnDisable();
        // Rotation is restored first; the switch then removes the listener that Setup added for
        // the same category, so _recycleType decides which handler goes. With NONE no listener is
        // removed.
        RotateToPortrait();
        switch( _recycleType )
        {
            case ERecycleType.AVATAR:
                CoreMessageManager.RemoveListener<AvatarKillMessage>( "Network.ak", OnRecycle, string.Empty );
                break;
            case ERecycleType.AVATAR_ACC:
                CoreMessageManager.RemoveListener<ClothingRecycleMessage>( "Network.ir", OnRecycle, string.Empty );
                break;
            case ERecycleType.PET_ACC:
                CoreMessageManager.RemoveListener<PetClothingRecycleMessage>( "Network.ipr",
                    OnRecycle, string.Empty );
                break;
            case ERecycleType.DEN:
                CoreMessageManager.RemoveListener<DenRoomRecycleMessage>( "Network.drr", OnRecycle, string.Empty );
                break;
            case ERecycleType.DEN_ACC:
                CoreMessageManager.RemoveListener<DenItemRecycleMessage>( "Network.dir", OnRecycle, string.Empty );
                break;
            case ERecycleType.DEN_AUDIO:
                CoreMessageManager.RemoveListener<DenAudioRecycleMessage>( "Network.dmr", OnRecycle, string.Empty );
                break;
            case ERecycleType.PET:
                CoreMessageManager.RemoveListener<PetRecycleMessage>( "Network.pr", OnRecycle, string.Empty );
                break;
            case ERecycleType.HOTSPOT:
                CoreMessageManager.RemoveListener<DenHotspotItemRecycleMessage>( "Network.dor", OnRecycle, string.Empty );
                break;
        }

        // Cleared here as well as in MOnDestroy so instance never points at a disabled window.
        _instance = null;
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();
        _instance = null;
    }

    public override void MUpdate()
    {
        base.MUpdate();
        // Shows the loading group until Setup has set a category, then skips the rest of the
        // frame's work.
        Loading( (_recycleType == ERecycleType.NONE));
        
        if( _recycleType == ERecycleType.NONE)
            return;

        SharedUtils.SetActiveUI(groupBatchModeON, mode == RecycleMode.BATCH);
        SharedUtils.SetActiveUI(groupBatchModeOFF, mode == RecycleMode.SINGLE);
        // Both batch buttons stay disabled while nothing is selected.
        buttonBatchRecycle.isEnabled = _itemsToRecycle.Count > 0;
        buttonDeselectAll.isEnabled = _itemsToRecycle.Count > 0;

        // Refresh Page count
        bool value = _recycleType != ERecycleType.NONE && _recycleType != ERecycleType.HOTSPOT;
        // Hides the inventory count and the search button for HOTSPOT; NONE has already returned
        // above.
        SharedUtils.SetActiveUI( groupInventory, value );
        if(pageSystemInfo.uiBtnInventorySearch != null)
            SharedUtils.SetActiveUI( pageSystemInfo.uiBtnInventorySearch.gameObject, value );

        // Update Inventory Count
        if(_recycleType != ERecycleType.NONE)
            UpdateInventoryCount();

        // Check if Confirm Object Parent has object to even let show and proceed confirmation
        if( recycleConfirm.activeSelf )
        {
            // Keeps the confirm panel in its loading state, with buttons disabled, until a preview
            // exists: any child under either parent, or an icon texture. For example, once
            // SpawnAvatar adds a child under confirmObjectParentAvatar the condition turns false
            // and the buttons enable. A null confirmObjectParent or icon also makes it false.
            ConfirmLoading( confirmObjectParent != null && confirmObjectParent.childCount == 0
                            && confirmObjectParentAvatar.childCount == 0
                            && spriteIconConfirm != null
                            && spriteIconConfirm.mainTexture == null );
        }

        // Deselect
        List<UI_Btn_RecycleItem> _pageSystemInfo = pageSystemInfo.GetPageItemAssets<UI_Btn_RecycleItem>();

        // Compares each visible button's itemInfo by reference against every selection, so
        // highlights follow _itemsToRecycle after page changes or a rebuild; null page slots are
        // skipped.
        if( _pageSystemInfo != null )
        {
            for( int j = 0; j < _pageSystemInfo.Count; j++ )
            {
                if( _pageSystemInfo[j] == null )
                {
                    continue;
                }

                bool selected = false;
                for( int i = 0; i < _itemsToRecycle.Count; i++ )
                {
                    if( _pageSystemInfo[j].itemInfo == _itemsToRecycle[i].purchasedItemInfo )
                    {
                        selected = true;
                    }
                }

                _pageSystemInfo[j].SetSelected( selected );
            }
        }

        // Drives the processing overlay from _recycling every frame, so it stays up for the whole
        // wait on a reply.
        Processing( _recycling );
    }

    /// <summary>
    /// Shared handler for every category's recycle reply. It prunes recycled HOTSPOT entries,
    /// clears the selection and busy state, hides the confirm panel, closes the currency popup,
    /// resets totals and highlights, resets the sort for accessory categories, and rebuilds the
    /// list.
    /// </summary>
    private void OnRecycle(XtMessage inMessage )
    {
        if(_overridingHotSpotItemInfos != null)
        {
            // Drops any HOTSPOT entry whose invId matches a recycled id, so the rebuilt HOTSPOT
            // list no longer shows it.
            for(int i = 0; i < _itemsToRecycle.Count; i++)
            {
                for(int j = 0; j < _overridingHotSpotItemInfos.Count; j++)
                {
                    if(_itemsToRecycle[i].invID == _overridingHotSpotItemInfos[j].invId)
                        _overridingHotSpotItemInfos.Remove(_overridingHotSpotItemInfos[j]);
                }
            }
        }

        _itemsToRecycle.Clear();
        Processing(false);
        _recycling = false;
        SharedUtils.SetActiveUI( recycleConfirm, false );
        CoreAudioManager.PlayUISound( createNameEnterSound );
        CloseCurrencyWindow();
        // Also zeroes the running total, the total label and the count label, and clears
        // highlights on the page system.
        BtnClicked_DeselectAll();
        // Only the accessory categories use sortList, matching the categories for which Setup
        // turns on batch mode.
        if(_recycleType == ERecycleType.AVATAR_ACC || _recycleType == ERecycleType.DEN_ACC || _recycleType == ERecycleType.PET_ACC)
            sortList.Reset(false);

        // Rebuilds the list from the user's current inventory, or the pruned HOTSPOT list.
        SpawnItems();
    }

    public void Setup( ERecycleType inRecycleType, List<HotspotItemInfo> inHotSpotItemInfos)
    {
        // HOTSPOT reads its items from this list instead of from the user data, so it must be set
        // before Setup below calls SpawnItems.
        _overridingHotSpotItemInfos = inHotSpotItemInfos;
        Setup(inRecycleType);
    }

    public void Setup( ERecycleType inRecycleType )
    {

        // Set first so MUpdate stops showing loading and a waiting CreatePageSystemCoroutine can
        // proceed.
        _recycleType = inRecycleType;

        // Registers the reply handler for the category; MOnDisable removes the same pair.
        // Non-accessory categories also hide the sort menu, and HOTSPOT hides the inventory count.
        switch( _recycleType )
        {
            case ERecycleType.AVATAR:
                CoreMessageManager.AddListener<AvatarKillMessage>( "Network.ak", OnRecycle, string.Empty );
                SharedUtils.SetActiveUI(groupSortMenu, false);
                break;
            case ERecycleType.AVATAR_ACC:
                CoreMessageManager.AddListener<ClothingRecycleMessage>( "Network.ir", OnRecycle, string.Empty );
                break;
            case ERecycleType.PET_ACC:
                CoreMessageManager.AddListener<PetClothingRecycleMessage>( "Network.ipr", OnRecycle, string.Empty );
                break;
            case ERecycleType.DEN:
                CoreMessageManager.AddListener<DenRoomRecycleMessage>( "Network.drr", OnRecycle, string.Empty );
                SharedUtils.SetActiveUI(groupSortMenu, false);
                break;
            case ERecycleType.DEN_ACC:
                CoreMessageManager.AddListener<DenItemRecycleMessage>( "Network.dir", OnRecycle, string.Empty );
                break;
            case ERecycleType.DEN_AUDIO:
                CoreMessageManager.AddListener<DenAudioRecycleMessage>( "Network.dmr", OnRecycle, string.Empty );
                SharedUtils.SetActiveUI(groupSortMenu, false);
                break;
            case ERecycleType.PET:
                CoreMessageManager.AddListener<PetRecycleMessage>( "Network.pr", OnRecycle, string.Empty );
                SharedUtils.SetActiveUI(groupSortMenu, false);
                break;
            case ERecycleType.HOTSPOT:
                CoreMessageManager.AddListener<DenHotspotItemRecycleMessage>( "Network.dor", OnRecycle, string.Empty );
                SharedUtils.SetActiveUI(groupSortMenu, false);
                SharedUtils.SetActiveUI(groupInventoryCount, false);
                break;
        }

        // Only accessory categories get batch selection; the others confirm one item at a time.
        if(_recycleType == ERecycleType.AVATAR_ACC || _recycleType == ERecycleType.DEN_ACC || _recycleType == ERecycleType.PET_ACC)    
            BatchModeON();
        else
            BatchModeOFF();

        SpawnItems();
        Processing( false );
    }

    private void UpdateInventoryCount()
    {
        // Maps the recycle category to the matching inventory count text; NONE leaves the label
        // unchanged.
        switch( _recycleType )
        {
            case ERecycleType.AVATAR:
                labelCurrentInventory.text = SharedUtils.GetInventoryCountString(SharedUtils.EInventoryType.AVATAR);
                break;
            case ERecycleType.AVATAR_ACC:
                labelCurrentInventory.text = SharedUtils.GetInventoryCountString(SharedUtils.EInventoryType.AVATAR_ACC);
                break;
            case ERecycleType.DEN:
                labelCurrentInventory.text = SharedUtils.GetInventoryCountString(SharedUtils.EInventoryType.DEN);
                break;
            case ERecycleType.DEN_ACC:
                labelCurrentInventory.text = SharedUtils.GetInventoryCountString( SharedUtils.EInventoryType.DEN_ACC);
                break;
            case ERecycleType.PET:
                labelCurrentInventory.text = SharedUtils.GetInventoryCountString(SharedUtils.EInventoryType.PET);
                break;
            case ERecycleType.PET_ACC:
                labelCurrentInventory.text = SharedUtils.GetInventoryCountString( SharedUtils.EInventoryType.PET_ACC);
                break;
            case ERecycleType.DEN_AUDIO:
                labelCurrentInventory.text = SharedUtils.GetInventoryCountString(SharedUtils.EInventoryType.DEN_AUDIO);
                break;
            case ERecycleType.HOTSPOT:
                labelCurrentInventory.text = SharedUtils.GetInventoryCountString( SharedUtils.EInventoryType.HOTSPOT);
                break;
        }
    }

    private void SpawnItems()
    {
        // Default title; the PET branch overwrites it with its own string after building the list.
        labelWindowTitle.text = LocalizationChartData.GetString( "17539" );

        switch( _recycleType )
        {
            case ERecycleType.AVATAR:
                List<AvatarInfo> avatarInfos = new List<AvatarInfo>();
                // Copies into a new list so removing the current avatar does not change the user's
                // avatar list; the active avatar is never offered.
                avatarInfos.AddRange( UserInfo.Me.User.AvatarList.ToArray() );
                if (avatarInfos.Contains(UserInfo.Me.User.CurrentAvInfo))
                    avatarInfos.Remove(UserInfo.Me.User.CurrentAvInfo);
                
                CreatePageSystem( avatarInfos );

                break;
            case ERecycleType.AVATAR_ACC:
                CreatePageSystem( UserInfo.Me.User.avatarAccessories );
                break;
            case ERecycleType.PET_ACC:
                CreatePageSystem( UserInfo.Me.User.petClothing );
                break;
            case ERecycleType.DEN:
                List<DenRoomItemInfo> roomInfos = new List<DenRoomItemInfo>();
                // Works on a copy so the active den room can be left out without touching the
                // user's room list.
                roomInfos.AddRange( UserInfo.Me.User.denRooms.ToArray() );
                for ( int i = 0; i < roomInfos.Count; i++ )
                {
                    if ( roomInfos[i].invId == UserInfo.Me.ActiveDenRoomInvId )
                    {
                        roomInfos.RemoveAt( i );
                    }
                }
                CreatePageSystem( roomInfos );
                break;
            case ERecycleType.DEN_ACC:
                CreatePageSystem( UserInfo.Me.User.denAccessories );
                break;
            case ERecycleType.PET:
                List<PetInfo> petInfos = new List<PetInfo>();
                petInfos.AddRange( UserInfo.Me.User.Pets.ToArray() );
                // If the pet shown in the avatar viewer is no longer among the user's pets, the
                // spawned pet objects are destroyed.
                if ( UI_AvatarViewer.instance != null && UI_AvatarViewer.instance.spawnedPetAvatar != null )
                {
                    PetInfo archiveSpawnedPetInfo = UI_AvatarViewer.instance.spawnedPetAvatar.info as PetInfo;
                    if ( !petInfos.Contains( archiveSpawnedPetInfo ) )
                    {
                        UI_AvatarViewer.instance.DestroySpawnedPets();
                    }
                }
                CreatePageSystem( petInfos );
                labelWindowTitle.text = LocalizationChartData.GetString("33325");
                break;
            case ERecycleType.DEN_AUDIO:
                CreatePageSystem(UserInfo.Me.User.denAudio);
                break;
            case ERecycleType.HOTSPOT:
                CreatePageSystem(_overridingHotSpotItemInfos);
                break;
        }
    }

    private void CreatePageSystem<T>( List<T> inInfos ) where T : class
    {
        // Started on this component, so Unity stops the coroutine if this GameObject is
        // deactivated.
        StartCoroutine( CreatePageSystemCoroutine( inInfos ) );
    }

    private IEnumerator CreatePageSystemCoroutine<T>( List<T> inInfos ) where T : class
    {
        // Rebuilding waits until a category is set, then removes the previous page system and
        // yields a frame before creating the new one.
        while( _recycleType == ERecycleType.NONE )
        {
            yield return null;
        }

        pageSystemInfo.ForceDestroy();
        yield return null;
        
        // Polls the rotation flag every third frame so the grid is laid out only after the screen
        // is in landscape.
        while( _waitForScreenRotation )
        {
            yield return null;
            yield return null;
            yield return null;
        }

        if(pageSystemInfo.uiBtnInventorySearch != null)
            pageSystemInfo.uiBtnInventorySearch.BtnClicked_ClearSearch();

        yield return null;
        // The flag is raised around creation and the first sort and search, and lowered only after
        // External_ShowAll.
        pageSystemInfo.waitForSortAndSearch = true;
        UI_PageSystem.PageSystemInfo.CreatePageSystem( pageSystemInfo, inInfos, recycleItemPrefab.gameObject );
        // Blocks until the page system reports initialized, then yields one more frame before
        // sorting.
        while( !pageSystemInfo.initialized )
            yield return null;

        yield return null;

        //Set the proper sorts
        if( sortList != null && !sortList.hasSetup )
        {
            // The sort type is applied only the first time sortList is set up, and only for the
            // three accessory categories.
            switch( _recycleType )
            {
                case ERecycleType.AVATAR_ACC:
                    sortList.SetSortTypeAndReset( UI_SortList.ESortType.AVATAR_ACCESSORIES, true);
                    break;
                case ERecycleType.PET_ACC:
                    sortList.SetSortTypeAndReset( UI_SortList.ESortType.PET_ACCESSORIES, true );
                    break;
                case ERecycleType.DEN_ACC:
                    sortList.SetSortTypeAndReset( UI_SortList.ESortType.DEN_ACCESSORIES, true );
                    break;
            }

        }

        if( pageSystemInfo.uiSortMenu != null ) 
            pageSystemInfo.uiSortMenu.ReSort();

        if( pageSystemInfo.uiBtnInventorySearch != null )
            pageSystemInfo.uiBtnInventorySearch.External_ShowAll( true );

        pageSystemInfo.waitForSortAndSearch = false;
        yield return null;
        yield return null;
        yield return null;
        // Refresh runs three frames after sorting and search finish, so the first visible page
        // reflects them.
        pageSystemInfo.Refresh();
    }

    /// <summary>
    /// Single-mode entry from an item button: remembers the button for BtnClicked_Confirm_Yes and
    /// opens the confirm panel.
    /// </summary>
    public void BtnClicked_RecycleAccessory( UI_Btn_RecycleItem inBtn, PurchasedItemInfo inInfo )
    {
        _itemToRecycle = inBtn;
        SetupReycle( inInfo );
    }

    private void SetupReycle( PurchasedItemInfo inInfo )
    {
        // Shows the panel, opens the gems currency popup and plays the exit sound. The preview is
        // started through GCR.instance: avatars and pets spawn under confirmObjectParentAvatar,
        // other categories load a model or icon from the def, and HOTSPOT passes the item info.
        // MUpdate keeps the buttons disabled until one appears.
        SharedUtils.SetActiveUI( recycleConfirm, true );
        UI_Window_Currency.Open( CurrencyType.Gems, true );
        CoreAudioManager.PlayUISound( createNameExitSound );

        PurchasableDef purchasableDef = inInfo.def as PurchasableDef;

        switch( _recycleType )
        {
            case ERecycleType.AVATAR:
            case ERecycleType.PET:
                ActorInfo actorInfo = inInfo as ActorInfo;
                GCR.instance.StartCoroutine( SharedUtils.SpawnAvatar( actorInfo, confirmObjectParentAvatar, true, true ) );
                break;
            
            case ERecycleType.DEN:
            case ERecycleType.DEN_ACC:
            case ERecycleType.AVATAR_ACC:
            case ERecycleType.DEN_AUDIO:
            case ERecycleType.PET_ACC:
                GCR.instance.StartCoroutine( SharedUtils.GetModel( confirmObjectParent.gameObject, spriteIconConfirm, purchasableDef, true, true, true ) );
                break;
            case ERecycleType.HOTSPOT:
                GCR.instance.StartCoroutine( SharedUtils.GetModel( confirmObjectParent.gameObject, spriteIconConfirm, inInfo as HotspotItemInfo, true, true, true ) );
                break;
        }


        // Text is filled by a coroutine that waits for the end of the frame.
        GCR.instance.StartCoroutine( FormatText( inInfo ) );
    }

    private void ClearSpawnedConfirmObjects()
    {
        // Removes both preview kinds, so whichever one SetupReycle spawned is cleared.
        SharedUtils.DestroyChildren( confirmObjectParentAvatar );
        SharedUtils.DestroyChildren( confirmObjectParent );
    }

    private void ConfirmLoading( bool inValue )
    {
        // Null entries are skipped; the buttons enable again when inValue is false.
        for( int i = 0; i < _confirmButtons.Length; i++ )
        {
            if( _confirmButtons[i] != null )
                _confirmButtons[i].isEnabled = !inValue;
        }

        SharedUtils.SetActiveUI( groupConfirmLoading, inValue );
    }

    private IEnumerator FormatText( PurchasedItemInfo inInfo )
    {
        yield return new WaitForEndOfFrame();
        PurchasableDef purchasableDef = inInfo.def as PurchasableDef;
        string loc = string.Empty;
        // Avatars and pets use their own LocalizedName; every other item uses the def's localized
        // name id.
        if( inInfo is ActorInfo )
        {
            ActorInfo actorInfo = inInfo as ActorInfo;
            loc = actorInfo.LocalizedName;
        }
        else
            loc = LocalizationChartData.GetString( purchasableDef.localizedNameID );

        int recycleCost = purchasableDef.RecycleValue;
        string formatCost = SharedUtils.FormatNumber( recycleCost );
        string _recycleStringFormat = LocalizationChartData.GetString( "2695" );
        string _recycleStringFormatPet = LocalizationChartData.GetString("33322");
        string confirmText = string.Empty;
        // Format arguments are name, formatted cost and one more localized string. PET uses its
        // own format and button label; all other categories share the default ones.
        if( _recycleType == ERecycleType.PET )
        {
            confirmText = string.Format( _recycleStringFormatPet, loc, formatCost, LocalizationChartData.GetString( "17657" ) );
            labelButtonConfirm.text = LocalizationChartData.GetString("33323");
        }
        else
        {
            confirmText = string.Format( _recycleStringFormat, loc, formatCost, LocalizationChartData.GetString( "17657" ) );
            labelButtonConfirm.text = LocalizationChartData.GetString("17539");
        }

        labelConfirm.text = confirmText;

    }

    public void BtnClicked_Confirm_Yes()
    {

        // Adds the confirmed item to the selection, which also updates the running total and
        // count, then sends entry 0 and clears the preview. The panel stays open until OnRecycle
        // hides it.
        ModifyRecycleList( _itemToRecycle, true );
        
        RecycleItem( _itemsToRecycle[0] );
        
        ClearSpawnedConfirmObjects();
    }

    public int GetInvID( UI_Btn_RecycleItem inItem )
    {
        // Returns the invId only if the current category's inventory holds an entry with the
        // button's invId, else -1; for NONE the switch matches nothing and the result is -1.
        switch( _recycleType )
        {
            case ERecycleType.AVATAR_ACC:
                for( int i = 0; i < UserInfo.Me.User.avatarAccessories.Count; i++ )
                {
                    ClothingInfo compareInfo = UserInfo.Me.User.avatarAccessories[i];
                    if( compareInfo.invId == inItem.itemInfo.invId )
                        return compareInfo.invId;
                }
                break;
            case ERecycleType.AVATAR:
                AvatarInfo avatarInfo = UserInfo.Me.User.GetAvatarByInvId( inItem.itemInfo.invId );
                if( avatarInfo != null )
                    return avatarInfo.invId;
                break;
            case ERecycleType.PET:
                PetInfo petInfo = UserInfo.Me.User.GetPetWithInvId( inItem.itemInfo.invId );
                if( petInfo != null )
                    return petInfo.invId;
                break;
            case ERecycleType.PET_ACC:
                for( int i = 0; i < UserInfo.Me.User.petClothing.Count; i++ )
                {
                    ClothingInfo compareInfo = UserInfo.Me.User.petClothing[i];
                    if( compareInfo.invId == inItem.itemInfo.invId )
                        return compareInfo.invId;
                }
                break;
            case ERecycleType.DEN_ACC:
                DenAccessoryInfo denInfo = UserInfo.Me.User.GetDenAccessoryByInvId( inItem.itemInfo.invId );
                if( denInfo != null )
                    return denInfo.invId;
                break;
            case ERecycleType.HOTSPOT:
                HotspotItemInfo hotSpotItemInfo = UserInfo.Me.User.GetHotspotItemByInvId(inItem.itemInfo.invId);
                if (hotSpotItemInfo != null)
                    return hotSpotItemInfo.invId;
                break;
            case ERecycleType.DEN:
                for( int i = 0; i < UserInfo.Me.User.denRooms.Count; i++ )
                {
                    DenRoomItemInfo compareInfo = UserInfo.Me.User.denRooms[i];
                    if( compareInfo.invId == inItem.itemInfo.invId )
                        return compareInfo.invId;
                }
                break;
            case ERecycleType.DEN_AUDIO:
                DenAudioItemInfo audioItemInfo = UserInfo.Me.User.GetDenAudioByInvId(inItem.itemInfo.invId);
                if (audioItemInfo != null)
                    return audioItemInfo.invId;
                break;
        }
        return -1;
    }

    private void RecycleItem(RecItem inRecItem)
    {
        // Sets the busy state, then picks the request from the def type. Pet accessories go to the
        // pet clothing request and hotspot den accessories to the hotspot request. A def of none
        // of the checked types sends nothing, leaving _recycling set.
        _recycling = true;

        if( inRecItem.purchasedItemInfo.def is AvatarAccessoryDef )
        {
            AvatarAccessoryDef avatarAccDef = inRecItem.purchasedItemInfo.def as AvatarAccessoryDef;
            if(avatarAccDef.isPetAccessory)
                ClothingXtHandler.RequestPetClothingRecycle(new int[]{inRecItem.invID});
            else
                ClothingXtHandler.RecycleItem( inRecItem.invID ); //Avatar Accessory
        }
        else if( inRecItem.purchasedItemInfo.def is DenAccessoryDef )
        {
            DenAccessoryDef denAccDef = inRecItem.purchasedItemInfo.def as DenAccessoryDef;
            if(denAccDef != null && denAccDef.hotSpotItem)
                DenXtHandler.RecycleHotspotItem(inRecItem.invID);
            else
                DenXtHandler.RecycleDenAccessory( inRecItem.invID ); //Den Accessory
        }
        else if( inRecItem.purchasedItemInfo.def is DenDef )
        {
            DenXtHandler.RecycleDenRooms( new int[] { inRecItem.invID } ); //Den Room
        }
        else if( inRecItem.purchasedItemInfo.def is AvatarDef )
        {
            AvatarDef avatarDef = inRecItem.purchasedItemInfo.def as AvatarDef;
            if( !avatarDef.isPet )
                AvatarXtHandler.RequestAvatarRecycle( new int[] { inRecItem.invID } ); //Avatar
            else
                PetXtHandler.RecyclePet( inRecItem.invID ); //Pet
        }
        else if(inRecItem.purchasedItemInfo.def is DenAudioDef)
        {
            DenXtHandler.RecycleDenAudio(inRecItem.invID); //Den Music
        }
    }

    private void RecycleItems( List<RecItem> InRecItems )
    {
        // Splits the selection into four id groups and sends one request per non-empty group. For
        // example, two avatar accessories and one pet accessory send two requests, with two ids
        // and one id.
        _recycling = true;
        List<int> petClothingItems = new List<int>();
        List<int> clothingItems = new List<int>();
        List<int> denAccessories = new List<int>();
        List<int> denMusic = new List<int>();
        for ( int i = 0; i < _itemsToRecycle.Count; i++ )
        {
            if ( _itemsToRecycle[i].purchasedItemInfo.def is AvatarAccessoryDef )
            {
                AvatarAccessoryDef avatarAccDef = _itemsToRecycle[i].purchasedItemInfo.def as AvatarAccessoryDef;
                if ( avatarAccDef.isPetAccessory )
                    petClothingItems.Add( _itemsToRecycle[i].invID );
                else
                    clothingItems.Add( _itemsToRecycle[i].invID );
            }
            else if ( _itemsToRecycle[i].purchasedItemInfo.def is DenAccessoryDef )
            {
                denAccessories.Add( _itemsToRecycle[i].invID );
            }
            else if ( _itemsToRecycle[i].purchasedItemInfo.def is DenAudioDef )
            {
                denMusic.Add( _itemsToRecycle[i].invID );
            }
        }

        if ( petClothingItems.Count > 0 )
            ClothingXtHandler.RequestPetClothingRecycle( petClothingItems.ToArray() );

        if ( clothingItems.Count > 0 )
            ClothingXtHandler.RecycleItems( clothingItems.ToArray() );

        if ( denAccessories.Count > 0 )
            DenXtHandler.RecycleDenAccessories( denAccessories.ToArray() );

        if (denMusic.Count > 0)
            DenXtHandler.RecycleDenAudio(denMusic.ToArray());
    }

    private void StartBatchRecycle()
    {
        // Sends the whole current selection as grouped requests.
        RecycleItems(_itemsToRecycle);
    }

    public void BtnClicked_Confirm_No()
    {
        // Removes the preview, hides the panel, plays the enter sound and closes the currency
        // popup. Nothing is taken out of the selection, since single mode adds the item only in
        // BtnClicked_Confirm_Yes.
        ClearSpawnedConfirmObjects();
        SharedUtils.SetActiveUI( recycleConfirm, false );
        CoreAudioManager.PlayUISound( createNameEnterSound );

        Processing( false );
        
        CloseCurrencyWindow();
    }

    private void Processing( bool inProcessing )
    {
        SharedUtils.SetActiveUI( groupProcessing, inProcessing );
    }

    private void Loading( bool InValue )
    {
        SharedUtils.SetActiveUI( groupLoading, InValue );
    }

    public void BtnClicked_CloseRecycle()
    {
        // With a batch selection pending, asks first and shows groupCloseWarning. "btn_yes" closes
        // the window, "btn_no" hides the warning again, and any other button id does nothing.
        if (mode == RecycleMode.BATCH && _itemsToRecycle.Count > 0)
        {
            SharedUtils.SetActiveUI(groupCloseWarning, true);
            AJPWWindowManager.QueuePopupYesNo(LocalizationChartData.GetString("28924"), LocalizationChartData.GetString("2696"),
                (string button) =>
                {
                    if (button == "btn_yes")
                    {
                        Close();
                    }
                    else if (button == "btn_no")
                    {
                        SharedUtils.SetActiveUI(groupCloseWarning, false);
                    }
                }, LocalizationChartData.GetString("28219"), LocalizationChartData.GetString("2561"));
        }
        else
        {
            Close();
        }
    }

    private void CloseCurrencyWindow()
    {
        // Closes the window named UI_Popup_Currency, used after the confirm panels opened the gems
        // currency popup.
        AJPWWindowManager.CloseWindow( "UI_Popup_Currency", true );
    }

    public void BatchModeON()
    {
        // Switching modes resets the total and its label and refreshes the count text; the
        // selection list itself is left unchanged.
        mode = RecycleMode.BATCH;
        UpdateBatchDeleteCount();
        labelTotalRecycleAmount.text = "0";
        _totalRecycleAmount = 0;
    }

    public void BatchModeOFF()
    {
        mode = RecycleMode.SINGLE;
        UpdateBatchDeleteCount();
        labelTotalRecycleAmount.text = "0";
        _totalRecycleAmount = 0;
    }

    public void BtnClicked_DeselectAll()
    {
        // Clears the selection, the total and every highlight in the page system, then refreshes
        // the count text.
        _itemsToRecycle.Clear();
        _totalRecycleAmount = 0;
        labelTotalRecycleAmount.text = "0";
        SetAllUnselected();
        UpdateBatchDeleteCount();
    }

    public void BtnClicked_RecycleBatch()
    {
        SetupBatchConfirmWindow();
    }

    public void ModifyRecycleList( UI_Btn_RecycleItem inItem, bool inAdd )
    {
        // Builds a RecItem from the button's info and the id from GetInvID. Adding appends it and
        // adds recycleCost; removing drops entries whose invID matches and subtracts recycleCost
        // once. Both then refresh the count and play a tween group on this window.
        RecItem newRecItem = new RecItem();
        int invID = GetInvID( inItem );
        newRecItem.purchasedItemInfo = inItem.itemInfo;
        newRecItem.invID = invID;

        if ( inAdd )
        {
            _itemsToRecycle.Add( newRecItem );
            UpdateTotalRecycleAmount( inItem.recycleCost, true );    
        }
        else
        {
            for ( int i = 0; i < _itemsToRecycle.Count; i++ )
            {
                if ( _itemsToRecycle[i].invID == newRecItem.invID )
                {
                    _itemsToRecycle.Remove( _itemsToRecycle[i] );
                }
            }

            UpdateTotalRecycleAmount( inItem.recycleCost, false );    
        }

        UpdateBatchDeleteCount();
		UIUtils.PlayTweenGroup( this.gameObject, 26, true, true );
    }

    private void UpdateBatchDeleteCount()
    {
        // Localized label followed by the count in parentheses; three selections give the label
        // plus "(3)".
        labelBatchCount.text = LocalizationChartData.GetString( "17539" ) + "(" + _itemsToRecycle.Count.ToString() + ")";
    }

    private void UpdateTotalRecycleAmount(int inValue, bool inAdd)
    {
        if (inAdd)
        {
            // Running total of recycle costs; for example, 0 plus 150 gives 150 and removing that
            // item gives 0 again, shown through FormatNumber.
            _totalRecycleAmount += inValue;
        }
        else
        {
            _totalRecycleAmount -= inValue;
        }

        string formatAmount = SharedUtils.FormatNumber(_totalRecycleAmount);
        labelTotalRecycleAmount.text = formatAmount;
        
    }

    private void SetAllUnselected()
    {
        pageSystemInfo.SetAllUnselected();       
    }

    private void SetupBatchConfirmWindow()
    {
        // Opens the batch panel and the gems popup, and replaces any old rows with one row per
        // selection, each reparented with zeroed local position, identity rotation and unit scale.
        SharedUtils.SetActiveUI( groupBatchRecycleConfirm, true );
        UI_Window_Currency.Open( CurrencyType.Gems, true );
        SharedUtils.DestroyChildren( gridBatchConfirm.transform );
        for ( int i = 0; i < _itemsToRecycle.Count; i++ )
        {
            UI_BatchRecycleItem spawnedBatchItem = SharedUtils.Instance( batchConfirmItem ) as UI_BatchRecycleItem;
            spawnedBatchItem.transform.parent = gridBatchConfirm.transform;
            spawnedBatchItem.transform.localPosition = Vector3.zero;
            spawnedBatchItem.transform.localRotation = Quaternion.identity;
            spawnedBatchItem.transform.localScale = Vector3.one;
            spawnedBatchItem.Setup( _itemsToRecycle[i].purchasedItemInfo );
        }
        
        // Grid layout and scroll position are reset after all rows exist, so the list starts at
        // its first row.
        gridBatchConfirm.repositionNow = true;
        scrollBatchConfirm.ResetPosition();

        // The running total is copied into a float before formatting into the confirm message.
        float value = _totalRecycleAmount;
        string confirmMessage = LocalizationChartData.Format("28922", SharedUtils.FormatNumber(value));
        labelBatchConfirmMessage.text = confirmMessage;
    }

    public void BtnClicked_BatchRecycle_Confirm()
    {
        // Sends the grouped requests and hides the panel; the currency popup stays open until
        // OnRecycle closes it.
        StartBatchRecycle();
        SharedUtils.SetActiveUI(groupBatchRecycleConfirm, false);
    }

    public void BtnClicked_BatchRecycle_Cancel()
    {
        // Hides the panel and closes the currency popup; the selection and its total are kept for
        // another try.
        SharedUtils.SetActiveUI(groupBatchRecycleConfirm, false);
        CloseCurrencyWindow();
    }
}
