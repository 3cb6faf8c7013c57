using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Recycle list tile; Setup starts a coroutine that builds a 3D preview, marking the page item not
/// ready until the model or avatar is in place.
/// </summary>
[ManagedBehaviourManagerAttribute( "AJPWWindowManager" )]
public class UI_Btn_RecycleItem : ManagedBehaviour
{
	#region Variables
	/// <summary>
	/// The page system item
	/// </summary>
	private UI_PageSystemItem _pageSystemItem = null;

	/// <summary>
	/// The icon for this item
	/// </summary>
	public UITexture m_icon;

	/// <summary>
	/// Info related to the store item
	/// </summary>
	private PurchasedItemInfo _itemInfo;

	/// <summary>
	/// The loading icon
	/// </summary>
	public GameObject loading = null;

	/// <summary>
	/// The button thats clicked
	/// </summary>
	public UIButton button = null;

	/// <summary>
	/// the spawned attachment point
	/// </summary>
	private GameObject _attachGameObject = null;

	/// <summary>
	/// This is where they will spwanm to avoid NGUI culling
	/// issues
	/// </summary>
	public Transform avatarParent = null;

	/// <summary>
	/// The name of this item
	/// </summary>
	public UILabel labelItemName = null;

	/// <summary>
	/// The group telling the user this item can be recycled
	/// </summary>
	public GameObject groupIsInteractive = null;
	
	/// <summary>
	/// The group telling the user this item is set
	/// </summary>
	public GameObject groupIsSet = null;

	/// <summary>
	/// The group show they cant recycle this item
	/// </summary>
	public GameObject groupCantRecycle = null;

	/// <summary>
	/// Whether this item can be recycled.
	/// </summary>
	private bool _canRecycle = false;

	/// <summary>
	/// Whether this item has been selected on the page
	/// </summary>
	public GameObject groupSelected_ON = null;

	/// <summary>
	/// The check copy for when the item is not selected
	/// </summary>
	public GameObject groupSelected_OFF = null;

	/// <summary>
	/// Whether the item is selected for batch recycling
	/// </summary>
	private bool _selected = false;

	/// <summary>
	/// The label with the recycle price
	/// </summary>
	public UILabel labelRecyclePrice = null;

	/// <summary>
	/// The group with the cost to recycle
	/// </summary>
	public GameObject groupRecyclePrice = null;

	/// <summary>
	/// The recycle cost
	/// </summary>
	public int recycleCost = 0;

	/// <summary>
	/// The index of this purchased item
	/// </summary>
	public int index = 0;

	/// <summary>
	/// The panel that holds this button
	/// </summary>
	public UIWidget mainWidget = null;
	
	/// <summary>
	/// The blue frame that the background image sits on
	/// Using this for the width/height so we can update the size properly
	/// </summary>
	public UISprite spriteBG = null;

	/// <summary>
	/// The game object we are going to scale
	/// </summary>
	public Transform scaleTransform = null;
	
	/// <summary>
	/// Model spawning count, so that we can cull models if the game ever
	/// generates too many at once again.
	/// </summary>
	private static int _unloadCount = 0;
	#endregion

	#region Item Type Specific Elements
	/// <summary>
	/// The group with the sapphore symbol
	/// </summary>
	[Header( "Sapphire Item" )]
	public GameObject groupIsSapphireItem = null;

	/// <summary>
	/// The group with the ticket symbol
	/// </summary>
	[Header( "Ticket Item" )]
	public GameObject groupIsTicketItem = null;

	/// <summary>
	/// The group with the rare symbol
	/// </summary>
	[Header( "Rare" )]
	public GameObject groupIsRare = null;
	#endregion

	/// <summary>
	/// The store item that this button represents
	/// </summary>
	public PurchasedItemInfo itemInfo
	{
		get
		{
			return _itemInfo;
		}
	}

