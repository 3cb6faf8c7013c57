/*
 * Shows a buddy-list window with three tabs: all buddies, online buddies and nearby users. Each
 * tab is a grid of rows inside a scroll view, and each grid has a list that owns its rows. On
 * enable the window subscribes to buddy and avatar messages and selects the All tab; on disable it
 * destroys every row and unsubscribes. Rows are added in two ways: MUpdate polls the buddy and
 * avatar counts and fills missing rows when a count changes, and the message handlers add, remove
 * or refresh single rows matched by user name. Every layout change goes through Reposition, which
 * waits one frame before laying out.
 */
using System.Linq;
using UnityEngine;
using FENSANOR.NGUI;
using System.Collections;
using System.Collections.Generic;
using FENSANOR;

public class UI_BuddyList : AJPWWindow
{
	/// <summary>
	/// Serializable so the sprites can be assigned in the Unity inspector; UpdateTab needs
	/// spriteArray to hold at least one element, because it reads the last one.
	/// </summary>
	[System.Serializable]
	public class Tab
	{
		public bool selected;
		public UIWidget[] spriteArray;
	}

	public Tab tabAllBuddies;
	public Tab tabOnlineBuddies;
	public Tab tabNearbyBuddies;

	public UILabel labelCurrentTab;

	public GameObject groupAllBuddies;
	public GameObject groupOnlineBuddies;
	public GameObject groupNearbyBuddies;

	public UIGrid gridAllBuddies;
	public UIGrid gridOnlineBuddies;
	public UIGrid gridNearbyBuddies;

	public UIScrollView scrollAllBuddies;
	public UIScrollView scrollOnlineBuddies;
	public UIScrollView scrollNearbyBuddies;

	public GameObject groupLoading;

	public UI_BuddyRow buddyTemplate;

	/// <summary>
	/// Rows are matched by buddyInfo.UserName in the online and all lists and by userInfo's user
	/// name in the nearby list; MOnDisable destroys every row in all three lists.
	/// </summary>
	protected List<UI_BuddyRow> _onlineBuddiesRowList = new List<UI_BuddyRow>();
	protected List<UI_BuddyRow> _allBuddiesRowList = new List<UI_BuddyRow>();
	protected List<UI_BuddyRow> _nearbyUsersRowList = new List<UI_BuddyRow>();

	/// <summary>
	/// Cached counts that MUpdate compares against the managers' live counts to decide when to
	/// fill; MOnDisable zeroes them so the next enable refills the freshly emptied lists whenever
	/// any buddies or avatars exist.
	/// </summary>
	private int _buddyListCount = 0;
	private int _nearbyListCount = 0;
	/// <summary>
	/// Static, so it is shared by every instance of this window; MOnEnable resets it to All each
	/// time.
	/// </summary>
	protected static BuddyList_Tabs _selectedTab;

	public enum BuddyList_Tabs
	{
		Online = 0,
		All,
		Nearby
	}

	public override void MOnEnable ()
	{
		base.MOnEnable ();

		// Runs only when the user has at least one buddy and bit 2 of user var "20515" is clear;
		// setting the bit and hiding the HUD alert here means later openings skip this while the
		// bit stays set.
		if (BuddyManager.instance.Buddies.Count > 0)
		{
			if (!UserInfo.Me.GetUserVarBit("20515", 2))
			{
				UserInfo.Me.SetUserVar("20515", 2, true, false);
				SharedUtils.SetActiveUI(UI_HUD.instance.groupBuddyListAlert, false);
			}
		}

		// Each AddListener here has a matching RemoveListener in MOnDisable with the same message
		// name and handler method.
		CoreMessageManager.AddListener("OnBlockListReceived", new System.Action<Message>(OnBlockList), "");
		CoreMessageManager.AddListener("OnBuddyStatusChanged", new System.Action<Message>(OnBuddyStatusChanged), "");
		CoreMessageManager.AddListener("OnBuddyRenamed", new System.Action<Message>(OnBuddyRenamed), "");
		CoreMessageManager.AddListener("OnUserBlocked", new System.Action<Message>(OnUserBlocked), "");
		CoreMessageManager.AddListener("OnUserUnblocked", new System.Action<Message>(OnUserUnblocked), "");
		CoreMessageManager.AddListener("OnBuddyAdded", new System.Action<Message>(OnBuddyAdded), "");
		CoreMessageManager.AddListener("OnBuddyRemoved", new System.Action<Message>(OnBuddyRemoved), "");

		CoreMessageManager.AddListener("AvatarCreated", new System.Action<Message>(OnAvatarCreated), "");
		CoreMessageManager.AddListener("AvatarDestroyed", new System.Action<Message>(OnAvatarDestroyed), "");

		// Forcing All before UpdateTabs makes the label, tab sprites and visible group agree every
		// time the window opens, whatever tab was left selected before.
		_selectedTab = BuddyList_Tabs.All;
		UpdateTabs();

		UI_HUD.instance.Loading(false);

		//analytics track
		if (AnalyticsManager.instance != null)
		{
			AnalyticsDef analDef = AnalyticsChartData.GetDefWithDefID("17473", true);
			AnalyticsManager.instance.AJEvent(analDef);
		}

	}

