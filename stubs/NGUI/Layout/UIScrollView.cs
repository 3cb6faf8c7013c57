// Stand-in for the outside UI widget library's UIScrollView, UIDragScrollView, SpringPanel,
// UICenterOnChild, UICenterOnClick and UIWrapContent (not the library itself): a clipping panel
// whose content is dragged and kept inside the view, springs that move it, centring on a child,
// and wrapping of recycled items.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
    public enum DragEffect { None, Momentum, MomentumAndSpring }
    public enum ShowCondition { Always, OnlyIfNeeded, WhenDragging }

    public delegate void OnDragNotification();

    public static List<UIScrollView> list = new List<UIScrollView>();

    public Movement movement = Movement.Horizontal;
    /// <summary>
    /// No momentum is ever applied in this stub, so the content stops when the drag stops. This
    /// field only chooses between a spring and an instant move when the content is brought back
    /// inside the view. The library's UIScrollView keeps the content moving after release under
    /// Momentum and MomentumAndSpring.
    /// </summary>
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;
    public bool restrictWithinPanel = true;
    public bool disableDragIfFits;
    public Vector2 customMovement = new Vector2(1f, 0f);
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;
    /// <summary>
    /// This is never read here, so the scroll bars always stay as they are. The library fades them
    /// in and out according to this condition.
    /// </summary>
    public ShowCondition showScrollBars = ShowCondition.OnlyIfNeeded;
    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;
    public OnDragNotification onStoppedMoving;
    public UICenterOnChild centerOnChild;

    UIPanel mPanel;
    bool mPressed;
    bool mDragStarted;
    bool mIgnoreCallbacks;

    public UIPanel panel
    {
        get
        {
            if (mPanel == null) mPanel = GetComponent<UIPanel>();
            return mPanel;
        }
    }

    public bool isDragging { get { return mPressed && mDragStarted; } }

    /// <summary>Bounds of the content in the panel's space.</summary>
    public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

    public bool canMoveHorizontally
    {
        get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); }
    }

    public bool canMoveVertically
    {
        get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); }
    }

    public bool shouldMoveHorizontally { get { return panel != null && bounds.size.x > ViewRect().z; } }
    public bool shouldMoveVertically { get { return panel != null && bounds.size.y > ViewRect().w; } }

    Vector4 ViewRect()
    {
        Vector4 v = panel.finalClipRegion;
        if (panel.clipping == UIDrawCall.Clipping.SoftClip)
        {
            v.z -= panel.clipSoftness.x * 2f;
            v.w -= panel.clipSoftness.y * 2f;
        }
        return v;
    }

    void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    void OnDisable() { list.Remove(this); }

    void Start()
    {
        if (horizontalScrollBar != null) EventDelegate.Add(horizontalScrollBar.onChange, OnScrollBar);
        if (verticalScrollBar != null) EventDelegate.Add(verticalScrollBar.onChange, OnScrollBar);
        UpdateScrollbars();
    }

    /// <summary>Moves the content by a vector of the parent's space; the view stays where it is on screen.</summary>
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel p = panel;
        if (p != null)
        {
            Vector2 co = p.clipOffset;
            co.x -= relative.x;
            co.y -= relative.y;
            p.clipOffset = co;
        }
        UpdateScrollbars();
    }

    /// <summary>Moves the content by a world-space vector.</summary>
    public void MoveAbsolute(Vector3 absolute)
    {
        Transform parent = transform.parent;
        Vector3 rel = parent != null ? parent.InverseTransformPoint(absolute) - parent.InverseTransformPoint(Vector3.zero) : absolute;
        MoveRelative(rel);
    }

    /// <summary>Moves the content back inside the view; springs there unless instant.</summary>
    public bool RestrictWithinBounds(bool instant) { return RestrictWithinBounds(instant, true, true); }

    public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
    {
        UIPanel p = panel;
        if (p == null) return false;
        Bounds b = bounds;
        Vector3 c = p.CalculateConstrainOffset(b.min, b.max);
        if (!horizontal || !canMoveHorizontally) c.x = 0f;
        if (!vertical || !canMoveVertically) c.y = 0f;
        if (c.sqrMagnitude < 0.1f) return false;
        // In the panel's space the view has to move by -c, i.e. the content by +c.
        if (!instant && dragEffect == DragEffect.MomentumAndSpring)
            SpringPanel.Begin(p.gameObject, transform.localPosition + c, 13f);
        else
            MoveRelative(c);
        return true;
    }

    /// <summary>Aligns the content's contentPivot point with the same point of the view (top-left content to the top-left of the view ...).</summary>
    [ContextMenu("Reset Clipping Position")]
    public void ResetPosition()
    {
        UIPanel p = panel;
        if (p == null) return;
        Bounds b = bounds;
        Vector4 v = ViewRect();
        Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
        float contentX = Mathf.Lerp(b.min.x, b.max.x, pv.x), viewX = Mathf.Lerp(v.x - v.z * 0.5f, v.x + v.z * 0.5f, pv.x);
        float contentY = Mathf.Lerp(b.min.y, b.max.y, pv.y), viewY = Mathf.Lerp(v.y - v.w * 0.5f, v.y + v.w * 0.5f, pv.y);
        Vector3 rel = new Vector3(canMoveHorizontally ? viewX - contentX : 0f, canMoveVertically ? viewY - contentY : 0f, 0f);
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
        if (rel.sqrMagnitude > 0f) MoveRelative(rel);
        else UpdateScrollbars();
    }

    /// <summary>Scrolls to a fraction of the content: x 0 = left edge .. 1 = right edge, y 0 = top .. 1 = bottom.</summary>
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        UIPanel p = panel;
        if (p == null) return;
        Bounds b = bounds;
        Vector4 v = ViewRect();
        float viewLeft = v.x - v.z * 0.5f, viewTop = v.y + v.w * 0.5f;
        float targetLeft = Mathf.Lerp(b.min.x, b.max.x - v.z, Mathf.Clamp01(x));
        float targetTop = Mathf.Lerp(b.max.y, b.min.y + v.w, Mathf.Clamp01(y));
        Vector3 rel = Vector3.zero;
        if (canMoveHorizontally && b.size.x > v.z) rel.x = viewLeft - targetLeft;
        if (canMoveVertically && b.size.y > v.w) rel.y = viewTop - targetTop;
        bool ignore = mIgnoreCallbacks;
        mIgnoreCallbacks = !updateScrollbars;
        if (rel.sqrMagnitude > 0f) MoveRelative(rel);
        mIgnoreCallbacks = ignore;
    }

    /// <summary>Shows the scroll position and the visible fraction on the scroll bars.</summary>
    public void UpdateScrollbars()
    {
        if (mIgnoreCallbacks || panel == null || (horizontalScrollBar == null && verticalScrollBar == null)) return;
        Bounds b = bounds;
        Vector4 v = ViewRect();
        mIgnoreCallbacks = true;
        try
        {
            if (horizontalScrollBar != null)
            {
                float spare = b.size.x - v.z;
                float viewLeft = v.x - v.z * 0.5f;
                horizontalScrollBar.value = spare > 0f ? Mathf.Clamp01((viewLeft - b.min.x) / spare) : 0f;
                if (horizontalScrollBar is UIScrollBar hs) hs.barSize = b.size.x > 0f ? Mathf.Clamp01(v.z / b.size.x) : 1f;
            }
            if (verticalScrollBar != null)
            {
                float spare = b.size.y - v.w;
                float viewTop = v.y + v.w * 0.5f;
                verticalScrollBar.value = spare > 0f ? Mathf.Clamp01((b.max.y - viewTop) / spare) : 0f;
                if (verticalScrollBar is UIScrollBar vs) vs.barSize = b.size.y > 0f ? Mathf.Clamp01(v.w / b.size.y) : 1f;
            }
        }
        finally { mIgnoreCallbacks = false; }
    }

    void OnScrollBar()
    {
        if (mIgnoreCallbacks) return;
        float x = horizontalScrollBar != null ? horizontalScrollBar.value : 0f;
        float y = verticalScrollBar != null ? verticalScrollBar.value : 0f;
        SetDragAmount(x, y, false);
    }

    /// <summary>A press on the content (sent by UIDragScrollView); the release keeps the content inside the view.</summary>
    public void Press(bool pressed)
    {
        if (!enabled || !gameObject.activeInHierarchy) return;
        if (pressed)
        {
            if (disableDragIfFits && !shouldMoveHorizontally && !shouldMoveVertically) return;
            mPressed = true;
            mDragStarted = false;
            SpringPanel sp = GetComponent<SpringPanel>();
            if (sp != null) sp.enabled = false;
        }
        else if (mPressed)
        {
            mPressed = false;
            if (restrictWithinPanel && panel != null && panel.clipping != UIDrawCall.Clipping.None)
                RestrictWithinBounds(dragEffect == DragEffect.None, canMoveHorizontally, canMoveVertically);
            if (mDragStarted)
            {
                mDragStarted = false;
                if (onDragFinished != null) onDragFinished();
            }
            if (onStoppedMoving != null && GetComponent<SpringPanel>() == null) onStoppedMoving();
        }
    }

    /// <summary>A drag of the content by a screen delta (sent by UIDragScrollView), along the allowed axes.</summary>
    public void Drag(Vector2 screenDelta)
    {
        if (!mPressed || !enabled) return;
        if (!mDragStarted)
        {
            mDragStarted = true;
            if (onDragStarted != null) onDragStarted();
        }
        float scale = UIRoot.GetPixelSizeAdjustment(gameObject);
        Vector3 rel = new Vector3(screenDelta.x * scale, screenDelta.y * scale, 0f);
        if (movement == Movement.Horizontal) rel.y = 0f;
        else if (movement == Movement.Vertical) rel.x = 0f;
        else if (movement == Movement.Custom) { rel.x *= customMovement.x; rel.y *= customMovement.y; }
        // The content follows the scaled delta with no bounds check until release. The library's
        // UIScrollView keeps the content inside the view during the drag unless dragEffect is
        // MomentumAndSpring, and in that case it halves the part of the drag that goes past the
        // edge.
        MoveRelative(rel);
    }

    public void Scroll(float delta)
    {
        if (!enabled || !gameObject.activeInHierarchy) return;
        // The wheel moves the content at once, 50 units per unit of delta, and then snaps it back
        // inside instantly. The library's UIScrollView instead feeds the wheel into momentum that
        // moves the content over later frames.
        Vector3 rel = canMoveVertically ? new Vector3(0f, -delta * 50f, 0f) : new Vector3(-delta * 50f, 0f, 0f);
        MoveRelative(rel);
        if (restrictWithinPanel) RestrictWithinBounds(true);
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    void Start()
    {
        if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
    }

    UIScrollView view
    {
        get
        {
            if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
            return scrollView;
        }
    }

    void OnPress(bool pressed) { if (enabled && view != null) view.Press(pressed); }
    void OnDrag(Vector2 delta) { if (enabled && view != null) view.Drag(delta); }
    void OnScroll(float delta) { if (enabled && view != null) view.Scroll(delta); }
}

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public static SpringPanel current;

    /// <summary>Where the panel's local position is going.</summary>
    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    UIScrollView mDrag;

    /// <summary>Starts (or retargets) a spring moving the panel object to a local position.</summary>
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }

    void Update()
    {
        if (mDrag == null) mDrag = GetComponent<UIScrollView>();
        Vector3 before = transform.localPosition;
        Vector3 after = NGUIMath.SpringLerp(before, target, strength, Time.unscaledDeltaTime);
        bool done = (after - target).sqrMagnitude < 0.01f;
        if (done) after = target;
        Vector3 rel = after - before;
        if (mDrag != null) mDrag.MoveRelative(rel);
        else
        {
            transform.localPosition = after;
            UIPanel p = GetComponent<UIPanel>();
            if (p != null) p.clipOffset -= new Vector2(rel.x, rel.y);
        }
        if (done)
        {
            enabled = false;
            if (onFinished != null)
            {
                current = this;
                try { onFinished(); }
                finally { current = null; }
            }
        }
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public float springStrength = 8f;
    /// <summary>
    /// This is never read here, so Recenter always picks the child nearest the centre. The
    /// library's UICenterOnChild moves on to the next or previous child when the drag went farther
    /// than this threshold.
    /// </summary>
    public float nextPageThreshold = 0f;
    public SpringPanel.OnFinished onFinished;
    public OnCenterCallback onCenter;

    UIScrollView mScrollView;
    GameObject mCenteredObject;

    public GameObject centeredObject { get { return mCenteredObject; } }

    UIScrollView scrollView
    {
        get
        {
            if (mScrollView == null)
            {
                mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
                if (mScrollView != null)
                {
                    mScrollView.centerOnChild = this;
                    mScrollView.onDragFinished += OnDragFinished;
                }
            }
            return mScrollView;
        }
    }

    void Start() { Recenter(); }

    void OnDragFinished() { if (enabled) Recenter(); }

    /// <summary>Centres on the active child nearest the centre of the view.</summary>
    [ContextMenu("Execute")]
    public void Recenter()
    {
        UIScrollView sv = scrollView;
        if (sv == null || sv.panel == null) return;
        Vector3 center = ViewCenterWorld(sv.panel);
        Transform best = null;
        float bestDist = float.MaxValue;
        Transform t = transform;
        for (int i = 0; i < t.childCount; i++)
        {
            Transform c = t.GetChild(i);
            if (!c.gameObject.activeInHierarchy) continue;
            float d = (c.position - center).sqrMagnitude;
            if (d < bestDist) { bestDist = d; best = c; }
        }
        if (best != null) CenterOn(best);
    }

    static Vector3 ViewCenterWorld(UIPanel p)
    {
        Vector4 cr = p.finalClipRegion;
        return p.transform.TransformPoint(cr.x, cr.y, 0f);
    }

    /// <summary>Springs the scroll view so that the target sits at the centre of the view; fires onCenter.</summary>
    public void CenterOn(Transform target)
    {
        UIScrollView sv = scrollView;
        if (target == null || sv == null || sv.panel == null) return;
        UIPanel p = sv.panel;
        Transform panelTrans = p.transform;
        Transform parent = panelTrans.parent;
        Vector3 center = ViewCenterWorld(p);
        Vector3 rel = parent != null
            ? parent.InverseTransformPoint(center) - parent.InverseTransformPoint(target.position)
            : center - target.position;
        if (!sv.canMoveHorizontally) rel.x = 0f;
        if (!sv.canMoveVertically) rel.y = 0f;
        rel.z = 0f;
        mCenteredObject = target.gameObject;
        SpringPanel sp = SpringPanel.Begin(p.gameObject, panelTrans.localPosition + rel, springStrength);
        sp.onFinished = onFinished;
        if (onCenter != null) onCenter(mCenteredObject);
    }
}

