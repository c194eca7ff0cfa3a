// Stand-in for the engine's profiler: memory figures come from the managed heap.
using System;

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static uint GetTotalAllocatedMemory()
        {
            return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue);
        }
    }
}
