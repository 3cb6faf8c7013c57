/*
 * A hotspot page slot that shows one hotspot item as an inventory item widget and handles clicks
 * on it. Setup must run first. It stores the item info and marks the slot purchased when the
 * item's invId is zero or more, then builds the widget in inventory or shop mode. Clicking a
 * purchased item places it in the world through the hotspot manager, after a yes/no prompt if
 * another hotspot already holds the same item. Clicking an unpurchased item opens the store popup
 * and fills it once the popup instance exists.
 */
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_HotSpotItem : ManagedBehaviour
{
	private UI_InventoryItem _invItem;

	private PurchasableDef _purchasableDef;

	private int _itemIndex;

	private UI_PageSystemItem _pageSystemItem;

	/// <summary>
	/// Set by BtnClicked_Item to another hotspot that already holds this item.
	/// ReplaceHotSpotItemCoroutine reads it after the player confirms.
	/// </summary>
	private HotSpotLocation _priorHotSpotItemLocation;

	public UI_InventoryItem InvItem
	{
		get
		{
			return _invItem;
		}
	}

	public PurchasableDef purchasableDef
	{
		get
		{
			return _purchasableDef;
		}
	}

	public int itemIndex
	{
		get
		{
			return _itemIndex;
		}
	}

	public HotspotItemInfo hotSpotItemInfo { get; private set; }

	public bool purchased { get; private set; }

	public float inventoryItemScale = 1f;

	public void Setup(UI_PageSystemItem inPageSystemItem, HotspotItemInfo inHotSpotItemInfo, int index)
	{
		if (inHotSpotItemInfo == null)
		{
			return;
		}
		hotSpotItemInfo = inHotSpotItemInfo;
		_pageSystemItem = inPageSystemItem;
		_purchasableDef = hotSpotItemInfo.def as PurchasableDef;
		_itemIndex = index;
		// A negative invId means the item is not owned, so it is shown in shop mode. For example,
		// invId -1 gives purchased false and invId 0 gives true.
		purchased = hotSpotItemInfo.invId >= 0;
		string color1DefID = "-1";
		string color2DefID = "-1";
		string color3DefID = "-1";
		string color4DefID = "-1";
		color1DefID = hotSpotItemInfo.color1DefID;
		color2DefID = hotSpotItemInfo.color2DefID;
		color3DefID = hotSpotItemInfo.color3DefID;
		color4DefID = hotSpotItemInfo.color4DefID;
		UI_Window_HotspotMode hotspotWindow = _pageSystemItem.pageSystemPage.pageSystemInfo.hotspotWindow;
		// Only the shop-mode widget below receives these user item def IDs.
		List<string> userItemDefIDs = hotspotWindow.userItemDefIDs;
		if (purchased)
		{
			_invItem = UI_InventoryItem.Create(_purchasableDef, UI_InventoryItem.Mode.Inventory, color1DefID, color2DefID, color3DefID, color4DefID, base.transform, inventoryItemScale);
		}
		else
		{
			_invItem = UI_InventoryItem.Create(_purchasableDef, UI_InventoryItem.Mode.Shop, color1DefID, color2DefID, color3DefID, color4DefID, base.transform, inventoryItemScale, userItemDefIDs);
		}
		UIButton button = base.gameObject.GetComponent<UIButton>();
		if ((bool)button)
		{
			// Press and hover tweens on the button then act on the widget's overlay sprite.
			button.tweenTarget = _invItem.spriteOverlay.gameObject;
		}
	}

	public void BtnClicked_Item()
	{
		// Ignore clicks when Setup never built a widget (null item info) or while the widget is
		// still loading.
		if (_invItem == null || _invItem.loading)
		{
			return;
		}
		_priorHotSpotItemLocation = null;
		// If this item is the one in the currently selected hotspot, the search below is skipped.
		// The item is then spawned again with no prompt.
		bool isInSelectedHotspot = SingletonManagerBase<HotSpotManager>.instance.currentHotSpotLocation.currentHotspotItemInfo != null && SingletonManagerBase<HotSpotManager>.instance.currentHotSpotLocation.currentHotspotItemInfo.invId == hotSpotItemInfo.invId;
		for (int i = 0; i < SingletonManagerBase<HotSpotManager>.instance.hotSpotLocations.Count; i++)
		{
			HotSpotLocation hotSpotLocation = SingletonManagerBase<HotSpotManager>.instance.hotSpotLocations[i];
			if (!isInSelectedHotspot && hotSpotLocation.currentHotspotItemInfo != null && !isInSelectedHotspot && hotSpotItemInfo.invId == hotSpotLocation.currentHotspotItemInfo.invId)
			{
				_priorHotSpotItemLocation = hotSpotLocation;
				break;
			}
		}
		if (purchased)
		{
			if (_priorHotSpotItemLocation != null)
			{
				DenAccessoryDef denAccessoryDef = hotSpotItemInfo.def as DenAccessoryDef;
				if (denAccessoryDef == null)
				{
					return;
				}
				string itemName = LocalizationChartData.GetString(denAccessoryDef.localizedNameID);
				string title = LocalizationChartData.GetString("34590");
				string text = LocalizationChartData.GetString("34591");
				text = string.Format(text, itemName);
				// Placement waits for the player's answer. The callback continues only on
				// "btn_yes".
				AJPWWindowManager.QueuePopupYesNo(text, title, ReplaceHotSpotItemCallback);
			}
			else
			{
				SingletonManagerBase<HotSpotManager>.instance.SpawnHotSpotItemInWorld(hotSpotItemInfo, null);
			}
			return;
		}
		AJPWWindow window = AJPWWindowManager.GetWindow("UI_Popup_StoreItem");
		if (window == null || !window.IsOpen)
		{
			AJPWWindowManager.OpenWindow<UI_Popup_StoreItem>("UI_Popup_StoreItem");
			StartCoroutine(OpenShopItem());
		}
	}

	private void ReplaceHotSpotItemCallback(string inCallBack)
	{
		if (inCallBack == "btn_yes")
		{
			StartCoroutine(ReplaceHotSpotItemCoroutine());
		}
	}

	private IEnumerator ReplaceHotSpotItemCoroutine()
	{
		// The prior location's own item is passed back in with that location before the new item
		// is spawned.
		SingletonManagerBase<HotSpotManager>.instance.SpawnHotSpotItemInWorld(_priorHotSpotItemLocation.currentHotspotItemInfo, _priorHotSpotItemLocation);
		// These three empty yields let three frames pass between the two spawn calls.
		yield return null;
		yield return null;
		yield return null;
		SingletonManagerBase<HotSpotManager>.instance.SpawnHotSpotItemInWorld(hotSpotItemInfo, null);
	}

	private IEnumerator OpenShopItem()
	{
		// The popup instance may not exist yet right after OpenWindow. Polling each frame keeps
		// the update below from running on null.
		while (UI_Popup_StoreItem.instance == null)
		{
			yield return null;
		}
		UI_Popup_StoreItem.instance.UpdateWindowPropertiesFromShop(string.Empty, _purchasableDef, true);
	}

	public void SetCurrent(bool inValue)
	{
		_invItem.SetCurrent(inValue);
	}
}