	public override void MOnDisable ()
	{
		base.MOnDisable ();

		int i;
		
		// A null check on a Unity object is also true once it has been destroyed, so rows already
		// destroyed elsewhere are skipped; clearing the lists afterwards lets the next fill
		// rebuild every row from scratch.
		for (i = 0; i < _onlineBuddiesRowList.Count; i++)
		{
			if (_onlineBuddiesRowList [i] != null)
			{
				Destroy (_onlineBuddiesRowList [i].gameObject);
			}
		}
		_onlineBuddiesRowList.Clear ();

		for (i = 0; i < _allBuddiesRowList.Count; i++)
		{
			if (_allBuddiesRowList [i] != null)
			{
				Destroy (_allBuddiesRowList [i].gameObject);
			}
		}
		_allBuddiesRowList.Clear ();

		for (i = 0; i < _nearbyUsersRowList.Count; i++)
		{
			if (_nearbyUsersRowList [i] != null)
			{
				Destroy (_nearbyUsersRowList [i].gameObject);
			}
		}
		_nearbyUsersRowList.Clear ();

		CoreMessageManager.RemoveListener("OnBlockListReceived", new System.Action<Message>(OnBlockList), "");
		CoreMessageManager.RemoveListener("OnBuddyStatusChanged", new System.Action<Message>(OnBuddyStatusChanged), "");
		CoreMessageManager.RemoveListener("OnBuddyRenamed", new System.Action<Message>(OnBuddyRenamed), "");
		CoreMessageManager.RemoveListener("OnUserBlocked", new System.Action<Message>(OnUserBlocked), "");
		CoreMessageManager.RemoveListener("OnUserUnblocked", new System.Action<Message>(OnUserUnblocked), "");
		CoreMessageManager.RemoveListener("OnBuddyAdded", new System.Action<Message>(OnBuddyAdded), "");
		CoreMessageManager.RemoveListener("OnBuddyRemoved", new System.Action<Message>(OnBuddyRemoved), "");

		CoreMessageManager.RemoveListener("AvatarCreated", new System.Action<Message>(OnAvatarCreated), "");
		CoreMessageManager.RemoveListener("AvatarDestroyed", new System.Action<Message>(OnAvatarDestroyed), "");

		_buddyListCount = 0;
		_nearbyListCount = 0;
	}

	/// <summary>
	/// Sets the header label from localized strings, updates all three tab visuals, shows only the
	/// selected tab's group and repositions only the grid that is now visible.
	/// </summary>
	private void UpdateTabs()
	{
		switch (_selectedTab)
		{
		case BuddyList_Tabs.All:
			{
				labelCurrentTab.text = LocalizationChartData.GetString("2597");
				break;
			}
		case BuddyList_Tabs.Online:
			{
				labelCurrentTab.text = LocalizationChartData.GetString("2742");
				break;
			}
		case BuddyList_Tabs.Nearby:
			{
				labelCurrentTab.text = LocalizationChartData.GetString("2745");
				break;
			}
		}

		UpdateTab(tabAllBuddies, _selectedTab == BuddyList_Tabs.All);
		UpdateTab(tabOnlineBuddies, _selectedTab == BuddyList_Tabs.Online);
		UpdateTab(tabNearbyBuddies, _selectedTab == BuddyList_Tabs.Nearby);

		SharedUtils.SetActiveUI(groupAllBuddies, _selectedTab == BuddyList_Tabs.All);
		SharedUtils.SetActiveUI(groupOnlineBuddies, _selectedTab == BuddyList_Tabs.Online);
		SharedUtils.SetActiveUI(groupNearbyBuddies, _selectedTab == BuddyList_Tabs.Nearby);

		if (_selectedTab == BuddyList_Tabs.All)
		{
			Reposition(gridAllBuddies, scrollAllBuddies);
		}

		else if (_selectedTab == BuddyList_Tabs.Online)
		{
			Reposition(gridOnlineBuddies, scrollOnlineBuddies);
		}

		else if (_selectedTab == BuddyList_Tabs.Nearby)
		{
			Reposition(gridNearbyBuddies, scrollNearbyBuddies);
		}
	}

