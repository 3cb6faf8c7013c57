/*
 * Turns mouse or touch input into paint stroke events or two-finger zoom/pan events, raised
 * through UnityEvents from Update. A first press opens a short wait. If a second press begins
 * during it, the gesture becomes zoom/pan. Otherwise paint start fires when the delay runs out,
 * when the finger jumps far in one frame, or when the press ends, and later frames fire paint
 * move. Private fields hold the single gesture in progress, and ResetInput clears them after every
 * paint end or zoom/pan end. In the editor and standalone builds the mouse stands in for touches,
 * with an optional mirrored right button acting as a second finger.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using System.Collections;


namespace MiniGames.ArtStudio
{
    /// <summary>
    /// Carries the tracked finger and its points to paint listeners. While the second-touch wait is
    /// open, positions grows by one point per frame. After paint start it is cleared each frame, so
    /// it then holds only the newest point.
    /// </summary>
    [Serializable]
    public class PaintInputInfo
    {
        /// <summary>
        /// Holds a Touch.fingerId, a negative mouse id set by ArtCanvasInput, or -1 when nothing is
        /// tracked.
        /// </summary>
        public int touchId;
        public List<Vector2> positions;
        /// <summary>
        /// The newest point from the frame before, so the newest position minus lastPosition is one
        /// frame's movement.
        /// </summary>
        public Vector2 lastPosition;

        public PaintInputInfo()
        {
            touchId = -1;
            positions = new List<Vector2>();
        }

        /// <summary>
        /// Gives one frame's movement of the tracked finger, or 0 when no touch is set or no point
        /// was recorded yet. ArtCanvasInput uses it to end the second-touch wait early.
        /// </summary>
        public float DistanceToLastPosition()
        {
            float distance = 0;

            if (touchId != -1 && positions.Count > 0)
            {
                distance = Vector2.Distance(positions[positions.Count - 1], lastPosition);
            }

            return distance;
        }
    }

    /// <summary>
    /// Two fingers for zoom/pan. Slot 1 is taken over from the paint touch and slot 2 is the press
    /// that began during the wait. Each finger keeps its current, previous-frame and gesture-start
    /// position, so listeners can work out per-frame or total change.
    /// </summary>
    [Serializable]
    public class ZoomPanInputInfo
    {
        public int touchId1;
        public int touchId2;
        public Vector2 position1;
        public Vector2 position2;
        public Vector2 lastPosition1;
        public Vector2 lastPosition2;
        public Vector2 startPosition1;
        public Vector2 startPosition2;

        public ZoomPanInputInfo()
        {
            touchId1 = touchId2 = -1;
            position1 = position2 = Vector2.zero;
            lastPosition1 = lastPosition2 = Vector2.zero;
        }

        /// <summary>
        /// Midpoint of the two current fingers. Comparing it with LastPanPos gives this frame's
        /// pan, and comparing it with StartPanPos gives the pan since the gesture began.
        /// </summary>
        public Vector2 PanPos
        {
            get { return Vector2.Lerp(position1, position2, 0.5f); }
        }

        public Vector2 LastPanPos
        {
            get { return Vector2.Lerp(lastPosition1, lastPosition2, 0.5f); }
        }

        public Vector2 StartPanPos
        {
            get { return Vector2.Lerp(startPosition1, startPosition2, 0.5f); }
        }

        /// <summary>
        /// Spread between the two current fingers. Together with LastTouchDistance it gives the
        /// change in spread over one frame.
        /// </summary>
        public float TouchDistance
        {
            get { return Vector2.Distance(position1, position2); }
        }

        public float LastTouchDistance
        {
            get { return Vector2.Distance(lastPosition1, lastPosition2); }
        }
    }

    /// <summary>
    /// A concrete serializable subclass is needed because Unity's Inspector cannot show a generic
    /// UnityEvent directly.
    /// </summary>
    [Serializable]
    public class PaintEvent : UnityEvent<PaintInputInfo>
    {
    }

    [Serializable]
    public class ZoomPanEvent : UnityEvent<ZoomPanInputInfo>
    {
    }

    /// <summary>
    /// Relies on CorePlatformUtils to choose the mouse path in the editor and standalone builds and
    /// the touch path everywhere else.
    /// </summary>
    public class ArtCanvasInput : MonoBehaviour
    {
        /// <summary>
        /// Seconds the first press must be held before a large one-frame move may end the wait
        /// early.
        /// </summary>
        public float minSecondTouchDelay = 0.15f;
        /// <summary>
        /// Seconds after which the wait for a second finger ends and painting starts whatever the
        /// movement.
        /// </summary>
        public float maxSecondTouchDelay = 0.33f;
        public float maxSecondTouchMovement = 0.1f; // Interpreted as a fraction of the screenspace height

        [Header("Events")]
        public PaintEvent onPaintStart;
        public PaintEvent onPaintMove;
        public PaintEvent onPaintEnd;
        public ZoomPanEvent onZoomPan;
        public ZoomPanEvent onZoomPanEnd;

        /// <summary>
        /// When set, the right mouse button acts as an extra finger whose x is mirrored across the
        /// screen centre, so two mouse buttons can fake a pinch. Start keeps this setting only in
        /// the editor.
        /// </summary>
        [Header("Debuging")]
        public bool simulateRightMouse_MirroredOnCanvas;

        /// <summary>
        /// With maxSecondTouchMovement 0.1 on a 1080-pixel-high screen, this is 108 pixels,
        /// compared against one frame's movement.
        /// </summary>
        private float maxScreenSpaceDistance { get { return Screen.height * maxSecondTouchMovement; } }
        private PaintInputInfo _currentPaintInput;
        private ZoomPanInputInfo _currentZoomPanInput;
        /// <summary>
        /// Id of the first finger being tracked, or NoTouchId when idle. UpdatePaintInput branches
        /// on it.
        /// </summary>
        private int _currentTouchId;
        /// <summary>
        /// Seconds spent waiting for a second touch. It only advances in frames where the input is
        /// not over UI.
        /// </summary>
        private float _secondTouchTimer;
        /// <summary>
        /// True from the first press until paint start or zoom/pan. While it is true, no paint move
        /// is sent and points keep piling up in the paint info.
        /// </summary>
        private bool _allowSecondTouch;
        /// <summary>
        /// Routes Update to zoom/pan polling. TriggerZoomPan sets it and ResetInput clears it.
        /// </summary>
        private bool _isZoomPan;

        // Constants
        private const int NoTouchId = -1;
        /// <summary>
        /// Mouse buttons get their own ids, distinct from NoTouchId, so the same id fields can hold
        /// either mouse or finger sources.
        /// </summary>
        private const int MouseTouchId_Left = -2;
        private const int MouseTouchId_Right = -3;

        /// <summary>
        /// Outside the editor the mirrored button is switched off. Standalone builds then have only
        /// the left mouse button, which FindSecondTouchInput cannot take as a second finger, so
        /// mouse input there can only paint.
        /// </summary>
        void Start()
        {
            if (!CorePlatformUtils.IsEditor)
            {
                simulateRightMouse_MirroredOnCanvas = false;
            }

            ResetInput();
        }

        /// <summary>
        /// New info objects are created instead of being cleared, so objects already handed to
        /// listeners keep their last values.
        /// </summary>
        public void ResetInput()
        {
            _currentPaintInput = new PaintInputInfo();
            _currentZoomPanInput = new ZoomPanInputInfo();
            _currentTouchId = NoTouchId;
            _secondTouchTimer = 0;
            _allowSecondTouch = false;
            _isZoomPan = false;
        }

        /// <summary>
        /// Only one mode is polled per frame, so while zoom/pan runs no paint events can fire.
        /// </summary>
        void Update()
        {
            if (_isZoomPan)
            {
                UpdateZoomPanInput();
            }
            else
            {
                UpdatePaintInput();
            }
        }

        /// <summary>
        /// Drives the paint side as a small state machine. When idle it looks for a new press.
        /// While a press is held it either waits for a second finger or sends moves. When the press
        /// is gone it sends the end.
        /// </summary>
        private void UpdatePaintInput()
        {
            if (_currentTouchId == NoTouchId)
            {
                // A new press is only accepted when the input is not over UI. The wait opens at
                // once, and a second finger that began in the same frame switches straight to
                // zoom/pan.
                if (!UIUtils.InputOverUI && FindNewTouchInput())
                {
                    _allowSecondTouch = true;
                    _secondTouchTimer = 0;

                    if (!UIUtils.InputOverUI && FindSecondTouchInput())
                    {
                        TriggerZoomPan();
                    }
                }
            }
            else
            {
                // FindCurrentTouchInput records this frame's point even when the input is over UI.
                // Over UI nothing is sent and the timer stands still, but the press stays tracked.
                if (FindCurrentTouchInput())
                {
                    if (!UIUtils.InputOverUI)
                    {
                        if (_allowSecondTouch)
                        {
                            // Check if we have a new touch input
                            if (FindSecondTouchInput())
                            {
                                // Trigger zoom/pan
                                TriggerZoomPan();
                            }
                            else
                            {
                                // Check whether we have a timeout
                                bool triggerPaintStart = false;
                                // Time accumulates only in frames spent inside this branch.
                                _secondTouchTimer += Time.deltaTime;

                                // For example, with the defaults: after 0.15 s, a 120-pixel jump
                                // in one frame against a 108-pixel limit starts painting early. At
                                // 0.33 s painting starts anyway.
                                if (_secondTouchTimer >= maxSecondTouchDelay)
                                {
                                    triggerPaintStart = true;
                                }
                                else if (_secondTouchTimer >= minSecondTouchDelay && _currentPaintInput.DistanceToLastPosition() >= maxScreenSpaceDistance)
                                {
                                    triggerPaintStart = true;
                                }

                                if (triggerPaintStart)
                                {
                                    // onPaintStart receives every point gathered during the wait,
                                    // since positions was not cleared meanwhile.
                                    TriggerPaintStart();
                                }
                            }
                        }
                        else
                        {
                            // After paint start, each frame with the press held sends one move
                            // whose positions list holds just the newest point.
                            TriggerPaintMove();
                        }
                    }
                }
                else
                {
                    // A tap lifted before the wait ended still gets a paint start, so listeners
                    // see start before end.
                    if (_allowSecondTouch)
                    {
                        TriggerPaintStart();
                    }

                    // Until the coroutine runs, the touch id stays set for the rest of this frame.
                    // ResetInput then clears it before the next Update.
                    StartCoroutine(TriggerPaintEndAtEndOfFrame());
                }
            }
        }

        /// <summary>
        /// Fires onZoomPan every frame while both fingers remain. As soon as either lifts, the end
        /// event fires and all state resets. Because FindNewTouchInput needs a fresh press, a
        /// finger still resting on the screen does not start painting.
        /// </summary>
        void UpdateZoomPanInput()
        {
            if (FindZoomPanInput())
            {
                TriggerZoomPan();
            }
            else
            {
                TriggerZoomPanEnd();
            }
        }

        /// <summary>
        /// Ends the wait so that later frames send moves. Clearing _isZoomPan keeps Update on the
        /// paint path.
        /// </summary>
        private void TriggerPaintStart()
        {
            _allowSecondTouch = false;
            _isZoomPan = false;

            if (onPaintStart != null)
            {
                onPaintStart.Invoke(_currentPaintInput);
            }
        }

        private void TriggerPaintMove()
        {
            if (onPaintMove != null)
            {
                onPaintMove.Invoke(_currentPaintInput);
            }
        }

        /// <summary>
        /// ResetInput runs after the listeners so they still see the final points.
        /// </summary>
        private void TriggerPaintEnd()
        {
            if (onPaintEnd != null)
            {
                onPaintEnd.Invoke(_currentPaintInput);
            }

            ResetInput();
        }

        /// <summary>
        /// Called both when the gesture starts and on each later frame of it. Setting _isZoomPan
        /// switches Update to UpdateZoomPanInput from the next frame.
        /// </summary>
        private void TriggerZoomPan()
        {
            _isZoomPan = true;

            if (onZoomPan != null)
            {
                onZoomPan.Invoke(_currentZoomPanInput);
            }
        }

        private void TriggerZoomPanEnd()
        {
            if (onZoomPanEnd != null)
            {
                onZoomPanEnd.Invoke(_currentZoomPanInput);
            }

            ResetInput();
        }

        // The paint is ended at the end of the frame, so the input stays active for the rest of this frame
        private IEnumerator TriggerPaintEndAtEndOfFrame()
        {
            yield return new WaitForEndOfFrame();
            TriggerPaintEnd();
        }

        /// <summary>
        /// Starts tracking a press that began this frame: the left button, else the mirrored right
        /// button, or else the first touch in the Began phase. positions and lastPosition get the
        /// same point, so the first movement reads 0.
        /// </summary>
        private bool FindNewTouchInput()
        {
            bool touchFound = false;

            if (CorePlatformUtils.IsEditor || CorePlatformUtils.IsStandalone)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    _currentTouchId = MouseTouchId_Left;
                    _currentPaintInput.touchId = _currentTouchId;
                    _currentPaintInput.positions.Clear();
                    _currentPaintInput.positions.Add(Input.mousePosition);
                    _currentPaintInput.lastPosition = Input.mousePosition;
                    touchFound = true;
                }
                else if (simulateRightMouse_MirroredOnCanvas && Input.GetMouseButtonDown(1))
                {
                    _currentTouchId = MouseTouchId_Right;
                    _currentPaintInput.touchId = _currentTouchId;
                    Vector2 mirroredPos = Input.mousePosition;
                    float halfScreenWidth = Screen.width * 0.5f;
                    // This works out to x' = width - x. On a 1920-wide screen, x 1500 becomes 420.
                    mirroredPos.x = halfScreenWidth - (mirroredPos.x - halfScreenWidth);
                    _currentPaintInput.positions.Clear();
                    _currentPaintInput.positions.Add(mirroredPos);
                    _currentPaintInput.lastPosition = mirroredPos;
                    touchFound = true;
                }
            }
            else
            {
                // Only the first Began touch is taken. Others that began in the same frame are
                // left for FindSecondTouchInput, which runs right after.
                for (int touchIndex = 0; touchIndex < Input.touchCount; touchIndex++)
                {
                    Touch touch = Input.touches[touchIndex];
                    if (touch.phase == TouchPhase.Began)
                    {
                        _currentTouchId = touch.fingerId;
                        _currentPaintInput.touchId = touch.fingerId;
                        _currentPaintInput.positions.Clear();
                        _currentPaintInput.positions.Add(touch.position);
                        _currentPaintInput.lastPosition = touch.position;
                        touchFound = true;

                        break;
                    }
                }
            }

            return touchFound;
        }

        /// <summary>
        /// Returns false once the tracked button is released or the finger leaves the Moved and
        /// Stationary phases. UpdatePaintInput treats that as the end of the paint.
        /// </summary>
        private bool FindCurrentTouchInput()
        {
            bool touchFound = false;

            if (CorePlatformUtils.IsEditor || CorePlatformUtils.IsStandalone)
            {
                bool stillDrawing = (_currentTouchId == MouseTouchId_Left && Input.GetMouseButton(0));
                bool stillDrawingRight = simulateRightMouse_MirroredOnCanvas && (_currentTouchId == MouseTouchId_Right) && Input.GetMouseButton(1);

                if (stillDrawing || stillDrawingRight)
                {
                    // Before the new point is added, the previous newest point becomes
                    // lastPosition, which gives DistanceToLastPosition exactly one frame's
                    // movement.
                    if (_currentPaintInput.positions.Count > 0)
                    {
                        // Cache new position
                        _currentPaintInput.lastPosition = _currentPaintInput.positions[_currentPaintInput.positions.Count - 1];
                    }
                    else
                    {
                        _currentPaintInput.lastPosition = Input.mousePosition;
                    }

                    // The list is trimmed only after paint start, so during the wait every frame's
                    // point is kept.
                    if (!_allowSecondTouch)
                    {
                        _currentPaintInput.positions.Clear();
                    }

                    _currentPaintInput.positions.Add(Input.mousePosition);
                    touchFound = true;
                }
            }
            else
            {
                for (int touchIndex = 0; touchIndex < Input.touchCount; touchIndex++)
                {
                    Touch touch = Input.touches[touchIndex];
                    if (_currentTouchId == touch.fingerId)
                    {
                        // Ended and Canceled phases fall through, so the method returns false and
                        // the paint ends.
                        if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                        {
                            if (_currentPaintInput.positions.Count > 0)
                            {
                                // Cache new position
                                _currentPaintInput.lastPosition = _currentPaintInput.positions[_currentPaintInput.positions.Count - 1];
                            }
                            else
                            {
                                _currentPaintInput.lastPosition = touch.position;
                            }

                            if (!_allowSecondTouch)
                            {
                                _currentPaintInput.positions.Clear();
                            }

                            _currentPaintInput.positions.Add(touch.position);
                            touchFound = true;

                            break;
                        }
                    }
                }
            }

            return touchFound;
        }

        /// <summary>
        /// Detects another press starting while a first one is tracked and fills the second slot
        /// with it. It then copies the first finger's newest paint point into the first slot.
        /// Current, last and start positions get the same value for both fingers, so the first
        /// zoom/pan event shows no change.
        /// </summary>
        private bool FindSecondTouchInput()
        {
            bool touchFound = false;

            if (_currentTouchId == NoTouchId)
            {
                return touchFound;
            }

            if (CorePlatformUtils.IsEditor || CorePlatformUtils.IsStandalone)
            {
                // A mouse button can be the second finger only if it is not the button already
                // painting.
                if (_currentTouchId != MouseTouchId_Left && Input.GetMouseButtonDown(0))
                {
                    _currentZoomPanInput.touchId2 = MouseTouchId_Left;
                    _currentZoomPanInput.position2 = Input.mousePosition;
                    _currentZoomPanInput.lastPosition2 = Input.mousePosition;
                    _currentZoomPanInput.startPosition2 = Input.mousePosition;
                    touchFound = true;
                }
                else if (simulateRightMouse_MirroredOnCanvas && _currentTouchId != MouseTouchId_Right && Input.GetMouseButtonDown(1))
                {
                    _currentZoomPanInput.touchId2 = MouseTouchId_Right;
                    Vector2 mirroredPos = Input.mousePosition;
                    float halfScreenWidth = Screen.width * 0.5f;
                    mirroredPos.x = halfScreenWidth - (mirroredPos.x - halfScreenWidth);
                    _currentZoomPanInput.position2 = mirroredPos;
                    _currentZoomPanInput.lastPosition2 = mirroredPos;
                    _currentZoomPanInput.startPosition2 = mirroredPos;
                    touchFound = true;
                }
            }
            else
            {
                for (int touchIndex = 0; touchIndex < Input.touchCount; touchIndex++)
                {
                    Touch touch = Input.touches[touchIndex];
                    // The loop does not stop at a match, so when several new touches begin in one
                    // frame, the last one in the list is kept.
                    if (_currentTouchId != touch.fingerId && touch.phase == TouchPhase.Began)
                    {
                        _currentZoomPanInput.touchId2 = touch.fingerId;
                        _currentZoomPanInput.position2 = touch.position;
                        _currentZoomPanInput.lastPosition2 = touch.position;
                        _currentZoomPanInput.startPosition2 = touch.position;
                        touchFound = true;
                    }
                }
            }

            if (touchFound)
            {
                _currentZoomPanInput.touchId1 = _currentTouchId;
                // The paint list has at least one point here, because each path that sets a touch
                // id also adds a point.
                _currentZoomPanInput.position1 = _currentPaintInput.positions[_currentPaintInput.positions.Count - 1];
                _currentZoomPanInput.lastPosition1 = _currentZoomPanInput.position1;
                _currentZoomPanInput.startPosition1 = _currentZoomPanInput.position1;
            }

            return touchFound;
        }

        /// <summary>
        /// Shifts current to last and reads new positions for both fingers. A finger that is not
        /// found keeps its old values. The result is true only while both are still down.
        /// </summary>
        private bool FindZoomPanInput()
        {
            bool touch1Found = false, touch2Found = false;

            if (CorePlatformUtils.IsEditor || CorePlatformUtils.IsStandalone)
            {
                Vector2 pos1 = Vector2.zero;
                // Both slots are filled from mouse paths in the editor and standalone builds, so
                // here each id is a mouse id.
                if (_currentZoomPanInput.touchId1 == MouseTouchId_Left && Input.GetMouseButton(0))
                {
                    pos1 = Input.mousePosition;
                    touch1Found = true;
                }
                else if (simulateRightMouse_MirroredOnCanvas && _currentZoomPanInput.touchId1 == MouseTouchId_Right && Input.GetMouseButton(1))
                {
                    pos1 = Input.mousePosition;
                    float halfScreenWidth = Screen.width * 0.5f;
                    pos1.x = halfScreenWidth - (pos1.x - halfScreenWidth);
                    touch1Found = true;
                }

                if (touch1Found)
                {
                    _currentZoomPanInput.lastPosition1 = _currentZoomPanInput.position1;
                    _currentZoomPanInput.position1 = pos1;
                }

                Vector2 pos2 = Vector2.zero;
                if (_currentZoomPanInput.touchId2 == MouseTouchId_Left && Input.GetMouseButton(0))
                {
                    pos2 = Input.mousePosition;
                    touch2Found = true;
                }
                else if (simulateRightMouse_MirroredOnCanvas && _currentZoomPanInput.touchId2 == MouseTouchId_Right && Input.GetMouseButton(1))
                {
                    pos2 = Input.mousePosition;
                    float halfScreenWidth = Screen.width * 0.5f;
                    pos2.x = halfScreenWidth - (pos2.x - halfScreenWidth);
                    touch2Found = true;
                }

                if (touch2Found)
                {
                    _currentZoomPanInput.lastPosition2 = _currentZoomPanInput.position2;
                    _currentZoomPanInput.position2 = pos2;
                }
            }
            else
            {
                for (int touchIndex = 0; touchIndex < Input.touchCount; touchIndex++)
                {
                    Touch touch = Input.touches[touchIndex];

                    // The found flags keep each slot from being updated twice in one frame.
                    if (!touch1Found && _currentZoomPanInput.touchId1 == touch.fingerId)
                    {
                        if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                        {
                            _currentZoomPanInput.lastPosition1 = _currentZoomPanInput.position1;
                            _currentZoomPanInput.position1 = touch.position;
                            touch1Found = true;
                        }
                    }

                    if (!touch2Found && _currentZoomPanInput.touchId2 == touch.fingerId)
                    {
                        if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                        {
                            _currentZoomPanInput.lastPosition2 = _currentZoomPanInput.position2;
                            _currentZoomPanInput.position2 = touch.position;
                            touch2Found = true;
                        }
                    }
                }
            }

            // Lifting either finger is enough to end the gesture.
            return touch1Found && touch2Found;
        }
    }
}
