/*
 * A draggable tool that is never placed: it follows the pointer like CookoffDraggableItem, and on
 * release applies its ModificationType to whatever the pointer is over, then returns to its start
 * parent. DoModification finds the target ICookoffModifiable, directly or through a drop zone's
 * held item, and calls Modify only after CanBeModifiedBy agrees. Unlike the item class it uses no
 * dragged-items list, OnLifted or OnDropped callbacks, or drag lock.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MiniGames.Cookoff
{
    public class CookoffDraggableModifier : ManagedBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private ModificationType _modificationType;
        public ModificationType ModificationType
        {
            get { return _modificationType; }
            set { _modificationType = value; }
        }
        [SerializeField] private float _distFromCamera = 5.0f;
        [SerializeField] private float _relativeScaleWhileDragging = 0.5f;
        
        [SerializeField] private string _itemID;
        
        private bool _isBeingDragged;
        private Transform _startParent;
        private Vector3 _startScale;
        /// <summary>
        /// Recorded only in OnBeginDrag and read only by the instant reset.
        /// </summary>
        private Vector3 _startPosition;
        private Quaternion _startRotation;
        private Vector3 _targetPosition = Vector3.zero;
        
        public string ItemID => _itemID;
        
        [SerializeField] private bool _sendDragEventsForValidation = true;

        public override void MUpdate()
        {
            base.MUpdate();

            if (_isBeingDragged)
            {
                // Moves with the same shared speed as CookoffDraggableItem.
                transform.position = Vector3.Lerp(transform.position, _targetPosition, CookoffDraggableItem.DRAG_SPEED * Time.deltaTime);
            }
        }

        public override void Awake()
        {
            base.Awake();
            
            // Plays once when the component wakes, not at the start of each drag.
            CookoffAudio.PlayBeginDrag(_modificationType);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!_isBeingDragged)
            {
                if (_sendDragEventsForValidation)
                {
                    CookoffEventManager.instance.SendDragItemEvent(this);
                }
                
                // With its collider off, physics raycasts pass the modifier by, so the hit read at
                // release can be what lies beneath it.
                gameObject.GetComponent<Collider>().enabled = false;

                _startParent = transform.parent;
                _startPosition = transform.localPosition;
                _startRotation = transform.rotation;
                _startScale = transform.localScale;

                transform.localScale = _startScale * _relativeScaleWhileDragging;
                transform.SetParent(null);

                _isBeingDragged = true;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            _targetPosition = Camera.main.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, _distFromCamera));
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (_sendDragEventsForValidation)
            {
                CookoffEventManager.instance.SendDropItemEvent(this);
            }

            // The object under the pointer at release; nothing is modified when the pointer is
            // over empty space.
            GameObject modifyTarget = eventData.pointerCurrentRaycast.gameObject;
            if (modifyTarget != null)
            {
                DoModification(modifyTarget);
            }

            gameObject.GetComponent<Collider>().enabled = true;
            // The modifier goes home whether or not a modification was applied.
            ReturnToStart();

            _isBeingDragged = false;
        }

        protected virtual void ReturnToStart()
        {
            transform.SetParent(_startParent);
            ResetTransformValues();
        }

        public void ResetTransformValues(bool inInstant = false)
        {
            // Only the start parent is checked, so a modifier that had no parent is never moved
            // back.
            if (_startParent != null)
            {
                if (MiniGameBase<CookoffGameManager, CookoffData>.instance.ItemIsTracked(gameObject))
                {
                    if (inInstant)
                    {
                        // The instant path restores the recorded local position, whereas the
                        // animated path ends at the local origin.
                        transform.localPosition = _startPosition;
                        transform.rotation = _startRotation;
                        transform.localScale = _startScale;
                    }
                    else
                    {
                        transform.DOKill(false);
                        Sequence resetSequence = DOTween.Sequence();
                        // Sinks to a local height of at most 0.5 in 0.25 s, then bounces to the
                        // origin at 0.5 units per second because of SetSpeedBased; rotation and
                        // scale run alongside from time 0.
                        resetSequence.Append(transform.DOLocalMove(new Vector3(0, transform.localPosition.y > 0.5f ? 0.5f : transform.localPosition.y, 0), 0.25f).SetEase(Ease.InOutQuad));
                        resetSequence.Append(transform.DOLocalMove(Vector3.zero, 0.5f).SetSpeedBased().SetEase(Ease.OutBounce));
                        resetSequence.Insert(0, transform.DORotateQuaternion(_startRotation, 0.25f));
                        resetSequence.Insert(0, transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.InOutQuad));
                    }
                }
            }
        }

        protected void DoModification(GameObject inTarget)
        {
            var modifiable = inTarget.GetComponent<ICookoffModifiable>();
            
            // Check with our parent in case this is a drop zone
            if (modifiable == null)
            {
                var dropZone = inTarget.GetComponent<CookoffDropZone>();

                if (dropZone != null && dropZone.HeldItem != null)
                {
                    // E.g. dropping a condiment on a zone that holds a hotdog modifies the hotdog.
                    modifiable = dropZone.HeldItem.GetComponent<ICookoffModifiable>();
                }
            }
            
            if (modifiable != null && modifiable.CanBeModifiedBy(_modificationType, gameObject))
            {
                // The modifier's own GameObject is passed so targets can consume it, as the hotdog
                // meat and smoothie fills do through DestroyItem.
                modifiable.Modify(_modificationType, gameObject);
            }
        }
    }
}
