/*
 * Shows one avatar or pet as a button in a paged selection list and spawns its 3D model. Setup
 * reads which window the page belongs to, with avatar creation first, then animal switching, then
 * AR. It works out highlight flags and runs the matching per-mode setup, which labels and names
 * the object and calls SharedSetup. SharedSetup shows the selection highlight and starts
 * SpawnModel, which builds and places the model and marks the page item ready. Rename messages
 * refresh the label while the component is enabled, and button clicks go to whichever window was
 * set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_Btn_AvatarSelect : ManagedBehaviour
{
	/// <summary>
	/// Setup sets one of these three window references, following its order of precedence.
	/// </summary>
	public UI_Window_AvatarCreate avatarCreateWindow { get; private set; }
	public UI_Window_AvatarSwitch avatarARWindow { get; private set; }
	public UI_Window_AnimalSwitch animalSwitchWindow { get; private set; }
	public Transform avatarParent;
	public Transform activePetParent;

	public ActorInfo actorInfo { get; set; }

	public AvatarDef avatarDef
	{
		get
		{
			AvatarDef avDef = null;

			if (this.actorInfo != null)
			{
				avDef = this.actorInfo.def as AvatarDef;
			}

			return avDef;
		}
	}

	public ActorBase spawnedAvatar { get; private set; }
	public ActorBase spawnedPet { get; private set; }

	bool _avatarIsSpawned = false;
	UI_PageSystemItem _pageSystemItem;
	
	public UISprite spriteBackground;
	
	[Header("StoreStatus")]
	public UI_Btn_Master.ObjectStoreStatus status;
	
	private float posX;

	public GameObject groupNameLabel;
	public GameObject groupIsCurrent;
	public Transform tweenTransform;
	public GameObject groupSelected;
	public GameObject groupLoading;
	public UIButton button;
	/// <summary>
	/// Copied from the definition in SetupAvatarCreate; locked entries get a 'Z' name prefix.
	/// </summary>
	bool _isUnlocked;

	/// <summary>
	/// Highlight flags are recomputed on each Setup call; any of them shows groupSelected in
	/// SharedSetup.
	/// </summary>
	bool _highlightCurrentAvatar = false;
	bool _highlightFirstAvatar = false;
	bool _highlightCurrentPet = false;
	public UILabel label;

	public bool isOwned { get; private set; }

	/// <summary>
	/// True when actorInfo equals, under ==, the user's current avatar info or current pet info.
	/// </summary>
	public bool isCurrent
	{
		get
		{
			bool current = this.actorInfo == UserInfo.Me.User.CurrentAvInfo
				|| this.actorInfo == UserInfo.Me.User.CurrentPetInfo;

			return current;
		}
	}

	[System.Serializable]
	public class PriceTag
	{
		public GameObject groupPriceTag;
		public UISprite spriteBG;
		public UISprite spriteCurrencyIcon;
		public UILabel labelprice;
	}

	public PriceTag priceTag;
	
	[Header("Sapphire Item")]
	public GameObject groupIsSapphireItem;
	public UISprite spriteNameBG;

	[Header("Already Owned")]
	public GameObject groupOwned;
	public UILabel labelQuantityOwned;
	/// <summary>
	/// Count from the last RefreshIsOwned call; BtnClicked_IsOwned reports it.
	/// </summary>
	int _numOwned;

	public bool isEnabled = true;

	public override void MOnEnable()
	{
		base.MOnEnable();

		// Listeners are added on enable and removed with the same arguments on disable, so renames
		// are handled only while enabled.
		CoreMessageManager.AddListener<PetRenameMessage>("Network.prn", OnPetUpdateName, string.Empty);
		CoreMessageManager.AddListener<AvatarRenameMessage>("Network.arn", OnAvatarUpdateName, string.Empty);
		
		SetAvatarName();
	}

	public override void OnDisable()
	{
		base.OnDisable();

		CoreMessageManager.RemoveListener<PetRenameMessage>("Network.prn", OnPetUpdateName, string.Empty);
		CoreMessageManager.RemoveListener<AvatarRenameMessage>("Network.arn", OnAvatarUpdateName, string.Empty);

	}

	public override void MUpdate()
	{
		base.MUpdate();

		if (this.avatarCreateWindow != null)
		{
			// Runs every update: in the create window's AccountCreation mode the price tag is
			// hidden, overriding the shown state set in SetupAvatarCreate.
			SharedUtils.SetActiveUI(this.priceTag.groupPriceTag, (!(this.avatarCreateWindow.selectionMode.mode == UI_Window_AvatarCreate.SelectionMode.Mode.AccountCreation)));
		}
	}

	// Initial setup
	public void Setup(ActorInfo inInfo, bool inIsOwned, UI_PageSystemItem inPageSystemItem = null)
	{
		this._pageSystemItem = inPageSystemItem;
		this.actorInfo = inInfo;
		this.isOwned = inIsOwned;
		
		this._highlightCurrentAvatar = false;
		this._highlightFirstAvatar = false;
		this._highlightCurrentPet = false;
		
		// The current entry is highlighted only when the page info asks for it and the customizer
		// exists; in Avatar mode the viewer's spawned avatar is preferred over the user's current
		// avatar, compared by invId.
		if (this._pageSystemItem.pageSystemPage.pageSystemInfo.highlightCurrent == true)
		{
			if (UI_AvatarCustomizer.instance != null)
			{
				if (UI_AvatarCustomizer.instance.CurrentMode == UI_AvatarCustomizer.Mode.Avatar)
				{
					if (UI_AvatarViewer.instance.spawnedAvatar)
					{
						this._highlightCurrentAvatar = UI_AvatarViewer.instance.spawnedAvatar.info.invId == inInfo.invId;
					}
					else
					{
						this._highlightCurrentAvatar = UserInfo.Me.User.CurrentAvInfo.invId == inInfo.invId;
					}
				}
				else if (UI_AvatarCustomizer.instance.CurrentMode == UI_AvatarCustomizer.Mode.Pet)
				{
					if (UI_AvatarViewer.instance.spawnedPetAvatar)
					{
						if (this._highlightCurrentAvatar = (UI_AvatarViewer.instance.spawnedPetAvatar != null))
						{
							this._highlightCurrentAvatar = UI_AvatarViewer.instance.spawnedPetAvatar.info.invId == inInfo.invId;
						}
					}
					else
					{
						if (UserInfo.Me.User.CurrentPetInfo != null)
						{
							this._highlightCurrentAvatar = UserInfo.Me.User.CurrentPetInfo.invId == inInfo.invId;
						}
					}
				}
			}
		}
		
		// The first-item highlight applies only to the item at index 0, and only when the page
		// info enables highlightFirstItem.
		this._highlightFirstAvatar = (this._pageSystemItem.index == 0 && this._pageSystemItem.pageSystemPage.pageSystemInfo.highlightFirstItem == true);
		
		
		var avatarCreateWindow = _pageSystemItem.pageSystemPage.pageSystemInfo.avatarCreateWindow;
		var avatarSwitchARWindow = _pageSystemItem.pageSystemPage.pageSystemInfo.avatarSwitchARWindow;
		var animalSwitchWindow = _pageSystemItem.pageSystemPage.pageSystemInfo.animalSwitchWindow;
		
		// With none of the three windows set, only the fields above change.
		if (avatarCreateWindow != null)
		{
			this.avatarCreateWindow = avatarCreateWindow;
			
			this.SetupAvatarCreate();
		}
		else if (animalSwitchWindow != null)
		{
			this.animalSwitchWindow = animalSwitchWindow;

			// In the animal switch window, Avatar mode goes to SetupAvatarSwitch; other modes
			// compute the pet highlight and go to SetupPetSwitch; nothing is set up when the
			// customizer is missing.
			if (UI_AvatarCustomizer.instance != null)
			{
				if (UI_AvatarCustomizer.instance.CurrentMode == UI_AvatarCustomizer.Mode.Avatar)
				{
					this.SetupAvatarSwitch();
				}
				else
				{
					if (UI_AvatarCustomizer.instance.CurrentMode == UI_AvatarCustomizer.Mode.Avatar)
					{
						if (UI_AvatarViewer.instance.spawnedPetAvatar)
						{
							this._highlightCurrentPet = (UI_AvatarViewer.instance.spawnedPetAvatar.petInfo.invId == inInfo.invId);
						}
					}
					else if (UI_AvatarCustomizer.instance.CurrentMode == UI_AvatarCustomizer.Mode.Pet)
					{
						// With a current pet, the viewer's spawned pet is compared by invId when
						// it exists, otherwise the user's current pet.
						if (UserInfo.Me.User.CurrentPetInfo != null)
						{
							if (UI_AvatarViewer.instance.spawnedPetAvatar == null)
							{
								this._highlightCurrentPet = (UserInfo.Me.User.CurrentPetInfo.invId == inInfo.invId);
							}
							else
							{
								this._highlightCurrentPet = (UI_AvatarViewer.instance.spawnedPetAvatar.petInfo.invId == inInfo.invId);
							}
						}
					}

					this.SetupPetSwitch();
				}
			}
			
			return;
		}
		else if (avatarSwitchARWindow != null)
		{
			this.avatarARWindow = avatarSwitchARWindow;
			
			this.SetupAR();
		}
	}
	
	private void SetupAR()
	{
		// The AR setup hides the price tag, labels with the localized name and shows the current
		// badge; without actor info only the price tag changes.
		SharedUtils.SetActiveUI(this.priceTag.groupPriceTag, false);

		if (this.actorInfo == null)
		{
			return;
		}
		
		this.label.text = this.actorInfo.LocalizedName;
		
		string name = this.label.text;
		
		if (this.isOwned == true)
		{
			name = name + " (" + this.actorInfo.LocalizedName + ")";
		}
		
		SharedUtils.SetActiveUI(this.groupIsCurrent, this.isCurrent);
		
		if (this.isCurrent == true)
		{
			// Current entries get names starting with '0A'; for example, a current, unowned 'Wolf'
			// becomes '0AWolf'.
			this.gameObject.name = "0A" + name;
		}
		else
		{
			this.gameObject.name = name;
		}
		
		SharedSetup();
	}

	private void SetupAvatarCreate()
	{
		SharedUtils.SetActiveUI(this.priceTag.groupPriceTag, true);
		
		if (UserInfo.Me.User != null)
		{
			var userAvatarListRaw = UserInfo.Me.User.AvatarList;
			
			var itemIDs = new List<string>();
			
			// Collects the defIDs of all user avatars that have a definition, duplicates included,
			// so RefreshIsOwned can count copies of this definition.
			for (int i = 0; i < userAvatarListRaw.Count; i++)
			{
				if (userAvatarListRaw[i].def != null)
				{
					itemIDs.Add(userAvatarListRaw[i].def.defID);
				}
			}
			
			this.RefreshIsOwned(itemIDs, this.actorInfo);
		}
		
		StoreManager.SetStoreStatus(this.avatarDef, this.status);
		
		this.SetAvatarName();
		
		this._isUnlocked = this.avatarDef.isUnlocked;
		
		this.SetPriceTag();
			
		// A label of '-1' falls back to the definition's defName before the object name is built
		// from it.
		if (this.label.text == "-1")
		{
			this.label.text = this.avatarDef.defName;
		}
		
		string name = this.label.text;
		
		if (this.isOwned == true)
		{
			name = name + " (" + this.actorInfo.LocalizedName + ")";
		}
		
		// Locked definitions get a 'Z' prefix, so 'Wolf' becomes 'ZWolf'; owned entries first get
		// the localized name appended in parentheses.
		if (this._isUnlocked == true)
		{
			this.gameObject.name = name;
		}
		else
		{
			this.gameObject.name = "Z" + name;
		}
		
		SharedSetup();
	}

	private void SetupAvatarSwitch()
	{
		SharedUtils.SetActiveUI(this.priceTag.groupPriceTag, false);

		if (this.actorInfo == null)
		{
			return;
		}

		// isCurrent is read before actorInfo is replaced by the customizer's copy, so the badge
		// and '0A' prefix reflect the info passed to Setup rather than the copy.
		bool wasCurrent = this.isCurrent;
		this.actorInfo = UI_AvatarCustomizer.instance.CreateAvatarInfoCopy((AvatarInfo)this.actorInfo);

		this.label.text = this.actorInfo.LocalizedName;

		string name = this.label.text;

		if (this.isOwned == true)
		{
			name = name + " (" + this.actorInfo.LocalizedName + ")";
		}

		SharedUtils.SetActiveUI(this.groupIsCurrent, wasCurrent);

		if (wasCurrent == true)
		{
			this.gameObject.name = "0A" + name;
		}
		else
		{
			this.gameObject.name = name;
		}

		SharedSetup();
	}

	private void SetupTreasureHunt()
	{
		SharedUtils.SetActiveUI(this.priceTag.groupPriceTag, false);
		
		if (this.actorInfo == null)
		{
			return;
		}
			
		// Same ownership count as SetupAvatarCreate, but without a price tag or store status, and
		// with the current badge and '0A' prefix instead.
		var userAvatarListRaw = UserInfo.Me.User.AvatarList;
		
		var itemIDs = new List<string>();
		
		for (int i = 0; i < userAvatarListRaw.Count; i++)
		{
			if (userAvatarListRaw[i].def != null)
			{
				itemIDs.Add(userAvatarListRaw[i].def.defID);
			}
		}
		
		this.RefreshIsOwned(itemIDs, this.actorInfo);
		
		this.SetAvatarName();
		
		string name = this.label.text;
		
		if (this.isOwned == true)
		{
			name = name + " (" + this.actorInfo.LocalizedName + ")";
		}
		
		SharedUtils.SetActiveUI(this.groupIsCurrent, this.isCurrent);
		
		if (this.isCurrent == true)
		{
			this.gameObject.name = "0A" + name;
		}
		else
		{
			this.gameObject.name = name;
		}
		
		SharedSetup();
	}

	private void SetupPetSwitch()
	{
		// The pet info is replaced by the customizer's copy first; the price tag and current badge
		// are both hidden, and SharedSetup is skipped when def is not an AvatarDef.
		this.actorInfo = UI_AvatarCustomizer.instance.CreatePetInfoCopy((PetInfo)this.actorInfo);

		SharedUtils.SetActiveUI(this.priceTag.groupPriceTag, false);
		SharedUtils.SetActiveUI(this.groupIsCurrent, false);
		
		this.SetAvatarName();

		string name = this.label.text;

		if (this.isOwned == true)
		{
			name = name + " (" + this.actorInfo.LocalizedName + ")";
		}
		
		if (this.avatarDef == null)
		{
			return;
		}

		SharedSetup();
	}
	
	private void SharedSetup()
	{
		// groupSelected shows for any highlight flag, but only the avatar and first-item
		// highlights start UpdateAvatar; a pet highlight does not.
		SharedUtils.SetActiveUI(this.groupSelected, 
			(
				this._highlightCurrentAvatar == true
				|| this._highlightFirstAvatar == true
				|| this._highlightCurrentPet == true
			)
		);
		
		if (this._highlightCurrentAvatar == true || this._highlightFirstAvatar == true)
		{
			this.UpdateAvatar();
		}
		
		this.SetSapphireGroupOnIfPremium(this.avatarDef);
		
		// SpawnModel runs on GCR.instance rather than on this component, so StopAllCoroutines in
		// MOnDestroy does not stop it.
		GCR.instance.StartCoroutine(this.SpawnModel());
	}

	private void SetSapphireGroupOnIfPremium(AvatarDef inAvatarDef)
	{
		// IsPremium on the passed definition decides whether the sapphire badge is shown.
		bool isSapphireItem = inAvatarDef.IsPremium;

		SharedUtils.SetActiveUI(this.groupIsSapphireItem, isSapphireItem);
	}
	
	public void UpdateAvatar()
	{
		this.StartCoroutine(this.UpdateAvatarRoutine());
	}
	
	/// <summary>
	/// Waits in three steps, for the spawned avatar, its mesh and a finished build, before pushing
	/// actorInfo into the avatar; it runs on this component, so it stops with the component's
	/// coroutines.
	/// </summary>
	private IEnumerator UpdateAvatarRoutine()
	{
		while (this.spawnedAvatar == null)
		{
			yield return null;
		}
		
		while (this.spawnedAvatar.Mesh == null)
		{
			yield return null;
		}
		
		while (this.spawnedAvatar.Mesh.finishedBuilding == false)
		{
			yield return null;
		}

		this.spawnedAvatar.UpdateAvatarInfo(this.actorInfo);
		
		this.Loading(false);
		
		// The create window is told of this button only while the button is shown as selected.
		if (this.groupSelected.activeSelf == true && this.avatarCreateWindow != null)
		{
			this.avatarCreateWindow.UpdateSelectedAvatar(this);
		}

		this.Loading(false);
	}
	
	private IEnumerator SpawnModel()
	{
		// itemReady stays false from here until the model is placed and shown at the end.
		this._pageSystemItem.itemReady = false;

		// Unity's overloaded == reports a destroyed component as null, and that ends this
		// coroutine, since it does not run on this component.
		if (this == null)
		{
			yield break;
		}

		while (this.gameObject.activeInHierarchy == false)
		{
			yield return null;
		}
		
		if (this.spawnedAvatar == null)
		{
			this.Loading(true);

			// No callback is passed; the loop below polls for the mesh and the finished build
			// instead.
			this.spawnedAvatar = AvatarManager.CreateAvatarNow(
				"22119",
				this.actorInfo,
				Vector3.zero,
				Quaternion.identity,
				null
				);

			this.spawnedAvatar.transform.parent = this.avatarParent.transform;

			// Waits for the avatar, its mesh and the finished build.
			while (this.spawnedAvatar == null || this.spawnedAvatar.Mesh == null || this.spawnedAvatar.Mesh.finishedBuilding == false)
			{
				yield return null;
			}

			if (this == null)
			{
				yield break;
			}
			
			// Once built, effects are switched off and the model is posed from its AvatarDef: dais
			// rotation, uiScale on all three axes (1.5 gives (1.5, 1.5, 1.5)), uiPosition and the
			// parent's layer.
			this.spawnedAvatar.transform.SetActiveFXRecursively(false);

			if (this.spawnedAvatar.transform.parent != null)
			{
				if (this.avatarParent != null)
				{
					var ad = this.actorInfo.def as AvatarDef;
					
					this.spawnedAvatar.transform.SetDaisRotation(this.actorInfo.def, true);
					
					this.spawnedAvatar.transform.localScale = new Vector3(ad.uiScale, ad.uiScale, ad.uiScale);
					this.spawnedAvatar.transform.localPosition = ad.uiPosition;

					this.spawnedAvatar.transform.SetLayer(this.avatarParent.gameObject.layer);
					
					GCR.instance.StartCoroutine(
						SharedUtils.AdjustAvatarParticles(this.spawnedAvatar)
					);
				}
			}
				
			this.Loading(false);
		}
		
		// An avatar that is already spawned is only reactivated, not rebuilt.
		if (this.spawnedAvatar != null)
		{
			CoreSharedUtils.SetActive(this.spawnedAvatar.gameObject, true);
		}

		this._pageSystemItem.itemReady = true;
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		
		// Stops this component's coroutines and those on the avatar and its mesh, then destroys
		// the avatar object and clears the reference.
		StopAllCoroutines();
		
		if (this.spawnedAvatar != null)
		{
			this.spawnedAvatar.StopAllCoroutines();
			this.spawnedAvatar.Mesh.StopAllCoroutines();

			Destroy(this.spawnedAvatar.gameObject);
			this.spawnedAvatar = null;
		}
	}
	
	public void ToggleSelected(bool inBool)
	{
		SharedUtils.SetActiveUI(this.groupSelected, inBool);
	}
	
	public void Loading(bool inBool)
	{
		SharedUtils.SetActiveUI(this.groupLoading, inBool);
		
		if (this.button != null)
		{
			this.button.isEnabled = !inBool;
		}
	}
	
	public bool isLoading
	{
		get
		{
			return this.groupLoading.activeSelf;
		}
	}
	
	/// <summary>
	/// Waits for the core to load, then every 2 to 14 whole seconds plays the pick-me animation on
	/// non-pet entries; it is public, so callers start it.
	/// </summary>
	public IEnumerator RandomPickMeAnim()
	{
		while (CoreBase<Core>.Loaded == false)
		{
			yield return null;
		}
		
		while (true)
		{
			yield return new WaitForSeconds(Random.Range(2, 15));
			
			if (this.spawnedAvatar != null && this.spawnedAvatar.Mesh != null && this.avatarDef.isPet == false)
			{
				this.spawnedAvatar.Mesh.PlayAnim("Selection_PickMe", true);
			}
			
			yield return null;
		}
	}
	
	public void BtnClicked_AvatarButton()
	{
		// In AR the avatar is spawned at the current anchor and the AR window closes; then the
		// create window or the animal switch window, if set, handles the click.
		if (UI_Window_AJAR.instance != null)
		{
			UI_Window_AJAR.instance.CurrentAnchor.SpawnAvatar(this.actorInfo);
			
			this.avatarARWindow.Close();
		}
		
		if (this.avatarCreateWindow)
		{
			this.avatarCreateWindow.UpdateSelectedAvatar(this);
		}
		else if (this.animalSwitchWindow)
		{
			// An unselected entry hands its pet or avatar to the switch window according to the
			// customizer mode; clicking the selected entry puts the window in loading and, in Pet
			// mode, removes spawned pets and calls SwitchPet with 0.
			if (this.groupSelected.activeSelf == false)
			{
				if (UI_AvatarCustomizer.instance != null && UI_AvatarCustomizer.instance.CurrentMode == UI_AvatarCustomizer.Mode.Pet)
				{
					this.animalSwitchWindow.SetPet(this.actorInfo.petInfo);
				}
				else if (UI_AvatarCustomizer.instance != null && UI_AvatarCustomizer.instance.CurrentMode == UI_AvatarCustomizer.Mode.Avatar)
				{
					this.animalSwitchWindow.SetAvatar((AvatarInfo)this.actorInfo);
				}
			}
			else
			{
				this.animalSwitchWindow.Loading(true);
				
				if (UI_AvatarCustomizer.instance != null && UI_AvatarCustomizer.instance.CurrentMode == UI_AvatarCustomizer.Mode.Pet)
				{
					UI_AvatarViewer.instance.DestroySpawnedPets();
					
					PetXtHandler.SwitchPet(0);
				}
			}
			
			this.animalSwitchWindow.SetSelected(this);
		}
		
		// The broadcast message depends on whether the actor info carries petInfo.
		if (this.actorInfo.petInfo != null)
		{
			CoreMessageManager.SendMessageOld("onSelectPet", new object[0]);
		}
		else
		{
			CoreMessageManager.SendMessageOld("onSelectAvatar", new object[0]);
		}
	}
	
	private void SetPriceTag()
	{
		PurchasableDef pDef = this.actorInfo.def as PurchasableDef;
		
		// Affordability picks between two colour pairs for the tag background and the price text.
		bool canAfford = UserInfo.Me.CanAfford(pDef);
		
		if (canAfford == true)
		{
			this.priceTag.spriteBG.color = SharedUtils.SetColor(159f,255f,103f);
			this.priceTag.labelprice.color = SharedUtils.SetColor(35f,116f,46f);
		}
		else
		{
			this.priceTag.spriteBG.color = SharedUtils.SetColor(255f,255f,255f);
			this.priceTag.labelprice.color = SharedUtils.SetColor(92f,92f,92f);
		}
			
		// Gems, Sapphires and Tickets use FormatNumber; every other currency shows two decimals,
		// so a cost of 5 becomes '5.00'.
		switch (pDef.CurrencyType)
		{
			case CurrencyType.Gems:
			case CurrencyType.Sapphires:
			case CurrencyType.Tickets:
				this.priceTag.labelprice.text = SharedUtils.FormatNumber(pDef.GetCost());
				break;

			default:
				this.priceTag.labelprice.text = pDef.GetCost().ToString("f2");
				break;
		}
		
		
		SharedUtils.SetCurrencyIcon(pDef.CurrencyType, this.priceTag.spriteCurrencyIcon);
	}
	
	public void BtnClicked_BuyAvatar()
	{
		if (this.avatarCreateWindow)
		{
			this.avatarCreateWindow.BtnClicked_CreateAvatar();
		}
	}
	
	public void BtnClicked_OpenPetInfo()
	{
		UI_Popup_PetAdoption.Open(this.spawnedAvatar.petInfo);
	}

	public void RefreshIsOwned(List<string> userItemIDs, ActorInfo inActorInfo)
	{
		// With NeedsFastPass the owned badge is hidden and _numOwned keeps its previous value.
		if (UserInfo.Me.NeedsFastPass == true)
		{
			SharedUtils.SetActiveUI(this.groupOwned, false);

			return;
		}

		this._numOwned = 0;

		if (inActorInfo.def != null && userItemIDs != null)
		{
			// Duplicates are counted: user defIDs [A, B, A] with this def A give 2, so the badge
			// shows '2'.
			for (int j = 0; j < userItemIDs.Count; j++)
			{
				if (userItemIDs[j] == inActorInfo.def.defID)
				{
					this._numOwned++;
				}
			}
		}

		if (this._numOwned == 0)
		{
			SharedUtils.SetActiveUI(this.groupOwned, false);
		}
		else
		{
			SharedUtils.SetActiveUI(this.groupOwned, true);
			this.labelQuantityOwned.text = this._numOwned.ToString();

			// While the badge is shown, the name label's width and local position are changed.
			this.label.width = 606;
			this.label.transform.localPosition = new Vector3(54.75f, 0);
		}
	}

	public void BtnClicked_IsOwned()
	{
		// The popup text is a localized format string filled with _numOwned from the last
		// RefreshIsOwned.
		AJPWWindowManager.QueuePopupOK(
			string.Format(LocalizationChartData.GetString("28912"),
				this._numOwned.ToString()
				),
			string.Empty);
	}
	
	private void OnPetUpdateName(PetRenameMessage inMessage)
	{
		// Non-pet entries ignore pet renames; a successful rename with the same petInfo invId
		// updates the label and plays the first child TweenRotation forward.
		if (this.avatarDef.isPet == false)
		{
			return;
		}
		
		if (inMessage.Success)
		{
			if (inMessage.PetInfo.invId == this.actorInfo.petInfo.invId)
			{
				this.label.text = inMessage.PetInfo.LocalizedName;

				TweenRotation tr = this.GetComponentInChildren<TweenRotation>();
				if (tr)
				{
					tr.PlayForward();
				}
			}
		}
	}

	private void OnAvatarUpdateName(AvatarRenameMessage inMessage)
	{
		// Works like OnPetUpdateName but for avatars, matching on avatarInfo invId.
		if (this.avatarDef.isPet == true)
		{
			return;
		}

		if (inMessage.Success)
		{
			if (inMessage.AvatarInfo.invId == this.actorInfo.avatarInfo.invId)
			{
				this.label.text = inMessage.AvatarInfo.LocalizedName;

				TweenRotation tr = this.GetComponentInChildren<TweenRotation>();
				if (tr)
				{
					tr.PlayForward();
				}
			}
		}
	}

	private void SetAvatarName()
	{
		// Leaves the label unchanged when there is no actor info.
		if (this.actorInfo != null)
		{
			this.label.text = this.actorInfo.LocalizedName;
		}
	}
}
