/*
 * Order met by a hotdog with meat whose ketchup, mustard and relish flags each equal the
 * configured flags, so an extra topping fails just as a missing one does.
 */
using UnityEngine;

namespace MiniGames.Cookoff
{
	public class CookoffHotdogOrder : CookoffOrder
	{
		[SerializeField]
		private bool _withKetchup;

		[SerializeField]
		private bool _withMustard;

		[SerializeField]
		private bool _withRelish;

		public override bool MatchesOrder(CookoffDraggableItem inItem)
		{
			CookoffDraggableHotdogItem cookoffDraggableHotdogItem = inItem as CookoffDraggableHotdogItem;
			return cookoffDraggableHotdogItem != null && cookoffDraggableHotdogItem.HasMeat && _withKetchup == cookoffDraggableHotdogItem.HasKetchup && _withMustard == cookoffDraggableHotdogItem.HasMustard && _withRelish == cookoffDraggableHotdogItem.HasRelish;
		}
	}
}
