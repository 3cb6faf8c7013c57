/*
 * Drop zone that destroys whatever is dropped on it through the game manager and never holds it. A
 * bowl with an orange raises a trash event first, and the sound plays only when ItemID is "trash".
 */
using UnityEngine;

namespace MiniGames.Cookoff
{
	public class CookoffItemDestroyer : CookoffDropZone
	{
		public override void ReceiveDrop(CookoffDraggableItem inItem)
		{
			CookoffDraggableFruitBowl component = inItem.GetComponent<CookoffDraggableFruitBowl>();
			if (component != null && component.HasOrange)
			{
				SingletonManagedBehaviour<CookoffEventManager>.instance.SendTrashFruitBowlEvent();
			}
			MiniGameBase<CookoffGameManager, CookoffData>.instance.DestroyItem(inItem.gameObject, true);
			if (ItemID == "trash")
			{
				CookoffAudio.PlayItemDestroy();
			}
		}

		private void DestroyItem(CookoffDraggableItem inItem)
		{
			if (inItem.OnDropped != null)
			{
				inItem.OnDropped(this);
			}
			MiniGameBase<CookoffGameManager, CookoffData>.instance.DestroyItem(inItem.gameObject, true);
		}
	}
}
