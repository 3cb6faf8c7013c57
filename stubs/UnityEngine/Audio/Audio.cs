// Stand-in for the game engine's audio API (not the engine): sources keep their settings and play/stop state in game time; nothing is heard.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>
    /// Audio sources only track state and produce no sound. Update advances the play position and
    /// any one-shot time by unscaled frame time times the absolute pitch. Mixers keep parameters,
    /// groups and snapshots in dictionaries, creating groups and snapshots on first lookup.
    /// </summary>
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum AudioSourceCurveType { CustomRolloff, SpatialBlend, ReverbZoneMix, Spread }
    public enum AudioVelocityUpdateMode { Auto, Fixed, Dynamic }
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;
        public bool LoadAudioData() { loadState = AudioDataLoadState.Loaded; return true; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = Math.Max(1, channels), frequency = frequency };
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour
    {
        AnimationCurve[] curves = new AnimationCurve[4];
        bool playing, paused;
        float position, delay, oneShotLeft;

        public AudioClip clip { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public bool ignoreListenerPause { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
        public bool isPlaying => (playing && !paused) || oneShotLeft > 0f;
        public float time { get => position; set => position = Mathf.Max(0f, value); }

        public void Play() { if (!isActiveAndEnabled || clip == null) return; playing = true; paused = false; position = 0f; delay = 0f; }
        public void PlayDelayed(float seconds) { Play(); delay = Mathf.Max(0f, seconds); }
        public void PlayOneShot(AudioClip c) => PlayOneShot(c, 1f);
        /// <summary>
        /// volumeScale is ignored here, unlike Unity, which scales the shot's volume. Only the
        /// remaining time is tracked, which is the clip length divided by the absolute pitch.
        /// </summary>
        public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null && isActiveAndEnabled) oneShotLeft = Mathf.Max(oneShotLeft, c.length / Mathf.Max(0.01f, Mathf.Abs(pitch))); }
        public void Stop() { playing = paused = false; position = 0f; oneShotLeft = 0f; }
        public void Pause() { if (playing) paused = true; }
        public void UnPause() { paused = false; }
        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) => curves[(int)type] = curve;
        public AnimationCurve GetCustomCurve(AudioSourceCurveType type) => curves[(int)type] ?? new AnimationCurve();

        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() { playing = paused = false; oneShotLeft = 0f; }
        void Update()
        {
            if (AudioListener.pause && !ignoreListenerPause) return;
            float dt = Time.unscaledDeltaTime * Mathf.Abs(pitch);
            if (oneShotLeft > 0f) oneShotLeft = Mathf.Max(0f, oneShotLeft - dt);
            if (!playing || paused) return;
            if (delay > 0f) { delay -= Time.unscaledDeltaTime; return; }
            position += dt;
            float len = clip != null ? clip.length : 0f;
            if (position < len) return;
            if (loop && len > 0f) position %= len;
            else { playing = false; position = 0f; }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        readonly Dictionary<string, AudioMixerGroup> groups = new Dictionary<string, AudioMixerGroup>();
        readonly Dictionary<string, AudioMixerSnapshot> snapshots = new Dictionary<string, AudioMixerSnapshot>();
        AudioMixerGroup output;
        public AudioMixerSnapshot currentSnapshot { get; internal set; }
        public AudioMixerGroup outputAudioMixerGroup { get => output ?? (output = Group("Master")); set => output = value; }

        AudioMixerGroup Group(string n)
        {
            if (!groups.TryGetValue(n, out var g)) groups[n] = g = new AudioMixerGroup { name = n, audioMixer = this };
            return g;
        }
        /// <summary>
        /// Always returns true here, unlike Unity, which returns false when the name is not an
        /// exposed parameter.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            string n = string.IsNullOrEmpty(subPath) ? "Master" : subPath.Substring(subPath.LastIndexOf('/') + 1);
            return new[] { Group(n) };
        }
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            if (!snapshots.TryGetValue(name, out var s)) snapshots[name] = s = new AudioMixerSnapshot { name = name, audioMixer = this };
            return s;
        }
        /// <summary>
        /// Switches at once to the snapshot with the highest weight and ignores timeToReach, unlike
        /// Unity, which blends the snapshots over that time.
        /// </summary>
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            int best = 0;
            for (int i = 1; i < snapshots.Length; i++) if (weights[i] > weights[best]) best = i;
            if (snapshots.Length > 0) currentSnapshot = snapshots[best];
        }
    }

    public class AudioMixerGroup : Object
    {
        AudioMixer mixer;
        public AudioMixer audioMixer { get => mixer ?? (mixer = new AudioMixer { name = "AudioMixer" }); internal set => mixer = value; }
    }

    public class AudioMixerSnapshot : Object
    {
        AudioMixer mixer;
        public AudioMixer audioMixer { get => mixer ?? (mixer = new AudioMixer { name = "AudioMixer" }); internal set => mixer = value; }
        public void TransitionTo(float timeToReach) { if (audioMixer != null) audioMixer.currentSnapshot = this; }
    }
}
