/*
 * An in-app purchase window that lists sapphire packs, membership offers or bundles in a grid.
 * Open loads the window through a coroutine on GCR; once it is loaded, the callback sets the mode
 * and calls BuildItems. BuildItems adjusts the membership-renew visuals, then spawns one
 * UI_Btn_IAP either per IAPDef from IAPManager or per valid bundle def from a chart list. Opening
 * closes the currency and store-item popups, and after the open completes a first-time
 * notification is queued unless a user bit is set or the server is in fake mode.
 */
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;



public class UI_Window_IAP : AJPWWindow
{
	public enum Mode
	{
		SAPPHIRES,
		BUNDLES,
		MEMBERSHIP_RENEW,
		MEMBERSHIP
	}

	[System.Serializable]
	public class Info
	{
		public string price;
		public string name;
		public Texture texture;
		public Texture textureDetail;
		public List<string> includedItems = new List<string>();
	}

	/// <summary>
	/// Set in OnOpen and cleared in both OnClose and MOnDestroy.
	/// </summary>
	public static UI_Window_IAP instance = null;

	public Mode mode = Mode.SAPPHIRES;

	[Header( "Scrolling" )]
	public UIGrid grid;
	public UI_Btn_IAP iapItemPrefab;

	[Header( "Other" )]
	public GameObject groupGoShoppingButton;

	public UISprite spriteWidthControl;
	public UILabel labelWindowTitle;		//for subscriptions to appear as "Renew Membership"

	public bool oneItemOnly = false;
	private bool _scrollDisabled = false;

	[Header( "Sapphires" )]
	public GameObject groupSapphiresSelected;

	public GameObject groupSapphiresUnselected;

	[Header( "Bundles" )]
	public GameObject groupBundlesSelected;

	public GameObject groupBundlesUnselected;

	[Header( "Membership" )]
	public GameObject groupOnIfMembershipRenew;
	public GameObject groupOffIfMembershipRenew;

	public GameObject groupShop;

	/// <summary>
	/// The callback looks the window up by the name "UI_Window_IAP", so the opened window must be
	/// registered under that name; mode defaults to SAPPHIRES.
	/// </summary>
	public static void Open( Mode inMode = UI_Window_IAP.Mode.SAPPHIRES )
	{
		System.Action<FENSANOR.NGUI.AJPWWindow> IAPMain = ( window ) =>
		{
			UI_Window_IAP iap = AJPWWindowManager.GetWindow( "UI_Window_IAP" ) as UI_Window_IAP;
			iap.mode = inMode;

			iap.BuildItems( inMode );
		};

		GCR.instance.StartCoroutine( AJPWWindowManager.OpenBundledWindow( "UI_Window_IAP", IAPMain ) );
	}

	protected override void OnOpen()
	{
		base.OnOpen();

		instance = this;

		AJPWWindowManager.CloseWindow( "UI_Popup_Currency", true );
		AJPWWindowManager.CloseWindow( "UI_Popup_StoreItem", true );

		UI_HUD.instance.Loading( false );

		// The go-shopping button is hidden inside level "1442", the level that
		// BtnClicked_GotoSapphireStore teleports to.
		SharedUtils.SetActiveUI( groupGoShoppingButton, SingletonManagerBase<RoomManager>.instance.CurrentLevelID != "1442" );
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();

		instance = null;
	}

	protected override void OnOpenComplete()
	{
		base.OnOpenComplete();

		ShowIAPNotificationIfNeverSeen();
	}

	private void ShowIAPNotificationIfNeverSeen()
	{
		// Bit 5 of user variable "20515" marks the notification as already seen.
		if( !NetworkManager.IsFakeServerMode && !UserInfo.Me.GetUserVarBit( "20515", 5 ) )
		{
			AJPWWindowManager.QueuePopup( "UI_Popup_IAPNotification" );
		}
	}

	protected override void OnClose()
	{
		base.OnClose();

		instance = null;

		// instance was cleared just above, so only an open avatar-creation window makes this
		// reopen the gem currency window.
		if( UI_Window_AvatarCreate.instance != null /*Force sapphire store for new players*/ || instance != null )
		{
			UI_Window_Currency.Open( CurrencyType.Gems, true );
		}
	}

	/// <summary>
	/// Sets the backing sprite width from the def count: up to 2 gives 800, exactly 3 gives 1200,
	/// and more than 3 leaves the current width.
	/// </summary>
	private void BuildIAPItems( HashSet<IAPDef> inIAPDefs )
	{
		ClearItems();

		if( inIAPDefs.Count <= 2 )
		{
			spriteWidthControl.width = 800;
		}
		else if( inIAPDefs.Count == 3 )
		{
			spriteWidthControl.width = 1200;
		}

		// With global flag "22147" off, the method returns right after clearing, which leaves the
		// grid empty.
		bool isIAPIconSortEnabled = GlobalChartData.GetBoolWithDefID( "22147", false );
		if( !isIAPIconSortEnabled )
		{
			return;
		}

		//membership
		if( mode == Mode.SAPPHIRES )
		{
			SpawnJoinTheClubButton();
		}

		if( iapItemPrefab != null && inIAPDefs != null )
		{
			foreach( IAPDef iapDef in inIAPDefs )
			{
				if( iapDef != null && iapDef.Product != null )
				{
					// Offers that include membership are skipped while membership is unavailable.
					if( iapDef.IncludesMembership && !SharedUtils.MembershipAvailable )
					{
						continue;
					}

					UI_Btn_IAP uiIAP = null;

					//CONSTRUCT THE UI OBJECT

					uiIAP = SharedUtils.Instance( iapItemPrefab ) as UI_Btn_IAP;


					// The button is parented to the grid with its scale and position reset, so the
					// grid's reposition decides where it goes.
					uiIAP.transform.parent = grid.transform;
					uiIAP.transform.localScale = Vector3.one;
					uiIAP.transform.localPosition = Vector3.zero;

					uiIAP.gameObject.name = iapDef.defName;
					uiIAP.Setup( iapDef );
				}
			}
		}

		// Asks the UIGrid to lay out the newly added children.
		grid.repositionNow = true;

		DisableScroll();
	}

