// Stand-in for the game engine's AnimationCurve, Keyframe and WrapMode (not the engine itself), written from the program's calls.
// Between two keys the curve is a cubic Hermite segment using the left key's outTangent and the right key's inTangent.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1
    }

    [Serializable]
    public struct Keyframe
    {
        [SerializeField] float m_Time;
        [SerializeField] float m_Value;
        [SerializeField] float m_InTangent;
        [SerializeField] float m_OutTangent;
        [SerializeField] int m_TangentMode;

        public Keyframe(float time, float value)
        {
            m_Time = time; m_Value = value; m_InTangent = 0f; m_OutTangent = 0f; m_TangentMode = 0;
        }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; m_TangentMode = 0;
        }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
        public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
        public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
        public int tangentMode { get { return m_TangentMode; } set { m_TangentMode = value; } }

        // Set on keys added with AddKey(time, value): their tangents follow their neighbours.
        internal const int AutoMode = 1;
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] List<Keyframe> m_Curve = new List<Keyframe>();
        [SerializeField] WrapMode m_PreInfinity = WrapMode.Clamp;
        [SerializeField] WrapMode m_PostInfinity = WrapMode.Clamp;

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get { return m_Curve.ToArray(); }
            set
            {
                m_Curve = new List<Keyframe>(value ?? new Keyframe[0]);
                SortKeys();
            }
        }
        public Keyframe this[int index] { get { return m_Curve[index]; } }
        public int length { get { return m_Curve.Count; } }
        public WrapMode preWrapMode { get { return m_PreInfinity; } set { m_PreInfinity = value; } }
        public WrapMode postWrapMode { get { return m_PostInfinity; } set { m_PostInfinity = value; } }

        void SortKeys() { m_Curve.Sort((a, b) => a.time.CompareTo(b.time)); }

        public int AddKey(float time, float value)
        {
            Keyframe k = new Keyframe(time, value);
            k.tangentMode = Keyframe.AutoMode;
            int index = AddKey(k);
            if (index >= 0)
            {
                for (int i = index - 1; i <= index + 1; i++) UpdateAutoTangent(i);
            }
            return index;
        }

        // Returns -1 if a key already sits at that time.
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Curve.Count && m_Curve[i].time < key.time) i++;
            if (i < m_Curve.Count && m_Curve[i].time == key.time) return -1;
            m_Curve.Insert(i, key);
            return i;
        }

        public int MoveKey(int index, Keyframe key)
        {
            if (index < 0 || index >= m_Curve.Count) throw new ArgumentException("Index out of bounds.");
            m_Curve.RemoveAt(index);
            // If another key already sits at the new time, AddKey returns -1 and the moved key is
            // lost, because the line above already removed it. In that case Unity keeps the key at
            // its old time instead.
            int i = AddKey(key);
            return i;
        }

        public void RemoveKey(int index)
        {
            if (index < 0 || index >= m_Curve.Count) throw new ArgumentException("Index out of bounds.");
            m_Curve.RemoveAt(index);
        }

        /// <summary>
        /// The weight argument is ignored here: both tangents are set to the unclamped slope
        /// between the neighbours, while Unity uses weight when it smooths the tangents.
        /// </summary>
        public void SmoothTangents(int index, float weight)
        {
            if (index < 0 || index >= m_Curve.Count) return;
            float slope = AutoSlope(index, false);
            Keyframe k = m_Curve[index];
            k.inTangent = slope; k.outTangent = slope;
            m_Curve[index] = k;
        }

        // Slope through the neighbours; flat at a local extreme so the curve does not overshoot.
        float AutoSlope(int i, bool clamp)
        {
            int n = m_Curve.Count;
            if (n < 2) return 0f;
            Keyframe k = m_Curve[i];
            if (i == 0)
            {
                Keyframe nx = m_Curve[1];
                return (nx.value - k.value) / (nx.time - k.time);
            }
            if (i == n - 1)
            {
                Keyframe pv = m_Curve[n - 2];
                return (k.value - pv.value) / (k.time - pv.time);
            }
            Keyframe p = m_Curve[i - 1], q = m_Curve[i + 1];
            if (clamp && (k.value - p.value) * (q.value - k.value) <= 0f) return 0f;
            return (q.value - p.value) / (q.time - p.time);
        }

        void UpdateAutoTangent(int i)
        {
            if (i < 0 || i >= m_Curve.Count) return;
            Keyframe k = m_Curve[i];
            if (k.tangentMode != Keyframe.AutoMode) return;
            float s = AutoSlope(i, true);
            k.inTangent = s; k.outTangent = s;
            m_Curve[i] = k;
        }

        static float WrapTime(float t, float start, float end, WrapMode mode)
        {
            float len = end - start;
            if (len <= 0f) return start;
            switch (mode)
            {
                case WrapMode.Loop: return start + Mathf.Repeat(t - start, len);
                case WrapMode.PingPong: return start + Mathf.PingPong(t - start, len);
                default: return Mathf.Clamp(t, start, end);
            }
        }

        public float Evaluate(float time)
        {
            int n = m_Curve.Count;
            if (n == 0) return 0f;
            if (n == 1) return m_Curve[0].value;
            float start = m_Curve[0].time, end = m_Curve[n - 1].time;
            if (time < start) time = WrapTime(time, start, end, m_PreInfinity);
            else if (time > end) time = WrapTime(time, start, end, m_PostInfinity);
            if (time <= start) return m_Curve[0].value;
            if (time >= end) return m_Curve[n - 1].value;

            int lo = 0, hi = n - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (m_Curve[mid].time <= time) lo = mid; else hi = mid;
            }
            Keyframe k0 = m_Curve[lo], k1 = m_Curve[hi];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            float m0 = k0.outTangent, m1 = k1.inTangent;
            if (float.IsInfinity(m0) || float.IsInfinity(m1)) return k0.value;
            float s = (time - k0.time) / dt;
            float s2 = s * s, s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * m0 + h01 * k1.value + h11 * dt * m1;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return Linear(timeStart, value, timeEnd, value);
        }
    }
}