	/// <summary>
	/// Whether this item can be recycled.
	/// </summary>
	public bool CanRecycle
	{
		get
		{
			return _canRecycle;
		}
	}

	/// <summary>
	/// Sets the widget size
	/// </summary>
	public override void OnEnable()
	{
		base.OnEnable();
		
		// adjust size to smaller background
		if( spriteBG != null && mainWidget != null )
		{
			// The widget takes the background sprite's size, so layout follows the smaller frame.
			mainWidget.width = spriteBG.width;
			mainWidget.height = spriteBG.height;
		}
	}
	
	/// <summary>
	/// Unloads bundle resources.
	/// </summary>
	public override void OnDisable()
	{
		base.OnDisable();
		
		if( m_icon != null )
		{
			m_icon.mainTexture = null;
		}
	}

	/// <summary>
	/// Sets this item with the correct store item icon
	/// </summary>
	/// <param name="inInfo">The store item</param>
	/// <param name="itemIndex">The index into the array</param>
	/// <param name="inPageSystemItem">The parent page system item reference</param>
	public void Setup( PurchasedItemInfo inInfo, int itemIndex, UI_PageSystemItem inPageSystemItem )
	{
		// save index for accessing item info
		index = itemIndex;
		
		// save inInfo
		_itemInfo = inInfo;

		// save parent
		_pageSystemItem = inPageSystemItem;

		// if it doesnt exist dont setup
		PurchasableDef itemDef = inInfo.def as PurchasableDef;
		// If the def is not a PurchasableDef, everything after this is skipped, and any previous
		// label, price and preview stay on the tile.
		if( itemDef == null )
		{
			return;
		}

		// get the sub types
		PurchasableDef purchaseItem = inInfo.def as PurchasableDef;
		AvatarAccessoryDef avatarAccessoryItem = inInfo.def as AvatarAccessoryDef;

		// check if we are a set item
		if( avatarAccessoryItem != null )
		{
			// check and see if this accessory belongs to a set
			StartCoroutine( CheckIfSet( avatarAccessoryItem ) );
		}

		// mark whether this item can be recycled
		_canRecycle = purchaseItem.canRecycle;
		
		// setup text / icon properties
		string tempString = string.Empty;
		
		// we are an avatar, use the avatar name as the label
		if( inInfo is ActorInfo )
		{
			ActorInfo actorInfo = inInfo as ActorInfo;
			tempString = actorInfo.LocalizedName;
		}
		else
		{
			// all other item types
			tempString = LocalizationChartData.GetString( itemDef.localizedNameID);
		}

		// set the text and name
		labelItemName.text = tempString;
		// The object name is set to the localized item name.
		gameObject.name = tempString; // for debugging
		
		// toggle the can or not recycle sections
		SharedUtils.SetActiveUI( groupCantRecycle, !_canRecycle );

		// toggle the price section
		SharedUtils.SetActiveUI( groupRecyclePrice, _canRecycle );

		// get the recycle price
		recycleCost = purchaseItem.RecycleValue;
		
		// setup the item recycle cost
		string stringValue = SharedUtils.FormatNumber( recycleCost );
		labelRecyclePrice.text = stringValue;

		// check to see if we are a Sapphire item
		bool isSapphireItem = itemDef.IsPremium;
		
		// toggle the sapphire group
		SharedUtils.SetActiveUI( groupIsSapphireItem, isSapphireItem );
		
		// set the label to green
		if( isSapphireItem )
		{
			labelItemName.color = SharedUtils.colorIsSapphireLabel;
		}

		// check to see if we are a ticket item
		bool isTicketItem = itemDef.IsTicket;
		
		// toggle the ticket group
		SharedUtils.SetActiveUI( groupIsTicketItem, isTicketItem ); 
		
		// toggle the rare group
		SharedUtils.SetActiveUI( groupIsRare, purchaseItem.isRare );

		// create the icon
		StartCoroutine( SpawnModel() );
	}
	
