/*
 * Shows a details window for either a real-money in-app product or a bundle bought with in-game
 * currency, and runs that purchase. The static Open methods load the window, and then one of the
 * two Setup overloads fills the labels and texture and starts the AddIncludedItems coroutine,
 * which adds a row for each group of contents. A real-money buy goes from the buy button through a
 * parent challenge to Purchase, which registers message listeners before asking IAPManager to buy;
 * a bundle buy goes through BtnClicked_BuyBundle and a network request. Rows may call SetPreview,
 * which loads 3D models one at a time, and PreviewUpdate runs them as a timed slideshow from
 * MUpdate.
 */
using System;
using StringStringDictionary = System.Collections.Generic.Dictionary<string, string>;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using DG.Tweening;
using FENSANOR.NGUI;
using DeInspektor.Attributes;

public class UI_Window_IAP_Details : AJPWWindow
{
#region Public Fields
	public GameObject groupLoadingPurchase;
	public UITexture texture;
	public GameObject groupLoadingTexture;
	public UITable gridBundleDetails;
	public UI_Btn_IAP_Included_Item templateIncludedItem;
	public UILabel labelPrice;
	public UILabel labelName;
	public UISprite spriteCurrency;
	public GameObject groupIAP;
	public GameObject groupBundles;
	public UITexture textureIncludedItemsBG;
#endregion

#region private fields
	/// <summary>
	/// Set only by the IAP Setup overload; AddIncludedItems, SetIAPMessage, the purchase handlers
	/// and ToggleFullscreen all read it.
	/// </summary>
	private IAPDef _iapDef; 
	private BundlePackDef _bundlePackDef;
	/// <summary>
	/// Store product whose id Purchase sends to IAPManager; it is assigned only when the IAPDef has
	/// a non-null Product.
	/// </summary>
	private Product _product;
	/// <summary>
	/// Holds the movie for the video button; groupHasVideo is shown and BtnClicked_WatchVideo plays
	/// only when this holds text.
	/// </summary>
	private string _movieURL = string.Empty;
	public GameObject groupHasVideo;
	/// <summary>
	/// When true, OnClose also closes the main IAP window; the IAP Setup takes it from its optional
	/// argument and the bundle Setup forces it to false.
	/// </summary>
	private bool _closeIAPWindowOnClose;
	public GameObject[] groupIAPMessage;
	public GameObject groupBundleMessage;
	public GameObject[] groupBonusMessage;
	/// <summary>
	/// Animator found in the children at wake; the two Setup overloads set its transform scale to
	/// full size for IAPs and 0.8 for bundles.
	/// </summary>
	private DOTweenAnimator _tween;
#endregion

#region MonoFunctions
	public override void MAwake()
	{
		base.MAwake();

		_tween = GetComponentInChildren<DOTweenAnimator>();
	}

	
    /// <summary>
    /// Holds one avatar accessory set and the defs of every accessory in that set, so a bundle's
    /// accessories show as one row per set.
    /// </summary>
    public class AccessoryGroup
    {
        public AvatarAccessorySetDef avAccSetDef;
        public List<PurchasableDef> avAccList = new List<PurchasableDef>();
    }
#endregion

#region Static functions
	/// <summary>
	/// Both Open overloads start the loading coroutine on GCR.instance, not on this window. The
	/// callback ignores its argument, looks the window up by name and passes the def to the
	/// matching Setup.
	/// </summary>
	public static void Open(IAPDef inIAPDef)
	{
		System.Action<FENSANOR.NGUI.AJPWWindow> cb = delegate(FENSANOR.NGUI.AJPWWindow window)
		{
			UI_Window_IAP_Details win = AJPWWindowManager.GetWindow("UI_Window_IAP_Details") as UI_Window_IAP_Details;
			win.Setup(inIAPDef);
		};
		GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_IAP_Details", cb));
	}

	public static void Open(BundlePackDef inBundlePackDef)
	{
		System.Action<FENSANOR.NGUI.AJPWWindow> cb = delegate(FENSANOR.NGUI.AJPWWindow window)
		{
			UI_Window_IAP_Details win = AJPWWindowManager.GetWindow("UI_Window_IAP_Details") as UI_Window_IAP_Details;
			win.Setup(inBundlePackDef);
		};
		GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_IAP_Details", cb));
	}
#endregion

#region Window functions
	/// <summary>
	/// Each open hides the purchase spinner, makes the preview widget invisible and caches the
	/// child camera that PreviewUpdate turns on and off.
	/// </summary>
	override protected void OnOpen()
	{
		base.OnOpen();

		LoadingPurchase(false);

		widgetPreview.alpha = 0;

		_cameraPreview = GetComponentInChildren<Camera>();
	}

	/// <summary>
	/// Clears the detail texture and closes the currency popup that the bundle Setup opens. It
	/// closes the IAP list window too when Setup asked for it, then resumes the scene music after
	/// any den music preview.
	/// </summary>
	override protected void OnClose()
	{
		base.OnClose();
		LoadingPurchase(false);

		if(_closeIAPWindowOnClose)
			AJPWWindowManager.CloseWindow("UI_Window_IAP");

		texture.mainTexture = null;

		AJPWWindowManager.CloseWindow("UI_Popup_Currency");

		CoreSceneMusic.ResumeOriginalMusic();
	}
	
	/// <summary>
	/// Drops the references to both textures on destroy and restores the scene music, as OnClose
	/// does.
	/// </summary>
	override public void MOnDestroy()
	{
		base.MOnDestroy();

		texture.mainTexture = null;
		textureIncludedItemsBG.mainTexture = null;

		CoreSceneMusic.ResumeOriginalMusic();
	}


	/// <summary>
	/// Drives the preview slideshow on every update tick.
	/// </summary>
	public override void MUpdate()
	{
		base.MUpdate();

		PreviewUpdate();
	}
	
	/// <summary>
	/// A real-money buy never goes straight to Purchase: the parent challenge runs first, and
	/// ParentChallengeSuccess_Purchase is the public entry point that continues it.
	/// </summary>
	public void BtnClicked_BuyIAP()
	{
		// Just call parent challenge here. If you pass, you'll then go to IAP window.
		ParentChallenge();	
	}

