// Stand-in for the outside UI widget library's TweenPosition, TweenScale, TweenRotation, TweenAlpha,
// TweenColor and TweenTransform (not the library itself): what each tween moves between its from
// and to values.
using UnityEngine;

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    public bool worldSpace;

    public Vector3 value
    {
        get { return worldSpace ? transform.position : transform.localPosition; }
        // The transform is always set directly. NGUI's TweenPosition instead moves an anchored
        // UIRect through its anchors when not in world space, which this stub never does.
        set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = comp.value;
        comp.to = pos;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }

    public override void SetStartToCurrentValue() { from = value; }
    public override void SetEndToCurrentValue() { to = value; }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;
    /// <summary>Makes the table above reposition while scaling.</summary>
    public bool updateTable;

    UITable mTable;

    public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
        if (updateTable)
        {
            // While no table is found, this searches the parents again on every update. NGUI gives
            // up and turns updateTable off after the first failed search.
            if (mTable == null) mTable = NGUITools.FindInParents<UITable>(gameObject);
            if (mTable != null) mTable.repositionNow = true;
        }
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = comp.value;
        comp.to = scale;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }

    public override void SetStartToCurrentValue() { from = value; }
    public override void SetEndToCurrentValue() { to = value; }
}

public class TweenRotation : UITweener
{
    /// <summary>Euler angles.</summary>
    public Vector3 from;
    public Vector3 to;
    public bool quaternionLerp;

    public Quaternion value { get { return transform.localRotation; } set { transform.localRotation = value; } }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (quaternionLerp) value = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), factor);
        else value = Quaternion.Euler(from.x + (to.x - from.x) * factor, from.y + (to.y - from.y) * factor, from.z + (to.z - from.z) * factor);
    }

    public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
    {
        TweenRotation comp = Begin<TweenRotation>(go, duration);
        comp.from = comp.value.eulerAngles;
        comp.to = rot.eulerAngles;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }

    public override void SetStartToCurrentValue() { from = value.eulerAngles; }
    public override void SetEndToCurrentValue() { to = value.eulerAngles; }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    UIRect mRect;
    SpriteRenderer mSprite;
    Renderer mRenderer;
    bool mCached;

    void Cache()
    {
        mCached = true;
        mRect = GetComponent<UIRect>();
        if (mRect == null) mSprite = GetComponent<SpriteRenderer>();
        if (mRect == null && mSprite == null) mRenderer = GetComponent<Renderer>();
    }

    /// <summary>Alpha of the widget or panel on the object (or of its sprite renderer or material).</summary>
    public float value
    {
        get
        {
            if (!mCached) Cache();
            if (mRect != null) return mRect.alpha;
            if (mSprite != null) return mSprite.color.a;
            if (mRenderer != null && mRenderer.material != null) return mRenderer.material.color.a;
            return 1f;
        }
        set
        {
            if (!mCached) Cache();
            if (mRect != null) mRect.alpha = value;
            else if (mSprite != null) { Color c = mSprite.color; c.a = value; mSprite.color = c; }
            else if (mRenderer != null && mRenderer.material != null) { Color c = mRenderer.material.color; c.a = value; mRenderer.material.color = c; }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = from + (to - from) * factor; }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }

    public override void SetStartToCurrentValue() { from = value; }
    public override void SetEndToCurrentValue() { to = value; }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    UIWidget mWidget;
    SpriteRenderer mSprite;
    Renderer mRenderer;
    bool mCached;

    /// <summary>
    /// Unlike NGUI's TweenColor, this never looks for a Light on the object, so lights are not
    /// tweened here.
    /// </summary>
    void Cache()
    {
        mCached = true;
        mWidget = GetComponent<UIWidget>();
        if (mWidget == null) mSprite = GetComponent<SpriteRenderer>();
        if (mWidget == null && mSprite == null) mRenderer = GetComponent<Renderer>();
    }

    /// <summary>Colour of the widget on the object (or of its sprite renderer or material).</summary>
    public Color value
    {
        get
        {
            if (!mCached) Cache();
            if (mWidget != null) return mWidget.color;
            if (mSprite != null) return mSprite.color;
            if (mRenderer != null && mRenderer.material != null) return mRenderer.material.color;
            return Color.black;
        }
        set
        {
            if (!mCached) Cache();
            if (mWidget != null) mWidget.color = value;
            else if (mSprite != null) mSprite.color = value;
            else if (mRenderer != null && mRenderer.material != null) mRenderer.material.color = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = Color.LerpUnclamped(from, to, factor); }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = Begin<TweenColor>(go, duration);
        comp.from = comp.value;
        comp.to = color;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }

    public override void SetStartToCurrentValue() { from = value; }
    public override void SetEndToCurrentValue() { to = value; }
}

public class TweenTransform : UITweener
{
    /// <summary>Start placement (the object's own placement when the run starts if empty) and end placement.</summary>
    public Transform from;
    public Transform to;
    public bool parentWhenFinished;

    Vector3 mPos;
    Quaternion mRot;
    Vector3 mScale;
    bool mHaveStart;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (to == null) return;
        Transform t = transform;
        if (from == null && !mHaveStart)
        {
            mPos = t.position;
            mRot = t.rotation;
            mScale = t.localScale;
            mHaveStart = true;
        }
        if (from != null && from != t)
        {
            mPos = from.position;
            mRot = from.rotation;
            mScale = from.localScale;
        }
        else if (from == t && !mHaveStart)
        {
            mPos = t.position;
            mRot = t.rotation;
            mScale = t.localScale;
            mHaveStart = true;
        }
        t.position = mPos * (1f - factor) + to.position * factor;
        t.localScale = mScale * (1f - factor) + to.localScale * factor;
        t.rotation = Quaternion.Slerp(mRot, to.rotation, factor);
        if (parentWhenFinished && isFinished) t.parent = to;
    }

    /// <summary>Forgets the remembered start placement so the next run starts where the object is.</summary>
    void OnDisable() { mHaveStart = false; }

    public static TweenTransform Begin(GameObject go, float duration, Transform from, Transform to)
    {
        TweenTransform comp = Begin<TweenTransform>(go, duration);
        comp.from = from;
        comp.to = to;
        comp.mHaveStart = false;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }
}
