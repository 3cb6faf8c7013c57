/*
 * Handles items dropped on the butter station. Only a tracked item that is prepared popcorn is
 * passed on to the base modifier drop zone. The pump animation, effect and squirt sound play only
 * when that popcorn is not yet buttered.
 */
using UnityEngine;

namespace MiniGames.Cookoff
{
    public class CookoffButterModifierDropZone : CookoffModifierDropZone
    {
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private GameObject _butterFX;

        public override void ReceiveDrop(CookoffDraggableItem inItem)
        {
            if (CookoffGameManager.instance.ItemIsTracked(inItem.gameObject))
            {
                CookoffPreparablePopcornItem popcorn = inItem as CookoffPreparablePopcornItem;
                if (popcorn != null && popcorn.State == CookoffItemState.Prepared)
                {
                    if (!popcorn.Buttered)
                    {
                        _butterFX.SetActive(true);
                        _animator.SetTrigger("Pump");
                        CookoffAudio.PlayButterSquirt();
                    }

                    // This is reached for already-buttered popcorn too, so the base handling still
                    // receives it without the pump effects.
                    base.ReceiveDrop(inItem);
                }
            }
        }
    }
}
