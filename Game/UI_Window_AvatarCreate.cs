/*
 * Drives an avatar picker that works in two modes: choosing a starting avatar while creating an
 * account, and buying an extra avatar. The static Open overloads close other windows and load this
 * window from a bundle. Once it loads, they set the mode and the post-purchase destination and
 * start BuildButtons, which fills a page system with one button per eligible avatar definition.
 * Selecting a button waits for its mesh to finish building, then shows the avatar on a rotated
 * dais with a name badge and, outside account creation, a price. Confirming opens a naming window.
 * The chosen name parts then drive either an avatar-add request or a chain of guest account
 * creation, fast pass or login steps, linked by message listeners and a shared ten-second timeout
 * coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniGames.TreasureHunt;
using UnityEngine;

public class UI_Window_AvatarCreate : FENSANOR.NGUI.AJPWWindow
{
	/// <summary>
	/// Holds the current mode plus two object groups; ApplyModeBasedSettings activates the group
	/// matching the mode and deactivates the other.
	/// </summary>
	[System.Serializable]
	public class SelectionMode
	{
		public enum Mode
		{
			AccountCreation,
			Purchase
		}

		public Mode mode;

		public GameObject[] accountCreationOnObjects;

		public GameObject[] purchaseOnObjects;
	}

	[System.Serializable]
	public struct CameraMove
	{
		public Transform transLeft;

		public Transform transCenter;

		public Transform transOut;

		public TweenTransform tween;

		public Camera camera;
	}

	/// <summary>
	/// BtnClicked_CreateAccount_Next creates a fresh one holding the dais avatar's def ID.
	/// OnAvatarNameCreatedRoutine then adds the three name def IDs, before CreateAccount or
	/// DoFastPass send it.
	/// </summary>
	public CreateAccountInfo CreateAccountInfo { get; private set; }

	/// <summary>
	/// Set in MOnEnable and OnOpen, and cleared in MOnDisable, OnClose and MOnDestroy, so it is
	/// null after closing even if the object stays enabled.
	/// </summary>
	public static UI_Window_AvatarCreate instance = null;

	private Camera mainCamera;

	/// <summary>
	/// The avatar currently on the dais. SpawnAvatar either reuses a matching child of avatarParent
	/// or creates a new one; DestroyAvatar only deactivates it and drops the reference.
	/// </summary>
	private ActorBase _spawnedAvatar;

	private string avatarID;

	/// <summary>
	/// The typed Open overloads set only one of these three. OnAvatarBuy checks the level ID first,
	/// then the party, then the treasure hunt, and acts on the first one present.
	/// </summary>
	private string _postBuyLevelDefID;

	private PartyDef _postBuyPartyDef;

	private TreasureHuntDef _postBuyTreasureHuntDef;

	/// <summary>
	/// Def list handed to BuildButtons. When it is null, the builder falls back to
	/// CurrentAvatarList for the mode; otherwise it filters this list against a chart list.
	/// </summary>
	public List<AvatarDef> avatars;

	public UI_PageSystem.PageSystemInfo pageSystemInfo;

	public UILabel labelUserName;

	public GameObject groupUserInfo;

	/// <summary>
	/// Handle of the running Timeout coroutine, which runs on GCR.instance rather than on this
	/// window; CancelTimeout stops it and clears the handle.
	/// </summary>
	private Coroutine _timeout;

	[Header("Create/Play")]
	public bool isOwned;

	public GameObject groupPriceTag;

	public UILabel bundleItemPrice;

	public UISprite spritePriceTagBG;

	public UISprite bundleItemCurrency;

	/// <summary>
	/// Set by UpdateBundleInfo, which only runs outside account creation. In account creation it
	/// stays null, unless an earlier purchase-mode selection set it, so BtnClicked_CreateAvatar
	/// skips the affordability check there.
	/// </summary>
	private AvatarDef _thisAvatarDef;

	public Camera camera3D;

	/// <summary>
	/// Non-null while a build is running; BuildButtons ignores new calls, and their avatar lists,
	/// until the coroutine clears it.
	/// </summary>
	private Coroutine _buildButtonsCoroutine;

	public Transform avatarParent;

	public CameraMove cam;

	public UI_Btn_AvatarSelect buttonPrefab;

	public UITexture selectedSprite;

	public AnimationCurve scaleCurve;

	public GameObject groupLoading;

	public GameObject groupNameBadge;

	public UILabel labelAvatarName;

	public UIButton playButton;

	public UIButton buttonLoginExisting;

	public UIButton buttonBuy;

	public GameObject groupPurchaseCreationUI;

	public bool loggingIn;

	public UIButton purchaseCloseButton;

	public GameObject groupLogIn;

	public SelectionMode selectionMode;

	public GameObject group2DUI;

	public GameObject group3DUI;

	public bool oldCreateAccount;

	public GameObject groupAvatarAvailable;

	public GameObject gorupAvatarNotAvailable;

	/// <summary>
	/// Audio source of the last selection sound; PlayChosen replaces it, and SpawnAvatar stops it
	/// before each new selection.
	/// </summary>
	private CoreAudioSource _currentSelectSound;

	[Header("FromTreasureHunt")]
	public List<AvatarInfo> treasureHuntRequiredAvatarList = new List<AvatarInfo>();

	/// <summary>
	/// True from CreateAccount or DoFastPass until the guest account reply succeeds or its error
	/// popup is closed; OnLoginToCreateAccount returns early while it is set.
	/// </summary>
	private bool _isCreatingAccount;

	public bool _cameFromTreasureHunts;

	/// <summary>
	/// Inventory ID of an avatar just bought, with int.MinValue meaning none. Play and OnAvatarData
	/// compare against it so the default look is applied once, after which Play resets it.
	/// </summary>
	private int _createdAvatarId = int.MinValue;

	[Header("Ebook")]
	public GameObject groupEbook;

	public Transform parentEbook;

	public UILabel labelEbook;

	/// <summary>
	/// Chart-defined avatar list for the mode: the account-creation list or the shop list.
	/// </summary>
	private List<AvatarDef> CurrentAvatarList
	{
		get
		{
			switch (selectionMode.mode)
			{
				case SelectionMode.Mode.AccountCreation:
					return ChartDataObject<AvatarDef, AvatarChartData>.instance.AvatarAccountCreationList;
				case SelectionMode.Mode.Purchase:
					return ChartDataObject<AvatarDef, AvatarChartData>.instance.AvatarAccountShopList;
				default:
					return null;
			}
		}
	}

	/// <summary>
	/// The typed overloads pass a single post-purchase destination and null for the other two.
	/// </summary>
	public static void Open(List<AvatarDef> inAvatars, SelectionMode.Mode inMode, string inLevelDefID)
	{
		Open(inAvatars, inMode, inLevelDefID, null, null);
	}

	public static void Open(List<AvatarDef> inAvatars, SelectionMode.Mode inMode, PartyDef inPartyDef)
	{
		Open(inAvatars, inMode, null, inPartyDef, null);
	}

	public static void Open(List<AvatarDef> inAvatars, SelectionMode.Mode inMode, TreasureHuntDef inTreasureHuntDef)
	{
		Open(inAvatars, inMode, null, null, inTreasureHuntDef);
	}

	/// <summary>
	/// Closes every open window, then loads this one. The load callback finds the instance by name
	/// and sets mode and destinations before ApplyModeBasedSettings and BuildButtons run, since the
	/// mode decides both the visible groups and the fallback avatar list.
	/// </summary>
	public static void Open(List<AvatarDef> inAvatars, SelectionMode.Mode inMode, string inLevelDefID = null, PartyDef inPartyDef = null, TreasureHuntDef inTreasureHuntDef = null)
	{
		Action<FENSANOR.NGUI.AJPWWindow> onWindowLoaded = delegate(FENSANOR.NGUI.AJPWWindow window)
		{
			UI_Window_AvatarCreate avatarCreateWindow = AJPWWindowManager.GetWindow("UI_Window_AvatarCreate") as UI_Window_AvatarCreate;
			avatarCreateWindow.selectionMode.mode = inMode;
			avatarCreateWindow._postBuyLevelDefID = inLevelDefID;
			avatarCreateWindow._postBuyPartyDef = inPartyDef;
			avatarCreateWindow._postBuyTreasureHuntDef = inTreasureHuntDef;
			avatarCreateWindow.ApplyModeBasedSettings();
			avatarCreateWindow.BuildButtons(inAvatars);
		};
		AJPWWindowManager.CloseAll(false);
		GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_AvatarCreate", onWindowLoaded));
	}

	public void OpenLoginWindow()
	{
		GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_Account_Login", OnLoginWindowOpened));
	}

	/// <summary>
	/// Shows only the logged-out group of the login window, then closes this window.
	/// </summary>
	private void OnLoginWindowOpened(FENSANOR.NGUI.AJPWWindow inWindow)
	{
		UI_Window_Account_Login loginWindow = inWindow as UI_Window_Account_Login;
		if (loginWindow != null)
		{
			SharedUtils.SetActiveUI(loginWindow.groupLoggedIn, false);
			SharedUtils.SetActiveUI(loginWindow.groupFirstPlay, false);
			SharedUtils.SetActiveUI(loginWindow.groupLoggedOut, true);
		}
		Close(true);
	}

	/// <summary>
	/// Flags the naming window, if there is one, to randomize again the next time it is enabled.
	/// </summary>
	public override void OnDisable()
	{
		base.OnDisable();
		if (UI_Window_CreateAName.instance != null)
		{
			UI_Window_CreateAName.instance.randomizeOnEnable = true;
		}
	}

	public void DestroyButtons()
	{
		pageSystemInfo.ClearAccessories();
	}

	/// <summary>
	/// Leaves the label's previous text when the user name is null; the HUD label is refreshed
	/// either way.
	/// </summary>
	public void SetUserName()
	{
		if (UserInfo.Me.User.GetUserName(true) != null)
		{
			labelUserName.text = UserInfo.Me.User.GetUserName(true);
		}
		UI_HUD.instance.UpdateUsernameLabel();
	}

	/// <summary>
	/// The loading group and the name badge are mutually exclusive: true shows loading and hides
	/// the badge, and false does the reverse.
	/// </summary>
	public void Loading(bool inBool)
	{
		SharedUtils.SetActiveUI(groupLoading, inBool);
		SharedUtils.SetActiveUI(groupNameBadge, inBool ? false : true);
	}

	/// <summary>
	/// Refreshes the name and rebuilds the buttons with a null list, so the builder uses the mode's
	/// chart list.
	/// </summary>
	public void SetLoggedIn()
	{
		SetUserName();
		BuildButtons();
		TweenLogInOut(true);
		SharedUtils.SetActiveUI(groupNameBadge, true);
	}

	/// <summary>
	/// Hides the dais avatar and clears the page system's accessories.
	/// </summary>
	public void SetLoggedOut()
	{
		DestroyAvatar();
		DestroyButtons();
		TweenLogInOut(false);
		SharedUtils.SetActiveUI(groupNameBadge, false);
	}

	public void TweenLogInOut(bool InBool)
	{
	}

	/// <summary>
	/// Waits for the object cache to load the texture from the image def's bundle. A null result
	/// leaves the texture unchanged; otherwise it is applied and resized to its pixel size.
	/// </summary>
	private IEnumerator SetAvatarBundleIcon(ImageDef inImageDef, UITexture inTexture)
	{
		Texture asset = null;
		string path = inImageDef.bundleID;
		yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject(path, base.gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, delegate(Texture loadedTexture)
		{
			asset = loadedTexture;
		}));
		if (asset != null)
		{
			inTexture.mainTexture = asset;
			inTexture.MakePixelPerfect();
		}
	}

	/// <summary>
	/// Same loading steps as SetAvatarBundleIcon.
	/// </summary>
	private IEnumerator SetBookBundleIcon(ImageDef inImageDef, UITexture inTexture)
	{
		Texture asset = null;
		string path = inImageDef.bundleID;
		yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject(path, base.gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, delegate(Texture loadedTexture)
		{
			asset = loadedTexture;
		}));
		if (asset != null)
		{
			inTexture.mainTexture = asset;
			inTexture.MakePixelPerfect();
		}
	}

	/// <summary>
	/// Waits until the end of the frame, looks the button's def up again by ID and writes the
	/// price. A gems price scales with how many avatars of the dais avatar's def the user already
	/// owns: a cost of 100 with 2 owned shows 100 * (1 + 2) = 300. Sapphire, ticket and other
	/// prices show the base cost.
	/// </summary>
	private IEnumerator UpdateBundleInfo(UI_Btn_AvatarSelect inBtn)
	{
		yield return new WaitForEndOfFrame();
		AvatarDef ad = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(inBtn.avatarDef.defID);
		_thisAvatarDef = ad;
		if (ad != null)
		{
			switch (ad.CurrencyType)
			{
				case CurrencyType.Gems:
				{
					int gemsPrice = ad.GetCost() * (1 + UserInfo.Me.GetNumAvatarsWithDefID(_spawnedAvatar.Mesh.AvatarDefID));
					bundleItemPrice.text = SharedUtils.FormatNumber(gemsPrice);
					break;
				}
				case CurrencyType.Sapphires:
				case CurrencyType.Tickets:
					bundleItemPrice.text = SharedUtils.FormatNumber(ad.GetCost());
					break;
				default:
					bundleItemPrice.text = SharedUtils.FormatNumber(ad.GetCost());
					break;
			}
			SharedUtils.SetCurrencyIcon(ad.CurrencyType, bundleItemCurrency, 50);
			if (_thisAvatarDef != null)
			{
				StoreManager.UpdatePriceTagColor(_thisAvatarDef, spritePriceTagBG, bundleItemPrice, base.gameObject);
			}
		}
	}

	/// <summary>
	/// Only Purchase mode forces the 2D group on and opens the gems currency window, which OnClose
	/// closes again; account creation changes nothing beyond the two object groups.
	/// </summary>
	public void ApplyModeBasedSettings()
	{
		CoreSharedUtils.SetActiveUIGroup(selectionMode.accountCreationOnObjects, selectionMode.mode == SelectionMode.Mode.AccountCreation);
		CoreSharedUtils.SetActiveUIGroup(selectionMode.purchaseOnObjects, selectionMode.mode == SelectionMode.Mode.Purchase);
		switch (selectionMode.mode)
		{
		case SelectionMode.Mode.Purchase:
			CoreSharedUtils.SetActive(group2DUI, true);
			UI_Window_Currency.Open(CurrencyType.Gems, false);
			break;
		}
	}

	/// <summary>
	/// true hides the 2D group and destroys the page system; false shows the group and rebuilds
	/// from avatars only when inBuildButtons is set.
	/// </summary>
	public void HideUI(bool inBool, bool inBuildButtons = false)
	{
		SharedUtils.SetActiveUI(group2DUI, !inBool);
		if (inBool)
		{
			ClearButtons();
		}
		else if (inBuildButtons)
		{
			BuildButtons(avatars);
		}
	}

	/// <summary>
	/// Clears every button's selection before the routine marks the new one, so only one button
	/// appears selected.
	/// </summary>
	public void UpdateSelectedAvatar(UI_Btn_AvatarSelect inButton)
	{
		DeselectAll();
		StartCoroutine(UpdateSelectedAvatarRoutine(inButton));
	}

	/// <summary>
	/// Hides any ebook content first. Price info is only fetched outside account creation mode, so
	/// the price tag is not updated while creating an account.
	/// </summary>
	private IEnumerator UpdateSelectedAvatarRoutine(UI_Btn_AvatarSelect inButton)
	{
		HideEBook();
		if (inButton != null)
		{
			inButton.ToggleSelected(true);
			if (inButton.isLoading)
			{
				Loading(true);
			}
			// Polls once per frame with no limit; if the button never gets a fully built avatar,
			// OnAvatarSelected is never reached.
			while (inButton.spawnedAvatar == null || !inButton.spawnedAvatar.Mesh.finishedBuilding)
			{
				yield return null;
			}
			OnAvatarSelected(inButton.spawnedAvatar, inButton);
			if (selectionMode.mode != SelectionMode.Mode.AccountCreation)
			{
				StartCoroutine(UpdateBundleInfo(inButton));
			}
		}
	}

	private void HideEBook()
	{
		SharedUtils.SetActiveUI(groupEbook, false);
		SharedUtils.DestroyChildren(parentEbook);
	}

	private void DeselectAll()
	{
		pageSystemInfo.DeselectAll();
	}

	/// <summary>
	/// Waits for the mesh to build. A null mesh, or one destroyed while waiting, ends the routine
	/// without playing; otherwise it plays the chosen animation and swaps the selection sound for
	/// the one mapped to the dais avatar def's bundle.
	/// </summary>
	private IEnumerator PlayChosen(ActorMesh inActor)
	{
		while (inActor != null && !inActor.finishedBuilding)
		{
			yield return null;
		}
		if (!(inActor == null))
		{
			inActor.PlayAnim("Selection_Chosen", true);
			CoreAudioManager.StopSound(_currentSelectSound);
			AvatarDef avatarDef = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(_spawnedAvatar.info.defID);
			_currentSelectSound = AJPWAudioManager.instance.avatarSelectSoundMapping.GetAudioSource(avatarDef.bundleID);
			CoreAudioManager.PlayUISound(_currentSelectSound);
		}
	}

	/// <summary>
	/// Plays whichever avatar is on the dais.
	/// </summary>
	public void BtnClicked_Play()
	{
		Play(_spawnedAvatar.info as AvatarInfo);
	}

	/// <summary>
	/// Asks for confirmation; OnConfirmLogOut acts only on the yes button.
	/// </summary>
	public void BtnClicked_Switch()
	{
		string title = LocalizationChartData.GetString("17697");
		string localizedOkBtn = LocalizationChartData.GetString("17520");
		string localizedCancelBtn = LocalizationChartData.GetString("2561");
		AJPWWindowManager.QueuePopupYesNo(title, string.Empty, OnConfirmLogOut, localizedOkBtn, localizedCancelBtn);
	}

	/// <summary>
	/// Purchase mode first checks for inventory room and shows the user's avatar limit if there is
	/// none. Then, when a def is selected and the user's avatar list exists, a price the user
	/// cannot afford shows a shortfall popup and stops. In every other case the naming window
	/// opens, and OnCreateNameDownloaded carries the flow on.
	/// </summary>
	public void BtnClicked_CreateAvatar()
	{
		if (selectionMode.mode == SelectionMode.Mode.Purchase && !UserInfo.Me.CanFitInInventory(_thisAvatarDef))
		{
			string messageFormat = LocalizationChartData.GetString("20927");
			string title = LocalizationChartData.GetString("17386");
			string message = string.Format(messageFormat, UserInfo.Me.MaxAvatars);
			AJPWWindowManager.QueuePopupOK(message, title, null, null);
			return;
		}
		else if (_thisAvatarDef != null && UserInfo.Me.User != null && UserInfo.Me.User.AvatarList != null)
		{
			bool canAfford = UserInfo.Me.CanAfford(_thisAvatarDef);
			string messageFormat = LocalizationChartData.GetString("17393");
			string title = string.Empty;
			if (!canAfford)
			{
				// The shortfall mirrors the price from UpdateBundleInfo. With a gems cost of 50, 1
				// owned and 60 gems held, it is (1 + 1) * 50 - 60 = 40. Any other currency type
				// leaves it at 0 and the title empty.
				int amountShort = 0;
				int numAvatarsWithDefID = UserInfo.Me.GetNumAvatarsWithDefID(_thisAvatarDef.defID);
				switch (_thisAvatarDef.CurrencyType)
				{
				case CurrencyType.Gems:
					amountShort = (1 + numAvatarsWithDefID) * _thisAvatarDef.GetCost() - UserInfo.Me.Gems;
					title = LocalizationChartData.GetString("26500");
					break;
				case CurrencyType.Sapphires:
					amountShort = _thisAvatarDef.GetCost() - UserInfo.Me.Sapphires;
					title = LocalizationChartData.GetString("28960");
					break;
				case CurrencyType.Tickets:
					amountShort = _thisAvatarDef.GetCost() - UserInfo.Me.Tickets;
					title = LocalizationChartData.GetString("38738");
					break;
				}
				string message = string.Format(messageFormat, LocalizationChartData.GetString(_thisAvatarDef.localizedNameID), SharedUtils.FormatNumber(amountShort), _thisAvatarDef.CurrencyType.ToString());
				// Guests short of a non-sapphire currency get the account upsell instead of the
				// purchase popup. Sapphire shortfalls get the sapphire popup, or a plain OK popup
				// when the window came from treasure hunts.
				if (_thisAvatarDef.CurrencyType != CurrencyType.Sapphires)
				{
					if (UserInfo.Me.IsGuest)
					{
						UI_Window_Upsell.Open(UI_Window_Upsell.ETYPE.CREATEACCOUNT, UI_Window_Upsell.ECreateAccountFocus.GENERAL);
					}
					else
					{
						AJPWWindowManager.QueuePopupNeedGems(message, title);
					}
				}
				else if (!_cameFromTreasureHunts)
				{
					AJPWWindowManager.QueuePopupNeedSapphires(message, title, null, null);
				}
				else
				{
					AJPWWindowManager.QueuePopupOK(message, title, null, null);
				}
				return;
			}
		}
		// Shows loading until the naming window arrives; OnCreateNameDownloaded clears it, but
		// only when the loaded window has the expected type.
		AJPWWindowManager.OpenWindow<UI_Window_CreateAName>("UI_Window_CreateAName", OnCreateNameDownloaded);
		Loading(true);
		TweenLogInOut(false);
	}

	/// <summary>
	/// Subscribes to the name event; OnAvatarNameCreatedRoutine unsubscribes again, so each
	/// subscription handles one name choice.
	/// </summary>
	private void OnCreateNameDownloaded(FENSANOR.NGUI.AJPWWindow inWindow)
	{
		UI_Window_CreateAName createANameWindow = inWindow as UI_Window_CreateAName;
		if (createANameWindow != null)
		{
			createANameWindow.OnNameSelected += OnAvatarNameCreated;
			Loading(false);
		}
	}

	/// <summary>
	/// Starts a new CreateAccountInfo from the dais avatar's def, so an avatar must already be
	/// spawned; it also ends the timed analytics event for this step.
	/// </summary>
	public void BtnClicked_CreateAccount_Next()
	{
		CreateAccountInfo = new CreateAccountInfo();
		CreateAccountInfo.avDefID = _spawnedAvatar.Mesh.AvatarDef.defID;
		if (SingletonManagerBase<AnalyticsManager>.instance != null)
		{
			AnalyticsDef analyticsDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17465");
			SingletonManagerBase<AnalyticsManager>.instance.AJEventTimedEnd(analyticsDef, "avatar selection");
		}
		BtnClicked_CreateAvatar();
	}

	public void BtnClicked_CreateAccount_CreateAccount()
	{
		TweenLogInOut(true);
	}

	/// <summary>
	/// Opens the login window, which closes this one once it loads, forces account creation mode
	/// and disconnects.
	/// </summary>
	public void BtnClicked_CreateAccount_LogIntoExistingAccount()
	{
		OpenLoginWindow();
		selectionMode.mode = SelectionMode.Mode.AccountCreation;
		ApplyModeBasedSettings();
		NetworkManager.Disconnect(DisconnectReason.Manual);
	}

	/// <summary>
	/// Ignored while loading. In account creation it goes to login; in other modes it closes the
	/// window unless the user still needs a fast pass.
	/// </summary>
	protected override void OnBackButton()
	{
		if (!groupLoading.activeSelf)
		{
			if (selectionMode.mode == SelectionMode.Mode.AccountCreation)
			{
				BtnClicked_CreateAccount_LogIntoExistingAccount();
			}
			else if (!UserInfo.Me.NeedsFastPass)
			{
				Close();
			}
		}
	}

	/// <summary>
	/// Clears the local user info when offline, then switches to account creation and rebuilds from
	/// the creation list.
	/// </summary>
	public void SetCreateAccountMode()
	{
		if (!NetworkManager.IsConnected)
		{
			UserInfo.Clear();
		}
		selectionMode.mode = SelectionMode.Mode.AccountCreation;
		ApplyModeBasedSettings();
		BuildButtons();
		TweenLogInOut(true);
	}

	/// <summary>
	/// Reapplies the dais avatar's own info to it.
	/// </summary>
	public void OnSelectedAvatarUpdated(UI_Btn_AvatarSelect inButton)
	{
		_spawnedAvatar.UpdateAvatarInfo(_spawnedAvatar.info, null);
	}

	private void SwitchAvatar(AvatarInfo avInfo)
	{
		AvatarXtHandler.RequestSwitchAvatar(avInfo.invId);
	}

	/// <summary>
	/// Turns the dais to 150 degrees, then reuses an existing child of avatarParent whose def
	/// matches the requested one and reactivates it. Only when none matches does it create a new
	/// avatar, parented to the dais with the dais layer, zero position, unit scale and the def's
	/// dais rotation. Either way the badge shows the avatar's localized name and the chosen
	/// animation plays.
	/// </summary>
	private void SpawnAvatar(ActorBase inAvatar)
	{
		Quaternion daisRotation = Quaternion.identity;
		daisRotation.eulerAngles = new Vector3(0f, 150f, 0f);
		avatarParent.transform.rotation = daisRotation;
		bool needsNewAvatar = true;
		for (int i = 0; i < avatarParent.childCount; i++)
		{
			ActorMesh childMesh = avatarParent.GetChild(i).GetComponent<ActorMesh>();
			// Each child is expected to carry an ActorMesh; the first child with a matching def ID
			// wins and the search stops there.
			if (!(childMesh.AvatarDef.defID != inAvatar.info.defID))
			{
				_spawnedAvatar = childMesh.gameObject.GetComponent<ActorBase>();
				if (_spawnedAvatar != null && _spawnedAvatar.gameObject != null)
				{
					CoreSharedUtils.SetActive(_spawnedAvatar.gameObject, true);
					StartCoroutine(PlayChosen(_spawnedAvatar.Mesh));
					needsNewAvatar = false;
				}
				break;
			}
		}
		CoreAudioManager.StopSound(_currentSelectSound);
		if (needsNewAvatar)
		{
			_spawnedAvatar = AvatarManager.CreateAvatarNow("22119", inAvatar.info, Vector3.zero, Quaternion.identity, delegate(ActorInfo actorInfo)
			{
			});
			_spawnedAvatar.transform.SetLayer(avatarParent.gameObject.layer);
			_spawnedAvatar.transform.parent = avatarParent;
			_spawnedAvatar.transform.localPosition = CoreSharedUtils.Zero;
			Vector3 eulers = new Vector3(0f, inAvatar.avatarInfo.Def.uiDaisRotation, 0f);
			_spawnedAvatar.transform.localRotation = Quaternion.Euler(eulers);
			_spawnedAvatar.transform.localScale = CoreSharedUtils.One;
		}
		SharedUtils.SetActiveUI(groupNameBadge, true);
		labelAvatarName.text = _spawnedAvatar.info.LocalizedName;
		// Clears the previous sound so PlayChosen starts with no current sound.
		if (_currentSelectSound != null)
		{
			_currentSelectSound.Stop();
			_currentSelectSound = null;
		}
		StartCoroutine(PlayChosen(_spawnedAvatar.Mesh));
	}

	/// <summary>
	/// Only deactivates the avatar. Its object stays under avatarParent, which lets SpawnAvatar
	/// reuse it later; MOnDisable destroys those children.
	/// </summary>
	public void DestroyAvatar()
	{
		if (_spawnedAvatar != null)
		{
			CoreSharedUtils.SetActive(_spawnedAvatar.gameObject, false);
			_spawnedAvatar = null;
		}
	}

	/// <summary>
	/// Ignores calls while a build is running, along with their list. The coroutine runs on
	/// GCR.instance, so it keeps going while this window's object is inactive.
	/// </summary>
	public void BuildButtons(List<AvatarDef> inAvatars = null)
	{
		if (_buildButtonsCoroutine == null)
		{
			avatars = inAvatars;
			_buildButtonsCoroutine = GCR.instance.StartCoroutine(BuildButtonsCoroutine());
		}
	}

	private IEnumerator BuildButtonsCoroutine()
	{
		// When the window is inactive in the hierarchy, this waits a single frame before going on;
		// it does not wait until the window is active.
		if (!base.gameObject.activeInHierarchy)
		{
			yield return null;
		}
		// Destroys the old page system and waits a frame before the new one is created.
		ClearButtons();
		yield return null;
		labelAvatarName.text = string.Empty;
		List<AvatarInfo> avInfos = new List<AvatarInfo>();
		// A null avatars list means use the mode's chart list; defs that are null or not available
		// to buy are skipped.
		if (avatars == null)
		{
			for (int j = 0; j < CurrentAvatarList.Count; j++)
			{
				AvatarDef avatarDef = CurrentAvatarList[j];
				if (avatarDef == null || !avatarDef.IsAvailableToBuy)
				{
					continue;
				}
				AvatarInfo avatarInfo = AvatarInfo.CreateDefault(avatarDef);
				if (avatarInfo != null)
				{
					avatarInfo.LocalizedName = LocalizationChartData.GetString(avatarDef.localizedNameID);
					// The localization lookup returning "-1" is treated as a missing string, and
					// the def name is used instead.
					if (avatarInfo.LocalizedName == "-1")
					{
						avatarInfo.LocalizedName = avatarDef.defName;
					}
					avatarInfo.defID = avatarDef.defID;
					avInfos.Add(avatarInfo);
				}
			}
		}
		else
		{
			// A passed list is further limited to the defs referenced by this chart list.
			ListDef chartAvatarList = ChartDataObject<ListDef, ListChartData>.GetDefWithDefID("18723");
			for (int k = 0; k < avatars.Count; k++)
			{
				AvatarDef avatarDef = avatars[k];
				if (avatarDef == null || !avatarDef.IsAvailableToBuy || !chartAvatarList.refs.Contains(avatarDef.defID))
				{
					continue;
				}
				AvatarInfo avatarInfo = AvatarInfo.CreateDefault(avatarDef);
				if (avatarInfo != null)
				{
					avatarInfo.LocalizedName = LocalizationChartData.GetString(avatarDef.localizedNameID);
					if (avatarInfo.LocalizedName == "-1")
					{
						avatarInfo.LocalizedName = avatarDef.defName;
					}
					avatarInfo.defID = avatarDef.defID;
					avInfos.Add(avatarInfo);
				}
			}
		}
		// If nothing passed the filters, no page system is created and the build ends here.
		if (avInfos.Count > 0)
		{
			UI_PageSystem.PageSystemInfo.CreatePageSystem(pageSystemInfo, avInfos, buttonPrefab.gameObject);
		}
		else
		{
			_buildButtonsCoroutine = null;
			yield break;
		}
		// Waits for the page system to initialise and clone before updating its avatar; only then
		// is the build handle cleared, which allows the next BuildButtons call.
		while (!pageSystemInfo.initialized)
		{
			yield return null;
		}
		while (pageSystemInfo.pageSystemCloned == null)
		{
			yield return null;
		}
		pageSystemInfo.UpdateAvatar();
		_buildButtonsCoroutine = null;
	}

	private void ClearButtons()
	{
		pageSystemInfo.ForceDestroy();
	}

	/// <summary>
	/// Hides the previous dais avatar before SpawnAvatar, then shows the available group in every
	/// mode.
	/// </summary>
	private void OnAvatarSelected(ActorBase inAvatar, UI_Btn_AvatarSelect inButton)
	{
		DestroyAvatar();
		SpawnAvatar(inAvatar);
		if (selectionMode.mode == SelectionMode.Mode.Purchase)
		{
			SharedUtils.SetActiveUI(groupAvatarAvailable, true);
			SharedUtils.SetActiveUI(gorupAvatarNotAvailable, false);
		}
		else
		{
			SharedUtils.SetActiveUI(groupAvatarAvailable, true);
			SharedUtils.SetActiveUI(gorupAvatarNotAvailable, false);
		}
	}

	/// <summary>
	/// Outside the main menu, choosing the already current avatar just closes the window. Otherwise
	/// the viewer's player is destroyed, and from the main menu the window closes and a tutorial
	/// room join is requested. A freshly bought avatar, with invId equal to _createdAvatarId, gets
	/// its def's default look sent through a paint request once, and the marker resets to
	/// int.MinValue.
	/// </summary>
	private void Play(AvatarInfo avInfo)
	{
		if (SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.levelType != ELevelType.MAIN_MENU && avInfo == UserInfo.Me.User.CurrentAvInfo)
		{
			Close();
			return;
		}
		UI_AvatarViewer.instance.DestroyPlayer();
		if (SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.levelType == ELevelType.MAIN_MENU)
		{
			Close();
			RoomXtHandler.RequestRoomJoinTutorial();
		}
		if (avInfo.invId == _createdAvatarId)
		{
			AvatarDef avatarDef = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(avInfo.defID);
			if (avatarDef != null)
			{
				avInfo.DefaultLook(avatarDef);
				AvatarXtHandler.RequestPaint();
			}
			_createdAvatarId = int.MinValue;
		}
		if (UI_HUD.instance != null)
		{
			UI_HUD.instance.UpdateUsernameLabel();
		}
	}

	private void OnLoadScreenFirstTime()
	{
	}

	/// <summary>
	/// Looks up a fixed level def and requests to join its room.
	/// </summary>
	private void OnLoadScreen()
	{
		LevelDef levelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID("1446");
		RoomXtHandler.RequestJoinRoom(levelDef, false);
	}

	/// <summary>
	/// Only the yes button logs out. From the main menu the login window opens next; elsewhere the
	/// window closes and the player is teleported to a fixed level by its def name.
	/// </summary>
	private void OnConfirmLogOut(string inButton)
	{
		if (!(inButton == "btn_yes"))
		{
			return;
		}
		NetworkManager.Logout(false);
		if (SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.levelType == ELevelType.MAIN_MENU)
		{
			OpenLoginWindow();
			return;
		}
		Close();
		SingletonManagerBase<RoomManager>.instance.TeleportToLevel(ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID("1470").defName, false, true);
	}

	/// <summary>
	/// Closes first whatever the outcome. On success it keeps the new avatar's inventory ID so Play
	/// can apply the default look, switches to the avatar and enters the first post-buy destination
	/// that is set. On failure it shows an error popup whose close handler also closes any naming
	/// window.
	/// </summary>
	private void OnAvatarBuy(AvatarBuyMessage inMessage)
	{
		Close();
		if (inMessage.Success)
		{
			_createdAvatarId = inMessage.AvatarInfo.invId;
			SingletonManagerBase<AvatarManager>.instance.AvatarSwitch(inMessage.AvatarInfo);
			if (!string.IsNullOrEmpty(_postBuyLevelDefID))
			{
				Avatar_Local.instance.Mover.State = ActorMoverState.WorldExitTransitionNoSync;
				StartCoroutine(SingletonManagerBase<RoomManager>.instance.LoadLevel(_postBuyLevelDefID));
			}
			else if (_postBuyPartyDef != null)
			{
				SingletonManagerBase<RoomManager>.instance.LoadPartyLevel(_postBuyPartyDef.defID, false);
			}
			else if (_postBuyTreasureHuntDef != null)
			{
				// The treasure hunt starts through whatever manager is found in the scene; with
				// none found, nothing happens.
				TreasureHunts_UI_Manager treasureHuntsManager = UnityEngine.Object.FindObjectOfType<TreasureHunts_UI_Manager>();
				if (treasureHuntsManager != null)
				{
					treasureHuntsManager.HandleBtnClicked_StartHunt(_postBuyTreasureHuntDef);
				}
			}
		}
		else
		{
			AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("17638"), LocalizationChartData.GetString("17637"), OnErrorPopupClosed);
		}
	}

	private void OnAvatarNameCreated(string inGeneratedName, string inNameDefID1, string inNameDefID2, string inNameDefID3)
	{
		StartCoroutine(OnAvatarNameCreatedRoutine(inGeneratedName, inNameDefID1, inNameDefID2, inNameDefID3));
	}

	/// <summary>
	/// Waits until an avatar is on the dais, then unsubscribes from the naming window so later name
	/// events are not handled twice. Purchase mode sends an avatar-add request, whose reply arrives
	/// in OnAvatarBuy. Account creation stores the name def IDs, then uses the old register window,
	/// a fast pass or a direct account creation when already logged in, or a login first when
	/// neither logged in nor logging in.
	/// </summary>
	private IEnumerator OnAvatarNameCreatedRoutine(string inGeneratedName, string inNameDefID1, string inNameDefID2, string inNameDefID3)
	{
		while (_spawnedAvatar == null)
		{
			yield return null;
		}
		UI_Window_CreateAName createANameWindow = AJPWWindowManager.GetWindow("UI_Window_CreateAName") as UI_Window_CreateAName;
		if ((bool)createANameWindow)
		{
			createANameWindow.OnNameSelected -= OnAvatarNameCreated;
		}
		if (SingletonManagerBase<AnalyticsManager>.instance != null)
		{
			AnalyticsDef analyticsDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17465");
			SingletonManagerBase<AnalyticsManager>.instance.AJEventTimedEnd(analyticsDef, "avatar name created");
		}
		switch (selectionMode.mode)
		{
		case SelectionMode.Mode.Purchase:
			AvatarXtHandler.RequestAvatarAdd(_spawnedAvatar.Mesh.AvatarDef.defID, inNameDefID1, inNameDefID2, inNameDefID3);
			break;
		case SelectionMode.Mode.AccountCreation:
			CreateAccountInfo.avNameDefID1 = inNameDefID1;
			CreateAccountInfo.avNameDefID2 = inNameDefID2;
			CreateAccountInfo.avNameDefID3 = inNameDefID3;
			Loading(true);
			if (oldCreateAccount)
			{
				AJPWWindowManager.OpenWindow<UI_Window_Account_Register>("UI_Window_Account_Register");
			}
			else if (NetworkManager.IsLoggedIn)
			{
				if (UserInfo.Me.NeedsFastPass)
				{
					DoFastPass();
				}
				else
				{
					CreateAccount();
				}
			}
			else if (!NetworkManager.IsLoggingIn)
			{
				// Both listeners are registered before the login call so that neither reply is
				// missed; unless a handler cancels it, the timeout reports a connection error
				// after ten seconds.
				CoreMessageManager.AddListener("Network.OnSfsLogin", OnLoginToCreateAccount);
				CoreMessageManager.AddListener("OnLogin", OnLogin);
				NetworkManager.LoginToCreateAccount();
				_timeout = GCR.instance.StartCoroutine(Timeout());
			}
			break;
		}
	}

	/// <summary>
	/// Refuses while the whole seconds since the last maintenance mode are within a
	/// chart-configured limit, and shows a popup instead. With a limit of 300 and maintenance 120
	/// seconds ago, 120 &lt;= 300 blocks the request.
	/// </summary>
	private void CreateAccount()
	{
		if ((int)(DateTime.Now - SingletonManagerBase<NetworkManager>.instance.LastMaintenanceMode).TotalSeconds <= GlobalChartData.GetIntWithDefID("20352"))
		{
			AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("32967"), string.Empty);
			return;
		}
		Loading(true);
		// These flags make OnLoginToCreateAccount ignore further login replies while the request
		// is pending.
		_isCreatingAccount = true;
		loggingIn = true;
		// The listener is removed again in OnGuestAccountCreated.
		CoreMessageManager.AddListener<CreateGuestAccountMessage>("Network.lcg", OnGuestAccountCreated);
		AccountXtHandler.RequestCreateGuestAccount(CreateAccountInfo);
	}

	/// <summary>
	/// Sends the stored def ID and three name IDs; the reply arrives in OnAvatarFastPass. No
	/// maintenance-time check applies on this path.
	/// </summary>
	private void DoFastPass()
	{
		Loading(true);
		_isCreatingAccount = true;
		loggingIn = true;
		CoreMessageManager.AddListener<AvatarFastPassMessage>("Network.afp", OnAvatarFastPass);
		AvatarXtHandler.RequestAvatarFastPass(CreateAccountInfo.avDefID, CreateAccountInfo.avNameDefID1, CreateAccountInfo.avNameDefID2, CreateAccountInfo.avNameDefID3);
	}

	/// <summary>
	/// Shared error exit: leaves the load screen, hides loading, shows the 2D UI again without
	/// rebuilding buttons, and queues a popup with the localized text and an optional close
	/// callback.
	/// </summary>
	private void ErrorLoading(string inErrorLocDefId, Action<string> inCallback = null)
	{
		CoreLoadingManager.FadeOutFromLoadScreen();
		Loading(false);
		HideUI(false);
		AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString(inErrorLocDefId), string.Empty, inCallback);
	}

	/// <summary>
	/// Returns early, keeping its listener, while an account creation is pending. Otherwise it
	/// unsubscribes, swaps the login timeout for a fresh one covering the creation request and
	/// creates the account; a failed login ends with a generic error.
	/// </summary>
	private void OnLoginToCreateAccount(Message inMessage)
	{
		if (_isCreatingAccount)
		{
			return;
		}
		bool success = inMessage.GetParam<bool>("success");
		CoreMessageManager.RemoveListener("Network.OnSfsLogin", OnLoginToCreateAccount);
		CancelTimeout();
		if (success)
		{
			_timeout = GCR.instance.StartCoroutine(Timeout());
			CreateAccount();
		}
		else
		{
			ErrorLoading("32961");
		}
	}

	/// <summary>
	/// Unsubscribes on the first reply. On success it saves the credentials and waits for the local
	/// avatar's data in OnAvatarData; each listed failure status maps to its own localized error,
	/// and any other status to a generic one.
	/// </summary>
	private void OnLogin(Message inMessage)
	{
		LoginStatus status = inMessage.GetParam<LoginStatus>("status");
		CoreMessageManager.RemoveListener("OnLogin", OnLogin);
		CancelTimeout();
		if (status == LoginStatus.Success)
		{
			NetworkManager.SaveLoginInfo();
			CoreMessageManager.AddListener<AvatarDataMessage>("Network.ad", OnAvatarData);
			return;
		}
		string errorLocDefId = null;
		switch (status)
		{
			case LoginStatus.Error_UserNameInvalid:
				errorLocDefId = "32957";
				break;
			case LoginStatus.Error_PasswordInvalid:
				errorLocDefId = "32959";
				break;
			case LoginStatus.Error_InUse:
				errorLocDefId = "32960";
				break;
			case LoginStatus.Error_AccountMaintenance:
				errorLocDefId = "32966";
				break;
			case LoginStatus.Error_Suspended:
				errorLocDefId = "32936";
				break;
			case LoginStatus.Error_Connection:
				errorLocDefId = "32958";
				break;
			case LoginStatus.Error_ServerMaintenance:
				errorLocDefId = "32967";
				break;
			default:
				errorLocDefId = "32961";
				break;
		}
		SharedUtils.SetActiveUI(groupLoading, false);
		ErrorLoading(errorLocDefId);
	}

	/// <summary>
	/// If CancelTimeout has not run within ten seconds, fades out the load screen, drops the
	/// login-to-create listener and shows a connection error.
	/// </summary>
	private IEnumerator Timeout()
	{
		yield return new WaitForSeconds(10f);
		CoreLoadingManager.FadeOutFromLoadScreen();
		CoreMessageManager.RemoveListener("Network.OnSfsLogin", OnLoginToCreateAccount);
		ErrorLoading("32958");
	}

	/// <summary>
	/// Stops the coroutine on GCR.instance, where every Timeout is started; it does nothing when no
	/// timeout is running.
	/// </summary>
	public void CancelTimeout()
	{
		if (_timeout != null)
		{
			GCR.instance.StopCoroutine(_timeout);
			_timeout = null;
		}
	}

	/// <summary>
	/// Any status at or above Success counts as success, by enum order. Success saves the new
	/// username and token and starts a fresh login with them. A failure keeps _isCreatingAccount
	/// set until the error popup is closed, so late login replies stay ignored until then.
	/// </summary>
	private void OnGuestAccountCreated(CreateGuestAccountMessage inMessage)
	{
		CancelTimeout();
		CoreMessageManager.RemoveListener<CreateGuestAccountMessage>("Network.lcg", OnGuestAccountCreated);
		if (inMessage.Status >= CreateGuestAccountStatus.Success)
		{
			Loading(false);
			_isCreatingAccount = false;
			AnalyticsDef analyticsDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17465");
			SingletonManagerBase<AnalyticsManager>.instance.AJEventTimedEnd(analyticsDef, "account creation server response");
			NetworkManager.SetAndSaveLoginInfo(inMessage.Username, inMessage.AuthToken);
			GCR.instance.StartCoroutine(LoginAfterCreation(inMessage.Username, inMessage.AuthToken));
			return;
		}
		string errorLocDefId = null;
		switch (inMessage.Status)
		{
			case CreateGuestAccountStatus.LoginZoneFull:
				errorLocDefId = "17094";
				break;
			case CreateGuestAccountStatus.ServerError:
				errorLocDefId = "3579";
				break;
			case CreateGuestAccountStatus.ClientMismatch:
				errorLocDefId = "21017";
				break;
			default:
				errorLocDefId = "3579";
				break;
		}
		ErrorLoading(errorLocDefId, delegate
		{
			Loading(false);
			_isCreatingAccount = false;
		});
	}

	/// <summary>
	/// On success it updates the current avatar in place: the chosen def, a name joined from the
	/// three name IDs with "|" (a, b, c gives "a|b|c") and the def's default look. It then saves
	/// the login info and plays that avatar.
	/// </summary>
	private void OnAvatarFastPass(AvatarFastPassMessage inMessage)
	{
		CancelTimeout();
		if (inMessage.Success)
		{
			AvatarInfo currentAvInfo = UserInfo.Me.User.CurrentAvInfo;
			currentAvInfo.defID = CreateAccountInfo.avDefID;
			currentAvInfo.LocalizedName = CreateAccountInfo.avNameDefID1 + "|" + CreateAccountInfo.avNameDefID2 + "|" + CreateAccountInfo.avNameDefID3;
			currentAvInfo.DefaultLook(ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(currentAvInfo.defID));
			NetworkManager.SaveLoginInfo();
			Play(currentAvInfo);
		}
		else
		{
			ErrorLoading("2672");
		}
	}

	/// <summary>
	/// Disconnects, waits one second, then starts a new timeout and logs in with the returned
	/// token; success continues through OnLogin.
	/// </summary>
	private IEnumerator LoginAfterCreation(string inUserName, string inToken)
	{
		NetworkManager.Disconnect(DisconnectReason.Manual);
		Loading(true);
		yield return new WaitForSeconds(1f);
		_timeout = GCR.instance.StartCoroutine(Timeout());
		NetworkManager.LoginWithGameAuthToken(inUserName, inToken, ServerMode.RealServer);
	}

	/// <summary>
	/// Resubscribes to the naming window's event for another name choice; the window must be open,
	/// because the lookup result is used without a null check.
	/// </summary>
	public void RecreateAvatarName()
	{
		UI_Window_CreateAName createANameWindow = AJPWWindowManager.GetWindow("UI_Window_CreateAName") as UI_Window_CreateAName;
		createANameWindow.OnNameSelected += OnAvatarNameCreated;
	}

	/// <summary>
	/// After a failed purchase, closes the naming window if it is still present.
	/// </summary>
	private void OnErrorPopupClosed(string button)
	{
		UI_Window_CreateAName createANameWindow = AJPWWindowManager.GetWindow("UI_Window_CreateAName") as UI_Window_CreateAName;
		if ((bool)createANameWindow)
		{
			createANameWindow.Close();
			TweenLogInOut(true);
		}
	}

	/// <summary>
	/// While enabled, currency updates refresh the price tag colour.
	/// </summary>
	public override void MOnEnable()
	{
		base.MOnEnable();
		instance = this;
		CoreMessageManager.AddListener("OnCurrencyUpdate", OnCurrencyUpdate);
	}

	/// <summary>
	/// Destroys every dais child that has an ActorMesh, including ones DestroyAvatar only hid, and
	/// tears down the page system. Destroy takes effect at the end of the frame, so childCount does
	/// not change during the loop.
	/// </summary>
	public override void MOnDisable()
	{
		base.MOnDisable();
		instance = null;
		CoreMessageManager.RemoveListener("OnCurrencyUpdate", OnCurrencyUpdate);
		for (int i = 0; i < avatarParent.childCount; i++)
		{
			ActorMesh childMesh = avatarParent.GetChild(i).GetComponent<ActorMesh>();
			if (childMesh != null)
			{
				UnityEngine.Object.Destroy(childMesh.gameObject);
			}
		}
		pageSystemInfo.ForceDestroy();
	}

	/// <summary>
	/// The name badge stays hidden until an avatar is first shown.
	/// </summary>
	public override void MStart()
	{
		base.MStart();
		SharedUtils.SetActiveUI(groupNameBadge, false);
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		instance = null;
	}

	/// <summary>
	/// Runs every frame: the play button shows only when the page system has items, and the login
	/// group hides while a fast pass is needed. The buttons and price tag change state only while
	/// an avatar is on the dais.
	/// </summary>
	public override void MUpdate()
	{
		base.MUpdate();
		List<UI_Btn_AvatarSelect> pageItemAssets = pageSystemInfo.GetPageItemAssets<UI_Btn_AvatarSelect>();
		SharedUtils.SetActiveUI(playButton.gameObject, pageItemAssets.Count > 0);
		SharedUtils.SetActiveUI(groupLogIn, !UserInfo.Me.NeedsFastPass);
		if (_spawnedAvatar != null)
		{
			bool buttonsEnabled = false;
			// By C# precedence this groups as (spiral present and hidden and not closing) or not
			// opening.
			if (_spawnedAvatar.ActorUILoadingSpiral != null && !_spawnedAvatar.ActorUILoadingSpiral.groupLoadingSpiral.activeSelf && !base.IsClosing || !base.IsOpening)
			{
				buttonsEnabled = true;
			}
			buttonBuy.isEnabled = buttonsEnabled;
			playButton.isEnabled = buttonsEnabled;
			buttonLoginExisting.isEnabled = buttonsEnabled;
			SharedUtils.SetActiveUI(groupPriceTag, buttonsEnabled);
		}
	}

	/// <summary>
	/// Switches to the window's 3D camera and disables the player camera until OnCloseComplete.
	/// Logged-in users outside Purchase mode get the logged-in view, and logged-out users go
	/// through InitFlow. The avatar list and purchase listeners stay registered until OnClose.
	/// </summary>
	protected override void OnOpen()
	{
		base.OnOpen();
		instance = this;
		camera3D.enabled = true;
		PlayerCamera.instance.CachedCamera.enabled = false;
		loggingIn = false;
		if (UI_HUD.instance != null)
		{
			UI_HUD.instance.Loading(false);
		}
		if (NetworkManager.IsLoggedIn)
		{
			if (selectionMode.mode != SelectionMode.Mode.Purchase)
			{
				SetLoggedIn();
			}
		}
		else
		{
			StartCoroutine(InitFlow());
		}
		if (UI_Window_AvatarSwitch.instance != null)
		{
			SharedUtils.SetActiveUI(UI_Window_AvatarSwitch.instance.groupHide, false);
		}
		HideUI(false);
		CoreMessageManager.AddListener<AvatarListMessage>("Network.al", OnAvatarList);
		CoreMessageManager.AddListener<AvatarBuyMessage>("Network.aa", OnAvatarBuy);
	}

	/// <summary>
	/// Ends with account creation mode applied, whether or not a user name is saved.
	/// </summary>
	private IEnumerator InitFlow()
	{
		string savedUserName = NetworkManager.GetSavedUserName();
		if (!string.IsNullOrEmpty(savedUserName) || GlobalSettingsManager.instance.offlineOnly)
		{
			selectionMode.mode = SelectionMode.Mode.AccountCreation;
			ApplyModeBasedSettings();
		}
		else
		{
			selectionMode.mode = SelectionMode.Mode.AccountCreation;
			ApplyModeBasedSettings();
		}
		yield break;
	}

	/// <summary>
	/// Resets the mode to Purchase and clears the treasure hunt flag, so the next Open must set the
	/// mode again. It also closes the currency window and restores the switch window's hidden group
	/// and buttons.
	/// </summary>
	protected override void OnClose()
	{
		base.OnClose();
		camera3D.enabled = false;
		CoreMessageManager.RemoveListener<AvatarBuyMessage>("Network.aa", OnAvatarBuy);
		CoreMessageManager.RemoveListener<AvatarListMessage>("Network.al", OnAvatarList);
		if (UI_Window_Currency.instance != null)
		{
			UI_Window_Currency.instance.Close();
		}
		if (!(UI_Window_AvatarSwitch.instance == null))
		{
			SharedUtils.SetActiveUI(UI_Window_AvatarSwitch.instance.groupHide, true);
			UI_Window_AvatarSwitch.instance.BuildButtons();
		}
		_cameFromTreasureHunts = false;
		selectionMode.mode = SelectionMode.Mode.Purchase;
		CoreMessageManager.SendMessageOld("AvatarSelectionClose");
		instance = null;
	}

	private void OnSwitchWindowDownloaded(FENSANOR.NGUI.AJPWWindow inWindow)
	{
		UI_HUD.instance.Loading(false);
	}

	/// <summary>
	/// Restores the player camera and disables the three action buttons, which MUpdate enables
	/// again once an avatar is shown.
	/// </summary>
	protected override void OnCloseComplete()
	{
		base.OnCloseComplete();
		DestroyButtons();
		DestroyAvatar();
		PlayerCamera.instance.CachedCamera.enabled = true;
		buttonBuy.isEnabled = false;
		playButton.isEnabled = false;
		buttonLoginExisting.isEnabled = false;
	}

	/// <summary>
	/// Only with fake server mode or multiple avatars enabled does this switch to Purchase mode and
	/// rebuild the logged-in view.
	/// </summary>
	private void OnAvatarList(AvatarListMessage inMessage)
	{
		if (NetworkManager.IsFakeServerMode || GlobalSettingsManager.instance.multipleAvatars)
		{
			selectionMode.mode = SelectionMode.Mode.Purchase;
			ApplyModeBasedSettings();
			SetLoggedIn();
		}
	}

	private void OnCurrencyUpdate(Message inMessage)
	{
		if (_thisAvatarDef != null)
		{
			StoreManager.UpdatePriceTagColor(_thisAvatarDef, spritePriceTagBG, bundleItemPrice, base.gameObject);
		}
	}

	/// <summary>
	/// Registered by OnLogin. For the local user's data it unsubscribes. In multi-avatar setups it
	/// rebuilds the buttons, then plays the avatar just created or otherwise refreshes the page
	/// system's avatar; single-avatar setups play it directly.
	/// </summary>
	private void OnAvatarData(AvatarDataMessage inMessage)
	{
		// Ignores avatar data for any user other than the local one, and waits on for the local one's.
		if (!(inMessage.AvInfo.userInfo != UserInfo.Me.User))
		{
			CoreMessageManager.RemoveListener<AvatarDataMessage>("Network.ad", OnAvatarData);
			if (NetworkManager.IsFakeServerMode || GlobalSettingsManager.instance.multipleAvatars)
			{
				BuildButtons();
				if (inMessage.AvInfo.invId == _createdAvatarId)
				{
					Play(inMessage.AvInfo);
				}
				else
				{
					pageSystemInfo.UpdateAvatar(inMessage.AvInfo);
				}
			}
			else
			{
				Play(inMessage.AvInfo);
			}
		}
	}
}
