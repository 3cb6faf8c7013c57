// Stand-in for the outside UI widget library's UIButton and UIButtonState (not the library itself):
// a clickable object that colours (and re-sprites) its target widget by state and runs its onClick
// delegates when UICamera reports a click on it.
using System.Collections.Generic;
using UnityEngine;

public enum UIButtonState { Idle, Hover, Pressed, Disabled }

public class UIButton : MonoBehaviour
{
    public static UIButton current;

    public GameObject tweenTarget;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.grey;
    public float duration = 0.2f;
    public bool dragHighlight;
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;
    public List<EventDelegate> onClick = new List<EventDelegate>();
    /// <summary>A sound object of the program that stands for this button's click sound (held only; nothing sounds).</summary>
    public MonoBehaviour clickAudioSource;

    [SerializeField] string mNormalSprite;
    [SerializeField] Color mDefaultColor = Color.white;
    bool mDefaultColorSet;
    UIButtonState mState = UIButtonState.Idle;
    bool mIsOver;

    GameObject target { get { return tweenTarget != null ? tweenTarget : gameObject; } }

    public UIButtonState state
    {
        get { return mState; }
        set { SetState(value, false); }
    }

    /// <summary>The colour the target has when idle (read from the target the first time).</summary>
    public Color defaultColor
    {
        get
        {
            if (!mDefaultColorSet)
            {
                UIWidget w = target.GetComponent<UIWidget>();
                if (w != null) mDefaultColor = w.color;
                mDefaultColorSet = true;
            }
            return mDefaultColor;
        }
        set
        {
            mDefaultColor = value;
            mDefaultColorSet = true;
            if (mState == UIButtonState.Idle) ApplyColor(mState);
        }
    }

    public string normalSprite
    {
        get
        {
            if (string.IsNullOrEmpty(mNormalSprite))
            {
                UISprite s = target.GetComponent<UISprite>();
                if (s != null) mNormalSprite = s.spriteName;
            }
            return mNormalSprite;
        }
        set
        {
            mNormalSprite = value;
            if (mState == UIButtonState.Idle) ApplySprite(mState);
        }
    }

    /// <summary>Clickable: the component is enabled and its collider (if any) is enabled. Setting it
    /// turns the collider on or off and shows the disabled state.</summary>
    public bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider c = GetComponent<Collider>();
            return c == null || c.enabled;
        }
        set
        {
            if (isEnabled == value) return;
            Collider c = GetComponent<Collider>();
            if (c != null) c.enabled = value;
            else enabled = value;
            SetState(value ? UIButtonState.Idle : UIButtonState.Disabled, false);
        }
    }

    public void SetState(UIButtonState s, bool instant)
    {
        if (!mDefaultColorSet) { Color read = defaultColor; }
        mState = s;
        ApplyColor(s);
        ApplySprite(s);
    }

    void ApplyColor(UIButtonState s)
    {
        UIWidget w = target.GetComponent<UIWidget>();
        if (w == null) return;
        switch (s)
        {
            case UIButtonState.Hover: w.color = hover; break;
            case UIButtonState.Pressed: w.color = pressed; break;
            case UIButtonState.Disabled: w.color = disabledColor; break;
            default: w.color = mDefaultColor; break;
        }
    }

    void ApplySprite(UIButtonState s)
    {
        UISprite sp = target.GetComponent<UISprite>();
        if (sp == null) return;
        string name = null;
        switch (s)
        {
            case UIButtonState.Hover: name = hoverSprite; break;
            case UIButtonState.Pressed: name = pressedSprite; break;
            case UIButtonState.Disabled: name = disabledSprite; break;
        }
        if (string.IsNullOrEmpty(name)) name = mNormalSprite;
        if (!string.IsNullOrEmpty(name)) sp.spriteName = name;
    }

    void Awake()
    {
        // Remember the target's idle colour and sprite before any state changes them.
        Color c = defaultColor;
        string sprite = normalSprite;
    }

    void OnEnable()
    {
        SetState(isEnabled ? (mIsOver ? UIButtonState.Hover : UIButtonState.Idle) : UIButtonState.Disabled, true);
    }

    void OnDisable()
    {
        mIsOver = false;
        ApplyColor(UIButtonState.Idle);
    }

    void OnHover(bool isOver)
    {
        if (!isEnabled) return;
        mIsOver = isOver;
        SetState(isOver ? UIButtonState.Hover : UIButtonState.Idle, false);
    }

    void OnPress(bool isPressed)
    {
        if (!isEnabled) return;
        if (isPressed) SetState(UIButtonState.Pressed, false);
        else SetState(UICamera.currentTouch != null && UICamera.currentTouch.current == gameObject && mIsOver
            ? UIButtonState.Hover : UIButtonState.Idle, false);
    }

    void OnDragOut() { if (isEnabled) SetState(UIButtonState.Idle, false); }

    /// <summary>Runs the onClick delegates (with UIButton.current set) when the button is enabled.</summary>
    public virtual void OnClick()
    {
        if (!isEnabled) return;
        UIButton was = current;
        current = this;
        try { EventDelegate.Execute(onClick); }
        finally { current = was; }
    }
}
