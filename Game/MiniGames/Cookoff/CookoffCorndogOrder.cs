/*
 * Order met only by a food tray item that has a corndog; any item that is not a
 * CookoffDraggableFoodTrayItem fails.
 */
using UnityEngine;

namespace MiniGames.Cookoff
{
	public class CookoffCorndogOrder : CookoffOrder
	{
		public override bool MatchesOrder(CookoffDraggableItem inItem)
		{
			CookoffDraggableFoodTrayItem cookoffDraggableFoodTrayItem = inItem as CookoffDraggableFoodTrayItem;
			return cookoffDraggableFoodTrayItem != null && cookoffDraggableFoodTrayItem.HasCorndog;
		}
	}
}
