/*
 * Shows received gifts one at a time in a popup, drawing from a static queue that every instance
 * shares and that outlives any one popup. The static Open, Enqueue and GiveGems methods fill the
 * queue and ask the window manager to show the popup. OnOpen passes the first gift to Setup, which
 * resets the stage, picks the button set, starts the SpawnItem coroutine and sets the audio and
 * title. SpawnItem loads the model, slides the panel in and applies the theme. Each button handler
 * sends a redeem or decline to GiftXtHandler, then NextGiftOrClose moves on, and OnClose finishes
 * up once the queue is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_Gift : UIPopup
{
	/// <summary>
	/// Raised from OnClose, and only when the queue is empty at that moment, so it fires once per
	/// drained batch rather than once per gift.
	/// </summary>
	public static Action AllPopupGiftsClosed;
	
	public GameObject groupWindowVisible;
	public Transform tweenObject;
	public UILabel fromLabel = null;
	public UILabel titleLabel = null;
	public UILabel titleLabelMembership = null;
	
	[Header("Theme Grouping")]
	public GameObject themeGroupNormal = null;
	public GameObject themeGroupMemberDailyReward = null;
	public GameObject groupIs3D = null;
	public GameObject groupIs3DMembership = null;
	public GameObject groupIs3DDefault = null;
	public GameObject groupIs2D = null;
	public GameObject groupIs2DMembership = null;
	public GameObject groupIs2DDefault = null;
	public GameObject groupMembershipThankYou = null;
	public GameObject groupMembershipCurrency = null;
	public GameObject groupItemName = null;
	/// <summary>
	/// Applied to groupItemName in SetThemeFromGift: the member position for member gifts and the
	/// default position for all others.
	/// </summary>
	public Vector3 defaultItemNamePosition = new Vector3(0f, -338f, 0f);
	public Vector3 memberItemNamePosition = new Vector3(0f, 326f, 0f);

	[Header("Item Info")]
	public Transform itemParent = null;
	public Transform itemParentAvatar = null;
	public Transform itemParentPet = null;
	public Transform itemParentEBook = null;
	public UILabel labelItemName = null;
	public UILabel labelMemberCurrencyCount = null;
	public UITexture textureItem = null;
	public UI_SpinWithMouse spin = null;
	
	[Header("Audio")]
	public CoreAudioSource bsPurchaseSound;
	public CoreAudioSource thPopupSapphires;
	
	[Header("LevelUp")]
	public GameObject groupLevel = null;
	public UILabel labelLevelUpMessage = null;
	
	[Header("Other")]
	private Quaternion _initialRotation;
	public GameObject groupYesNo = null;
	public GameObject groupOK = null;
	public GameObject groupIsRare = null;
	public GameObject groupLoading = null;

	private GiftInfo _gift;
	private PurchasableDef _giftDef;
	private GiftFromType _giftFromType;

	/// <summary>
	/// Static, so gifts queued while the popup is closed or destroyed are still shown later;
	/// MOnDestroy empties it unless _allowClearingQueue is false.
	/// </summary>
	private static Queue<GiftInfo> _giftQueue = new Queue<GiftInfo>();
	/// <summary>
	/// Set by SpawnItem whenever an avatar or pet gift is shown, and read in OnClose after the last
	/// gift.
	/// </summary>
	private static AvatarInfo _lastAvatarInfo = null;
	private static PetInfo _lastPetInfo = null;
	/// <summary>
	/// Set to false in OnOpen when the registration window blocks the popup, so MOnDestroy keeps
	/// the pending gifts for a later open.
	/// </summary>
	private bool _allowClearingQueue = true;

	public static bool IsGiftQueued { get { return _giftQueue.Count > 0; } }

	/// <summary>
	/// Reads _giftFromType, which SetThemeFromGift assigns at the end of SpawnItem, so during
	/// spawning it still reflects the previous gift.
	/// </summary>
	private bool IsMemberGift
	{
		get
		{
			return _giftFromType == GiftFromType.MemberActivationGift ||
				_giftFromType == GiftFromType.MemberDailyGIft ||
				_giftFromType == GiftFromType.MemberWeeklyGift;
		}
	}

	/// <summary>
	/// Tests the gift passed in rather than _giftFromType, so SpawnItem can check membership before
	/// SetThemeFromGift runs; a null gift counts as non-member.
	/// </summary>
	private bool IsMemberGiftFromInfo(GiftInfo inGift = null)
	{
		if (inGift == null)
			return false;
		
		var giftType = inGift.fromType;
		return giftType == GiftFromType.MemberActivationGift ||
		       giftType == GiftFromType.MemberDailyGIft ||
		       giftType == GiftFromType.MemberWeeklyGift;
	}

	public override void MAwake()
	{
		base.MAwake();
		_initialRotation = itemParent.localRotation;
	}

	private void Setup(GiftInfo inGift)
	{
		// Clears the previous gift's models and texture before the popup instance is reused for
		// the next gift.
		DestroyAll();
		itemParent.localRotation = _initialRotation;
		spin.enabled = true;

		_gift = inGift;
		// Null when itemDef is not a PurchasableDef; such a gift is still shown if it is currency,
		// and skipped otherwise.
		_giftDef = inGift.itemDef as PurchasableDef;

		if (fromLabel)
			fromLabel.text = LocalizationChartData.GetString("20361");

		// The Yes/No pair appears only for unredeemed gifts whose def can be recycled; every other
		// gift gets the single OK button.
		bool showYesNo = _gift.isRedeemed == false && _giftDef != null && _giftDef.canRecycle;
		SharedUtils.SetActiveUI(groupYesNo, showYesNo);
		SharedUtils.SetActiveUI(groupOK, !showYesNo);

		if (_giftDef != null)
			SharedUtils.SetActiveUI(groupIsRare, _giftDef.isRare);

		// A gift with no PurchasableDef that is not currency has nothing to display, so the popup
		// moves straight to the next gift or closes.
		if (_giftDef != null || _gift.itemInvType == InventoryType.Currency)
			StartCoroutine(SpawnItem());
		else
			NextGiftOrClose();

		PlayGiftAudio();
		SetTitleLabel(inGift);
	}

	/// <summary>
	/// Maps the gift source to a localization id; several sources share an id, and any unlisted
	/// source uses the default prize text.
	/// </summary>
	private void SetTitleLabel(GiftInfo inGift)
	{
		string titleID = string.Empty;

		switch (inGift.fromType)
		{
			case GiftFromType.Bundle:
			case GiftFromType.IAP:
				titleID = "34617";
				break;
			
			case GiftFromType.TreasureHunt:
			case GiftFromType.Minigame:
				titleID = "34618";
				break;
			
			case GiftFromType.MemberActivationGift:
				titleID = "34617";
				break;
			
			case GiftFromType.MemberDailyGIft:
				titleID = "38542";
				break;
			
			case GiftFromType.MemberWeeklyGift:
				titleID = "38544";
				break;
			
			case GiftFromType.LevelUp:
				titleID = "46931";
				break;
			
			default:
				titleID = "20360"; //"You've won this prize:";
				break;
		}

		if (titleID == string.Empty)
			titleID = "34618"; //Failsafe

		// Both labels get the same text, so the title shows whichever theme group is active.
		titleLabel.text = LocalizationChartData.GetString(titleID);
		titleLabelMembership.text = LocalizationChartData.GetString(titleID);
	}

	private void PlayGiftAudio()
	{
		// Uses the purchase sound unless the gift is currency whose type parses to sapphires.
		CoreAudioSource playSound = bsPurchaseSound;

		if (_gift.itemInvType == InventoryType.Currency)
		{
			// A currency inventory type is assumed to mean the gift object is a CurrencyGiftInfo.
			var currencyGift = (CurrencyGiftInfo)_gift;
			
			CurrencyType currencyType;

			int currencyTypeInt;
			// itemDefId carries the currency type as an integer string; text that does not parse
			// falls back to gems.
			if (int.TryParse(currencyGift.itemDefId, out currencyTypeInt))
				currencyType = (CurrencyType)currencyTypeInt;
			else
				currencyType = CurrencyType.Gems;

			switch (currencyType)
			{
				case CurrencyType.Sapphires:
					playSound = thPopupSapphires;
					break;
			}
		}

		CoreAudioManager.PlayUISound(playSound);
	}
	
	/**
	 * Set up the "theme" objects for this gift.
	 */
	private void SetThemeFromGift(GiftInfo inGift)
	{
		// Stored first so IsMemberGift describes this gift for the rest of the method and after
		// it.
		_giftFromType = inGift.fromType;

		var theme = themeGroupNormal;

		// isMemberCurrency is true only for a member source combined with currency or
		// InitSapphires; it swaps the item name for the member currency group.
		bool redeeming3dCurrency = inGift.fromType == GiftFromType.InitSapphires || inGift.itemInvType == InventoryType.Currency;
		bool isMemberCurrency = IsMemberGift && redeeming3dCurrency;

		// InitSapphires and the three member sources share the member reward theme; every other
		// source keeps the normal theme.
		switch (inGift.fromType)
		{
			case GiftFromType.InitSapphires:
			case GiftFromType.MemberWeeklyGift:
			case GiftFromType.MemberActivationGift:
			case GiftFromType.MemberDailyGIft:
				theme = themeGroupMemberDailyReward;
				break;
		}

		SharedUtils.SetActiveUI(themeGroupNormal, theme == themeGroupNormal);
		SharedUtils.SetActiveUI(themeGroupMemberDailyReward, theme == themeGroupMemberDailyReward);

		// The member theme moves the item stage to a fixed local position for its layout.
		if (theme == themeGroupMemberDailyReward)
			itemParent.localPosition = new Vector3(0f, -66f, -350f);

		// Den audio, den rooms and flooring or wallpaper den accessories count as flat 2D items;
		// everything else uses the 3D groups.
		bool is2dItem = (inGift.itemInvType == InventoryType.DenAudio || inGift.itemInvType == InventoryType.DenRoom);

		if (inGift.itemInvType == InventoryType.DenAccessory)
		{
			// Assumes a den accessory gift carries a DenAccessoryDef; the null check covers only a
			// missing def.
			DenAccessoryDef denDef = (DenAccessoryDef)inGift.itemDef;
			if (denDef != null)
			{
				if (denDef.itemType == DenAccessoryDef.EItemType.FLOORING || denDef.itemType == DenAccessoryDef.EItemType.WALLPAPER)
				{
					is2dItem = true;
				}
			}
		}

		// Within each 2D or 3D pair, exactly one variant is active. For example, a member daily
		// wallpaper enables groupIs2D and groupIs2DMembership and disables the four other groups.
		SharedUtils.SetActiveUI(groupIs2D, is2dItem);
		SharedUtils.SetActiveUI(groupIs2DMembership, is2dItem && IsMemberGift);
		SharedUtils.SetActiveUI(groupIs2DDefault, is2dItem && !IsMemberGift);

		SharedUtils.SetActiveUI(groupIs3D, !is2dItem);
		SharedUtils.SetActiveUI(groupIs3DMembership, !is2dItem && IsMemberGift);
		SharedUtils.SetActiveUI(groupIs3DDefault, !is2dItem && !IsMemberGift);

		SharedUtils.SetActiveUI(groupMembershipThankYou, IsMemberGift);
		SharedUtils.SetActiveUI(groupMembershipCurrency, isMemberCurrency);
		
		SharedUtils.SetActiveUI(groupLevel, inGift.fromType == GiftFromType.LevelUp);

		if (inGift.fromType == GiftFromType.LevelUp)
		{
			// The level-up message is formatted with the user's current level when the gift is
			// shown.
			labelLevelUpMessage.text = LocalizationChartData.Format("27082", UserInfo.Me.User.level.ToString());
		}

		if (IsMemberGift)
		{
			groupItemName.transform.localPosition = memberItemNamePosition;
		}
		else
		{
			groupItemName.transform.localPosition = defaultItemNamePosition;
		}

		// Hidden for member currency, where labelMemberCurrencyCount shows the amount instead.
		SharedUtils.SetActiveUI(groupItemName, !isMemberCurrency);
	}


	/// <summary>
	/// Finishes only after the last queued gift. It requests a switch to the avatar or pet shown
	/// last, if that has a positive inventory id, and then raises AllPopupGiftsClosed.
	/// </summary>
	protected override void OnClose()
	{
		base.OnClose();
		if (_giftQueue.Count == 0)
		{
			if (_lastAvatarInfo != null)
			{
				if (_lastAvatarInfo.invId > 0)
				{
					AvatarXtHandler.RequestSwitchAvatar(_lastAvatarInfo.invId);
					// Cleared only after a switch is requested, so a non-positive id leaves the
					// reference in place.
					_lastAvatarInfo = null;
				}
			}
			if (_lastPetInfo != null)
			{
				if (_lastPetInfo.invId > 0)
				{
					PetXtHandler.SwitchPet(_lastPetInfo.invId);
					_lastPetInfo = null;
				}
			}

			if (AllPopupGiftsClosed != null)
				AllPopupGiftsClosed.Invoke();
		}
	}

	/// <summary>
	/// Called after every button press; Setup reuses this same popup instance rather than opening a
	/// new one.
	/// </summary>
	private void NextGiftOrClose()
	{
		if (_giftQueue.Count == 0)
			Close();
		else
			Setup(_giftQueue.Dequeue());
	}

	/// <summary>
	/// Hides the popup's content while the recycle window is in front, without closing the popup or
	/// touching the queue.
	/// </summary>
	private void ToggleVisible(bool inIsVisible)
	{
		SharedUtils.SetActiveUI(groupWindowVisible, inIsVisible);
	}

	/// <summary>
	/// When the item fits in the inventory, the gift is redeemed and the popup advances. Otherwise
	/// the user is offered a recycle; when that window closes, this method runs again and rechecks
	/// the space.
	/// </summary>
	public void OnRedeemButton()
	{
		if (UserInfo.Me.CanFitInInventory(_giftDef))
		{
			GiftXtHandler.RedeemGift(_gift.id, true);
			NextGiftOrClose();
		}
		else
		{
			string itemName = LocalizationChartData.GetString(_giftDef.localizedNameID);
			string title = LocalizationChartData.GetString("18774"); //Title of dialog box
			string message = LocalizationChartData.GetString("18773"); //Message in dialog box [variable is replaced with item name]
			// The localized template's {0} receives the item's localized name.
			message = string.Format(message, itemName);
			string yes = LocalizationChartData.GetString("17539"); //yes
			string no = LocalizationChartData.GetString("2561"); //no
			AJPWWindowManager.ShowPopupNowYesNo(message, title, OnRecyclePromptClosed, yes, no);
		}
	}

	/// <summary>
	/// Sends the gift as not redeemed; BtnClicked_Recycle also comes here after its confirmation.
	/// </summary>
	public void OnCancelButton()
	{
		GiftXtHandler.RedeemGift(_gift.id, false);
		NextGiftOrClose();
	}

	private void OnRecyclePromptClosed(string button)
	{
		// Any answer other than yes leaves the gift on screen so the user can choose again.
		if (button == "btn_yes")
			GCR.instance.StartCoroutine(OpenRecycleWindow());
	}

	/// <summary>
	/// Unsubscribes so later closes of the same recycle window do not retry this gift, then retries
	/// the redeem with the space that was freed.
	/// </summary>
	private void OnRecycleWindowClosed(AJPWWindow window)
	{
		ToggleVisible(true);
		window.OnCloseEvent.RemoveListener(OnRecycleWindowClosed);
		OnRedeemButton();
	}

	protected override void OnOpen()
	{
		base.OnOpen();

		// While the registration window is open or opening, the popup closes without consuming the
		// queue and marks it to be kept on destroy.
		var reg = AJPWWindowManager.GetWindow<UI_Window_Account_Register>("UI_Window_Account_Register");
		_allowClearingQueue = (reg == null || !reg.IsOpenOrOpening);
		if (reg != null && reg.IsOpenOrOpening)
		{
			Close(true, false);
			return;
		}

		// The loading indicator stays until SpawnItem finishes loading.
		SharedUtils.SetActiveUI(groupLoading, true);

		if (_giftQueue.Count > 0)
			Setup(_giftQueue.Dequeue());
		else
			Close();
	}

	/// <summary>
	/// Looks the id up in the user's gift table; an unknown id does nothing.
	/// </summary>
	public static void Open(int inGiftId)
	{
		GiftInfo gift;
		if (UserInfo.Me.gifts.TryGetValue(inGiftId, out gift))
			Open(gift);
	}

	public static void Enqueue(GiftInfo inGift)
	{
		_giftQueue.Enqueue(inGift);
	}

	/// <summary>
	/// Several calls before the popup opens all land in the same queue and are shown in order
	/// within one popup session.
	/// </summary>
	public static void Open(GiftInfo inGift)
	{
		Enqueue(inGift);
		AJPWWindowManager.QueuePopup("UI_Popup_Gift");
	}

	/// <summary>
	/// Builds a local currency gift, with the minigame as the default source, and queues it like
	/// any other gift.
	/// </summary>
	public static void GiveGems(int inAmount, GiftFromType inFrom = GiftFromType.Minigame)
	{
		CurrencyGiftInfo giftInfo = CurrencyGiftInfo.CreateLocal(inAmount, inFrom);
		_giftQueue.Enqueue(giftInfo);
		AJPWWindowManager.QueuePopup("UI_Popup_Gift");
	}

	/// <summary>
	/// Reuses the recycle window if it exists, opens it if it is closed, or loads it from a bundle.
	/// It then maps the inventory type to a recycle category; any unmapped type gets NONE.
	/// </summary>
	private IEnumerator OpenRecycleWindow()
	{
		var window = AJPWWindowManager.GetWindow("UI_Window_RecycleItem") as UI_Window_RecycleItem;
		if (window == null)
		{
			// Runs on GCR.instance, and the callback fills window once loading completes.
			yield return GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_RecycleItem",
				delegate(AJPWWindow loadedWindow) { window = loadedWindow as UI_Window_RecycleItem; }));
		}
		else if (!window.IsOpen)
		{
			window.Open(false);
		}

		// If the window is still null after loading, the popup stays visible and nothing further
		// happens.
		if (window)
		{
			ToggleVisible(false);

			var type = UI_Window_RecycleItem.ERecycleType.NONE;

			if (_gift.itemInvType == InventoryType.AvatarAccessory)
				type = UI_Window_RecycleItem.ERecycleType.AVATAR_ACC;
			else if (_gift.itemInvType == InventoryType.DenAccessory)
				type = UI_Window_RecycleItem.ERecycleType.DEN_ACC;
			else if (_gift.itemInvType == InventoryType.DenRoom)
				type = UI_Window_RecycleItem.ERecycleType.DEN;
			else if (_gift.itemInvType == InventoryType.Avatar)
				type = UI_Window_RecycleItem.ERecycleType.AVATAR;
			else if (_gift.itemInvType == InventoryType.DenAudio)
				type = UI_Window_RecycleItem.ERecycleType.DEN_AUDIO;
			else if (_gift.itemInvType == InventoryType.Pet)
				type = UI_Window_RecycleItem.ERecycleType.PET;

			window.Setup(type);
			window.OnCloseEvent.AddListener(OnRecycleWindowClosed);
		}
	}

	/// <summary>
	/// Clears the shared queue unless the registration window blocked this open, then destroys the
	/// spawned models.
	/// </summary>
	public override void MOnDestroy()
	{
		base.MOnDestroy();
		if (_allowClearingQueue)
			_giftQueue.Clear();
		DestroyAll();
	}

	public static void ClearGiftQueue()
	{
		_giftQueue.Clear();
	}

	private IEnumerator SpawnItem()
	{
		// Parks the panel far above its rest position so AnimateIn can drop it to Y 0 once the
		// model is ready.
		tweenObject.localPosition = new Vector3(0f, 2000f, 0f);

		SharedUtils.SetActiveUI(groupLoading, true);

		DestroyAll();

		// Sets the item name from the def; the currency branch overwrites the label afterwards.
		if (_giftDef != null)
			labelItemName.text = LocalizationChartData.GetString(_giftDef.localizedNameID);

		if (_gift.itemInvType == InventoryType.Avatar)
		{
			// Gifts that are not yet in the user's avatars get a default avatar built from the def
			// id for display.
			AvatarInfo avInfo = UserInfo.Me.User.GetAvatarByInvId(_gift.itemInvId);
			if(avInfo == null)
				avInfo = AvatarInfo.CreateDefault(_gift.itemDefId);

			ActorBase spawnedAvatar = null;
			// Waits for the spawn; the callback points the spin control at the new avatar.
			yield return GCR.instance.StartCoroutine(
				SharedUtils.SpawnAvatar(avInfo, itemParentAvatar, true, true,
					avatarBase =>
					{
						spawnedAvatar = avatarBase;
						if (spin != null)
							spin.target = spawnedAvatar.transform;
					}));
			_lastAvatarInfo = avInfo;
		}
		else if (_gift.itemInvType == InventoryType.Pet)
		{
			PetInfo petInfo = UserInfo.Me.User.GetPetWithInvId(_gift.itemInvId, true);
			if(petInfo == null)
				petInfo = PetInfo.CreateDefault(_gift.itemDefId);
				
			ActorBase spawnedAvatar = null;
			yield return GCR.instance.StartCoroutine(
				SharedUtils.SpawnPet(petInfo, itemParentPet, true, true,
					avatarBase =>
					{
						spawnedAvatar = avatarBase;
					}));
			// Runs after the coroutine finishes and relies on the callback having set
			// spawnedAvatar.
			if (spin != null)
				spin.target = spawnedAvatar.transform;
			_lastPetInfo = petInfo;
			
		}
		else if (_gift.itemInvType == InventoryType.EBook)
		{
			// The eBook prefab is loaded through the object cache using the def's bundleID as the
			// path.
			string path = _giftDef.bundleID;
			
			GameObject asset = null;
			yield return StartCoroutine(ObjectCacheManager.instance.GetCachedObject<GameObject>(path, this.gameObject, BundleLoadType.LoadAsset, BundleQueue.UI,
				delegate(GameObject loadedObj) { asset = loadedObj;}));

			// The clone is parented under the eBook anchor with an identity local transform and
			// given the popup's layer recursively.
			GameObject ebookClone = (GameObject)SharedUtils.Instance(asset);
			ebookClone.transform.parent = itemParentEBook;
			ebookClone.transform.localPosition = Vector3.zero;
			ebookClone.transform.localRotation = Quaternion.identity;
			ebookClone.transform.localScale = Vector3.one;

			ebookClone.SetLayerRecursively(gameObject.layer);
		}
		else if (_gift.itemInvType == InventoryType.Currency)
		{
			var currencyGift = (CurrencyGiftInfo)_gift;

			CurrencyType currencyType;

			int currencyTypeInt;
			if (int.TryParse(currencyGift.itemDefId, out currencyTypeInt))
				currencyType = (CurrencyType)currencyTypeInt;
			else
				currencyType = CurrencyType.Gems;
			
			CurrencyDef currencyDef = null;
			
			// For gems and sapphires, member gifts show a plus-prefixed amount on the member
			// label, while other gifts get the amount plus a singular or plural word.
			switch(currencyType)
			{
				case CurrencyType.Gems:
					if (IsMemberGiftFromInfo(_gift))
					{
						string gemsCount = "+" + SharedUtils.FormatNumber(currencyGift.amount);
						labelMemberCurrencyCount.text = gemsCount;
					}
					else
					{
						labelItemName.text = SharedUtils.FormatNumber(currencyGift.amount) + " " +
						                     (currencyGift.amount == 1
							                     ? LocalizationChartData.GetString("20464")
							                     : LocalizationChartData.GetString("20462"));
					}

					// Gem models are bucketed by amount against chart thresholds. An amount above
					// the last threshold, or zero or below, gets the default model.
					if (currencyGift.amount > 0 && currencyGift.amount <= GlobalChartData.GetIntWithDefID("19009"))         //1KGemsAmount - 499
					{
						currencyDef = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19608"); //1KGemsModel
					}
					else if (currencyGift.amount > GlobalChartData.GetIntWithDefID("19009") &&
							 currencyGift.amount <= GlobalChartData.GetIntWithDefID("19011"))    //2KGemsAmount - 2,499
					{
						currencyDef = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19605"); //2KGemsModel
					}
					else if (currencyGift.amount > GlobalChartData.GetIntWithDefID("19011") &&
							 currencyGift.amount <= GlobalChartData.GetIntWithDefID("19010"))    //4.5kGemsAmount - 2,500-4,499
					{
						currencyDef = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19609"); //4.5KGemsModel
					}
					else
					{
						//Default
						currencyDef = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19607"); //8KGemsModel
					}

					break;
				case CurrencyType.Sapphires:
					if (IsMemberGiftFromInfo(_gift))
					{
						string sapphiresCount = "+" + SharedUtils.FormatNumber(currencyGift.amount);
						labelMemberCurrencyCount.text = sapphiresCount;
					}
					else
					{
						labelItemName.text = SharedUtils.FormatNumber(currencyGift.amount) + " " +
						                     (currencyGift.amount == 1
							                     ? LocalizationChartData.GetString("20463")
							                     : LocalizationChartData.GetString("20461"));
					}

					// Cosmetic models
					if (currencyGift.amount > 0 && currencyGift.amount <= 1)
					{
						currencyDef =
                            ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19606"); // s20003
					}
					else if (currencyGift.amount > 1 && currencyGift.amount <= 2)
					{
						currencyDef =
                            ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19603"); // s20510
					}
					else if (currencyGift.amount > 2 && currencyGift.amount <= 3)
					{
						currencyDef =
                            ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID(
                                "19604"); // s20012 - Lootbox
					}
					else if (currencyGift.amount > 3 && currencyGift.amount <= GlobalChartData.GetIntWithDefID("29830")) // 7
					{
                       currencyDef =
                            ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID(
                                "29898"); // s20009   - 2-7
					}
					else if (currencyGift.amount > GlobalChartData.GetIntWithDefID("29830") &&
							 currencyGift.amount <= GlobalChartData.GetIntWithDefID("29833")) // 8-19
					{
                       currencyDef =
                            ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID(
                                "29899"); // s20008 - 8-19
                    }
					else if (currencyGift.amount > GlobalChartData.GetIntWithDefID("29833") &&
							 currencyGift.amount <= GlobalChartData.GetIntWithDefID("29832")) // 20-29
					{
                       currencyDef =
                            ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID(
                                "29897"); // s20006 - 20-29
					}
					else if (currencyGift.amount >= GlobalChartData.GetIntWithDefID("29831")) // 30
					{
                       currencyDef =
                            ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID(
                                "29896"); // s20005b
					}
					else
					{
						//Default
						currencyDef = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("29898"); // s20009
					}

					break;
				case CurrencyType.Tickets:
					labelItemName.text = SharedUtils.FormatNumber(currencyGift.amount) + " " +
					                     (currencyGift.amount == 1
						                     ? LocalizationChartData.GetString("38740")
						                     : LocalizationChartData.GetString("38739"));

					// Any non-negative ticket amount uses the same model; tickets have no member
					// label variant.
					if (currencyGift.amount >= 0)
					{
						currencyDef = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("39063"); //Sapphire Arches
					}

					break;
			}

			// The currency model does not spin; Setup enables spin again for the next gift.
			spin.enabled = false;
			
			// Instantiates the chosen currency model under itemParent with its material overridden
			// and no recoloring.
			yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(itemParent.gameObject, textureItem, currencyDef, color1DefID: "-1", color2DefID: "-1", color3DefID: "-1", color4DefID: "-1", instantiate: true, overrideMaterial: true, overrideColor: false));
		}
		else if(_giftDef != null)
		{
			// Colors stay at "-1" unless the gift is an avatar accessory, den accessory or
			// hotspot, whose gift object is then read as FourColorGiftInfo for its four color ids.
			string color4DefID = "-1", color3DefID = "-1", color2DefID = "-1", color1DefID = "-1";

			if (_gift.itemInvType == InventoryType.AvatarAccessory)
			{
				AvatarAccessoryDef accDef = _giftDef as AvatarAccessoryDef;
				if (accDef != null)
				{
					FourColorGiftInfo colorGift = ((FourColorGiftInfo)_gift);
					color1DefID = colorGift.color1DefId;
					color2DefID = colorGift.color2DefId;
					color3DefID = colorGift.color3DefId;
					color4DefID = colorGift.color4DefId;
				}
			}
			else if (_gift.itemInvType == InventoryType.DenAccessory || _gift.itemInvType == InventoryType.Hotspot)
			{
				DenAccessoryDef denDef = _giftDef as DenAccessoryDef;
				if (denDef != null)
				{
					FourColorGiftInfo colorGift = ((FourColorGiftInfo)_gift);
					color1DefID = colorGift.color1DefId;
					color2DefID = colorGift.color2DefId;
					color3DefID = colorGift.color3DefId;
					color4DefID = colorGift.color4DefId;
				}
			}

			yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(
				itemParent.gameObject, 
				textureItem,
				_giftDef, 
				color1DefID, 
				color2DefID, 
				color3DefID, 
				color4DefID,
				true, //instantiate
				false, //overridematerial
				true //overridecolor
			));

			GameObject go = null;

			// With more than one child under itemParent, the first child becomes the spin target;
			// otherwise itemParent itself spins.
			if (itemParent.childCount > 1)
			{
				go = itemParent.GetChild(0).gameObject;
			}
			else
			{
				go = itemParent.gameObject;
			}
			
			if (go)
			{
				// Gives the spin target the item stage's layer.
				go.layer = itemParent.transform.gameObject.layer;
                    
				if (spin != null)
					spin.target = go.transform;
			}
		}

		SharedUtils.SetActiveUI(groupLoading, false);

		// The theme is applied only after loading, so the earlier theme stays visible while the
		// loading indicator shows.
		AnimateIn();
		
		SetThemeFromGift(_gift);
	}

	private void AnimateIn()
	{
		// Drops the panel to Y 0 over 0.7 seconds with an overshoot ease. SetUpdate(true) makes
		// the tween ignore Time.timeScale, so it still plays while the game is paused.
		tweenObject.DOLocalMoveY(0f, 0.7f).SetEase(Ease.OutBack).SetUpdate(true);
	}

	/// <summary>
	/// Empties all four model anchors and the item texture, then asks CoreSharedUtils to clear
	/// loaded assets.
	/// </summary>
	private void DestroyAll()
	{
		SharedUtils.DestroyChildren(itemParent);
		SharedUtils.DestroyChildren(itemParentAvatar);
		SharedUtils.DestroyChildren(itemParentPet);
		SharedUtils.DestroyChildren(itemParentEBook);
		if (textureItem != null)
			textureItem.mainTexture = null;
		CoreSharedUtils.ClearAssets(true, false);
	}

	#region Button_Functions
	/// <summary>
	/// Gifts with a negative id are dismissed without a server redeem; all other gifts are claimed
	/// as redeemed before advancing.
	/// </summary>
	public void BtnClicked_OK()
	{
		//Claiming gift automatically.
		if (_gift == null)
		{
		  
		}
		else if (_gift.id >= 0)
		   GiftXtHandler.RedeemGift(_gift.id, true);

		NextGiftOrClose();
	}

	public void BtnClicked_Recycle()
	{
		// Sends the recycle value to the confirmation text. A value of 1 or less takes the
		// singular word, using the same strings as gem amounts.
		int sellPrice = _giftDef.RecycleValue;

		//? for a {0} worth {1} {2}?
		string name = LocalizationChartData.GetString(_giftDef.localizedNameID);
		string amount = SharedUtils.FormatNumber(sellPrice);
		string resource = (sellPrice > 1 ? LocalizationChartData.GetString("20462") : LocalizationChartData.GetString("20464"));
		string message = LocalizationChartData.Format("2695", name, amount, resource); 

		// Only a yes declines the gift through OnCancelButton; a no leaves the popup unchanged.
		AJPWWindowManager.ShowPopupNowYesNo(message, LocalizationChartData.GetString("17539"), delegate(string button)
		{
			if (button == "btn_yes")
				OnCancelButton();
		});
			
	}

	#endregion
}
