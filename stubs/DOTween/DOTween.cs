// Stand-in for the outside tween library's entry point (DG.Tweening.DOTween) and its per-frame driver.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => new TweenerCore<float>(getter, setter, endValue, duration, new FloatPlugin(), null);

        public static TweenerCore<int> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => new TweenerCore<int>(getter, setter, endValue, duration, new IntPlugin(), null);

        public static TweenerCore<Vector3> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => new TweenerCore<Vector3>(getter, setter, endValue, duration, new Vector3Plugin(), null);

        public static TweenerCore<Color> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => new TweenerCore<Color>(getter, setter, endValue, duration, new ColorPlugin(), null);

        public static Sequence Sequence() => new DG.Tweening.Sequence();

        // The per-target and per-id calls act on running top-level tweens whose target or id equals the given object.
        public static int Kill(object targetOrId, bool complete = false)
        {
            var list = TweenManager.Find(targetOrId, false);
            foreach (var t in list) t.DoKill(complete);
            return list.Count;
        }

        public static int KillAll(bool complete = false)
        {
            var list = TweenManager.Find(null, false);
            foreach (var t in list) t.DoKill(complete);
            return list.Count;
        }

        /// <summary>
        /// TweensById and TweensByTarget return an empty list when nothing matches, whereas DOTween
        /// returns null in that case.
        /// </summary>
        public static List<Tween> TweensById(object id, bool playingOnly = false) => TweenManager.Find(id, playingOnly, byTarget: false);

        public static List<Tween> TweensByTarget(object target, bool playingOnly = false) => TweenManager.Find(target, playingOnly, byId: false);

        public static int Rewind(object targetOrId, bool includeDelay = true)
        {
            var list = TweenManager.Find(targetOrId, false);
            foreach (var t in list) t.RewindTo(includeDelay, true);
            return list.Count;
        }

        public static int PlayForward(object targetOrId)
        {
            var list = TweenManager.Find(targetOrId, false);
            foreach (var t in list) { t.isBackwards = false; t.DoPlay(); }
            return list.Count;
        }

        public static int PlayBackwards(object targetOrId)
        {
            var list = TweenManager.Find(targetOrId, false);
            foreach (var t in list) { t.isBackwards = true; t.DoPlay(); }
            return list.Count;
        }
    }

    // Keeps the top-level tweens and moves them once per engine frame (scaled time, or unscaled with SetUpdate(true)).
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        internal static void Add(Tween t)
        {
            if (!hooked) { hooked = true; Player.OnFrame += Update; }
            EndOldWorld();
            tweens.Add(t);
        }

        static int lastFrame;

        // The engine's world was reset (its frame count went back): the tweens of the old world end.
        static void EndOldWorld()
        {
            if (Time.frameCount < lastFrame)
            {
                foreach (var t in tweens) { t.active = false; t.isPlaying = false; }
                tweens.Clear();
            }
            lastFrame = Time.frameCount;
        }

        internal static List<Tween> Find(object key, bool playingOnly, bool byId = true, bool byTarget = true)
        {
            EndOldWorld();
            var r = new List<Tween>();
            foreach (var t in tweens)
            {
                if (!t.active || t.sequenceParent != null) continue;
                if (playingOnly && !t.isPlaying) continue;
                if (key != null && !((byId && Equals(t.id, key)) || (byTarget && t.target != null && Equals(t.target, key)))) continue;
                r.Add(t);
            }
            return r;
        }

        static void Update()
        {
            EndOldWorld();
            float dt = Time.deltaTime, udt = Time.unscaledDeltaTime;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.sequenceParent != null) continue;
                // A tween whose target was destroyed ends quietly.
                if (t.target is UnityEngine.Object o && o == null) { t.active = false; t.isPlaying = false; continue; }
                try { t.Update(t.isIndependentUpdate ? udt : dt); }
                catch (Exception e)
                {
                    t.active = false; t.isPlaying = false;
                    Debug.LogException(e);
                }
            }
            tweens.RemoveAll(t => !t.active || t.sequenceParent != null);
        }
    }
}
