// Stand-in for the game engine's Animator and controllers (not the engine): parameters and the last played state per layer are
// remembered and the state's time advances in game time, sending the events of the state's clip as it passes them; a controller's trigger (or the
// trigger of the controller an override wraps) may lead to a state (SetTriggerState), there is no other state machine and nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public class RuntimeAnimatorController : Object
    {
        internal AnimationClip[] clips = new AnimationClip[0];
        public virtual AnimationClip[] animationClips => (AnimationClip[])clips.Clone();
        // For the start and tests: the clips this controller stands for.
        public void SetClips(params AnimationClip[] value) => clips = value ?? new AnimationClip[0];
        // For the start: the state a trigger leads to (the controller's transitions on a trigger).
        internal readonly Dictionary<string, string> triggerStates = new Dictionary<string, string>();
        public void SetTriggerState(string trigger, string state) => triggerStates[trigger] = state;
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();
        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public override AnimationClip[] animationClips
        {
            get
            {
                var src = runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : new AnimationClip[0];
                for (int i = 0; i < src.Length; i++) if (src[i] != null && overrides.TryGetValue(src[i].name, out var o) && o != null) src[i] = o;
                return src;
            }
        }
        public AnimationClip this[string name]
        {
            get => overrides.TryGetValue(name, out var c) ? c : null;
            set => overrides[name] = value;
        }
        public AnimationClip this[AnimationClip clip]
        {
            get => clip != null ? this[clip.name] : null;
            set { if (clip != null) this[clip.name] = value; }
        }
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; } = "";
        public AnimatorControllerParameterType type { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal float elapsed, stateLength, stateSpeed;
        internal bool looping;
        public bool IsName(string name) => name == stateName || name == "Base Layer." + stateName || (name != null && stateName != null && name.EndsWith("." + stateName));
        public int fullPathHash => Animator.StringToHash("Base Layer." + stateName);
        public int shortNameHash => Animator.StringToHash(stateName ?? "");
        public int nameHash => fullPathHash;
        public float length => stateLength;
        public float normalizedTime => stateLength > 0f ? elapsed / stateLength : 0f;
        public float speed => stateSpeed;
        public bool loop => looping;
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip clipRef;
        internal float w;
        public AnimationClip clip => clipRef;
        public float weight => w;
    }

    /// <summary>
    /// These callbacks are never called in this stub, unlike the engine, which calls them as states
    /// are entered, updated and left.
    /// </summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        [Serializable]
        struct Param { public AnimatorControllerParameterType type; public float value; }
        [Serializable]
        struct LayerState { public string state; public float time, fade, weight; }

        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();
        Dictionary<string, Param> values = new Dictionary<string, Param>();
        List<LayerState> layers = new List<LayerState> { new LayerState { state = "", weight = 1f } };
        List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool logWarnings { get; set; } = true;
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public int layerCount => layers.Count;

        // Deterministic hash of a name (CRC-32), remembered so that calls by hash find the name again.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (char ch in name ?? "")
            {
                crc ^= (byte)ch;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            int h = (int)(crc ^ 0xFFFFFFFFu);
            lock (hashNames) hashNames[h] = name ?? "";
            return h;
        }
        static string NameOf(int hash) { lock (hashNames) return hashNames.TryGetValue(hash, out var n) ? n : "#" + hash; }

        // The parameters this animator has been given (there is no controller asset to list them from).
        public AnimatorControllerParameter[] parameters
        {
            get
            {
                var list = new List<AnimatorControllerParameter>();
                foreach (var kv in values)
                    list.Add(new AnimatorControllerParameter { name = kv.Key, type = kv.Value.type });
                return list.ToArray();
            }
        }

        void Set(string name, AnimatorControllerParameterType type, float v) => values[name] = new Param { type = type, value = v };
        float Get(string name) => values.TryGetValue(name, out var p) ? p.value : 0f;

        public void SetTrigger(string name)
        {
            // The trigger stays at 1 until ResetTrigger is called, unlike the engine, where a
            // transition that fires on a trigger also resets it.
            Set(name, AnimatorControllerParameterType.Trigger, 1f);
            string state = null;
            for (var c = runtimeAnimatorController; c != null && state == null; c = (c as AnimatorOverrideController)?.runtimeAnimatorController)
                c.triggerStates.TryGetValue(name, out state);
            if (state != null) Enter(state, 0, 0f, 0f);
        }
        public void SetTrigger(int id) => SetTrigger(NameOf(id));
        public void ResetTrigger(string name) => Set(name, AnimatorControllerParameterType.Trigger, 0f);
        public void ResetTrigger(int id) => ResetTrigger(NameOf(id));
        public void SetBool(string name, bool value) => Set(name, AnimatorControllerParameterType.Bool, value ? 1f : 0f);
        public void SetBool(int id, bool value) => SetBool(NameOf(id), value);
        public bool GetBool(string name) => Get(name) != 0f;
        public bool GetBool(int id) => GetBool(NameOf(id));
        public void SetFloat(string name, float value) => Set(name, AnimatorControllerParameterType.Float, value);
        public void SetFloat(int id, float value) => SetFloat(NameOf(id), value);
        /// <summary>
        /// dampTime and deltaTime are ignored and the value is set at once, unlike the engine,
        /// which moves the parameter toward the value over dampTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public void SetFloat(int id, float value, float dampTime, float deltaTime) => SetFloat(NameOf(id), value);
        public float GetFloat(string name) => Get(name);
        public float GetFloat(int id) => GetFloat(NameOf(id));
        public void SetInteger(string name, int value) => Set(name, AnimatorControllerParameterType.Int, value);
        public void SetInteger(int id, int value) => SetInteger(NameOf(id), value);
        public int GetInteger(string name) => (int)Get(name);
        public int GetInteger(int id) => GetInteger(NameOf(id));

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) => Enter(stateName, layer, normalizedTime, 0f);
        public void Play(int stateNameHash) => Play(NameOf(stateNameHash));
        public void Play(int stateNameHash, int layer) => Play(NameOf(stateNameHash), layer);
        public void Play(int stateNameHash, int layer, float normalizedTime) => Play(NameOf(stateNameHash), layer, normalizedTime);
        public void CrossFade(string stateName, float normalizedTransitionDuration) => CrossFade(stateName, normalizedTransitionDuration, -1, float.NegativeInfinity);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => CrossFade(stateName, normalizedTransitionDuration, layer, float.NegativeInfinity);
        /// <summary>
        /// The state switches at once with no blending; fade only counts down, so that
        /// IsInTransition stays true until it runs out, unlike the engine, which blends the two
        /// states.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset)
            => Enter(stateName, layer, normalizedTimeOffset, normalizedTransitionDuration * LengthOf(Strip(stateName)));
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
            => CrossFade(NameOf(stateHashName), normalizedTransitionDuration, layer, normalizedTimeOffset);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) => CrossFadeInFixedTime(stateName, fixedTransitionDuration, -1, 0f);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer) => CrossFadeInFixedTime(stateName, fixedTransitionDuration, layer, 0f);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer, float fixedTimeOffset)
            => Enter(stateName, layer, fixedTimeOffset / Mathf.Max(1e-6f, LengthOf(Strip(stateName))), fixedTransitionDuration);
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
            => CrossFadeInFixedTime(NameOf(stateHashName), fixedTransitionDuration, layer, fixedTimeOffset);

        static string Strip(string stateName) { int dot = stateName == null ? -1 : stateName.LastIndexOf('.'); return dot >= 0 ? stateName.Substring(dot + 1) : stateName ?? ""; }
        void Enter(string stateName, int layer, float normalizedTime, float fade)
        {
            int i = layer < 0 ? 0 : layer;
            while (layers.Count <= i) layers.Add(new LayerState { state = "", weight = 0f });
            string n = Strip(stateName);
            LayerState l = layers[i];
            float len = LengthOf(n);
            if (float.IsNegativeInfinity(normalizedTime)) normalizedTime = l.state == n ? l.time / len : 0f;
            l.state = n; l.time = normalizedTime * len; l.fade = fade;
            layers[i] = l;
        }

        // A state's length is the length of the controller's clip of the same name (1 second when there is none).
        AnimationClip ClipOf(string state)
        {
            if (runtimeAnimatorController == null || string.IsNullOrEmpty(state)) return null;
            foreach (var c in runtimeAnimatorController.animationClips) if (c != null && c.name == state) return c;
            return null;
        }
        float LengthOf(string state) { var c = ClipOf(state); return c != null && c.length > 0f ? c.length : 1f; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            LayerState l = layers[Mathf.Clamp(layerIndex, 0, layers.Count - 1)];
            var c = ClipOf(l.state);
            return new AnimatorStateInfo { stateName = l.state, elapsed = l.time, stateLength = LengthOf(l.state), stateSpeed = speed, looping = c != null && (c.wrapMode == WrapMode.Loop || c.wrapMode == WrapMode.PingPong) };
        }
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            var c = ClipOf(layers[Mathf.Clamp(layerIndex, 0, layers.Count - 1)].state);
            return c == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clipRef = c, w = 1f } };
        }
        public bool IsInTransition(int layerIndex) => layerIndex >= 0 && layerIndex < layers.Count && layers[layerIndex].fade > 0f;
        public float GetLayerWeight(int layerIndex) => layerIndex < layers.Count ? layers[layerIndex].weight : 0f;
        public void SetLayerWeight(int layerIndex, float weight)
        {
            while (layers.Count <= layerIndex) layers.Add(new LayerState { state = "" });
            LayerState l = layers[layerIndex]; l.weight = weight; layers[layerIndex] = l;
        }

        // The controller's behaviours are not loaded from any asset: one instance per type is made on request.
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (var b in behaviours) if (b is T t && t != null) return t;
            if (typeof(T).IsAbstract) return null;
            var made = ScriptableObject.CreateInstance<T>();
            behaviours.Add(made);
            return made;
        }
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour { var b = GetBehaviour<T>(); return b != null ? new[] { b } : new T[0]; }

        public void Rebind() { values.Clear(); layers = new List<LayerState> { new LayerState { state = "", weight = 1f } }; }
        public void Update(float deltaTime)
        {
            for (int i = 0; i < layers.Count; i++)
            {
                LayerState l = layers[i];
                float step = deltaTime * speed;
                float before = l.time;
                l.time += step;
                if (l.fade > 0f) l.fade = Mathf.Max(0f, l.fade - Mathf.Abs(step));
                layers[i] = l;
                // Time is never wrapped, so a looping clip's events fire only on its first pass,
                // unlike the engine, which sends them again on every loop.
                var clip = ClipOf(l.state);
                if (clip != null)
                    foreach (var e in clip.events)
                        if (e.time > before && e.time <= l.time) gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
            }
        }
        void Update() { if (runtimeAnimatorController != null || layers[0].state != "") Update(updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime); }
        void OnDisable() { if (!keepAnimatorControllerStateOnDisable) { layers = new List<LayerState> { new LayerState { state = "", weight = 1f } }; } }
    }
}