	/// <summary>
	/// Spawns the avatar attachment point that this item will be placed on.
	/// </summary>
	/// <returns></returns>
	private void SpawnAttachPoint( bool isAvatar =  false)
	{
		// spawn the attachment object
		_attachGameObject = new GameObject( "Attachment" );
		
		// parent it
		if( isAvatar )
		{
			// Avatars are placed under avatarParent, and all other items under this button.
			_attachGameObject.transform.parent = avatarParent;
		}
		else
		{
			_attachGameObject.transform.parent = gameObject.transform;
		}
		
		// set the transform
		_attachGameObject.transform.localPosition = CoreSharedUtils.Zero;
		_attachGameObject.transform.localRotation = CoreSharedUtils.Identity;
		_attachGameObject.transform.localScale = CoreSharedUtils.One;
		
		// set the layer
		_attachGameObject.SetLayerRecursively( _attachGameObject.transform.parent.gameObject.layer );
	}

	/// <summary>
	/// Spawns the model for the normal avatar items, avatars, and dens
	/// </summary>
	/// <returns></returns>
	private IEnumerator SpawnModel()
	{
		// make sure item isnt listed as ready before spawning the model
		_pageSystemItem.itemReady = false;
		
		// only setup the button once its active
		while( !this.gameObject.activeInHierarchy )
		{
			yield return null;
		}

		// make sure its not cached
		SharedUtils.SetActiveUI( scaleTransform.gameObject, true );

		// start loading
		Loading( true );
		
		// get den infro
		DenRoomItemInfo denInfo = _itemInfo as DenRoomItemInfo;
		
		// get den accessory info
		DenAccessoryInfo denAccInfo = _itemInfo as DenAccessoryInfo;
		
		// get avatar accessory
		ClothingInfo avatarAccInfo = _itemInfo as ClothingInfo;

		// get actor info
		ActorInfo actorInfo = _itemInfo as ActorInfo;

		// get hotpsot item info
		HotspotItemInfo hotSpotItemInfo = _itemInfo as HotspotItemInfo;
		
		// the spawned avatar
		ActorBase avatarSpawned = null;

		// get den audio info
		DenAudioItemInfo denAudioInfo = _itemInfo as DenAudioItemInfo;

		// we try to keep and reuse previous attach points whenever possible, but in
		// some odd cases it can not be reused
		if( _attachGameObject != null )
		{
			// delete
			Destroy( _attachGameObject );
			
			// we need to make sure that our deletion is complete before parenting a new
			// item to it, as this is a parent item
			yield return null;
		}
		
		// spawn the attachment point with the correct parent
		SpawnAttachPoint( !( actorInfo == null ) );

		// get the model
		if( hotSpotItemInfo != null )
		{
			// get den item mesh
			yield return GCR.instance.StartCoroutine( SharedUtils.GetModel( _attachGameObject, m_icon, hotSpotItemInfo.def, hotSpotItemInfo.color1DefID, hotSpotItemInfo.color2DefID, hotSpotItemInfo.color3DefID, hotSpotItemInfo.color4DefID, true, true, true ) );
		}
		else if( denInfo != null )
		{
			// get den item mesh
			yield return GCR.instance.StartCoroutine( SharedUtils.GetModel( _attachGameObject, m_icon, denInfo.def, "-1", "-1", "-1", "-1", true, true, true ) );
		}
		else if( actorInfo != null )
		{
			// spawn the avatar if it isnt spawned yet
			if( avatarSpawned == null )
			{
				// start loading
				Loading( true );
			
				// spawn the avatar
				avatarSpawned = AvatarManager.CreateAvatarNow( "26494", actorInfo, Vector3.zero, Quaternion.identity, null );
			
				// stop here if it wasnt spawned instantly ( dont just poll the index )
				if( avatarSpawned == null )
				{
					// If the avatar is not created instantly, the tile is finished without a preview.
					if( UI_Window_RecycleItem.instance != null )
					{
						UI_Window_RecycleItem.instance.IncreaseRecycleItemsCycled();
					}
					Loading( false );
					_pageSystemItem.itemReady = true;
					yield break;
				}

				// sometimes the avatars are getting destroyed while they are spawning in so put a check in
				if( this == null )
				{
					// A destroyed Unity object compares equal to null, so the coroutine stops when
					// the tile is gone.
					yield break;
				}
				
				// FX will be loaded after this. Turn away FX to prevent FX accumulation issues.
				avatarSpawned.transform.SetActiveFXRecursively( false );

				// move it over
				if( avatarSpawned.transform.parent != null && _attachGameObject != null )
				{
					avatarSpawned.transform.parent = _attachGameObject.transform;

					// position it correctly
					AvatarDef avatarDef = actorInfo.def as AvatarDef;
					
					// set the rotationsa
					SharedUtils.SetDaisRotation( avatarSpawned.transform, actorInfo.def );
					
					// Scale is uniform and comes from the avatar def's UI values.
					avatarSpawned.transform.localScale = new Vector3( avatarDef.uiScale, avatarDef.uiScale, avatarDef.uiScale );
					avatarSpawned.transform.localPosition = avatarDef.uiPosition;
					
					// set its layer
					avatarSpawned.transform.SetLayer( _attachGameObject.layer );
				
					// enable the clip panel on the sparkles
					GCR.instance.StartCoroutine( SharedUtils.AdjustAvatarParticles( avatarSpawned ) );
				}

				// wait until done building...
				while( !avatarSpawned.Mesh.finishedBuilding )
				{
					yield return null;
				}
				
				// stop loading
				Loading( false );
			}
		}
		else if( denAccInfo != null ) 
		{
			// get den accessory mesh
			yield return GCR.instance.StartCoroutine( SharedUtils.GetModel( _attachGameObject, m_icon, denAccInfo.def, denAccInfo.color1DefID, denAccInfo.color2DefID, denAccInfo.color3DefID, denAccInfo.color4DefID, true, true, true ) );
		}
		else if( avatarAccInfo != null )
		{
			// get avatar accessory mesh
			yield return GCR.instance.StartCoroutine( SharedUtils.GetModel( _attachGameObject, m_icon, avatarAccInfo.def, avatarAccInfo.color1DefID, avatarAccInfo.color2DefID, avatarAccInfo.color3DefID, avatarAccInfo.color4DefID, true, true, true ) );
		}
		else if( denAudioInfo != null )
		{
			// get den item mesh
			yield return GCR.instance.StartCoroutine( SharedUtils.GetModel( _attachGameObject, m_icon, denAudioInfo.def, "-1", "-1", "-1", "-1", true, true, true ) );
		}
		
		// increment
		if( UI_Window_RecycleItem.instance != null )
		{
			// Each finished preview reports to the recycle window, when one exists.
			UI_Window_RecycleItem.instance.IncreaseRecycleItemsCycled();
		}

		// stop loading
		Loading( false );
		
		// set as ready after spawning the model
		_pageSystemItem.itemReady = true;
	}

