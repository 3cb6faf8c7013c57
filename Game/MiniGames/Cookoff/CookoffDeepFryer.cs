/*
 * Shows the cooking state of the item held in the fryer through oil colour and a wobble tween. A
 * tracked preparable drop goes to the base preparer first. Then the oil turns burnt or prepared to
 * match an item that is already cooked, or an event is raised for a raw item. The held-item
 * callbacks update the same visuals as the item cooks, and lifting the item or clearing the stage
 * resets them and stops the fryer sounds.
 */
using DG.Tweening;
using UnityEngine;

namespace MiniGames.Cookoff
{
    public class CookoffDeepFryer : CookoffItemPreparer
    {
        [SerializeField]
        private Renderer _oilRenderer;
        [SerializeField]
        private Color _regColor;
        [SerializeField]
        private Color _preparedColor;
        [SerializeField]
        private Color _burntColor;

        [SerializeField]
        private TweenRotation _tween;
        [SerializeField]
        private Transform _tweenTarget;

        public override void ReceiveDrop(CookoffDraggableItem inItem)
        {
            // IsSubclassOf is false for CookoffPreparableItem itself, so only derived item types
            // are taken.
            if (inItem.GetType().IsSubclassOf(typeof(CookoffPreparableItem)) && CookoffGameManager.instance.ItemIsTracked(inItem.gameObject))
            {
                base.ReceiveDrop(inItem);
                CookoffPreparableItem preparableItem = inItem as CookoffPreparableItem;

                CookoffAudio.PlayFryerEnter();

                if (preparableItem.State == CookoffItemState.Overprepared)
                {
                    // Colours fade over 0.5 s; only an overcooked item starts the burn loop sound.
                    _oilRenderer.material.DOColor(_burntColor, 0.5f);
                    PlayReadyTween(true);
                    CookoffAudio.PlayFryerBurnLp();
                }
                else if (preparableItem.State == CookoffItemState.Prepared)
                {
                    _oilRenderer.material.DOColor(_preparedColor, 0.5f);
                    PlayReadyTween(true);
                }
                else
                {
                    CookoffEventManager.instance.SendItemToFryerEvent();
                }
            }
        }

        protected override void HeldItemLifted()
        {
            base.HeldItemLifted();

            _oilRenderer.material.DOColor(_regColor, 0.5f);
            PlayReadyTween(false);
            CookoffAudio.StopFryerLp();
            CookoffAudio.StopFryerBurnLp();
        }

        protected override void HeldItemPrepared(CookoffPreparableItem inItem)
        {
            base.HeldItemPrepared(inItem);
            _oilRenderer.material.DOColor(_preparedColor, 0.5f);
            PlayReadyTween(true);
        }

        protected override void HeldItemOverprepared(CookoffPreparableItem inItem)
        {
            base.HeldItemOverprepared(inItem);
            _oilRenderer.material.DOColor(_burntColor, 0.5f);
            PlayReadyTween(true);
            CookoffAudio.PlayFryerBurnLp();
        }

        protected override void OnStageCleared()
        {
            base.OnStageCleared();

            // Pending colour fades on the material are killed first so a running fade cannot
            // overwrite the reset colour.
            DOTween.Kill(_oilRenderer.material);
            _oilRenderer.material.color = _regColor;
            CookoffAudio.StopFryerLp();
            CookoffAudio.StopFryerBurnLp();
            PlayReadyTween(false);
        }

        /// <summary>
        /// Enabling the rotation tween plays the wobble; disabling it would leave the target at
        /// whatever angle it stopped, so its rotation is reset to identity.
        /// </summary>
        private void PlayReadyTween(bool inPlay)
        {
            if (inPlay)
            {
                _tween.enabled = true;
            }
            else
            {
                _tween.enabled = false;
                _tweenTarget.rotation = Quaternion.identity;
            }
        }
    }
}
