/*
 * Lets the player pick one of their avatar accessories to add to a trade. The static Open runs
 * OpenBundled on GCR's coroutine host, which loads the bundled window and then stores the hide
 * list and the callback on it. It also starts both list builders there. BuildList_Accessories
 * rebuilds one row per owned accessory, skipping hidden inventory ids and items whose def is not
 * an AvatarAccessoryDef. Selecting a row fires the callback at most once and closes the window.
 * MUpdate shows the group for the selected tab every frame, and OnOpen resets the tab to
 * Accessories.
 */
using ContextMenu = UnityEngine.ContextMenu;
using GameObject = UnityEngine.GameObject;
using Image = UnityEngine.UI.Image;
using Random = UnityEngine.Random;
using Time = UnityEngine.Time;
 
using UnityEngine;
using FENSANOR.NGUI;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using DG.Tweening;

public class UI_Window_Trade_Add : AJPWWindow {

	[System.Serializable] public class AccessoryMode {
//INSPECTOR_VARIABLES_AccessoryMode
		public UIGrid grid;
//INSPECTOR_VARIABLES_AccessoryMode
		public UIScrollView scrollView;
//INSPECTOR_VARIABLES_AccessoryMode
		public UI_AvatarAccessoryItem avatarAccessoryItemPrefab;
	}

	[System.Serializable] public class DenItemMode {
//INSPECTOR_VARIABLES_DenItemMode
		public UIGrid grid;
//INSPECTOR_VARIABLES_DenItemMode
		public UIScrollView scrollView;
//INSPECTOR_VARIABLES_DenItemMode
		public UI_DenItem denItemPrefab;
	}

	/// <summary>
	/// Receives the purchase info of the chosen accessory; OnAccessorySelected calls it with the
	/// row's AccessoryInfo.
	/// </summary>
	public delegate void ItemDelegate(PurchasedItemInfo inItem);
//INSPECTOR_VARIABLES
	[SerializeField] AccessoryMode accessoryMode;
//INSPECTOR_VARIABLES
	[SerializeField] DenItemMode denItemMode;
//INSPECTOR_VARIABLES

	// tabs
	public enum Tab
	{
		DenItems,
		Accessories
	}
	Tab _selectedTab;


	public GameObject groupDenItems;

	/// <summary>
	/// Items to leave out of the accessory list, matched by invId only; null hides nothing.
	/// </summary>
	public List<TradeItem> hideThese;

	ItemDelegate _callback;

	List<UI_AvatarAccessoryItem> _avatarAccessories =
		new List<UI_AvatarAccessoryItem>();

	public GameObject groupAccessories;
	/// <summary>
	/// The groups are toggled here every frame, so the tab handlers only need to set _selectedTab.
	/// </summary>
	public override void MUpdate()
	{
		base.MUpdate();

		SharedUtils.SetActiveUI(
			groupAccessories, _selectedTab == Tab.Accessories);
		SharedUtils.SetActiveUI(
			groupDenItems,    _selectedTab == Tab.DenItems);
	}
	protected override void OnOpen()
	{
		base.OnOpen();

		_selectedTab = Tab.Accessories;
	}
	public void TabClicked_Accessories()
	{
		_selectedTab = Tab.Accessories;
	}
	public void TabClicked_DenItems()
	{
		_selectedTab = Tab.DenItems;
	}

	/// <summary>
	/// Clears the row's icon texture and ends in the same frame without loading anything.
	/// </summary>
	IEnumerator SetIcon(AvatarAccessoryDef inDef, 
		UI_AvatarAccessoryItem inAccessoryInfo)
	{
		inAccessoryInfo.icon.mainTexture = null;

		yield break;
	}

	/// <summary>
	/// Creates a single den item row under the den grid with local position zero, unit scale and
	/// identity rotation; no data is assigned and the grid is not repositioned.
	/// </summary>
	public IEnumerator BuildList_DenItems()
	{
		UI_DenItem item = SharedUtils.Instance(denItemMode.denItemPrefab)
			as UI_DenItem;

		item.transform.parent        = denItemMode.grid.transform;
		item.transform.localPosition = CoreSharedUtils.Zero;
		item.transform.localScale    = CoreSharedUtils.One;
		item.transform.localRotation = CoreSharedUtils.Identity;

		yield break;
	}

