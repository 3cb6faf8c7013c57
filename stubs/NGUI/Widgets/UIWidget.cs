// Stand-in for the outside UI widget library's UIWidget (not the library itself): a rectangle
// with colour, alpha, depth, size and pivot inside a panel. Nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
    public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;

    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
    public float aspectRatio = 1f;
    public bool autoResizeBoxCollider;

    UIDrawCall mDrawCall;

    public virtual int minWidth { get { return 2; } }
    public virtual int minHeight { get { return 2; } }

    public int width
    {
        get { return mWidth; }
        set
        {
            int w = Mathf.Max(value, minWidth);
            if (w == mWidth && keepAspectRatio != AspectRatioSource.BasedOnWidth) return;
            mWidth = w;
            if (keepAspectRatio == AspectRatioSource.BasedOnWidth && aspectRatio > 0f)
                mHeight = Mathf.Max(Mathf.RoundToInt(mWidth / aspectRatio), minHeight);
            OnDimensionsChanged();
        }
    }

    public int height
    {
        get { return mHeight; }
        set
        {
            int h = Mathf.Max(value, minHeight);
            if (h == mHeight && keepAspectRatio != AspectRatioSource.BasedOnHeight) return;
            mHeight = h;
            if (keepAspectRatio == AspectRatioSource.BasedOnHeight)
                mWidth = Mathf.Max(Mathf.RoundToInt(mHeight * aspectRatio), minWidth);
            OnDimensionsChanged();
        }
    }

    public void SetDimensions(int w, int h)
    {
        mWidth = Mathf.Max(w, minWidth);
        mHeight = Mathf.Max(h, minHeight);
        OnDimensionsChanged();
    }

    public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

    public virtual Color color { get { return mColor; } set { mColor = value; } }

    public override float alpha
    {
        get { return mColor.a; }
        set { Color c = mColor; c.a = value; color = c; }
    }

    public override float CalculateFinalAlpha()
    {
        UIPanel p = panel;
        return mColor.a * (p != null ? p.finalAlpha : 1f);
    }

    public int depth { get { return mDepth; } set { mDepth = value; } }

    /// <summary>Changing the pivot keeps the widget where it is on screen.</summary>
    public Pivot pivot
    {
        get { return mPivot; }
        set
        {
            if (mPivot == value) return;
            Vector3 before = worldCorners[0];
            mPivot = value;
            Vector3 after = worldCorners[0];
            Transform t = transform;
            Vector3 pos = t.position + before - after;
            // The new position is not rounded to whole pixels, and its local z is not kept. NGUI's
            // pivot setter does both.
            t.position = pos;
        }
    }

    public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

    /// <summary>The panel drawing this widget (the nearest one above).</summary>
    public UIPanel panel { get { return NGUITools.FindInParents<UIPanel>(gameObject); } }

    /// <summary>Corners in the widget's own space: bottom-left, top-left, top-right, bottom-right.</summary>
    public virtual Vector3[] localCorners
    {
        get
        {
            Vector2 po = pivotOffset;
            float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
            return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
        }
    }

    public override Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            Transform t = transform;
            for (int i = 0; i < 4; i++) c[i] = t.TransformPoint(c[i]);
            return c;
        }
    }

    public virtual Vector4 drawingDimensions
    {
        get
        {
            Vector3[] c = localCorners;
            return new Vector4(c[0].x, c[0].y, c[2].x, c[2].y);
        }
    }

    /// <summary>
    /// Visibility here depends only on the enabled state, active state and alpha. NGUI also hides
    /// widgets that the panel's clipping or draw order marks as not visible.
    /// </summary>
    public bool isVisible { get { return enabled && gameObject.activeInHierarchy && finalAlpha > 0.001f; } }

    public virtual Material material { get { return null; } set { } }
    public virtual Texture mainTexture { get { Material m = material; return m != null ? m.mainTexture : null; } set { } }

    /// <summary>The draw call of the widget's panel, ordered by panel and depth.</summary>
    public UIDrawCall drawCall
    {
        // NGUI's drawCall is a field that the panel fills in when it batches the widget, and it
        // stays null until then. Here a draw call is built on demand, with its render queue taken
        // from the panel's order, and it is null without a panel.
        get
        {
            UIPanel p = panel;
            if (p == null) return null;
            if (mDrawCall == null) mDrawCall = new UIDrawCall();
            mDrawCall.panel = p;
            mDrawCall.depthStart = mDepth;
            mDrawCall.renderQueue = p.startingRenderQueue + p.OrderOf(this);
            return mDrawCall;
        }
    }

    /// <summary>
    /// This does nothing in the stub. In NGUI it flags the widget so that its panel rebuilds its
    /// geometry.
    /// </summary>
    public void MarkAsChanged() { }
    public void ParentHasChanged() { ResetAnchors(); }

    /// <summary>Snaps the position to whole pixels and the size to even numbers.</summary>
    public virtual void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        pos.x = Mathf.Round(pos.x);
        pos.y = Mathf.Round(pos.y);
        pos.z = Mathf.Round(pos.z);
        transform.localPosition = pos;
        Vector3 ls = transform.localScale;
        transform.localScale = new Vector3(Mathf.Sign(ls.x), Mathf.Sign(ls.y), 1f);
    }

    /// <summary>Bounds of the widget in the space of relativeTo (its own space when null).</summary>
    public Bounds CalculateBounds(Transform relativeTo = null)
    {
        Vector3[] c = relativeTo == null ? localCorners : worldCorners;
        if (relativeTo != null) for (int i = 0; i < 4; i++) c[i] = relativeTo.InverseTransformPoint(c[i]);
        Bounds b = new Bounds(c[0], Vector3.zero);
        for (int i = 1; i < 4; i++) b.Encapsulate(c[i]);
        return b;
    }

    protected virtual void OnDimensionsChanged()
    {
        if (autoResizeBoxCollider) ResizeCollider();
    }

    void ResizeCollider()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box == null) return;
        Vector3[] c = localCorners;
        box.center = Vector3.Lerp(c[0], c[2], 0.5f);
        box.size = new Vector3(mWidth, mHeight, box.size.z);
    }

    protected override void OnAnchor()
    {
        float left, bottom, right, top;
        bool h, v;
        if (!GetAnchoredRect(out left, out bottom, out right, out top, out h, out v)) return;
        Vector2 po = pivotOffset;
        Vector3 pos = transform.localPosition;
        int w = mWidth, hh = mHeight;
        if (h)
        {
            w = Mathf.Max(Mathf.RoundToInt(right - left), minWidth);
            pos.x = Mathf.Lerp(left, right, po.x);
        }
        if (v)
        {
            hh = Mathf.Max(Mathf.RoundToInt(top - bottom), minHeight);
            pos.y = Mathf.Lerp(bottom, top, po.y);
        }
        transform.localPosition = pos;
        if (w != mWidth || hh != mHeight)
        {
            mWidth = w;
            mHeight = hh;
            OnDimensionsChanged();
        }
    }
}
