/*
 * Shows the player's inventory in four tabbed grids (avatar accessories, den items, den audio, pet
 * accessories) and moves picked items into a trade list. In Edit mode they go to the player's own
 * trade list, in Request mode to a request list, and in Host mode they go to a host window. A tab
 * click only records the wanted tab; MUpdate sees the change on the next frame, rebuilds that
 * tab's backing list and starts a coroutine that tears down the other tabs' page systems before
 * building the new one. CreateItem and RemoveItem keep each backing list and its live page system
 * in step, and raise a refresh flag that MUpdate consumes. Items already in either trade list are
 * left out of every grid.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;

public class UI_Window_Trade : AJPWWindow
{
    /// <summary>
    /// Decides where a selected item goes. Edit targets myTradeList and Request targets
    /// myTradeRequestList, and MUpdate shows only that list. Host forwards the item to
    /// tradeHostWindow, and MUpdate then shows neither list.
    /// </summary>
    public enum Mode
    {
        Edit,
        Request,
        Host,
    }

    /// <summary>
    /// None is only the starting value, and no tab button sets it, so the first click always
    /// differs from _currentTab and triggers a build.
    /// </summary>
    public enum Tab
    {
        None,
        DenItems,
        Accessories,
        DenAudio,
        PetAccessories,
    }

    /// <summary>
    /// Starts as Edit, the first enum member, until SetMode changes it.
    /// </summary>
    private Mode mode;

    /// <summary>
    /// Holds one page system setup per tab. All four instances below are dereferenced without null
    /// checks by RefreshPageSystem, CreatePageSystem, CreateItem and RemoveItem, so each must be
    /// assigned.
    /// </summary>
    [Serializable]
    public class ModeInfo
    {
        public UI_PageSystem.PageSystemInfo pageSystemInfo;
    };

    public ModeInfo petAccessoryModeInfo=null;
    public ModeInfo accessoryModeInfo=null;
    public ModeInfo denItemModeInfo=null;
    public ModeInfo denAudioModeInfo=null;

    /// <summary>
    /// Backing lists, one per tab, that feed the page systems. They persist across tab switches,
    /// and CreateItem's Contains check keeps a rebuild from adding the same entry twice.
    /// </summary>
    List<PurchasedItemInfo> _initialAvatarAccessoryInfos = new List<PurchasedItemInfo>();
    List<PurchasedItemInfo> _initialPetAccessoryInfos = new List<PurchasedItemInfo>();
    List<PurchasedItemInfo> _initialDenAccessoryInfos = new List<PurchasedItemInfo>();
    List<PurchasedItemInfo> _initialDenAudioItemInfos = new List<PurchasedItemInfo>();

    /// <summary>
    /// Clicks change only _desiredTab. MUpdate applies it on its next run, so if several tabs are
    /// clicked before then, only the last one is built.
    /// </summary>
    Tab _currentTab=Tab.None;
    Tab _desiredTab=Tab.None;

    public UI_Trade_Item tradeItemPrefab=null;

    public GameObject groupOnOff=null;

    public GameObject groupDenItems=null;
    public GameObject groupAccessories=null;
    public GameObject groupDenAudio=null;
    public GameObject groupPetAccessories=null;

    public GameObject groupNoItems=null;

    public UI_Window_Trade_List_Base myTradeList=null;
    public UI_Window_Trade_List_Request myTradeRequestList=null;
    public UI_Window_Trade_Host tradeHostWindow=null;

    [Header("Audio")]
    public CoreAudioSource subTabSelectSound=null;
    public CoreAudioSource itemRemovedSound=null;
    public CoreAudioSource itemPlacedSound=null;

    /// <summary>
    /// Set by CreateItem and RemoveItem only when the affected page system has set up search items
    /// and belongs to the current tab. It is cleared at the end of MUpdate.
    /// </summary>
    bool _refreshPageSystem=false;

    /// <summary>
    /// Refreshes only the current tab's page system. With Tab.None no case matches, but the flag is
    /// still cleared.
    /// </summary>
    void RefreshPageSystem()
    {
        if(_refreshPageSystem)
        {
            switch(_currentTab)
            {
            case Tab.Accessories:
            {
                accessoryModeInfo.pageSystemInfo.Refresh();
            }
            break;

            case Tab.DenAudio:
            {
                denAudioModeInfo.pageSystemInfo.Refresh();
            }
            break;

            case Tab.DenItems:
            {
                denItemModeInfo.pageSystemInfo.Refresh();
            }
            break;

            case Tab.PetAccessories:
            {
                petAccessoryModeInfo.pageSystemInfo.Refresh();
            }
            break;
            }
            _refreshPageSystem=false;
        }
    }

    public override void MUpdate ()
    {
        base.MUpdate ();
        // A differing desired tab means a build is pending. The build runs before _currentTab is
        // updated.
        if(_currentTab!=_desiredTab)
        {
            switch(_desiredTab)
            {
            case Tab.Accessories:
            {
                BuildList_AvatarAccessories();
            }
            break;

            case Tab.DenAudio:
            {
                BuildList_DenAudio();
            }
            break;

            case Tab.DenItems:
            {
                BuildList_DenAccessories();
            }
            break;

            case Tab.PetAccessories:
            {
                BuildList_PetAccessories();
            }
            break;
            }

            // Reads _desiredTab, which is the tab just built.
            UpdateInventoryWindowVis();

            _currentTab=_desiredTab;

            // While the list was built, _currentTab still held the old tab, so any flag CreateItem
            // raised then refers to the wrong grid. It is dropped because the coroutine creates
            // the new page system anyway.
            _refreshPageSystem=false;
        }

        // Runs every frame, so exactly one group is active per tab, and none while the tab is
        // None.
        SharedUtils.SetActiveUI(groupAccessories,_currentTab==Tab.Accessories);
        SharedUtils.SetActiveUI(groupDenItems,_currentTab==Tab.DenItems);
        SharedUtils.SetActiveUI(groupDenAudio,_currentTab==Tab.DenAudio);
        SharedUtils.SetActiveUI(groupPetAccessories,_currentTab==Tab.PetAccessories);

        // The sort list is hidden on the den audio tab. sortList must be assigned because it is
        // read here without a check.
        SharedUtils.SetActiveUI(sortList.gameObject,_currentTab!=Tab.DenAudio);

        SharedUtils.SetActiveUI(myTradeList.gameObject,mode==Mode.Edit);
        SharedUtils.SetActiveUI(myTradeRequestList.gameObject,mode==Mode.Request);

        RefreshPageSystem();
    }

    /// <summary>
    /// Hides the customizer's trade toggle and the buddy card, centres the avatar viewer and
    /// selects the accessories tab. The grid itself is built on the next MUpdate.
    /// </summary>
    protected override void OnOpen()
    {
        base.OnOpen();
        if(UI_AvatarCustomizer.instance!=null)
        {
            UI_AvatarCustomizer.instance.ToggleTradeWindow(false);

            if(UI_AvatarViewer.instance!=null)
            {
                UI_AvatarViewer.instance.MoveToCenter();
            }
        }

        if(UI_BuddyCard.instance!=null)
        {
            UI_BuddyCard.instance.ToggleVisibility(false);
        }

        TabClicked_Accessories();

        // Each listener added here is removed in OnClose with the same name and handler.
        CoreMessageManager.AddListener("Network.tresp", OnTradeResponse);
        CoreMessageManager.AddListener<FacilitatorDisciplineMessage>("Network.fd", OnDisciplined);

        // Marks the player busy while the window is open. OnClose resets the status to None.
        FacilitatorXtHandler.SetBusyStatus(BusyStatus.Trading);
    }

    /// <summary>
    /// Reverses every step of OnOpen: the toggle, the viewer position, the buddy card, the
    /// listeners and the busy status.
    /// </summary>
    protected override void OnClose ()
    {
        base.OnClose ();
        if(UI_AvatarCustomizer.instance!=null)
        {
            UI_AvatarCustomizer.instance.ToggleTradeWindow(true);
            if(UI_AvatarViewer.instance!=null)
            {
                UI_AvatarViewer.instance.MoveToTopRight();
            }
        }
        if (UI_BuddyCard.instance != null)
        {
            UI_BuddyCard.instance.ToggleVisibility(true);
        }

        CoreMessageManager.RemoveListener("Network.tresp", OnTradeResponse);
        CoreMessageManager.RemoveListener<FacilitatorDisciplineMessage>("Network.fd", OnDisciplined);

        FacilitatorXtHandler.SetBusyStatus(BusyStatus.None);
    }

    /// <summary>
    /// In Edit mode hideThese becomes the very list object held in UserInfo.Me.User.tradeItems, not
    /// a copy. InTradeList then adds entries to that user list. In other modes it is a new empty
    /// list, so this must run before a list is built.
    /// </summary>
    public void SetMode(Mode inMode)
    {
        mode = inMode;
        if(hideThese==null)
        {
            hideThese = new List<TradeItem>();
        }
        if(mode==Mode.Edit)
        {
            hideThese = UserInfo.Me.User.tradeItems;
        }
        else
        {
            // A fresh list is used so the user's tradeItems list, shared in Edit mode, is left intact.
            hideThese = new List<TradeItem>();
        }
    }

    /// <summary>
    /// Closes the window only for the "fg" discipline type when it is switched off. Every other
    /// type is ignored.
    /// </summary>
    private void OnDisciplined(FacilitatorDisciplineMessage inMessage)
    {
        switch (inMessage.DisciplineType)
        {
            case "fg":
                if (inMessage.IsOn == false)
                {
                    Close();
                }
                break;

            default: break;
        }
    }

    /// <summary>
    /// On success, hides groupOnOff and opens the confirm window. A failed response changes nothing
    /// here.
    /// </summary>
    private void OnTradeResponse(Message inMessage)
    {
        bool success = inMessage.GetParam<bool>("success");
        if (success)
        {
            SharedUtils.SetActiveUI(groupOnOff,false);
            AJPWWindowManager.OpenWindow<UI_Window_Trade_Confirm>("UI_Window_Trade_Confirm");
        }
    }

    // - (UI) Button Callbacks ------------------------
    public void TabClicked_Accessories()
    {        
        _desiredTab=Tab.Accessories;

        CoreAudioManager.PlayUISound(subTabSelectSound);
    }

    public void TabClicked_DenItems()
    {        
        _desiredTab=Tab.DenItems;

        CoreAudioManager.PlayUISound(subTabSelectSound);
    }

    public void TabClicked_DenAudio()
    {        
        _desiredTab=Tab.DenAudio;

        CoreAudioManager.PlayUISound(subTabSelectSound);
    }

    public void TabClicked_PetAccessories()
    {        
        _desiredTab=Tab.PetAccessories;

        CoreAudioManager.PlayUISound(subTabSelectSound);
    }

    /// <summary>
    /// In Edit mode, first copies every myTradeList item not already contained into hideThese. It
    /// then scans hideThese for an entry matching both type and invId, and null entries are
    /// skipped. For example, an entry {DenAudio, invId 7} hides a den audio item with invId 7 but
    /// not a den accessory with invId 7. This runs once per inventory item during a build.
    /// </summary>
    bool InTradeList(PurchasedItemInfo inPurchasedItemInfo,TradeItemType inTradeItemType)
    {
        if(mode == Mode.Edit)
        {
            for(int xx=0;xx<myTradeList.tradeItems.Count;xx++)
            {
                if (!hideThese.Contains(myTradeList.tradeItems[xx].item))
                {
                    hideThese.Add(myTradeList.tradeItems[xx].item);
                }
            }
        }

        for(int xx=0;xx<hideThese.Count;xx++)
        {
            TradeItem check = hideThese[xx];

            if(check != null)
            {
                if(check.type == inTradeItemType && check.invId == inPurchasedItemInfo.invId)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Clears the busy status and cancels or rejects the trade before closing. OnClose then also
    /// sets the status to None.
    /// </summary>
    public void BtnClicked_Close()
    {
        FacilitatorXtHandler.ClearBusyStatus();
        TradeManager.CancelOrRejectTrade();

        Close();
    }

	/// <summary>
	/// Clears any search first, then skips items already in either trade list. Only entries whose
	/// def is a DenAccessoryDef are added. The coroutine afterwards builds the grid from the
	/// backing list, which may also keep entries from earlier builds.
	/// </summary>
	void BuildList_DenAccessories()
	{
        if(denItemModeInfo.pageSystemInfo.uiBtnInventorySearch!=null)
        { 
            denItemModeInfo.pageSystemInfo.uiBtnInventorySearch.BtnClicked_ClearSearch();
        }

		for(int i = 0; i < UserInfo.Me.User.denAccessories.Count; i++)
		{
			DenAccessoryInfo inventoryInfo = UserInfo.Me.User.denAccessories[i];
            
            bool inTradeList=(InTradeList(inventoryInfo,TradeItemType.DenAccessory) || InTradeRequestList(inventoryInfo,TradeItemType.DenAccessory));
            if(inTradeList)
            {
                continue;
            }

			DenAccessoryDef def = inventoryInfo.def as DenAccessoryDef;
			if (def != null)
			{
                CreateTradeItem(inventoryInfo,UI_Trade_Item.Mode.None,i);
			}
		}

        StartCoroutine(CreatePageSystem(denItemModeInfo,_initialDenAccessoryInfos,false,Tab.DenItems));
	}

    void BuildList_AvatarAccessories()
    {
        if(accessoryModeInfo.pageSystemInfo.uiBtnInventorySearch!=null)
        { 
            accessoryModeInfo.pageSystemInfo.uiBtnInventorySearch.BtnClicked_ClearSearch();
        }

        // Null entries are skipped here, before InTradeList reads their invId.
        for(int i = 0; i < UserInfo.Me.User.avatarAccessories.Count; i++)
        {
            ClothingInfo inventoryInfo = UserInfo.Me.User.avatarAccessories[i];
            if(inventoryInfo==null)
            {
                continue;
            }

            bool inTradeList=(InTradeList(inventoryInfo,TradeItemType.AvatarAccessory) || InTradeRequestList(inventoryInfo,TradeItemType.AvatarAccessory));
            if(inTradeList)
            {
                continue;
            }

            // CreateTradeItem routes by def.isPetAccessory, so a pet accessory found in this list
            // would go to the pet backing list rather than this tab's.
            AvatarAccessoryDef def = inventoryInfo.def as AvatarAccessoryDef;
            if (def != null)
            {
                CreateTradeItem(inventoryInfo,UI_Trade_Item.Mode.None,i);
            }
        }

        StartCoroutine(CreatePageSystem(accessoryModeInfo,_initialAvatarAccessoryInfos,false,Tab.Accessories));
    }

    void BuildList_PetAccessories()
    {
        if(petAccessoryModeInfo.pageSystemInfo.uiBtnInventorySearch!=null)
        { 
            petAccessoryModeInfo.pageSystemInfo.uiBtnInventorySearch.BtnClicked_ClearSearch();
        }

        for(int i = 0; i < UserInfo.Me.User.petClothing.Count; i++)
        {
            ClothingInfo inventoryInfo = UserInfo.Me.User.petClothing[i];

            bool inTradeList=(InTradeList(inventoryInfo,TradeItemType.PetAccessory) || InTradeRequestList(inventoryInfo,TradeItemType.PetAccessory));
            if(inTradeList)
            {
                continue;
            }

            AvatarAccessoryDef def = inventoryInfo.def as AvatarAccessoryDef;
            // Only defs marked as pet accessories are shown, so other entries in petClothing never
            // reach the grid.
            if(def!=null && def.isPetAccessory)
            {
                CreateTradeItem(inventoryInfo,UI_Trade_Item.Mode.None,i);
            }
        }

        StartCoroutine(CreatePageSystem(petAccessoryModeInfo,_initialPetAccessoryInfos,false,Tab.PetAccessories));
    }

    void BuildList_DenAudio()
    {
        if(denAudioModeInfo.pageSystemInfo.uiBtnInventorySearch!=null)
        { 
            denAudioModeInfo.pageSystemInfo.uiBtnInventorySearch.BtnClicked_ClearSearch();
        }

        for(int i = 0; i < UserInfo.Me.User.denAudio.Count; i++)
        {
            DenAudioItemInfo inventoryInfo = UserInfo.Me.User.denAudio[i];

            bool inTradeList=(InTradeList(inventoryInfo,TradeItemType.DenAudio) || InTradeRequestList(inventoryInfo,TradeItemType.DenAudio));
            if(inTradeList)
            {
                continue;
            }

            DenAudioDef def = inventoryInfo.def as DenAudioDef;
            if (def != null)
            {
                CreateTradeItem(inventoryInfo,UI_Trade_Item.Mode.None,i);
            }
        }

        StartCoroutine(CreatePageSystem(denAudioModeInfo,_initialDenAudioItemInfos,false,Tab.DenAudio));
    }

    /// <summary>
    /// Returns false when the request list, its items or the given info is null. Null rows are
    /// skipped, and it stops at the first match on type and invId.
    /// </summary>
    bool InTradeRequestList(PurchasedItemInfo inInfo,TradeItemType inTradeItemType)
    {
        bool result=false;
        if(myTradeRequestList!=null && myTradeRequestList.tradeItems!=null && inInfo!=null)
        {
            for(int xx=0;xx<myTradeRequestList.tradeItems.Count;xx++)
            {
                if(myTradeRequestList.tradeItems[xx]==null || myTradeRequestList.tradeItems[xx].item==null)
                {
                    continue;
                }

                if(myTradeRequestList.tradeItems[xx].item.type==inTradeItemType && myTradeRequestList.tradeItems[xx].item.invId==inInfo.invId)
                {
                    result=true;
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Builds the target tab's page system from inInfos. It waits for the old page system objects
    /// to go and for the new one to finish initialising before setting the sort type.
    /// </summary>
    IEnumerator CreatePageSystem<T>(ModeInfo inModeInfo, List<T> inInfos,bool inForce,Tab inTab) where T : class
    {
        inModeInfo.pageSystemInfo.ClearAccessories();

        // Every other tab's cloned page system is destroyed, so only the target tab can hold one
        // once the build completes.
        if(inTab!=Tab.Accessories)
        {
            if(accessoryModeInfo.pageSystemInfo.pageSystemCloned!=null)
            {
                accessoryModeInfo.pageSystemInfo.ForceDestroy();
            }
        }

        if(inTab!=Tab.DenItems)
        {
            if(denItemModeInfo.pageSystemInfo.pageSystemCloned!=null)
            {
                denItemModeInfo.pageSystemInfo.ForceDestroy();
            }
        }

        if(inTab!=Tab.DenAudio)
        {
            if(denAudioModeInfo.pageSystemInfo.pageSystemCloned!=null)
            {
                denAudioModeInfo.pageSystemInfo.ForceDestroy();
            }
        }

        if(inTab!=Tab.PetAccessories)
        {
            if(petAccessoryModeInfo.pageSystemInfo.pageSystemCloned!=null)
            {
                petAccessoryModeInfo.pageSystemInfo.ForceDestroy();
            }
        }

        // The target's own clone is not force-destroyed here. If one still exists, this waits
        // frame by frame until it is null before creating a new one.
        yield return new WaitForEndOfFrame();

        while(inModeInfo.pageSystemInfo.pageSystemCloned!=null)
        {
            yield return null;
        }

        UI_PageSystem.PageSystemInfo.CreatePageSystem(inModeInfo.pageSystemInfo,inInfos,tradeItemPrefab.gameObject);
        // Unity's overloaded equality makes this == null once the window has been destroyed, which
        // ends the coroutine instead of touching a dead object.
        while(!inModeInfo.pageSystemInfo.initialized || inModeInfo.pageSystemInfo.pageSystemCloned==null)
        {
            // - check for self-destruct
            if(this==null)
            {
                yield break;
            }
            yield return null;
        }
        yield return null;

        // Den audio also uses the den accessory sort type, although MUpdate hides the sort list on
        // that tab.
        switch(inTab)
        {
        case Tab.Accessories:
        {
            if(sortList!=null)
            {
                sortList.SetSortTypeAndReset(UI_SortList.ESortType.AVATAR_ACCESSORIES);
            }
        }
        break;

        case Tab.DenItems:
        {
            if(sortList!=null)
            {
                sortList.SetSortTypeAndReset(UI_SortList.ESortType.DEN_ACCESSORIES);
            }
        }
        break;

        case Tab.DenAudio:
        {
            if(sortList!=null)
            {
                sortList.SetSortTypeAndReset(UI_SortList.ESortType.DEN_ACCESSORIES);
            }
        } 
        break;

        case Tab.PetAccessories:
        {
            if(sortList!=null)
            {
                sortList.SetSortTypeAndReset(UI_SortList.ESortType.PET_ACCESSORIES);
            }
        }
        break;
        }

        // Every call in this class passes false, so this branch does not run from these builds.
        if(inForce)
        {
            if(inModeInfo.pageSystemInfo.uiBtnInventorySearch!=null)
            { 
                inModeInfo.pageSystemInfo.uiBtnInventorySearch.External_ShowAll(true);
            }
        }
    }

    /// <summary>
    /// Maps the runtime info type to a TradeItemType. A ClothingInfo whose def is missing or not a
    /// pet accessory counts as an avatar accessory, and any other info type is ignored.
    /// </summary>
    void CreateTradeItem(PurchasedItemInfo inInfo, UI_Trade_Item.Mode inMode, int inIndex = -1)
    {
        if(inInfo is ClothingInfo)
        {
            AvatarAccessoryDef accessoryDef = inInfo.def as AvatarAccessoryDef;
            if(accessoryDef!=null && accessoryDef.isPetAccessory==true)
            {
                CreateItem(inInfo, TradeItemType.PetAccessory, inMode, inIndex);
            }
            else
            {
                CreateItem(inInfo,TradeItemType.AvatarAccessory,inMode,inIndex);
            }
        }
        else if(inInfo is DenAccessoryInfo)
        {
            CreateItem(inInfo, TradeItemType.DenAccessory, inMode, inIndex);
        }
        else if(inInfo is DenAudioItemInfo)
        {
            CreateItem(inInfo, TradeItemType.DenAudio, inMode, inIndex);
        }
    }

    /// <summary>
    /// Each branch skips infos already in its backing list, then appends. The live page system gets
    /// the item only once it has set up search items and is not mid-setup; otherwise it comes from
    /// the backing list when the page system is built. The flag is overwritten rather than
    /// combined, so the last call decides it.
    /// </summary>
    void CreateItem(PurchasedItemInfo inInfo, TradeItemType inTradeType, UI_Trade_Item.Mode inMode, int inIndex = -1)
    {        
        if(inInfo is ClothingInfo)
        {
            ClothingInfo info = inInfo as ClothingInfo;
            AvatarAccessoryDef accessoryDef=info.def as AvatarAccessoryDef;

            if(accessoryDef.isPetAccessory==true)
            {
                if(_initialPetAccessoryInfos.Contains(inInfo))
                {
                    return;
                }

                _initialPetAccessoryInfos.Add(inInfo);

                if(petAccessoryModeInfo.pageSystemInfo.hasSetupSearchItems && !petAccessoryModeInfo.pageSystemInfo.settingUp)
                {
                    petAccessoryModeInfo.pageSystemInfo.AddItem<PurchasedItemInfo>(inInfo);
                }
                _refreshPageSystem=petAccessoryModeInfo.pageSystemInfo.hasSetupSearchItems && _currentTab==Tab.PetAccessories;
            }
            else
            {
                if(_initialAvatarAccessoryInfos.Contains(inInfo))
                {
                    return;
                }

                _initialAvatarAccessoryInfos.Add(inInfo);

                if(accessoryModeInfo.pageSystemInfo.hasSetupSearchItems && !accessoryModeInfo.pageSystemInfo.settingUp)
                {
                    accessoryModeInfo.pageSystemInfo.AddItem<PurchasedItemInfo>(inInfo);
                }
                _refreshPageSystem=accessoryModeInfo.pageSystemInfo.hasSetupSearchItems && _currentTab==Tab.Accessories;
            }
        }
        else if(inInfo is DenAccessoryInfo)
        {
            if(_initialDenAccessoryInfos.Contains(inInfo))
            {
                return;
            }

            _initialDenAccessoryInfos.Add(inInfo);

            if(denItemModeInfo.pageSystemInfo.hasSetupSearchItems && !denItemModeInfo.pageSystemInfo.settingUp)
            {
                denItemModeInfo.pageSystemInfo.AddItem<PurchasedItemInfo>(inInfo);
            }
            _refreshPageSystem=denItemModeInfo.pageSystemInfo.hasSetupSearchItems && _currentTab==Tab.DenItems;
        }
        else if(inInfo is DenAudioItemInfo)
        {
            if(_initialDenAudioItemInfos.Contains(inInfo))
            {
                return;
            }
            _initialDenAudioItemInfos.Add(inInfo);

            if(denAudioModeInfo.pageSystemInfo.hasSetupSearchItems && !denAudioModeInfo.pageSystemInfo.settingUp)
            {
                denAudioModeInfo.pageSystemInfo.AddItem<PurchasedItemInfo>(inInfo);
            }
            _refreshPageSystem=denAudioModeInfo.pageSystemInfo.hasSetupSearchItems && _currentTab==Tab.DenAudio;
        }
    }
    
    /// <summary>
    /// Looks up the player's current inventory entry by invId, using the lookup for the item's
    /// type. An unhandled type returns null.
    /// </summary>
    private PurchasedItemInfo GetPurchasedItemInfo(UI_Trade_Item inUITradeItem)
    {
        PurchasedItemInfo purchasedItemInfo = null;
        switch (inUITradeItem.item.type)
        {
            case TradeItemType.AvatarAccessory:
                purchasedItemInfo = UserInfo.Me.User.GetAvatarAccessoryByInvId(inUITradeItem.item.invId);
                break;

            case TradeItemType.DenAccessory:
                purchasedItemInfo = UserInfo.Me.User.GetDenAccessoryByInvId(inUITradeItem.item.invId);
                break;

            case TradeItemType.DenAudio:
                purchasedItemInfo = UserInfo.Me.User.GetDenAudioByInvId(inUITradeItem.item.invId);
                break;

            case TradeItemType.PetAccessory:
                purchasedItemInfo = UserInfo.Me.User.GetPetClothingByInvId(inUITradeItem.item.invId);
                break;

            default:
                break;
        }

        return purchasedItemInfo;
    }

    /// <summary>
    /// In Host mode the item is only passed to the host window. Otherwise it is taken from the grid
    /// if the trade list for the current mode has room, and the trade list add is then tried anyway.
    /// </summary>
    public void OnItemSelected(UI_Trade_Item inUITradeItem)
    {
        PurchasedItemInfo purchasedItemInfo = GetPurchasedItemInfo(inUITradeItem);

        if (mode == Mode.Host)
        {
            tradeHostWindow.SetSelectedTradeItem(purchasedItemInfo);
        }
        else
        {
            // The item leaves the grid only if the target list has room. Host mode never reaches
            // this branch.
            if (mode == Mode.Edit && myTradeList != null && !myTradeList.TradeListFull)
            {
                RemoveItem(inUITradeItem);
            }
            else if (mode != Mode.Edit && myTradeRequestList != null && !myTradeRequestList.TradeListFull)
            {
                RemoveItem(inUITradeItem);
            }
            AddItemToTradeList(purchasedItemInfo);
        }
    }
    
    /// <summary>
    /// Returns an item to its grid, for example after it leaves a trade list, and plays
    /// itemRemovedSound. RemoveItem plays itemPlacedSound instead.
    /// </summary>
    public void AddItem(ClothingInfo inItem)
    {
        CreateTradeItem(inItem, UI_Trade_Item.Mode.None);
        CoreAudioManager.PlayUISound(itemRemovedSound);
    }

    public void AddItem(DenAccessoryInfo inItem)
    {
        CreateTradeItem(inItem, UI_Trade_Item.Mode.None);
        CoreAudioManager.PlayUISound(itemRemovedSound);
    }

    public void AddItem(DenAudioItemInfo inItem)
    {
        CreateTradeItem(inItem, UI_Trade_Item.Mode.None);
        CoreAudioManager.PlayUISound(itemRemovedSound);
    }

    /// <summary>
    /// Delays the sort list's ButtonClick(null) by one frame.
    /// </summary>
    private IEnumerator RefreshGridAndSearch(UIGrid grid, UI_SortList sList)
    {
        yield return null;
        sList.ButtonClick(null);
    }

    /// <summary>
    /// Entries whose type and invId should be hidden from the grids. SetMode decides whether this
    /// is the user's own trade list or a new empty list.
    /// </summary>
    public List<TradeItem> hideThese = new List<TradeItem>();

    public UI_SortList sortList=null;

    /// <summary>
    /// Takes the item out of both its backing list and its page system. A later rebuild can add it
    /// back if it is no longer in either trade list. The default case changes nothing but still
    /// plays the sound.
    /// </summary>
    public void RemoveItem(UI_Trade_Item inItem)
    {
        switch(inItem.item.type)
        {
        case TradeItemType.AvatarAccessory:
        {
            _initialAvatarAccessoryInfos.Remove(inItem.purchasedItemInfo);
            accessoryModeInfo.pageSystemInfo.RemoveItem(inItem);
            _refreshPageSystem=accessoryModeInfo.pageSystemInfo.hasSetupSearchItems && _currentTab==Tab.Accessories;
        }
        break;

        case TradeItemType.DenAccessory:
        {
            _initialDenAccessoryInfos.Remove(inItem.purchasedItemInfo);
            denItemModeInfo.pageSystemInfo.RemoveItem(inItem);
            _refreshPageSystem=denItemModeInfo.pageSystemInfo.hasSetupSearchItems && _currentTab==Tab.DenItems;
        }
        break;

        case TradeItemType.DenAudio:
        {
            _initialDenAudioItemInfos.Remove(inItem.purchasedItemInfo);
            denAudioModeInfo.pageSystemInfo.RemoveItem(inItem);
            _refreshPageSystem=denAudioModeInfo.pageSystemInfo.hasSetupSearchItems && _currentTab==Tab.DenAudio;
        }
        break;

        case TradeItemType.PetAccessory:
        {
            _initialPetAccessoryInfos.Remove(inItem.purchasedItemInfo);
            petAccessoryModeInfo.pageSystemInfo.RemoveItem(inItem);
            _refreshPageSystem=petAccessoryModeInfo.pageSystemInfo.hasSetupSearchItems && _currentTab==Tab.PetAccessories;
        }
        break;

        default:
        {
            // - nothing        
        }
        break;
        }

        CoreAudioManager.PlayUISound(itemPlacedSound);
    }

    /// <summary>
    /// The grid entry is removed only after the trade list accepts the item, so a rejected add
    /// leaves it in place.
    /// </summary>
    public bool AddItemToTradeList(UI_Trade_Item inUITradeItem)
    {
        if (AddItemToTradeList(GetPurchasedItemInfo(inUITradeItem)))
        {
            RemoveItem(inUITradeItem);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Host mode also falls into the request list branch. Both branches add the item in
    /// UI_Trade_Item's Edit mode.
    /// </summary>
    public bool AddItemToTradeList(PurchasedItemInfo inPurchasedItemInfo)
    {
        if (mode == Mode.Edit)
        {
            return myTradeList.AddTradeItem(inPurchasedItemInfo, UI_Trade_Item.Mode.Edit);
        }
        else
        {
            return myTradeRequestList.AddTradeItem(inPurchasedItemInfo, UI_Trade_Item.Mode.Edit);
        }
    }

    /// <summary>
    /// Request and Host modes both remove the item from the request list.
    /// </summary>
    public void RemoveItemFromTradeList(UI_Trade_Item inUITradeItem)
    {
        if(mode==Mode.Edit)
        {
            myTradeList.RemoveItem(inUITradeItem);
        }
        else
        {
            myTradeRequestList.RemoveItem(inUITradeItem);
        }
    }


    /// <summary>
    /// Shows groupNoItems when the tab's raw inventory count is zero. Items hidden because they sit
    /// in a trade list still count. For example, three den audio items all in the trade list give
    /// an empty grid with no notice. Tab.None matches no case and leaves the group unchanged.
    /// </summary>
    private void UpdateInventoryWindowVis()
    {
        bool hasDenAudio = UserInfo.Me.User.denAudio.Count > 0;
        bool hasDenAccessories = UserInfo.Me.User.denAccessories.Count > 0;
        bool hasPetClothing = UserInfo.Me.User.petClothing.Count > 0;
        bool hasAccessories = UserInfo.Me.User.avatarAccessories.Count > 0;
        switch (_desiredTab)
        {
            case Tab.Accessories:
                {
                    SharedUtils.SetActiveUI(groupNoItems, !hasAccessories);
                } break;
            case Tab.DenAudio:
                {
                    SharedUtils.SetActiveUI(groupNoItems, !hasDenAudio);
                } break;
            case Tab.DenItems:
                {
                    SharedUtils.SetActiveUI(groupNoItems, !hasDenAccessories);
                } break;
            case Tab.PetAccessories:
                {
                    SharedUtils.SetActiveUI(groupNoItems, !hasPetClothing);
                } break;
        }
    }

    public delegate void ItemDelegate(PurchasedItemInfo inItem);
    ItemDelegate _callback=null;
}
