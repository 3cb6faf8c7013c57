// Stand-in for the outside UI widget library's UIGrid and UITable (not the library itself): they
// lay their active children out in cells (grid) or by the children's own widget sizes (table),
// in rows or columns, sorted as asked, on Reposition or on the frame after repositionNow is set.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical, CellSnap }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

    public delegate void OnReposition();

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    /// <summary>Cells per row (horizontal) or per column (vertical); 0 = one line.</summary>
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool animateSmoothly;
    public bool hideInactive = true;
    public bool keepWithinPanel;
    public OnReposition onReposition;
    public Comparison<Transform> onCustomSort;

    protected bool mReposition;
    protected bool mInitDone;

    public bool repositionNow { get { return mReposition; } set { if (value) { mReposition = true; enabled = true; } } }

    /// <summary>
    /// Names are compared ordinally here, so uppercase sorts before lowercase. The library's
    /// SortByName uses string.Compare, which is culture-aware.
    /// </summary>
    public static int SortByName(Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); }
    public static int SortHorizontal(Transform a, Transform b) { return a.localPosition.x.CompareTo(b.localPosition.x); }
    public static int SortVertical(Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); }

    /// <summary>The children that take part (active ones unless hideInactive is off), sorted.</summary>
    public List<Transform> GetChildList()
    {
        Transform myTrans = transform;
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < myTrans.childCount; ++i)
        {
            Transform t = myTrans.GetChild(i);
            if (!hideInactive || (t != null && t.gameObject.activeSelf)) list.Add(t);
        }
        if (sorting != Sorting.None && arrangement != Arrangement.CellSnap)
        {
            if (sorting == Sorting.Alphabetic) StableSort(list, SortByName);
            else if (sorting == Sorting.Horizontal) StableSort(list, SortHorizontal);
            else if (sorting == Sorting.Vertical) StableSort(list, SortVertical);
            else if (onCustomSort != null) StableSort(list, onCustomSort);
        }
        return list;
    }

    /// <summary>
    /// Ties fall back to the index each child had before sorting, so children with equal keys keep
    /// their child order. The library sorts with List.Sort, which can reorder equal children.
    /// </summary>
    internal static void StableSort(List<Transform> list, Comparison<Transform> cmp)
    {
        List<KeyValuePair<int, Transform>> keyed = new List<KeyValuePair<int, Transform>>();
        for (int i = 0; i < list.Count; i++) keyed.Add(new KeyValuePair<int, Transform>(i, list[i]));
        keyed.Sort((a, b) => { int c = cmp(a.Value, b.Value); return c != 0 ? c : a.Key.CompareTo(b.Key); });
        for (int i = 0; i < list.Count; i++) list[i] = keyed[i].Value;
    }

    public Transform GetChild(int index)
    {
        List<Transform> list = GetChildList();
        return index < list.Count ? list[index] : null;
    }

    public int GetIndex(Transform trans) { return GetChildList().IndexOf(trans); }

    protected virtual void Start()
    {
        mInitDone = true;
        Reposition();
        enabled = false;
    }

    protected virtual void Update()
    {
        if (mReposition) Reposition();
        enabled = false;
    }

    /// <summary>Places the children now: cell i goes to column x row of the arrangement, then the whole
    /// block is shifted so that the pivot corner sits at the grid's origin.</summary>
    [ContextMenu("Execute")]
    public virtual void Reposition()
    {
        mReposition = false;
        List<Transform> list = GetChildList();
        ResetPosition(list);
        if (keepWithinPanel) ConstrainWithinPanel();
        if (onReposition != null) onReposition();
    }

    protected void ResetPosition(List<Transform> list)
    {
        int x = 0, y = 0, maxX = 0, maxY = 0;
        for (int i = 0; i < list.Count; ++i)
        {
            Transform t = list[i];
            Vector3 pos = t.localPosition;
            float depth = pos.z;
            if (arrangement == Arrangement.CellSnap)
            {
                if (cellWidth > 0) pos.x = Mathf.Round(pos.x / cellWidth) * cellWidth;
                if (cellHeight > 0) pos.y = Mathf.Round(pos.y / cellHeight) * cellHeight;
            }
            else pos = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, depth)
                : new Vector3(cellWidth * y, -cellHeight * x, depth);
            // Children always jump straight to their cell here, because animateSmoothly is never
            // read. The library's UIGrid moves them with a spring when that flag is on while
            // playing.
            t.localPosition = pos;
            maxX = Mathf.Max(maxX, x);
            maxY = Mathf.Max(maxY, y);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
        }

        if (pivot != UIWidget.Pivot.TopLeft && arrangement != Arrangement.CellSnap)
        {
            Vector2 po = NGUIMath.GetPivotOffset(pivot);
            float fx, fy;
            if (arrangement == Arrangement.Horizontal)
            {
                fx = Mathf.Lerp(0f, maxX * cellWidth, po.x);
                fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y);
            }
            else
            {
                fx = Mathf.Lerp(0f, maxY * cellWidth, po.x);
                fy = Mathf.Lerp(-maxX * cellHeight, 0f, po.y);
            }
            foreach (Transform t in list)
            {
                Vector3 pos = t.localPosition;
                pos.x -= fx;
                pos.y -= fy;
                t.localPosition = pos;
            }
        }
    }

    public void ConstrainWithinPanel()
    {
        UIPanel p = NGUITools.FindInParents<UIPanel>(gameObject);
        if (p == null) return;
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(p.transform, transform);
        Vector3 offset = p.CalculateConstrainOffset(b.min, b.max);
        transform.localPosition += offset;
    }
}

