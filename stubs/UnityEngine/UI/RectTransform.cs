// Stand-in for the game engine's RectTransform (not the engine): a Transform with a rectangle laid out
// against its parent's rectangle through anchors, pivot, anchoredPosition and sizeDelta.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f);
        Vector2 _pivot = new Vector2(0.5f, 0.5f), _sizeDelta = new Vector2(100f, 100f);

        // The parent's rectangle (a zero rectangle when the parent is not a RectTransform).
        Rect ParentRect { get { var p = parent as RectTransform; return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f); } }
        // The point in the parent's space that anchoredPosition is measured from.
        Vector2 AnchorReference
        {
            get
            {
                Rect r = ParentRect;
                return new Vector2(r.xMin + r.width * Mathf.Lerp(_anchorMin.x, _anchorMax.x, _pivot.x),
                                   r.yMin + r.height * Mathf.Lerp(_anchorMin.y, _anchorMax.y, _pivot.y));
            }
        }

        public Vector2 anchoredPosition
        {
            get { Vector3 lp = localPosition; Vector2 a = AnchorReference; return new Vector2(lp.x - a.x, lp.y - a.y); }
            set { Vector2 a = AnchorReference; localPosition = new Vector3(value.x + a.x, value.y + a.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D
        {
            get { Vector2 ap = anchoredPosition; return new Vector3(ap.x, ap.y, localPosition.z); }
            set { Vector2 a = AnchorReference; localPosition = new Vector3(value.x + a.x, value.y + a.y, value.z); }
        }
        // Changing the layout keeps anchoredPosition of this and of every child rectangle, as the engine does.
        public Vector2 sizeDelta { get { return _sizeDelta; } set { Relayout(() => _sizeDelta = value); } }
        public Vector2 anchorMin { get { return _anchorMin; } set { Relayout(() => _anchorMin = value); } }
        public Vector2 anchorMax { get { return _anchorMax; } set { Relayout(() => _anchorMax = value); } }
        public Vector2 pivot { get { return _pivot; } set { Relayout(() => _pivot = value); } }

        public Rect rect
        {
            get
            {
                Rect p = ParentRect;
                float w = _sizeDelta.x + p.width * (_anchorMax.x - _anchorMin.x);
                float h = _sizeDelta.y + p.height * (_anchorMax.y - _anchorMin.y);
                return new Rect(-_pivot.x * w, -_pivot.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get { Vector2 ap = anchoredPosition; return new Vector2(ap.x - _sizeDelta.x * _pivot.x, ap.y - _sizeDelta.y * _pivot.y); }
            set
            {
                Vector2 d = value - offsetMin, ap = anchoredPosition;
                sizeDelta = _sizeDelta - d;
                anchoredPosition = new Vector2(ap.x + d.x * (1f - _pivot.x), ap.y + d.y * (1f - _pivot.y));
            }
        }
        public Vector2 offsetMax
        {
            get { Vector2 ap = anchoredPosition; return new Vector2(ap.x + _sizeDelta.x * (1f - _pivot.x), ap.y + _sizeDelta.y * (1f - _pivot.y)); }
            set
            {
                Vector2 d = value - offsetMax, ap = anchoredPosition;
                sizeDelta = _sizeDelta + d;
                anchoredPosition = new Vector2(ap.x + d.x * _pivot.x, ap.y + d.y * _pivot.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect p = ParentRect;
            Vector2 sd = _sizeDelta;
            if (axis == Axis.Horizontal) sd.x = size - p.width * (_anchorMax.x - _anchorMin.x);
            else sd.y = size - p.height * (_anchorMax.y - _anchorMin.y);
            sizeDelta = sd;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float a = end ? 1f : 0f;
            Vector2 min = _anchorMin, max = _anchorMax, sd = _sizeDelta;
            Vector2 ap = anchoredPosition;
            if (axis == 0) { min.x = a; max.x = a; sd.x = size; } else { min.y = a; max.y = a; sd.y = size; }
            Relayout(() => { _anchorMin = min; _anchorMax = max; _sizeDelta = sd; });
            float pv = axis == 0 ? _pivot.x : _pivot.y;
            float pos = end ? -inset - size * (1f - pv) : inset + size * pv;
            if (axis == 0) ap.x = pos; else ap.y = pos;
            anchoredPosition = ap;
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) { Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements."); return; }
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) { Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements."); return; }
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        /// <summary>
        /// Does nothing, since every rectangle here is computed when read; in Unity this call
        /// forces the stored rectangle values to be recalculated.
        /// </summary>
        public void ForceUpdateRectTransforms() { }

        // Applies a layout change while keeping the anchoredPosition of this rectangle and of all rectangles below it.
        void Relayout(Action change)
        {
            var saved = new List<KeyValuePair<RectTransform, Vector2>>();
            Collect(this, saved);
            change();
            foreach (var kv in saved) kv.Key.anchoredPosition = kv.Value;
        }
        static void Collect(RectTransform t, List<KeyValuePair<RectTransform, Vector2>> into)
        {
            into.Add(new KeyValuePair<RectTransform, Vector2>(t, t.anchoredPosition));
            for (int i = 0; i < t.childCount; i++)
            {
                var c = t.GetChild(i) as RectTransform;
                if (c != null) Collect(c, into);
            }
        }
    }
}
