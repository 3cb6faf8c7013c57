/*
 * Shows the pending trade held by TradeManager: the requested item goes under parentThat at scale
 * 0.55, and the offered items go in the grid. Yes accepts through TradeXtHandler. Any close
 * without accepting cancels or rejects the trade. Every close also closes UI_Window_Trade.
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
using DG.Tweening;

public class UI_Window_Trade_Confirm : AJPWWindow {

//INSPECTOR_VARIABLES
	public UI_Trade_Item tradeItemPrefab;
//INSPECTOR_VARIABLES
	[Header("These")]
//INSPECTOR_VARIABLES
	public UIGrid grid;
//INSPECTOR_VARIABLES
	[Header("That")]
//INSPECTOR_VARIABLES
	public Transform parentThat;
//INSPECTOR_VARIABLES

	List<UI_Trade_Item> offeredItemButtons;
	/// <summary>
	/// Reset on each open and set only by the Yes button, so OnClose can tell acceptance from any
	/// other way of closing.
	/// </summary>
	private bool _wasAccepted;
	protected override void OnOpen()
	{
		base.OnOpen();

		_wasAccepted = false;

		TradeItem wantTradeItem = TradeManager.currentTrade.requestedItem;
		List<TradeItem> allOffered = TradeManager.currentTrade.offeredItems;

		CreateTradeItem(wantTradeItem, parentThat, 0.55f);


		offeredItemButtons = new List<UI_Trade_Item>();

		{
			float size = 0f;

			// One offered item is shown at full size; with two or more, each shrinks to 0.55 so
			// they share the grid.
			if (allOffered.Count == 1)
			{
				size = 1f;
			} else {
				size = 0.55f;
			}

			foreach (TradeItem item in allOffered)
			{
				offeredItemButtons.Add(CreateTradeItem(item, grid.transform, size));
			}
		}

		grid.repositionNow = true;
	}
	protected override void OnClose()
	{
		base.OnClose();

		// Closing for any reason other than Yes cancels or rejects the trade.
		if (!_wasAccepted)
		{
			TradeManager.CancelOrRejectTrade();
		}

		AJPWWindowManager.CloseWindow("UI_Window_Trade", true);
	}

	/// <summary>
	/// Instantiating with worldPositionStays false keeps the prefab's local transform under the new
	/// parent. The layer is copied from this window so the row sits on the window's layer. The
	/// scale is set before SetAssigned.
	/// </summary>
	private UI_Trade_Item CreateTradeItem(TradeItem inItem, Transform parent, float inSize)
	{
		UI_Trade_Item trade = UnityEngine.Object.Instantiate<UI_Trade_Item>(tradeItemPrefab, parent, false);

		CoreGameObjectExtensions.SetLayerRecursively(trade.gameObject, base.gameObject.layer);

		trade.mode = UI_Trade_Item.Mode.NoButton;

		trade.inventoryItemScale = inSize;
		trade.SetAssigned(inItem);
		return trade;
	}

	public void BtnClicked_Yes()
	{
		// The flag is set before Close so the cancel in OnClose is skipped for an accepted trade.
		_wasAccepted = true;
		TradeXtHandler.AcceptTrade();
		this.Close();
	}

	public void BtnClicked_No()
	{
		this.Close();
	}
}
