// Stand-in for the outside UI widget library's UIRect (not the library itself): the base of
// widgets and panels, with alpha, a parent rectangle and four anchors that pin its sides to
// another object's sides.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }

        public void Set(float relative, float absolute)
        {
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }

        public void Set(Transform target, float relative, float absolute)
        {
            this.target = target;
            Set(relative, absolute);
        }

        /// <summary>The target's sides (left, top, right, bottom) in the space of relativeTo.</summary>
        public Vector3[] GetSides(Transform relativeTo)
        {
            if (target == null) return null;
            UIRect rect = target.GetComponent<UIRect>();
            if (rect != null) return rect.GetSides(relativeTo);
            Camera cam = target.GetComponent<Camera>();
            if (cam != null) return GetCameraSides(cam, relativeTo);
            Vector3 p = relativeTo != null ? relativeTo.InverseTransformPoint(target.position) : target.position;
            return new Vector3[] { p, p, p, p };
        }
    }

    public enum AnchorUpdate { OnEnable, OnUpdate, OnStart }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);
    public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

    protected bool mStarted;

    public abstract float alpha { get; set; }

    /// <summary>Alpha multiplied by the alpha of the panels above.</summary>
    public abstract float CalculateFinalAlpha();

    public float finalAlpha { get { return CalculateFinalAlpha(); } }

    /// <summary>The nearest rectangle (widget or panel) above this one.</summary>
    public UIRect parent
    {
        get
        {
            Transform t = transform.parent;
            while (t != null)
            {
                UIRect r = t.GetComponent<UIRect>();
                if (r != null) return r;
                t = t.parent;
            }
            return null;
        }
    }

    public UIRoot root { get { return NGUITools.FindInParents<UIRoot>(gameObject); } }

    public bool isAnchored
    {
        get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
    }

    public bool isAnchoredHorizontally { get { return leftAnchor.target != null || rightAnchor.target != null; } }
    public bool isAnchoredVertically { get { return bottomAnchor.target != null || topAnchor.target != null; } }

    /// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
    public abstract Vector3[] worldCorners { get; }

    /// <summary>Sides (left, top, right, bottom mid-points) in the space of relativeTo.</summary>
    public virtual Vector3[] GetSides(Transform relativeTo)
    {
        Vector3[] c = worldCorners;
        Vector3[] s = new Vector3[4];
        s[0] = Vector3.Lerp(c[0], c[1], 0.5f);
        s[1] = Vector3.Lerp(c[1], c[2], 0.5f);
        s[2] = Vector3.Lerp(c[2], c[3], 0.5f);
        s[3] = Vector3.Lerp(c[3], c[0], 0.5f);
        if (relativeTo != null) for (int i = 0; i < 4; i++) s[i] = relativeTo.InverseTransformPoint(s[i]);
        return s;
    }

    protected static Vector3[] GetCameraSides(Camera cam, Transform relativeTo)
    {
        float depth = relativeTo != null ? cam.WorldToViewportPoint(relativeTo.position).z : (cam.nearClipPlane + cam.farClipPlane) * 0.5f;
        Vector3[] s = new Vector3[4];
        s[0] = cam.ViewportToWorldPoint(new Vector3(0f, 0.5f, depth));
        s[1] = cam.ViewportToWorldPoint(new Vector3(0.5f, 1f, depth));
        s[2] = cam.ViewportToWorldPoint(new Vector3(1f, 0.5f, depth));
        s[3] = cam.ViewportToWorldPoint(new Vector3(0.5f, 0f, depth));
        if (relativeTo != null) for (int i = 0; i < 4; i++) s[i] = relativeTo.InverseTransformPoint(s[i]);
        return s;
    }

    /// <summary>Pins all four sides to the target (a GameObject or Transform); null removes the anchors.</summary>
    public void SetAnchor(UnityEngine.Object target)
    {
        Transform t = ToTransform(target);
        leftAnchor.Set(t, 0f, 0f);
        rightAnchor.Set(t, 1f, 0f);
        bottomAnchor.Set(t, 0f, 0f);
        topAnchor.Set(t, 1f, 0f);
        ResetAndUpdateAnchors();
    }

    /// <summary>Pins the sides to the target's sides with pixel offsets.</summary>
    public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
    {
        Transform t = go != null ? go.transform : null;
        leftAnchor.Set(t, 0f, left);
        rightAnchor.Set(t, 1f, right);
        bottomAnchor.Set(t, 0f, bottom);
        topAnchor.Set(t, 1f, top);
        ResetAndUpdateAnchors();
    }

    static Transform ToTransform(UnityEngine.Object o)
    {
        if (o == null) return null;
        if (o is GameObject go) return go.transform;
        if (o is Component c) return c.transform;
        return null;
    }

    public virtual void ResetAnchors() { }

    /// <summary>Moves and sizes the rectangle from its anchors now.</summary>
    public void UpdateAnchors()
    {
        if (isAnchored) OnAnchor();
    }

    public void ResetAndUpdateAnchors()
    {
        ResetAnchors();
        UpdateAnchors();
    }

    /// <summary>Applies the anchors (widgets move and resize; panels resize their clip region).</summary>
    protected abstract void OnAnchor();

    /// <summary>Computes the anchored left, bottom, right, top in the parent's space; false when not anchored on both axes of a side pair.</summary>
    protected bool GetAnchoredRect(out float left, out float bottom, out float right, out float top, out bool horizontal, out bool vertical)
    {
        left = bottom = right = top = 0f;
        Transform space = transform.parent;
        horizontal = leftAnchor.target != null && rightAnchor.target != null;
        vertical = bottomAnchor.target != null && topAnchor.target != null;
        if (horizontal)
        {
            Vector3[] ls = leftAnchor.GetSides(space);
            Vector3[] rs = rightAnchor.target == leftAnchor.target ? ls : rightAnchor.GetSides(space);
            left = Mathf.Lerp(ls[0].x, ls[2].x, leftAnchor.relative) + leftAnchor.absolute;
            right = Mathf.Lerp(rs[0].x, rs[2].x, rightAnchor.relative) + rightAnchor.absolute;
        }
        if (vertical)
        {
            Vector3[] bs = bottomAnchor.GetSides(space);
            Vector3[] ts = topAnchor.target == bottomAnchor.target ? bs : topAnchor.GetSides(space);
            bottom = Mathf.Lerp(bs[3].y, bs[1].y, bottomAnchor.relative) + bottomAnchor.absolute;
            top = Mathf.Lerp(ts[3].y, ts[1].y, topAnchor.relative) + topAnchor.absolute;
        }
        return horizontal || vertical;
    }

    protected virtual void OnEnable()
    {
        if (mStarted && updateAnchors == AnchorUpdate.OnEnable) UpdateAnchors();
    }

    protected virtual void Start()
    {
        mStarted = true;
        if (updateAnchors != AnchorUpdate.OnUpdate) UpdateAnchors();
        OnStart();
    }

    protected virtual void OnStart() { }

    /// <summary>Per-frame work: anchors that follow every frame, then the subclass' own update.</summary>
    public void Update()
    {
        if (!mStarted) return;
        if (updateAnchors == AnchorUpdate.OnUpdate) UpdateAnchors();
        OnUpdate();
    }

    protected virtual void OnUpdate() { }
}
