// Stands in for Unity's profiler API (UnityEngine.Profiling, Unity.Profiling): the numbers come from the .NET runtime
// where it has them; recorders hold zero.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetTotalAllocatedMemoryLong() { return System.GC.GetTotalMemory(false); }
        public static void BeginSample(string name) { }
        public static void EndSample() { }
    }
}

namespace Unity.Profiling
{
    public struct ProfilerRecorder : System.IDisposable
    {
        public long LastValue { get; }
        public bool Valid => false;
        public void Dispose() { }
    }
}
