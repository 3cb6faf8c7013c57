// Stand-in for the outside tween library's shortcuts on engine objects (DG.Tweening.ShortcutExtensions), written from the program's calls.
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // ---- Transform: position ----
        public static TweenerCore<Vector3> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Vec(() => target.position, v => target.position = v, endValue, duration, AxisConstraint.None, snapping, target);
        public static TweenerCore<Vector3> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Vec(() => target.position, v => target.position = v, new Vector3(endValue, 0f, 0f), duration, AxisConstraint.X, snapping, target);
        public static TweenerCore<Vector3> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Vec(() => target.position, v => target.position = v, new Vector3(0f, endValue, 0f), duration, AxisConstraint.Y, snapping, target);
        public static TweenerCore<Vector3> DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
            => Vec(() => target.position, v => target.position = v, new Vector3(0f, 0f, endValue), duration, AxisConstraint.Z, snapping, target);

        public static TweenerCore<Vector3> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Vec(() => target.localPosition, v => target.localPosition = v, endValue, duration, AxisConstraint.None, snapping, target);
        public static TweenerCore<Vector3> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Vec(() => target.localPosition, v => target.localPosition = v, new Vector3(endValue, 0f, 0f), duration, AxisConstraint.X, snapping, target);
        public static TweenerCore<Vector3> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Vec(() => target.localPosition, v => target.localPosition = v, new Vector3(0f, endValue, 0f), duration, AxisConstraint.Y, snapping, target);
        public static TweenerCore<Vector3> DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
            => Vec(() => target.localPosition, v => target.localPosition = v, new Vector3(0f, 0f, endValue), duration, AxisConstraint.Z, snapping, target);

        // ---- Transform: scale ----
        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
            => Vec(() => target.localScale, v => target.localScale = v, endValue, duration, AxisConstraint.None, false, target);
        public static TweenerCore<Vector3> DOScale(this Transform target, float endValue, float duration)
            => Vec(() => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration, AxisConstraint.None, false, target);
        public static TweenerCore<Vector3> DOScaleX(this Transform target, float endValue, float duration)
            => Vec(() => target.localScale, v => target.localScale = v, new Vector3(endValue, 0f, 0f), duration, AxisConstraint.X, false, target);
        public static TweenerCore<Vector3> DOScaleY(this Transform target, float endValue, float duration)
            => Vec(() => target.localScale, v => target.localScale = v, new Vector3(0f, endValue, 0f), duration, AxisConstraint.Y, false, target);

        // ---- Transform: rotation ----
        public static TweenerCore<Vector3> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rot(() => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration, mode, target, false);
        public static TweenerCore<Vector3> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rot(() => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v), endValue, duration, mode, target, true);

        public static TweenerCore<Quaternion> DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
            => new TweenerCore<Quaternion>(() => target.rotation, v => target.rotation = v, endValue, duration, new QuaternionPlugin(), target);

        // Turns to face the point; an axis constraint keeps the other axes as they are.
        public static TweenerCore<Vector3> DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null)
        {
            var t = Rot(() => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), Vector3.zero, duration, RotateMode.Fast, target, false);
            t.onStartup = () =>
            {
                Vector3 dir = towards - target.position;
                Vector3 e = dir.sqrMagnitude > 0f ? Quaternion.LookRotation(dir, up ?? Vector3.up).eulerAngles : t.startValue;
                Vector3 s = t.startValue;
                if (axisConstraint == AxisConstraint.X) e = new Vector3(e.x, s.y, s.z);
                else if (axisConstraint == AxisConstraint.Y) e = new Vector3(s.x, e.y, s.z);
                else if (axisConstraint == AxisConstraint.Z) e = new Vector3(s.x, s.y, e.z);
                t.endValue = e;
            };
            return t;
        }

        // Adds a turn to the local rotation (about world axes with WorldAxisAdd), blending with other rotation tweens.
        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var p = new RotateByPlugin { transform = target, mode = mode };
            return new TweenerCore<Vector3>(() => Vector3.zero, v => { }, byValue, duration, p, target);
        }

        // ---- Transform: shake and paths ----
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
            => DOShakePosition(target, duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            // This stub drops randomness, while DOTween uses it to vary the direction of each
            // shake step. Only strength, vibrato, fadeOut and snapping reach the plugin.
            var p = new ShakePlugin { strength = strength, vibrato = vibrato, fadeOut = fadeOut, snapping = snapping };
            return new TweenerCore<Vector3>(() => target.localPosition, v => target.localPosition = v, Vector3.zero, duration, p, target).SetEase(Ease.Linear);
        }

        // The path starts at the current position and runs through the waypoints (world space).
        public static TweenerCore<Vector3> DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // This stub never uses pathMode or gizmoColor. In DOTween, pathMode decides how
            // SetLookAt turns the target along the path (full 3D, top-down 2D or side-scroller
            // 2D), and gizmoColor draws the path as a gizmo in the scene view.
            var p = new PathPlugin { waypoints = path, type = pathType, resolution = resolution };
            return new TweenerCore<Vector3>(() => target.position, v => target.position = v, Vector3.zero, duration, p, target);
        }

        // As DOPath, in the parent's space.
        public static TweenerCore<Vector3> DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // As in DOPath, this stub ignores pathMode and gizmoColor, though DOTween uses them
            // for look-at orientation and the scene gizmo.
            var p = new PathPlugin { waypoints = path, type = pathType, resolution = resolution };
            return new TweenerCore<Vector3>(() => target.localPosition, v => target.localPosition = v, Vector3.zero, duration, p, target);
        }

        // ---- Rigidbody ----
        public static TweenerCore<Vector3> DOMoveX(this Rigidbody target, float endValue, float duration, bool snapping = false)
            => Vec(() => target.position, v => target.MovePosition(v), new Vector3(endValue, 0f, 0f), duration, AxisConstraint.X, snapping, target);
        public static TweenerCore<Vector3> DOMoveY(this Rigidbody target, float endValue, float duration, bool snapping = false)
            => Vec(() => target.position, v => target.MovePosition(v), new Vector3(0f, endValue, 0f), duration, AxisConstraint.Y, snapping, target);
        public static TweenerCore<Vector3> DOMoveZ(this Rigidbody target, float endValue, float duration, bool snapping = false)
            => Vec(() => target.position, v => target.MovePosition(v), new Vector3(0f, 0f, endValue), duration, AxisConstraint.Z, snapping, target);

        // ---- Material ----
        public static TweenerCore<Color> DOColor(this Material target, Color endValue, float duration)
            => new TweenerCore<Color>(() => target.color, c => target.color = c, endValue, duration, new ColorPlugin(), target);

        public static TweenerCore<float> DOFade(this Material target, float endValue, float duration)
            => new TweenerCore<float>(() => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration, new FloatPlugin(), target);

        // Fades the alpha of the named colour property.
        public static TweenerCore<float> DOFade(this Material target, float endValue, string property, float duration)
            => new TweenerCore<float>(() => target.GetColor(property).a, a => { Color c = target.GetColor(property); c.a = a; target.SetColor(property, c); }, endValue, duration, new FloatPlugin(), target);

        // ---- Kill by target ----
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
        public static int DOKill(this Material target, bool complete = false) => DOTween.Kill(target, complete);

        static TweenerCore<Vector3> Vec(DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float duration, AxisConstraint axis, bool snapping, object target)
        {
            var t = new TweenerCore<Vector3>(g, s, end, duration, new Vector3Plugin { axis = axis, snapping = snapping }, target);
            // A single-axis end value keeps the target's other axes, read now.
            if (axis != AxisConstraint.None)
            {
                Vector3 cur = g();
                t.endValue = axis == AxisConstraint.X ? new Vector3(end.x, cur.y, cur.z)
                           : axis == AxisConstraint.Y ? new Vector3(cur.x, end.y, cur.z)
                           : new Vector3(cur.x, cur.y, end.z);
            }
            return t;
        }

        static TweenerCore<Vector3> Rot(DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float duration, RotateMode mode, Transform target, bool local)
        {
            if (mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd)
            {
                var p = new RotateByPlugin { transform = target, mode = mode };
                return new TweenerCore<Vector3>(() => Vector3.zero, v => { }, end, duration, p, target);
            }
            return new TweenerCore<Vector3>(g, s, end, duration, new EulerPlugin { mode = mode }, target);
        }
    }
}
