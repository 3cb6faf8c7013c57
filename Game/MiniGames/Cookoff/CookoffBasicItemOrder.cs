/*
 * Order met only by a CookoffBasicItem whose ItemType equals _itemType; any other item class fails
 * the cast.
 */
using UnityEngine;

namespace MiniGames.Cookoff
{
	public class CookoffBasicItemOrder : CookoffOrder
	{
		[SerializeField]
		private BasicItemType _itemType;

		public override bool MatchesOrder(CookoffDraggableItem inItem)
		{
			CookoffBasicItem cookoffBasicItem = inItem as CookoffBasicItem;
			return cookoffBasicItem != null && cookoffBasicItem.ItemType == _itemType;
		}
	}
}