public class UITable : MonoBehaviour
{
    public enum Direction { Down, Up }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

    public delegate void OnReposition();

    /// <summary>Children per row; 0 = all in one row.</summary>
    public int columns = 0;
    public Direction direction = Direction.Down;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public UIWidget.Pivot cellAlignment = UIWidget.Pivot.TopLeft;
    public bool hideInactive = true;
    public bool keepWithinPanel;
    public Vector2 padding = Vector2.zero;
    public OnReposition onReposition;
    public Comparison<Transform> onCustomSort;

    protected bool mReposition;

    public bool repositionNow { get { return mReposition; } set { if (value) { mReposition = true; enabled = true; } } }

    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        Transform myTrans = transform;
        for (int i = 0; i < myTrans.childCount; ++i)
        {
            Transform t = myTrans.GetChild(i);
            if (!hideInactive || (t != null && t.gameObject.activeSelf)) list.Add(t);
        }
        if (sorting == Sorting.Alphabetic) UIGrid.StableSort(list, UIGrid.SortByName);
        else if (sorting == Sorting.Horizontal) UIGrid.StableSort(list, UIGrid.SortHorizontal);
        else if (sorting == Sorting.Vertical) UIGrid.StableSort(list, UIGrid.SortVertical);
        else if (sorting == Sorting.Custom && onCustomSort != null) UIGrid.StableSort(list, onCustomSort);
        return list;
    }

    protected virtual void Start()
    {
        Reposition();
        enabled = false;
    }

    protected virtual void LateUpdate()
    {
        if (mReposition) Reposition();
        enabled = false;
    }

    /// <summary>Places the children in rows of `columns`, each column as wide and each row as tall as its
    /// largest child (by the widgets below it), with padding around each child.</summary>
    [ContextMenu("Execute")]
    public virtual void Reposition()
    {
        mReposition = false;
        List<Transform> children = GetChildList();
        RepositionVariableSize(children);
        if (keepWithinPanel)
        {
            UIPanel p = NGUITools.FindInParents<UIPanel>(gameObject);
            if (p != null)
            {
                Bounds b = NGUIMath.CalculateRelativeWidgetBounds(p.transform, transform);
                transform.localPosition += p.CalculateConstrainOffset(b.min, b.max);
            }
        }
        if (onReposition != null) onReposition();
    }

    protected void RepositionVariableSize(List<Transform> children)
    {
        int n = children.Count;
        int perRow = columns > 0 ? columns : Mathf.Max(n, 1);
        int rowCount = (n + perRow - 1) / perRow;
        float[] colWidth = new float[perRow];
        float[] rowHeight = new float[Mathf.Max(rowCount, 1)];
        Bounds[] childBounds = new Bounds[n];

        // Sizes: each child's widget bounds (scaled), the widest per column and the tallest per row.
        for (int i = 0; i < n; ++i)
        {
            Transform t = children[i];
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t, !hideInactive);
            Vector3 scale = t.localScale;
            b.SetMinMax(Vector3.Scale(b.min, scale), Vector3.Scale(b.max, scale));
            childBounds[i] = b;
            colWidth[i % perRow] = Mathf.Max(colWidth[i % perRow], b.size.x);
            rowHeight[i / perRow] = Mathf.Max(rowHeight[i / perRow], b.size.y);
        }

        // Placement: the cell's corner advances by the column widths and row heights plus padding on
        // both sides; the child sits in its cell by the cell alignment.
        Vector2 align = NGUIMath.GetPivotOffset(cellAlignment);
        float yOffset = 0f;
        for (int row = 0; row < rowCount; ++row)
        {
            float xOffset = 0f;
            for (int col = 0; col < perRow; ++col)
            {
                int i = row * perRow + col;
                if (i >= n) break;
                Transform t = children[i];
                Bounds b = childBounds[i];
                Vector3 pos = t.localPosition;
                float cellLeft = xOffset + padding.x;
                float spareX = colWidth[col] - b.size.x;
                pos.x = cellLeft + spareX * align.x - b.min.x;
                float spareY = rowHeight[row] - b.size.y;
                if (direction == Direction.Down)
                {
                    float cellTop = -(yOffset + padding.y);
                    pos.y = cellTop - spareY * (1f - align.y) - b.max.y;
                }
                else
                {
                    float cellBottom = yOffset + padding.y;
                    pos.y = cellBottom + spareY * align.y - b.min.y;
                }
                t.localPosition = pos;
                xOffset += colWidth[col] + padding.x * 2f;
            }
            yOffset += rowHeight[row] + padding.y * 2f;
        }

        if (pivot != UIWidget.Pivot.TopLeft && n > 0)
        {
            Vector2 ppo = NGUIMath.GetPivotOffset(pivot);
            Bounds all = NGUIMath.CalculateRelativeWidgetBounds(transform);
            float fx = Mathf.Lerp(all.min.x, all.max.x, ppo.x) - all.min.x;
            float fy = direction == Direction.Down ? Mathf.Lerp(all.min.y, all.max.y, ppo.y) - all.max.y : Mathf.Lerp(all.min.y, all.max.y, ppo.y) - all.min.y;
            foreach (Transform t in children)
            {
                Vector3 pos = t.localPosition;
                pos.x -= fx;
                pos.y -= fy;
                t.localPosition = pos;
            }
        }
    }
}
