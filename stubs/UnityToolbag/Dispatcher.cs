// Stand-in for the UnityToolbag Dispatcher, not the library itself. Work handed to it from any thread
// is queued and run on the main thread during the next frame (the engine's per-frame hook).
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace UnityToolbag
{
    public static class Dispatcher
    {
        private static readonly ConcurrentQueue<Action> _queue = new ConcurrentQueue<Action>();

        static Dispatcher()
        {
            Player.OnFrame += RunPending;
        }

        /// <summary>Queues action to run on the main thread; returns at once.</summary>
        public static void InvokeAsync(Action action)
        {
            if (action == null) throw new ArgumentNullException("action");
            _queue.Enqueue(action);
        }

        private static void RunPending()
        {
            int count = _queue.Count;
            Action action;
            for (int i = 0; i < count && _queue.TryDequeue(out action); i++)
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
