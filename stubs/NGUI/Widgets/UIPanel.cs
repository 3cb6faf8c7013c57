// Stand-in for the outside UI widget library's UIPanel and UIRoot (not the library itself): a
// panel groups the widgets below it, multiplies its alpha into theirs, orders them by depth and
// may clip them to a region; the root scales the UI to a fixed height.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
    public static List<UIPanel> list = new List<UIPanel>();

    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth = 0;
    [SerializeField] int mSortingOrder = 0;
    [SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    [SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
    [SerializeField] Vector2 mClipOffset = Vector2.zero;

    public int startingRenderQueue = 3000;
    public bool cullWhileDragging = true;
    public bool widgetsAreStatic;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public override float CalculateFinalAlpha()
    {
        UIPanel p = parentPanel;
        return mAlpha * (p != null ? p.finalAlpha : 1f);
    }

    public UIPanel parentPanel
    {
        get
        {
            Transform t = transform.parent;
            return t != null ? NGUITools.FindInParents<UIPanel>(t) : null;
        }
    }

    public int depth
    {
        get { return mDepth; }
        set
        {
            mDepth = value;
            list.Sort(CompareFunc);
        }
    }

    public int sortingOrder { get { return mSortingOrder; } set { mSortingOrder = value; } }

    public static int CompareFunc(UIPanel a, UIPanel b)
    {
        if (a == b) return 0;
        if (a.mDepth != b.mDepth) return a.mDepth < b.mDepth ? -1 : 1;
        return a.GetInstanceID().CompareTo(b.GetInstanceID());
    }

    public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }
    public bool hasClipping { get { return mClipping == UIDrawCall.Clipping.SoftClip || mClipping == UIDrawCall.Clipping.TextureMask; } }
    public bool hasCumulativeClipping { get { return hasClipping || (parentPanel != null && parentPanel.hasCumulativeClipping); } }

    /// <summary>Clip region as centre x, y and size z (width), w (height), before the clip offset.</summary>
    public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
    public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
    public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }

    /// <summary>The region the panel shows, in its own space: centre x, y and width, height.</summary>
    public Vector4 finalClipRegion
    {
        get
        {
            if (mClipping != UIDrawCall.Clipping.None)
                return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
            Vector2 size = GetViewSize();
            return new Vector4(mClipOffset.x, mClipOffset.y, size.x, size.y);
        }
    }

    public float width { get { return GetViewSize().x; } }
    public float height { get { return GetViewSize().y; } }

    /// <summary>Size of the clip region, or of the screen in UI units when the panel does not clip.</summary>
    public Vector2 GetViewSize()
    {
        if (mClipping != UIDrawCall.Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
        UIRoot r = root;
        float h = r != null ? r.activeHeight : Screen.height;
        float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
        return new Vector2(h * aspect, h);
    }

    public override Vector3[] worldCorners
    {
        get
        {
            Vector4 cr = finalClipRegion;
            float x0 = cr.x - 0.5f * cr.z, y0 = cr.y - 0.5f * cr.w, x1 = x0 + cr.z, y1 = y0 + cr.w;
            Transform t = transform;
            return new Vector3[]
            {
                t.TransformPoint(x0, y0, 0f), t.TransformPoint(x0, y1, 0f),
                t.TransformPoint(x1, y1, 0f), t.TransformPoint(x1, y0, 0f)
            };
        }
    }

    /// <summary>Whether a world point is inside the shown region.</summary>
    public bool IsVisible(Vector3 worldPos)
    {
        if (mAlpha < 0.001f) return false;
        if (mClipping == UIDrawCall.Clipping.None || mClipping == UIDrawCall.Clipping.ConstrainButDontClip) return true;
        Vector3 p = transform.InverseTransformPoint(worldPos);
        Vector4 cr = finalClipRegion;
        return Mathf.Abs(p.x - cr.x) <= cr.z * 0.5f && Mathf.Abs(p.y - cr.y) <= cr.w * 0.5f;
    }

    public bool IsVisible(UIWidget w)
    {
        if (w == null || !w.enabled || !w.gameObject.activeInHierarchy) return false;
        if (mClipping == UIDrawCall.Clipping.None || mClipping == UIDrawCall.Clipping.ConstrainButDontClip) return true;
        Vector3[] c = w.worldCorners;
        Vector3 min = transform.InverseTransformPoint(c[0]), max = transform.InverseTransformPoint(c[2]);
        Vector4 cr = finalClipRegion;
        return !(max.x < cr.x - cr.z * 0.5f || min.x > cr.x + cr.z * 0.5f || max.y < cr.y - cr.w * 0.5f || min.y > cr.y + cr.w * 0.5f);
    }

    /// <summary>The widgets this panel draws (those whose nearest panel it is), by depth.</summary>
    public List<UIWidget> widgets
    {
        get
        {
            List<UIWidget> result = new List<UIWidget>();
            foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
                if (w.panel == this) result.Add(w);
            result.Sort((a, b) => a.depth.CompareTo(b.depth));
            return result;
        }
    }

    internal int OrderOf(UIWidget w)
    {
        List<UIWidget> ws = widgets;
        int i = ws.IndexOf(w);
        return i < 0 ? 0 : i;
    }

    /// <summary>Re-reads the widgets; nothing is drawn.</summary>
    public void Refresh() { }
    public void RebuildAllDrawCalls() { }
    public void SetDirty() { }

    /// <summary>Offset that keeps bounds (in panel space) inside the shown region.</summary>
    public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
    {
        Vector4 cr = finalClipRegion;
        float ox = cr.z * 0.5f, oy = cr.w * 0.5f;
        Vector2 minArea = new Vector2(cr.x - ox, cr.y - oy);
        Vector2 maxArea = new Vector2(cr.x + ox, cr.y + oy);
        if (mClipping == UIDrawCall.Clipping.SoftClip)
        {
            minArea += mClipSoftness;
            maxArea -= mClipSoftness;
        }
        return NGUIMath.ConstrainRect(min, max, minArea, maxArea);
    }

    /// <summary>The panel above the object (none is created).</summary>
    public static UIPanel Find(Transform trans) { return trans != null ? NGUITools.FindInParents<UIPanel>(trans) : null; }

    public static UIPanel Find(Transform trans, bool createIfMissing)
    {
        UIPanel p = Find(trans);
        if (p == null && createIfMissing && trans != null) p = trans.root.gameObject.AddComponent<UIPanel>();
        return p;
    }

    protected override void OnEnable()
    {
        if (!list.Contains(this)) { list.Add(this); list.Sort(CompareFunc); }
        base.OnEnable();
    }

    void OnDisable() { list.Remove(this); }

    /// <summary>Anchored sides set the clip region (a clipping panel) or its offset.</summary>
    protected override void OnAnchor()
    {
        float left, bottom, right, top;
        bool h, v;
        if (!GetAnchoredRect(out left, out bottom, out right, out top, out h, out v)) return;
        // The sides are in the parent's space; the clip region is in the panel's space.
        Vector3 lp = transform.localPosition;
        Vector4 cr = mClipRange;
        if (h) { cr.x = (left + right) * 0.5f - lp.x - mClipOffset.x; cr.z = right - left; }
        if (v) { cr.y = (bottom + top) * 0.5f - lp.y - mClipOffset.y; cr.w = top - bottom; }
        mClipRange = cr;
    }
}

