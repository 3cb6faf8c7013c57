// Stand-in for the game engine's Gradient and its keys (not the engine itself), written from the program's calls.
using System;

namespace UnityEngine
{
    public enum GradientMode { Blend = 0, Fixed = 1 }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] GradientColorKey[] m_ColorKeys =
        {
            new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f)
        };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys =
        {
            new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f)
        };
        [SerializeField] GradientMode m_Mode = GradientMode.Blend;

        public Gradient() { }

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set { m_ColorKeys = Sorted(value); }
        }
        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set { m_AlphaKeys = Sorted(value); }
        }
        public GradientMode mode { get { return m_Mode; } set { m_Mode = value; } }

        /// <summary>
        /// Key arrays of any length are accepted here, while Unity's gradients keep at most eight
        /// color keys and eight alpha keys.
        /// </summary>
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        static GradientColorKey[] Sorted(GradientColorKey[] keys)
        {
            GradientColorKey[] k = keys == null ? new GradientColorKey[0] : (GradientColorKey[])keys.Clone();
            Array.Sort(k, (a, b) => a.time.CompareTo(b.time));
            return k;
        }
        static GradientAlphaKey[] Sorted(GradientAlphaKey[] keys)
        {
            GradientAlphaKey[] k = keys == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])keys.Clone();
            Array.Sort(k, (a, b) => a.time.CompareTo(b.time));
            return k;
        }

        Vector4 EvalColor(float t)
        {
            int n = m_ColorKeys.Length;
            if (n == 0) return new Vector4(1f, 1f, 1f, 1f);
            if (t <= m_ColorKeys[0].time) return m_ColorKeys[0].color;
            for (int i = 1; i < n; i++)
            {
                if (t <= m_ColorKeys[i].time)
                {
                    if (m_Mode == GradientMode.Fixed) return m_ColorKeys[i].color;
                    float span = m_ColorKeys[i].time - m_ColorKeys[i - 1].time;
                    float f = span > 0f ? (t - m_ColorKeys[i - 1].time) / span : 1f;
                    return Vector4.LerpUnclamped(m_ColorKeys[i - 1].color, m_ColorKeys[i].color, f);
                }
            }
            return m_ColorKeys[n - 1].color;
        }

        float EvalAlpha(float t)
        {
            int n = m_AlphaKeys.Length;
            if (n == 0) return 1f;
            if (t <= m_AlphaKeys[0].time) return m_AlphaKeys[0].alpha;
            for (int i = 1; i < n; i++)
            {
                if (t <= m_AlphaKeys[i].time)
                {
                    if (m_Mode == GradientMode.Fixed) return m_AlphaKeys[i].alpha;
                    float span = m_AlphaKeys[i].time - m_AlphaKeys[i - 1].time;
                    float f = span > 0f ? (t - m_AlphaKeys[i - 1].time) / span : 1f;
                    return Mathf.LerpUnclamped(m_AlphaKeys[i - 1].alpha, m_AlphaKeys[i].alpha, f);
                }
            }
            return m_AlphaKeys[n - 1].alpha;
        }

        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            Color c = EvalColor(time);
            c.a = EvalAlpha(time);
            return c;
        }
    }
}
