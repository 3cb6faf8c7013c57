/*
 * A tip pops out from a customer and flies to a spot. On its first click it reports itself to the
 * event and game managers, spawns an effect, then shrinks and destroys itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace MiniGames.Cookoff
{
    public class CookoffTip : ManagedBehaviour, IPointerClickHandler
    {
        public int TipAmount { get { return _tipAmount; } }

        [SerializeField]
        private GameObject _collectFX = null;

        private bool _collected = false;
        private int _tipAmount = 0;

        public void Setup(Transform inCustomerTransform, Vector3 inTargetLocation, int inTipAmount)
        {
            _tipAmount = inTipAmount;

            transform.position = inCustomerTransform.position;

            // From() grows the scale up from zero while the move runs over the same quarter
            // second.
            transform.DOScale(0f, 0.25f).From();
            transform.DOMove(inTargetLocation, 0.25f);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!_collected)
            {
                CookoffEventManager.instance.SendOnTipCollectedEvent();
                GameObject fx = Instantiate(_collectFX);
                fx.transform.position = transform.position;

                // This flag keeps clicks during the shrink tween from collecting the tip twice.
                _collected = true;
                CookoffGameManager.instance.TipCollected(this);
                transform.DOScale(0f, 0.25f).SetEase(Ease.InBack).OnComplete(() => Destroy(gameObject));
            }
        }
    }
}
