/*
 * Base for draggable food that cooks over time. A preparer switches cooking on with SetPreparing.
 * Each MUpdate while cooking adds to one timer: it moves Unprepared to Prepared at _prepareTime
 * and, if allowed, Prepared to Overprepared at _overprepareTime, raising OnPrepared or
 * OnOverprepared and swapping the status UI groups. Dragging is locked from the start of cooking
 * until the item is prepared.
 */
using System;
using UnityEngine;

namespace MiniGames.Cookoff
{
    public class CookoffPreparableItem : CookoffDraggableItem
    {
        [SerializeField]
        protected CookoffItemState _state;
        [SerializeField]
        protected GameObject _unpreparedUIGroup;
        [SerializeField]
        protected GameObject _preparedUIGroup;
        [SerializeField]
        protected GameObject _overpreparedUIGroup;
        [SerializeField]
        private float _prepareTime = 5f;
        [SerializeField]
        private bool _canOverprepare = true;
        [SerializeField]
        private float _overprepareTime = 10f;

        private bool _isPreparing;
        /// <summary>
        /// Never reset here, so _overprepareTime counts from the start of cooking, not from
        /// readiness; with 5 and 10 the item burns 5 s after becoming ready. Pausing keeps the time
        /// already built up.
        /// </summary>
        private float _preparationTimer;

        public Action<CookoffPreparableItem> OnPrepared;
        public Action<CookoffPreparableItem> OnOverprepared;

        public CookoffItemState State
        {
            get { return _state; }
        }

        public override void MUpdate()
        {
            base.MUpdate();
            
            if (_isPreparing)
            {
                _preparationTimer += Time.deltaTime;

                // The else-if allows one state change per frame, so even a long frame reaches
                // Prepared first and can only burn on a later frame.
                if (_state == CookoffItemState.Unprepared)
                {
                    if (_preparationTimer >= _prepareTime)
                    {
                        SetPrepared();
                    }
                }
                else if (_state == CookoffItemState.Prepared)
                {
                    if (_preparationTimer >= _overprepareTime && _canOverprepare)
                    {
                        SetOverprepared();
                    }
                }
            }
        }

        /// <summary>
        /// Turning cooking off only pauses the timer and does not unlock dragging; the lock is set
        /// only when cooking starts on an unprepared item, so it cannot be lifted mid-cook.
        /// </summary>
        public virtual void SetPreparing(bool inIsCooking)
        {
            _isPreparing = inIsCooking;
            
            if (_isPreparing && _state == CookoffItemState.Unprepared)
            {
                _disableDrags = true;

                if (_unpreparedUIGroup != null)
                {
                    _unpreparedUIGroup.SetActive(true);
                }
            }
        }

        protected virtual void SetPrepared()
        {
            _state = CookoffItemState.Prepared;
            // Dragging is unlocked so the finished item can be taken away.
            _disableDrags = false;

            if (_unpreparedUIGroup != null)
            {
                _unpreparedUIGroup.SetActive(false);
            }

            if (_preparedUIGroup != null)
            {
                _preparedUIGroup.SetActive(true);
            }

            if (OnPrepared != null)
            {
                OnPrepared(this);
            }
        }

        /// <summary>
        /// Overprepared is final, because MUpdate has no branch beyond it; the drag lock is left as
        /// it was.
        /// </summary>
        protected virtual void SetOverprepared()
        {
            _state = CookoffItemState.Overprepared;

            if (_preparedUIGroup != null)
            {
                _preparedUIGroup.SetActive(false);
            }

            if (_overpreparedUIGroup != null)
            {
                _overpreparedUIGroup.SetActive(true);
            }

            if (OnOverprepared != null)
            {
                OnOverprepared(this);
            }
        }
    }
}