	/// <summary>
	/// Moves the grid to x = 0 and z = 0 while keeping its y.
	/// </summary>
	private void DisableScroll()
	{

		grid.transform.localPosition = new Vector3( 0f, grid.transform.localPosition.y, 0f );
	}

	private void SpawnJoinTheClubButton()
	{
	}

	//builds items based solely on def ids
	private void BuildBundleItems( List<string> inBundleDefIds )
	{
		// Null or empty ids and ids with no BundlePackDef are skipped; unlike BuildIAPItems, this
		// path sets no width, checks no feature flag and does not call DisableScroll.
		ClearItems();

		if( iapItemPrefab != null && inBundleDefIds != null )
		{
			for( int i = 0; i < inBundleDefIds.Count; i++ )
			{
				if( string.IsNullOrEmpty( inBundleDefIds[i] ) )
					continue;

				BundlePackDef bundlePackDef = BundlePackChartData.GetDefWithDefID( inBundleDefIds[i] );
				if( bundlePackDef != null )
				{
					UI_Btn_IAP uiIAP = SharedUtils.Instance( iapItemPrefab ) as UI_Btn_IAP;

					uiIAP.transform.parent = grid.transform;
					uiIAP.transform.localScale = Vector3.one;
					uiIAP.transform.localPosition = Vector3.zero;

					uiIAP.gameObject.name = bundlePackDef.defName;
					uiIAP.Setup( bundlePackDef );

				}
			}
		}

		grid.repositionNow = true;

	}

	private void ClearItems()
	{
		// Unity defers Destroy to the end of the frame, so childCount does not drop during the
		// loop and every child is visited.
		for( int i = 0; i < grid.transform.childCount; i++ )
		{
			Transform t = grid.transform.GetChild( i );
			Destroy( t.gameObject );
		}
	}


	#region UI gameObjectMsgs

	public void BtnClicked_GotoSapphireStore()
	{
		AJPWWindowManager.CloseAll( true );
		SingletonManagerBase<RoomManager>.instance.TeleportToLevel( "1442", true, true );
	}


	#endregion


	//This method receives the mode and decides which items to send to the builder method
	public void BuildItems( UI_Window_IAP.Mode inMode )
	{
		//Check the mode and adjust visuals accordingly
		SetModeBasedVisuals( inMode );

		// MEMBERSHIP always lists membership defs, while MEMBERSHIP_RENEW does so only when
		// membership is available; BUNDLES, and MEMBERSHIP_RENEW without membership, fall through
		// to the bundle list.
		if( inMode == Mode.SAPPHIRES )
		{
			BuildIAPItems( SingletonManagerBase<IAPManager>.instance.GetAvailableToBuyNowIAPDefs() );

		}
		else if( ( SharedUtils.MembershipAvailable && inMode == Mode.MEMBERSHIP_RENEW ) || inMode == Mode.MEMBERSHIP )
		{
			BuildIAPItems( SingletonManagerBase<IAPManager>.instance.GetAvailableMembershipIAPDefs() );
		}
		else
		{
			// Copies the refs of chart list "34392", then walks the copy backward so that RemoveAt
			// does not shift entries not yet visited, dropping ids that have no bundle def.
			ListDef bundleDefs = ListChartData.GetDefWithDefID( "34392" );
			List<string> bundleList = new List<string>( bundleDefs.refs );

			for( int i = bundleList.Count - 1; i >= 0; i-- )
			{
				BundlePackDef bundle = BundlePackChartData.GetDefWithDefID( bundleList[i] );
				if( bundle == null )
					bundleList.RemoveAt( i );
			}

			BuildBundleItems( bundleList );
		}

	}


	//Toggle some game objects and labels as needed
	private void SetModeBasedVisuals( UI_Window_IAP.Mode inMode )
	{
		// Both groups are set on every call, so leaving MEMBERSHIP_RENEW restores them; the width,
		// title, cell width and label changes below apply only to MEMBERSHIP_RENEW, and no other
		// mode undoes them.
		SharedUtils.SetActiveUI( groupOnIfMembershipRenew, inMode == UI_Window_IAP.Mode.MEMBERSHIP_RENEW );
		SharedUtils.SetActiveUI( groupOffIfMembershipRenew, inMode != UI_Window_IAP.Mode.MEMBERSHIP_RENEW );

		if( inMode == Mode.MEMBERSHIP_RENEW )
		{
			spriteWidthControl.width = 900;
			labelWindowTitle.text = LocalizationChartData.GetString( "38166" );
			grid.cellWidth = 350;
			UILabel label = groupOnIfMembershipRenew.GetComponentInChildren<UILabel>();
			// The label is the first UILabel found among the renew group's children and is set
			// only if one exists.
			if( label )
				label.text = LocalizationChartData.GetString( "38605" ) + " " + LocalizationChartData.GetString( "38604" );
		}
	}
}