	public IEnumerator BuildList_Accessories()
	{
		// Rows from an earlier build are destroyed first, so rebuilding does not stack duplicates
		// in the grid.
		for (int i = 0; i < _avatarAccessories.Count; i++)
		{
			if (_avatarAccessories[i])
			{
				UnityEngine.Object.Destroy(
					_avatarAccessories[i].gameObject);
				_avatarAccessories[i] = null;
			}
		}

		_avatarAccessories.Clear();

		for (int i = 0; i < UserInfo.Me.User.avatarAccessories.Count; i++)
		{
			ClothingInfo item = UserInfo.Me.User.avatarAccessories[i];

			if (hideThese != null)
			{
				// Linear search: j ends equal to Count only when nothing matched. With hidden
				// invIds 5 and 9 and an item with invId 9, the loop stops at j = 1, which is less
				// than 2, so the item is skipped.
				int j = 0;
				for (; j < hideThese.Count; j++)
				{
					if (hideThese[j].invId == item.invId)
					{
						break;
					}
				}

				if (j < hideThese.Count)
				{
					continue;
				}
			}

			// Items whose def is not an AvatarAccessoryDef get no row.
			AvatarAccessoryDef def = item.def as AvatarAccessoryDef;
			if (def == null)
			{
				continue;
			}

			UI_AvatarAccessoryItem avatarAccessory = SharedUtils.Instance(
				accessoryMode.avatarAccessoryItemPrefab)
				as UI_AvatarAccessoryItem;
			_avatarAccessories.Add(avatarAccessory);
			
			avatarAccessory.transform.parent        =
				accessoryMode.grid.transform;
			avatarAccessory.transform.localPosition =
				CoreSharedUtils.Zero;
			avatarAccessory.transform.localScale    =
				CoreSharedUtils.One;
			avatarAccessory.transform.localRotation =
				CoreSharedUtils.Identity;
		}

		// Waits one frame before requesting a reposition, so the grid lays out the newly parented
		// rows on a later frame.
		yield return 0;
		accessoryMode.grid.repositionNow = true;

		yield break;
	}
	/// <summary>
	/// The callback is cleared after its first call so a second selection cannot fire it again. The
	/// window closes even when no callback was set.
	/// </summary>
	public void OnAccessorySelected(UI_AvatarAccessoryItem inItem)
	{
		if (_callback != null)
		{
			_callback(inItem.AccessoryInfo);
			_callback = null;
		}

		Close();
	}

	public static void Open(
		ItemDelegate inCallback,
		List<TradeItem> hideThese)
	{
		GCR.instance.StartCoroutine(
UI_Window_Trade_Add.OpenBundled(inCallback, hideThese));

	}

	/// <summary>
	/// If the bundle loader never hands back a UI_Window_Trade_Add, window stays null and nothing
	/// is configured.
	/// </summary>
	public static IEnumerator OpenBundled(
		ItemDelegate inCallback,
		List<TradeItem> hideThese)
	{
		UI_Window_Trade_Add window = null;
		yield return GCR.instance.StartCoroutine(
			AJPWWindowManager.OpenBundledWindow(
				"UI_Window_Trade_Add",
				loadedWindow =>
			{
				window = loadedWindow as UI_Window_Trade_Add;
			}
			));

		if (window)
		{
			// hideThese is set before the builders start, because StartCoroutine runs
			// BuildList_Accessories up to its first yield immediately, and that part reads the
			// list.
			window.hideThese = hideThese;
			window.StartCoroutine(window.BuildList_Accessories());
			window.StartCoroutine(window.BuildList_DenItems());
			
			// A null callback leaves any earlier one in place.
			if (inCallback != null)
			{
				window._callback = inCallback;
			}
		}

		yield break;
	}	

}
