// Stand-in for the outside tween library's sequence (DG.Tweening.Sequence): tweens and callbacks placed on one timeline.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
            public int order;
        }

        readonly List<Item> items = new List<Item>();
        bool sorted = true;
        float lastStart;   // where the last appended or inserted tween starts (Join puts the next one there too)
        float seqPos;      // last rendered time on the timeline

        internal Sequence()
        {
            easeType = Ease.Linear;
            TweenManager.Add(this);
        }

        internal Sequence Place(float at, Tween t)
        {
            if (t == null || t == this || !t.active || !active) return this;
            // A tween that is already nested in another sequence is skipped here without any
            // message. DOTween also refuses to nest it, but it logs an error when it does so.
            if (t.sequenceParent != null) return this;
            t.sequenceParent = this;
            t.isPlaying = false;
            t.playPending = false;
            if (at < 0f) at = 0f;
            items.Add(new Item { at = at, tween = t, order = items.Count });
            sorted = false;
            lastStart = at;
            float end = at + t.delay + t.duration * Math.Max(1, t.loops);
            if (end > duration) duration = end;
            return this;
        }

        internal Sequence PlaceCallback(float at, TweenCallback cb)
        {
            if (!active || cb == null) return this;
            if (at < 0f) at = 0f;
            items.Add(new Item { at = at, callback = cb, order = items.Count });
            sorted = false;
            if (at > duration) duration = at;
            return this;
        }

        internal Sequence AddInterval(float interval)
        {
            if (active && interval > 0f) duration += interval;
            return this;
        }

        internal float End => duration;
        internal float LastStart => lastStart;

        internal override void Apply(float e, int inc)
        {
            if (!sorted)
            {
                items.Sort((a, b) => a.at != b.at ? a.at.CompareTo(b.at) : a.order.CompareTo(b.order));
                sorted = true;
            }
            float st = e * duration;
            if (st >= seqPos)
            {
                seqPos = st;
                for (int i = 0; i < items.Count && active; i++) Forward(items[i], st);
            }
            else
            {
                seqPos = st;
                for (int i = items.Count - 1; i >= 0 && active; i--) Backward(items[i], st);
            }
        }

        void Forward(Item it, float st)
        {
            if (it.callback != null)
            {
                if (!it.fired && st >= it.at) { it.fired = true; it.callback(); }
                return;
            }
            Tween t = it.tween;
            if (!t.active) return;
            float local = st - it.at - t.delay;
            if (local < 0f && !t.startupDone) return;
            float clamped = Math.Max(0f, Math.Min(local, t.FullDuration));
            if (t.startupDone && clamped == t.position && (t.isComplete || clamped < t.FullDuration)) return;
            t.GotoFull(clamped);
        }

        void Backward(Item it, float st)
        {
            if (it.callback != null)
            {
                if (st < it.at) it.fired = false;
                return;
            }
            Tween t = it.tween;
            if (!t.active || !t.startupDone) return;
            float clamped = Math.Max(0f, Math.Min(st - it.at - t.delay, t.FullDuration));
            if (clamped == t.position) return;
            t.GotoFull(clamped);
        }

        internal override void OnKilled()
        {
            foreach (var it in items) if (it.tween != null) it.tween.DoKill();
        }
    }
}