	/// <summary>
	/// Depths count up from origD by array index, so three sprites get depths 0, 1 and 2; the last
	/// sprite is active only while the tab is not selected.
	/// </summary>
	private void UpdateTab(Tab inTab, bool inSelected)
	{
		inTab.selected = inSelected;
		int origD;
		
		if (inTab.selected)
		{
			origD = 0;
		}
		
		else
		{
			origD = 0;
		}
		
		SharedUtils.SetActiveUI(inTab.spriteArray[inTab.spriteArray.Length - 1].gameObject, !inTab.selected);
		
		for (int i = 0; i < inTab.spriteArray.Length; i++)
		{
			inTab.spriteArray[i].depth = origD + i;
		}
	}

	/// <summary>
	/// Passing false to SetParent keeps the template's local position, rotation and scale under the
	/// new parent, and copying the parent's layer makes the row render with the rest of the grid;
	/// the second SetBuddyInfo argument is true only for the Nearby tab.
	/// </summary>
	protected virtual UI_BuddyRow CreateRow(Transform parent, BuddyInfo buddyInfo, BuddyList_Tabs tab)
	{
		UI_BuddyRow buddy = Instantiate (buddyTemplate);
		Transform buddyTransform = buddy.transform;
		buddyTransform.SetParent (parent.transform, false);
		buddy.gameObject.layer = parent.gameObject.layer;
		
		buddy.mode = UI_Buddy.RowSelectAction.BUDDYCARD;

		buddy.SetBuddyInfo(buddyInfo, tab == BuddyList_Tabs.Nearby);
		
		return buddy;
	}

	/// <summary>
	/// A count change in either direction triggers a fill, but the fill methods only add rows that
	/// are missing; rows for removed buddies and departed avatars are taken out by the message
	/// handlers.
	/// </summary>
	public override void MUpdate ()
	{
		base.MUpdate ();

		if (BuddyManager.instance != null)
		{
			if (_buddyListCount != BuddyManager.instance.Buddies.Count)
			{
				FillBuddyList();
				_buddyListCount = BuddyManager.instance.Buddies.Count;
			}
		}

		if (AvatarManager.instance != null)
		{
			if (_nearbyListCount != AvatarManager.instance.Avatars.Count)
			{
				FillNearbyList();
				_nearbyListCount = AvatarManager.instance.Avatars.Count;
			}
		}

	}

	/// <summary>
	/// Builds a nearby row from a plain UserInfo; unlike the BuddyInfo overload it takes no tab,
	/// since it is used only for nearby users.
	/// </summary>
	protected virtual UI_BuddyRow CreateRow(Transform parent, UserInfo userInfo)
	{
		UI_BuddyRow buddy = Instantiate (buddyTemplate);
		Transform buddyTransform = buddy.transform;
		buddyTransform.SetParent (parent.transform, false);
		buddy.gameObject.layer = parent.gameObject.layer;
		
		buddy.mode = UI_Buddy.RowSelectAction.BUDDYCARD;

		buddy.SetUserInfo(userInfo);
		
		return buddy;
	}

