// Stand-in for the in-game log viewer (Reporter): while enabled it keeps every log message the engine reports; it draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class Reporter : MonoBehaviour
{
    public class Log
    {
        public string condition;
        public string stacktrace;
        public LogType logType;
    }

    public readonly List<Log> logs = new List<Log>();

    void OnEnable()
    {
        Application.logMessageReceived += CaptureLog;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= CaptureLog;
    }

    void CaptureLog(string condition, string stacktrace, LogType type)
    {
        logs.Add(new Log { condition = condition, stacktrace = stacktrace, logType = type });
    }
}
