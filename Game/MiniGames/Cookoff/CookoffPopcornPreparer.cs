/*
 * Popcorn machine that adds animation, effects and sound on top of the base preparer's steps.
 */
using UnityEngine;

namespace MiniGames.Cookoff
{
	public class CookoffPopcornPreparer : CookoffItemPreparer
	{
		[SerializeField]
		private Animator _animator;

		[SerializeField]
		private GameObject _steamFX;

		[SerializeField]
		private GameObject _popcornFX;

		public override void ReceiveDrop(CookoffDraggableItem inItem)
		{
			base.ReceiveDrop(inItem);
			CookoffPreparableItem cookoffPreparableItem = inItem as CookoffPreparableItem;
			// The cast is null for items the base ignored. Cooking effects start only for
			// unprepared popcorn.
			if (cookoffPreparableItem != null && cookoffPreparableItem.State == CookoffItemState.Unprepared)
			{
				_animator.SetTrigger("Cooking");
				_steamFX.SetActive(true);
				CookoffAudio.PlayPopcornLp();
				SingletonManagedBehaviour<CookoffEventManager>.instance.SendBucketToPopcornMachineEvent();
			}
		}

		/// <summary>
		/// After the base unhooks the callback, the machine switches from steam to pouring popcorn.
		/// </summary>
		protected override void HeldItemPrepared(CookoffPreparableItem inItem)
		{
			base.HeldItemPrepared(inItem);
			_animator.SetTrigger("Pouring");
			_steamFX.SetActive(false);
			_popcornFX.SetActive(true);
		}

		protected override void OnStageCleared()
		{
			base.OnStageCleared();
			_animator.Play("Idle");
			_steamFX.SetActive(false);
			_popcornFX.SetActive(false);
		}
	}
}
