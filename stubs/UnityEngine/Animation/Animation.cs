// Stand-in for the game engine's legacy Animation component and clips (not the engine): clips play for their length in game time,
// transform curves are applied and animation events are sent; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    [Serializable]
    public sealed class AnimationEvent
    {
        public string functionName = "";
        public string stringParameter = "";
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
        public float time;
        public AnimationEvent() { }
    }

    public sealed class AnimationClip : Object
    {
        [Serializable]
        internal sealed class Binding { public string path, property; public Type type; public AnimationCurve curve; }

        List<Binding> bindings = new List<Binding>();
        List<AnimationEvent> eventList = new List<AnimationEvent>();
        float explicitLength = -1f;

        public AnimationClip() { }
        public float length
        {
            get
            {
                if (explicitLength >= 0f) return explicitLength;
                float l = 0f;
                foreach (var b in bindings) if (b.curve != null && b.curve.length > 0) l = Mathf.Max(l, b.curve[b.curve.length - 1].time);
                return l;
            }
        }
        // For the start and tests: give a clip that comes from no asset its length.
        public void SetLength(float seconds) => explicitLength = seconds;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        public AnimationEvent[] events { get => eventList.ToArray(); set { eventList = new List<AnimationEvent>(value ?? new AnimationEvent[0]); } }
        public void AddEvent(AnimationEvent evt) { eventList.Add(evt); eventList.Sort((a, b) => a.time.CompareTo(b.time)); }
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            bindings.RemoveAll(b => b.path == relativePath && b.type == type && b.property == propertyName);
            if (curve != null) bindings.Add(new Binding { path = relativePath, type = type, property = propertyName, curve = curve });
        }

        // Writes the clip's transform curves at `time` onto the hierarchy under `root`.
        public void SampleAnimation(GameObject root, float time)
        {
            // Only Transform curves on localPosition, localScale or local Euler angles are
            // written; the engine also applies curves bound to other components and properties.
            foreach (var b in bindings)
            {
                if (b.type != typeof(Transform) || b.curve == null) continue;
                Transform t = string.IsNullOrEmpty(b.path) ? root.transform : root.transform.Find(b.path);
                if (t == null) continue;
                float v = b.curve.Evaluate(time);
                int dot = b.property.LastIndexOf('.');
                if (dot < 0) continue;
                string prop = b.property.Substring(0, dot), axis = b.property.Substring(dot + 1);
                if (prop == "localPosition" || prop == "m_LocalPosition") t.localPosition = Set(t.localPosition, axis, v);
                else if (prop == "localScale" || prop == "m_LocalScale") t.localScale = Set(t.localScale, axis, v);
                else if (prop == "localEulerAnglesRaw" || prop == "localEulerAngles") t.localEulerAngles = Set(t.localEulerAngles, axis, v);
            }
        }
        static Vector3 Set(Vector3 p, string axis, float v)
        {
            if (axis == "x") p.x = v; else if (axis == "y") p.y = v; else if (axis == "z") p.z = v;
            return p;
        }
    }

    [Serializable]
    public sealed class AnimationState
    {
        internal Animation owner;
        internal bool playing;
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public bool enabled { get => playing; set { playing = value; } }
        public float weight { get; set; } = 1f;
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> states = new List<AnimationState>();
        List<string> queue = new List<string>();
        AnimationClip defaultClip;

        public AnimationClip clip { get => defaultClip; set { defaultClip = value; if (value != null && GetState(value.name) == null) AddClip(value, value.name); } }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool isPlaying { get { foreach (var s in states) if (s.playing) return true; return false; } }
        public AnimationState this[string name] => GetState(name);
        public IEnumerator GetEnumerator() => states.ToArray().GetEnumerator();

        AnimationState GetState(string name) { foreach (var s in states) if (s.name == name) return s; return null; }

        public void AddClip(AnimationClip clip, string newName) => AddClip(clip, newName, int.MinValue, int.MaxValue);
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame) => AddClip(clip, newName, firstFrame, lastFrame, false);
        /// <summary>
        /// The frame range and addLoopFrame are ignored and the whole clip is used, unlike the
        /// engine, which builds a new clip from just those frames.
        /// </summary>
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame)
        {
            if (clip == null) return;
            var s = GetState(newName);
            if (s == null) states.Add(s = new AnimationState { owner = this, name = newName });
            s.clip = clip; s.wrapMode = clip.wrapMode;
        }
        public void RemoveClip(string clipName) => states.RemoveAll(s => s.name == clipName);
        public void RemoveClip(AnimationClip clip) => states.RemoveAll(s => s.clip == clip);
        public AnimationClip GetClip(string name) => GetState(name)?.clip;
        public bool IsPlaying(string name) { var s = GetState(name); return s != null && s.playing; }

        public bool Play() => Play(PlayMode.StopSameLayer);
        public bool Play(PlayMode mode) => defaultClip != null && Play(defaultClip.name, mode);
        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);
        public bool Play(string animation, PlayMode mode)
        {
            var s = GetState(animation);
            if (s == null) { Debug.Log("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            foreach (var o in states) if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) { o.playing = false; o.time = 0f; }
            if (!s.playing) s.time = 0f;
            s.playing = true;
            queue.Clear();
            if (s.time == 0f) s.clip.SampleAnimation(gameObject, 0f);
            return true;
        }
        /// <summary>
        /// Switches to the clip at once with no blending and no use of weight, unlike the engine,
        /// which fades the clips' weights over fadeLength.
        /// </summary>
        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);
        public void CrossFade(string animation, float fadeLength, PlayMode mode) => Play(animation, mode);
        public AnimationState PlayQueued(string animation) => PlayQueued(animation, QueueMode.CompleteOthers);
        public AnimationState PlayQueued(string animation, QueueMode queueMode) => PlayQueued(animation, queueMode, PlayMode.StopSameLayer);
        public AnimationState PlayQueued(string animation, QueueMode queueMode, PlayMode mode)
        {
            var s = GetState(animation);
            if (s == null) return null;
            if (queueMode == QueueMode.PlayNow || !isPlaying) Play(animation, mode); else queue.Add(animation);
            return s;
        }
        public AnimationState CrossFadeQueued(string animation) => PlayQueued(animation);
        public AnimationState CrossFadeQueued(string animation, float fadeLength) => PlayQueued(animation);
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) => PlayQueued(animation, queue);
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode) => PlayQueued(animation, queue, mode);
        public void Stop() { foreach (var s in states) { s.playing = false; s.time = 0f; } queue.Clear(); }
        public void Stop(string name) { var s = GetState(name); if (s != null) { s.playing = false; s.time = 0f; } }
        public void Rewind() { foreach (var s in states) s.time = 0f; }
        public void Rewind(string name) { var s = GetState(name); if (s != null) s.time = 0f; }
        public void Sample() { foreach (var s in states) if (s.playing) s.clip.SampleAnimation(gameObject, s.time); }

        void OnEnable() { if (playAutomatically && defaultClip != null) Play(); }
        void OnDisable() { foreach (var s in states) s.playing = false; }
        void Update()
        {
            float dt = Time.deltaTime;
            bool finished = false;
            foreach (var s in states.ToArray())
            {
                if (!s.playing || s.clip == null) continue;
                float before = s.time, len = s.length;
                s.time += dt * s.speed;
                WrapMode wm = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
                // PingPong is handled like Loop and restarts from the start, unlike the engine,
                // where the clip plays backward on every other pass.
                bool loops = wm == WrapMode.Loop || wm == WrapMode.PingPong;
                Fire(s, before, len > 0f && loops ? Mathf.Min(s.time, len) : s.time);
                if (s.time < len || !s.playing) { s.clip.SampleAnimation(gameObject, s.time); continue; }
                if (loops && len > 0f) { s.time %= len; Fire(s, -1f, s.time); s.clip.SampleAnimation(gameObject, s.time); }
                else if (wm == WrapMode.ClampForever) s.clip.SampleAnimation(gameObject, len);
                else { s.clip.SampleAnimation(gameObject, len); s.playing = false; s.time = 0f; finished = true; }
            }
            if (finished && !isPlaying && queue.Count > 0) { string next = queue[0]; queue.RemoveAt(0); var rest = new List<string>(queue); Play(next); queue.AddRange(rest); }
        }
        void Fire(AnimationState s, float from, float to)
        {
            foreach (var e in s.clip.events)
                if (e.time > from && e.time <= to)
                {
                    // One argument is picked by which field is set, in the order string, object,
                    // nonzero float, nonzero int, unlike the engine, which passes the parameter
                    // whose type the receiving method takes.
                    object arg = !string.IsNullOrEmpty(e.stringParameter) ? e.stringParameter
                        : e.objectReferenceParameter != null ? e.objectReferenceParameter
                        : e.floatParameter != 0f ? e.floatParameter : e.intParameter != 0 ? (object)e.intParameter : null;
                    if (arg == null) gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
                    else gameObject.SendMessage(e.functionName, arg, SendMessageOptions.DontRequireReceiver);
                }
        }
    }
}
