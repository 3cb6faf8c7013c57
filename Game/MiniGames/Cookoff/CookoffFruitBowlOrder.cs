/*
 * Order met by a bowl of _bowlType that contains the fruit chosen by _fruitType. The defaults ask
 * for a coconut bowl with strawberry.
 */
using UnityEngine;

namespace MiniGames.Cookoff
{
	public class CookoffFruitBowlOrder : CookoffOrder
	{
		[SerializeField]
		private FruitBowlType _bowlType = FruitBowlType.Coconut;

		[SerializeField]
		private ModificationType _fruitType = ModificationType.FruitStrawberry;

		public override bool MatchesOrder(CookoffDraggableItem inItem)
		{
			CookoffDraggableFruitBowl cookoffDraggableFruitBowl = inItem as CookoffDraggableFruitBowl;
			if (cookoffDraggableFruitBowl == null || cookoffDraggableFruitBowl.FruitBowlType != _bowlType)
			{
				return false;
			}
			// Each listed fruit type is checked against one Has flag of the bowl. Any
			// ModificationType not listed fails the match.
			switch (_fruitType)
			{
			case ModificationType.FruitBanana:
				return cookoffDraggableFruitBowl.HasBanana;
			case ModificationType.FruitBlueberry:
				return cookoffDraggableFruitBowl.HasBlueberry;
			case ModificationType.FruitOrange:
				return cookoffDraggableFruitBowl.HasOrange;
			case ModificationType.FruitKiwi:
				return cookoffDraggableFruitBowl.HasPineapple;
			case ModificationType.FruitStrawberry:
				return cookoffDraggableFruitBowl.HasStrawberry;
			default:
				return false;
			}
		}
	}
}
