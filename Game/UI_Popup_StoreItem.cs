/*
 * Drives the store popup that previews one purchasable item, shows its price, ownership and
 * badges, and sends the purchase. A caller sets the item with SetStoreItemInfo or
 * UpdateWindowPropertiesFromShop, and SpawnAccessory then loads the currency skin, the preview
 * model and the labels through SetData and SetupIsOwned. BtnClicked_Buy hands the item to
 * StoreManager, and the network buy messages subscribed in MOnEnable come back through the OnBuy
 * overloads. On success the item goes into the inventory, the effects play, and the window closes
 * after Invoke delays. The typed def fields, _colorIndex and _allowChangeColor are shared state
 * between these steps, so each spawn recomputes them from _purchasableDef.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using DG.Tweening;
using FENSANOR.NGUI;

#pragma warning disable 618

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Popup_StoreItem : AJPWWindow
{
	public UILabel labelItemName						= null;
	public UILabel labelItemPrice						= null;
	public UITexture iconItem							= null;
	public UIWidget clipBackground						= null;
	/// <summary>
	/// Found in MAwake among this window's children; SpawnAccessory turns it off for item types
	/// that have no accessory model, such as dens, audio, pack status and currency exchange.
	/// </summary>
	private UI_SpinWithMouse _spinScript				= null;
	public GameObject groupPriceTag						= null;
	public UISprite spritePriceTag						= null;
	public GameObject groupPriceTag2					= null;
	public UISprite spritePriceTag2						= null;
	public UILabel labelItemPrice2						= null;
	/// <summary>
	/// Records the currency whose skin was last applied; SetSkin compares against it to skip
	/// downloading the same skin again.
	/// </summary>
	private CurrencyType _currencyType;
	/// <summary>
	/// Set true only at the end of SpawnAccessory; until then SetSkin always downloads, even when
	/// the currency matches _currencyType.
	/// </summary>
	private bool _initialSetupComplete					= false;
	public CoreAudioSource purchaseSuccessSound;

	/// <summary>
	/// Assigned in MAwake and cleared in MOnDestroy, so instance is null whenever no popup object
	/// is alive.
	/// </summary>
	private static UI_Popup_StoreItem _instance			= null;

	/// <summary>
	/// Filled by StoreManager.SetStoreStatus for non-rare items; its groupStatus is hidden again in
	/// MOnDisable.
	/// </summary>
	public UI_Btn_Master.ObjectStoreStatus status			= null;

	public GameObject groupProcessing					= null;
	public GameObject groupCloseButton					= null;
	public GameObject groupButtons						= null;
	public GameObject groupPurchased					= null;
	public UIButton buttonBuy							= null;
	public UIButton buttonTryOn							= null;
	public UIButton buttonSwapColor						= null;
	public GameObject groupLoading						= null;
	public GameObject groupFinishedLoading				= null;
	public GameObject inputBlocker						= null;

	public UITexture textureIsInteractive				= null;

	/// <summary>
	/// Colour variant sent with the purchase and stored with the inventory item; SpawnAccessory
	/// resets it to 0 and SwapColor replaces it through the out parameter of
	/// SharedUtils.ChangeColor.
	/// </summary>
	private int _colorIndex								= 0;
	/// <summary>
	/// When false, Loading hides the buy button and SetData hides the price tag and try-on button,
	/// so the popup only previews the item.
	/// </summary>
	private bool _allowPurchase							= false;
	private string _storeDefID							= null;

	/// <summary>
	/// The item currently shown; the typed def fields below are casts of it and must be recomputed
	/// whenever it changes.
	/// </summary>
	public PurchasableDef _purchasableDef				= null;
	/// <summary>
	/// The first child of spawnedItemParent after SharedUtils.GetModel runs; Processing hides it
	/// while a purchase is pending.
	/// </summary>
	private GameObject _spawnedItem						= null;
	private GameObject _prevSpawnedItem					= null;
	public GameObject spawnedItemParent					= null;

	private Vector3 _rotationPoint						= Vector3.zero;

	public UITweener tweenOpenClose						= null;

	private Vector2 _mouseCurrent 						= Vector2.zero;
	private Vector2 _mousePrior 						= Vector2.zero;

	/// <summary>
	/// MUpdate copies this to groupOnOff every frame, so other code can hide the popup content by
	/// setting this flag alone.
	/// </summary>
	public bool isVisible								= true;

	public GameObject groupOnOff						= null;

	public UISprite iconCurrency						= null;
	public UISprite iconCurrency2						= null;

	public GameObject groupIsInteractive				= null;
	public GameObject groupIsSet						= null;
	public GameObject groupIsSetLoading					= null;
	public UITexture textureSet							= null;

	public PurchaseObjects purchase;
	/// <summary>
	/// Inspector group of effect references. ResetPurchaseTweens restores bgScale and spriteScrim,
	/// and the closing paths switch groupTrailFX.
	/// </summary>
	[System.Serializable]
	public struct PurchaseObjects
	{
		public Transform transformBottomLeft;
		public Transform transformBottonRight;
		public Transform transformCenter;
		public Transform bgScale;
		public UISprite spriteScrim;
		public GameObject groupTrailFX;
	}

	//--------------------------------
	//Enable Disable buttons
	private bool _allowChangeColor										= false;
	/// <summary>
	/// True when the den accessory allows any pet IDs. It is assigned only when the accessory's
	/// data object loads, and BtnClicked_IsInteractiveDenItem reads it to choose the popup text.
	/// </summary>
	private bool _isPetToy												= false;
	/// <summary>
	/// The colliders switched by ToggleBoxColliders; they are off while a colour swap runs and
	/// after the purchase effects start, and come back on in EnableButtons.
	/// </summary>
	public BoxCollider[] disableCollidersAfterPurchase;

	//--------------------------------
	//Already Owned
	[Header( "Already Owned" )]
	public GameObject groupOwned										= null;
	public UILabel labelQuantityOwned									= null;
	/// <summary>
	/// Count of owned copies of the current def, computed by SetupIsOwned and shown by
	/// BtnClicked_OwnedItem.
	/// </summary>
	private int _numOwned												= 0;
	//--------------------------------
	//Sapphires
	[Header( "Sapphires" )]
	public GameObject groupSapphires										= null;

	/// <summary>
	/// Exactly one of these typed views is non-null for a def of that type; the others stay null
	/// after the casts in SetStoreItemInfo and SpawnAccessory.
	/// </summary>
	private DenAccessoryDef denAccDef 									= null;
	private AvatarAccessoryDef avatarAccDef								= null;
	private DenDef denDef 												= null;
	private PackStatusDef packStatusDef									= null;
	private AvatarDef avDef												= null;
	private DenAudioDef denAudioDef										= null;
	private CurrencyExchangeDef currencyExchangeDef						= null;

	//--------------------------------
	// Wallpaper 
	[Header( "Wallpaper" )]
	public GameObject groupIsWallpaper                                  = null;

	//--------------------------------
	// Flooring 
	[Header( "Flooring" )]
	public GameObject groupisFlooring                                   = null;
	//--------------------------------
	// Pet Clothing 
	[Header( "Pet Clothing" )]
	public GameObject groupIsPetClothing                                   = null;

	//--------------------------------
	// Fitting Room
	[Header( "FittingRoom" )]
	public GameObject groupTween                                        = null;
	public Transform transFittingRoomClosed                             = null;
	public Transform transFittingRoomOpen                               = null;
	public UIWidget widgetBG                                            = null;
	public GameObject groupItemName                                     = null;

	//--------------------------------
	// PrevNext
	[Header( "PreNextItems" )]
	public GameObject groupPrevNextItemButtons							= null;

	//--------------------------------
	//Rare
	[Header( "Rare" )]
	public GameObject groupIsRare                                       = null;

	//--------------------------------
	//Properties
	//--------------------------------
	public static UI_Popup_StoreItem instance { get { return _instance; } }
	/// <summary>
	/// Exposed so other code can read or set the colour variant that the next purchase will send.
	/// </summary>
	public int ColorIndex { get { return _colorIndex; } set { _colorIndex = value; } }

	//--------------------------------
	// Messages
	//--------------------------------
	public override void MAwake()
	{
		// Runs the base setup before registering the singleton and disabling the buttons; the
		// buttons stay disabled until Loading(false) runs after the item finishes loading.
		base.MAwake();

		_instance = this;
		_spinScript = gameObject.GetComponentInChildren<UI_SpinWithMouse>();

		if ( buttonBuy != null )
		{
			buttonBuy.isEnabled = false;
		}
		if ( buttonSwapColor != null )
		{
			buttonSwapColor.isEnabled = false;
		}
		if ( buttonTryOn != null )
		{
			buttonTryOn.isEnabled = false;
		}
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		_instance = null;
	}

	public override void MOnEnable()
	{
		base.MOnEnable();

		// Clears any processing state and effect changes left from a previous opening before the
		// popup is shown again.
		Processing( false );
		ResetPurchaseTweens();
		UI_HUD.instance.Loading( false );

		// Every listener added here has a matching RemoveListener in MOnDisable with the same
		// channel and handler, so buy replies are handled only while the popup is enabled.
		CoreMessageManager.AddListener<DenHotspotItemBuyMessage>( "Network.dob", OnBuy, string.Empty );
		CoreMessageManager.AddListener<DenRoomBuyMessage>( "Network.drb", OnBuy, string.Empty );
		CoreMessageManager.AddListener<ClothingBuyMessage>( "Network.ib", OnBuy, string.Empty );
		CoreMessageManager.AddListener<PetClothingBuyMessage>( "Network.ipb", OnBuy, string.Empty );
		CoreMessageManager.AddListener<DenItemBuyMessage>( "Network.dib", OnBuy, string.Empty );
		CoreMessageManager.AddListener<DenAudioBuyMessage>( "Network.dmb", OnBuy, string.Empty );
		// Currency exchange and pack status replies use handlers that pass -1 as the inventory ID,
		// because those purchases add nothing to the inventory.
		CoreMessageManager.AddListener<CurrencyExchangeMessage>( "Network.$cx", OnBuyCurrencyExchange, string.Empty );
		CoreMessageManager.AddListener<PackStatusBuyMessage>( "Network.#sb", OnBuyPackStatus, string.Empty );
	}

	public override void MOnDisable ()
	{
		base.MOnDisable();

		// Drops the set icon texture so a later item does not briefly show the previous set badge.
		textureSet.mainTexture = null;

		// The HUD is tweened back in only when the den customizer is not open.
		if ( !UI_DenCustomize.instance )
		{
			UI_HUD.instance.TweenIn();
		}
		SharedUtils.SetActiveUI( groupPurchased, false );
		// Destroys the preview model and clears its assets; the labels and buttons are reset on
		// the next lines so a reused popup starts blank.
		DestroySpawnedItem();
		ResetDisplayPriceAndNames();
		Loading( false );

		CoreMessageManager.RemoveListener<DenHotspotItemBuyMessage>( "Network.dob", OnBuy, string.Empty );
		CoreMessageManager.RemoveListener<DenRoomBuyMessage>( "Network.drb", OnBuy, string.Empty );
		CoreMessageManager.RemoveListener<ClothingBuyMessage>( "Network.ib", OnBuy, string.Empty );
		CoreMessageManager.RemoveListener<PetClothingBuyMessage>( "Network.ipb", OnBuy, string.Empty );
		CoreMessageManager.RemoveListener<DenItemBuyMessage>( "Network.dib", OnBuy, string.Empty );
		CoreMessageManager.RemoveListener<DenAudioBuyMessage>( "Network.dmb", OnBuy, string.Empty );
		CoreMessageManager.RemoveListener<CurrencyExchangeMessage>( "Network.$cx", OnBuyCurrencyExchange, string.Empty );
		CoreMessageManager.RemoveListener<PackStatusBuyMessage>( "Network.#sb", OnBuyPackStatus, string.Empty );

		// Undoes any den music preview started by SetData for an audio item.
		CoreSceneMusic.ResumeOriginalMusic();

		AJPWWindowManager.CloseWindow( "UI_Popup_Currency", true );

		SharedUtils.SetActiveUI( status.groupStatus, false );

		SharedUtils.SetActiveUI( groupisFlooring, false );
		SharedUtils.SetActiveUI( groupIsInteractive, false );
		SharedUtils.SetActiveUI( groupIsPetClothing, false );
		SharedUtils.SetActiveUI( groupIsSet, false );
		SharedUtils.SetActiveUI( groupOwned, false );

		if ( UI_Window_FittingRoom.instance != null )
		{
			AJPWWindowManager.CloseWindow( "UI_Window_FittingRoom", true );
		}

		_allowChangeColor = false;
	}

	/// <summary>
	/// Counts how many copies of the current def the user owns. It picks one owned collection by
	/// def type, with avatar accessory first, then den accessory, den room and den audio. Other
	/// types leave the list empty, so the count stays 0. Because it relies on the typed fields, the
	/// casts for the current def must already have run.
	/// </summary>
	private void SetupIsOwned()
	{
		List<ClothingInfo> avatarAccessories 	= UserInfo.Me.User.avatarAccessories;
		List<DenAccessoryInfo> denAccessories	= UserInfo.Me.User.denAccessories;
		List<HotspotItemInfo> denItems 			= UserInfo.Me.User.hotspotItems;
		List<DenRoomItemInfo> denRooms 			= UserInfo.Me.User.denRooms;
		List<DenAudioItemInfo> denAudio 		= UserInfo.Me.User.denAudio;

		List<string> defIDs						= new List<string>();

		if ( avatarAccDef != null )
		{
			for ( int i = 0; i < avatarAccessories.Count; i++ )
			{
				if ( avatarAccessories[i] != null )
				{	
					defIDs.Add( avatarAccessories[i].def.defID );
				}
			}

		}
		else if ( denAccDef != null )
		{
			// Hotspot den accessories are stored in hotspotItems, not in denAccessories, so the
			// list is chosen by the def's hotSpotItem flag.
			if ( denAccDef.hotSpotItem )
			{
				for ( int i = 0; i < denItems.Count; i++ )
				{
					if ( denItems[i] != null )
					{
						defIDs.Add( denItems[i].def.defID );
					}
				}
			}
			else
			{
				for ( int i = 0; i < denAccessories.Count; i++ )
				{
					if ( denAccessories[i] != null )
					{
						defIDs.Add( denAccessories[i].def.defID );
					}
				}
			}
		}
		else if ( denDef != null )
		{
			for ( int i = 0; i < denRooms.Count; i++ )
			{
				if ( denRooms[i] != null )
				{
					defIDs.Add( denRooms[i].def.defID );
				}
			}
		}
		else if ( denAudioDef != null )
		{
			for ( int i = 0; i < denAudio.Count; i++ )
			{
				if ( denAudio[i] != null )
				{
					defIDs.Add( denAudio[i].def.defID );
				}
			}
		}

		// Each matching entry adds one, so for example two stored copies of the same defID give
		// _numOwned 2.
		_numOwned = 0;

		if ( _purchasableDef != null && defIDs != null )
		{
			for ( int i = 0; i < defIDs.Count; i++ )
			{
				if ( defIDs[i] == _purchasableDef.defID )
				{
					_numOwned += 1;
				}
			}
		}
		
		// With no copies the owned badge is hidden and the name label moves back to (-7, 16); with
		// copies the badge shows the count and the label shifts to (34, 17) to make room for it.
		if ( _numOwned == 0 )
		{
			SharedUtils.SetActiveUI( groupOwned, false );
			if ( labelItemName != null )
			{
				labelItemName.transform.localPosition = new Vector3( -7f, 16f, 0 );
				labelItemName.width = 584;
			}
		}
		else
		{
			SharedUtils.SetActiveUI( groupOwned, true );
			labelQuantityOwned.text = _numOwned.ToString();
			if ( labelItemName != null )
			{
				labelItemName.transform.localPosition = new Vector3( 34f, 17, 0 );
				labelItemName.width = 584;
			}
		}
	}

	/// <summary>
	/// Refreshes the visibility of the swap-colour button every frame, so code only needs to set
	/// _allowChangeColor for the button to appear or disappear.
	/// </summary>
	public override void MUpdate()
	{
		base.MUpdate();
		SharedUtils.SetActiveUI( groupOnOff, isVisible );
		SharedUtils.SetActiveUI( buttonSwapColor.gameObject, _allowChangeColor );
	}

	/// <summary>
	/// Sets the item without spawning its model; callers such as RecycleHandler call SpawnUIItem
	/// afterwards. The typed casts here exclude pack status and currency exchange, which
	/// SpawnAccessory sets later.
	/// </summary>
	public void SetStoreItemInfo( string inStoreID, PurchasableDef inPurchasableDef, bool inAllowPurchase = true )
	{
		_storeDefID = inStoreID;
		_purchasableDef = inPurchasableDef;
		_allowPurchase = inAllowPurchase;

		SharedUtils.SetCurrencyIcon( _purchasableDef.CurrencyType, iconCurrency );
		SharedUtils.SetCurrencyIcon( _purchasableDef.CurrencyType, iconCurrency2 );
	
		denAccDef 		= _purchasableDef as DenAccessoryDef;
		avatarAccDef 	= _purchasableDef as AvatarAccessoryDef;
		denDef 			= _purchasableDef as DenDef;
		avDef 			= _purchasableDef as AvatarDef;
		denAudioDef 	= _purchasableDef as DenAudioDef;
		
		if ( denAccDef != null )
		{
			// Colour swapping needs more than one colour def: a count of 1 gives false and a count
			// of 2 gives true.
			_allowChangeColor = denAccDef.colorDefIDs.Count > 1;
		}
		else if ( avatarAccDef != null )
		{
			_allowChangeColor = avatarAccDef.colorDefIDs.Count > 1;
		}		
		else if ( avDef != null )
		{
			// Avatar defs get a 0.7 scale on the model parent, and this branch leaves
			// _allowChangeColor at its previous value.
			spawnedItemParent.transform.localScale = new Vector3( 0.7f, 0.7f, 0.7f );
		}
		else
		{
			_allowChangeColor = false;
		}

		ResetDisplayPriceAndNames();
		// SetData runs as a coroutine on this component, so it stops if the popup is deactivated
		// while the set icon loads.
		StartCoroutine( SetData() );

		if ( SingletonManagerBase<AnalyticsManager>.instance != null )
		{
			// Sends the popup's analytics event with the item name and the current level's
			// defName.
			AnalyticsDef analyticsDef 	= ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID( "17467" );
			string partPurchased		= SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.defName;		
			SingletonManagerBase<AnalyticsManager>.instance.AJEvent( analyticsDef, _purchasableDef.defName, partPurchased );
		}
	}

	private void ResetDisplayPriceAndNames()
	{
		if ( labelItemName != null )
		{
			labelItemName.text = string.Empty;
		}
		if ( labelItemPrice != null )
		{
			labelItemPrice.text = string.Empty;
		}
		if ( labelItemPrice2 != null )
		{
			labelItemPrice2.text = string.Empty;
		}
	}

	/// <summary>
	/// Downloads and applies the skin for the item's currency. It returns at once when that
	/// currency's skin is already applied after the first full setup. Gems, Sapphires and Tickets
	/// each have a skin; any other currency downloads nothing but is still recorded as the current
	/// one.
	/// </summary>
	private IEnumerator SetSkin( CurrencyType inCurrencyType )
	{
		if ( _currencyType == inCurrencyType && _initialSetupComplete )
		{
			yield break;
		}

		// Shows the loading group in place of the finished content while the skin downloads.
		LoadingSkin( true );

		switch ( inCurrencyType )
		{
			case CurrencyType.Gems:
				yield return GCR.instance.StartCoroutine( DownloadAndSetSkin( SingletonManagerBase<SkinManager>.instance.skinGems, this.gameObject ) );
				break;
			case CurrencyType.Sapphires:
				yield return GCR.instance.StartCoroutine( DownloadAndSetSkin( SingletonManagerBase<SkinManager>.instance.skinSapphires, this.gameObject ) );
				break;
			case CurrencyType.Tickets:
				yield return GCR.instance.StartCoroutine( DownloadAndSetSkin( SingletonManagerBase<SkinManager>.instance.skinTickets, this.gameObject ) );
				break;
		}

		// Keeps an open currency window on the same skin; this call is started without waiting for
		// it.
		if ( UI_Window_Currency.instance != null )
		{
			GCR.instance.StartCoroutine( UI_Window_Currency.instance.SetSkin( inCurrencyType ) );
		}

		SharedUtils.SetActiveUI( groupSapphires, inCurrencyType == CurrencyType.Sapphires );
		
		LoadingSkin( false );
		// Stored only after the download finishes, so a second call during a download does not
		// match and will download again.
		_currencyType = inCurrencyType;
	}

	/// <summary>
	/// Subscribed to the recycle window's close event. It reopens this popup for the same item and
	/// respawns its model, then unsubscribes so it runs once per subscription.
	/// </summary>
	public void RecycleHandler( AJPWWindow w )
	{
		StartCoroutine( AJPWWindowManager.OpenBundledWindow( "UI_Popup_StoreItem" ) );
		SetStoreItemInfo( _storeDefID, _purchasableDef );
		SpawnUIItem();

		UI_Window_RecycleItem.instance.OnCloseEvent.RemoveListener( RecycleHandler );
	}

	//--------------------------------
	// Button callbacks
	//--------------------------------
	public void BtnClicked_Buy()
	{
		// A pet accessory needs at least one pet; with none, the need-pet popup is queued and
		// nothing is sent.
		if ( avatarAccDef != null && avatarAccDef.isPetAccessory && UserInfo.Me.User.Pets.Count == 0 )
		{
			AJPWWindowManager.QueuePopup( "UI_Popup_NeedPet", null, LocalizationChartData.GetString( "43897" ) );
			return;
		}

		// The model is hidden and the buttons disabled until a buy reply arrives through OnBuy or
		// OnPurchasedHandled runs.
		Processing( true );
		Loading( true );
		// The store type is chosen by def type: currency exchange and pack status have their own
		// types, and all other defs use the default call.
		if ( _purchasableDef is CurrencyExchangeDef )
		{
			StoreManager.PurchaseItem( _purchasableDef, _storeDefID, _colorIndex, OnPurchasedHandled, StoreManager.EStoreType.CURRENCYEXCHANGE );
		}
		else if ( _purchasableDef is PackStatusDef )
		{
			StoreManager.PurchaseItem( _purchasableDef, _storeDefID, _colorIndex, OnPurchasedHandled, StoreManager.EStoreType.PACKSTATUS );
		}
		else
		{
			StoreManager.PurchaseItem( _purchasableDef, _storeDefID, _colorIndex, OnPurchasedHandled );
		}

		// When the user cannot purchase the item, the processing and loading state is reversed at
		// once, so the item and buttons come back.
		if ( UserInfo.Me.CanPurchase( _purchasableDef ) == false )
		{
			Processing( false );
			Loading( false );
		}
	}
	/// <summary>
	/// Callback given to StoreManager.PurchaseItem; it only ends the processing state, and the
	/// buttons are re-enabled in the buy handlers.
	/// </summary>
	private void OnPurchasedHandled()
	{
		Processing( false );
	}

	public void BtnClicked_TryOn()
	{
		// Pet try-on is allowed only for a pet accessory while the user has a current pet; avatar
		// accessories are passed false.
		bool canTryOn = avatarAccDef != null && avatarAccDef.isPetAccessory && UserInfo.Me.User.CurrentPetInfo != null;
		// Opens the fitting room the first time; when it is already open, it is set up again for
		// the current item.
		if ( UI_Window_FittingRoom.instance == null )
		{
			UI_Window_FittingRoom.Open( _purchasableDef, _allowChangeColor, canTryOn );
		}
		else
		{
			UI_Window_FittingRoom.instance.Setup( _purchasableDef, _allowChangeColor, canTryOn );
		}
	}
	public void BtnClicked_SwapColor()
	{
		StartCoroutine ( SwapColor() );
	}
	/// <summary>
	/// Disables the collider list for 0.2 seconds around a colour change, so clicks cannot start a
	/// second swap at once.
	/// </summary>
	private IEnumerator SwapColor()
	{
		ToggleBoxColliders( false );
		SharedUtils.ChangeColor( _spawnedItem, _purchasableDef, _colorIndex, out _colorIndex );
		yield return new WaitForSeconds( 0.2f );
		ToggleBoxColliders( true );
	}

	private void DestroySpawnedItem()
	{
		// First we need to delete any crap in spawnedItemParent that might throw things off
		if( spawnedItemParent.transform.childCount > 0 )
		{
			// Destroy takes effect at the end of the frame, so childCount does not shrink inside
			// this loop and every child is visited.
			for( int i = 0; i < spawnedItemParent.transform.childCount; i++ )
			{
				Transform child = spawnedItemParent.transform.GetChild( i );
				Destroy( child.gameObject );
			}
		}

		if( _spawnedItem != null )
		{
			Destroy( _spawnedItem.gameObject );
		}
		_spawnedItem = null;
		iconItem.mainTexture = null;
		CoreSharedUtils.ClearAssets( true );
	}

	public void BtnClicked_NextItem()
	{
		// IndexOf gives -1 for an item not in the shop list; -1 < Count - 1 then holds and the
		// first item is chosen.
		int index = UI_Shop.instance.PurchasableDefs.IndexOf( _purchasableDef );

		// The postfix increments move the index forward by one in total. With 3 items at index 1,
		// the test compares 1 < 2, then reads index 2. At index 2 the test fails and the list
		// wraps to index 0.
		if ( index++ < UI_Shop.instance.PurchasableDefs.Count - 1 )
		{
			_purchasableDef = UI_Shop.instance.PurchasableDefs[index++];
		}
		else
		{
			_purchasableDef = UI_Shop.instance.PurchasableDefs[0];
		}

		LoadNewItem();
	}

	public void BtnClicked_PrevItem()
	{
		int index = UI_Shop.instance.PurchasableDefs.IndexOf( _purchasableDef );

		// The same pattern in reverse. At index 2 the test compares 2 > 0 and reads index 1; at
		// index 0, or -1 when not found, it wraps to the last item.
		if ( index-- > 0 )
		{
			_purchasableDef = UI_Shop.instance.PurchasableDefs[index--];
		}
		else
		{
			_purchasableDef = UI_Shop.instance.PurchasableDefs[UI_Shop.instance.PurchasableDefs.Count - 1];
		}

		LoadNewItem();
	}

	/// <summary>
	/// Reloads the popup for _purchasableDef with the shop's store ID, which goes through
	/// SpawnAccessory.
	/// </summary>
	public void LoadNewItem()
	{
		UpdateWindowPropertiesFromShop( UI_Shop.instance.storeDefID, _purchasableDef );
	}

	private void PlayPurchaseFX()
	{
		// The input blocker turns off while the purchase effect tweens play; ResetPurchaseTweens
		// turns it back on at the next enable.
		SharedUtils.SetActiveUI( inputBlocker, false );
		UIUtils.PlayTweenGroup( "UI_Popup_StoreItem_PurchaseFX", true, true );
		AJPWWindow win = AJPWWindowManager.GetWindow( "UI_Window_Shop" );
		if ( win != null && win.IsOpen )
		{
			// The extra fly-to-HUD tween group runs only while the shop window is open.
			UIUtils.PlayTweenGroup( "UI_Popup_StoreItem_PurchaseFXToHUD", true, true );
		}

		// Turning the group off and on in one call makes its components receive OnDisable and
		// OnEnable again, even if it was already active.
		SharedUtils.SetActiveUI( groupPurchased, false );
		SharedUtils.SetActiveUI( groupPurchased, true );
		AJPWWindowManager.CloseWindow( "UI_Popup_Currency", true );
		DisableButtons();
	}

	/// <summary>
	/// Sets the item like SetStoreItemInfo but goes straight to the full SpawnAccessory reload. The
	/// coroutine is started on GCR.instance instead of on this component.
	/// </summary>
	public void UpdateWindowPropertiesFromShop( string inStoreDefID, PurchasableDef inPurchasableDef, bool inAllowPurchase = true )
	{
		_allowPurchase = inAllowPurchase;
		_purchasableDef = inPurchasableDef;
		_storeDefID = inStoreDefID;

		SharedUtils.SetCurrencyIcon( _purchasableDef.CurrencyType, iconCurrency );
		SharedUtils.SetCurrencyIcon( _purchasableDef.CurrencyType, iconCurrency2 );
		GCR.instance.StartCoroutine( SpawnAccessory() );
	}

	public void SpawnUIItem()
	{
		StartCoroutine( SpawnAccessory() );
	}
	/// <summary>
	/// Loads everything for the current def in order: skin, currency window, type flags, preview
	/// model, then labels through SetData. The buttons stay disabled from the first Loading(true)
	/// to the final Loading(false).
	/// </summary>
	private IEnumerator SpawnAccessory()
	{
		Loading( true );

		yield return GCR.instance.StartCoroutine( SetSkin( _purchasableDef.CurrencyType ) );

		if ( UI_Window_Currency.instance == null )
		{
			// The currency window opens with the skin currency just recorded by SetSkin.
			UI_Window_Currency.Open( _currencyType, true );
		}

		yield return null;
		bool interactive = false;

		denAccDef 			= _purchasableDef as DenAccessoryDef;
		avatarAccDef 		= _purchasableDef as AvatarAccessoryDef;
		denDef 				= _purchasableDef as DenDef;
		packStatusDef		= _purchasableDef as PackStatusDef;
		denAudioDef 		= _purchasableDef as DenAudioDef;
		currencyExchangeDef = _purchasableDef as CurrencyExchangeDef;
		if ( denAccDef != null )
		{
			DenAccessoryDataObject data = null;
			// Den accessories with data load their data object to decide the interactive badge: it
			// shows for pet toys, with the pet-type icon, or for items with any social info, with
			// a fixed image.
			if ( SharedUtils.DenAccDefHasData( denAccDef ) )
			{
				string dataPath 			= denAccDef.fullBundleID + "/Data";
				yield return StartCoroutine( ObjectCacheManager.instance.GetCachedObject<DenAccessoryDataObject>( dataPath, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, ( DenAccessoryDataObject loadedObj ) =>
				{
					data = loadedObj;
				} ) );
				
				if ( data != null )
				{	
					_isPetToy = denAccDef.allowedPetIDs.Count > 0;
					if ( data.socialInfo.Count > 0 || _isPetToy )
					{
						interactive = true;
						if ( _isPetToy )
						{
							SharedUtils.SetPetTypeIcon( denAccDef.allowedPetIDs, textureIsInteractive );
						}
						else
						{
							SharedUtils.SetIconUsingImageDefID( "33924", textureIsInteractive );
						}
					}
				}
			}

			_allowChangeColor = denAccDef.colorDefIDs.Count > 1;
			SharedUtils.SetActiveUI( groupIsWallpaper, denAccDef.itemType == DenAccessoryDef.EItemType.WALLPAPER );
			SharedUtils.SetActiveUI( groupisFlooring, denAccDef.itemType == DenAccessoryDef.EItemType.FLOORING );
		}
		else if ( avatarAccDef != null )
		{
			_allowChangeColor = avatarAccDef.colorDefIDs.Count > 1;
			SharedUtils.SetActiveUI( groupIsPetClothing, avatarAccDef.isPetAccessory );
		}
		else if ( packStatusDef != null || denDef != null || denAudioDef != null || currencyExchangeDef != null )
		{
			// These item types have no rotatable accessory model, so the spin script is turned off
			// and colour swap is disabled.
			if ( _spinScript )
			{
				_spinScript.enabled = false;
			}
			_allowChangeColor = false;
		}

		_colorIndex = 0;
		// Each new item starts at colour 0 with an unrotated parent, whatever the previous item
		// used.
		spawnedItemParent.transform.localRotation = CoreSharedUtils.Identity;

		DestroySpawnedItem();

		// Waits one frame so the Destroy calls from DestroySpawnedItem complete; afterwards child
		// 0 under spawnedItemParent is the newly loaded model, not an old one.
		yield return null;
		
		ObjectCacheManager.instance.ClearCachedObject( spawnedItemParent );
		
		yield return StartCoroutine( SharedUtils.GetModel( spawnedItemParent, iconItem, _purchasableDef ) );
		if( spawnedItemParent.transform.childCount > 0 )
		{
			Transform child = spawnedItemParent.transform.GetChild( 0 );
			_spawnedItem 	= child.gameObject;
		}

		// Removes every MeshCollider found under the model parent after the model loads.
		List<MeshCollider> colliders = spawnedItemParent.transform.GetAllChildMeshColliders();
		for ( int i = 0; i < colliders.Count; i++ )
		{
			if ( colliders[i] != null )
			{
				Destroy( colliders[i] );
			}
		}

		yield return StartCoroutine( SetData() );

		SharedUtils.SetActiveUI( groupIsInteractive, interactive );

		yield return null;
		// Marks the first full setup as done, which lets later SetSkin calls skip a matching
		// currency.
		_initialSetupComplete = true;

		Loading( false );
	}

	/// <summary>
	/// Fills the labels, badges and button visibility for _purchasableDef. It waits only when a set
	/// icon has to load. It calls SetupIsOwned last, so the owned badge uses the typed fields as
	/// they are at that point.
	/// </summary>
	private IEnumerator SetData()
	{
		string locName = _purchasableDef.localizedNameID;

		if ( labelItemName != null )
		{
			labelItemName.text = LocalizationChartData.GetString( locName );
		}
		if ( labelItemPrice != null )
		{
			labelItemPrice.text = SharedUtils.FormatNumber( _purchasableDef.GetCost() );
		}
		if ( labelItemPrice2 != null )
		{
			// Copies the first price label's text, so labelItemPrice must be assigned whenever
			// labelItemPrice2 is.
			labelItemPrice2.text = labelItemPrice.text;
		}

		// The price tag shows only outside the fitting room and when purchase is allowed.
		SharedUtils.SetActiveUI( groupPriceTag, UI_Window_FittingRoom.instance == null && _allowPurchase );

		bool isAvatarAccessory 	= avatarAccDef != null && !avatarAccDef.isPetAccessory;
		bool isPetAccessory 	= avatarAccDef != null && avatarAccDef.isPetAccessory && UserInfo.Me.User.CurrentPetInfo != null;

		// Try-on shows for a non-pet avatar accessory, or for a pet accessory while a pet is
		// current, and only when purchase is allowed.
		SharedUtils.SetActiveUI( buttonTryOn.gameObject, ( isAvatarAccessory || isPetAccessory ) && _allowPurchase );

		if ( UI_Shop.instance != null )
		{
			SharedUtils.SetActiveUI( groupPrevNextItemButtons, UI_Shop.instance.PurchasableDefs.Count > 1 );
		}
		else
		{
			SharedUtils.SetActiveUI( groupPrevNextItemButtons, false );
		}

		StoreManager.UpdatePriceTagColor( _purchasableDef, spritePriceTag, labelItemPrice, gameObject );
		StoreManager.UpdatePriceTagColor( _purchasableDef, spritePriceTag2, labelItemPrice2, gameObject );

		AvatarAccessoryDef avAccDef = _purchasableDef as AvatarAccessoryDef;
		// For an accessory that belongs to a set, the set icon texture is loaded and the set badge
		// shows; the loading group covers the badge until then.
		if ( avAccDef != null && avAccDef.BelongsToSetDef != null )
		{
			SharedUtils.SetActiveUI( groupIsSetLoading, true );
			ImageDef setImageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID( avAccDef.BelongsToSetDef.iconDefID );
			Texture2D myTex = null;
			// If the image def is missing, myTex stays null and the set badge shows with no
			// texture.
			if ( setImageDef != null )
			{
				yield return GCR.instance.StartCoroutine( ObjectCacheManager.instance.GetCachedObject<Texture2D>( setImageDef.bundleID, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, ( Texture2D loadedTexture ) =>
				{
					myTex = loadedTexture;
					Loading( false );
				} ) );
			}
			textureSet.mainTexture = myTex;
			textureSet.MakePixelPerfect();
			SharedUtils.SetActiveUI( groupIsSet, true );
			SharedUtils.SetActiveUI( groupIsSetLoading, false );
		}
		else
		{
			SharedUtils.SetActiveUI( groupIsSet, false );
		}

		DenAudioDef audioDef = _purchasableDef as DenAudioDef;
		if ( audioDef != null )
		{
			DenMusicSwitcher.PreviewDenMusic( audioDef.defID );
		}

		// Rare items show the rare badge in place of the store status.
		if ( _purchasableDef.isRare )
		{
			SharedUtils.SetActiveUI( groupIsRare, true );
		}
		else
		{
			SharedUtils.SetActiveUI( groupIsRare, false );
			StoreManager.SetStoreStatus( _purchasableDef, status );
		}

		// While the fitting room is open, it is refreshed for the new item through
		// BtnClicked_TryOn.
		if ( UI_Window_FittingRoom.instance != null )
		{
			BtnClicked_TryOn();
		}

		SetupIsOwned();
	}

	/// <summary>
	/// Inside the fitting room, success shows star particles and closes the popup. Otherwise it
	/// plays the purchase effects and sends the success analytics event.
	/// </summary>
	public void PurchaseSuccess()
	{
		CoreAudioManager.PlayUISound( purchaseSuccessSound );
		if ( UI_Shop.instance != null )
		{
			UI_Shop.instance.Refresh();
		}

		if ( UI_Window_FittingRoom.instance != null )
		{
			UI_Popup_Particles.Open( UI_Popup_Particles.Style.Stars );
			Close();
		}
		else
		{
			PlayPurchaseFX();
			if ( SingletonManagerBase<AnalyticsManager>.instance != null )
			{
				AnalyticsDef analyticsDef 	= ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID( "17466" );			
				SingletonManagerBase<AnalyticsManager>.instance.AJEvent( analyticsDef, _purchasableDef.defName, SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.defName );
			}
		}
	}

	/// <summary>
	/// Enables or disables the three buttons together and passes the state on to an open fitting
	/// room; the buy button is also hidden when purchase is not allowed.
	/// </summary>
	private void Loading( bool inLoading )
	{
		if ( buttonBuy != null )
		{
			buttonBuy.isEnabled = !inLoading;
			SharedUtils.SetActiveUI( buttonBuy.gameObject, _allowPurchase );
		}
		if ( buttonSwapColor != null )
		{
			buttonSwapColor.isEnabled = !inLoading;
		}
		if ( buttonTryOn != null )
		{
			buttonTryOn.isEnabled = !inLoading;
		}
		if ( UI_Window_FittingRoom.instance != null )
		{ 
			UI_Window_FittingRoom.instance.Loading( inLoading );
		}
	}

	private void LoadingSkin( bool inValue )
	{
		SharedUtils.SetActiveUI( groupLoading, inValue );
		SharedUtils.SetActiveUI( groupFinishedLoading, !inValue );
	}

	/// <summary>
	/// Currency exchange replies carry no inventory ID, so -1 is passed and OnBuy skips adding to
	/// the inventory for this def type.
	/// </summary>
	private void OnBuyCurrencyExchange<T>( T inMsg ) where T : ISuccessMessage
	{
		OnBuy( inMsg.Success, -1 );
	}

	/// <summary>
	/// A pack status purchase closes the shop first, if one is open, before the shared success
	/// handling.
	/// </summary>
	private void OnBuyPackStatus<T>( T inMsg ) where T : PackStatusBuyMessage
	{
		if ( UI_Shop.instance != null )
		{
			UI_Shop.instance.Close();
		}
		OnBuy( inMsg.Success, -1 );
	}

	/// <summary>
	/// Shared by the six item buy channels; the constraint lets one handler read both the success
	/// flag and the new inventory ID.
	/// </summary>
	private void OnBuy<T>( T inMsg ) where T : ISuccessMessage, IInventoryIDMessage
	{
		OnBuy( inMsg.Success, inMsg.InventoryID );
	}
	private void OnBuy( bool success, int invId )
	{
		// A failed purchase queues the error popup and re-enables the buttons, and the model and
		// inventory stay unchanged.
		if ( !success )
		{
			string title = LocalizationChartData.GetString( "17396" );
			string msg = LocalizationChartData.GetString( "32935" );
			AJPWWindowManager.QueuePopupOK( title, msg );
			Loading( false );
			return;
		}

		PurchaseSuccess();

		ItemInfo itemInfo = null;
		if ( _purchasableDef is CurrencyExchangeDef || _purchasableDef is DenAudioDef || _purchasableDef is PackStatusDef )
		{
			// Skip added to inventory because it isn't needed.
		}
		else
		{
			// The new ItemInfo is built from the def, the chosen colour index and the server's
			// inventory ID.
			itemInfo = UserInfo.Me.AddItemToInventory( _purchasableDef, _colorIndex, invId );
		}

		if ( _purchasableDef is AvatarAccessoryDef && Avatar_Local.instance )
		{
			// Skip because we're in the customize room and we'll do this when the window closes
			if ( UI_AvatarCustomizer.instance && UI_AvatarCustomizer.instance.IsOpen )
			{
				return;
			}

			// The cast relies on avatar accessories being added to the inventory as ClothingInfo.
			ClothingInfo accInfo = itemInfo as ClothingInfo;
			AvatarAccessoryDef avatarAccInfo = accInfo.def as AvatarAccessoryDef;
			// Pet accessories go to the active pet and the others to the avatar.
			if ( avatarAccInfo.isPetAccessory )
			{
				OnBuyPetAccessory( accInfo );
			}
			else
			{
				OnBuyAvatarAccessory( accInfo );
			}
		}
	}
	/// <summary>
	/// Asks to wear the new accessory and to remove whatever is on the same attach point. -1 marks
	/// an empty attach point, so the removal list then stays empty.
	/// </summary>
	private void OnBuyAvatarAccessory( ClothingInfo accInfo )
	{
		AvatarAccessoryDef avatarAccDef = accInfo.def as AvatarAccessoryDef;

		// Find the accessory on our body attached to the same attach point
		int currentAccessoryInvId = -1;
		ActorMeshAttachedAccessory ac = Avatar_Local.instance.Mesh.GetAttachedAccessoryOnAttachPoint( avatarAccDef.attachPoint );
		if ( ac != null )
		{
			currentAccessoryInvId = ac.info.invId;
		}

		// Only bother removing the existing accessory if we actually have one.
		List<int> itemsToUse = new List<int> { accInfo.invId };
		List<int> itemsToRemove = new List<int>();
		if ( currentAccessoryInvId != -1 )
		{
			itemsToRemove.Add( currentAccessoryInvId );
		}

		ClothingXtHandler.RequestUseItems( itemsToUse, itemsToRemove );
	}
	/// <summary>
	/// Pet version of the equip request; with no active pet, nothing is requested.
	/// </summary>
	private void OnBuyPetAccessory( ClothingInfo accInfo )
	{
		AvatarAccessoryDef avatarAccDef = accInfo.def as AvatarAccessoryDef;

		Actor_Pet pet = Avatar_Local.instance.ActivePet;

		if ( pet != null )
		{
			// Find the accessory on our pet attached to the same attach point
			int currentAccessoryInvId = -1;
			ActorMeshAttachedAccessory ac = pet.Mesh.GetAttachedAccessoryOnAttachPoint( avatarAccDef.attachPoint );
			if ( ac != null )
			{
				currentAccessoryInvId = ac.info.invId;
			}

			// Only bother removing the existing accessory if we actually have one.
			List<int> itemsToUse = new List<int> { accInfo.invId };
			List<int> itemsToRemove = new List<int>();
			if ( currentAccessoryInvId != -1 )
			{
				itemsToRemove.Add( currentAccessoryInvId );
			}

			ClothingXtHandler.RequestPetClothingUse( itemsToUse, itemsToRemove );
		}
	}
	/// <summary>
	/// Reads the result and inventory ID as named message parameters and passes them to the shared
	/// OnBuy.
	/// </summary>
	private void OnBuyOld( Message inMessage )
	{
		bool success	= inMessage.GetParam<bool>( "success" );
		int tempInvId	= inMessage.GetParam<int>( "invId" );
		OnBuy( success, tempInvId );
	}

	/// <summary>
	/// While processing, the preview model is hidden and the processing group shows in its place.
	/// </summary>
	private void Processing( bool inProcessing )
	{
		CoreSharedUtils.SetActive( _spawnedItem, !inProcessing );
		SharedUtils.SetActiveUI( groupProcessing, inProcessing );
	}

	private void DisableButtons()
	{
		ToggleBoxColliders( false );
	}

	private void EnableButtons()
	{
		ToggleBoxColliders( true );
	}

	/// <summary>
	/// With no shop open, plays the HUD's inventory-added animation for clothing, den items or
	/// dens; other types play none. It re-enables the colliders and closes 0.6 seconds later.
	/// </summary>
	public void EnableBuyButtonAndClose()
	{
		if ( UI_Shop.instance == null )
		{
			if( _purchasableDef is AvatarAccessoryDef )
			{
				UI_HUD.instance.PlayInventoryAddedClothing();
			}
			else if ( _purchasableDef is DenAccessoryDef || _purchasableDef is DenDef )
			{
				UI_HUD.instance.PlayInventoryAddedDenItem();
			}
		}
		EnableButtons();
		// Invoke looks up the method by name string, so renaming LocalClose would stop the delayed
		// close.
		Invoke( "LocalClose", 0.6f );
	}

	private void LocalClose()
	{
		SharedUtils.SetActiveUI( purchase.groupTrailFX, false );
		AJPWWindowManager.CloseWindow( "UI_Popup_StoreItem", true );
	}
	/// <summary>
	/// Null arrays and null entries are skipped, so unassigned collider slots are ignored.
	/// </summary>
	private void ToggleBoxColliders( bool inValue )
	{
		if( disableCollidersAfterPurchase != null )
		{
			for( int i = 0; i < disableCollidersAfterPurchase.Length; i++ )
			{
				if( disableCollidersAfterPurchase[i] != null )
				{
					disableCollidersAfterPurchase[i].enabled = inValue;
				}
			}
		}
	}

	/// <summary>
	/// Restores the values the purchase effects change: the background scale back to one, the scrim
	/// colour, and the input blocker turned off by PlayPurchaseFX.
	/// </summary>
	private void ResetPurchaseTweens()
	{
		purchase.bgScale.localScale 			= CoreSharedUtils.One;
		purchase.spriteScrim.color 				= SharedUtils.SetColor( 	0f, 0f, 0f, 	136f );
		SharedUtils.SetActiveUI( inputBlocker, true );
	}

	/// <summary>
	/// With the shop open the popup closes 0.6 seconds later. Without it, the trail effect shows
	/// and EnableBuyButtonAndClose runs after 0.5 seconds, which adds its own 0.6 seconds, so the
	/// close comes about 1.1 seconds after this call.
	/// </summary>
	public void TweenInHUDAfterPurchaseSpin()
	{
		if ( UI_Shop.instance != null )
		{
			EnableButtons();
			Invoke( "LocalClose", 0.6f );
		}
		else
		{
			SharedUtils.SetActiveUI( purchase.groupTrailFX, true );

			EnableButtons();
			Invoke( "EnableBuyButtonAndClose", 0.5f );
		}
	}
	//--------------------------------
	//Already owned and Is sets
	//--------------------------------
	public void BtnClicked_IsSet()
	{
		if ( _purchasableDef != null )
		{
			AvatarAccessoryDef avAccDef = _purchasableDef as AvatarAccessoryDef;
			string setName 				= LocalizationChartData.GetString( avAccDef.BelongsToSetDef.localizedNameID );
			string msg 					= LocalizationChartData.Format( "22023", setName );
			AJPWWindowManager.QueuePopupOK( msg, LocalizationChartData.GetString( "22026" ) );
		}
	}

	public void BtnClicked_IsInteractiveDenItem()
	{
		if ( _isPetToy )
		{
			string petToyDescription = string.Empty;
			// More than five allowed pets gives a generic description; otherwise the popup names
			// the pet type of the first allowed ID, for example allowedPetIDs[0] when there are
			// three.
			if ( denAccDef.allowedPetIDs.Count > 5 )
			{
				petToyDescription = LocalizationChartData.GetString( "38128" );
			}
			else
			{
				AvatarDef def 		= ChartDataObject<AvatarDef, PetChartData>.GetDefWithDefID( denAccDef.allowedPetIDs[0] );
				string petTypeName	= LocalizationChartData.GetString( def.petTypeNameDefId );
				petToyDescription = LocalizationChartData.Format( "33927", petTypeName );
			}
			AJPWWindowManager.QueuePopupOK( petToyDescription, LocalizationChartData.GetString( "22027" ) );
		}
		else
		{
			AJPWWindowManager.QueuePopupOK( LocalizationChartData.GetString( "17635" ), LocalizationChartData.GetString( "22027" ) );
		}
		
	}

	public void BtnClicked_OwnedItem()
	{
		// The localized string is formatted with the count from the last SetupIsOwned.
		AJPWWindowManager.QueuePopupOK( string.Format( LocalizationChartData.GetString( "28912" ), _numOwned.ToString() ), string.Empty );
	}
	public void BtnClicked_PetClothingIcon()
	{
		AJPWWindowManager.QueuePopupOK( LocalizationChartData.GetString( "43764" ), string.Empty );
	}

	/// <summary>
	/// Animates between the normal layout and the fitting-room layout over 0.5 seconds with
	/// InOutCubic easing. Opening first closes the settings window and hides the controls at once,
	/// while closing shows them again only when the height tween completes.
	/// </summary>
	public void ToggleFittingRoom( bool inValue )
	{
		if ( inValue )
		{
			AJPWWindowManager.CloseWindow( "UI_Window_Settings", true );
		}
		float duration 	= 0.5f;
		Ease ease 		= Ease.InOutCubic;

		if ( inValue )
		{
			ToggleObjects( !inValue );
			// Opening resizes the background from the closed size of 984 by 1075 to 1146 by 928,
			// matching the closing branch's targets.
			DOTween.To( () => widgetBG.height, x => widgetBG.height 	= x, 928, duration ).SetEase( ease );
			DOTween.To( () => widgetBG.width, x => widgetBG.width 		= x, 1146, duration ).SetEase( ease );

			groupTween.transform.DOLocalMove( transFittingRoomOpen.localPosition, duration ).SetEase( ease );
			groupTween.transform.DOScale( transFittingRoomOpen.localScale, duration ).SetEase( ease );
			groupIsSet.transform.DOLocalMoveX( 72.74f, duration ).SetEase( ease );

			groupItemName.transform.DOScale( 1.1f, duration ).SetEase( ease );

			groupPrevNextItemButtons.transform.DOScale( new Vector3( 1.1f, 1.1f, 1f ), duration ).SetEase( ease );
			// Each child of the prev/next group is scaled to 2 inside a parent scaled to 1.1.
			foreach( Transform child in groupPrevNextItemButtons.transform )
			{
				child.DOScale( new Vector3( 2.0f, 2.0f, 2.0f ), duration ).SetEase( ease );
			}

			if ( labelItemName != null )
			{
				labelItemName.fontSize = 100;
			}
		}
		else
		{
			DOTween.To( () => widgetBG.height, x => widgetBG.height 	= x, 1075, duration ).SetEase( ease ).OnComplete(() =>
			{
				ToggleObjects( true );
			} );
			DOTween.To( () => widgetBG.width, x => widgetBG.width 		= x, 984, duration ).SetEase( ease );

			groupTween.transform.DOLocalMove( transFittingRoomClosed.localPosition, duration ).SetEase( ease );
			groupTween.transform.DOScale( transFittingRoomClosed.localScale, duration ).SetEase( ease );
			groupIsSet.transform.DOLocalMoveX( 0.0f, duration ).SetEase( ease );

			groupItemName.transform.DOScale( 1.0f, duration ).SetEase( ease );
			if ( labelItemName != null )
			{
				labelItemName.fontSize = 60;
			}
		}
	}
	/// <summary>
	/// Shows or hides the main controls together. The second price tag always shows the opposite
	/// state of the first, and the sapphire group is always hidden.
	/// </summary>
	private void ToggleObjects( bool inValue )
	{
		SharedUtils.SetActiveUI( groupButtons, inValue );
		SharedUtils.SetActiveUI( groupCloseButton, inValue );
		SharedUtils.SetActiveUI( inputBlocker, inValue );

		SharedUtils.SetActiveUI( groupPriceTag, inValue );
		SharedUtils.SetActiveUI( groupPriceTag2, !inValue );
		SharedUtils.SetActiveUI( groupSapphires, false );
	}

	/// <summary>
	/// While a colour press is held, try-on is disabled, and the try-on handlers do the reverse, so
	/// only one of the two can be in use at a time.
	/// </summary>
	public void OnColorPressed()
	{
		buttonTryOn.isEnabled = false;
	}

	public void OnColorReleased()
	{
		buttonTryOn.isEnabled = true;
	}

	public void OnTryPressed()
	{
		buttonSwapColor.isEnabled = false;
	}

	public void OnTryReleased()
	{
		buttonSwapColor.isEnabled = true;
	}
}
