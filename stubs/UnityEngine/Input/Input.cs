// Stand-in for the game engine's input API (not the engine): no device; the start or a test feeds touches, mouse, keys and axes.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public Touch(int fingerId, Vector2 position, TouchPhase phase) : this() { this.fingerId = fingerId; this.position = position; this.phase = phase; tapCount = 1; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly List<Touch> touchList = new List<Touch>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static readonly HashSet<string> buttonsHeld = new HashSet<string>(), buttonsDown = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        static bool hooked;

        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }
        public static string inputString { get; set; } = "";

        public static int touchCount => touchList.Count;
        public static Touch[] touches => touchList.ToArray();
        public static Touch GetTouch(int index) => touchList[index];

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>
        /// A button name that was never pressed gives false here, while Unity throws an
        /// ArgumentException for a button that is not set up in its input settings.
        /// </summary>
        public static bool GetButtonDown(string name) => buttonsDown.Contains(name);
        /// <summary>
        /// An axis name that was never set gives 0 here, while Unity throws an ArgumentException
        /// for an axis that is not set up in its input settings. The stored value also comes back
        /// exactly as set, without the smoothing Unity applies to keyboard axes.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;
        /// <summary>
        /// Only the sign of the stored value comes back, so 0.3 gives 1 and -0.01 gives -1, while
        /// Unity's raw value for an analog stick keeps its size. An unknown name gives 0 here
        /// instead of Unity's ArgumentException.
        /// </summary>
        public static float GetAxisRaw(string name) => axes.TryGetValue(name, out float v) ? (v > 0f ? 1f : v < 0f ? -1f : 0f) : 0f;
        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && mouseHeld[button];
        public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && mouseDown[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && mouseUp[button];

        // ---- feeding API (start / tests); key/button/mouse "down" and "up" last one frame: they are cleared after the next frame's LateUpdate ----
        static void Hook()
        {
            if (hooked) return;
            hooked = true;
            Player.OnFrame += EndFrame;
        }
        public static void SetTouches(params Touch[] t) { Hook(); touchList.Clear(); if (t != null) touchList.AddRange(t); }
        // The left button is a finger on the touch screen as well (touch 0), as a phone reports a finger both ways.
        public static void SetMouse(Vector3 position) { if (mouseHeld[0]) Finger(position, TouchPhase.Moved); mousePosition = position; }
        public static void SetMouse(Vector3 position, int button, bool pressed)
        {
            Hook();
            if (button == 0 && (pressed || mouseHeld[0])) Finger(position, !pressed ? TouchPhase.Ended : mouseHeld[0] ? TouchPhase.Moved : TouchPhase.Began);
            mousePosition = position;
            if (pressed && !mouseHeld[button]) mouseDown[button] = true;
            if (!pressed && mouseHeld[button]) mouseUp[button] = true;
            mouseHeld[button] = pressed;
        }
        static void Finger(Vector3 position, TouchPhase phase)
        {
            touchList.RemoveAll(t => t.fingerId == 0);
            touchList.Add(new Touch(0, position, phase) { deltaPosition = phase == TouchPhase.Began ? Vector2.zero : (Vector2)(position - mousePosition) });
        }
        public static void PressKey(KeyCode key) { Hook(); if (held.Add(key)) down.Add(key); }
        public static void ReleaseKey(KeyCode key) => held.Remove(key);
        public static void TapKey(KeyCode key) { PressKey(key); pendingRelease.Add(key); }
        static readonly List<KeyCode> pendingRelease = new List<KeyCode>();
        public static void PressButton(string name) { Hook(); if (buttonsHeld.Add(name)) buttonsDown.Add(name); }
        public static void ReleaseButton(string name) => buttonsHeld.Remove(name);
        public static void SetAxis(string name, float value) { axes[name] = value; }
        public static void Reset()
        {
            touchList.Clear(); held.Clear(); down.Clear(); axes.Clear(); pendingRelease.Clear();
            buttonsHeld.Clear(); buttonsDown.Clear();
            for (int i = 0; i < 3; i++) mouseHeld[i] = mouseDown[i] = mouseUp[i] = false;
            inputString = ""; acceleration = Vector3.zero;
        }

        static void EndFrame()
        {
            down.Clear(); buttonsDown.Clear(); inputString = "";
            for (int i = 0; i < 3; i++) mouseDown[i] = mouseUp[i] = false;
            foreach (var k in pendingRelease) held.Remove(k);
            pendingRelease.Clear();
            for (int i = touchList.Count - 1; i >= 0; i--)
            {
                Touch t = touchList[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) { touchList.RemoveAt(i); continue; }
                t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero;
                touchList[i] = t;
            }
        }
    }

    public class TouchScreenKeyboard
    {
        /// <summary>
        /// This is always false here, while Unity reports whether the on-screen keyboard is
        /// showing.
        /// </summary>
        public static bool visible => false;
        public bool active { get; set; }
    }

    public static class Handheld
    {
        /// <summary>
        /// This does nothing here, while Unity vibrates a handheld device that supports it.
        /// </summary>
        public static void Vibrate() { }
        /// <summary>
        /// This plays nothing and always returns false here.
        /// </summary>
        public static bool PlayFullScreenMovie(string path) => false;
    }
}
