/*
 * Draws a freehand stroke by stamping copies of a brush object along the input path. BeginStroke
 * stamps the first copy, MoveStroke fills the gaps with evenly spaced copies, and EndStroke only
 * releases the finger. Copies come from a per-stroke free list and move to a used list when
 * placed. DespawnAllBrushes hides them and returns them for reuse. Subclasses override the virtual
 * steps to pick colors, fill, or draw shapes instead.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MiniGames.ArtStudio
{
    public class ArtStroke : MonoBehaviour
    {
        public ArtBrush brush;

        protected int _fingerId;
        protected int _sortingOrder;
        protected Color _color;
        protected float _scale;
        /// <summary>
        /// Where the last copy was placed. MoveStroke measures from here, not from the previous
        /// input point.
        /// </summary>
        protected Vector3 _lastDrawPos;
        protected Vector3 _beginPos;
        protected int _pointCount;
        protected int _brushCount;
        protected string _strokeName;
        protected List<ArtBrush> _brushPool;
        protected List<ArtBrush> _usedPool;
        protected bool _moved;

        /// <summary>
        /// Static, so it is shared by every stroke. Each BeginStroke takes a value one higher than
        /// the stroke before it.
        /// </summary>
        protected static int NextSortingOrder = 0;

        public int FingerId { get { return _fingerId; } }
        public int UsedBrushCount { get { return _usedPool.Count; } }
        public Vector3 BeginPosition { get { return _beginPos; } protected set { _beginPos = value; } }

        public virtual void BeginStroke(Vector3 inPosition, int inFingerId, Color inStrokeColor, float inStrokeScale, ArtBrush inBrushStroke)
        {
            _moved = false;
            _fingerId = inFingerId;
            _color = inStrokeColor;
            _scale = inStrokeScale;
            _sortingOrder = NextSortingOrder++;
            _pointCount = 0;
            _brushCount = 0;
            _strokeName = gameObject.name;
            BeginPosition = inPosition;
            brush = inBrushStroke;

            // The first point is stamped at once, so a tap without movement still leaves a mark.
            DrawBrush(inPosition);
            _pointCount += 1;
        }

        public virtual void MoveStroke(Vector3 inPosition)
        {
            // Spacing scales with the stroke. For example, min 0.1 and max 0.5 at scale 2 give 0.2
            // and 1.0.
            float minDistance = brush.minDrawDistance * _scale;
            float maxDistance = brush.maxDrawDistance * _scale;

            Vector3 dir = inPosition - _lastDrawPos;
            float distance = dir.magnitude;

            // Moves shorter than minDistance draw nothing. Since _lastDrawPos stays put, the gap
            // keeps growing across frames until it is large enough.
            if (distance >= minDistance)
            {
                if (maxDistance > 0.0f)
                {
                    Vector3 normDir = dir.normalized;

                    int cloneCount = 0;

                    PaintingGameAudio.PlayBrushClonedSound();
                    // Each copy moves _lastDrawPos forward by maxDistance. With max 1.0 and a 2.5
                    // move, copies land at 1.0 and 2.0 from the old spot, and the leftover 0.5
                    // waits for the next move. A move between min and max places nothing here.
                    while (distance >= maxDistance)
                    {
                        DrawBrush(_lastDrawPos + normDir * maxDistance);
                        cloneCount++;
                        distance -= maxDistance;
                    }
                }
                else
                {
                    // With no positive maximum spacing, one copy lands exactly on the input point.
                    DrawBrush(inPosition);
                }
                _pointCount += 1;
            }

            _moved = true;
        }

        /// <summary>
        /// Clearing the finger id detaches the stroke from the input. Returning true asks the
        /// caller to keep the stroke.
        /// </summary>
        public virtual bool EndStroke(Vector3 inPosition)
        {
            bool addStrokeToTransaction = true;
            _fingerId = -1;
            return addStrokeToTransaction;
        }

        protected virtual void DrawBrush(Vector3 inPosition)
        {
            ArtBrush brushObj = SpawnBrush();

            if (brushObj)
            {
                brushObj.gameObject.transform.position = inPosition;
            }

            _lastDrawPos = inPosition;
        }

        /// <summary>
        /// Takes the last free copy, creating one when the free list is empty. It then activates
        /// the copy and sets it up with this stroke's color, scale and sorting order.
        /// </summary>
        private ArtBrush SpawnBrush()
        {
            if (_brushPool == null)
            {
                _brushPool = new List<ArtBrush>(256);
            }

            if (_usedPool == null)
            {
                _usedPool = new List<ArtBrush>(256);
            }

            if (_brushPool.Count == 0) //none free
            {
                // Created as a child of this stroke's transform.
                ArtBrush obj = Instantiate(brush, gameObject.transform);

                if (obj)
                {
                    obj.name = brush.name;
                    _brushCount += 1;
                    _brushPool.Add(obj);
                }
            }

            // Taking from the end avoids shifting the list.
            int lastIndex = _brushPool.Count - 1;
            ArtBrush brushObject = _brushPool[lastIndex];
            _brushPool.RemoveAt(lastIndex);
            _usedPool.Add(brushObject);

            brushObject.gameObject.SetActive(true);
            brushObject.Setup(_color, _scale, _sortingOrder);
            brushObject.SetRotation(Vector3.right);

            return brushObject;
        }

        /// <summary>
        /// Returns every used copy to the free list and hides them all. The objects stay alive for
        /// the next stroke.
        /// </summary>
        public void DespawnAllBrushes()
        {
            if (_brushPool != null && _usedPool != null)
            {
                _brushPool.AddRange(_usedPool);
                _usedPool.Clear();

                for (int i = 0; i < _brushPool.Count; ++i)
                {
                    _brushPool[i].gameObject.SetActive(false);
                }
            }
        }

        public void OnStrokeAppliedToCanvas()
        {
            DespawnAllBrushes();
        }

        /// <summary>
        /// Creates inCacheSize copies up front so they need not be created while drawing. The lists
        /// use the same number as their starting capacity.
        /// </summary>
        public virtual void PreCacheBrushes(int inCacheSize)
        {
            if (_brushPool == null)
            {
                _brushPool = new List<ArtBrush>(inCacheSize);
            }

            if (_usedPool == null)
            {
                _usedPool = new List<ArtBrush>(inCacheSize);
            }

            for (int i = 0; i < inCacheSize; ++i)
            {
                ArtBrush obj = Instantiate(brush, gameObject.transform);

                if (obj)
                {
                    obj.name = brush.name;
                    _brushCount += 1;
                    _brushPool.Add(obj);
                }
            }
        }
    }
}
