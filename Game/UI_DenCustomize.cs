/*
 * Drives the den decorating window. It opens as a bundled window and switches between furniture,
 * den-switch, music and pet sub-menus. It fills the furniture list through a page system, and each
 * frame it shows and positions the edit or move controls over the selected den item. One live
 * instance is published through a static reference that is set on enable and cleared on disable or
 * destroy; the static close helper and the populate coroutine do nothing while it is null.
 * Switching menus, force-closing and disabling send pet and den state through DenItemManager
 * before the view changes, and recycle messages and menu switches both rebuild the furniture list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;

/// <summary>
/// Den customization.
/// This window is the main decorating mechanism for furniture, music, and pets.
/// </summary>
public class UI_DenCustomize : AJPWWindow
{
    #region Outside References
	/// <summary>
	/// Holds the paged furniture list; populating, clearing and the inventory search all go through
	/// this object, so it must be assigned before the window is enabled.
	/// </summary>
	public UI_PageSystem.PageSystemInfo pageSystemInfo = null;
	
	public UI_DenItem m_prefabDenItemUI;
    public GameObject m_groupItemEdit;
    public GameObject m_groupItemMove;
    public GameObject m_groupAll;
    public GameObject groupBottom;

    public GameObject groupTopMenu;
    public UILabel labelInventoryCount;
    public GameObject groupSwitchDenButton;

#pragma warning disable 0649 // disable never assigns warning
    public UIGrid gridTop;
    public UI_SortList sortList;
#pragma warning restore 0649

    public UIWidget m_itemUI;
    public enum Menu { Furniture, Switch, Music, Pets }
    #endregion

    #region Internal Variables
    /// <summary>
    /// Last den item seen active; the edit controls keep following it while DenItemManager.denItem
    /// is inactive.
    /// </summary>
    private DenItem targetDenItem;
    
    public bool isVisible = true;
    public GameObject[] m_tapAnimObjects;
    /// <summary>
    /// Toggled by BtnClicked_FlipAlignment; MUpdate reads it only to show flipAlignmentNo when it
    /// is false.
    /// </summary>
    public bool flipAlignment { get; private set; }
    private float m_tapAnimTimeIncrement = 0f; //Kept as variable so it gets reset to 0 on destroy
    public GameObject groupOnOff;
    public GameObject groupFlipAlignment;
    public GameObject flipAlignmentNo;
	public AJPWWindow sortWindow;
    public CoreAudioSource itemRemovedSound;
	
    public GameObject groupDenLocked;
    public GameObject groupDenUnlocked;
    public GameObject groupNoDenAccessories;

    /// <summary>
    /// Set in MOnEnable and cleared in MOnDisable and MOnDestroy, so it is non-null only while this
    /// window is enabled.
    /// </summary>
    protected static UI_DenCustomize _instance = null;
    #endregion

    #region Logicial Variables
    private bool _denLocked = false;
    /// <summary>
    /// Guards PopulateAccessoriesUI so that a rebuild requested while one is still running is
    /// dropped instead of starting a second one.
    /// </summary>
    private bool _populating = false;
    #endregion

    #region Properties
    private static System.Action<string> bty;
    public static UI_DenCustomize instance { get { return _instance; } }
    #endregion
    #region SubMenus
    public GameObject groupDenUpgradeButton;

    [Header("SubMenus")]
    public UI_Window_DenMusic menuDenMusic;
    public UI_Window_DenPets menuDenPets;
    public UI_Window_DenSelection menuDenSwitch;
    public GameObject menuDenItems;
    #endregion

    #region Context Sensitve Objects
    [Header("ContextSensitve")]
    public GameObject groupClearAccessories;
    public UIGrid gridR;
    public UIGrid gridL;
    #endregion

    #region Menu Buttons
    [Header("MenuButtons")]
    public UI_Btn_Master_02 buttonFurniture;
    public UI_Btn_Master_02 buttonSwitch;
    public UI_Btn_Master_02 buttonMusic;
    public UI_Btn_Master_02 buttonPets;
    #endregion

    /// <summary>
    /// Starts as Menu.Furniture, the first enum member, so a first SetMenu(Menu.Furniture) returns
    /// at once; the furniture list is filled by MOnEnable instead.
    /// </summary>
    private Menu currentMenu;
    #region Main Functions
    /// <summary>
    /// Static entry point: loads and opens the bundled window, then the callback looks the window
    /// up by name and runs SetStartMenu on GCR.instance.
    /// </summary>
    public static void Open(Menu inStartMenu = Menu.Furniture)
	{
        System.Action<AJPWWindow> createWindow = (window) =>
        {
            var uiDenCustomize = AJPWWindowManager.GetWindow("UI_Window_DenCustomize") as UI_DenCustomize;
            GCR.instance.StartCoroutine(uiDenCustomize.SetStartMenu(inStartMenu));
        };
		GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_DenCustomize", createWindow));
    }

    /// <summary>
    /// Waits three frames before selecting a menu, then both clicks the matching tab button and
    /// calls SetMenu, so the tab visuals and the sub-menu state end up on the same menu.
    /// </summary>
    public System.Collections.IEnumerator SetStartMenu(Menu inStartMenu)
    {
        yield return null;
        yield return null;
        yield return null;
        switch (inStartMenu)
        {
            case Menu.Furniture :
                buttonFurniture.OnClick();
                break;
            case Menu.Music :
                buttonMusic.OnClick();
                break;
            case Menu.Pets :
                buttonPets.OnClick();
                break;
            case Menu.Switch  :
                buttonSwitch.OnClick();
                break;
        }
        SetMenu(inStartMenu);
    }

	public override void Close(bool inForceClose, bool inAnimate)
	{
		base.Close(inForceClose, inAnimate);
	}
	
	/// <summary>
	/// Puts the den camera into customize mode and hides the chat history panel; OnClose undoes
	/// both.
	/// </summary>
	protected override void OnOpen ()
	{
		base.OnOpen();
		//Set Den camera
		SingletonManagerBase<DenManager>.instance.CustomizeDen(true);

        // hide chat/events
        SharedUtils.SetActiveUI(UI_ChatHistory.instance.chatHistory.panelChatHistoryPanel.gameObject, false);
	}
	
	protected override void OnClose ()
	{
		base.OnClose();
		SingletonManagerBase<DenManager>.instance.CustomizeDen(false);
        
        // un-hide chat/events
        SharedUtils.SetActiveUI(UI_ChatHistory.instance.chatHistory.panelChatHistoryPanel.gameObject, true);
	}
    public override void MOnEnable()
    {
        base.MOnEnable();

        // Set before the populate coroutine starts, because PopulateAccessoriesUI exits at once
        // when instance is null.
        _instance = this;
		
		// Each recycle message on this channel rebuilds the furniture list; the listener is
		// removed again in MOnDisable.
		CoreMessageManager.AddListener<DenItemRecycleMessage>("Network.dir",OnDenAccessoryRecycle);
        StartCoroutine(PopulateAccessoriesUI());
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();

        ClearAccessoriesUI();

        _instance = null;
    }

    public override void MOnDisable()
    {
        base.MOnDisable();

        // Cleared first, so that ForceCloseDenCustomize and PopulateAccessoriesUI no longer act on
        // this window once it is disabled.
        _instance = null;

		CoreMessageManager.RemoveListener<DenItemRecycleMessage>("Network.dir",OnDenAccessoryRecycle);
		
        // Skipped during a core reset; otherwise the inventory menu is told that the den item list
        // was showing.
        if (!CoreBase<Core>.IsResetting)
        {
            CoreMessageManager.SendMessageOld("OnInventoryMenuOpened", new object[] { "message", "denItem" });
        }
		
        // Sends assigned pet and den state whenever the window is disabled, as long as the manager
        // still exists.
        if (SingletonManagerBase<DenItemManager>.instance != null)
        {
            SingletonManagerBase<DenItemManager>.instance.SendAssignedPetStateChange();
            SingletonManagerBase<DenItemManager>.instance.SendDenStateChange();
        }
    }

	private void OnDenAccessoryRecycle(DenItemRecycleMessage inMsg)
	{
		StartCoroutine(PopulateAccessoriesUI());
	}
	
    public void External_ClearAccessoriesUI()
    {
        ClearAccessoriesUI();
    }

    private void ClearAccessoriesUI()
    {
		pageSystemInfo.ClearAccessories ();
    }

    public void External_PopulateAccessoriesUI()
    {
        StartCoroutine(PopulateAccessoriesUI());
    }

    /// <summary>
    /// Rebuild sequence: clear the page system, wait one frame, reset the sort list to den
    /// accessories, build pages from SharedUtils.GetDenItems, then poll each frame until the page
    /// system reports it is initialized and cloned, and only then refresh the inventory count and
    /// release the _populating guard.
    /// </summary>
    private System.Collections.IEnumerator PopulateAccessoriesUI()
    {
        if (instance == null)
        {
            yield break;
        }
        else
        {
            if (_populating)
            {
                yield break;
            }
            _populating = true;
            ClearAccessoriesUI();
            yield return null;

            if (sortList != null)
            {
                sortList.SetSortTypeAndReset(UI_SortList.ESortType.DEN_ACCESSORIES, false);
            }
			List<DenAccessoryInfo> infos = SharedUtils.GetDenItems("2002");
			UI_PageSystem.PageSystemInfo.CreatePageSystem (pageSystemInfo, infos, m_prefabDenItemUI.gameObject);
			while (!pageSystemInfo.initialized || pageSystemInfo.pageSystemCloned == null) 
			{
				// Unity's overloaded equality makes a destroyed component compare equal to null,
				// so the coroutine ends here if the window is destroyed while it waits.
				if (this == null) 
				{
					yield break;
				}
				yield return null;
			}
            labelInventoryCount.text = SharedUtils.GetInventoryCountString(SharedUtils.EInventoryType.DEN_ACC);
            _populating = false;
        }
    }

    /// <summary>
    /// Forwards to DenItemManager on GCR.instance and yields until that spawn coroutine finishes.
    /// </summary>
    public System.Collections.IEnumerator External_SpawnDenItemInWorld(DenAccessoryInfo inInfo, bool inDrag)
    {
        yield return GCR.instance.StartCoroutine(SingletonManagerBase<DenItemManager>.instance.External_SpawnDenItemInWorld(inInfo, inDrag));
    }

    /// <summary>
    /// Spawns the accessory after inInfo in the user's list and wraps to the start. For example,
    /// with three accessories and inInfo at index 2, i becomes 3, which is out of range, so index 0
    /// is spawned; when no invId matches, index 0 is used as well.
    /// </summary>
    private void DebugSpawnNextDenItemInWorld(DenAccessoryInfo inInfo)
    {
        if (UserInfo.Me.User.denAccessories.Count == 0)
        {
            Debug.LogError("No accessories to spawn");
            return;
        }
        DenAccessoryInfo nextAccessory = null;
        for (int i = 0; i < UserInfo.Me.User.denAccessories.Count;i++)
        {
            DenAccessoryInfo accessory = UserInfo.Me.User.denAccessories[i];
            if (accessory.invId == inInfo.invId)
            {
                i++;
                if (i < UserInfo.Me.User.denAccessories.Count)
                {
                    nextAccessory = UserInfo.Me.User.denAccessories[i];
                }
                else
                {
                    nextAccessory = UserInfo.Me.User.denAccessories[0];
                }
                break;
            }
        }

        if (nextAccessory == null)
        {
            nextAccessory = UserInfo.Me.User.denAccessories[0];
        }
        GCR.instance.StartCoroutine(SingletonManagerBase<DenItemManager>.instance.External_SpawnDenItemInWorld(nextAccessory, false));
    }

    public override void MUpdate()
    {
        base.MUpdate();

        // UI_HUD and the managers are Unity objects, so the bool casts also count destroyed ones
        // as missing.
        bool denManagerAndUILoaded = (bool)UI_HUD.instance
            && (bool)SingletonManagerBase<DenManager>.instance
            && SingletonManagerBase<DenManager>.instance.IsInitialized
            && (bool)SingletonManagerBase<DenItemManager>.instance
            && (bool)SingletonManagerBase<DenItemManager>.instance;

        SharedUtils.SetActiveUI(m_groupAll, denManagerAndUILoaded);
        SharedUtils.SetActiveUI(groupOnOff, denManagerAndUILoaded);
        if ((bool)UI_HUD.instance)
        {
            SharedUtils.SetActiveUI(UI_HUD.instance.groupBR_DEN, denManagerAndUILoaded);
        }

        // Skip rendering if den not loaded yet.
        if (!denManagerAndUILoaded)
        {
            return;
        }

        // The move group and the edit group are never shown together: edit needs canEdit and no
        // move in progress.
        SharedUtils.SetActiveUI(m_groupItemMove, DenItemManager.denItem != null && DenItemManager.isMoving);
        SharedUtils.SetActiveUI(m_groupItemEdit, DenItemManager.denItem != null && DenItemManager.canEdit && !DenItemManager.isMoving);
        SharedUtils.SetActiveUI(groupFlipAlignment, false);
        if (DenItemManager.canEdit)
        {
            SharedUtils.SetActiveUI(flipAlignmentNo, !flipAlignment);
        }

        // lock/unlock
        _denLocked = UserInfo.Me.IsMyDenPrivate;
        SharedUtils.SetActiveUI(groupDenLocked, _denLocked);
        SharedUtils.SetActiveUI(groupDenUnlocked, !_denLocked);

        SharedUtils.SetActiveUI(groupOnOff, isVisible);

        // update den item edit funcs
        if (DenItemManager.denItem != null)
        {
            if (DenItemManager.denItem.gameObject.activeSelf)
            {
                targetDenItem = DenItemManager.denItem;
            }
            // Finds the world centre of the item's box collider by adding the collider centre
            // along the transform's unit axes, so the transform's scale does not change the
            // offset.
            if (targetDenItem != null && targetDenItem.boxCollider != null)
            {
                Vector3 renderPos = targetDenItem.transform.position;
                renderPos += targetDenItem.transform.right * targetDenItem.boxCollider.center.x;
                renderPos += targetDenItem.transform.up * targetDenItem.boxCollider.center.y;
                renderPos += targetDenItem.transform.forward * targetDenItem.boxCollider.center.z;

                // Maps the point from the player camera's viewport into the UI camera's world
                // space and flattens z, so the edit controls sit over the item on screen; with no
                // UI camera found, the raw world position is used.
                UICamera customizeCamera = UICamera.FindCameraForLayer(m_groupItemEdit.layer);
                Camera playerCamera = PlayerCamera.instance.GetComponent<Camera>();
                if (customizeCamera != null)
                {
                    renderPos = playerCamera.WorldToViewportPoint(renderPos);
                    renderPos = customizeCamera.cachedCamera.ViewportToWorldPoint(renderPos);
                    renderPos.z = 0;
                }
                m_groupItemEdit.transform.position = renderPos;
            }

        }

        SharedUtils.SetActiveUI(groupDenUpgradeButton, SingletonManagerBase<DenManager>.instance.isUpgradeable);
    }

#endregion

    #region OnClick Events

    public void BtnClicked_FlipAlignment()
    {
        flipAlignment = !flipAlignment;
    }

    public void BtnClicked_Mode_CustomizeClose()
    {
        Close();
    }

    /// <summary>
    /// Works only while the local avatar is in the MoveInWorld state; otherwise the edit and move
    /// groups are left as they are.
    /// </summary>
    public void BtnClicked_DenItem()
    {
        if (Avatar_Local.instance == null || Avatar_Local.instance.Mover.State != ActorMoverState.MoveInWorld)
        {
            return;
        }
        SharedUtils.SetActiveUI(m_groupItemEdit, true);
        SharedUtils.SetActiveUI(m_groupItemMove, false);
    }

    public void MoveMode()
    {
        SharedUtils.SetActiveUI(m_groupItemEdit, false);
        SharedUtils.SetActiveUI(m_groupItemMove, true);
    }

    public void BtnClicked_RotateItem()
    {
        SingletonManagerBase<DenItemManager>.instance.DenItemRotate(true, false);
    }

    public void BtnClicked_RotateItemR()
    {
        SingletonManagerBase<DenItemManager>.instance.DenItemRotate(true, true);
    }

    public void BtnClicked_RotateItemL()
    {
        SingletonManagerBase<DenItemManager>.instance.DenItemRotate(true, false);
    }

    /// <summary>
    /// Removes the currently selected den item and plays the removal sound.
    /// </summary>
    public void BtnClicked_PutAway()
    {
        SingletonManagerBase<DenItemManager>.instance.RemoveDenItem(DenItemManager.denItem);
        CoreAudioManager.PlayUISound(itemRemovedSound);
    }
    
    /// <summary>
    /// Occurs when 'Clear' button is pressed and the player is confirming to clear all.
    /// </summary>
    public void BtnClicked_ClearDenAccessories()
    {
        // Asks for confirmation first; only the "btn_yes" answer clears all items, and only if
        // DenItemManager still exists.
        string promptStr = LocalizationChartData.GetString("37690");
        AJPWWindowManager.QueuePopupYesNo(promptStr, string.Empty, (string button) =>
        {
            if (button == "btn_yes")
            {
                if (SingletonManagerBase<DenItemManager>.instance != null)
                {
                    SingletonManagerBase<DenItemManager>.instance.ClearAllDenItems();
                }
            }
        }, LocalizationChartData.GetString("2563"), LocalizationChartData.GetString("2561"));     
    }
	
	/// <summary>
	/// Occurs when the lock/unlock button is pressed.
	/// </summary>
	public void BtnClicked_DenLockToggle()
	{
        // Closes and saves before the lock or unlock window opens; _denLocked keeps the value from
        // the last MUpdate, which decides which window name is used.
        ForceCloseDenCustomize();
        
        if (!_denLocked)
        {
            AJPWWindowManager.OpenWindow<UI_Window_LockDen>("UI_Window_LockDen");
        }
        else
        {
            AJPWWindowManager.OpenWindow<UI_Window_LockDen>("UI_Window_UnlockDen");
        }
	}

    public void DragOut()
    {
    }

    /// <summary>
    /// Drag and release play the same tween group in opposite directions and slide the pets menu,
    /// if it is open, the same way.
    /// </summary>
    public void ReleaseDenItem()
    {
        UIUtils.PlayTweenGroup("UI_Window_DenCustomize_DenItemDrag", false);
        TweenDenPetsMenuOut(false);
    }

    public void DragDenItem()
    {
        UIUtils.PlayTweenGroup("UI_Window_DenCustomize_DenItemDrag", true);
        TweenDenPetsMenuOut(true);
    }

    private void TweenDenPetsMenuOut(bool inValue)
    {
        if (UI_Window_DenPets.instance != null)
        {
            UI_Window_DenPets.instance.TweenMenuOut(inValue);
        }
    }

    public void BtnClicked_UpgradeDen()
    {
	}

    /// <summary>
    /// Sends the byte(s) to the game server which contains all information regarding everything within the den.
    /// This ideally should be called everytime the physical den changes.
    /// </summary>
    private void SendDenAndPetStateAndResetDenItem()
    {
        // Pet state is sent before den state, and the selected den item is reset only after both
        // have been sent.
        SendAssignedPetStateChange();
        SendDenStateChange();
        DenItemManager.ResetDenItem();
    }

    #region Recycle 
    /// <summary>
    /// Picks the recycle category from the active sub-menu and runs the opening coroutine on
    /// GCR.instance.
    /// </summary>
    public void BtnClicked_RecycleDenItem()
    {
        switch (currentMenu)
        {
            case Menu.Furniture:
                GCR.instance.StartCoroutine(OpenRecycleWindow(UI_Window_RecycleItem.ERecycleType.DEN_ACC));
                break;
            case Menu.Music:
                GCR.instance.StartCoroutine(OpenRecycleWindow(UI_Window_RecycleItem.ERecycleType.DEN_AUDIO));
                break;
            case Menu.Pets:
                GCR.instance.StartCoroutine(OpenRecycleWindow(UI_Window_RecycleItem.ERecycleType.PET));
                break;
            case Menu.Switch:
                GCR.instance.StartCoroutine(OpenRecycleWindow(UI_Window_RecycleItem.ERecycleType.DEN));
                break;
        }
    }

    /// <summary>
    /// Runs on GCR.instance rather than on this component, which it closes on its first step. It
    /// polls until the recycle window instance exists, because OpenWindow does not hand it back.
    /// </summary>
    private System.Collections.IEnumerator OpenRecycleWindow(UI_Window_RecycleItem.ERecycleType inType)
    {
        yield return null;
        AJPWWindowManager.CloseWindow("UI_Window_DenCustomize", false);
        AJPWWindowManager.OpenWindow<UI_Window_RecycleItem>("UI_Window_RecycleItem");
        while (UI_Window_RecycleItem.instance == null){
            yield return null;
        }
        UI_Window_RecycleItem.instance.OnCloseEvent.AddListener(OnRecycleWindowClosed);
        UI_Window_RecycleItem.instance.Setup(inType);
	}

    /// <summary>
    /// Static close path used by other windows: it does nothing unless both DenManager and an
    /// enabled instance exist. Otherwise it saves state, leaves den customize mode and closes the
    /// window.
    /// </summary>
    public static void ForceCloseDenCustomize()
    {
        if (SingletonManagerBase<DenManager>.instance != null && instance != null)
        {
            instance.SendDenAndPetStateAndResetDenItem();
            SingletonManagerBase<DenManager>.instance.CustomizeDen(false);
            instance.Close();
        }
    }

    /// <summary>
    /// Unsubscribes on the first close, so the handler runs once for each recycle window that is
    /// opened.
    /// </summary>
    private void OnRecycleWindowClosed(AJPWWindow window)
    {
        window.OnCloseEvent.RemoveListener(OnRecycleWindowClosed);
    }
    #endregion
    
    public void TweenOut()
    {
        // Uses the same tween group with opposite directions for out and in.
        UIUtils.PlayTweenGroup(gameObject, 100, true);
    }
    public void TweenIn()
    {
        UIUtils.PlayTweenGroup(gameObject, 100, false);
    }
    public void BtnClicked_GoShopping()
    {
        UI_Popup_WhatNext_Store.Open(this);
    }
    #endregion

    #region Send State Functions
    /// <summary>
    /// These null-guarded wrappers let SendDenAndPetStateAndResetDenItem run while DenItemManager
    /// is missing.
    /// </summary>
    private void SendAssignedPetStateChange()
    {
        if (SingletonManagerBase<DenItemManager>.instance != null)
        {
            SingletonManagerBase<DenItemManager>.instance.SendAssignedPetStateChange();
        }
    }

    private void SendDenStateChange()
    {
        if (SingletonManagerBase<DenItemManager>.instance != null)
        {
            SingletonManagerBase<DenItemManager>.instance.SendDenStateChange();
        }
    }
    #endregion

    #region Menu Selection
    //Furniture Menu
    public void BtnCLicked_MenuFurniture()
    {
        SetMenu(Menu.Furniture);
    }
    public void BtnClicked_MenuSwitchDen()
    {
        SetMenu(Menu.Switch);
    }
    public void BtnClicked_MenuDenMusic()
    {
        SetMenu(Menu.Music);
    }
    public void BtnClicked_MenuDenPets()
    {
        SetMenu(Menu.Pets);
    }
    
    /// <summary>
    /// Reselecting the active menu does nothing. Otherwise the current den and pet state is saved
    /// and the inventory search is cleared, exactly one sub-menu is opened while the others are
    /// closed, and Furniture also rebuilds its list.
    /// </summary>
    private void SetMenu(Menu inMenu)
    {
        if (currentMenu == inMenu)
        {
            return;
        }

        if ((SingletonManagerBase<DenManager>.instance != null) && (instance != null))
        {
            instance.SendDenAndPetStateAndResetDenItem();
            pageSystemInfo.uiBtnInventorySearch.BtnClicked_ClearSearch ();
        }

        switch (inMenu)
        {
            case Menu.Furniture:
                SharedUtils.SetActiveUI(menuDenItems, true);
                menuDenMusic.Close();
                menuDenPets.Close();
                menuDenSwitch.Close();
                StartCoroutine(PopulateAccessoriesUI());
                break;
            case Menu.Switch:
                menuDenSwitch.Open(false);
                SharedUtils.SetActiveUI(menuDenItems.gameObject, false);
                menuDenMusic.Close();
                menuDenPets.Close();
                break;
            case Menu.Music:
                menuDenSwitch.Close();
				SharedUtils.SetActiveUI(menuDenItems.gameObject, false);
                menuDenMusic.Open(false);
                menuDenPets.Close();
                break;
            case Menu.Pets:
                menuDenSwitch.Close();
                SharedUtils.SetActiveUI(menuDenItems.gameObject, false);
                menuDenMusic.Close();
                menuDenPets.Open(false);
                break;
        }

        // Stored last, so the early return above compares against the menu whose switch has
        // finished.
        currentMenu = inMenu;
    }
    #endregion
}