	/// <summary>
	/// Names that BuddyManager does not know are ignored. For an online buddy it refreshes the
	/// online row if one exists and repositions the nearby grid; the all-buddies row is refreshed
	/// whether the buddy is online or not.
	/// </summary>
	public void  UpdateRow(string inUserName)
	{
		BuddyInfo buddy = BuddyManager.instance.GetBuddyByUserName(inUserName);

		if (buddy != null)
		{
			if (buddy.IsOnline)
			{
				UI_BuddyRow onlineRow = _onlineBuddiesRowList.Find((UI_BuddyRow row)=> row.buddyInfo.UserName == buddy.UserName) ;
				
				if (onlineRow)
				{
					onlineRow.SetBuddyInfo(buddy, false);
					
					Reposition(gridOnlineBuddies, scrollOnlineBuddies);
				}
				Reposition(gridNearbyBuddies, scrollNearbyBuddies);
			}
			
			UI_BuddyRow row2 = _allBuddiesRowList.Find((UI_BuddyRow row)=> row.buddyInfo.UserName == buddy.UserName) ;
			
			if (row2)
			{
				row2.SetBuddyInfo(buddy, false);
				
				Reposition(gridAllBuddies, scrollAllBuddies);
			}
		}
	}

	/// <summary>
	/// Adds a row for each avatar that is not null, has user info, is not the local user and has no
	/// nearby row with the same user name yet; each avatar is checked against every existing row.
	/// Unlike FillBuddyList it does not call Reposition.
	/// </summary>
	protected void FillNearbyList()
	{
		for (int i = 0; i < AvatarManager.instance.Avatars.Count; i++)
		{
			ActorBase avatar = AvatarManager.instance.Avatars [i];
			if (avatar == null) continue;
			if (avatar.userInfo == null) continue;
			string userName = avatar.userInfo.GetUserName(false);
			
			if (userName == UserInfo.Me.UserName) continue;
			
			bool contains = false;
			for (int j = 0; j < _nearbyUsersRowList.Count; j++)
			{
				if (_nearbyUsersRowList [j] == null) continue;
				UI_BuddyRow row = _nearbyUsersRowList [j];
				if (row == null) continue;
				UserInfo rowUserInfo = row.userInfo;
				if (rowUserInfo == null) continue;
				
				if (userName == rowUserInfo.GetUserName(false))
				{
					contains = true;
					break;
				}
			}
			if (contains) continue;
			
			UI_BuddyRow buddyRow = CreateRow(gridNearbyBuddies.transform, avatar.userInfo);
			_nearbyUsersRowList.Add (buddyRow);
			
		}
	}

	/// <summary>
	/// For each buddy it looks for an existing row by user name in both lists, then adds an online
	/// row only if the buddy is online and has none, and an all row if it has none. Example: with
	/// three buddies, two online, and empty lists, it creates two online rows and three all rows.
	/// </summary>
	protected void FillBuddyList()
	{
		BuddyManager buddyManager = BuddyManager.instance;
		// Unity's bool conversion is false for a destroyed manager as well as a null one.
		if (buddyManager)
		{
			_buddyListCount = buddyManager.Buddies.Values.Count;
			foreach (BuddyInfo info in buddyManager.Buddies.Values)
			{
				bool hasOnline = false;
				for (int i = 0; i < _onlineBuddiesRowList.Count; i++)
				{
					if (info.UserName == _onlineBuddiesRowList[i].buddyInfo.UserName)
					{
						hasOnline = true;
						break;
					}
				}
				
				bool hasAll = false;
				for (int i = 0; i < _allBuddiesRowList.Count; i++)
				{
					if (info.UserName == _allBuddiesRowList[i].buddyInfo.UserName)
					{
						hasAll = true;
						break;
					}
				}
				
				if (!hasOnline)
				{
					if (info.IsOnline)
					{
						UI_BuddyRow buddyRow = CreateRow(gridOnlineBuddies.transform, info, BuddyList_Tabs.Online);
						_onlineBuddiesRowList.Add(buddyRow);
					}
				}
				
				if (!hasAll)
				{
					UI_BuddyRow buddyRow = CreateRow(gridAllBuddies.transform, info, BuddyList_Tabs.All);
					_allBuddiesRowList.Add(buddyRow);
				}
			}

			// Both grids are repositioned even when no row was added, and the loading group is
			// hidden once the fill is done.
			Reposition(gridOnlineBuddies, scrollOnlineBuddies);
			Reposition(gridAllBuddies, scrollAllBuddies);
			Loading (false);
		}
	}