	/// <summary>
	/// Passes this window to the challenge window with the ACCESS challenge type and a localized
	/// prompt.
	/// </summary>
	private void ParentChallenge()
	{
		string msg = LocalizationChartData.GetString("28276");
		UI_Window_ParentChallenge.Open(UI_Window_ParentChallenge.EChallengeType.ACCESS, this, msg);
	}

	/// <summary>
	/// The purchase spinner is shown before the affordability check, so the can't-afford branch
	/// must hide it again itself.
	/// </summary>
	public void BtnClicked_BuyBundle()
	{
		bool canAfford = UserInfo.Me.CanAfford(_bundlePackDef);

		LoadingPurchase(true);

		if(!canAfford)
		{
			SharedUtils.ShowCantAffordPopup(_bundlePackDef.GetCost(), _bundlePackDef.CurrencyType, _bundlePackDef.localizedNameID, false);

			LoadingPurchase(false);
		}
		else
		{
			// The listener is added before the request is sent, so the reply on "Network.$bb"
			// reaches OnBundleBuyMessage.
			CoreMessageManager.AddListener<BundleBuyMessage>("Network.$bb",OnBundleBuyMessage);

			ShopXtHandler.RequestBundleBuy(_bundlePackDef.defID);
		}
	}

	/// <summary>
	/// Queues a popup whose button callback runs Purchase, whichever button string it receives.
	/// </summary>
	private void ReoccuringSubscriptionPopup()
	{
		string title = "";
		string message = "";

		title = LocalizationChartData.GetString("45845");
		message = LocalizationChartData.GetString("45844");

		AJPWWindowManager.QueuePopupReoccurringSubscription(title, message, (string btn) => 
		{
			Purchase();
		});	
	}
	
	/// <summary>
	/// Public entry point that starts the store purchase.
	/// </summary>
	public void ParentChallengeSuccess_Purchase()
	{
		Purchase();
	}
	
	/// <summary>
	/// Shows the spinner and records membership state, then registers both result listeners and
	/// only after that asks IAPManager to buy by product id. Each handler removes its own listener
	/// when it fires.
	/// </summary>
	private void Purchase()
	{
		LoadingPurchase(true);
		
		// Taken before the purchase, so OnPurchaseSuccessful can tell a renewal by an existing
		// member from a first membership.
		_wasMember = (UserInfo.Me.User.accountType != AccountType.NonMember);
		
		CoreMessageManager.AddListener<IAPPurchaseResponseMessage>("OnIAPPurchaseResponse", OnPurchaseResponse);
		CoreMessageManager.AddListener<IAPPurchaseDeferredMessage>("OnIAPDeferral", OnPurchaseDeferred);

		IAPManager.instance.Purchase(_product.definition.id);
	}
#endregion

	//IAP
#region IAP
	public void Setup(IAPDef inIAPDef, bool CloseIAPWindowOnClose = false)
	{

		// The IAP setup writes _iapDef but does not clear _bundlePackDef; AddIncludedItems adds
		// rows for each def that is set.
		_iapDef = inIAPDef;

		// Membership IAPs show the membership groups and perks, get a fixed panel height and block
		// the fullscreen image.
		_isMembership = SharedUtils.IAPIncludesMembership(inIAPDef);

		// enable the IAP group, disable the Bundle group.
		SharedUtils.SetActiveUI(groupIAP, true);
		SharedUtils.SetActiveUI(groupBundles, false);
		SharedUtils.SetActiveUI(groupOnIfMemberships, _isMembership);
		SharedUtils.SetActiveUI(groupOffIfMembership, !_isMembership);


		var product = inIAPDef.Product;
		_closeIAPWindowOnClose = CloseIAPWindowOnClose;

		if(_tween != null)
		{
			_tween.gameObject.transform.localScale = CoreSharedUtils.One;
		}

		// Cleared first, so any IAP that is not an auto-renewing membership leaves the recurring
		// message empty.
		labelRecurringMessage.text = string.Empty;

		// With no store product the name, price and recurring labels keep whatever text they held,
		// and _product is not replaced.
		if(product != null)
		{
			_product = product;
			
			labelName.text = LocalizationChartData.GetString(inIAPDef.iapName);
			string gemString = LocalizationChartData.GetString("2562");
			// Price text is a localized prefix, a space and the store's localized price string.
			labelPrice.text = gemString + " " + product.metadata.localizedPriceString;
			
			if(_isMembership)
			{
				labelPreviewTitle.text = LocalizationChartData.GetString(inIAPDef.marketingMessage);
			}

			// Only an auto-renewing membership gets the recurring text, filled with the localized
			// price and the duration. A duration of 1 picks one format key and any other value
			// picks the other.
			if(_isMembership && _iapDef.iapType == IAPDef.EIAPType.AUTOMATICALLY_RENEWABLE_SUBSCRIPTION)
			{
				if(_iapDef.membershipDuration == 1)
				{
					labelRecurringMessage.text = LocalizationChartData.Format("46922", product.metadata.localizedPriceString, _iapDef.membershipDuration.ToString());
				}
				else
				{
					labelRecurringMessage.text = LocalizationChartData.Format("46884", product.metadata.localizedPriceString, _iapDef.membershipDuration.ToString());
				}
			}
		}
		
		// The texture spinner stays up until the image loader calls OnTextureDownloaded.
		Loading(true);
		SharedUtils.SetIconUsingImageDefID(inIAPDef.detailsImageRef, texture, SharedUtils.EImageQuality.DeviceHigh, OnTextureDownloaded);
		// Rows from a previous setup are removed before the coroutine adds new ones to the same
		// table.
		ClearIncludedList();

		SharedUtils.SetActiveUI(groupHasVideo, !string.IsNullOrEmpty(_movieURL));

		StartCoroutine(AddIncludedItems());

		// For memberships the name label is set a second time and ends up showing the marketing
		// message rather than the IAP name.
		if(_isMembership)
		{
			labelName.text = LocalizationChartData.GetString(_iapDef.marketingMessage);
			SetMembershipPerks();
		}
	}
	
#endregion

#region bundles
	
