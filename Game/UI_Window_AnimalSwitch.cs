/*
 * Shows the player's pets or avatars, depending on the avatar customizer's mode, as selectable
 * buttons in a paged list, and applies a chosen one to the customizer and viewer. On open it
 * subscribes to the network buy and recycle messages for the current mode and refreshes the
 * inventory count. Once opening completes, and again after a buy or recycle, it rebuilds the list
 * through a coroutine. Closing shuts child ring menus, unsubscribes the same listeners and clears
 * the static instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_Window_AnimalSwitch : FENSANOR.NGUI.AJPWWindow
{
	/// <summary>
	/// Set in MOnEnable and cleared in both MOnDestroy and OnClose.
	/// </summary>
	public static UI_Window_AnimalSwitch instance;
	public UI_PageSystem.PageSystemInfo pageSystemInfo;
	public UI_Btn_AvatarSelect selectPrefab;
	public GameObject groupLoading;
	public GameObject groupOnOff;
	public UILabel labelInventoryCount;
	public CoreAudioSource panelCustomizeInSound;
	public GameObject pageSystemFirstAvatar;
	public GameObject pageSystemFirstPet;

	StoreManager2D _storeManager;

	List<UI_Btn_AvatarSelect> _buttons = new List<UI_Btn_AvatarSelect>();

	public override void MOnEnable()
	{
		base.MOnEnable();
		instance = this;
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		instance = null;
	}

	public override void MUpdate()
	{
		base.MUpdate();
		// Checked every update, so groupOnOff stays hidden for as long as a pet shop window
		// instance exists.
		SharedUtils.SetActiveUI(groupOnOff, UI_Window_PetShop.instance == null);
	}

	protected override void OnOpen()
	{
		base.OnOpen();
		// With no customizer instance no listener is added, so no buy or recycle message will
		// rebuild the list.
		if (UI_AvatarCustomizer.instance != null)
		{
			if (UI_AvatarCustomizer.instance.CurrentMode == UI_AvatarCustomizer.Mode.Pet)
			{
				CoreMessageManager.AddListener<PetRecycleMessage>("Network.pr", OnPetRecycle, string.Empty); //pet recycle
				CoreMessageManager.AddListener<PetBuyMessage>("Network.pb", OnPetBuy, string.Empty); //pet buy
			}
			else
			{
				CoreMessageManager.AddListener<AvatarKillMessage>("Network.ak", OnAvatarRecycle, string.Empty); //avatar recycle
				CoreMessageManager.AddListener<AvatarBuyMessage>("Network.aa", OnAvatarBuy, string.Empty); //avatar buy
			}
		}

		// Fetched here, so BtnClicked_AddPet depends on OnOpen having run first.
		_storeManager = GetComponent<StoreManager2D>();

		//set count
		UpdateInventoryCount();
	}

	protected override void OnOpenComplete()
	{
		base.OnOpenComplete();

		//build buttons
		BuildButtons();
	}

	protected override void OnClose()
	{
		base.OnClose();
		FENSANOR.NGUI.UIRingMenu[] listRing = gameObject.GetComponentsInChildren<FENSANOR.NGUI.UIRingMenu>();
		if (listRing != null)
		{
			foreach (FENSANOR.NGUI.UIRingMenu ring in listRing)
			{
				ring.Close();
			}
		}

		// The mode is tested again here, so it must still match the mode seen in OnOpen for the
		// same pair of listeners to be removed.
		if (UI_AvatarCustomizer.instance != null)
		{
			if (UI_AvatarCustomizer.instance.CurrentMode == UI_AvatarCustomizer.Mode.Pet)
			{
				CoreMessageManager.RemoveListener<PetRecycleMessage>("Network.pr", OnPetRecycle, string.Empty); //pet recycle
				CoreMessageManager.RemoveListener<PetBuyMessage>("Network.pb", OnPetBuy, string.Empty); //pet buy
			}
			else
			{
				CoreMessageManager.RemoveListener<AvatarKillMessage>("Network.ak", OnAvatarRecycle, string.Empty); //avatar recycle
				CoreMessageManager.RemoveListener<AvatarBuyMessage>("Network.aa", OnAvatarBuy, string.Empty); //avatar buy
			}
		}
		instance = null;
	}

	//Message
	public void BtnClicked_AddPet()
	{
		_storeManager.BtnClicked_Open();
	}

	static System.Action<UI_Window_AvatarCreate> bwc;
	public void BtnClicked_AddAvatar()
	{
		// The callback gets the opened create window, switches it to purchase mode and builds its
		// buttons; the customize window is then closed.
		AJPWWindowManager.OpenWindow("UI_Window_AvatarCreate", new System.Action<UI_Window_AvatarCreate>(delegate (UI_Window_AvatarCreate inWindow)
		{
			inWindow.selectionMode.mode = UI_Window_AvatarCreate.SelectionMode.Mode.Purchase;
			inWindow.ApplyModeBasedSettings();
			inWindow.BuildButtons(null);
		}));

		AJPWWindowManager.CloseWindow("UI_Window_AvatarCustomize", true);
	}

	public void BtnClicked_Close()
	{
		Close();
	}

	protected override void OnBackButton()
	{
		BtnClicked_Close();
	}

	void OnRecycle(Message inMessage)
	{
		bool success = inMessage.GetParam<bool>("success");
		if (success)
		{
			BuildButtons();
		}
	}

	void ShowSwitchError()
	{
		// Queues an OK popup with localized text and no callbacks.
		string unlockMessage = LocalizationChartData.GetString("32961");
		string btnOkName = LocalizationChartData.GetString("32935");

		AJPWWindowManager.QueuePopupOK(unlockMessage, btnOkName, null, null);
	}

	public void SetPet(PetInfo petInfo)
	{
		// The customizer receives petInfo even when it is null; the camera move, spin target and
		// sound only happen for a real pet while the camera is not already zoomed to the pet.
		Loading(false);
		UI_AvatarCustomizer.instance.SetPet(petInfo);

		if (petInfo != null && !UI_AvatarViewer.instance.camZoomedToPet)
		{
			UI_AvatarViewer.instance.MoveToPet();
			UI_AvatarCustomizer.instance.SetSpinTarget(UI_AvatarViewer.instance.petParent);
			CoreAudioManager.PlayUISound(panelCustomizeInSound);
		}
	}

	public void SetAvatar(AvatarInfo avInfo)
	{
		Loading(false);
		UI_AvatarCustomizer.instance.SetAvatar(avInfo);

		if (avInfo != null && !UI_AvatarViewer.instance.camZoomedToPet)
		{
			// Same as SetPet, but for the player model, and it also refreshes the customizer
			// wheels.
			UI_AvatarViewer.instance.MoveToTopRight();
			UI_AvatarCustomizer.instance.SetSpinTarget(UI_AvatarViewer.instance.playerParent);
			UI_AvatarCustomizer.instance.RefreshWheels();
			CoreAudioManager.PlayUISound(panelCustomizeInSound);
		}
	}

	void OnPetRecycle(PetRecycleMessage inMessage)
	{
		// Only a successful recycle rebuilds the list; the avatar variant below rebuilds
		// unconditionally.
		Loading(false);
		if (inMessage.Success)
		{
			BuildButtons();
			UpdateInventoryCount();
		}
	}

	void OnAvatarRecycle(AvatarKillMessage inMessage)
	{
		Loading(false);
		BuildButtons();
		UpdateInventoryCount();
	}

	void OnPetBuy(PetBuyMessage inMessage)
	{
		BuildButtons();
	}

	void OnAvatarBuy(AvatarBuyMessage inMessage)
	{
		BuildButtons();
	}

	void BuildButtons()
	{
		// Started on GCR.instance instead of this, because Unity cannot start a coroutine on an
		// inactive object; the coroutine itself waits for this window to become active.
		GCR.instance.StartCoroutine(this.BuildButtonsCoroutine());
	}

	void ClearButtons()
	{
		pageSystemInfo.ClearAccessories();
	}

	IEnumerator BuildButtonsCoroutine()
	{
		// Unity's overloaded == makes this true once the window is destroyed, which ends the
		// coroutine.
		if (this == null || this.gameObject == null) yield break;
		while (!this.gameObject.activeInHierarchy)
		{
			if (this == null || this.gameObject == null) yield break;
			yield return null;
		}

		//Clear button first
		ClearButtons();
		// One frame passes between clearing the old items and creating the new page system.
		yield return null;

		if (UI_AvatarCustomizer.instance.CurrentMode == UI_AvatarCustomizer.Mode.Pet)
		{
			pageSystemInfo.firstObjectInList = pageSystemFirstPet;

			List<PetInfo> items = new List<PetInfo>();
			//The currently worn item first.
			for (int i = 0; i < UserInfo.Me.User.Pets.Count; i++)
			{
				int invId = UserInfo.Me.User.Pets[i].invId;

				//Check if displaying currently spawned one instead
				bool spawnedMatch = false;
				// An item matches if it is the viewer's spawned pet or, failing that, the user's
				// current pet. Each match is inserted at the front, so with pets [A,B,C], spawned
				// B and current C the list becomes [C,B,A].
				spawnedMatch = UI_AvatarViewer.instance.spawnedPetAvatar != null && UI_AvatarViewer.instance.spawnedPetAvatar.info != null && invId == UI_AvatarViewer.instance.spawnedPetAvatar.info.invId ||
					UserInfo.Me.User.CurrentPetInfo != null && UserInfo.Me.User.CurrentPetInfo.invId == invId; //fallback to currentpetinfo if not spawned

				if (spawnedMatch)
				{
					items.Insert(0, UserInfo.Me.User.Pets[i]);
				}
				else
				{
					items.Add(UserInfo.Me.User.Pets[i]);
				}
			}
			// The final flag is true here for pets and false in the avatar branch.
			UI_PageSystem.PageSystemInfo.CreatePageSystem(pageSystemInfo, items, selectPrefab.gameObject, true);
		}
		else
		{
			pageSystemInfo.firstObjectInList = pageSystemFirstAvatar;

			List<AvatarInfo> items = new List<AvatarInfo>();
			//add all item btns
			//The currently worn item first.
			for (int i = 0; i < UserInfo.Me.User.AvatarList.Count; i++)
			{
				int invId = UserInfo.Me.User.AvatarList[i].invId;

				//Check if displaying currently spawned one instead
				bool spawnedMatch = false;
				// Same ordering rule as the pet branch, using the spawned avatar and
				// CurrentAvInfo.
				spawnedMatch = UI_AvatarViewer.instance.spawnedAvatar != null && UI_AvatarViewer.instance.spawnedAvatar.info != null && invId == UI_AvatarViewer.instance.spawnedAvatar.info.invId ||
					UserInfo.Me.User.CurrentAvInfo != null && UserInfo.Me.User.CurrentAvInfo.invId == invId; //fallback to currentavinfo if not spawned

				if (spawnedMatch)
				{
					items.Insert(0, UserInfo.Me.User.AvatarList[i]);
				}
				else
				{
					items.Add(UserInfo.Me.User.AvatarList[i]);
				}
			}
			UI_PageSystem.PageSystemInfo.CreatePageSystem(pageSystemInfo, items, selectPrefab.gameObject, false);
		}

		if (this == null || this.gameObject == null) yield break;
		// Button components are only read once the page system reports it is initialized and has
		// its cloned object.
		while (!pageSystemInfo.initialized || pageSystemInfo.pageSystemCloned == null)
		{
			if (this == null || this.gameObject == null) yield break;
			yield return null;
		}

		//Build the buttons.
		_buttons = pageSystemInfo.GetPageItemAssets<UI_Btn_AvatarSelect>();
	}

	public void BtnClicked_RecycleItem()
	{
		RecycleItem();
	}

	void RecycleItem()
	{
		AJPWWindowManager.OpenWindow<UI_Window_RecycleItem>("UI_Window_RecycleItem", null);
	}

	void UpdateInventoryCount()
	{
		// Nothing is written when no label is assigned.
		if (labelInventoryCount != null)
		{
			// Counts the pets in the customizer's pet mode, else the avatars.
			labelInventoryCount.text = SharedUtils.GetInventoryCountString(UI_AvatarCustomizer.instance != null && UI_AvatarCustomizer.instance.CurrentMode == UI_AvatarCustomizer.Mode.Pet ? SharedUtils.EInventoryType.PET : SharedUtils.EInventoryType.AVATAR);
		}
	}

	public void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoading, inValue);
	}

	public void SetSelected(UI_Btn_AvatarSelect inButton)
	{
		// Clicking a button that is already selected just deselects it.
		if (inButton.groupSelected.activeSelf == true)
		{
			inButton.ToggleSelected(false);
		}
		else
		{
			// Fetched again since the page contents may have changed after the coroutine cached
			// them; every listed button is cleared before the clicked one is marked.
			_buttons = pageSystemInfo.GetPageItemAssets<UI_Btn_AvatarSelect>();
			for (int i = 0; i < _buttons.Count; i++)
			{
				_buttons[i].ToggleSelected(false);
			}
			inButton.ToggleSelected(true);
		}
	}
}
