/*
 * Keeps the player's own trade list and records pending changes in two lists that the hooks keep
 * mutually exclusive. On destroy, the changes are applied to UserInfo.Me.User.tradeItems and sent
 * in a single RequestSetTrade when anything changed. Fill rebuilds the rows from the user's stored
 * list each time the object is enabled.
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
public class UI_Window_Trade_List_Mine : UI_Window_Trade_List_Base {
	/// <summary>
	/// An item never stays in both lists: adding X after removing it leaves X only in _itemsToAdd,
	/// and the reverse holds too.
	/// </summary>
	protected List<TradeItem> _itemsToAdd    = new List<TradeItem>();
	protected List<TradeItem> _itemsToRemove = new List<TradeItem>();
	
	public override void OnEnable()
	{
		base.OnEnable();
		
		this.Fill();
	}

	/// <summary>
	/// Local changes are applied first and then sent to the server. Both lists are cleared at the
	/// end so a later destroy does not resend them.
	/// </summary>
	public override void MOnDestroy()
	{
		base.MOnDestroy();

		for (int i = 0; i < _itemsToAdd.Count; i++)
		{
			TradeItem item = _itemsToAdd[i];
			// The user's trade list is created lazily, and only when there is something to add.
			if (UserInfo.Me.User.tradeItems == null)
			{
				UserInfo.Me.User.tradeItems = new List<TradeItem>();
			}

			// Contains keeps an item that is already listed from being added twice.
			if (!UserInfo.Me.User.tradeItems.Contains(item))
			{
				UserInfo.Me.User.tradeItems.Add(item);
			}
		}

		for (int i = 0; i < this._itemsToRemove.Count; i++)
		{
			TradeItem inTradeItem = this._itemsToRemove[i];
			UserInfo.Me.User.RemoveTradeItem(
				inTradeItem.invId, inTradeItem.type);
		}

		if (this._itemsToAdd.Count > 0 ||
			this._itemsToRemove.Count > 0)
		{
			TradeXtHandler.RequestSetTrade(
				this._itemsToAdd, this._itemsToRemove);
		}

		this._itemsToAdd.Clear();
		this._itemsToRemove.Clear();
	}

	/// <summary>
	/// Matches on both type and invId, and requires UserInfo.Me.User.tradeItems to be non-null.
	/// </summary>
	private bool ItemInTradeList(UI_Trade_Item inItem)
	{
		for (int i = 0; i < UserInfo.Me.User.tradeItems.Count; i++)
		{
			if (UserInfo.Me.User.tradeItems[i].type  == inItem.item.type
				&&
				UserInfo.Me.User.tradeItems[i].invId == inItem.item.invId)
			{
				return true;
			}
		}

		return false;
	}

	protected override void OnTradeItemAdded(UI_Trade_Item inItem)
	{
		base.OnTradeItemAdded(inItem);

		if (this._itemsToRemove.Contains(inItem.item))
		{
			this._itemsToRemove.Remove(inItem.item);
		}
		if (!this._itemsToAdd.Contains(inItem.item))
		{
			this._itemsToAdd.Add(inItem.item);
		}

		scrollView.ResetPosition();
		grid.Reposition();
	}
	protected override void OnTradeItemRemoved(UI_Trade_Item inItem)
	{
		base.OnTradeItemRemoved(inItem);

		if (this._itemsToAdd.Contains(inItem.item))
		{
			this._itemsToAdd.Remove(inItem.item);
		}
		if (!this._itemsToRemove.Contains(inItem.item))
		{
			this._itemsToRemove.Add(inItem.item);
		}

		scrollView.ResetPosition();
		grid.Reposition();
	}
	/// <summary>
	/// Does nothing if the user or the user's trade list is null. Rows built here do not pass
	/// through OnTradeItemAdded, so items already stored are not queued as new adds. Entries whose
	/// defId resolves to no purchasable def get no row.
	/// </summary>
	protected virtual void Fill()
	{
		if (UserInfo.Me.User != null &&
			UserInfo.Me.User.tradeItems != null)
		{
			for (int i = 0; i < grid.transform.childCount; i++)
			{
				Transform child = grid.transform.GetChild(i);
				Destroy(child.gameObject);
			}

			scrollView.ResetPosition();
			tradeItems.Clear();

			for (int i = 0; i < UserInfo.Me.User.tradeItems.Count; i++)
			{
				PurchasableDef def = SharedUtils.GetPurchasableDefFromDefID(
					UserInfo.Me.User.tradeItems[i].defId);

				if (def == null)
				{
					continue;
				}

				TradeItem item = UserInfo.Me.User.tradeItems[i];

				UI_Trade_Item child = SharedUtils.Instantiate<UI_Trade_Item>(tradeItemPrefab);
				tradeItems.Add(child);

				child.transform.parent = grid.transform;
				child.transform.localPosition = CoreSharedUtils.Zero;
				child.transform.localScale    = CoreSharedUtils.One;
				child.transform.localRotation = CoreSharedUtils.Identity;

				child.mode = UI_Trade_Item.Mode.Edit;

				// Names descend from 1000, so the first stored item becomes "1000" and the second
				// "999".
				int sortIndex  = 1000 - i;
				child.name     = sortIndex.ToString();
				child.SetListener(this.OnTradeItemClicked);
				child.SetAssigned(item);
			}

			scrollView.ResetPosition();
			grid.Reposition();
		}
	}
}