	/// <summary>
	/// Shows the bundle groups and hides both membership groups, sets the currency icon and price,
	/// and opens the currency window. It then loads the detail image and rebuilds the content rows.
	/// </summary>
	public void Setup(BundlePackDef inBundlePack)
	{
		// disable the IAP group, enable the Bundle group.
		SharedUtils.SetActiveUI(groupIAP, false);
		SharedUtils.SetActiveUI(groupBundles, true);
		SharedUtils.SetActiveUI(groupOnIfMemberships, false);
		SharedUtils.SetActiveUI(groupOffIfMembership, true);

		
		// set the currency icon.
		SharedUtils.SetCurrencyIcon(inBundlePack.CurrencyType, spriteCurrency);
		// The currency window is opened with CurrencyType.Gems whatever the bundle's own currency
		// type is; OnClose closes it again.
		UI_Window_Currency.Open(CurrencyType.Gems, false);

		// Check to see if the marketing is set
		bool hasMarketing = false;

		// The first marketing entry decides visibility: the list must be non-empty and its first
		// string neither "-1" nor empty. For example ["-1", "x"] hides the message and ["x", "y"]
		// shows it, and the slideshow then gets the whole list.
		if(inBundlePack.marketingMessages.Count > 0 && inBundlePack.marketingMessages[0] != "-1")
			hasMarketing = !string.IsNullOrEmpty(inBundlePack.marketingMessages[0]);

		SharedUtils.SetActiveUI(groupBundleMessage, hasMarketing);

		if(hasMarketing)
		{
			// Setup the message
			UI_StringSlideshow s = GetComponentInChildren<UI_StringSlideshow>();
			
			if(s != null)
			{
				s.Setup(inBundlePack.marketingMessages);
			}
		}

		if(_tween != null)
		{
			_tween.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
		}

		_closeIAPWindowOnClose = false;
		labelName.text = LocalizationChartData.GetString(inBundlePack.localizedNameID);
		// The cost is written into the first UILabel found under groupBundles.
		groupBundles.GetComponentInChildren< UILabel >().text = inBundlePack.GetCost().ToString();

		_bundlePackDef = inBundlePack;

		Loading(true);
		SharedUtils.SetIconUsingImageDefID(_bundlePackDef.imageDetailRef, texture, SharedUtils.EImageQuality.DeviceHigh, OnTextureDownloaded);
		
		ClearIncludedList();
		SharedUtils.SetActiveUI(groupHasVideo, !string.IsNullOrEmpty(_movieURL));
		StartCoroutine(AddIncludedItems());
	}
#endregion

#region private functions

