// Stand-in for the outside UI widget library's UICamera (not the library itself): the event
// source of the UI. It keeps the touch state, the hovered and selected objects, and sends
// OnPress/OnClick/OnDrag... messages to objects. With the engine stand-in's Input it follows the
// mouse and touches over colliders; the start and tests can also use Click/Press/Drag directly.
using System.Collections.Generic;
using UnityEngine;

// The UI takes the frame's presses before the game's scripts read the frame's input (the touch
// manager reads touches only once the UI's fall-through press has told it the world is touched).
[DefaultExecutionOrder(-100)]
public class UICamera : MonoBehaviour
{
    /// <summary>State of one pointer (the mouse or a finger).</summary>
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 lastPos;
        public Vector2 delta;
        public Vector2 totalDelta;
        public Camera pressedCam;
        public GameObject last;
        public GameObject current;
        public GameObject pressed;
        public GameObject dragged;
        public float pressTime;
        public float clickTime;
        public bool touchBegan = true;
        public bool pressStarted;
        public bool dragStarted;
        public bool isOverUI { get { return current != null && current != fallThrough; } }
    }

    public static List<UICamera> list = new List<UICamera>();
    public static UICamera current;
    public static Camera currentCamera;
    public static int currentTouchID = -100;
    public static MouseOrTouch currentTouch;
    public static GameObject fallThrough;
    public static Vector2 lastTouchPosition = Vector2.zero;
    public static bool isDragging;

    static GameObject mHover;
    static GameObject mSelected;
    static readonly Dictionary<int, MouseOrTouch> mTouches = new Dictionary<int, MouseOrTouch>();
    static Vector3 mLastMouse;

    public float mouseDragThreshold = 4f;
    public float mouseClickThreshold = 10f;
    public float touchDragThreshold = 40f;
    public float touchClickThreshold = 40f;
    public bool useMouse = true;
    public bool useTouch = true;
    public float rangeDistance = -1f;

    Camera mCam;

    public Camera cachedCamera
    {
        get
        {
            if (mCam == null) mCam = GetComponent<Camera>();
            return mCam;
        }
    }

    /// <summary>The object the pointer is over; changing it sends OnHover(false) and OnHover(true).</summary>
    public static GameObject hoveredObject
    {
        get { return mHover; }
        set
        {
            if (mHover == value) return;
            GameObject old = mHover;
            mHover = value;
            if (old != null) Notify(old, "OnHover", false);
            if (mHover != null) Notify(mHover, "OnHover", true);
        }
    }

    /// <summary>The selected object (an input field with focus ...); changing it sends OnSelect(false) and OnSelect(true).</summary>
    public static GameObject selectedObject
    {
        get { return mSelected; }
        set
        {
            if (mSelected == value) return;
            GameObject old = mSelected;
            mSelected = value;
            if (old != null) Notify(old, "OnSelect", false);
            if (mSelected != null) Notify(mSelected, "OnSelect", true);
        }
    }

    /// <summary>Number of pointers that are pressing.</summary>
    public static int touchCount
    {
        get
        {
            int n = 0;
            foreach (MouseOrTouch t in mTouches.Values) if (t.pressed != null || t.pressStarted) n++;
            return n;
        }
    }

    /// <summary>The first enabled UI camera.</summary>
    public static UICamera eventHandler
    {
        get
        {
            foreach (UICamera c in list) if (c != null && c.enabled && c.gameObject.activeInHierarchy) return c;
            return null;
        }
    }

    public static Camera mainCamera
    {
        get
        {
            UICamera h = eventHandler;
            return h != null ? h.cachedCamera : null;
        }
    }

    /// <summary>The state of a pointer, created on first use (the mouse is -1).</summary>
    public static MouseOrTouch GetTouch(int id)
    {
        MouseOrTouch t;
        if (!mTouches.TryGetValue(id, out t))
        {
            t = new MouseOrTouch();
            t.pressTime = Time.realtimeSinceStartup;
            mTouches[id] = t;
        }
        return t;
    }

    public static void RemoveTouch(int id) { mTouches.Remove(id); }

    /// <summary>The UI camera whose camera draws the given layer.</summary>
    public static UICamera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        foreach (UICamera c in list)
        {
            if (c == null) continue;
            Camera cam = c.cachedCamera;
            if (cam != null && (cam.cullingMask & mask) != 0) return c;
        }
        return null;
    }

    /// <summary>Sends a message to an active object (receivers are optional).</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy) return;
        if (obj == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
        else go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    public void ResetThresholds()
    {
        mouseDragThreshold = 4f;
        mouseClickThreshold = 10f;
        touchDragThreshold = 40f;
        touchClickThreshold = 40f;
    }

    void Awake() { if (!list.Contains(this)) list.Add(this); }

    void OnEnable()
    {
        if (!list.Contains(this)) list.Add(this);
        if (current == null) current = this;
    }

    void OnDisable()
    {
        list.Remove(this);
        if (current == this) current = list.Count > 0 ? list[0] : null;
    }

    void OnDestroy() { list.Remove(this); }

    // ---- simulated events (for the start and tests) ----

    static void Begin(GameObject go, int touchId, Vector2 pos)
    {
        current = eventHandler;
        currentCamera = current != null ? current.cachedCamera : null;
        currentTouchID = touchId;
        currentTouch = GetTouch(touchId);
        currentTouch.lastPos = currentTouch.pos;
        currentTouch.pos = pos;
        currentTouch.delta = pos - currentTouch.lastPos;
        currentTouch.current = go;
        lastTouchPosition = pos;
    }

    static Vector2 ScreenPosOf(GameObject go)
    {
        UICamera cam = go != null ? FindCameraForLayer(go.layer) : null;
        if (cam == null) cam = eventHandler;
        if (cam != null && cam.cachedCamera != null && go != null)
        {
            Vector3 p = cam.cachedCamera.WorldToScreenPoint(go.transform.position);
            return new Vector2(p.x, p.y);
        }
        return lastTouchPosition;
    }

    /// <summary>Presses (true) or releases (false) the pointer on an object, as a finger or the mouse would.
    /// A release over the pressed object that was not dragged also clicks it.</summary>
    public static void Press(GameObject go, bool pressed, int touchId = -1)
    {
        Begin(go, touchId, ScreenPosOf(go));
        MouseOrTouch t = currentTouch;
        if (pressed)
        {
            t.pressStarted = true;
            t.pressed = go;
            t.dragged = null;
            t.dragStarted = false;
            t.totalDelta = Vector2.zero;
            t.pressTime = Time.realtimeSinceStartup;
            t.pressedCam = currentCamera;
            hoveredObject = go;
            Notify(go, "OnPress", true);
            if (selectedObject != go) selectedObject = go;
        }
        else
        {
            GameObject was = t.pressed;
            bool dragged = t.dragStarted;
            if (was != null)
            {
                if (dragged)
                {
                    if (go != null && go != was) Notify(go, "OnDrop", was);
                    Notify(t.dragged != null ? t.dragged : was, "OnDragEnd", null);
                }
                Notify(was, "OnPress", false);
                if (!dragged && was == go)
                {
                    float now = Time.realtimeSinceStartup;
                    Notify(was, "OnClick", null);
                    if (now - t.clickTime < 0.25f) Notify(was, "OnDoubleClick", null);
                    t.clickTime = now;
                }
            }
            t.pressStarted = false;
            t.pressed = null;
            t.dragged = null;
            t.dragStarted = false;
            isDragging = false;
        }
    }

    /// <summary>Clicks an object: OnPress(true), OnPress(false), then OnClick, the way a tap does.
    /// Buttons run their onClick delegates, listeners their onClick, toggles flip.</summary>
    public static void Click(GameObject go)
    {
        if (go == null) return;
        Press(go, true);
        Press(go, false);
    }

    /// <summary>Drags a pressed-down object by a screen delta in a number of steps, then releases it over
    /// releaseOver (which then receives OnDrop).</summary>
    public static void Drag(GameObject go, Vector2 screenDelta, GameObject releaseOver = null, int steps = 1, int touchId = -1)
    {
        if (go == null) return;
        Press(go, true, touchId);
        MouseOrTouch t = currentTouch;
        if (steps < 1) steps = 1;
        Vector2 step = screenDelta / steps;
        Vector2 pos = t.pos;
        for (int i = 0; i < steps; i++)
        {
            pos += step;
            currentTouch = t;
            currentTouchID = touchId;
            t.lastPos = t.pos;
            t.pos = pos;
            t.delta = step;
            t.totalDelta += step;
            lastTouchPosition = pos;
            if (!t.dragStarted)
            {
                t.dragStarted = true;
                t.dragged = go;
                isDragging = true;
                Notify(go, "OnDragStart", null);
            }
            Notify(t.dragged, "OnDrag", step);
        }
        GameObject target = releaseOver != null ? releaseOver : go;
        currentTouch = t;
        t.current = target;
        hoveredObject = target;
        // Release keeps the screen position the drag ended at.
        GameObject was = t.pressed;
        if (was != null)
        {
            if (releaseOver != null && releaseOver != was) Notify(releaseOver, "OnDrop", was);
            Notify(t.dragged != null ? t.dragged : was, "OnDragEnd", null);
            Notify(was, "OnPress", false);
        }
        t.pressStarted = false;
        t.pressed = null;
        t.dragged = null;
        t.dragStarted = false;
        isDragging = false;
    }

    // ---- real input: mouse and touches of the engine stand-in's Input, hit through colliders ----

    void Update()
    {
        if (eventHandler != this) return;
        if (useTouch && Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                ProcessPointer(touch.fingerId, touch.position, touch.phase == TouchPhase.Began,
                    touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled, true);
            }
        }
        else if (useMouse)
        {
            bool down = Input.GetMouseButtonDown(0);
            bool up = Input.GetMouseButtonUp(0);
            bool held = Input.GetMouseButton(0);
            // The pointer moved with no button down: what it hovers over follows it.
            bool moved = Input.mousePosition != mLastMouse;
            mLastMouse = Input.mousePosition;
            if (down || up || held || moved || mTouches.ContainsKey(-1))
            {
                Vector3 mp = Input.mousePosition;
                ProcessPointer(-1, new Vector2(mp.x, mp.y), down, up, held);
            }
        }
    }

    /// <summary>The topmost object with a collider under a screen point, over all UI cameras.</summary>
    public static GameObject Raycast(Vector2 screenPos)
    {
        foreach (UICamera c in list)
        {
            if (c == null || !c.enabled) continue;
            Camera cam = c.cachedCamera;
            if (cam == null) continue;
            Ray ray = cam.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f));
            float dist = c.rangeDistance > 0f ? c.rangeDistance : cam.farClipPlane - cam.nearClipPlane;
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, dist, cam.cullingMask)) return hit.collider.gameObject;
        }
        return null;
    }

    void ProcessPointer(int id, Vector2 pos, bool pressedNow, bool releasedNow, bool held)
    {
        GameObject hit = Raycast(pos);
        if (hit == null) hit = fallThrough;
        MouseOrTouch t = GetTouch(id);
        current = this;
        currentCamera = cachedCamera;
        currentTouchID = id;
        currentTouch = t;
        t.lastPos = t.pos;
        t.pos = pos;
        t.delta = pressedNow ? Vector2.zero : pos - t.lastPos;
        t.last = t.current;
        t.current = hit;
        lastTouchPosition = pos;
        if (id == -1 && !held && !releasedNow) hoveredObject = hit;

        if (pressedNow)
        {
            t.pressStarted = true;
            t.pressed = hit;
            t.dragged = null;
            t.dragStarted = false;
            t.totalDelta = Vector2.zero;
            t.pressTime = Time.realtimeSinceStartup;
            t.pressedCam = currentCamera;
            hoveredObject = hit;
            if (hit != null) Notify(hit, "OnPress", true);
            selectedObject = hit;
        }
        else if (t.pressed != null && t.delta.sqrMagnitude > 0f)
        {
            t.totalDelta += t.delta;
            float threshold = id == -1 ? mouseDragThreshold : touchDragThreshold;
            if (!t.dragStarted && t.totalDelta.magnitude > threshold)
            {
                t.dragStarted = true;
                t.dragged = t.pressed;
                isDragging = true;
                Notify(t.dragged, "OnDragStart", null);
            }
            if (t.dragStarted) Notify(t.dragged, "OnDrag", t.delta);
        }

        if (releasedNow)
        {
            GameObject was = t.pressed;
            if (was != null)
            {
                if (t.dragStarted)
                {
                    if (hit != null && hit != was) Notify(hit, "OnDrop", was);
                    Notify(t.dragged, "OnDragEnd", null);
                }
                Notify(was, "OnPress", false);
                float clickThreshold = id == -1 ? mouseClickThreshold : touchClickThreshold;
                if (was == hit && (!t.dragStarted || t.totalDelta.magnitude < clickThreshold))
                {
                    Notify(was, "OnClick", null);
                    float now = Time.realtimeSinceStartup;
                    if (now - t.clickTime < 0.25f) Notify(was, "OnDoubleClick", null);
                    t.clickTime = now;
                }
            }
            t.pressStarted = false;
            t.pressed = null;
            t.dragged = null;
            t.dragStarted = false;
            isDragging = false;
            if (id != -1) mTouches.Remove(id);
        }
    }
}
