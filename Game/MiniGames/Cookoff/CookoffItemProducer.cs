/*
 * Drop zone that creates copies of _itemPrefab. With _produceOnDrag off, MUpdate keeps one item
 * resting here once gameplay starts, and a new one is made whenever it leaves. With it on, an item
 * is made when a drag starts on the empty zone. An item dropped onto nothing is destroyed.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace MiniGames.Cookoff
{
	public class CookoffItemProducer : CookoffDropZone
	{
		[SerializeField]
		private CookoffDraggableItem _itemPrefab;

		[SerializeField]
		private GameObject _offWhileProduced;

		[SerializeField]
		private bool _produceOnDrag = true;

		[SerializeField]
		private float _tweenInTime = 0.25f;

		public CookoffDraggableItem ItemPrefab
		{
			get
			{
				return _itemPrefab;
			}
		}

		public bool ProduceOnDrag
		{
			get
			{
				return _produceOnDrag;
			}
		}

		public override void MUpdate()
		{
			base.MUpdate();
			if (!_produceOnDrag && _heldItem == null && MiniGameBase<CookoffGameManager, CookoffData>.instance.GameplayStarted && base.enabled)
			{
				ProduceItem();
			}
		}

		public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
		{
			if (_heldItem == null)
			{
				ProduceItem();
				// The new item takes over the drag, so it moves with the pointer instead of the
				// zone.
				eventData.pointerDrag = _heldItem.gameObject;
				_heldItem.OnBeginDrag(eventData);
			}
			base.OnBeginDrag(eventData);
		}

		public void ProduceItem()
		{
			_heldItem = null;
			_heldItem = UnityEngine.Object.Instantiate(_itemPrefab);
			MiniGameBase<CookoffGameManager, CookoffData>.instance.ItemProduced(_heldItem.gameObject);
			if (!_produceOnDrag)
			{
				_heldItem.transform.SetParent(base.transform, false);
				// From() makes the scale grow from 0 up to the prefab's scale over _tweenInTime
				// seconds.
				_heldItem.transform.DOScale(0f, _tweenInTime).From<Tweener>();
			}
			else
			{
				_heldItem.transform.position = base.transform.position;
				if ((bool)_offWhileProduced)
				{
					_offWhileProduced.gameObject.SetActive(false);
				}
			}
			_heldItem.OnDropped += OnItemDropped;
		}

		private void OnItemDropped(CookoffDropZone inDropZone)
		{
			if (inDropZone != this)
			{
				_heldItem.OnDropped -= OnItemDropped;
				// A null zone means the item was dropped on nothing, so it is destroyed and
				// _offWhileProduced is shown again.
				if (inDropZone == null)
				{
					MiniGameBase<CookoffGameManager, CookoffData>.instance.DestroyItem(_heldItem.gameObject, true);
					if ((bool)_offWhileProduced)
					{
						_offWhileProduced.gameObject.SetActive(true);
					}
				}
				_heldItem = null;
				if (!_produceOnDrag)
				{
					CookoffAudio.PlayItemSpawn();
					ProduceItem();
				}
			}
		}

		public override void ReceiveDrop(CookoffDraggableItem inItem)
		{
			// Only this producer's own item is handled. In drag mode, dropping it back here
			// destroys it.
			if (!(inItem != _heldItem))
			{
				if (_produceOnDrag)
				{
					_heldItem.OnDropped -= OnItemDropped;
					_heldItem = null;
					MiniGameBase<CookoffGameManager, CookoffData>.instance.DestroyItem(inItem.gameObject, true);
				}
				else
				{
					base.ReceiveDrop(inItem);
				}
			}
		}

		protected override void HeldItemLifted()
		{
			_heldItem.OnLifted -= HeldItemLifted;
		}
	}
}