	/// <summary>
	/// Destroys the garbage that we spawned
	/// </summary>
	public override void MOnDestroy()
	{
		base.MOnDestroy();

		if( _attachGameObject != null )
		{
			Destroy( _attachGameObject );
		}
	}

	/// <summary>
	/// The button was clicked to recycle this item
	/// </summary>
	public void BtnClicked_Recycle()
	{
		// Both the stored flag and the def are checked; either failing shows the same
		// cannot-recycle popup.
		if( !_canRecycle )
		{
			// you cant recycle this
			AJPWWindowManager.QueuePopupOK( LocalizationChartData.GetString( "21821" ), LocalizationChartData.GetString( "18154" ) );
			return;
		}

		PurchasableDef purchaseItem = _itemInfo.def as PurchasableDef;
		// With no recycle window instance, a click on a recyclable item does nothing.
		if( purchaseItem != null && purchaseItem.canRecycle )
		{
			// check for batch recycle
			if( UI_Window_RecycleItem.instance != null )
			{
				// not batch modetype
				if( UI_Window_RecycleItem.instance.mode != UI_Window_RecycleItem.RecycleMode.BATCH )
				{
					// prompt the user asking them if they really want to delete this item
					UI_Window_RecycleItem.instance.BtnClicked_RecycleAccessory( this, _itemInfo );
				}
				// batch mode
				else
				{
					// set selected
					_selected = !_selected;
					
					// modify the recycle items list in mainWindow
					UI_Window_RecycleItem.instance.ModifyRecycleList( this, _selected );
					
					// toggle icons
					SetSelected( _selected );
				}
			}
		}
		else
		{
			// you cant recycle this
			AJPWWindowManager.QueuePopupOK( LocalizationChartData.GetString( "21821" ), LocalizationChartData.GetString( "18154" ) );
		}
	}

