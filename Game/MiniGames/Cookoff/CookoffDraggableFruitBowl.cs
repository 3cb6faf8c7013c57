/*
 * Turns a draggable bowl into a one-time fruit container: a fruit modifier dropped on an empty
 * bowl reveals one chopped-fruit object, and the Has* properties later read back which one is
 * showing. CanBeModifiedBy lets only the five fruit types through while the bowl is empty, and
 * Modify repeats that emptiness check, so a bowl takes a single fruit. Dragging comes from
 * CookoffDraggableItem, with its grab and place sounds chosen by FruitBowlType.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MiniGames.Cookoff
{
    public class CookoffDraggableFruitBowl : CookoffDraggableItem, ICookoffModifiable
    {
        [SerializeField] private FruitBowlType _fruitBowlType;
        [SerializeField] private GameObject _choppedOrange;
        [SerializeField] private GameObject _choppedPineapple;
        [SerializeField] private GameObject _choppedBlueberry;
        [SerializeField] private GameObject _choppedStrawberry;
        [SerializeField] private GameObject _choppedBanana;
        
        /// <summary>
        /// Cleared by the first fruit Modify accepts and never set again here, so once a fruit is
        /// in, every later Modify and CanBeModifiedBy call is refused.
        /// </summary>
        private bool _isEmpty = true;
        
        public FruitBowlType FruitBowlType => _fruitBowlType;
        
        /// <summary>
        /// Each flag is the active state of its chopped object, so it mirrors what Modify switched
        /// on.
        /// </summary>
        public bool HasOrange => _choppedOrange.gameObject.activeSelf;
        public bool HasPineapple => _choppedPineapple.gameObject.activeSelf;
        public bool HasBlueberry => _choppedBlueberry.gameObject.activeSelf;
        public bool HasStrawberry => _choppedStrawberry.gameObject.activeSelf;
        public bool HasBanana => _choppedBanana.gameObject.activeSelf;

        public void Modify(ModificationType inModificationType, GameObject inModifier)
        {
            if (_isEmpty)
            {
                // The sound and event fire before the type is matched, so a non-fruit type on an
                // empty bowl still plays them while leaving the bowl empty; CanBeModifiedBy keeps
                // such types out.
                CookoffAudio.PlayFillBowlWithFruit();
                CookoffEventManager.instance.SendFruitToBowlEvent();
                
                if (inModificationType == ModificationType.FruitOrange)
                {
                    _choppedOrange.SetActive(true);
                    _isEmpty = false;
                    
                    CookoffTweenUtil.DoScaleTween(this.transform);
                }
                else if (inModificationType == ModificationType.FruitKiwi)
                {
                    // A FruitKiwi modification shows the pineapple object, so it is reported
                    // through HasPineapple.
                    _choppedPineapple.SetActive(true);
                    _isEmpty = false;
                    
                    CookoffTweenUtil.DoScaleTween(this.transform);
                }
                else if (inModificationType == ModificationType.FruitBlueberry)
                {
                    _choppedBlueberry.SetActive(true);
                    _isEmpty = false;
                    
                    CookoffTweenUtil.DoScaleTween(this.transform);
                }
                else if (inModificationType == ModificationType.FruitStrawberry)
                {
                    _choppedStrawberry.SetActive(true);
                    _isEmpty = false;
                    
                    CookoffTweenUtil.DoScaleTween(this.transform);
                }
                else if (inModificationType == ModificationType.FruitBanana)
                {
                    _choppedBanana.SetActive(true);
                    _isEmpty = false;
                    
                    CookoffTweenUtil.DoScaleTween(this.transform);
                }
            }
        }

        public bool CanBeModifiedBy(ModificationType inModificationType, GameObject inModifier)
        {
            return _isEmpty && (inModificationType == ModificationType.FruitBanana || 
                                inModificationType == ModificationType.FruitBlueberry || 
                                inModificationType == ModificationType.FruitKiwi || 
                                inModificationType == ModificationType.FruitOrange ||
                                inModificationType == ModificationType.FruitStrawberry);
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            // Only a bowl that was lifted is placed; the base takes it off the dragged list.
            bool wasLifted = CookoffGameManager.instance.currentlyDraggedItems.Contains(this);
            base.OnEndDrag(eventData);
            
            // A drag that the base refused (drags disabled or already dragging) never joined the
            // list, so it gets no placed sound.
            if (wasLifted)
            {
                CookoffAudio.PlayFruitBowlPlaced(this.FruitBowlType);
            }
        }

        /// <summary>
        /// Replaces the base's generic select sound with one chosen by the bowl type.
        /// </summary>
        protected override void PlayBeginDragSound()
        {
            CookoffAudio.PlayFruitBowlGrabbed(this.FruitBowlType);
        }
    }
}
