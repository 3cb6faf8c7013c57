/*
 * Order met only by prepared popcorn whose salt and butter flags both equal the configured flags,
 * so salted popcorn fails an unsalted order.
 */
using UnityEngine;

namespace MiniGames.Cookoff
{
	public class CookoffPopcornOrder : CookoffOrder
	{
		[SerializeField]
		private bool _withSalt;

		[SerializeField]
		private bool _withButter;

		public override bool MatchesOrder(CookoffDraggableItem inItem)
		{
			CookoffPreparablePopcornItem cookoffPreparablePopcornItem = inItem as CookoffPreparablePopcornItem;
			return cookoffPreparablePopcornItem != null && cookoffPreparablePopcornItem.State == CookoffItemState.Prepared && _withSalt == cookoffPreparablePopcornItem.Salted && _withButter == cookoffPreparablePopcornItem.Buttered;
		}
	}
}
