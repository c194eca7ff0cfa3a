/*
 * HTTP request lifecycle states, final result categories and combinable log levels.
 */
namespace Valvador.Http
{
    public enum HttpRequestStates : ushort
    {
        Unsent = 0,
        Opened,
        Sending,
        Sent,
        HeaderReceived,
        Loading,
        Retrying,
        Done,
        Aborted,
        Error,
        TimedOut
    }

    public enum HttpResultStates : ushort
    {
        NotFinished = 0,
        /// <summary>
        /// Values 2 to 5 match the leading digit of the HTTP status classes; for example, 404 is in
        /// the 4xx client error class.
        /// </summary>
        OK = 2,
        Redirected = 3,
        ClientError = 4,
        ServerError = 5,
        Aborted = 6,
        TimedOut = 7,
        Exception = 8
    }
}

namespace Valvador.Log
{
    [System.Flags]
    public enum LogLevel
    {
        None = 0,
        Log = 1,
        Warning = 2,
        Error = 4,
        Exception = 8,
        /// <summary>
        /// 15 is 1 | 2 | 4 | 8, which sets all four levels.
        /// </summary>
        All = 15
    }
}
