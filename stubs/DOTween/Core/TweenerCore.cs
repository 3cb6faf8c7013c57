// Stand-in for the outside tween library's typed tweener (DG.Tweening.Core): getter/setter delegates and the value tweener.
using System;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    // Tweens a value of type T read through getter and written through setter; the plugin knows how to mix T values.
    public class TweenerCore<T> : Tweener
    {
        internal readonly DOGetter<T> getter;
        internal readonly DOSetter<T> setter;
        internal readonly ValuePlugin<T> plugin;
        public T startValue, endValue, changeValue;
        internal bool startFixed;
        // Set by shortcuts whose end value depends on the start (e.g. look-at): runs once the start is read.
        internal Action onStartup;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, ValuePlugin<T> plugin, object target)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration < 0f ? 0f : duration;
            this.plugin = plugin;
            this.target = target;
            TweenManager.Add(this);
        }

        internal override void Startup()
        {
            if (!startFixed) startValue = getter();
            onStartup?.Invoke();
            if (isRelative && !isFrom) endValue = plugin.Add(startValue, endValue);
            plugin.Startup(this);
            changeValue = plugin.Sub(endValue, startValue);
            // With SetSpeedBased the duration given was a speed in units per second (ignored inside sequences).
            if (isSpeedBased && sequenceParent == null && duration > 0f)
                duration = plugin.Distance(this) / duration;
        }

        internal override void Apply(float e, int inc)
        {
            plugin.Write(this, plugin.Evaluate(this, e, inc));
        }

        public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1f)
        {
            if (!active) return this;
            startValue = plugin.Convert(newStartValue, this);
            startFixed = true;
            if (newDuration > 0f) duration = newDuration;
            if (startupDone)
            {
                plugin.Startup(this);
                changeValue = plugin.Sub(endValue, startValue);
            }
            return this;
        }

        internal override void SetFrom(bool relative)
        {
            if (!active) return;
            T current = getter();
            startValue = relative ? plugin.Add(current, endValue) : endValue;
            endValue = current;
            startFixed = true;
            isFrom = true;
            plugin.Write(this, startValue);
        }
    }

    // How a tweener mixes its values; subclasses add axis limits, rotation modes, paths and shakes.
    internal abstract class ValuePlugin<T>
    {
        internal abstract T Lerp(T a, T b, float e);
        internal abstract T Add(T a, T b);
        internal abstract T Sub(T a, T b);
        internal abstract T Scale(T a, int k);
        internal abstract float Length(T a);
        internal abstract T Convert(object value, TweenerCore<T> t);

        internal virtual void Startup(TweenerCore<T> t) { }
        internal virtual float Distance(TweenerCore<T> t) => Length(Sub(t.endValue, t.startValue));
        internal virtual T Evaluate(TweenerCore<T> t, float e, int inc)
        {
            T v = Lerp(t.startValue, t.endValue, e);
            return inc != 0 ? Add(v, Scale(Sub(t.endValue, t.startValue), inc)) : v;
        }
        internal virtual void Write(TweenerCore<T> t, T v) => t.setter(v);

        protected static float ToFloat(object o) => System.Convert.ToSingle(o, System.Globalization.CultureInfo.InvariantCulture);
    }

    internal class FloatPlugin : ValuePlugin<float>
    {
        internal bool snapping;
        internal override float Lerp(float a, float b, float e) { float v = a + (b - a) * e; return snapping ? (float)Math.Round(v) : v; }
        internal override float Add(float a, float b) => a + b;
        internal override float Sub(float a, float b) => a - b;
        internal override float Scale(float a, int k) => a * k;
        internal override float Length(float a) => Math.Abs(a);
        internal override float Convert(object value, TweenerCore<float> t) => ToFloat(value);
    }

    internal sealed class IntPlugin : ValuePlugin<int>
    {
        internal override int Lerp(int a, int b, float e) => (int)Math.Round(a + (b - a) * (double)e);
        internal override int Add(int a, int b) => a + b;
        internal override int Sub(int a, int b) => a - b;
        internal override int Scale(int a, int k) => a * k;
        internal override float Length(int a) => Math.Abs(a);
        internal override int Convert(object value, TweenerCore<int> t) => System.Convert.ToInt32(value);
    }

    internal class Vector3Plugin : ValuePlugin<Vector3>
    {
        internal AxisConstraint axis;
        internal bool snapping;

        internal override Vector3 Lerp(Vector3 a, Vector3 b, float e) => new Vector3(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e, a.z + (b.z - a.z) * e);
        internal override Vector3 Add(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        internal override Vector3 Sub(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        internal override Vector3 Scale(Vector3 a, int k) => new Vector3(a.x * k, a.y * k, a.z * k);
        internal override float Length(Vector3 a) => (float)Math.Sqrt(a.x * a.x + a.y * a.y + a.z * a.z);

        // A number sets the constrained axis (or all three for a scale); a vector is taken as is.
        internal override Vector3 Convert(object value, TweenerCore<Vector3> t)
        {
            if (value is Vector3 v) return v;
            if (value is Vector2 v2) return new Vector3(v2.x, v2.y, t.startValue.z);
            float f = ToFloat(value);
            if (axis == AxisConstraint.None) return new Vector3(f, f, f);
            Vector3 r = t.getter();
            if (axis == AxisConstraint.X) r.x = f; else if (axis == AxisConstraint.Y) r.y = f; else if (axis == AxisConstraint.Z) r.z = f;
            return r;
        }

        internal override float Distance(TweenerCore<Vector3> t)
        {
            Vector3 d = Sub(t.endValue, t.startValue);
            switch (axis)
            {
                case AxisConstraint.X: return Math.Abs(d.x);
                case AxisConstraint.Y: return Math.Abs(d.y);
                case AxisConstraint.Z: return Math.Abs(d.z);
                default: return Length(d);
            }
        }

        // Only the constrained axis is written, so tweens on the other axes of the same value run side by side.
        internal override void Write(TweenerCore<Vector3> t, Vector3 v)
        {
            if (snapping) v = new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
            if (axis != AxisConstraint.None)
            {
                Vector3 cur = t.getter();
                if (axis == AxisConstraint.X) cur.x = v.x;
                else if (axis == AxisConstraint.Y) cur.y = v.y;
                else if (axis == AxisConstraint.Z) cur.z = v.z;
                v = cur;
            }
            t.setter(v);
        }
    }

    // Euler angles: Fast takes the shortest way on each axis, FastBeyond360 the full numeric distance.
    internal sealed class EulerPlugin : Vector3Plugin
    {
        internal RotateMode mode;
        internal override void Startup(TweenerCore<Vector3> t)
        {
            if (mode != RotateMode.Fast) return;
            Vector3 d = Sub(t.endValue, t.startValue);
            t.endValue = Add(t.startValue, new Vector3(Wrap(d.x), Wrap(d.y), Wrap(d.z)));
        }
        // Fast turns along the shortest arc between the two orientations.
        internal override Vector3 Evaluate(TweenerCore<Vector3> t, float e, int inc)
        {
            if (mode != RotateMode.Fast || inc != 0) return base.Evaluate(t, e, inc);
            return Quaternion.SlerpUnclamped(Quaternion.Euler(t.startValue), Quaternion.Euler(t.endValue), e).eulerAngles;
        }
        static float Wrap(float a)
        {
            a %= 360f;
            if (a > 180f) a -= 360f; else if (a < -180f) a += 360f;
            return a;
        }
    }

    // Adds a turn (euler degrees) bit by bit, so it blends with whatever else rotates the transform.
    internal sealed class RotateByPlugin : Vector3Plugin
    {
        internal Transform transform;
        internal RotateMode mode;
        Vector3 applied;
        internal override void Startup(TweenerCore<Vector3> t) { t.startValue = Vector3.zero; applied = Vector3.zero; }
        internal override void Write(TweenerCore<Vector3> t, Vector3 v)
        {
            Quaternion delta = Quaternion.Euler(Sub(v, applied));
            applied = v;
            if (mode == RotateMode.WorldAxisAdd) transform.rotation = delta * transform.rotation;
            else transform.localRotation = transform.localRotation * delta;
        }
    }

    // Moves along waypoints that start at the current value, by distance travelled (straight or Catmull-Rom curve).
    internal sealed class PathPlugin : Vector3Plugin
    {
        internal Vector3[] waypoints;
        internal PathType type;
        internal int resolution = 10;
        Vector3[] samples;
        float[] lengths;   // running length at each sample
        internal float pathLength;

        internal override void Startup(TweenerCore<Vector3> t)
        {
            var pts = new System.Collections.Generic.List<Vector3> { t.startValue };
            if (waypoints != null) pts.AddRange(waypoints);
            var s = new System.Collections.Generic.List<Vector3> { pts[0] };
            int steps = type == PathType.CatmullRom ? Math.Max(2, resolution) : 1;
            for (int i = 0; i < pts.Count - 1; i++)
            {
                Vector3 p0 = pts[Math.Max(0, i - 1)], p1 = pts[i], p2 = pts[i + 1], p3 = pts[Math.Min(pts.Count - 1, i + 2)];
                for (int j = 1; j <= steps; j++)
                    s.Add(steps == 1 ? p2 : CatmullRom(p0, p1, p2, p3, j / (float)steps));
            }
            samples = s.ToArray();
            lengths = new float[samples.Length];
            for (int i = 1; i < samples.Length; i++) lengths[i] = lengths[i - 1] + Length(Sub(samples[i], samples[i - 1]));
            pathLength = lengths[lengths.Length - 1];
            t.endValue = samples[samples.Length - 1];
        }

        internal override float Distance(TweenerCore<Vector3> t) => pathLength;

        internal override Vector3 Evaluate(TweenerCore<Vector3> t, float e, int inc)
        {
            if (samples == null || samples.Length < 2 || pathLength <= 0f) return t.endValue;
            float d = Mathf.Clamp01(e) * pathLength;
            int i = 1;
            while (i < lengths.Length - 1 && lengths[i] < d) i++;
            float seg = lengths[i] - lengths[i - 1];
            float f = seg > 0f ? (d - lengths[i - 1]) / seg : 1f;
            return Lerp(samples[i - 1], samples[i], f);
        }

        static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float u)
        {
            float u2 = u * u, u3 = u2 * u;
            return new Vector3(
                0.5f * (2f * p1.x + (-p0.x + p2.x) * u + (2f * p0.x - 5f * p1.x + 4f * p2.x - p3.x) * u2 + (-p0.x + 3f * p1.x - 3f * p2.x + p3.x) * u3),
                0.5f * (2f * p1.y + (-p0.y + p2.y) * u + (2f * p0.y - 5f * p1.y + 4f * p2.y - p3.y) * u2 + (-p0.y + 3f * p1.y - 3f * p2.y + p3.y) * u3),
                0.5f * (2f * p1.z + (-p0.z + p2.z) * u + (2f * p0.z - 5f * p1.z + 4f * p2.z - p3.z) * u2 + (-p0.z + 3f * p1.z - 3f * p2.z + p3.z) * u3));
        }
    }

    // Shakes around the start value: random offsets within strength (fading out if asked), back at the start at the end.
    internal sealed class ShakePlugin : Vector3Plugin
    {
        internal Vector3 strength;
        internal int vibrato;
        internal bool fadeOut;
        Vector3[] offsets;

        /// <summary>
        /// Each axis draws its own uniform random offset here with no randomness angle, whereas
        /// DOTween's shakes take a randomness value that limits how far the direction turns between
        /// shakes.
        /// </summary>
        internal override void Startup(TweenerCore<Vector3> t)
        {
            int n = Math.Max(2, (int)(vibrato * t.duration));
            offsets = new Vector3[n + 1];
            for (int i = 1; i < n; i++)
            {
                float k = fadeOut ? 1f - i / (float)n : 1f;
                offsets[i] = new Vector3(strength.x * k * UnityEngine.Random.Range(-1f, 1f),
                                         strength.y * k * UnityEngine.Random.Range(-1f, 1f),
                                         strength.z * k * UnityEngine.Random.Range(-1f, 1f));
            }
            t.endValue = t.startValue;
        }

        internal override Vector3 Evaluate(TweenerCore<Vector3> t, float e, int inc)
        {
            if (offsets == null) return t.startValue;
            float p = Mathf.Clamp01(e) * (offsets.Length - 1);
            int i = Math.Min(offsets.Length - 2, (int)p);
            return Add(t.startValue, Lerp(offsets[i], offsets[i + 1], p - i));
        }
    }

    internal sealed class QuaternionPlugin : ValuePlugin<Quaternion>
    {
        internal override Quaternion Lerp(Quaternion a, Quaternion b, float e) => Quaternion.SlerpUnclamped(a, b, e);
        internal override Quaternion Add(Quaternion a, Quaternion b) => a * b;
        internal override Quaternion Sub(Quaternion a, Quaternion b) => Quaternion.Inverse(b) * a;
        internal override Quaternion Scale(Quaternion a, int k) { Quaternion r = Quaternion.identity; for (int i = 0; i < Math.Abs(k); i++) r = r * a; return r; }
        internal override float Length(Quaternion a) => Quaternion.Angle(Quaternion.identity, a);
        internal override Quaternion Convert(object value, TweenerCore<Quaternion> t) => value is Vector3 v ? Quaternion.Euler(v) : (Quaternion)value;
        internal override Quaternion Evaluate(TweenerCore<Quaternion> t, float e, int inc)
        {
            Quaternion v = Lerp(t.startValue, t.endValue, e);
            return inc != 0 ? Scale(Sub(t.endValue, t.startValue), inc) * v : v;
        }
    }

    internal sealed class ColorPlugin : ValuePlugin<Color>
    {
        internal override Color Lerp(Color a, Color b, float e) => new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
        internal override Color Add(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
        internal override Color Sub(Color a, Color b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);
        internal override Color Scale(Color a, int k) => new Color(a.r * k, a.g * k, a.b * k, a.a * k);
        internal override float Length(Color a) => (float)Math.Sqrt(a.r * a.r + a.g * a.g + a.b * a.b + a.a * a.a);
        internal override Color Convert(object value, TweenerCore<Color> t) => (Color)value;
    }
}