	/// <summary>
	/// Fills the included-items table from _iapDef, from _bundlePackDef, or from both when both are
	/// set, then sizes the background texture to fit. It is a coroutine so it can wait for the
	/// table to lay itself out before measuring.
	/// </summary>
	public IEnumerator AddIncludedItems()
	{
		if(_iapDef != null)
		{
			// Sapphires show as one row of formatted count plus a localized word, with a fixed
			// image id and no preview list.
			if(_iapDef.sapphires > 0)
			{
				string name = null;
				name = SharedUtils.FormatNumber(_iapDef.sapphires) + " " + LocalizationChartData.GetString("20461");
				
				AddIncludedItem(name, "29498", false, null);
			}

			// A fully transparent color means "keep the label's own color" in SetIAPMessage; only
			// a duration of 6 supplies a real color.
			Color c = new Color(0,0,0,0);
			if(_iapDef.membershipDuration == 6)
				c = SharedUtils.SetColor(109, 71, 3);

			SetIAPMessage(LocalizationChartData.GetString(_iapDef.marketingMessage), c);
			
			// "-1" in bonusMessage hides every bonus group; otherwise each group's first label
			// gets the localized bonus text.
			bool isBonus = _iapDef.bonusMessage != "-1";
			for (int i = 0; i < groupBonusMessage.Length; i++) 
			{
				SharedUtils.SetActiveUI(groupBonusMessage[i], isBonus);
				if (isBonus)
				{
					UILabel label = groupBonusMessage[i].gameObject.GetComponentInChildren< UILabel >();
					if (label)
					{
						label.text =  LocalizationChartData.GetString(_iapDef.bonusMessage);
					}
				}
			}


		}
		// Each content kind becomes one or more rows, and each row may carry a list of defs for
		// the preview. These flags record whether the bundle has other content, which decides the
		// gem row's wording later.
		if(_bundlePackDef != null)
		{
			// loop through the Avatars
			bool hasAvatar =  (_bundlePackDef.avatars.Count > 0);
			bool hasDens   =  (_bundlePackDef.dens.Count > 0);
            bool hasAvatarAccessory   =  (_bundlePackDef.avatarAccessories.Count > 0);
            bool hasDenAccessory =  (_bundlePackDef.denAccessories.Count > 0);

            // Each avatar gets its own row; the list is created fresh for each one, so it holds
            // just that avatar for the preview.
            for(int i = 0; i < _bundlePackDef.avatars.Count; ++i)
            {
                AvatarDef def = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(_bundlePackDef.avatars[i], true);
                List<PurchasableDef> purchDefs = new List<PurchasableDef>();
	            if(!purchDefs.Contains(def))
                {
		            purchDefs.Add(def);
                }
                AddIncludedItem(LocalizationChartData.GetString(def.localizedNameID), def.iconDefID, false, purchDefs);
            }
			
			// Pets are looked up in the pet chart, and only defs flagged isPet get a row.
			for(int i = 0; i < _bundlePackDef.pets.Count; ++i)
            {
				AvatarDef def = ChartDataObject<AvatarDef, PetChartData>.GetDefWithDefID(_bundlePackDef.pets[i], true);
				
				if(def.isPet)
				{
					List<PurchasableDef> purchDefs = new List<PurchasableDef>();
					if(!purchDefs.Contains(def))
					{
						purchDefs.Add(def);
					}
					AddIncludedItem(LocalizationChartData.GetString(def.localizedNameID), def.iconDefID, false, purchDefs);
				}
            }
			
			// loop through the Dens
			for(int i = 0; i < _bundlePackDef.dens.Count; ++i)
			{
				// Dens always use the same fixed image id instead of the den's own icon.
				DenDef def = ChartDataObject<DenDef, DenChartData>.GetDefWithDefID(_bundlePackDef.dens[i], true);
				List<PurchasableDef> purchDefs = new List<PurchasableDef>();
				if(!purchDefs.Contains(def))
				{
					purchDefs.Add(def);
				}
                AddIncludedItem(LocalizationChartData.GetString(def.localizedNameID), "21572", false, purchDefs);
			}

            // Groups the accessories by their set and adds one row per set, showing the set's name
            // and icon and carrying every accessory in the set, not only those in the bundle.
            if(_bundlePackDef.avatarAccessories.Count > 0)
            {
                List<AccessoryGroup> avAccGroupList = new List<AccessoryGroup>();
                AvatarAccessorySetDef setDef = null;
                List<PurchasableDef> iconDisplayList = new List<PurchasableDef>();

                // loop through Avatar Accessories
                for(int i = 0; i < _bundlePackDef.avatarAccessories.Count; ++i)
                {
                    // Ids that don't resolve to a def are skipped.
                    AvatarAccessoryDef accDef = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(_bundlePackDef.avatarAccessories[i], true);
                    if(accDef == null)
                    {
                        continue;
                    }
                    // setDef lives outside the loop, so an accessory with no set reuses the set of
                    // an earlier accessory in the list. Only when no earlier one had a set is it
                    // skipped.
                    if(accDef.BelongsToSetDef != null)
                    {
                        setDef = accDef.BelongsToSetDef;
                    }
                    if(setDef == null)
                    {
                        continue;
                    }
                    
                    AvatarAccessoryDef avAccDef = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(_bundlePackDef.avatarAccessories[i], true);
                    
                    AccessoryGroup groupItemDef = null;
                    // Linear search by reference for an existing group for this set, so each set
                    // gets at most one group.
                    for(int j = 0; j < avAccGroupList.Count; ++j)
                    {
                        if(avAccGroupList[j].avAccSetDef == setDef)
                        {
                            groupItemDef = avAccGroupList[j];
                            break;
                        }
                    }
                    
                    if(groupItemDef == null)
                    {
                        groupItemDef = new AccessoryGroup();
                        groupItemDef.avAccSetDef = setDef;
                        // A new group is filled with every accessory id of the set, so the preview
                        // list is the full set.
                        for(int j = 0; j < groupItemDef.avAccSetDef.accessoryIDs.Count; ++j)
                        {
                            AvatarAccessoryDef itemDef = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(groupItemDef.avAccSetDef.accessoryIDs[j], true);
                            groupItemDef.avAccList.Add(itemDef);
                        }
                        avAccGroupList.Add(groupItemDef);
                    }
                    
                    // Accessories missing from their set's list go into iconDisplayList, which
                    // adds no row here.
                    if(!groupItemDef.avAccList.Contains(avAccDef))
                    {
                        iconDisplayList.Add(avAccDef);
                    }
                    
                }
                
                // One row per set, in order of first appearance in the bundle.
                for(int j = 0; j < avAccGroupList.Count; ++j)
                {
                    if(avAccGroupList[j].avAccSetDef == null)
                    {
                        continue;
                    }
                    string nameID = LocalizationChartData.GetString(avAccGroupList[j].avAccSetDef.localizedNameID);
                    string imageID = avAccGroupList[j].avAccSetDef.iconDefID;
                    AddIncludedItem(nameID, imageID, false, avAccGroupList[j].avAccList);
                }
            }
		
            // loop through den Accessories
            if(_bundlePackDef.denAccessories.Count > 0)
            {

                List<PurchasableDef> lstDisplayList = new List<PurchasableDef>();
                List<PurchasableDef> lstPetDisplayList = new List<PurchasableDef>();
                
                // A single den accessory gets a row under its own name. It uses the fixed
                // furniture image, or for a pet toy (any allowedPetIDs) the pet-type icon from
                // SharedUtils.GetPetTypeIconDef.
                if(_bundlePackDef.denAccessories.Count == 1)
                {
                    for(int i = 0; i < _bundlePackDef.denAccessories.Count; ++i)
                    {
                        DenAccessoryDef newPurch = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(_bundlePackDef.denAccessories[i], true);
                        bool isPetToy = newPurch.allowedPetIDs.Count > 0;
                        if(!isPetToy)
                        {
                            if(!lstDisplayList.Contains(newPurch))
                                lstDisplayList.Add(newPurch);

                            AddIncludedItem(LocalizationChartData.GetString(newPurch.localizedNameID),"21574",false, lstDisplayList);
                        }   
                        else
                        {
                            if(!lstPetDisplayList.Contains(newPurch))
                                lstPetDisplayList.Add(newPurch);

                            ImageDef def = SharedUtils.GetPetTypeIconDef(newPurch.allowedPetIDs);
                            AddIncludedItem(LocalizationChartData.GetString(newPurch.localizedNameID),def.defID,false, lstPetDisplayList);
                        }
                    }
                }
                else
                {
                    // With several den accessories, plain items and pet toys go into two
                    // de-duplicated lists. For example two chairs and one pet toy give a "21860"
                    // row holding both chairs and a row named after the one toy with its pet icon.
                    for(int i = 0; i < _bundlePackDef.denAccessories.Count; ++i)
                    {
                        DenAccessoryDef newPurch = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(_bundlePackDef.denAccessories[i], true);
                        bool isPetToy = newPurch.allowedPetIDs.Count > 0;
                        if(!isPetToy)
                        {
                            if(!lstDisplayList.Contains(newPurch))
                                lstDisplayList.Add(newPurch);
                        }
                        else
                        {
                            if(!lstPetDisplayList.Contains(newPurch))
                                lstPetDisplayList.Add(newPurch);
                        }
                    }
                    
                    if(lstDisplayList.Count > 0)
                        AddIncludedItem(LocalizationChartData.GetString("21860"),"21574",false, lstDisplayList);
                    // Two or more pet toys share one row with a fixed name and image; exactly one
                    // keeps its own name and pet-type icon.
                    if(lstPetDisplayList.Count > 1)
                        AddIncludedItem(LocalizationChartData.GetString("36147"),"36148",false, lstPetDisplayList);
                    else if(lstPetDisplayList.Count == 1)
                    {
                        DenAccessoryDef newAcc = lstPetDisplayList[0] as DenAccessoryDef;
                        ImageDef def = SharedUtils.GetPetTypeIconDef(newAcc.allowedPetIDs);
                        AddIncludedItem(LocalizationChartData.GetString(newAcc.localizedNameID),def.defID,false, lstPetDisplayList);
                    }   
                }
            }
			
			if(_bundlePackDef.denAudio.Count > 0)
			{
				List<PurchasableDef> purchDefs = new List<PurchasableDef>();
				// One audio track gets a row under its own name. Several share one row that
				// carries the whole list and is named after the entry at the last loop index.
				if(_bundlePackDef.denAudio.Count == 1)
				{
					// Music
					for(int i = 0; i < _bundlePackDef.denAudio.Count; ++i)
					{
						DenAudioDef def = ChartDataObject<DenAudioDef, DenAudioChartData>.GetDefWithDefID(_bundlePackDef.denAudio[i], true);
						if(!purchDefs.Contains(def))
						{
							purchDefs.Add(def);
						}
                        AddIncludedItem(LocalizationChartData.GetString(def.localizedNameID), "32133", false, purchDefs);
					}
				}
				else
				{
					int previewIndex = -1;
					for(int i = 0; i < _bundlePackDef.denAudio.Count; ++i)
					{
						DenAudioDef def = ChartDataObject<DenAudioDef, DenAudioChartData>.GetDefWithDefID(_bundlePackDef.denAudio[i], true);
						if(!purchDefs.Contains(def))
						{
							purchDefs.Add(def);
						}
						previewIndex = i;
					}
					
					if(previewIndex != -1)
					{
						AddIncludedItem(LocalizationChartData.GetString(purchDefs[previewIndex].localizedNameID), "32133", false, purchDefs);
					}
				}
			}
			
			// Gems
			if(_bundlePackDef.gems > 0)
			{
				
				// Gems count as a bonus when the bundle also has avatars, dens or either kind of
				// accessory; pets and audio don't count. The flag picks the wording key and is
				// passed to the row.
				bool isGemBonus =  hasAvatar || hasAvatarAccessory || hasDens || hasDenAccessory;
				string name = null;
				
				string quantityStr = SharedUtils.FormatNumber(_bundlePackDef.gems);
				if(isGemBonus)
				{
					name = quantityStr + " " + LocalizationChartData.GetString("22009");
				}
				else
				{
					name = quantityStr + " " + LocalizationChartData.GetString("20462");
				}
				
				AddIncludedItem(name, "21573", isGemBonus, null);
			}
		}
		
		// Refresh Grid
		gridBundleDetails.repositionNow = true;
		
		// Wait to see if table actually repositions
		yield return null;
		// The table is flagged to reposition and then three frames pass before measuring, so the
		// rows destroyed by ClearIncludedList are gone and the new rows are in place.
		yield return null;
		yield return null;
		
		// Membership IAPs use a fixed height for the membership widgets and skip the measurement.
		if(_iapDef != null && SharedUtils.IAPIncludesMembership(_iapDef))
		{
			textureIncludedItemsBG.height = 900; // hardset the size where the membership widgets are.
			yield break;
		}
		
		// Calculate the height of the panel.
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(gridBundleDetails.transform);
		
		// The background is as tall as the table's content plus 80; for example 520 units of rows
		// give a height of 600.
		textureIncludedItemsBG.height = Mathf.RoundToInt(bounds.size.y + 80);

	}
	