public class UICenterOnClick : MonoBehaviour
{
    /// <summary>Centres the scroll view on this object.</summary>
    public void OnClick()
    {
        UICenterOnChild center = NGUITools.FindInParents<UICenterOnChild>(gameObject);
        // When UICenterOnChild is present but disabled, this stub falls through to the panel
        // spring below. In the library, a present but disabled UICenterOnChild leaves the click
        // without effect.
        if (center != null && center.enabled) { center.CenterOn(transform); return; }
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (panel == null || panel.clipping == UIDrawCall.Clipping.None) return;
        UIScrollView sv = panel.GetComponent<UIScrollView>();
        Transform parent = panel.transform.parent;
        Vector4 cr = panel.finalClipRegion;
        Vector3 center3 = panel.transform.TransformPoint(cr.x, cr.y, 0f);
        Vector3 rel = parent != null ? parent.InverseTransformPoint(center3) - parent.InverseTransformPoint(transform.position) : center3 - transform.position;
        if (sv != null && !sv.canMoveHorizontally) rel.x = 0f;
        if (sv != null && !sv.canMoveVertically) rel.y = 0f;
        rel.z = 0f;
        SpringPanel.Begin(panel.gameObject, panel.transform.localPosition + rel, 6f);
    }
}

public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    /// <summary>Spacing of the items along the scroll direction.</summary>
    public int itemSize = 100;
    /// <summary>Deactivates items outside the view.</summary>
    public bool cullContent = true;
    public int minIndex = 0;
    public int maxIndex = 0;
    public OnInitializeItem onInitializeItem;

    UIScrollView mScroll;
    UIPanel mPanel;
    bool mHorizontal;
    Vector2 mLastOffset;
    readonly List<Transform> mChildren = new List<Transform>();

    bool CacheScrollView()
    {
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
        mScroll = mPanel != null ? mPanel.GetComponent<UIScrollView>() : null;
        if (mScroll == null) return false;
        mHorizontal = mScroll.movement == UIScrollView.Movement.Horizontal;
        return true;
    }

    void Start()
    {
        SortBasedOnScrollMovement();
        WrapContent();
    }

    void Update()
    {
        if (mPanel != null && mPanel.clipOffset != mLastOffset) WrapContent();
    }

    /// <summary>Orders the children along the scroll direction and lines them up itemSize apart.</summary>
    [ContextMenu("Sort Based on Scroll Movement")]
    public void SortBasedOnScrollMovement()
    {
        if (!CacheScrollView()) return;
        mChildren.Clear();
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (t.gameObject.activeInHierarchy || !cullContent) mChildren.Add(t);
        }
        if (mHorizontal) UIGrid.StableSort(mChildren, UIGrid.SortHorizontal);
        else UIGrid.StableSort(mChildren, UIGrid.SortVertical);
        for (int i = 0; i < mChildren.Count; ++i)
        {
            Transform t = mChildren[i];
            t.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
            UpdateItem(t, i);
        }
    }

    /// <summary>Moves items that left the view by a whole cycle to the other end, so that the row never runs out.</summary>
    public void WrapContent()
    {
        if (mPanel == null && !CacheScrollView()) return;
        if (mChildren.Count == 0) SortBasedOnScrollMovement();
        int count = mChildren.Count;
        if (count == 0) return;
        float extents = itemSize * count * 0.5f;
        Vector3[] corners = mPanel.worldCorners;
        Transform t = transform;
        Vector3 a = t.InverseTransformPoint(corners[0]), b = t.InverseTransformPoint(corners[2]);
        Vector3 center = Vector3.Lerp(a, b, 0.5f);
        for (int i = 0; i < count; ++i)
        {
            Transform child = mChildren[i];
            Vector3 pos = child.localPosition;
            float distance = mHorizontal ? pos.x - center.x : pos.y - center.y;
            bool moved = false;
            if (distance < -extents) { if (mHorizontal) pos.x += extents * 2f; else pos.y += extents * 2f; moved = true; }
            else if (distance > extents) { if (mHorizontal) pos.x -= extents * 2f; else pos.y -= extents * 2f; moved = true; }
            if (moved)
            {
                int realIndex = mHorizontal ? Mathf.RoundToInt(pos.x / itemSize) : -Mathf.RoundToInt(pos.y / itemSize);
                // An item whose index would fall outside minIndex..maxIndex simply stays where it
                // is. The library's UIWrapContent also switches the scroll view's
                // restrictWithinPanel on in that case, so the content springs back at the ends.
                if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
                {
                    child.localPosition = pos;
                    UpdateItem(child, i);
                }
            }
            if (cullContent)
            {
                float d = mHorizontal ? child.localPosition.x - center.x : child.localPosition.y - center.y;
                float half = mHorizontal ? (b.x - a.x) * 0.5f : (b.y - a.y) * 0.5f;
                bool visible = Mathf.Abs(d) <= half + itemSize;
                if (child.gameObject.activeSelf != visible) child.gameObject.SetActive(visible);
            }
        }
        mLastOffset = mPanel.clipOffset;
    }

    void UpdateItem(Transform item, int index)
    {
        if (onInitializeItem == null) return;
        int realIndex = mHorizontal ? Mathf.RoundToInt(item.localPosition.x / itemSize) : -Mathf.RoundToInt(item.localPosition.y / itemSize);
        onInitializeItem(item.gameObject, index, realIndex);
    }
}
