/*
 * Drop zone that prepares items. An accepted item is held, set to preparing, and the preparing
 * visuals are shown. The item's OnOverprepared and OnPrepared callbacks show the overprepared
 * visuals and unhook themselves. Lifting the item, or clearing a stage, hides the visuals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.Cookoff
{
	public class CookoffItemPreparer : CookoffDropZone
	{
		[SerializeField]
		private GameObject _preparingGroup;

		[SerializeField]
		private GameObject _overpreparedGroup;

		public override void MStart()
		{
			base.MStart();
			MiniGameBase<CookoffGameManager, CookoffData>.instance.OnStageCleared += OnStageCleared;
		}

		public override void ReceiveDrop(CookoffDraggableItem inItem)
		{
			// IsSubclassOf is false for CookoffPreparableItem itself, so only derived types are
			// accepted. Other items are ignored and left unparented.
			if (inItem.GetType().IsSubclassOf(typeof(CookoffPreparableItem)))
			{
				base.ReceiveDrop(inItem);
				CookoffPreparableItem cookoffPreparableItem = inItem as CookoffPreparableItem;
				cookoffPreparableItem.SetPreparing(true);
				if (_preparingGroup != null)
				{
					_preparingGroup.SetActive(true);
				}
				// An item that is already overprepared shows that group at once; otherwise the
				// hook shows it later.
				if (cookoffPreparableItem.State == CookoffItemState.Overprepared)
				{
					if (_overpreparedGroup != null)
					{
						_overpreparedGroup.SetActive(true);
					}
				}
				else
				{
					cookoffPreparableItem.OnOverprepared = (Action<CookoffPreparableItem>)Delegate.Combine(cookoffPreparableItem.OnOverprepared, new Action<CookoffPreparableItem>(HeldItemOverprepared));
				}
				if (cookoffPreparableItem.State != CookoffItemState.Prepared)
				{
					cookoffPreparableItem.OnPrepared = (Action<CookoffPreparableItem>)Delegate.Combine(cookoffPreparableItem.OnPrepared, new Action<CookoffPreparableItem>(HeldItemPrepared));
				}
			}
		}

		protected virtual void HeldItemOverprepared(CookoffPreparableItem inItem)
		{
			inItem.OnOverprepared = (Action<CookoffPreparableItem>)Delegate.Remove(inItem.OnOverprepared, new Action<CookoffPreparableItem>(HeldItemOverprepared));
			if (_overpreparedGroup != null)
			{
				_overpreparedGroup.SetActive(true);
			}
		}

		/// <summary>
		/// Here it only unhooks itself; overrides add their own reaction to the item becoming
		/// prepared.
		/// </summary>
		protected virtual void HeldItemPrepared(CookoffPreparableItem inItem)
		{
			inItem.OnPrepared = (Action<CookoffPreparableItem>)Delegate.Remove(inItem.OnPrepared, new Action<CookoffPreparableItem>(HeldItemPrepared));
		}

		protected override void HeldItemLifted()
		{
			// Only preparable items become _heldItem through this class's ReceiveDrop, so the
			// component is found here.
			CookoffPreparableItem component = _heldItem.GetComponent<CookoffPreparableItem>();
			component.SetPreparing(false);
			component.OnOverprepared = (Action<CookoffPreparableItem>)Delegate.Remove(component.OnOverprepared, new Action<CookoffPreparableItem>(HeldItemOverprepared));
			component.OnPrepared = (Action<CookoffPreparableItem>)Delegate.Remove(component.OnPrepared, new Action<CookoffPreparableItem>(HeldItemPrepared));
			if (_preparingGroup != null)
			{
				_preparingGroup.SetActive(false);
			}
			if (_overpreparedGroup != null)
			{
				_overpreparedGroup.SetActive(false);
			}
			base.HeldItemLifted();
		}

		/// <summary>
		/// The bool cast uses Unity's object check, so groups that are destroyed or unassigned are
		/// skipped.
		/// </summary>
		protected virtual void OnStageCleared()
		{
			if ((bool)_preparingGroup)
			{
				_preparingGroup.SetActive(false);
			}
			if ((bool)_overpreparedGroup)
			{
				_overpreparedGroup.SetActive(false);
			}
		}
	}
}
