// Stand-in for the engine's stack trace helper.
using System.Diagnostics;

namespace UnityEngine
{
    public static class StackTraceUtility
    {
        // The caller's stack, without this frame.
        public static string ExtractStackTrace()
        {
            return new StackTrace(1, true).ToString();
        }
    }
}
