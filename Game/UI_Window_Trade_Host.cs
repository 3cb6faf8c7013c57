/*
 * Lets the player pick one item to host a trade with. Open closes every window and opens
 * UI_Window_Trade in Host mode, then opens this window from inside that window's callback. The
 * host button stays disabled until SetSelectedTradeItem shows an item and turns it green. Hosting
 * passes the selected row's trade item and purchase info to Avatar_Local, then closes the trade,
 * host and actions windows.
 */
using ContextMenu = UnityEngine.ContextMenu;
using GameObject = UnityEngine.GameObject;
using Image = UnityEngine.UI.Image;
using Random = UnityEngine.Random;
using Time = UnityEngine.Time;
 
using UnityEngine;
using FENSANOR.NGUI;
using System;
using DG.Tweening;

public class UI_Window_Trade_Host : AJPWWindow {
//INSPECTOR_VARIABLES
	[SerializeField] private Transform _selectedItemParent;
	[SerializeField] private UI_Trade_Item _tradeItemPrefab;
	[SerializeField] private UI_Btn_Master _hostTradeBtn;
	[SerializeField] private GameObject _noItemGroup;
//INSPECTOR_VARIABLES
	private UI_Trade_Item _selectedTradeItem;

	public static void Open()
	{
		AJPWWindowManager.CloseAll(true);

		AJPWWindowManager.OpenWindow<UI_Window_Trade>(
			"UI_Window_Trade",
			tw =>
		{
			tw.SetMode(UI_Window_Trade.Mode.Host);

			UI_Window_Trade_Host window = AJPWWindowManager.GetWindow<UI_Window_Trade_Host>(
				"UI_Window_Trade_Host");

			window.Open(false);
		}
		);
	}

	/// <summary>
	/// The host button is disabled on every open, so an item must be selected again before hosting.
	/// </summary>
	public override void Open(bool force = false)
	{
		base.Open(force);

		_hostTradeBtn.SetType(UI_Btn_Master.EType.DISABLED);
	}

	/// <summary>
	/// Only one selected row exists at a time; the previous one is destroyed before its replacement
	/// is built. BtnClicked_HostTrade later reads item and purchasedItemInfo from this row.
	/// </summary>
	public void SetSelectedTradeItem(PurchasedItemInfo inInfo)
	{
		if (_selectedTradeItem != null)
		{
			UnityEngine.Object.Destroy(_selectedTradeItem.gameObject);
			_selectedTradeItem = null;
		}

		UI_Trade_Item child = SharedUtils.Instance(_tradeItemPrefab)
			as UI_Trade_Item;

		child.SetAssigned(TradeItem.CreateFromInfo(inInfo));

		_selectedTradeItem = child;

		child.transform.parent        = _selectedItemParent;
		child.transform.localPosition = CoreSharedUtils.Zero;
		child.transform.localScale    = CoreSharedUtils.One;
		child.transform.localRotation = CoreSharedUtils.Identity;

		child.mode                  = UI_Trade_Item.Mode.NoButton;
		child.purchasedItemInfo     = inInfo;

		this._hostTradeBtn.SetType(UI_Btn_Master.EType.GREEN);
		// The empty-state group is hidden once an item is chosen; nothing here shows it again.
		if (_noItemGroup.activeInHierarchy)
		{
			_noItemGroup.SetActive(false);
		}
	}

	/// <summary>
	/// Depends on _selectedTradeItem having been set by SetSelectedTradeItem, which is also what
	/// enables the button.
	/// </summary>
	public void BtnClicked_HostTrade()
	{
		Avatar_Local.instance.ShowHostTrade(
			this._selectedTradeItem.item,
			this._selectedTradeItem.purchasedItemInfo);

		AJPWWindowManager.CloseWindow("UI_Window_Trade", true);

		Close();
		AJPWWindowManager.CloseWindow("UI_Window_Actions", true);
	}

	public void BtnClicked_Close()
	{
		AJPWWindowManager.CloseWindow("UI_Window_Trade", true);
		Close();
	}
}
