/*
 * Order met only by a drink of _drinkType whose State is Prepared, so a drink of the right type in
 * any other state fails.
 */
using UnityEngine;

namespace MiniGames.Cookoff
{
	public class CookoffDrinkOrder : CookoffOrder
	{
		[SerializeField]
		private CookoffDrinkType _drinkType;

		public override bool MatchesOrder(CookoffDraggableItem inItem)
		{
			CookoffPreparableDrinkItem cookoffPreparableDrinkItem = inItem as CookoffPreparableDrinkItem;
			return cookoffPreparableDrinkItem != null && cookoffPreparableDrinkItem.DrinkType == _drinkType && cookoffPreparableDrinkItem.State == CookoffItemState.Prepared;
		}
	}
}
