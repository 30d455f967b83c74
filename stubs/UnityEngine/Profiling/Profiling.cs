// Stands in for Unity's profiler API (UnityEngine.Profiling, Unity.Profiling): the numbers come from the .NET runtime
// where it has them; recorders hold zero.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetTotalAllocatedMemoryLong() { return System.GC.GetTotalMemory(false); }
    }
}

namespace Unity.Profiling
{
    public struct ProfilerRecorder
    {
        public long LastValue { get; }
    }
}