	/// <summary>
	/// The texture argument is ignored; the callback only hides the image spinner.
	/// </summary>
	private void OnTextureDownloaded(Texture2D inTexture)
	{
		Loading(false);
	}


	/// <summary>
	/// Clones the row template under the table and resets its local scale and position. It then
	/// passes the text, image id, bonus flag, preview list, this window and the current _iapDef to
	/// the row's Setup.
	/// </summary>
	private void AddIncludedItem(string inLocalizedName, string imageDefId, bool isGemBonus = false,
	                             List<PurchasableDef> inItemList = null)
	{
		
		UI_Btn_IAP_Included_Item btn = SharedUtils.Instance(templateIncludedItem) as UI_Btn_IAP_Included_Item;
		btn.transform.parent = gridBundleDetails.transform;
		btn.transform.localScale = CoreSharedUtils.One;
		btn.transform.localPosition = CoreSharedUtils.Zero;

		btn.Setup(inLocalizedName, imageDefId, isGemBonus, this, inItemList, _iapDef);
	}
	
	/// <summary>
	/// Destroy takes effect at the end of the frame, so childCount stays the same during this loop
	/// and every child is reached by index.
	/// </summary>
	private void ClearIncludedList()
	{
		for(int i = 0; i < gridBundleDetails.transform.childCount; i++)
		{
			Transform t = gridBundleDetails.transform.GetChild(i);
			Destroy(t.gameObject);
		}
	}
	
	/// <summary>
	/// Shows or hides the spinner over the detail image.
	/// </summary>
	private void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoadingTexture, inValue);
	}
	
	/// <summary>
	/// Shows or hides the spinner over the purchase button.
	/// </summary>
	private void LoadingPurchase(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoadingPurchase, inValue);
	}
#endregion

#region memberships
	[Header("Membership")]
	public GameObject groupOnIfMemberships;
	public GameObject groupOffIfMembership;
	public GameObject membershipBenefitPrefab;
	public UITable tableMembershipBenefits;
	public UILabel labelIncludesXMonthsOf;
	/// <summary>
	/// Cleared at each IAP Setup and filled only for auto-renewing memberships.
	/// </summary>
	public UILabel labelRecurringMessage;
	/// <summary>
	/// Set from the IAP by each IAP Setup; read by the purchase result, fullscreen and membership
	/// layout code.
	/// </summary>
	bool _isMembership;
	/// <summary>
	/// Account state recorded in Purchase, before the store is called.
	/// </summary>
	bool _wasMember;

	/// <summary>
	/// Spawns the benefit widgets into their table, then picks the months text key by whether the
	/// duration is exactly 1.
	/// </summary>
	private void SetMembershipPerks()
	{
		SharedUtils.SpawnMembershipBenefits(tableMembershipBenefits, membershipBenefitPrefab, 80, false, _iapDef);
		
		if(_iapDef.membershipDuration == 1)
		{
			labelIncludesXMonthsOf.text = LocalizationChartData.Format("38614", _iapDef.membershipDuration);
		}
		else
		{
			labelIncludesXMonthsOf.text = LocalizationChartData.Format("38612", _iapDef.membershipDuration);
		}
	}
