/*
 * Base for pickable cook-off items: a pointer drag lifts the item out of its parent, shrinks it
 * and lets it trail the pointer, then on release either sends it back to its start parent or
 * reports where it landed. OnBeginDrag records parent, rotation and scale, OnDrag only sets a
 * target point, and MUpdate eases the item toward it each frame. The item sits in the game
 * manager's currentlyDraggedItems for the length of a drag, and drag and drop events go to
 * CookoffEventManager.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MiniGames.Cookoff
{
    public class CookoffDraggableItem : ManagedBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private float _distFromCamera = 5.0f;
        [SerializeField] private float _relativeScaleWhileDragging = 0.5f;
        /// <summary>
        /// Shared by every draggable item and also used by CookoffDraggableModifier.
        /// </summary>
        public static float DRAG_SPEED = 30f;
        
        [SerializeField] private string _itemID;
        
        private bool _isBeingDragged;
        private Transform _startParent;
        private Vector3 _startScale;
        private Quaternion _startRotation;
        private Vector3 _targetPosition = Vector3.zero;
        
        public string ItemID => _itemID;

        [SerializeField] private bool _sendDragEventsForValidation = true;
        
        public Action<CookoffDropZone> OnDropped;
        public Action OnLifted;

        private bool _shouldPlayItemDestroySound = true;
        
        public bool ShouldPlayItemDestroySound 
        { 
            get { return _shouldPlayItemDestroySound; } 
            set { _shouldPlayItemDestroySound = value; } 
        }
        
        private Sequence _resetSequence;

        /// <summary>
        /// Protected so subclasses can block new drags; CookoffPreparableDrinkItem sets it during
        /// its ready pulse.
        /// </summary>
        protected bool _disableDrags = false;
        public bool DisableDrags => _disableDrags;
        
        public override void MAwake()
        {
            base.MAwake();
        }

        public override void MUpdate()
        {
            base.MUpdate();

            if (_isBeingDragged)
            {
                // Lerp clamps its factor to 1: at 60 fps the factor is about 30 × 0.0167 ≈ 0.5,
                // halving the gap each frame, and at 30 fps or lower the item snaps straight to
                // the target.
                transform.position = Vector3.Lerp(transform.position, _targetPosition, DRAG_SPEED * Time.deltaTime);
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!_disableDrags && !_isBeingDragged)
            {
                PlayBeginDragSound();
                
                if (_sendDragEventsForValidation)
                {
                    CookoffEventManager.instance.SendDragItemEvent(this);
                }

                MiniGameBase<CookoffGameManager, CookoffData>.instance.currentlyDraggedItems.Add(this);
                // With its collider off, physics raycasts during the drag no longer hit the item
                // itself.
                gameObject.GetComponent<Collider>().enabled = false;
                
                if (_resetSequence != null)
                {
                    _resetSequence.Kill(false);
                }
                
                // Leftover reset or scale tweens are stopped so they don't fight the per-frame
                // lerp.
                transform.DOKill(false);

                _startParent = transform.parent;
                _startRotation = transform.rotation;
                _startScale = transform.localScale;

                transform.localScale = _startScale * _relativeScaleWhileDragging;
                // Unparenting keeps the world position; OnEndDrag reads a parent that is still
                // null as not placed.
                transform.SetParent(null);

                _isBeingDragged = true;

                OnLifted?.Invoke();
            }
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            // Only the target changes here; MUpdate does the movement. The z value is the depth in
            // front of the camera.
            _targetPosition = Camera.main.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, _distFromCamera));
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            // Ignores end events for drags that OnBeginDrag refused.
            if (!_isBeingDragged)
            {
                return;
            }

            if (_sendDragEventsForValidation)
            {
                // Sent before the parent check, so any reparenting done while handling it decides
                // between returning and dropping.
                CookoffEventManager.instance.SendDropItemEvent(this);
            }

            MiniGameBase<CookoffGameManager, CookoffData>.instance.currentlyDraggedItems.Remove(this);
            gameObject.GetComponent<Collider>().enabled = true;

            // Still unparented with a known start parent means nothing took the item, so it goes
            // home; otherwise it is reported as dropped, with a null zone if it never had a
            // parent.
            if (transform.parent == null && _startParent != null)
            {
                ReturnToStart();
            }
            else
            {
                Dropped();
            }

            if (ShouldPlayItemDestroySound)
            {
                CookoffAudio.PlayItemDrop();
            }
            
            _isBeingDragged = false;
        }

        protected virtual void ReturnToStart()
        {
            transform.SetParent(_startParent);
            ResetTransformValues();

            if (_startParent != null)
            {
                // The start parent's drop zone is handed the item again, as if it had been dropped
                // there.
                var dropZone = _startParent.GetComponent<CookoffDropZone>();

                if (dropZone)
                {
                    dropZone.ReceiveDrop(this);
                }
            }
        }

        protected virtual void Dropped()
        {
            OnDropped?.Invoke(transform.parent != null ? transform.parent.GetComponent<CookoffDropZone>() : null);
        }

        public void ResetTransformValues(bool inInstant = false)
        {
            // Only items that have or had a parent, and that the game manager still tracks, are
            // moved.
            if (_startParent != null || transform.parent != null)
            {
                if (MiniGameBase<CookoffGameManager, CookoffData>.instance.ItemIsTracked(gameObject))
                {
                    if (inInstant)
                    {
                        transform.localPosition = Vector3.zero;
                        transform.rotation = _startRotation;
                        transform.localScale = _startScale;
                    }
                    else
                    {
                        transform.DOKill(false);
                        
                        if (_resetSequence != null)
                        {
                            _resetSequence.Kill(false);
                        }

                        _resetSequence = DOTween.Sequence();
                        // First sinks to a local height of at most 0.5 in 0.15 s (y = 2 goes to
                        // 0.5, y = 0.3 stays 0.3), then SetSpeedBased makes 0.35 a speed in units
                        // per second for the bouncing move to the origin.
                        _resetSequence.Append(transform.DOLocalMove(new Vector3(0, transform.localPosition.y > 0.5f ? 0.5f : transform.localPosition.y, 0), 0.15f).SetEase(Ease.InQuad));
                        _resetSequence.Append(transform.DOLocalMove(Vector3.zero, 0.35f).SetSpeedBased().SetEase(Ease.OutBounce));
                        _resetSequence.Insert(0, transform.DORotateQuaternion(_startRotation, 0.25f));
                        _resetSequence.Insert(0, transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.InOutQuad));
                    }
                }
            }
        }

        protected virtual void PlayBeginDragSound()
        {
            // Modifiers stay silent here; subclasses override this for their own grab sound.
            if (GetComponent<CookoffDraggableModifier>() == null)
            {
                CookoffAudio.PlayItemSelect();
            }
        }
    }
}