	/// <summary>
	/// Sets whther we are loading or not
	/// </summary>
	/// <param name="inLoading">Whether we should be loading or not</param>
	private void Loading( bool inLoading )
	{
		// set loading and collider enabled state
		SharedUtils.SetActiveUI( loading, inLoading );
		// The button is disabled while loading, so clicks cannot land on a half-built tile.
		button.isEnabled = !inLoading;
	}

	/// <summary>
	/// Sets whether this item has been selected
	/// </summary>
	/// <param name="inValue"></param>
	public void SetSelected( bool inValue )
	{
		// update bool
		_selected = inValue;

		// toggle selected
		SharedUtils.SetActiveUI( groupSelected_OFF, !inValue );
		SharedUtils.SetActiveUI( groupSelected_ON, inValue );
		
		// set colors
		if( inValue )
		{
			// Selected items are tinted RGB 171,220,225, and unselected ones go back to white.
			m_icon.color = SharedUtils.SetColor( 171, 220, 225 );
		}
		else
		{
			m_icon.color = Color.white;
		}
	}
	
	/// <summary>
	/// Checks if the current avatar item is part of a set. If not, hide the IsSet group. Otherwise, activate it and load the image associated with the set.
	/// </summary>
	/// <param name="inDef">The definition of the clothing item that we are checking.</param>
	private IEnumerator CheckIfSet( AvatarAccessoryDef inDef )
	{
		// assume its a set and need to load an image
		SharedUtils.SetActiveUI( groupIsSet, true );
		
		// wait for spawn attachpoint to run
		yield return new WaitForEndOfFrame();

		// The set group is shown first and hidden here only when the item has no set.
		if( inDef != null && inDef.BelongsToSetDef != null)
		{
			// get image def
			ImageDef setImageDef = ImageChartData.GetDefWithDefID( inDef.BelongsToSetDef.iconDefID );
			Texture2D myTex = null;
			
			// load bundle
			if( setImageDef != null )
			{
				// If the image def or the bundle is missing, myTex stays null and the set texture
				// is cleared.
				yield return GCR.instance.StartCoroutine( ObjectCacheManager.instance.GetCachedObject<Texture2D>( setImageDef.bundleID, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, delegate( Texture2D loadedTexture ) {myTex = loadedTexture;}, AssetQualityLevel.None ) );
			}
			
			// set texture
			UITexture setTexture = groupIsSet.GetComponentInChildren< UITexture >();
			if( setTexture != null )
			{
				// update texture
				setTexture.mainTexture = myTex;
				
				// make pixel perfect ( used for no scaling )
				setTexture.MakePixelPerfect();
			}
		}
		// not a part of a set
		else
		{
			// turn off image
			SharedUtils.SetActiveUI( groupIsSet, false );
		}
	}
}