	/// <summary>
	/// Adds rows without checking for an existing row with the same user name, unlike
	/// FillBuddyList; an online buddy gets a row in both grids, an offline one only in the all
	/// grid.
	/// </summary>
	private void AddBuddy(BuddyInfo inBuddy)
	{
		if (inBuddy.IsOnline)
		{
			UI_BuddyRow buddyRow = CreateRow(gridOnlineBuddies.transform, inBuddy, BuddyList_Tabs.Online);
			_onlineBuddiesRowList.Add(buddyRow);
			Reposition(gridOnlineBuddies, scrollOnlineBuddies);
		}
		
		UI_BuddyRow buddyRow2 = CreateRow(gridAllBuddies.transform, inBuddy, BuddyList_Tabs.All);
		_allBuddiesRowList.Add(buddyRow2);
		Reposition(gridAllBuddies, scrollAllBuddies);
		Loading (false);
	}

	/// <summary>
	/// The online list is searched only while the buddy is reported online; the loading group is
	/// hidden even when the manager or the buddy is null.
	/// </summary>
	private void RemoveBuddy(BuddyInfo inBuddy)
	{
		BuddyManager mgr = BuddyManager.instance;
		if (mgr != null && inBuddy != null)
		{
			if (inBuddy.IsOnline)
			{
				UI_BuddyRow row = _onlineBuddiesRowList.Find((UI_BuddyRow buddyRow)=> buddyRow.buddyInfo.UserName == inBuddy.UserName);
				if (row)
				{
					_onlineBuddiesRowList.Remove(row);
					Destroy(row.gameObject);
					Reposition(gridOnlineBuddies, scrollOnlineBuddies);
				}
			}
			
			UI_BuddyRow row2 = _allBuddiesRowList.Find((UI_BuddyRow buddyRow)=> buddyRow.buddyInfo.UserName == inBuddy.UserName);
			if (row2)
			{
				_allBuddiesRowList.Remove(row2);
				Destroy(row2.gameObject);
				Reposition(gridAllBuddies, scrollAllBuddies);
			}
		}
		Loading (false);
	}

	public void Loading(bool InBool)
	{
		SharedUtils.SetActiveUI(groupLoading, InBool);
	}

	private void  OnBlockList(Message inMessage)
	{
		
	}

	/// <summary>
	/// An online status adds a new online row, and an offline status finds the buddy's online row
	/// by user name and destroys it; in both cases the all-buddies row is then refreshed with the
	/// new info.
	/// </summary>
	private void  OnBuddyStatusChanged(Message inMessage)
	{
		BuddyInfo inBuddy = inMessage.GetParam<BuddyInfo>("buddyInfo");

		if (inBuddy.IsOnline)
		{
			UI_BuddyRow buddyRow = CreateRow(gridOnlineBuddies.transform, inBuddy, BuddyList_Tabs.Online);
			_onlineBuddiesRowList.Add(buddyRow);
			Reposition(gridOnlineBuddies, scrollOnlineBuddies);
		}
		
		else
		{
			UI_BuddyRow row = _onlineBuddiesRowList.Find((UI_BuddyRow buddyRow)=> buddyRow.buddyInfo.UserName == inBuddy.UserName);
			_onlineBuddiesRowList.Remove(row);
			Destroy(row.gameObject);
			Reposition(gridOnlineBuddies, scrollOnlineBuddies);
		}
		
		UI_BuddyRow row2 = _allBuddiesRowList.Find((UI_BuddyRow row)=> row.buddyInfo.UserName == inBuddy.UserName);
		row2.SetBuddyInfo(inBuddy, false);
		Reposition(gridAllBuddies, scrollAllBuddies);
		
		Reposition(gridNearbyBuddies, scrollNearbyBuddies);
	}

	/// <summary>
	/// Renames, blocks and unblocks all refresh rows through UpdateRow by user name.
	/// </summary>
	private void OnBuddyRenamed(Message inMessage)
	{
		BuddyInfo inBuddy = inMessage.GetParam<BuddyInfo>("buddyInfo");
		
		UpdateRow (inBuddy.UserName);
	}

	private void OnUserBlocked(Message inMessage)
	{
		string inUserName = inMessage.GetParam<string>("userName");
		
		UpdateRow (inUserName);
	}

	private void OnUserUnblocked(Message inMessage)
	{
		string inUserName = inMessage.GetParam<string>("userName");
		
		UpdateRow (inUserName);
	}

	private void OnBuddyAdded(Message inMessage)
	{
		BuddyInfo inBuddy = inMessage.GetParam<BuddyInfo>("buddyInfo");
		AddBuddy(inBuddy);
	}

