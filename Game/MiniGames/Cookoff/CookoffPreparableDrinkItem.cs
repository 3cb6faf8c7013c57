/*
 * A drink that is tinted and filled when preparing begins and bubbles once it is ready.
 * SetDrinkType must run before SetPreparing(true) for the soda to pick a color, and the ready step
 * briefly locks dragging while the cup pulses.
 */
using UnityEngine;
using DG.Tweening;

namespace MiniGames.Cookoff
{
    public class CookoffPreparableDrinkItem : CookoffPreparableItem
    {
        private CookoffDrinkType _drinkType;
        public CookoffDrinkType DrinkType => _drinkType;

        [SerializeField] private Renderer _sodaRenderer;
        [SerializeField] private GameObject _bubbleGroup;
        [SerializeField] private Color _colaColor;
        [SerializeField] private Color _lemonadeColor;
        [SerializeField] private Color _grapeColor;
        
        public void SetDrinkType(CookoffDrinkType inDrinkType)
        {
            _drinkType = inDrinkType;
        }
        
        public override void SetPreparing(bool inIsCooking)
        {
            base.SetPreparing(inIsCooking);
            
            // State is checked after the base call, so the tint is applied only if the base left
            // the item Unprepared; drink types without a case leave the soda hidden.
            if (inIsCooking && State == CookoffItemState.Unprepared)
            {
                switch (_drinkType)
                {
                    case CookoffDrinkType.Cola:
                        // Renderer.material gives this renderer its own material instance, so
                        // other cups keep their colors.
                        _sodaRenderer.material.color = _colaColor;
                        _sodaRenderer.gameObject.SetActive(true);
                        break;
                    case CookoffDrinkType.Lemonade:
                        _sodaRenderer.material.color = _lemonadeColor;
                        _sodaRenderer.gameObject.SetActive(true);
                        break;
                    case CookoffDrinkType.Grape:
                        _sodaRenderer.material.color = _grapeColor;
                        _sodaRenderer.gameObject.SetActive(true);
                        break;
                }
            }
        }

        protected override void SetPrepared()
        {
            base.SetPrepared();
            
            CookoffAudio.PlaySodaReady();
            
            // Drags are blocked through the pulse: two yoyo loops of 0.15 s scale to 1.2 and back,
            // about 0.3 s, then OnComplete lifts the lock.
            _disableDrags = true;
            _bubbleGroup.SetActive(true);
            transform.DOScale(1.2f, 0.15f).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
            {
                _disableDrags = false;
            });
        }
    }
}
