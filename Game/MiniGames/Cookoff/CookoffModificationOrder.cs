using UnityEngine;

namespace MiniGames.Cookoff
{
	public class CookoffModificationOrder : CookoffOrder
	{
		[SerializeField]
		private ModificationType _modificationType;

		public override bool MatchesOrder(CookoffDraggableItem inItem)
		{
			// Plays the fruit-giving sound as a side effect whenever the check succeeds.
			CookoffDraggableModifier component = inItem.GetComponent<CookoffDraggableModifier>();
			bool flag = component != null && component.ModificationType == _modificationType;
			if (flag)
			{
				CookoffAudio.PlayGiveCustomerFruit();
			}
			return flag;
		}
	}
}
