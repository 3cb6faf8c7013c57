/*
 * Lets the player pick a buddy as the target of a den item's portal. Open loads the window and
 * calls Setup, which clears the assigned flag and rebuilds the list through Init. The list holds
 * online buddies first, then offline ones, each sorted by moderated name, and skips buddies
 * without user info or moderated status. The buddy the den item already points to gets no button;
 * the current-den label names them instead. Choosing a button writes its dbUserId into the den
 * item, updates highlights and closes. DenItemManager receives that choice on destroy, while
 * Unassign clears the portal at once and rebuilds.
 */
using System;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Window_Portal : AJPWWindow
{
	public UI_Btn_PortalItem prefabPortalItem;
	public UITable table;
	public UIScrollView scrollView;
	public UILabel labelcurrentDen;

	List<UI_Btn_PortalItem> _portalItems = new List<UI_Btn_PortalItem>();
	DenItem _denItemRef;
	UI_Btn_PortalItem _selectedPortal;

	public GameObject groupAssigned;
	public GameObject groupUnassigned;

	bool _assigned;

	public static void Open(DenItem inDenItemRef)
	{
		Action<UI_Window_Portal> cb = (window) =>
		{
			// The callback looks the window up by name rather than using its window parameter.
			UI_Window_Portal portal = (UI_Window_Portal)AJPWWindowManager.GetWindow("UI_Window_Portal");

			if (portal != null)
			{
				portal.Setup(inDenItemRef);
			}
		};

		AJPWWindowManager.OpenWindow("UI_Window_Portal", cb);
    }

    public void Init()
	{
		BuddyManager manager = BuddyManager.instance;

		//Destroy children of table
		SharedUtils.DestroyChildren(table.transform);
		_portalItems.Clear();
		scrollView.ResetPosition();
		// The label is hidden during the rebuild with its default text and shown again at the end,
		// after SpawnPortalItems may have renamed it.
		SharedUtils.SetActiveUI(labelcurrentDen.gameObject, false);
		labelcurrentDen.text = LocalizationChartData.GetString("2747");

		//Get the list of players
		List<BuddyInfo> listOnline = new List<BuddyInfo>();
		List<BuddyInfo> listOffline = new List<BuddyInfo>();

		foreach (BuddyInfo buddyInfo in manager.Buddies.Values)
		{
			if (buddyInfo.UserInfo == null) continue;
			if (buddyInfo.UserInfo.userNameStatus != UserNameStatus.Moderated) continue;

			if (buddyInfo.IsOnline)
			{
				listOnline.Add(buddyInfo);
			}
		}

		// A second pass over the same buddies gathers the offline ones, so every online buddy is
		// spawned before any offline one.
		foreach (BuddyInfo buddyInfo in manager.Buddies.Values)
		{
			if (buddyInfo.UserInfo == null) continue;
			if (buddyInfo.UserInfo.userNameStatus != UserNameStatus.Moderated) continue;

			if (!buddyInfo.IsOnline)
			{
				listOffline.Add(buddyInfo);
			}
		}

		listOnline.Sort(Sort_Alphabetic);
		listOffline.Sort(Sort_Alphabetic);
		
		for (int i = 0; i < listOnline.Count; i++)
		{
			SpawnPortalItems(listOnline[i]);
		}
		for (int i = 0; i < listOffline.Count; i++)
		{
			SpawnPortalItems(listOffline[i]);
		}

		SharedUtils.SetActiveUI(groupAssigned, _assigned);
		SharedUtils.SetActiveUI(groupUnassigned, !_assigned);

		scrollView.ResetPosition();
		table.repositionNow = true;
		SharedUtils.SetActiveUI(labelcurrentDen.gameObject, true);
	}

	public int Sort_Alphabetic(BuddyInfo a, BuddyInfo b)
	{
		string nameA = string.Empty;
		string nameB = string.Empty;
		if (a != null)
		{
			nameA = a.moderatedUserName;
		}
		if (b != null)
		{
			nameB = b.moderatedUserName;
		}

		// string.Compare compares by culture; a null buddy counts as an empty name and sorts
		// first.
		return string.Compare(nameA, nameB);
	}

	public void Setup(DenItem inDenItem)
    {
		// Cleared before Init so SpawnPortalItems can set it again from the den item.
		_assigned = false;
		_denItemRef = inDenItem;

		Init();
	}

	void SpawnPortalItems(BuddyInfo inBuddyInfo)
	{
		bool assigned = false;

		if (_denItemRef != null && _denItemRef.denAccessoryInfo != null)
		{
			// Matches the buddy's database user ID against the one the den item already stores.
			assigned = (_denItemRef.denAccessoryInfo.portalDbUserId == inBuddyInfo.dbUserId);
		}

		if (assigned && !_assigned)
		{
			_assigned = true;
		}
		if (assigned)
		{
			labelcurrentDen.text = LocalizationChartData.Format("28956", inBuddyInfo.UserName);
			labelcurrentDen.color = SharedUtils.SetColor(118, 227, 255);
			// Returning here leaves the assigned buddy without a button in the list.
			return;
		}

		//Instantiate the prefab
		GameObject newObj = Instantiate(prefabPortalItem.gameObject) as GameObject;
		
		//Assign all of it's parameters
		newObj.transform.parent = table.transform;
		// Scale and rotation are reset after reparenting so the item sits cleanly under the table.
		newObj.transform.localScale = CoreSharedUtils.One;
		newObj.transform.localRotation = CoreSharedUtils.Identity;

		if (inBuddyInfo != null)
		{
			newObj.name = inBuddyInfo.moderatedUserName;
		}

		UI_Btn_PortalItem portalItem = newObj.GetComponent<UI_Btn_PortalItem>();

		if (portalItem != null)
		{
			portalItem.Setup(this, inBuddyInfo, _denItemRef);
			_portalItems.Add(portalItem);
		}
	}

	public void SelectBuddyPortal(UI_Btn_PortalItem inPortalItem)
    {
		_selectedPortal = inPortalItem;

		if (_denItemRef != null && _denItemRef.denAccessoryInfo != null)
		{
			if (_selectedPortal != null && _selectedPortal.buddyInfo != null)
			{
				_denItemRef.denAccessoryInfo.portalDbUserId = _selectedPortal.buddyInfo.dbUserId;
			}
		}

		int dbUserId = _selectedPortal.buddyInfo.dbUserId;

		for (int i = 0; i < _portalItems.Count; i++)
		{
			int currentDbUserId = _portalItems[i].buddyInfo.dbUserId;
			// Only the item whose ID matches is highlighted; every other item is cleared.
			_portalItems[i].Selected(currentDbUserId == dbUserId);
		}

		Close();
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		if (DenItemManager.instance != null && _selectedPortal != null)
		{
			// The portal is applied on destroy, using the selected item's own den item and buddy.
			DenItemManager.instance.SetPortal(_selectedPortal.denItem, _selectedPortal.buddyInfo);
		}
	}

	public void BtnClicked_Unassign()
	{
		if (DenItemManager.instance != null)
		{
			DenItemManager.instance.SetPortal(_denItemRef, null);
		}

		// Rebuilds the list so it shows the den item after SetPortal.
		Setup(_denItemRef);
	}
}