public class UIRoot : MonoBehaviour
{
    public enum Scaling { Flexible, FixedSize, FixedSizeOnMobiles }

    public static List<UIRoot> list = new List<UIRoot>();

    public Scaling scalingStyle = Scaling.Flexible;
    public int manualWidth = 1280;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;
    public bool fitWidth;
    public bool fitHeight = true;
    public bool shrinkPortraitUI;
    public bool adjustByDPI;

    /// <summary>The UI height in units: the manual height when constrained, else the screen's height clamped.</summary>
    public int activeHeight
    {
        get
        {
            if (scalingStyle == Scaling.Flexible)
                return Mathf.Clamp(Screen.height, minimumHeight, maximumHeight);
            if (fitWidth && !fitHeight && Screen.width > 0)
                return Mathf.RoundToInt(manualWidth * (float)Screen.height / Screen.width);
            return manualHeight;
        }
    }

    /// <summary>UI units per screen pixel.</summary>
    public float pixelSizeAdjustment
    {
        get
        {
            int h = Screen.height;
            return h > 0 ? (float)activeHeight / h : 1f;
        }
    }

    public static float GetPixelSizeAdjustment(GameObject go)
    {
        UIRoot r = NGUITools.FindInParents<UIRoot>(go);
        return r != null ? r.pixelSizeAdjustment : 1f;
    }

    void Awake() { if (!list.Contains(this)) list.Add(this); }
    void OnEnable() { if (!list.Contains(this)) list.Add(this); UpdateScale(); }
    void OnDisable() { list.Remove(this); }
    void Update() { UpdateScale(); }

    /// <summary>Scales the root so that the UI height fills the two units of an orthographic camera of size 1.</summary>
    public void UpdateScale()
    {
        int h = activeHeight;
        if (h <= 0) return;
        float s = 2f / h;
        Vector3 ls = transform.localScale;
        if (Mathf.Abs(ls.x - s) > 1e-6f || Mathf.Abs(ls.y - s) > 1e-6f || Mathf.Abs(ls.z - s) > 1e-6f)
            transform.localScale = new Vector3(s, s, s);
    }
}
