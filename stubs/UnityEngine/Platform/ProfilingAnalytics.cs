// Stand-in for the game engine's Profiling / Timeline / Analytics pieces (not the engine itself).
using System;

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static void BeginSample(string name) { }
        public static void EndSample() { }
        // The managed heap of this process stands for the engine's memory figures, which are sizes:
        // the runtime's figures, read while a collection runs, can come out below zero.
        public static long GetTotalAllocatedMemoryLong() { return Math.Max(0L, GC.GetTotalMemory(false)); }
        public static long GetTotalReservedMemoryLong() { return Math.Max(0L, GC.GetGCMemoryInfo().HeapSizeBytes); }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0, NotInitialized = 1, AnalyticsDisabled = 2, TooManyItems = 3, SizeLimitReached = 4, TooManyRequests = 5, InvalidData = 6, UnsupportedPlatform = 7 }

    /// <summary>Events are accepted and dropped.</summary>
    public static class Analytics
    {
        public static AnalyticsResult Transaction(string productId, decimal amount, string currency) { return AnalyticsResult.Ok; }
    }
}

namespace UnityEngine.Timeline
{
    public class TimelineAsset : ScriptableObject { }
}
