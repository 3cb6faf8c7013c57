// Stand-in for the outside UI widget library's UIAnchor, UIStretch and UIJoystick (not the library
// itself): keeping an object at a side of the camera view (or a container widget), stretching a
// widget to it, and a drag-driven joystick position.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

    public Camera uiCamera;
    public GameObject container;
    public Side side = Side.Center;
    public bool runOnlyOnce = true;
    public Vector2 relativeOffset = Vector2.zero;
    public Vector2 pixelOffset = Vector2.zero;

    bool mStarted;

    internal static Vector2 SideFraction(Side s)
    {
        float x = 0.5f, y = 0.5f;
        if (s == Side.BottomLeft || s == Side.Left || s == Side.TopLeft) x = 0f;
        else if (s == Side.BottomRight || s == Side.Right || s == Side.TopRight) x = 1f;
        if (s == Side.BottomLeft || s == Side.Bottom || s == Side.BottomRight) y = 0f;
        else if (s == Side.TopLeft || s == Side.Top || s == Side.TopRight) y = 1f;
        return new Vector2(x, y);
    }

    void Start()
    {
        if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        mStarted = true;
        Update();
    }

    void OnEnable() { if (mStarted) Update(); }

    /// <summary>Places the object at the side of the container widget or of the camera's view, plus the offsets.</summary>
    void Update()
    {
        if (!mStarted) return;
        Vector2 f = SideFraction(side) + relativeOffset;
        Vector3 world;
        UIWidget w = container != null ? container.GetComponent<UIWidget>() : null;
        if (w != null)
        {
            Vector3[] c = w.worldCorners;
            // On this path only the widget's corners and relativeOffset place the object, and
            // pixelOffset is left out. The library's UIAnchor adds pixelOffset both when it
            // anchors to a container and when it anchors to the camera.
            world = new Vector3(Mathf.LerpUnclamped(c[0].x, c[2].x, f.x), Mathf.LerpUnclamped(c[0].y, c[2].y, f.y), transform.position.z);
        }
        else if (uiCamera != null)
        {
            Rect r = uiCamera.pixelRect;
            Vector3 screen = new Vector3(r.x + r.width * f.x + pixelOffset.x, r.y + r.height * f.y + pixelOffset.y, uiCamera.WorldToScreenPoint(transform.position).z);
            world = uiCamera.ScreenToWorldPoint(screen);
        }
        else return;
        if (transform.position != world) transform.position = world;
        if (runOnlyOnce && Application.isPlaying) enabled = false;
    }
}

public class UIStretch : MonoBehaviour
{
    public enum Style { None, Horizontal, Vertical, Both, BasedOnHeight, FillKeepingRatio, FitInternalKeepingRatio }

    public Camera uiCamera;
    public GameObject container;
    public Style style = Style.None;
    public bool runOnlyOnce = true;
    public Vector2 relativeSize = Vector2.one;
    public Vector2 borderPadding = Vector2.zero;

    UIWidget mWidget;
    bool mStarted;

    void Start()
    {
        mWidget = GetComponent<UIWidget>();
        if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        mStarted = true;
        Update();
    }

    /// <summary>Sizes the widget to the container widget or the screen (in UI units), by the style.</summary>
    void Update()
    {
        if (!mStarted || style == Style.None || mWidget == null) return;
        float w, h;
        UIWidget cw = container != null ? container.GetComponent<UIWidget>() : null;
        if (cw != null) { w = cw.width; h = cw.height; }
        else
        {
            float adjust = UIRoot.GetPixelSizeAdjustment(gameObject);
            Rect r = uiCamera != null ? uiCamera.pixelRect : new Rect(0f, 0f, Screen.width, Screen.height);
            w = r.width * adjust;
            h = r.height * adjust;
        }
        w = w * relativeSize.x - borderPadding.x * 2f;
        h = h * relativeSize.y - borderPadding.y * 2f;
        switch (style)
        {
            case Style.Horizontal: mWidget.width = Mathf.RoundToInt(w); break;
            case Style.Vertical: mWidget.height = Mathf.RoundToInt(h); break;
            case Style.Both: mWidget.SetDimensions(Mathf.RoundToInt(w), Mathf.RoundToInt(h)); break;
            case Style.BasedOnHeight: mWidget.SetDimensions(Mathf.RoundToInt(h * relativeSize.x / Mathf.Max(relativeSize.y, 0.0001f)), Mathf.RoundToInt(h)); break;
            case Style.FillKeepingRatio:
            case Style.FitInternalKeepingRatio:
                float ratio = mWidget.height > 0 ? (float)mWidget.width / mWidget.height : 1f;
                bool byWidth = (w / Mathf.Max(h, 0.0001f) > ratio) == (style == Style.FillKeepingRatio);
                if (byWidth) mWidget.SetDimensions(Mathf.RoundToInt(w), Mathf.RoundToInt(w / ratio));
                else mWidget.SetDimensions(Mathf.RoundToInt(h * ratio), Mathf.RoundToInt(h));
                break;
        }
        if (runOnlyOnce && Application.isPlaying) enabled = false;
    }
}

public class UIJoystick : MonoBehaviour
{
    /// <summary>Distance in UI units that gives full deflection.</summary>
    public float radius = 100f;
    /// <summary>The knob moved with the drag (optional).</summary>
    public Transform thumb;
    /// <summary>Deflection, each axis -1..1, zero when released.</summary>
    public Vector2 position;

    Vector2 mOffset;

    void OnPress(bool pressed)
    {
        if (pressed) return;
        mOffset = Vector2.zero;
        position = Vector2.zero;
        if (thumb != null) thumb.localPosition = Vector3.zero;
    }

    void OnDrag(Vector2 delta)
    {
        float scale = UIRoot.GetPixelSizeAdjustment(gameObject);
        mOffset += delta * scale;
        if (mOffset.magnitude > radius) mOffset = mOffset.normalized * radius;
        position = radius > 0f ? mOffset / radius : Vector2.zero;
        if (thumb != null) thumb.localPosition = new Vector3(mOffset.x, mOffset.y, 0f);
    }
}
