// Stand-in for the outside UI widget library's UIProgressBar, UISlider and UIScrollBar (not the
// library itself): a value between 0 and 1 (in steps when asked) that fills its foreground widget
// and fires onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

    public static UIProgressBar current;

    public UIWidget foregroundWidget;
    public UIWidget backgroundWidget;
    public Transform thumb;
    public FillDirection fillDirection = FillDirection.LeftToRight;
    public int numberOfSteps = 0;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected float mValue = 1f;
    bool mNotifying;

    /// <summary>The value, clamped to 0..1 and snapped to the steps; a change fires onChange.</summary>
    public float value
    {
        get
        {
            if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
            return mValue;
        }
        set
        {
            float before = this.value;
            mValue = Mathf.Clamp01(value);
            if (numberOfSteps > 1) mValue = Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
            if (before != this.value)
            {
                ForceUpdate();
                // A handler that sets this bar's value again does not fire onChange again.
                if (!mNotifying && EventDelegate.IsValid(onChange))
                {
                    UIProgressBar was = current;
                    current = this;
                    mNotifying = true;
                    try { EventDelegate.Execute(onChange); }
                    finally { current = was; mNotifying = false; }
                }
            }
        }
    }

    public float alpha
    {
        get
        {
            if (foregroundWidget != null) return foregroundWidget.alpha;
            if (backgroundWidget != null) return backgroundWidget.alpha;
            return 1f;
        }
        set
        {
            if (foregroundWidget != null) foregroundWidget.alpha = value;
            if (backgroundWidget != null) backgroundWidget.alpha = value;
        }
    }

    protected bool isHorizontal { get { return fillDirection == FillDirection.LeftToRight || fillDirection == FillDirection.RightToLeft; } }
    protected bool isInverted { get { return fillDirection == FillDirection.RightToLeft || fillDirection == FillDirection.TopToBottom; } }

    protected virtual void Start() { ForceUpdate(); }

    /// <summary>Shows the value: a filled sprite's fill amount, else the foreground's size against the background.</summary>
    public virtual void ForceUpdate()
    {
        float v = value;
        if (foregroundWidget is UIBasicSprite sprite && sprite.type == UIBasicSprite.Type.Filled)
        {
            sprite.fillAmount = v;
            sprite.invert = isInverted;
        }
        else if (foregroundWidget != null && backgroundWidget != null)
        {
            if (isHorizontal) foregroundWidget.width = Mathf.RoundToInt(backgroundWidget.width * v);
            else foregroundWidget.height = Mathf.RoundToInt(backgroundWidget.height * v);
        }
        else if (foregroundWidget is UIBasicSprite s2) s2.fillAmount = v;
        if (thumb != null && backgroundWidget != null)
        {
            Vector3[] c = backgroundWidget.localCorners;
            float f = isInverted ? 1f - v : v;
            Vector3 p = isHorizontal
                ? Vector3.Lerp(Vector3.Lerp(c[0], c[1], 0.5f), Vector3.Lerp(c[2], c[3], 0.5f), f)
                : Vector3.Lerp(Vector3.Lerp(c[0], c[3], 0.5f), Vector3.Lerp(c[1], c[2], 0.5f), f);
            thumb.position = backgroundWidget.transform.TransformPoint(p);
        }
    }
}

public class UISlider : UIProgressBar
{
    /// <summary>Dragging the thumb or the bar sets the value from the drag along the bar.</summary>
    void OnDrag(Vector2 delta)
    {
        if (!enabled) return;
        UIWidget bg = backgroundWidget != null ? backgroundWidget : foregroundWidget;
        if (bg == null) return;
        float size = isHorizontal ? bg.width : bg.height;
        if (size <= 0f) return;
        float scale = UIRoot.GetPixelSizeAdjustment(gameObject);
        float d = (isHorizontal ? delta.x : delta.y) * scale / size;
        value = mValue + (isInverted ? -d : d);
    }
}

public class UIScrollBar : UIProgressBar
{
    [SerializeField] float mSize = 1f;

    /// <summary>Fraction of the bar the thumb covers.</summary>
    public float barSize
    {
        get { return mSize; }
        set { mSize = Mathf.Clamp01(value); ForceUpdate(); }
    }
}
