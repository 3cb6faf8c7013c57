/*
 * Holds a fixed, inspector-set BasicItemType for a draggable Cookoff item.
 */
using UnityEngine;

namespace MiniGames.Cookoff{
	public class CookoffBasicItem : CookoffDraggableItem
	{
		[SerializeField]
		private BasicItemType _itemType;
		public BasicItemType ItemType{
			get{
				return _itemType;
			}
		}
	}
}
