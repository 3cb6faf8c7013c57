/*
 * Runs the clothing side of the avatar/pet customizer: it switches among three sub-menus (clothing
 * list, animal switch, outfits) and keeps the accessory list, the set badge and the context
 * buttons in step with the actor in UI_AvatarViewer. Buttons only write _currentMenu, and MUpdate
 * calls SetMenu once whenever it differs from _priorMenu. Buy and recycle network messages,
 * registered in MOnEnable and removed in MOnDisable, rebuild the list through PopulateAccessories.
 * Most work runs as coroutines started on GCR.instance rather than on this component, so they poll
 * the viewer until meshes finish spawning and recheck state after each wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.DeInspektor.Attributes;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Window_AvatarClothing : AJPWWindow
{
	/// <summary>
	/// NONE is the start value of both menu trackers, so nothing is applied until something writes
	/// a real menu into _currentMenu.
	/// </summary>
	public enum Menu
	{
		NONE = -1,
		Clothing = 0,
		Switch = 1,
		Outfits = 2
	}

	public CoreAudioSource factPopupSound;

	public CoreAudioSource accessoryAttachSound;

	public CoreAudioSource accessoryDetachSound;

	/// <summary>
	/// Found in MAwake with GetComponentInParent; MUpdate and most handlers use it without a null
	/// check, so this window must sit under a UI_AvatarCustomizer.
	/// </summary>
	private UI_AvatarCustomizer _customizer;

	public UI_PageSystem.PageSystemInfo pageSystemInfo;

	/// <summary>
	/// Keeps the search button while pageSystemInfo.uiBtnInventorySearch is set to null during the
	/// animal-switch window, so MUpdate can put it back afterwards.
	/// </summary>
	public UI_Btn_InventorySearch _refHolderForSearch;

	public UI_AvatarAccessoryItem avatarAccessoryPrefab;

	public UI_SortList sortListAccessories;

	public GameObject groupSaveAccessory;

	public GameObject groupNoItems;

	public GameObject groupIsPartOfSet;

	/// <summary>
	/// Localized name of the last accessory set found by UpdateActiveAccessorySet;
	/// BtnClicked_SetIcon does nothing while it is null.
	/// </summary>
	private string _currentSet;

	public UITexture textureIsPartOfSet;

	public UITexture textureIsPartOfSet2;

	public GameObject setFXExplode;

	public GameObject outfitCompletePanel;

	public UIButton closeButton;

	private bool _setupAccessories;

	private bool _accessoriesWereDownloaded;

	[Header("Modes")]
	public GameObject[] groupModeAvatar;

	public GameObject[] groupModePet;

	public UITexture textureClothingMenu;

	public UITexture textureSwitchMenu;

	[Header("Menus")]
	public GameObject menuAvatarClothing;

	public UI_Window_AnimalSwitch menuAvatarSwitch;

	public UI_Window_Outfits menuAvatarOutfits;

	[Header("ContextSensitve")]
	public UI_Btn_Master_02 buttonOutfitButton;

	public UI_Btn_Master_02 buttonRecycle;

	public UI_Btn_Master_02 buttonBirthCertificateButton;

	public UI_Btn_Master_02 buttonClothing;

	public UI_Btn_Master_02 buttonSwitchAnimal;

	public UIGrid gridR;

	public UIGrid gridL;

	[Header("Stores")]
	public StoreManager2D storePetAccessories;

	/// <summary>
	/// Refilled every frame in MUpdate from the page system's current items;
	/// UpdateAccessoryItemVisuals walks this snapshot.
	/// </summary>
	private List<UI_AvatarAccessoryItem> _avatarAccessoryItems = new List<UI_AvatarAccessoryItem>();

	/// <summary>
	/// SetMenu copies _currentMenu into _priorMenu, so MUpdate applies each change exactly once.
	/// </summary>
	private Menu _priorMenu = Menu.NONE;

	private Menu _currentMenu = Menu.NONE;

	/// <summary>
	/// Null when no UI_AvatarViewer exists.
	/// </summary>
	public ActorInfo avatarInfo
	{
		get
		{
			if (UI_AvatarViewer.instance == null)
			{
				return null;
			}
			return UI_AvatarViewer.instance.avatarInfo;
		}
	}

	/// <summary>
	/// False when no page system info is assigned.
	/// </summary>
	public bool accessoriesAreDownloaded
	{
		get
		{
			if (pageSystemInfo == null)
			{
				return false;
			}
			return pageSystemInfo.itemsReady;
		}
	}

	public Menu CurrenMenu
	{
		get
		{
			return _currentMenu;
		}
	}

	public override void MAwake()
	{
		base.MAwake();
		// The save-accessory group is shown only when running in the editor.
		SharedUtils.SetActiveUI(groupSaveAccessory, CorePlatformUtils.IsEditor);
		_customizer = GetComponentInParent<UI_AvatarCustomizer>();
	}

	public override void MOnEnable()
	{
		base.MOnEnable();
		CoreMessageManager.AddListener<ClothingRecycleMessage>("Network.ir", OnClothingRecycle);
		CoreMessageManager.AddListener<PetClothingRecycleMessage>("Network.ipr", OnClothingRecycle);
		CoreMessageManager.AddListener<PetSwitchMessage>("Network.ps", OnPetSwitch);
		CoreMessageManager.AddListener("onSelectPet", OnSelectPet);
		CoreMessageManager.AddListener<ClothingBuyMessage>("Network.ib", OnClothingBuy);
		CoreMessageManager.AddListener<PetClothingBuyMessage>("Network.ipb", OnPetClothingBuy);
		// Clears search text left from an earlier opening so the list starts unfiltered.
		if ((bool)pageSystemInfo.uiBtnInventorySearch)
		{
			pageSystemInfo.uiBtnInventorySearch.BtnClicked_ClearSearch();
		}
		// In level "21886" the Clothing menu is applied at once, with firstObjectInList reset,
		// instead of waiting for a button press.
		if (SingletonManagerBase<RoomManager>.instance.CurrentLevelID == "21886")
		{
			pageSystemInfo.firstObjectInList = null;
			_currentMenu = Menu.Clothing;
			SetMenu();
		}
	}

	public override void MUpdate()
	{
		base.MUpdate();
		// Menu buttons only set _currentMenu; the actual switch happens here on the next frame.
		if (_currentMenu != _priorMenu)
		{
			SetMenu();
		}
		// The first search button seen is cached; while the animal-switch window is open or
		// opening it is detached from the page system, and restored from the cache otherwise.
		if (_refHolderForSearch == null && pageSystemInfo.uiBtnInventorySearch != null)
		{
			_refHolderForSearch = pageSystemInfo.uiBtnInventorySearch;
		}
		if (UI_Window_AnimalSwitch.instance != null && UI_Window_AnimalSwitch.instance.IsOpenOrOpening)
		{
			pageSystemInfo.uiBtnInventorySearch = null;
		}
		else
		{
			pageSystemInfo.uiBtnInventorySearch = _refHolderForSearch;
		}
		_avatarAccessoryItems = pageSystemInfo.GetPageItemAssets<UI_AvatarAccessoryItem>();
		// Avatar mode checks the previewed player mesh, falling back to the user's current avatar
		// mesh when no player is spawned; pet mode checks the spawned pet mesh. The
		// clear-accessories group shows only if that mesh has attached accessories.
		bool hasAccessories = false;
		if (_customizer.CurrentMode == UI_AvatarCustomizer.Mode.Avatar)
		{
			if (UI_AvatarViewer.instance != null)
			{
				if ((bool)UI_AvatarViewer.instance.spawnedPlayer)
				{
					if ((bool)UI_AvatarViewer.instance.spawnedPlayer && UI_AvatarViewer.instance.spawnedPlayer.AttachedAccessories != null && UI_AvatarViewer.instance.spawnedPlayer.AttachedAccessories.Count > 0)
					{
						hasAccessories = true;
					}
				}
				else if (UserInfo.Me.User != null && (bool)UserInfo.Me.User.CurrentAvatar && (bool)UserInfo.Me.User.CurrentAvatar.Mesh && UserInfo.Me.User.CurrentAvatar.Mesh.AttachedAccessories != null && UserInfo.Me.User.CurrentAvatar.Mesh.AttachedAccessories.Count > 0)
				{
					hasAccessories = true;
				}
			}
		}
		else if ((bool)UI_AvatarViewer.instance && (bool)UI_AvatarViewer.instance.spawnedPetMesh && (bool)UI_AvatarViewer.instance.spawnedPetMesh && UI_AvatarViewer.instance.spawnedPetMesh.AttachedAccessories != null && UI_AvatarViewer.instance.spawnedPetMesh.AttachedAccessories.Count > 0)
		{
			hasAccessories = true;
		}
		SharedUtils.SetActiveUI(_customizer.groupClearAccessories, hasAccessories);
		if ((bool)buttonOutfitButton)
		{
			// The outfits button is shown only in Avatar mode.
			SharedUtils.SetActiveUI(buttonOutfitButton.gameObject, _customizer.CurrentMode == UI_AvatarCustomizer.Mode.Avatar);
		}
	}

	public override void MOnDisable()
	{
		base.MOnDisable();
		CoreMessageManager.SendMessageOld("OnInventoryMenuOpened", "message", "avatarAccessory");
		// Each listener is removed with the same key and handler used in MOnEnable, so re-enabling
		// does not register duplicates.
		CoreMessageManager.RemoveListener<ClothingRecycleMessage>("Network.ir", OnClothingRecycle);
		CoreMessageManager.RemoveListener<PetClothingRecycleMessage>("Network.ipr", OnClothingRecycle);
		CoreMessageManager.RemoveListener<PetSwitchMessage>("Network.ps", OnPetSwitch);
		CoreMessageManager.RemoveListener("onSelectPet", OnSelectPet);
		CoreMessageManager.RemoveListener<ClothingBuyMessage>("Network.ib", OnClothingBuy);
		CoreMessageManager.RemoveListener<PetClothingBuyMessage>("Network.ipb", OnPetClothingBuy);
		// Drops the set icon textures so the hidden window holds no reference to them.
		if ((bool)textureIsPartOfSet)
		{
			textureIsPartOfSet.mainTexture = null;
		}
		if ((bool)textureIsPartOfSet2)
		{
			textureIsPartOfSet2.mainTexture = null;
		}
	}

	protected override void OnClose()
	{
		base.OnClose();
	}

	/// <summary>
	/// Both recycle overloads and both buy handlers rebuild the whole accessory list because the
	/// owned items changed.
	/// </summary>
	private void OnClothingRecycle(ClothingRecycleMessage message)
	{
		GCR.instance.StartCoroutine(PopulateAccessories());
	}

	private void OnClothingRecycle(PetClothingRecycleMessage message)
	{
		GCR.instance.StartCoroutine(PopulateAccessories());
	}

	private void OnClothingBuy(ClothingBuyMessage message)
	{
		GCR.instance.StartCoroutine(PopulateAccessories());
	}

	private void OnPetClothingBuy(PetClothingBuyMessage message)
	{
		GCR.instance.StartCoroutine(PopulateAccessories());
	}

	/// <summary>
	/// Switching pets only needs the top-right buttons refreshed.
	/// </summary>
	private void OnPetSwitch(PetSwitchMessage message)
	{
		GCR.instance.StartCoroutine(UpdateTRButtons());
	}

	/// <summary>
	/// The no-pet sign fades in when no pet mesh is spawned.
	/// </summary>
	protected void OnSelectPet(Message inMsg)
	{
		GCR.instance.StartCoroutine(HandleEquippedPetStatus());
		UI_AvatarViewer.instance.FadeNoPetSignIn(UI_AvatarViewer.instance.spawnedPetMesh == null);
	}

	/// <summary>
	/// Waits for the customizer and its clothing window, clears the list, waits a frame end, then
	/// picks the source: the best-dressed list in level "21886", otherwise the user's avatar or pet
	/// clothing by mode.
	/// </summary>
	public IEnumerator PopulateAccessories()
	{
		while (UI_AvatarCustomizer.instance == null || UI_AvatarCustomizer.instance.windowClothing == null)
		{
			yield return null;
		}
		ClearAccessories();
		yield return new WaitForEndOfFrame();
		List<ClothingInfo> cClothingInfos = new List<ClothingInfo>();
		if (SingletonManagerBase<RoomManager>.instance != null && SingletonManagerBase<RoomManager>.instance.CurrentLevelID == "21886")
		{
			cClothingInfos = SharedUtils.GetAvatarItemsBestDressed();
		}
		else
		{
			switch (_customizer.CurrentMode)
			{
			case UI_AvatarCustomizer.Mode.Avatar:
				cClothingInfos = UserInfo.Me.User.avatarAccessories;
				break;
			case UI_AvatarCustomizer.Mode.Pet:
				cClothingInfos = UserInfo.Me.User.petClothing;
				break;
			}
		}
		// Waits for the spawned player to finish building even in pet mode, and gives up when a
		// viewer exists but has no player.
		while (UI_AvatarViewer.instance == null || (UI_AvatarViewer.instance.spawnedPlayer == null || !UI_AvatarViewer.instance.spawnedPlayer.finishedBuilding))
		{
			if (UI_AvatarViewer.instance != null && UI_AvatarViewer.instance.spawnedPlayer == null)
			{
				yield break;
			}
			yield return null;
		}
		// Destroys any old cloned page system and waits until it is gone, so the new one never
		// exists beside it.
		if ((bool)pageSystemInfo.pageSystemCloned)
		{
			pageSystemInfo.ForceDestroy();
		}
		while ((bool)pageSystemInfo.pageSystemCloned)
		{
			yield return null;
		}
		while (!UI_AvatarViewer.instance.finishedSpawning)
		{
			yield return null;
		}
		// Resets the sort list to the current mode's type, pauses one frame, then applies it with
		// ButtonClick(null) before items are created.
		if ((bool)sortListAccessories && (bool)_customizer)
		{
			if (_customizer.CurrentMode == UI_AvatarCustomizer.Mode.Pet)
			{
				sortListAccessories.SetSortTypeAndReset(UI_SortList.ESortType.PET_ACCESSORIES);
			}
			else
			{
				sortListAccessories.SetSortTypeAndReset(UI_SortList.ESortType.AVATAR_ACCESSORIES);
			}
			yield return null;
			sortListAccessories.ButtonClick(null);
		}
		// After creating the page system, waits until it is initialized and the viewer has
		// finished spawning; stops if this window was destroyed or the clone disappeared, for
		// example when a newer run destroyed it.
		UI_PageSystem.PageSystemInfo.CreatePageSystem(pageSystemInfo, cClothingInfos, avatarAccessoryPrefab.gameObject);
		while (!pageSystemInfo.initialized || (pageSystemInfo.pageSystemCloned == null || !UI_AvatarViewer.instance.finishedSpawning || _avatarAccessoryItems == null))
		{
			if (this == null || pageSystemInfo.pageSystemCloned == null)
			{
				yield break;
			}
			yield return null;
		}
		UpdateAccessoryItemVisuals();
	}

	/// <summary>
	/// Each item refreshes its own selected state, then the set badge is refreshed in a separate
	/// coroutine.
	/// </summary>
	public void UpdateAccessoryItemVisuals()
	{
		for (int i = 0; i < _avatarAccessoryItems.Count; i++)
		{
			_avatarAccessoryItems[i].External_UpdateSelectedVisuals();
		}
		GCR.instance.StartCoroutine(UpdateActiveAccessorySet());
	}

	/// <summary>
	/// Waits for the viewer and its spawning, quitting if this window is destroyed meanwhile. When
	/// the current mode's mesh wears a complete accessory set, its icon is loaded through
	/// ObjectCacheManager and shown in both textures with the set name stored; otherwise the badge
	/// is hidden.
	/// </summary>
	public IEnumerator UpdateActiveAccessorySet()
	{
		while (UI_AvatarViewer.instance == null)
		{
			if (this == null)
			{
				yield break;
			}
			yield return null;
		}
		while (!UI_AvatarViewer.instance.finishedSpawning)
		{
			if (this == null)
			{
				yield break;
			}
			yield return null;
		}
		if (_customizer.CurrentMode == UI_AvatarCustomizer.Mode.Pet)
		{
			if ((bool)UI_AvatarViewer.instance.spawnedPetMesh && UI_AvatarViewer.instance.spawnedPetMesh.ActiveAccessorySetDef != null)
			{
				SharedUtils.SetActiveUI(groupIsPartOfSet, true);
				ImageDef setImageDef = ImageChartData.GetDefWithDefID(UI_AvatarViewer.instance.spawnedPetMesh.ActiveAccessorySetDef.iconDefID);
				Texture2D myTex = null;
				if (setImageDef != null)
				{
					// Yields until the icon load callback has run, so myTex is set before use.
					yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject(setImageDef.bundleID, base.gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, delegate(Texture2D loadedTexture)
					{
						myTex = loadedTexture;
					}));
				}
				// The set may have changed during the load, so it is checked again before showing
				// the icon.
				if (UI_AvatarViewer.instance.spawnedPetMesh == null || UI_AvatarViewer.instance.spawnedPetMesh.ActiveAccessorySetDef == null)
				{
					SharedUtils.SetActiveUI(groupIsPartOfSet, false);
					yield break;
				}
				textureIsPartOfSet.mainTexture = myTex;
				textureIsPartOfSet2.mainTexture = myTex;
				textureIsPartOfSet.MakePixelPerfect();
				SharedUtils.SetActiveUI(groupIsPartOfSet, true);
				_currentSet = LocalizationChartData.GetString(UI_AvatarViewer.instance.spawnedPetMesh.ActiveAccessorySetDef.localizedNameID);
				if ((bool)UI_HUD.instance)
				{
					// The HUD remembers the last set icon ID; a different ID shows the complete
					// panel, effect and sound, then the HUD value is updated. Example: HUD holds
					// A, mesh wears B, so the popup plays and HUD becomes B; the next refresh with
					// B plays nothing.
					if (UI_AvatarViewer.instance.spawnedPetMesh.ActiveAccessorySetDef.iconDefID != UI_HUD.instance.currentAccessorySet.iconDefID)
					{
						SharedUtils.SetActiveUI(outfitCompletePanel, true);
						SharedUtils.SetActiveUI(setFXExplode, true);
						CoreAudioManager.PlayUISound(factPopupSound);
					}
					UI_HUD.instance.currentAccessorySet.iconDefID = UI_AvatarViewer.instance.spawnedPetMesh.ActiveAccessorySetDef.iconDefID;
					SharedUtils.SetActiveUI(setFXExplode, UI_AvatarViewer.instance.spawnedPetMesh.ActiveAccessorySetDef.iconDefID != UI_HUD.instance.currentAccessorySet.iconDefID);
				}
			}
			else
			{
				SharedUtils.SetActiveUI(groupIsPartOfSet, false);
			}
		}
		else if (UI_AvatarViewer.instance.spawnedPlayer != null && UI_AvatarViewer.instance.spawnedPlayer.ActiveAccessorySetDef != null)
		{
			SharedUtils.SetActiveUI(groupIsPartOfSet, true);
			ImageDef setImageDef = ImageChartData.GetDefWithDefID(UI_AvatarViewer.instance.spawnedPlayer.ActiveAccessorySetDef.iconDefID);
			Texture2D myTex = null;
			if (setImageDef != null)
			{
				yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject(setImageDef.bundleID, base.gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, delegate(Texture2D loadedTexture)
				{
					myTex = loadedTexture;
				}));
			}
			if (UI_AvatarViewer.instance.spawnedPlayer == null || UI_AvatarViewer.instance.spawnedPlayer.ActiveAccessorySetDef == null)
			{
				SharedUtils.SetActiveUI(groupIsPartOfSet, false);
				yield break;
			}
			textureIsPartOfSet.mainTexture = myTex;
			textureIsPartOfSet2.mainTexture = myTex;
			textureIsPartOfSet.MakePixelPerfect();
			SharedUtils.SetActiveUI(groupIsPartOfSet, true);
			_currentSet = LocalizationChartData.GetString(UI_AvatarViewer.instance.spawnedPlayer.ActiveAccessorySetDef.localizedNameID);
			if ((bool)UI_HUD.instance)
			{
				if (UI_AvatarViewer.instance.spawnedPlayer.ActiveAccessorySetDef.iconDefID != UI_HUD.instance.currentAccessorySet.iconDefID)
				{
					SharedUtils.SetActiveUI(outfitCompletePanel, true);
					SharedUtils.SetActiveUI(setFXExplode, true);
					CoreAudioManager.PlayUISound(factPopupSound);
				}
				UI_HUD.instance.currentAccessorySet.iconDefID = UI_AvatarViewer.instance.spawnedPlayer.ActiveAccessorySetDef.iconDefID;
				SharedUtils.SetActiveUI(setFXExplode, UI_AvatarViewer.instance.spawnedPlayer.ActiveAccessorySetDef.iconDefID != UI_HUD.instance.currentAccessorySet.iconDefID);
			}
		}
		else
		{
			SharedUtils.SetActiveUI(groupIsPartOfSet, false);
		}
	}

	private void ClearAccessories()
	{
		pageSystemInfo.ClearAccessories();
	}

	/// <summary>
	/// Opens the recycle window, closes outfits if open, and waits for the window instance before
	/// choosing what to recycle. Clothing gives accessories and Switch gives whole avatars or pets
	/// by mode, e.g. Switch in Pet mode gives PET; the Outfits menu keeps the AVATAR_ACC default.
	/// </summary>
	private IEnumerator RecycleItem()
	{
		AJPWWindowManager.OpenWindow<UI_Window_RecycleItem>("UI_Window_RecycleItem");
		if (menuAvatarOutfits.IsOpen)
		{
			CoreWindowManager.CloseWindow("UI_Window_Outfits");
		}
		while (UI_Window_RecycleItem.instance == null)
		{
			yield return null;
		}
		UI_Window_RecycleItem.ERecycleType cRecycleType = UI_Window_RecycleItem.ERecycleType.AVATAR_ACC;
		switch (_currentMenu)
		{
		case Menu.Clothing:
			if (_customizer.CurrentMode == UI_AvatarCustomizer.Mode.Avatar)
			{
				cRecycleType = UI_Window_RecycleItem.ERecycleType.AVATAR_ACC;
			}
			else
			{
				cRecycleType = UI_Window_RecycleItem.ERecycleType.PET_ACC;
			}
			break;
		case Menu.Switch:
			if (_customizer.CurrentMode == UI_AvatarCustomizer.Mode.Avatar)
			{
				cRecycleType = UI_Window_RecycleItem.ERecycleType.AVATAR;
			}
			else
			{
				cRecycleType = UI_Window_RecycleItem.ERecycleType.PET;
			}
			break;
		}
		UI_Window_RecycleItem.instance.Setup(cRecycleType);
	}

	public void BtnClicked_RecycleItem()
	{
		GCR.instance.StartCoroutine(RecycleItem());
	}

	/// <summary>
	/// Shows localized text "22028" formatted with the current set's name.
	/// </summary>
	public void BtnClicked_SetIcon()
	{
		if (_currentSet != null)
		{
			string inBody = LocalizationChartData.Format("22028", _currentSet);
			AJPWWindowManager.QueuePopupOK(inBody, string.Empty);
		}
	}

	/// <summary>
	/// Avatar clothing opens the store popup, avatar switch opens the avatar-create window in
	/// purchase mode and closes the customizer, pet switch adds a pet and pet clothing opens the
	/// pet accessory store; the Outfits menu does nothing.
	/// </summary>
	public void BtnClicked_GoShopping()
	{
		if (UI_AvatarCustomizer.instance == null)
		{
			return;
		}
		switch (UI_AvatarCustomizer.instance.CurrentMode)
		{
		case UI_AvatarCustomizer.Mode.Avatar:
			if (_currentMenu == Menu.Clothing)
			{
				UI_Popup_WhatNext_Store.Open(this);
			}
			else if (_currentMenu == Menu.Switch)
			{
				// The callback sets purchase mode before ApplyModeBasedSettings and BuildButtons
				// so both act on that mode.
				AJPWWindowManager.OpenWindow("UI_Window_AvatarCreate", delegate(UI_Window_AvatarCreate inWindow)
				{
					inWindow.selectionMode.mode = UI_Window_AvatarCreate.SelectionMode.Mode.Purchase;
					inWindow.ApplyModeBasedSettings();
					inWindow.BuildButtons();
				});
				CloseCustomizer();
			}
			break;
		case UI_AvatarCustomizer.Mode.Pet:
			if (_currentMenu == Menu.Switch)
			{
				menuAvatarSwitch.BtnClicked_AddPet();
			}
			else if (_currentMenu == Menu.Clothing)
			{
				storePetAccessories.BtnClicked_Open();
			}
			break;
		}
	}

	private void CloseCustomizer()
	{
		UI_AvatarCustomizer.instance.Close();
	}

	/// <summary>
	/// Attach and detach each play their sound and refresh the top-right buttons.
	/// </summary>
	public void OnAccessoryAttached()
	{
		CoreAudioManager.PlayUISound(accessoryAttachSound);
		GCR.instance.StartCoroutine(UpdateTRButtons());
	}

	public void OnAccessoryDetached()
	{
		CoreAudioManager.PlayUISound(accessoryDetachSound);
		GCR.instance.StartCoroutine(UpdateTRButtons());
	}

	/// <summary>
	/// Asks for confirmation naming the previewed avatar or pet; ClearAllConfirm acts only on
	/// "btn_yes".
	/// </summary>
	public void BtnClicked_ClearAllAccessories()
	{
		string text = string.Empty;
		if (_customizer.CurrentMode == UI_AvatarCustomizer.Mode.Avatar)
		{
			text = UI_AvatarViewer.instance.spawnedAvatar.info.LocalizedName;
		}
		else
		{
			text = UI_AvatarViewer.instance.spawnedPetAvatar.info.LocalizedName;
		}
		string inBody = LocalizationChartData.Format("22196", text);
		AJPWWindowManager.QueuePopupYesNo(inBody, string.Empty, ClearAllConfirm, LocalizationChartData.GetString("2550"), LocalizationChartData.GetString("2551"));
	}

	private void ClearAllConfirm(string inButton)
	{
		if (inButton == "btn_yes")
		{
			if (_customizer.CurrentMode == UI_AvatarCustomizer.Mode.Pet)
			{
				if ((bool)UI_AvatarViewer.instance.spawnedPetMesh)
				{
					// The equipped list in the actor info is cleared along with the mesh, keeping
					// data and display in agreement.
					UI_AvatarViewer.instance.spawnedPetAvatar.info.EquippedAccessories.Clear();
					UI_AvatarViewer.instance.spawnedPetMesh.ClearAccessories(ActorMeshAccessoryAttachPoint.All);
					UI_AvatarViewer.instance.spawnedPetMesh.UpdateAttachedAccessoriesForCurrentMesh();
				}
			}
			else if ((bool)UI_AvatarViewer.instance.spawnedPlayer)
			{
				UI_AvatarViewer.instance.spawnedAvatar.info.EquippedAccessories.Clear();
				UI_AvatarViewer.instance.spawnedPlayer.ClearAccessories(ActorMeshAccessoryAttachPoint.All);
				UI_AvatarViewer.instance.spawnedPlayer.UpdateAttachedAccessoriesForCurrentMesh();
			}
			// Item visuals and buttons refresh even when no mesh was cleared.
			UpdateAccessoryItemVisuals();
			GCR.instance.StartCoroutine(UpdateTRButtons());
		}
	}

	public void BtnClicked_Outfits()
	{
		_currentMenu = Menu.Outfits;
	}

	/// <summary>
	/// In pet mode with no pets, or with no pet spawned, a popup explains why, selection moves back
	/// to the switch button and the menu stays as it was.
	/// </summary>
	public void BtnCLicked_Clothing()
	{
		if (_customizer.CurrentMode == UI_AvatarCustomizer.Mode.Pet)
		{
			if (UserInfo.Me.User.Pets.Count == 0)
			{
				buttonClothing.SetSelected(false);
				buttonSwitchAnimal.SetSelected(true);
				AJPWWindowManager.QueuePopup("UI_Popup_NeedPet", null, LocalizationChartData.GetString("43897"), null);
				return;
			}
			if (UI_AvatarViewer.instance != null && UI_AvatarViewer.instance.spawnedPetMesh == null)
			{
				buttonClothing.SetSelected(false);
				buttonSwitchAnimal.SetSelected(true);
				AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("43819"), string.Empty);
				return;
			}
		}
		_currentMenu = Menu.Clothing;
	}

	public void BtnCLicked_Animals()
	{
		_currentMenu = Menu.Switch;
	}

	/// <summary>
	/// Opens the chosen sub-menu and closes the others. Outfits in pet mode recurses as Switch;
	/// that inner call does the full work and sets _priorMenu, after which the outer call runs the
	/// shared tail again.
	/// </summary>
	public void SetMenu()
	{
		switch (_currentMenu)
		{
		case Menu.Clothing:
			menuAvatarSwitch.Close();
			menuAvatarOutfits.Close();
			SharedUtils.SetActiveUI(menuAvatarClothing.gameObject, true);
			break;
		case Menu.Outfits:
			if (_customizer.CurrentMode == UI_AvatarCustomizer.Mode.Pet)
			{
				_currentMenu = Menu.Switch;
				SetMenu();
			}
			else
			{
				menuAvatarSwitch.Close();
				menuAvatarOutfits.Open();
				SharedUtils.SetActiveUI(menuAvatarClothing.gameObject, false);
			}
			break;
		case Menu.Switch:
			menuAvatarOutfits.Close();
			menuAvatarSwitch.Open();
			SharedUtils.SetActiveUI(menuAvatarClothing.gameObject, false);
			break;
		}
		if ((bool)pageSystemInfo.uiBtnInventorySearch)
		{
			pageSystemInfo.uiBtnInventorySearch.BtnClicked_ClearSearch();
		}
		// Only the Clothing menu rebuilds the accessory list.
		if (_currentMenu == Menu.Clothing)
		{
			GCR.instance.StartCoroutine(PopulateAccessories());
		}
		GCR.instance.StartCoroutine(UpdateTRButtons());
		_priorMenu = _currentMenu;
	}

	/// <summary>
	/// Closes both sub-menus, checks the pet state, swaps the two menu icons for the new mode, then
	/// reapplies the current menu.
	/// </summary>
	public void OnModeChanged(UI_AvatarCustomizer.Mode inMode)
	{
		menuAvatarOutfits.Close();
		menuAvatarSwitch.Close();
		GCR.instance.StartCoroutine(HandleEquippedPetStatus());
		switch (inMode)
		{
		case UI_AvatarCustomizer.Mode.Avatar:
			SharedUtils.SetIconUsingImageDefID("29564", textureClothingMenu, SharedUtils.EImageQuality.DeviceHigh, null);
			SharedUtils.SetIconUsingImageDefID("43808", textureSwitchMenu, SharedUtils.EImageQuality.DeviceHigh, null);
			break;
		case UI_AvatarCustomizer.Mode.Pet:
			SharedUtils.SetIconUsingImageDefID("43763", textureClothingMenu, SharedUtils.EImageQuality.DeviceHigh, null);
			SharedUtils.SetIconUsingImageDefID("43807", textureSwitchMenu, SharedUtils.EImageQuality.DeviceHigh, null);
			break;
		}
		SetMenu();
	}

	/// <summary>
	/// Waits three frames, then stops if the window, viewer or customizer is gone. The certificate
	/// button shows only in Pet mode with a spawned pet, and zoom-in shows exactly when the
	/// certificate does not.
	/// </summary>
	public IEnumerator UpdateTRButtons()
	{
		yield return null;
		yield return null;
		yield return null;
		if (this == null || base.gameObject == null || UI_AvatarViewer.instance == null || _customizer == null)
		{
			yield break;
		}
		bool showAdoptionCertificate = false;
		if ((bool)UI_AvatarViewer.instance.spawnedPetMesh)
		{
			showAdoptionCertificate = (_customizer.CurrentMode == UI_AvatarCustomizer.Mode.Pet);
		}
		SharedUtils.SetActiveUI(_customizer.buttonGiftCertificate.gameObject, showAdoptionCertificate);
		SharedUtils.SetActiveUI(_customizer.buttonZoomIn.gameObject, !showAdoptionCertificate);
	}

	/// <summary>
	/// After three frames, pet mode without a spawned pet forces the Switch menu and clicks its
	/// button; the left grid is always repositioned and buttons refreshed.
	/// </summary>
	private IEnumerator HandleEquippedPetStatus()
	{
		yield return null;
		yield return null;
		yield return null;
		if (_customizer.CurrentMode == UI_AvatarCustomizer.Mode.Pet)
		{
			bool hasPetMesh = (bool)UI_AvatarViewer.instance.spawnedPetMesh;
			if (!hasPetMesh)
			{
				BtnCLicked_Animals();
				buttonSwitchAnimal.OnClick();
			}
		}
		gridL.repositionNow = true;
		GCR.instance.StartCoroutine(UpdateTRButtons());
	}

	public IEnumerator Randomize()
	{
		yield return GCR.instance.StartCoroutine(EquipRandomAccessories());
	}

	/// <summary>
	/// The attribute lets this be run from the inspector; it clears the current mode's mesh before
	/// choosing new items.
	/// </summary>
	[DeMethodButton(null, 0)]
	private IEnumerator EquipRandomAccessories(ActorInfo inActorInfo = null)
	{
		if (_customizer.CurrentMode == UI_AvatarCustomizer.Mode.Pet)
		{
			if (UI_AvatarViewer.instance.spawnedPetMesh != null)
			{
				UI_AvatarViewer.instance.spawnedPetMesh.ClearAccessories(ActorMeshAccessoryAttachPoint.All);
				UI_AvatarViewer.instance.spawnedPetMesh.UpdateAttachedAccessoriesForCurrentMesh();
			}
		}
		else if (UI_AvatarViewer.instance.spawnedPlayer != null)
		{
			UI_AvatarViewer.instance.spawnedPlayer.ClearAccessories(ActorMeshAccessoryAttachPoint.All);
			UI_AvatarViewer.instance.spawnedPlayer.UpdateAttachedAccessoriesForCurrentMesh();
		}
		// Each owned item goes into the first bucket whose sort tag it has, checked in order head,
		// face, neck, back, tail, feet; items with none are skipped. Example: an item tagged both
		// "2214" and "2215" lands only in neck.
		List<ClothingInfo> cBackItems = new List<ClothingInfo>();
		List<ClothingInfo> cFaceItems = new List<ClothingInfo>();
		List<ClothingInfo> cFeetItems = new List<ClothingInfo>();
		List<ClothingInfo> cHeadItems = new List<ClothingInfo>();
		List<ClothingInfo> cNeckItems = new List<ClothingInfo>();
		List<ClothingInfo> cTailItems = new List<ClothingInfo>();
		List<ClothingInfo> cClothingInfos = ((_customizer.CurrentMode != UI_AvatarCustomizer.Mode.Pet) ? UserInfo.Me.User.avatarAccessories : UserInfo.Me.User.petClothing);
		for (int k = 0; k < cClothingInfos.Count; k++)
		{
			AvatarAccessoryDef avatarAccessoryDef = cClothingInfos[k].def as AvatarAccessoryDef;
			if (avatarAccessoryDef.sortTags.Contains("2213"))
			{
				cHeadItems.Add(cClothingInfos[k]);
			}
			else if (avatarAccessoryDef.sortTags.Contains("17278"))
			{
				cFaceItems.Add(cClothingInfos[k]);
			}
			else if (avatarAccessoryDef.sortTags.Contains("2214"))
			{
				cNeckItems.Add(cClothingInfos[k]);
			}
			else if (avatarAccessoryDef.sortTags.Contains("2215"))
			{
				cBackItems.Add(cClothingInfos[k]);
			}
			else if (avatarAccessoryDef.sortTags.Contains("2218"))
			{
				cTailItems.Add(cClothingInfos[k]);
			}
			else if (avatarAccessoryDef.sortTags.Contains("2216"))
			{
				cFeetItems.Add(cClothingInfos[k]);
			}
		}
		ClothingInfo cItem = null;
		ActorMesh mesh = null;
		ActorInfo info = null;
		if (_customizer.CurrentMode == UI_AvatarCustomizer.Mode.Pet)
		{
			mesh = UI_AvatarViewer.instance.spawnedPetMesh;
			if (mesh != null)
			{
				info = UI_AvatarViewer.instance.spawnedPetAvatar.petInfo;
			}
		}
		else
		{
			mesh = UI_AvatarViewer.instance.spawnedPlayer;
			if (mesh != null)
			{
				info = UI_AvatarViewer.instance.spawnedAvatar.avatarInfo;
			}
		}
		if (mesh != null && info != null)
		{
			// Clears the equipped list, then picks one random item from each non-empty bucket,
			// marks it equipped and waits for its attachment before the next, so at most six items
			// are worn.
			info.EquippedAccessories.Clear();
			if (cHeadItems.Count > 0)
			{
				cItem = SharedUtils.Random(cHeadItems);
				info.SetEquipped(cItem, true);
				yield return GCR.instance.StartCoroutine(mesh.AttachAccessoryWithInfo(cItem));
			}
			if (cFaceItems.Count > 0)
			{
				cItem = SharedUtils.Random(cFaceItems);
				info.SetEquipped(cItem, true);
				yield return GCR.instance.StartCoroutine(mesh.AttachAccessoryWithInfo(cItem));
			}
			if (cNeckItems.Count > 0)
			{
				cItem = SharedUtils.Random(cNeckItems);
				info.SetEquipped(cItem, true);
				yield return GCR.instance.StartCoroutine(mesh.AttachAccessoryWithInfo(cItem));
			}
			if (cBackItems.Count > 0)
			{
				cItem = SharedUtils.Random(cBackItems);
				info.SetEquipped(cItem, true);
				yield return GCR.instance.StartCoroutine(mesh.AttachAccessoryWithInfo(cItem));
			}
			if (cTailItems.Count > 0)
			{
				cItem = SharedUtils.Random(cTailItems);
				info.SetEquipped(cItem, true);
				yield return GCR.instance.StartCoroutine(mesh.AttachAccessoryWithInfo(cItem));
			}
			if (cFeetItems.Count > 0)
			{
				cItem = SharedUtils.Random(cFeetItems);
				info.SetEquipped(cItem, true);
				yield return GCR.instance.StartCoroutine(mesh.AttachAccessoryWithInfo(cItem));
			}
		}
		// Visuals, buttons and the set badge refresh after all attachments, so the badge reflects
		// the new combination.
		UpdateAccessoryItemVisuals();
		GCR.instance.StartCoroutine(UpdateTRButtons());
		yield return GCR.instance.StartCoroutine(UpdateActiveAccessorySet());
	}

	/// <summary>
	/// True when red, green and blue each differ by at most 0.1; alpha is ignored. Example:
	/// (0.5,0.5,0.5) against (0.55,0.45,0.65) fails on blue, a gap of 0.15.
	/// </summary>
	private bool AreSimilar(Color inColorA, Color inColorB)
	{
		return Mathf.Abs(inColorA.r - inColorB.r) <= 0.1f && Mathf.Abs(inColorA.g - inColorB.g) <= 0.1f && Mathf.Abs(inColorA.b - inColorB.b) <= 0.1f;
	}
}
