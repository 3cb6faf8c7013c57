/*
 * Order met by any item with a CookoffDraggableModifier of _modificationType. Every matching call
 * also plays the fruit-giving sound.
 */
using UnityEngine;

namespace MiniGames.Cookoff
{
	public class CookoffModificationOrder : CookoffOrder
	{
		[SerializeField]
		private ModificationType _modificationType;

		public override bool MatchesOrder(CookoffDraggableItem inItem)
		{
			CookoffDraggableModifier modifier = inItem.GetComponent<CookoffDraggableModifier>();
			bool isMatch = modifier != null && modifier.ModificationType == _modificationType;
			if (isMatch)
			{
				CookoffAudio.PlayGiveCustomerFruit();
			}
			return isMatch;
		}
	}
}
