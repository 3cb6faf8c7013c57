/*
 * Drop zone that accepts only ICookoffModifiable items and holds each one as the base zone does.
 * It then calls Modify with _modificationType and this zone's object as the source.
 */
using UnityEngine;

namespace MiniGames.Cookoff
{
	public class CookoffModifierDropZone : CookoffDropZone
	{
		[SerializeField]
		private ModificationType _modificationType;

		public ModificationType ModificationType
		{
			get
			{
				return _modificationType;
			}
		}

		protected override bool ItemIsAllowed(CookoffDraggableItem inItem)
		{
			return base.ItemIsAllowed(inItem) && inItem.GetComponent<ICookoffModifiable>() != null;
		}

		public override void ReceiveDrop(CookoffDraggableItem inItem)
		{
			base.ReceiveDrop(inItem);
			inItem.GetComponent<ICookoffModifiable>().Modify(_modificationType, base.gameObject);
		}
	}
}