	private void OnBuddyRemoved(Message inMessage)
	{
		BuddyInfo inBuddy = inMessage.GetParam<BuddyInfo>("buddyInfo");
		RemoveBuddy (inBuddy);
	}

	/// <summary>
	/// An avatar that belongs to a buddy refreshes that buddy's rows and gets a nearby row built
	/// from its BuddyInfo with the nearby flag; any other avatar gets a row built from its
	/// UserInfo.
	/// </summary>
	private void OnAvatarCreated(Message inMessage)
	{
		ActorBase avatar = inMessage.GetParam<ActorBase>("avatar");
		ActorInfo avInfo = avatar.info;
		
		if (BuddyManager.instance.IsBuddy(avInfo.userName))
		{
			UpdateRow(avInfo.userName);
			
			UI_BuddyRow buddyRow2 = CreateRow(gridNearbyBuddies.transform, BuddyManager.instance.GetBuddyByUserName(avInfo.userName), UI_BuddyList.BuddyList_Tabs.Nearby);
			_nearbyUsersRowList.Add(buddyRow2);
			Reposition(gridNearbyBuddies, scrollNearbyBuddies);
		}
		
		else
		{
			UI_BuddyRow buddyRow2 = CreateRow(gridNearbyBuddies.transform, avatar.userInfo);
			_nearbyUsersRowList.Add(buddyRow2);
			Reposition(gridNearbyBuddies, scrollNearbyBuddies);
		}
	}

	/// <summary>
	/// Finds the nearby row by user name; if none matches, nothing is removed.
	/// </summary>
	private void OnAvatarDestroyed(Message inMessage)
	{
		ActorBase avatar = inMessage.GetParam<ActorBase>("avatar");
		ActorInfo avInfo = avatar.info;
		
		// Only the buddy branch repositions the nearby grid after the row is removed.
		if (BuddyManager.instance.IsBuddy(avInfo.userName))
		{
			UpdateRow (avInfo.userName);
			
			UI_BuddyRow row = _nearbyUsersRowList.Find((UI_BuddyRow buddyRow)=> buddyRow.userInfo.GetUserName(false) == avInfo.userName);
			if (row)
			{
				_nearbyUsersRowList.Remove(row);
				Destroy(row.gameObject);
			}
			Reposition(gridNearbyBuddies, scrollNearbyBuddies);
		}
		
		else
		{
			UI_BuddyRow row = _nearbyUsersRowList.Find((UI_BuddyRow buddyRow)=> buddyRow.userInfo.GetUserName(false) == avInfo.userName);
			if (row)
			{
				_nearbyUsersRowList.Remove(row);
				Destroy(row.gameObject);
			}
		}
	}

	/// <summary>
	/// Sorting is set to alphabetic on every call. The layout runs in a coroutine one frame later;
	/// because Unity's Destroy takes effect at the end of the frame, rows destroyed just before
	/// this call are gone by the time the grid is laid out.
	/// </summary>
	private void Reposition(UIGrid inGrid, UIScrollView scrollView)
	{
		inGrid.sorting = UIGrid.Sorting.Alphabetic;
		
		StartCoroutine(RepositionRoutine(inGrid, scrollView));
	}

	private IEnumerator RepositionRoutine(UIGrid inGrid, UIScrollView scrollView)
	{
		yield return null;
		// The grid or scroll view may have been destroyed during the one-frame wait, so the
		// routine stops instead of using them.
		if (inGrid == null || scrollView == null) yield break;
		// The scroll view is reset both before and after the grid lays out its children.
		scrollView.ResetPosition();
		inGrid.Reposition();
		scrollView.ResetPosition();
	}

	//Button handlers
	public void BtnClicked_AllBuddies()
	{
		_selectedTab = BuddyList_Tabs.All;
		UpdateTabs();
	}

	public void BtnClicked_OnlineBuddies()
	{
		_selectedTab = BuddyList_Tabs.Online;
		UpdateTabs();
	}

	public void BtnClicked_NearbyBuddies()
	{
		_selectedTab = BuddyList_Tabs.Nearby;
		UpdateTabs();
	}

	public void BtnClicked_OpenSearchWindow()
	{
		AJPWWindowManager.OpenWindow<UI_Window_Search_User> ("UI_Window_Search_User", null);
	}
}
