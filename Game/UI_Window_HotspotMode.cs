/*
 * Drives the hotspot-mode panel. Each frame MUpdate shows the details group only while
 * HotSpotManager is in the HOTSPOT_LOCATION state, hides the recycle button for upgradable dens
 * and highlights the page items whose inventory ids match the manager's current items.
 * SetupInventory fills a paged list with the owned items allowed at a location, placing the
 * location's current item first, and remembers the location so that a recycle message from the
 * network rebuilds the list a frame later. The recycle and store buttons reuse the same location
 * filter to feed the recycle window and the shop. The listener added in MStart is removed in
 * MOnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;



public class UI_Window_HotspotMode : AJPWWindow
{
	/// <summary>
	/// Set in MStart and cleared in MOnDestroy.
	/// </summary>
	public static UI_Window_HotspotMode instance { get; private set; } 

	public GameObject groupHotSpotDetails;
	public GameObject btnRecycle;
	public GameObject btnShop;

	/// <summary>
	/// The location whose inventory is shown; OnRecycle rebuilds the list only while this is
	/// non-null.
	/// </summary>
	private HotSpotLocation _currentHotSpotLocation;

	public UI_HotSpotItem hotSpotItemPrefab;

	public UI_PageSystem.PageSystemInfo pageSystemInfo;
	public GameObject groupNoItems;

	private List<UI_HotSpotItem> _items = new List<UI_HotSpotItem>();

	/// <summary>
	/// Builds a new list on every read, one def id per owned hotspot item in inventory order, so
	/// duplicate ids are kept; it needs UserInfo.Me.User to be non-null.
	/// </summary>
	public List<string> userItemDefIDs
	{
		get
		{
			List<string> itemDefIDs = new List<string>();
			for( int index = 0 ; index < UserInfo.Me.User.hotspotItems.Count ; index++ )
			{
				string itemDefID = UserInfo.Me.User.hotspotItems[index].def.defID;
				itemDefIDs.Add( itemDefID );
			}
			return itemDefIDs;
		}
	}

	public string storeDefID { get; private set; }

	public override void MStart()
	{
		base.MStart();

		instance = this;

		CoreMessageManager.AddListener<DenHotspotItemRecycleMessage>( "Network.dor", OnRecycle );

	}

	public override void MUpdate()
	{
		base.MUpdate();

		// Both flags are false when the manager singleton is absent, which hides the details group
		// and shows the recycle button.
		bool isHotSpotModeActive = SingletonManagerBase<HotSpotManager>.instance != null && SingletonManagerBase<HotSpotManager>.instance.currentHotSpotState == HotSpotManager.EHotSpotState.HOTSPOT_LOCATION;
		SharedUtils.SetActiveUI( groupHotSpotDetails, isHotSpotModeActive );

		bool isHouse = SingletonManagerBase<HotSpotManager>.instance != null && SingletonManagerBase<HotSpotManager>.instance.isUpgradableDen;
		SharedUtils.SetActiveUI( btnRecycle, !isHouse );

		//set selected items
		_items = pageSystemInfo.GetPageItemAssets<UI_HotSpotItem>();

		// Items are re-read from the current page every frame, so the highlight follows page
		// changes; empty slots and items without info are skipped.
		for( int index = 0 ; index < _items.Count ; index++ )
		{
			if( _items[index] == null || _items[index].hotSpotItemInfo == null )
				continue;

			bool isCurrentItem = IsSelected( _items[index] );

			_items[index].SetCurrent( isCurrentItem );
		}
	}

	/// <summary>
	/// Scans the manager's current item infos linearly and matches on invId rather than on object
	/// identity, so a different info object with the same id still counts; a null item returns
	/// false. Needs the manager instance to exist.
	/// </summary>
	public bool IsSelected( UI_HotSpotItem inUIHotSpotItem )
	{
		bool isCurrent = false;
		for( int index = 0 ; index < SingletonManagerBase<HotSpotManager>.instance.currentHotSpotItemInfos.Count ; index++ )
		{
			HotspotItemInfo hotSpotItemInfo = SingletonManagerBase<HotSpotManager>.instance.currentHotSpotItemInfos[index];
			if( inUIHotSpotItem != null && inUIHotSpotItem.hotSpotItemInfo != null && inUIHotSpotItem.hotSpotItemInfo.invId == hotSpotItemInfo.invId )
			{
				isCurrent = true;
				break;
			}
		}

		return isCurrent;
	}

	//called by GroupHotSpot
	public void Setup( HotSpotZone inHotSpotZone )
	{
		if( inHotSpotZone == null )
			return;
	}

	/// <summary>
	/// For each recycled inventory id, every manager location whose placed item has that id is
	/// cleared; if an inventory is open, it is then rebuilt after a one-frame wait through
	/// ReSetupInventory.
	/// </summary>
	void OnRecycle( DenHotspotItemRecycleMessage inMsg )
	{
		foreach( int invId in inMsg.InvIds )
		{
			for( int index = 0 ; index < SingletonManagerBase<HotSpotManager>.instance.hotSpotItems.Count ; index++ )
			{
				HotSpotItem hotSpotItem = SingletonManagerBase<HotSpotManager>.instance.hotSpotItems[index];
				if( invId == hotSpotItem.hotSpotItemInfo.invId )
					SingletonManagerBase<HotSpotManager>.instance.ClearHotSpotLocation( hotSpotItem.hotSpotLocation );
			}
		}

		if( _currentHotSpotLocation != null )
			StartCoroutine( ReSetupInventory( _currentHotSpotLocation ) );
	}

	IEnumerator ReSetupInventory( HotSpotLocation inHotSpotLocation )
	{
		yield return null;
		SetupInventory( inHotSpotLocation );
	}

	/// <summary>
	/// The location is stored even when it is null, which stops later recycle messages from
	/// rebuilding; otherwise the old pages are destroyed before new ones are built.
	/// </summary>
	public void SetupInventory( HotSpotLocation inHotSpotLocation )
	{
		_currentHotSpotLocation = inHotSpotLocation;
		if( inHotSpotLocation == null )
			return;

		pageSystemInfo.ForceDestroy();

		List<HotspotItemInfo> hotspotItemInfos = new List<HotspotItemInfo>();

		//get available to place defids from locationdef
		List<string> availableToPlaceDefIDs = GetAvailableToPlaceDefIDs( inHotSpotLocation );
		//get items that are defined and owned
		List<HotspotItemInfo> purchasedHotSpotItemInfos = GetPurchasedHotSpots( inHotSpotLocation, availableToPlaceDefIDs );

		// Holds at most one entry, because the search loop below stops at the first match.
		List<HotspotItemInfo> currentHotSpotItemInfos = new List<HotspotItemInfo>();
		hotspotItemInfos.AddRange( purchasedHotSpotItemInfos );

		//strip out the current item if not null
		for( int index = 0 ; index < hotspotItemInfos.Count ; index++ )
		{
			HotspotItemInfo hotSpotItemInfo = hotspotItemInfos[index];
			// Matches the location's placed item by invId; example: owned A, B, C with B placed
			// puts B into currentHotSpotItemInfos.
			if( inHotSpotLocation.currentHotspotItemInfo != null && hotSpotItemInfo.invId == inHotSpotLocation.currentHotspotItemInfo.invId )
			{
				currentHotSpotItemInfos.Add( hotSpotItemInfo );
				break;
			}
		}

		//re-insert it at the front
		for( int index = 0 ; index < currentHotSpotItemInfos.Count ; index++ )
		{
			// Removes the owned copy of the placed item so that it appears only once after the
			// insert below.
			hotspotItemInfos.Remove( currentHotSpotItemInfos[index] );
		}

		// Puts the location's own current item object at index 0, giving B, A, C in the example; a
		// placed item that is not among the owned, allowed items is still added at the front.
		if( inHotSpotLocation.currentHotspotItemInfo != null && !hotspotItemInfos.Contains( inHotSpotLocation.currentHotspotItemInfo ) )
			hotspotItemInfos.Insert( 0, inHotSpotLocation.currentHotspotItemInfo );

		// The no-items notice shows only when the list is empty, and a placed item counts as an
		// entry.
		SharedUtils.SetActiveUI( groupNoItems, hotspotItemInfos.Count <= 0 );

		//create pages
		UI_PageSystem.PageSystemInfo.CreatePageSystem<HotspotItemInfo>( pageSystemInfo, hotspotItemInfos, hotSpotItemPrefab.gameObject );
	}

	/// <summary>
	/// Collects distinct accessory def ids from every group of the location's def in first-seen
	/// order, skipping null groups and null defs; a location with no groups yields an empty list,
	/// which later filters out all owned items.
	/// </summary>
	private List<string> GetAvailableToPlaceDefIDs( HotSpotLocation inHotSpotLocation )
	{
		List<string> availableToPlaceDefIDs = new List<string>();
		for( int index = 0 ; index < inHotSpotLocation.hotSpotLocationDef.hotSpotGroupDefs.Count ; index++ )
		{
			HotSpotGroupDef hotSpotGroupDef = inHotSpotLocation.hotSpotLocationDef.hotSpotGroupDefs[index];
			if( hotSpotGroupDef == null )
				continue;

			for( int index2 = 0 ; index2 < hotSpotGroupDef.denAccessoryDefs.Count ; index2++ )
			{
				DenAccessoryDef def = hotSpotGroupDef.denAccessoryDefs[index2];
				if( def == null )
					continue;

				if( !availableToPlaceDefIDs.Contains( def.defID ) )
					availableToPlaceDefIDs.Add( def.defID );
			}
		}
		return availableToPlaceDefIDs;
	}

	/// <summary>
	/// Keeps each owned hotspot item whose def id is in inDefIDs, so two owned copies of one def
	/// both appear.
	/// </summary>
	private List<HotspotItemInfo> GetPurchasedHotSpots( HotSpotLocation inHotSpotLocation, List<string> inDefIDs )
	{
		List<HotspotItemInfo> hotspotItemInfos = new List<HotspotItemInfo>();
		for( int index = 0 ; index < UserInfo.Me.User.hotspotItems.Count ; index++ )
		{
			HotspotItemInfo hotSpotItemInfo = UserInfo.Me.User.hotspotItems[index];

			//is this hotspot available
			if( !inDefIDs.Contains( hotSpotItemInfo.def.defID ) )
				continue;

			hotspotItemInfos.Add( hotSpotItemInfo );
		}

		return hotspotItemInfos;
	}

	/// <summary>
	/// Returns the hotsspotitems that we can and should be able to access
	/// </summary>
	private List<HotspotItemInfo> GetPurchasableHotSpots( HotSpotLocation inHotSpotLocation, List<string> inDefIDs )
	{
		//limit to respective hotspotitems
		List<HotspotItemInfo> hotspotItemInfos = new List<HotspotItemInfo>();
		// Asks StoreManager for an item info for each def in the location's groups, keeping only
		// infos whose def id is in inDefIDs and whose def is available to buy, and dropping
		// repeats through Contains.
		for( int index = 0 ; index < inHotSpotLocation.hotSpotLocationDef.hotSpotGroupDefs.Count ; index++ )
		{
			HotSpotGroupDef hotSpotGroupDef = inHotSpotLocation.hotSpotLocationDef.hotSpotGroupDefs[index];
			if( hotSpotGroupDef == null )
				continue;

			for( int index2 = 0 ; index2 < hotSpotGroupDef.denAccessoryDefs.Count ; index2++ )
			{
				DenAccessoryDef def = hotSpotGroupDef.denAccessoryDefs[index2];
				if( def == null )
					continue;

				HotspotItemInfo hotSpotItemInfo = StoreManager.GetHotSpotItemInfo( def );

				if( !inDefIDs.Contains( hotSpotItemInfo.def.defID ) )
					continue;

				if( !def.IsAvailableToBuy )
					continue;

				if( !hotspotItemInfos.Contains( hotSpotItemInfo ) )
					hotspotItemInfos.Add( hotSpotItemInfo );
			}
		}

		return hotspotItemInfos;
	}

	/// <summary>
	/// The removal uses the same channel and handler as the registration in MStart.
	/// </summary>
	public override void MOnDestroy()
	{
		base.MOnDestroy();
		pageSystemInfo.DestroyPages();
		instance = null;

		CoreMessageManager.RemoveListener<DenHotspotItemRecycleMessage>( "Network.dor", OnRecycle );
	}

	public void BtnClicked_Close()
	{
		SingletonManagerBase<HotSpotManager>.instance.CloseHotSpot();
	}

	/// <summary>
	/// Unlike BtnClicked_Close, this also force-destroys the pages before closing the hotspot.
	/// </summary>
	public void BtnClicked_CloseHotSpotDetails()
	{
		pageSystemInfo.ForceDestroy();
		SingletonManagerBase<HotSpotManager>.instance.CloseHotSpot();
	}

	public void BtnClicked_Recycle()
	{
		StartCoroutine( OpenRecycle() );
	}

	/// <summary>
	/// Opens the recycle window, then waits frame by frame until its static instance exists,
	/// because Setup needs the live window. The list uses the manager's current location rather
	/// than _currentHotSpotLocation, and it has no current-item reordering.
	/// </summary>
	IEnumerator OpenRecycle()
	{
		AJPWWindowManager.OpenWindow<UI_Window_RecycleItem>( "UI_Window_RecycleItem", null );
		while( UI_Window_RecycleItem.instance == null )
			yield return null;

		List<HotspotItemInfo> infos = new List<HotspotItemInfo>();

		//get available to place defids from locationdef
		List<string> availableToPlaceDefIDs = GetAvailableToPlaceDefIDs( SingletonManagerBase<HotSpotManager>.instance.currentHotSpotLocation );
		//get items that are defined and owned
		List<HotspotItemInfo> purchased = GetPurchasedHotSpots( SingletonManagerBase<HotSpotManager>.instance.currentHotSpotLocation, availableToPlaceDefIDs );

		infos.AddRange( purchased );

		UI_Window_RecycleItem.instance.Setup( UI_Window_RecycleItem.ERecycleType.HOTSPOT, infos );
	}

	/// <summary>
	/// Shows the items available to buy at the manager's current location in the sapphire-skinned
	/// shop; owned items are not excluded.
	/// </summary>
	public void BtnClicked_Store()
	{
		List<HotspotItemInfo> infos = new List<HotspotItemInfo>();

		//get available to place defids from locationdef
		List<string> availableToPlaceDefIDs = GetAvailableToPlaceDefIDs( SingletonManagerBase<HotSpotManager>.instance.currentHotSpotLocation );
		//get items that are defined and owned
		List<HotspotItemInfo> availableToPurchase = GetPurchasableHotSpots( SingletonManagerBase<HotSpotManager>.instance.currentHotSpotLocation, availableToPlaceDefIDs );

		infos.AddRange( availableToPurchase );

		UI_Shop.Open( infos, UI_Shop.EStoreSkin.SAPPHIRE );
	}

	/// <summary>
	/// ClearAllHotSpots runs only on a "btn_yes" answer, and only if the manager still exists when
	/// the popup is answered.
	/// </summary>
	public void BtnClicked_ClearHotspotItems()
	{
		string inAlertMessage = LocalizationChartData.GetString( "39027" );

		AJPWWindowManager.QueuePopupYesNo( inAlertMessage, string.Empty, ( button ) =>
		{
			if( button == "btn_yes" )
			{
				if( SingletonManagerBase<HotSpotManager>.instance != null )
					SingletonManagerBase<HotSpotManager>.instance.ClearAllHotSpots();
			}
		}, LocalizationChartData.GetString( "2563" ), LocalizationChartData.GetString( "2561" ) );
	}
}
