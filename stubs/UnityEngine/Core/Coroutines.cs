// Stand-in for the game engine's coroutines and yield instructions (not the engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator root;
        internal string methodName;
        internal bool done;
        internal Coroutines.Wait wait;
        internal object waitOn;
        internal double resumeAt;
        internal int lastFrame;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.unscaledD + waitTime;
                if (Time.unscaledD + 1e-6 < until) return true;
                until = -1; return false;
            }
        }
        public override void Reset() { until = -1; }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool doneFlag;
        internal float progressValue;
        Action<AsyncOperation> completedHandlers;
        public virtual bool isDone => doneFlag;
        public virtual float progress => doneFlag ? 1f : progressValue;
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value?.Invoke(this); else completedHandlers += value; }
            remove { completedHandlers -= value; }
        }
        // Marks the operation finished and calls the completed handlers (used by other parts of the stand-in).
        internal void Complete()
        {
            if (doneFlag) return;
            doneFlag = true; progressValue = 1f;
            var h = completedHandlers; completedHandlers = null;
            try { h?.Invoke(this); } catch (Exception e) { Player.Report(e); }
        }
    }

    internal static class Coroutines
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Fixed, Custom, Coroutine, Async }
        internal enum Phase { Normal, Fixed, EndOfFrame }
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (owner.destroyed || owner.gameObjectRef == null || !owner.gameObjectRef.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            // When no name is passed, one is read from the iterator's type name (see NameOf), so
            // Stop by name can also end a coroutine started from an IEnumerator. Unity stops by
            // name only the coroutines that were started by method name.
            var co = new Coroutine { owner = owner, root = routine, methodName = name ?? NameOf(routine) };
            co.stack.Push(routine);
            running.Add(co);
            Advance(co);
            return co;
        }
        static string NameOf(IEnumerator e)
        {
            var n = e.GetType().Name;
            int a = n.IndexOf('<'), b = n.IndexOf('>');
            return a >= 0 && b > a ? n.Substring(a + 1, b - a - 1) : null;
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            co.stack.Clear();
            running.Remove(co);
        }

        static void Advance(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            while (!co.done)
            {
                if (co.owner.destroyed) { Finish(co); return; }
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Player.Report(e); Finish(co); return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                var y = top.Current;
                co.waitOn = y;
                switch (y)
                {
                    case null: co.wait = Wait.NextFrame; return;
                    case WaitForSeconds w: co.wait = Wait.Seconds; co.resumeAt = Time.timeD + w.seconds; return;
                    case WaitForEndOfFrame _: co.wait = Wait.EndOfFrame; return;
                    case WaitForFixedUpdate _: co.wait = Wait.Fixed; return;
                    case Coroutine c: if (c.done) continue; co.wait = Wait.Coroutine; return;
                    case AsyncOperation op: if (op.isDone) continue; co.wait = Wait.Async; return;
                    case CustomYieldInstruction cy: if (!cy.keepWaiting) continue; co.wait = Wait.Custom; return;
                    case IEnumerator e: co.stack.Push(e); continue;
                    default: co.wait = Wait.NextFrame; return;
                }
            }
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            switch (co.wait)
            {
                case Wait.Fixed: return phase == Phase.Fixed;
                case Wait.EndOfFrame: return phase == Phase.EndOfFrame;
            }
            if (phase != Phase.Normal || co.lastFrame == Time.frameCount) return false;
            switch (co.wait)
            {
                case Wait.NextFrame: return true;
                case Wait.Seconds: return Time.timeD + 1e-6 >= co.resumeAt;
                case Wait.Coroutine: return ((Coroutine)co.waitOn).done;
                case Wait.Async: return ((AsyncOperation)co.waitOn).isDone;
                case Wait.Custom:
                    try { return !((CustomYieldInstruction)co.waitOn).keepWaiting; }
                    catch (Exception e) { Player.Report(e); Finish(co); return false; }
            }
            return false;
        }

        internal static void Run(Phase phase)
        {
            foreach (var co in running.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed) { Finish(co); continue; }
                if (Ready(co, phase)) Advance(co);
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine c)
        {
            if (c != null && c.owner == (object)owner) Finish(c);
        }
        internal static void Stop(MonoBehaviour owner, IEnumerator e)
        {
            if (e == null) return;
            foreach (var co in running.ToArray())
                if (co.owner == (object)owner && co.root == e) Finish(co);
        }
        internal static void Stop(MonoBehaviour owner, string name)
        {
            foreach (var co in running.ToArray())
                if (co.owner == (object)owner && co.methodName == name) Finish(co);
        }
        internal static void StopAll(MonoBehaviour owner)
        {
            if (running.Count == 0) return;
            foreach (var co in running.ToArray()) if (co.owner == (object)owner) Finish(co);
        }
        internal static void Clear() { foreach (var co in running.ToArray()) co.done = true; running.Clear(); }
    }
}