#endregion

#region iap
	/// <summary>
	/// Visibility depends on _iapDef.marketingMessage not being "-1", while the text shown is the
	/// already localized string passed in.
	/// </summary>
	private void SetIAPMessage(string inString, Color inColor)
	{
		bool isMarketing = _iapDef.marketingMessage != "-1";
		for (int i = 0; i < groupIAPMessage.Length; i++) 
		{
			SharedUtils.SetActiveUI(groupIAPMessage[i], isMarketing);
			if (isMarketing)
			{
				UILabel label = groupIAPMessage[i].gameObject.GetComponentInChildren< UILabel >();
				if (label)
				{
					label.text = inString;
					
					// A zero-alpha color leaves the label's existing color in place, so only a
					// real color overrides it.
					if(inColor.a != 0)
					{
						label.color = inColor;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// On success a star particle popup opens and every window closes; on both success and failure
	/// the purchase spinner is hidden.
	/// </summary>
	private void OnBundleBuyMessage(BundleBuyMessage inMsg)
	{
		if(inMsg.Success)
		{
			UI_Popup_Particles.Open(UI_Popup_Particles.Style.Stars);
			AJPWWindowManager.CloseAll(true);
		}
		
		LoadingPurchase(false);
	}
	/// <summary>
	/// Success closes the windows that may have led here, then this window, then runs the follow-up
	/// popup and tracking. Failures map some reasons to their own localized popups and any other
	/// reason to a generic one.
	/// </summary>
	private void OnPurchaseResponse(IAPPurchaseResponseMessage inMessage)
	{
		// Only the response listener is removed here; the deferral listener stays registered until
		// a deferral message arrives.
		CoreMessageManager.RemoveListener<IAPPurchaseResponseMessage>("OnIAPPurchaseResponse",OnPurchaseResponse);

		if(inMessage.Success)
		{

			AJPWWindowManager.CloseWindow("UI_Window_AvatarSwitch");
			AJPWWindowManager.CloseWindow("UI_Window_AvatarCreate");
            AJPWWindowManager.CloseWindow("UI_Popup_Currency");
			AJPWWindowManager.CloseWindow("UI_Window_CreateAName");
			AJPWWindowManager.CloseWindow("UI_Window_IAP");

			Close();
			OnPurchaseSuccessful();
		}
		else
		{
			switch(inMessage.FailureReason)
			{
			case IAPFailureReason.UNREDEEMED:
				AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("33435"), string.Empty);
				break;
			case IAPFailureReason.COULD_NOT_CONNECT_TO_ITUNES_STORE:
				AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("33796"));
				break;
			// The user cancelled, so no popup is shown.
			case IAPFailureReason.USER_CANCELLED:
				break;
			default:
				AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("21826"));
				break;
			}
		}

		LoadingPurchase(false);
	}

	/// <summary>
	/// A deferred purchase only removes its own listener, shows a localized notice and hides the
	/// spinner.
	/// </summary>
	private void OnPurchaseDeferred(IAPPurchaseDeferredMessage inMessage)
	{
		CoreMessageManager.RemoveListener<IAPPurchaseDeferredMessage>("OnIAPDeferral",OnPurchaseDeferred);
		
		AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("32571"), string.Empty);
		
		LoadingPurchase(false);
	}
	
	private void OnPurchaseSuccessful()
	{
		// The duration popup shows only for a membership bought by an account that was already a
		// member; a duration of 1 picks a different format key.
		if(_isMembership && _wasMember)
		{
			string duration = "39031";
            if(_iapDef.membershipDuration == 1)
            {
               duration = "39032";
            }
			string body = LocalizationChartData.Format(duration,_iapDef.membershipDuration);
			
			AJPWWindowManager.QueuePopupOK(body, string.Empty);
		}
		
		// Tracking uses the Google Play product id; an empty id skips both tracking calls.
		string productId = "";
		productId = _iapDef.googlePlayProductID;
		
		if(productId.Length > 0)
		{
			string isoCurrencyCode = PreciseLocale.GetCurrencyCode();
			
			Product p = IAPManager.instance.GetProductWithId(productId);
			
			if(p != null)
			{
				StringStringDictionary eventValues = new StringStringDictionary();
				
				// AppsFlyer gets the device currency code, a purchase event with the localized
				// price as revenue and the sapphire count as quantity.
				AppsFlyer.setCurrencyCode(isoCurrencyCode);
				
				eventValues.Add("af_currency", isoCurrencyCode);
				eventValues.Add("af_revenue", p.metadata.localizedPrice.ToString());
				eventValues.Add("af_quantity", _iapDef.sapphires.ToString());
				AppsFlyer.trackRichEvent("af_purchase", eventValues);

				// The Unity Analytics product name is the server tier, a slash and the store
				// product id, with the localized price and currency code.
				string serverType = GlobalSettingsManager.instance.serverTier.ToString();
				Analytics.Transaction(serverType + "/" + p.definition.id, p.metadata.localizedPrice, isoCurrencyCode);

			}
		}
	}
#endregion
#region menu items

	/// <summary>
	/// Plays the movie through the shared player only when a URL is set.
	/// </summary>
	public void BtnClicked_WatchVideo()
	{
		if(!string.IsNullOrEmpty(_movieURL))
		{	
			StartCoroutine(MoviePlayer.GlobalPlayMovie(_movieURL));
		}	
	}
	
	public void OpenFullscreen()
	{
		ToggleFullscreen(true);
	}

	public void CloseFullsceen()
	{
		ToggleFullscreen(false);
	}

	/// <summary>
	/// Does nothing while a 3D preview is showing or when the IAP includes a membership. Otherwise
	/// the detail image moves from the small texture to the fullscreen one or back, so only one of
	/// them holds it at a time.
	/// </summary>
	public void ToggleFullscreen(bool inValue)
	{
		if(_previewing || SharedUtils.IAPIncludesMembership(_iapDef))
		{
			return;
		}

		SharedUtils.SetActiveUI(groupFullscreen, inValue);

		// The currency window's group is hidden while fullscreen is on and shown again when it
		// turns off.
		if (UI_Window_Currency.instance != null)
		{
			SharedUtils.SetActiveUI(UI_Window_Currency.instance.groupOnOff, !inValue);
		}

		if(inValue)
		{
			textureFullScreen.transform.localScale = new Vector3(.8f, .8f, 1);
			textureFullScreen.mainTexture = texture.mainTexture;
			texture.mainTexture = null;
			
			// The fullscreen image starts at 0.8 scale and eases up to full size over 0.25
			// seconds.
			textureFullScreen.transform.DOScale(1, 0.25f).SetEase(Ease.OutCubic);
		}
		else
		{
			texture.mainTexture = textureFullScreen.mainTexture;
			textureFullScreen.mainTexture = null;
		}
	}
#endregion
#region preview
	[Header("Fullscreen")]
	public GameObject groupFullscreen;
	public UITexture textureFullScreen;

	[Header("Preview")]
	public Transform previewParentTransform;
	public UISprite spritePreviewBG;
	public UILabel labelPreviewTitle;
	public GameObject pageDot;
	public UIGrid gridPageDots;
	public Color colorPageDotCurrent;
	public UITexture texturePreview;
	public UISprite spriteLoadingPreview;
	public UIWidget widgetPreview;
	public GameObject groupPreviewItemName;
	public UILabel labelPreviewItemName;
	public UITexture textureIsPetToy;

	/// <summary>
	/// Counts down in PreviewUpdate; each time it reaches zero the next preview item loads and
	/// LoadPreviewItem resets it to _slideshowTime.
	/// </summary>
	private float _slideshowTimer;
	private float _slideshowTime = 1.2f;
	private bool _previewing;
	/// <summary>
	/// Compared by reference, not by contents, to tell whether a row's list is already loaded.
	/// </summary>
	private List<PurchasableDef> _loadedPreviewList = new List<PurchasableDef>();
	private int _currentPreviewIndex;
	/// <summary>
	/// Caches the pet whose type icon is shown, so the icon is set again only when the pet changes.
	/// </summary>
	private AvatarDef _currentLoadedPetDef = null;
    private Camera _cameraPreview;

	/// <summary>
	/// One dot per preview item, kept only when there is more than one item; PreviewUpdate runs the
	/// slideshow only while this holds more than one.
	/// </summary>
	private List<GameObject> _spawnedPageDots = new List<GameObject>();
	/// <summary>
	/// Only the first item's load coroutine is stored here; slideshow loads started by
	/// PreviewUpdate are not.
	/// </summary>
	private Coroutine _previewLoadCoroutine = null;

	/// <summary>
	/// Opening with the list already loaded only plays the scale-up; a different list sets the
	/// title and reloads. Closing stops the stored load if it is still running, hides the loading
	/// sprite and plays the hide animation.
	/// </summary>
	public void SetPreview(bool inValue, string inPreviewName = "", List<PurchasableDef> inPurchDefs = null)
	{
		_previewing = inValue;

		if(inValue)
		{
			if(inPurchDefs == _loadedPreviewList)
			{
				PreviewScaleUp();
			}
			else
			{
				labelPreviewTitle.text = inPreviewName;
				LoadPreview(inPurchDefs);
			}
		}
		else
		{
			if(_previewLoadCoroutine != null)
			{
				StopCoroutine(_previewLoadCoroutine);
				LoadingPreview(false);
				_previewLoadCoroutine = null;
			}
			TogglePreviewAnimation(false);
		}
	}

	public void PreviewScaleUp()
	{
		TogglePreviewAnimation(true);
	}

	/// <summary>
	/// Showing fades in the preview title and widget, fades out the bundle message and name, and
	/// scales the model parent to 2.8. Hiding does the reverse and scales the parent to zero, all
	/// over 0.25 seconds.
	/// </summary>
	private void TogglePreviewAnimation(bool inValue)
	{
		float a;
		float b;
		Vector3 scale;
		float time = .25f;

		if(inValue)
		{
			a = 1;
			b = 0;
			scale = new Vector3(2.8f, 2.8f, 2.8f);
		}
		else
		{
			a = 0;
			b = 1;
			scale = Vector3.zero;
		}
		
		groupBundleMessage.GetComponent<UIWidget>().DOFade(b, time);
		labelName.DOFade(b, time);
		labelPreviewTitle.DOFade(a, time);
		widgetPreview.DOFade(a, time);
		
		previewParentTransform.DOScale(scale, time);
	}

	/// <summary>
	/// A null list or the list already loaded is ignored. Otherwise the old models, texture and
	/// page dots are cleared, the first item starts loading, and dots are spawned only when there
	/// are two or more items.
	/// </summary>
	private void LoadPreview(List<PurchasableDef> inPurchDefs)
	{
		if(inPurchDefs == null || inPurchDefs == _loadedPreviewList)
		{
			return;
		}

		_loadedPreviewList = inPurchDefs;
		texturePreview.mainTexture = null;
		SharedUtils.DestroyChildren(previewParentTransform);
		int count = inPurchDefs.Count;
		
		_spawnedPageDots.Clear();
		SharedUtils.DestroyChildren(gridPageDots.transform);
		
		_previewLoadCoroutine = StartCoroutine(LoadPreviewItem(0));
		// The per-item name shows only when there are several items to cycle through.
		SharedUtils.SetActiveUI(groupPreviewItemName, count > 1);
		
		if(count <= 1)
		{
			return;
		}
		
		for(int i = 0; i < count; i++)
		{
			SpawnPageDot();
		}
		
		gridPageDots.repositionNow = true;
		// LoadPreviewItem has already set this to 0 before its first yield; setting it here keeps
		// the dots starting at the first item.
		_currentPreviewIndex = 0;
	}

	/// <summary>
	/// Clones the dot prefab under the dot grid, resets its local transform and records it for
	/// PreviewUpdate.
	/// </summary>
	private void SpawnPageDot()
	{
		GameObject obj = SharedUtils.Instance(pageDot) as GameObject;
		obj.transform.parent = gridPageDots.transform;
		obj.transform.localPosition = CoreSharedUtils.Zero;
		obj.transform.localRotation = CoreSharedUtils.Identity;
		obj.transform.localScale = CoreSharedUtils.One;
		
		_spawnedPageDots.Add(obj);
	}

	/// <summary>
	/// The preview camera renders only while previewing. With more than one item, the dots are
	/// recolored every frame and the timer counts down toward the next item.
	/// </summary>
	private void PreviewUpdate()
	{
        if(_cameraPreview)
            _cameraPreview.enabled = _previewing;
		if(_previewing && _spawnedPageDots.Count > 1)
		{
			for(int i = 0; i < _spawnedPageDots.Count; i++)
			{
				SetPageDotSelected(_spawnedPageDots[i], (i == _currentPreviewIndex));
			}
			
			_slideshowTimer -= Time.deltaTime;
			
			if(_slideshowTimer <= 0)
			{
				int newIndex = 0;
				
				// Wraps around: with three items, index 2 moves to 0.
				if(_currentPreviewIndex + 1 >= _loadedPreviewList.Count)
				{
					newIndex = 0;
				}
				else
				{
					newIndex = _currentPreviewIndex + 1;
				}
				
				// LoadPreviewItem resets the timer before its first yield, so only one load starts
				// each time the timer runs out.
				StartCoroutine(LoadPreviewItem(newIndex));
			}
		}
	}

	/// <summary>
	/// Colors the current dot with colorPageDotCurrent and the others white, writing the color only
	/// when it differs.
	/// </summary>
	private void SetPageDotSelected(GameObject inDotObject, bool inValue)
	{
		UISprite sprite = inDotObject.GetComponent<UISprite>();
		
		if(sprite)
		{
			if(inValue && sprite.color != colorPageDotCurrent)
			{
				sprite.color = colorPageDotCurrent;
			}
			else if(!inValue && sprite.color != Color.white)
			{
				sprite.color = Color.white;
			}
		}
	}

	/// <summary>
	/// Loads one preview model, positions it and sets the item name, the pet-type icon and the den
	/// music preview. It then removes the child at index 0 when the model parent holds more than
	/// one child, and plays the scale-up.
	/// </summary>
	private IEnumerator LoadPreviewItem(int inIndex = -1)
	{
		// The loading sprite fades in only for the first item; slideshow steps switch items
		// without it.
		LoadingPreview(inIndex == 0);
		
		PurchasableDef purchDef = _loadedPreviewList[inIndex];
		_currentPreviewIndex = inIndex;
		
		ObjectCacheManager.instance.ClearCachedObject(previewParentTransform.gameObject);
		// Reset before waiting on the model, so PreviewUpdate doesn't start another load while
		// this one runs.
		_slideshowTimer = _slideshowTime;
		
		yield return StartCoroutine(SharedUtils.GetModel(previewParentTransform.gameObject, texturePreview, purchDef));
		
		AvatarDef avDef = purchDef as AvatarDef;
		bool isAvatar = avDef != null;

		if(isAvatar)
		{
			// Avatars and pets sit 100 units lower than other models.
			previewParentTransform.transform.localPosition = new Vector3(0,-100,0);
		}
		else
		{
			previewParentTransform.transform.localPosition = CoreSharedUtils.Zero;
		}

		// The pet icon is hidden first and shown again only for pets and pet toys.
		SharedUtils.SetActiveUI(textureIsPetToy.gameObject, false);
		if(isAvatar && avDef.isPet)
		{
			SharedUtils.SetActiveUI(textureIsPetToy.gameObject, true);
			if(avDef != _currentLoadedPetDef)
			{
				List<string> defs = new List<string>();
				defs.Add(avDef.defID);
				SharedUtils.SetPetTypeIcon(defs, textureIsPetToy);

				_currentLoadedPetDef = avDef;
			}
		}
		
		// A den audio item plays as a den music preview, and any other item restores the original
		// den music.
		DenAudioDef denAudioDef = purchDef as DenAudioDef;
		bool isDenAudio = denAudioDef != null;
		
		if(isDenAudio)
		{
			DenMusicSwitcher.PreviewDenMusic(denAudioDef.defID);
		}
		else
		{
			DenMusicSwitcher.ResumeOriginalMusic();
		}
		
		DenAccessoryDef denItemDef = purchDef as DenAccessoryDef;
		bool isDenAccessory = denItemDef != null;
		
		bool isPetToy = false;

		if(isDenAccessory)
		{
			isPetToy = denItemDef.allowedPetIDs.Count > 0;
			
			if(isPetToy)
			{
				// The first allowed pet is used only for the cache check; the icon itself is built
				// from the full allowed pet list.
				AvatarDef actDef = ChartDataObject<AvatarDef, PetChartData>.GetDefWithDefID(denItemDef.allowedPetIDs[0], true);

				SharedUtils.SetActiveUI(textureIsPetToy.gameObject, true);
			
				if(actDef != _currentLoadedPetDef)
				{
					SharedUtils.SetPetTypeIcon(denItemDef.allowedPetIDs, textureIsPetToy);
					
					_currentLoadedPetDef = actDef;
				}
			}
		}
		
		labelPreviewItemName.text = LocalizationChartData.GetString(purchDef.localizedNameID);
		
		// When the model parent holds more than one child, only the child at index 0 is destroyed.
		if(previewParentTransform.childCount > 1)
		{
			for(int i = 0; i < previewParentTransform.childCount; i++)
			{
				Transform child = previewParentTransform.GetChild(i);
				
				if(i == 0)
				{
					Destroy(child.gameObject);
				}
			}
		}
		
		LoadingPreview(false);
		PreviewScaleUp();
	}

	/// <summary>
	/// Fades the preview loading sprite to fully visible or invisible over 0.15 seconds.
	/// </summary>
	private void LoadingPreview(bool inValue)
	{
		float time;
		float vol;

		if(inValue)
		{
			time = 0.15f;
			vol = 1f;
		}
		else
		{
			time = 0.15f;
			vol = 0f;
		}

		spriteLoadingPreview.DOFade(vol, time);
	}

#endregion
}
