/*
 * Drop target for the Cookoff game that holds at most one item. It accepts drops that pass
 * CanReceiveDrop and ItemIsAllowed, and otherwise passes drops and drag starts to the held item.
 * It also listens to the event manager's drag and drop events to track which dragged objects could
 * land here. The validity arrow shows while any such object is being tracked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MiniGames.Cookoff
{
	public class CookoffDropZone : ManagedBehaviour, IDropHandler, IDragHandler, IBeginDragHandler
	{
		[SerializeField]
		private string _itemID;

		/// <summary>
		/// The one item resting in this zone; null means the zone is free.
		/// </summary>
		protected CookoffDraggableItem _heldItem;

		[SerializeField]
		private CookoffValidityArrow _validityArrow;

		/// <summary>
		/// When true, a drag that this zone can't take may still count as valid, and a drag begun
		/// here moves the held item.
		/// </summary>
		[SerializeField]
		protected bool _forwardDrags = true;

		[SerializeField]
		[Tooltip("defines which items can be dropped in this drop zone. Leave Empty to allow all items")]
		protected List<string> _supportedItemIDs = new List<string>();

		/// <summary>
		/// Objects counted as valid drags for this zone. The arrow is requested when the count goes
		/// from 0 to 1 and released when it drops to 0, so each object may appear only once.
		/// </summary>
		private List<GameObject> _validDraggedItems = new List<GameObject>();

		public string ItemID
		{
			get
			{
				return _itemID;
			}
		}

		public CookoffDraggableItem HeldItem
		{
			get
			{
				return _heldItem;
			}
		}

		public override void MStart()
		{
			base.MStart();
			// Each event is handled by the OnItemDragged or OnItemDropped overload whose parameter
			// type matches it.
			SingletonManagedBehaviour<CookoffEventManager>.instance.OnDItemDragged += OnItemDragged;
			SingletonManagedBehaviour<CookoffEventManager>.instance.OnModItemDragged += OnItemDragged;
			SingletonManagedBehaviour<CookoffEventManager>.instance.OnDItemDropped += OnItemDropped;
			SingletonManagedBehaviour<CookoffEventManager>.instance.OnModItemDropped += OnItemDropped;
		}

		public override void MOnDestroy()
		{
			base.MOnDestroy();
			if (SingletonManagedBehaviour<CookoffEventManager>.instance != null)
			{
				if (SingletonManagedBehaviour<CookoffEventManager>.instance.OnDItemDragged != null)
				{
					SingletonManagedBehaviour<CookoffEventManager>.instance.OnDItemDragged -= OnItemDragged;
				}
				if (SingletonManagedBehaviour<CookoffEventManager>.instance.OnModItemDragged != null)
				{
					SingletonManagedBehaviour<CookoffEventManager>.instance.OnModItemDragged -= OnItemDragged;
				}
				if (SingletonManagedBehaviour<CookoffEventManager>.instance.OnDItemDropped != null)
				{
					SingletonManagedBehaviour<CookoffEventManager>.instance.OnDItemDropped -= OnItemDropped;
				}
				if (SingletonManagedBehaviour<CookoffEventManager>.instance.OnModItemDropped != null)
				{
					SingletonManagedBehaviour<CookoffEventManager>.instance.OnModItemDropped -= OnItemDropped;
				}
			}
		}

		private void OnItemDragged(CookoffDraggableItem inItem)
		{
			// Disabled zones ignore drags. The arrow is requested only for the first valid object,
			// so several drags at once add one request.
			if (base.enabled && DraggedValidityCheck(inItem))
			{
				_validDraggedItems.Add(inItem.gameObject);
				if (_validityArrow != null && _validDraggedItems.Count == 1)
				{
					_validityArrow.AddOnRequest();
				}
			}
		}

		protected virtual bool DraggedValidityCheck(CookoffDraggableItem inItem)
		{
			// An object that is already counted is rejected, so a repeated drag event can't add a
			// duplicate entry.
			if (_validDraggedItems.Contains(inItem.gameObject))
			{
				return false;
			}
			bool isValid = CanReceiveDrop() && ItemIsAllowed(inItem);
			// An occupied zone can still count the drag if the held item is ICookoffModifiable and
			// accepts the modifier's or tray food's modification type.
			if (!isValid && _forwardDrags && _heldItem != null)
			{
				ICookoffModifiable heldModifiable = _heldItem.GetComponent<ICookoffModifiable>();
				CookoffDraggableModifier modifier = inItem.GetComponent<CookoffDraggableModifier>();
				CookoffPreparableFoodTrayFoodItem trayFoodItem = inItem.GetComponent<CookoffPreparableFoodTrayFoodItem>();
				isValid = (heldModifiable != null && (modifier != null || trayFoodItem != null) && heldModifiable.CanBeModifiedBy((modifier != null) ? modifier.ModificationType : trayFoodItem.ModificationType, (modifier != null) ? modifier.gameObject : trayFoodItem.gameObject));
			}
			return isValid;
		}

		private void OnItemDragged(CookoffDraggableModifier inItem)
		{
			if (base.enabled && DraggedValidityCheck(inItem))
			{
				_validDraggedItems.Add(inItem.gameObject);
				if (_validityArrow != null && _validDraggedItems.Count == 1)
				{
					_validityArrow.AddOnRequest();
				}
			}
		}

		protected virtual bool DraggedValidityCheck(CookoffDraggableModifier inItem)
		{
			if (_validDraggedItems.Contains(inItem.gameObject))
			{
				return false;
			}
			bool isValid = false;
			if (_forwardDrags && _heldItem != null)
			{
				ICookoffModifiable heldModifiable = _heldItem.GetComponent<ICookoffModifiable>();
				isValid = (heldModifiable != null && heldModifiable.CanBeModifiedBy(inItem.ModificationType, inItem.gameObject));
			}
			return isValid;
		}

		private void OnItemDropped(CookoffDraggableItem inItem)
		{
			// Only objects counted here are removed, which keeps the count matched to the arrow
			// requests.
			if (base.enabled && DroppedValidityCheck(inItem.gameObject))
			{
				_validDraggedItems.Remove(inItem.gameObject);
				if (_validDraggedItems.Count == 0 && _validityArrow != null)
				{
					_validityArrow.RemoveOnRequest();
				}
			}
		}

		private void OnItemDropped(CookoffDraggableModifier inItem)
		{
			if (base.enabled && DroppedValidityCheck(inItem.gameObject))
			{
				_validDraggedItems.Remove(inItem.gameObject);
				if (_validDraggedItems.Count == 0 && _validityArrow != null)
				{
					_validityArrow.RemoveOnRequest();
				}
			}
		}

		protected virtual bool DroppedValidityCheck(GameObject inItem)
		{
			return _validDraggedItems.Count > 0 && _validDraggedItems.Contains(inItem.gameObject);
		}

		public void OnDrop(PointerEventData eventData)
		{
			// A free zone takes an allowed item. When the zone is occupied, the same event goes to
			// the held item's own IDropHandler, if it has one.
			CookoffDraggableItem draggedItem = eventData.pointerDrag.GetComponent<CookoffDraggableItem>();
			if (draggedItem != null && CanReceiveDrop() && ItemIsAllowed(draggedItem))
			{
				ReceiveDrop(draggedItem);
				return;
			}
			if (_heldItem != null)
			{
				IDropHandler heldDropHandler = _heldItem.GetComponent<IDropHandler>();
				if (heldDropHandler != null)
				{
					heldDropHandler.OnDrop(eventData);
				}
			}
		}

		protected virtual bool CanReceiveDrop()
		{
			return _heldItem == null && base.enabled;
		}

		protected virtual bool ItemIsAllowed(CookoffDraggableItem inItem)
		{
			// Example: with _supportedItemIDs {"cup"}, an item with ItemID "cup" passes and "bowl"
			// fails. An empty list passes every item that doesn't have DisableDrags set.
			return !inItem.DisableDrags && (_supportedItemIDs.Count == 0 || _supportedItemIDs.Contains(inItem.ItemID));
		}

		public virtual void ReceiveDrop(CookoffDraggableItem inItem)
		{
			// The callbacks are hooked only when the zone was empty. The item is re-parented and
			// its transform is reset either way.
			if (_heldItem == null)
			{
				_heldItem = inItem;
				_heldItem.OnLifted = (Action)Delegate.Combine(_heldItem.OnLifted, new Action(HeldItemLifted));
				_heldItem.OnDropped = (Action<CookoffDropZone>)Delegate.Combine(_heldItem.OnDropped, new Action<CookoffDropZone>(HeldItemDropped));
				CookoffDraggableFruitBowl fruitBowl = inItem.GetComponent<CookoffDraggableFruitBowl>();
				if (fruitBowl != null && fruitBowl.FruitBowlType == FruitBowlType.Pineapple)
				{
					SingletonManagedBehaviour<CookoffEventManager>.instance.SendPineappleBowlDraggedToMatEvent();
				}
			}
			inItem.transform.SetParent(base.transform);
			inItem.ResetTransformValues(false);
		}

		protected virtual void HeldItemLifted()
		{
		}

		protected virtual void HeldItemDropped(CookoffDropZone inDropZone)
		{
			// Dropping the item back onto this zone keeps it here. Any other target, null
			// included, unhooks both callbacks and frees the zone.
			if (inDropZone != this)
			{
				_heldItem.OnLifted = (Action)Delegate.Remove(_heldItem.OnLifted, new Action(HeldItemLifted));
				_heldItem.OnDropped = (Action<CookoffDropZone>)Delegate.Remove(_heldItem.OnDropped, new Action<CookoffDropZone>(HeldItemDropped));
				_heldItem = null;
			}
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			// Sets pointerDrag to the held item, so the rest of the drag moves the item rather
			// than this zone.
			if (!(_heldItem == null) && !(_heldItem.transform.parent == null) && _forwardDrags)
			{
				eventData.pointerDrag = _heldItem.gameObject;
				_heldItem.OnBeginDrag(eventData);
			}
		}

		/// <summary>
		/// Empty, but implementing IDragHandler lets the EventSystem choose this zone as the drag
		/// target, which is how OnBeginDrag reaches it.
		/// </summary>
		public void OnDrag(PointerEventData eventData)
		{
		}
	}
}
