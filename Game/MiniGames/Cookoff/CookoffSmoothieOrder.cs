/*
 * Order met by a smoothie of _smoothieType whose straw and parasol flags both equal the configured
 * flags. The default type is strawberry, and an extra decoration fails just as a missing one does.
 */
using UnityEngine;

namespace MiniGames.Cookoff
{
	public class CookoffSmoothieOrder : CookoffOrder
	{
		[SerializeField]
		private bool _hasStraw;

		[SerializeField]
		private bool _hasParasol;

		[SerializeField]
		private CookoffSmoothieType _smoothieType = CookoffSmoothieType.Strawberry;

		public override bool MatchesOrder(CookoffDraggableItem inItem)
		{
			CookoffDraggableSmoothieItem cookoffDraggableSmoothieItem = inItem as CookoffDraggableSmoothieItem;
			return cookoffDraggableSmoothieItem != null && cookoffDraggableSmoothieItem.SmoothieType == _smoothieType && _hasStraw == cookoffDraggableSmoothieItem.HasStraw && _hasParasol == cookoffDraggableSmoothieItem.HasParasol;
		}
	}
}
