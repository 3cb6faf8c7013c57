// Stand-in for the game engine's player loop (not the engine): frames (each enabled camera's scripts hear OnPostRender once it is drawn; a left press, OnMouseDown on the collider under it; the pointer passing over colliders, OnMouseEnter/Over/Exit), fixed steps (with contact messages, Physics/Contacts.cs), Time, message dispatch, Invoke, destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        // Length of one frame in unscaled seconds; every Step advances time by exactly this much.
        public static float FrameTime = 1f / 60f;
        // Raised once per frame after LateUpdate (for animators, agents, tweens, UI ...).
        public static event Action OnFrame;
        public static Exception LastException;
        public static int ExceptionCount;
        public static bool InFrame { get; private set; }

        public static void Step()
        {
            InFrame = true;
            try
            {
                Time.Advance(FrameTime);
                Lifecycle.FlushDestroys();
                SceneManagement.SceneManager.ProcessPending();
                Lifecycle.RunDelayedDestroys();
                Lifecycle.RunStarts();
                for (int n = 0; Time.fixedDeltaTime > 1e-4f && Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + 1e-6; n++)
                {
                    if (n == 100) { Time.fixedTimeD = Time.timeD; break; }
                    Time.BeginFixed();
                    Lifecycle.Broadcast(Lifecycle.M.FixedUpdate);
                    Contacts.Step();
                    Coroutines.Run(Coroutines.Phase.Fixed);
                    Time.EndFixed();
                    Lifecycle.FlushDestroys();
                }
                Lifecycle.RunStarts();
                MouseEvents();
                Lifecycle.Broadcast(Lifecycle.M.Update);
                Invoker.Run();
                Coroutines.Run(Coroutines.Phase.Normal);
                Lifecycle.FlushDestroys();
                Lifecycle.Broadcast(Lifecycle.M.LateUpdate);
                if (OnFrame != null)
                    foreach (Action a in OnFrame.GetInvocationList())
                        try { a(); } catch (Exception e) { Report(e); }
                Lifecycle.PostRender();
                Lifecycle.FlushDestroys();
                Coroutines.Run(Coroutines.Phase.EndOfFrame);
                Lifecycle.FlushDestroys();
            }
            finally { InFrame = false; }
        }
        static GameObject hovered;
        // The collider under the pointer, as the main camera sees it: a left press sends it OnMouseDown; while a script that hears the
        // pointer pass over colliders is about, the collider the pointer comes onto hears OnMouseEnter, then OnMouseOver every frame it
        // stays under it, and the one it leaves OnMouseExit.
        static void MouseEvents()
        {
            // Only OnMouseDown, OnMouseEnter, OnMouseOver and OnMouseExit are sent here. Unity
            // also sends OnMouseUp, OnMouseDrag and OnMouseUpAsButton, which never come in this
            // stub.
            bool down = Input.GetMouseButtonDown(0), hover = Lifecycle.HearsPointer();
            if (!down && !hover && hovered == null) return;
            Camera cam = Camera.main;
            GameObject under = cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit hit) ? hit.collider.gameObject : null;
            if (down && under != null) under.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
            if (!hover) under = null;
            if (under != hovered)
            {
                if (hovered != null) hovered.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
                hovered = under;
                if (under != null) under.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
            }
            if (under != null) under.SendMessage("OnMouseOver", SendMessageOptions.DontRequireReceiver);
        }
        public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }
        public static bool RunUntil(Func<bool> cond, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++) { if (cond()) return true; Step(); }
            return cond();
        }
        public static void RunSeconds(float seconds) => Run(Mathf.CeilToInt(seconds / FrameTime));

        // Destroys every object and clears time, scenes, coroutines and invokes, and sets the gravity back to its default, so that a test starts clean.
        public static void Reset()
        {
            foreach (var t in Transform.roots.ToArray()) Lifecycle.DestroyNow(t.gameObjectRef);
            foreach (var go in GameObject.all.ToArray()) Lifecycle.DestroyNow(go);
            GameObject.all.Clear(); GameObject.deadCount = 0; Transform.roots.Clear();
            Lifecycle.Clear(); Coroutines.Clear(); Invoker.Clear();
            Time.Reset();
            SceneManagement.SceneManager.Reset();
            Resources.Clear();
            LastException = null; ExceptionCount = 0; hovered = null;
            Application.isQuitting = false;
            Physics.gravity = new Vector3(0f, -9.81f, 0f); Physics2D.gravity = new Vector2(0f, -9.81f);
        }

        internal static void QueueDestroy(Object o) => Lifecycle.destroyQueue.Add(o);
        internal static void DelayedDestroy(Object o, float at) => Lifecycle.delayed.Add((o, at));
        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException tie && tie.InnerException != null) e = tie.InnerException;
            LastException = e; ExceptionCount++;
            Debug.LogException(e);
        }
    }

    public static class Time
    {
        internal static double timeD, unscaledD, fixedTimeD, levelLoadD;
        static float dt, udt, savedDt;
        static bool inFixed;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        /// <summary>
        /// This value is stored but never read, so every frame still advances by Player.FrameTime.
        /// In Unity, a nonzero value makes game time step by 1/captureFramerate each frame.
        /// </summary>
        public static int captureFramerate { get; set; }
        public static int frameCount { get; private set; }
        public static int renderedFrameCount => frameCount;
        public static float time => inFixed ? (float)fixedTimeD : (float)timeD;
        public static float deltaTime => dt;
        public static float unscaledTime => (float)unscaledD;
        public static float unscaledDeltaTime => udt;
        /// <summary>
        /// This is simulated unscaled time that moves only when Player.Step runs. In Unity it is
        /// wall-clock time since startup and keeps running through slow frames.
        /// </summary>
        public static float realtimeSinceStartup => (float)unscaledD;
        public static double realtimeSinceStartupAsDouble => unscaledD;
        public static double timeAsDouble => timeD;
        public static float fixedTime => (float)fixedTimeD;
        /// <summary>
        /// This returns the scaled fixed time, the same as fixedTime. In Unity, timeScale does not
        /// affect it.
        /// </summary>
        public static float fixedUnscaledTime => (float)fixedTimeD;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        /// <summary>
        /// This returns the raw deltaTime with no smoothing. Unity averages it over recent frames.
        /// </summary>
        public static float smoothDeltaTime => dt;
        public static float timeSinceLevelLoad => (float)(timeD - levelLoadD);
        public static bool inFixedTimeStep => inFixed;

        internal static void Advance(float frame)
        {
            frameCount++;
            udt = frame; unscaledD += frame;
            dt = Math.Min(frame, maximumDeltaTime) * timeScale;
            timeD += dt;
        }
        internal static void BeginFixed() { fixedTimeD += fixedDeltaTime; savedDt = dt; dt = fixedDeltaTime * (timeScale > 0 ? 1 : 0); inFixed = true; }
        internal static void EndFixed() { dt = savedDt; inFixed = false; }
        internal static void Reset()
        {
            timeD = unscaledD = fixedTimeD = levelLoadD = 0; dt = udt = 0; frameCount = 0; inFixed = false;
            timeScale = 1f; fixedDeltaTime = 0.02f;
        }
    }

    internal static class Lifecycle
    {
        internal enum M { Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnApplicationPause, OnApplicationFocus, OnPostRender, Count }
        static readonly Dictionary<Type, MethodInfo[]> tables = new Dictionary<Type, MethodInfo[]>();
        static readonly List<Component> live = new List<Component>();
        static readonly List<Component> pendingStart = new List<Component>();
        static readonly List<ScriptableObject> assets = new List<ScriptableObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<(Object obj, float at)> delayed = new List<(Object, float)>();

        internal static MethodInfo[] Table(Type t)
        {
            if (tables.TryGetValue(t, out var tab)) return tab;
            tab = new MethodInfo[(int)M.Count];
            for (int i = 0; i < tab.Length; i++)
            {
                string n = ((M)i).ToString();
                int argc = i == (int)M.OnApplicationPause || i == (int)M.OnApplicationFocus ? 1 : 0;
                tab[i] = Messages.FindMethod(t, n, argc, stopAtEngine: true);
            }
            tables[t] = tab;
            return tab;
        }
        static bool HasAny(MethodInfo[] tab) { foreach (var m in tab) if (m != null) return true; return false; }

        internal static object Call(Component c, M m, object arg = null)
        {
            var mi = Table(c.GetType())[(int)m];
            if (mi == null) return null;
            try { return mi.Invoke(c, m == M.OnApplicationPause || m == M.OnApplicationFocus ? (mi.GetParameters().Length == 0 ? null : new[] { arg }) : null); }
            catch (Exception e) { Player.Report(e); return null; }
        }

        static bool IsOn(Component c) => !(c is Behaviour b) || b.enabledFlag;

        // Scripts that hear the pointer pass over colliders.
        static readonly List<Component> pointerListeners = new List<Component>();
        static bool HearsPointerMessages(Type t) => Messages.FindMethod(t, "OnMouseEnter", 0, true) != null || Messages.FindMethod(t, "OnMouseOver", 0, true) != null || Messages.FindMethod(t, "OnMouseExit", 0, true) != null;
        internal static bool HearsPointer()
        {
            if (pointerListeners.Count == 0) return false;
            pointerListeners.RemoveAll(c => c.destroyed);
            return pointerListeners.Count > 0;
        }

        internal static void Added(Component c)
        {
            if (HasAny(Table(c.GetType()))) live.Add(c);
            if (c is MonoBehaviour && HearsPointerMessages(c.GetType())) pointerListeners.Add(c);
            Contacts.Added(c);
            if (!c.gameObjectRef.activeInHierarchy) return;
            Awake(c);
            if (IsOn(c) && !c.destroyed && c.gameObjectRef.activeInHierarchy) Enable(c);
        }
        static void Awake(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            Call(c, M.Awake);
        }
        internal static void Enable(Component c)
        {
            if (c.enabledCalled || c.destroyed) return;
            c.enabledCalled = true;
            if (!c.started && !c.pendingStart) { c.pendingStart = true; pendingStart.Add(c); }
            Call(c, M.OnEnable);
        }
        internal static void Disable(Component c)
        {
            if (!c.enabledCalled) return;
            c.enabledCalled = false;
            Call(c, M.OnDisable);
        }

        static void Subtree(GameObject go, List<GameObject> into, bool skipInactive)
        {
            into.Add(go);
            foreach (var ch in go.transformRef.children)
                if (!skipInactive || ch.gameObjectRef.activeSelfFlag) Subtree(ch.gameObjectRef, into, skipInactive);
        }
        internal static void HierarchyActivation(GameObject go, bool active)
        {
            var gos = new List<GameObject>();
            Subtree(go, gos, true);
            foreach (var g in gos)
                foreach (var c in g.components.ToArray())
                {
                    if (c.destroyed || g.activeInHierarchy != active) continue;
                    if (active) { Awake(c); if (IsOn(c) && g.activeInHierarchy) Enable(c); }
                    else { Disable(c); if (c is MonoBehaviour mb) Coroutines.StopAll(mb); }
                }
        }
        internal static void ParentChanged(Transform t)
        {
            foreach (var c in t.gameObjectRef.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) Messages.SendOne(c, "OnTransformParentChanged");
        }

        internal static void RunStarts()
        {
            if (pendingStart.Count == 0) return;
            var list = pendingStart.ToArray();
            pendingStart.Clear();
            foreach (var c in list) c.pendingStart = false;
            foreach (var c in list)
            {
                if (c.started || c.destroyed || !c.enabledCalled) continue;
                c.started = true;
                var r = Call(c, M.Start);
                if (r is IEnumerator e && c is MonoBehaviour mb && !mb.destroyed) Coroutines.Start(mb, e, "Start");
            }
        }
        static int deadLive;
        static Component[] Live()
        {
            if (deadLive > 64 && deadLive > live.Count / 4) { live.RemoveAll(c => c.destroyed); deadLive = 0; }
            return live.ToArray();
        }
        static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();
        // A script's DefaultExecutionOrder (0 without one).
        static int Order(Component c)
        {
            int o;
            if (!orders.TryGetValue(c.GetType(), out o))
                orders[c.GetType()] = o = c.GetType().GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
            return o;
        }
        // Scripts with a lower DefaultExecutionOrder run first; the others in the order they came.
        internal static void Broadcast(M m)
        {
            Component[] all = Live();
            if (Array.Exists(all, c => Order(c) != 0)) all = all.OrderBy(Order).ToArray();
            foreach (var c in all)
                if (c.started && c.enabledCalled && !c.destroyed && Table(c.GetType())[(int)m] != null) Call(c, m);
        }
        // The frame is drawn: the scripts on each enabled camera's object hear OnPostRender.
        internal static void PostRender()
        {
            foreach (var c in Live())
                if (c.started && c.enabledCalled && !c.destroyed && Table(c.GetType())[(int)M.OnPostRender] != null && c.GetComponent<Camera>() is Camera cam && cam.isActiveAndEnabled) Call(c, M.OnPostRender);
        }
        internal static void BroadcastAll(M m, object arg)
        {
            foreach (var c in Live()) if (!c.destroyed && c.gameObjectRef.activeInHierarchy) Call(c, m, arg);
        }

        internal static void RunDelayedDestroys()
        {
            if (delayed.Count == 0) return;
            foreach (var d in delayed.ToArray())
                if (d.at <= Time.time) { delayed.Remove(d); Object.Destroy(d.obj); }
        }
        internal static void FlushDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                var list = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            obj.destroyQueued = true;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    var act = new List<GameObject>();
                    Subtree(go, act, true);
                    foreach (var g in act) foreach (var c in g.components.ToArray()) Disable(c);
                }
                var gos = new List<GameObject>();
                Subtree(go, gos, false);
                // children are destroyed before their parent (the transform, a parent's first
                // component, takes its children with it); every part hears OnDestroy while the
                // whole object is still there, and only then are they gone
                gos.Reverse();
                foreach (var g in gos) foreach (var c in g.components.ToArray()) CallOnDestroy(c);
                foreach (var g in gos)
                {
                    foreach (var c in g.components.ToArray()) Dispose(c);
                    g.destroyed = true;
                    GameObject.deadCount++;
                }
                var t = go.transformRef;
                (t.parentRef != null ? t.parentRef.children : Transform.roots).Remove(t);
                t.parentRef = null;
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the Transform component of " + c.name + " is not allowed; destroy the GameObject instead."); obj.destroyQueued = false; return; }
                Disable(c);
                Dispose(c);
                c.gameObjectRef?.components.Remove(c);
            }
            else
            {
                if (obj is ScriptableObject so)
                {
                    Messages.SendOne(so, "OnDisable");
                    Messages.SendOne(so, "OnDestroy");
                    assets.Remove(so);
                }
                obj.destroyed = true;
            }
        }
        static void CallOnDestroy(Component c)
        {
            if (c.destroyed || c.destroyCalled) return;
            c.destroyCalled = true;
            if (c.awoken) Call(c, M.OnDestroy);
        }
        static void Dispose(Component c)
        {
            if (c.destroyed) return;
            CallOnDestroy(c);
            c.destroyed = true;
            deadLive++;
            if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); Invoker.Cancel(mb, null); }
        }

        internal static void RegisterAsset(ScriptableObject so) => assets.Add(so);
        internal static IEnumerable<Object> Assets(Type t) => assets.Where(a => !a.destroyed && t.IsInstanceOfType(a)).ToArray();
        internal static void Clear()
        {
            foreach (var a in assets.ToArray()) a.destroyed = true;
            assets.Clear(); live.Clear(); pointerListeners.Clear(); Contacts.Clear(); deadLive = 0; pendingStart.Clear(); destroyQueue.Clear(); delayed.Clear();
        }
    }

    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static bool IsEngineBase(Type t) => t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(ScriptableObject) || t == typeof(object);

        // argc: 0 = no parameters, 1 = one parameter, -1 = either (prefers none).
        internal static MethodInfo FindMethod(Type type, string name, int argc, bool stopAtEngine = false)
        {
            var key = (type, name, argc + (stopAtEngine ? 10 : 0));
            if (cache.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && !(stopAtEngine && IsEngineBase(t)); t = t.BaseType)
            {
                MethodInfo best = null;
                foreach (var m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (argc == n) { best = m; break; }
                    if (argc == -1 && n <= 1 && (best == null || n == 0)) best = m;
                    if (argc == 1 && n == 0 && best == null) best = m;
                }
                if (best != null) { found = best; break; }
            }
            cache[key] = found;
            return found;
        }

        internal static bool SendOne(object target, string name, object value = null, bool hasValue = false)
        {
            var m = FindMethod(target.GetType(), name, hasValue ? 1 : -1);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                if (value == null && ps[0].ParameterType.IsValueType) value = Activator.CreateInstance(ps[0].ParameterType);
                args = new[] { value };
            }
            try { m.Invoke(target, args); } catch (Exception e) { Player.Report(e); }
            return true;
        }
        internal static void Call(object target, string name) => SendOne(target, name);

        internal static bool Send(GameObject go, string name, object value)
        {
            bool any = false;
            if (!go.activeInHierarchy) return false;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) any |= SendOne(c, name, value, value != null);
            return any;
        }
    }

    internal static class Invoker
    {
        class Entry { public MonoBehaviour owner; public string name; public double at; public float rate; }
        static readonly List<Entry> entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string name, float delay, float rate)
        {
            if (Messages.FindMethod(owner.GetType(), name, 0) == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called."); return; }
            entries.Add(new Entry { owner = owner, name = name, at = Time.timeD + Math.Max(0f, delay), rate = rate });
        }
        internal static void Cancel(MonoBehaviour owner, string name) => entries.RemoveAll(e => e.owner == (object)owner && (name == null || e.name == name));
        internal static bool IsInvoking(MonoBehaviour owner, string name) => entries.Any(e => e.owner == (object)owner && (name == null || e.name == name));
        internal static void Clear() => entries.Clear();
        internal static void Run()
        {
            foreach (var e in entries.ToArray())
            {
                if (!entries.Contains(e) || e.at > Time.timeD + 1e-6) continue;
                if (e.owner.destroyed) { entries.Remove(e); continue; }
                if (e.rate > 0f) e.at += e.rate; else entries.Remove(e);
                Messages.SendOne(e.owner, e.name);
            }
        }
    }
}
