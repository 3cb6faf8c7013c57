/*
 * Base list of trade rows in a grid, capped by a maximum read from GlobalChartData in MStart. The
 * public AddTradeItem checks the cap and the item's canTrade flag, showing a popup and returning
 * false on failure. The private overload builds the row, names it from a descending counter, wires
 * the click listener and calls the virtual OnTradeItemAdded hook. Clicking an assigned row removes
 * it and calls OnTradeItemRemoved. If UI_Window_Trade is open, the item is then given back to it
 * by looking up the inventory entry for its type. Subclasses react through the two hooks.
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
using System.Linq;
using DG.Tweening;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Window_Trade_List_Base : ManagedBehaviour {
//INSPECTOR_VARIABLES
	[RootSelector("Max Trade Items", "GlobalChartData")]
	public string MaxTradeItemsDefId;
//INSPECTOR_VARIABLES
	[RootSelector("Trade Limit Error", "LocalizationChartData")]
	public string MaxTradeItemsErrorDefId;
//INSPECTOR_VARIABLES
	public UI_Trade_Item tradeItemPrefab;
//INSPECTOR_VARIABLES
	public UIScrollView scrollView;
//INSPECTOR_VARIABLES
	public UIGrid grid;
//INSPECTOR_VARIABLES

	public GameObject groupNoItems;

	public UILabel labelItemCount;

	protected Camera mainCamera;
	/// <summary>
	/// Stays 0 if MStart finds no def; then TradeListFull is true and AddTradeItem refuses every
	/// item.
	/// </summary>
	protected int    _maxTradeItems;

	public bool TradeListFull
	{
		get
		{
			return tradeItems.Count >= _maxTradeItems;
		}
	}

	List<UI_Trade_Item> _tradeItems = new List<UI_Trade_Item>();
	/// <summary>
	/// Counts down from 10000, so rows are named 9999, 9998 and so on in the order they are added.
	/// </summary>
	int _tradeItemNumber = 10000;

//PROPERTY_HANDLES
	/* I think it's worth mentioning that this doesn't create a setter */
	public List<UI_Trade_Item> tradeItems
	{
		get { return _tradeItems; }
	}
//PROPERTY_HANDLES

	public override void MStart()
	{
		base.MStart();

		GlobalDef itemData = ChartDataObject<GlobalDef, GlobalChartData>.GetDefWithDefID(this.MaxTradeItemsDefId, true);
		if (itemData != null)
		{
			this._maxTradeItems = itemData.intValue;
		}
	}

	public override void MOnEnable()
	{
		base.MOnEnable();
	}

	public override void MOnDisable()
	{
		base.MOnDisable();
	}

	public override void MUpdate()
	{
		base.MUpdate();

		SharedUtils.SetActiveUI(
			groupNoItems, _tradeItems.Count <= 0);
	}

	protected void OnTradeItemClicked(UI_Trade_Item inItem)
	{
		if (inItem.assigned)
		{
			RemoveItem(inItem);
		}
	}

	public bool AddTradeItem(
		PurchasedItemInfo inItem, UI_Trade_Item.Mode inMode)
	{	
		// The cap is checked before tradability, so a full list reports the limit even for an
		// untradeable item. With a limit of 4 and 4 rows, a fifth add shows the limit popup and
		// returns false.
		if (tradeItems.Count >= _maxTradeItems)
		{
			AJPWWindowManager.QueuePopupOK(
				LocalizationChartData.GetString(
					this.MaxTradeItemsErrorDefId),
				LocalizationChartData.GetString("18154"),
				null);
			return false;
		}

		// A missing def or one with canTrade false gets its own popup.
		PurchasableDef def = inItem.def as PurchasableDef;
		if (def == null || !def.canTrade)
		{
			AJPWWindowManager.QueuePopupOK(
				LocalizationChartData.GetString("21820"),
				LocalizationChartData.GetString("18154"),
				null);

			return false;
		}

		AddTradeItem(
			TradeItem.CreateFromInfo(inItem),
			UI_Trade_Item.Mode.Edit,
			inItem);

		return true;
	}

	private void AddTradeItem(TradeItem inItem,
		UI_Trade_Item.Mode inMode, PurchasedItemInfo inPurchInfo)
	{
		// The counter is decremented before naming, so the first row gets 9999.
		this._tradeItemNumber--;
		
		UI_Trade_Item child = SharedUtils.Instance(
			this.tradeItemPrefab)
			as UI_Trade_Item;
		
		_tradeItems.Add(child);
		
		child.transform.parent        = grid.transform;
		child.transform.localPosition = CoreSharedUtils.Zero;
		child.transform.localScale    = CoreSharedUtils.One;
		child.transform.localRotation = CoreSharedUtils.Identity;
		
		child.name = _tradeItemNumber.ToString();
		child.mode = inMode;
		child.purchasedItemInfo = inPurchInfo;
		child.SetListener(OnTradeItemClicked);
		child.SetAssigned(inItem);
		
		OnTradeItemAdded(child);
		grid.repositionNow = true;
		
		// The scroll reset is delayed by 0.1 seconds through Invoke instead of running in the same
		// call as the reposition request.
		Invoke("ResetScroll", 0.1f);
	}
	protected virtual void OnTradeItemAdded(UI_Trade_Item inItem)
	{
	}

	private void ResetScroll()
	{
		scrollView.ResetPosition();
	}

	/// <summary>
	/// The row is removed and destroyed before the hook runs; the hook and the switch below still
	/// read inItem.item.
	/// </summary>
	public void RemoveItem(UI_Trade_Item inItem)
	{
		_tradeItems.Remove(inItem);
		Destroy(inItem.gameObject);

		grid.repositionNow = true;

		OnTradeItemRemoved(inItem);

		UI_Window_Trade tradeWindow = AJPWWindowManager.GetWindow(
			"UI_Window_Trade") as UI_Window_Trade;

		if (tradeWindow)
		{
			// Only these four item types are handed back to the trade window; any other type is
			// simply dropped from the list.
			switch (inItem.item.type)
			{
			case TradeItemType.AvatarAccessory:
				tradeWindow.AddItem(
					UserInfo.Me.User.GetAvatarAccessoryByInvId(
					inItem.item.invId));
				break;
			case TradeItemType.DenAccessory:
				tradeWindow.AddItem(
					UserInfo.Me.GetDenAccessoryByInvId(
					inItem.item.invId));
				break;
			case TradeItemType.DenAudio:
				tradeWindow.AddItem(
					UserInfo.Me.User.GetDenAudioByInvId(
					inItem.item.invId));
				break;
			case TradeItemType.PetAccessory:
				tradeWindow.AddItem(UserInfo.Me.User.GetPetClothingByInvId(inItem.item.invId));
				break;
			default:
				break;
			}
		}

		scrollView.ResetPosition();
	}
	protected virtual void OnTradeItemRemoved(UI_Trade_Item inItem)
	{
	}
}
