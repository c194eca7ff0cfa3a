using System.Diagnostics;
using Zenletia.Support;

namespace Zenletia.Util.Time
{
    /// <summary>
    /// Measures real time from construction (or the previous Stop) to Stop. A measurement at or
    /// above warningTime is logged as a warning, above errorTime as slow.
    /// </summary>
    public class TimeChecker
    {
        private string name;
        private float warningTime;
        private float errorTime;
        private Stopwatch stopwatch;

        /// <summary>Seconds measured by the last Stop.</summary>
        public double ProcessedTime { get; private set; }

        public TimeChecker(string name, float warningTime = 0f, float errorTime = 0f)
        {
            this.name = name;
            this.warningTime = warningTime;
            this.errorTime = errorTime;
            this.stopwatch = Stopwatch.StartNew();
        }

        /// <summary>
        /// Returns the seconds since the start or the previous Stop and starts the next measurement.
        /// </summary>
        public double Stop(bool printLog = false)
        {
            ProcessedTime = stopwatch.Elapsed.TotalSeconds;
            stopwatch.Restart();

            if (printLog)
            {
                if (errorTime > 0f && ProcessedTime >= errorTime)
                    TLog.LogWarningFormat("{0}: {1:0.###}s (slow, over {2}s)", name, ProcessedTime, errorTime);
                else if (warningTime > 0f && ProcessedTime >= warningTime)
                    TLog.LogWarningFormat("{0}: {1:0.###}s (over {2}s)", name, ProcessedTime, warningTime);
                else
                    TLog.LogFormat("{0}: {1:0.###}s", name, ProcessedTime);
            }
            return ProcessedTime;
        }

        public override string ToString()
        {
            return string.Format("{0}: {1:0.###}s", name, ProcessedTime);
        }
    }
}
