/*
 * Wraps TLog behind static methods. IsEnable is hard-coded false, so both Debug overloads do
 * nothing. Warn and Error always forward to TLog and swallow anything it throws. Exception goes
 * straight to Unity's own log.
 */
using System;

namespace Zenletia.Support
{
    public class Logger
    {
        static bool IsEnable { get { return false; } }
        static string _str = string.Empty;

        public static void Debug(string msg)
        {
            if (IsEnable)
            {
                try { TLog.Log(msg); } catch { }
            }
        }
        public static void Debug(params object[] args)
        {
            if (IsEnable)
            {
                // Builds the text in the shared static _str: each argument is turned into a
                // string, null becomes "null", and single spaces separate them, so ("a", null, 3)
                // gives "a null 3".
                _str = string.Empty;
                int i = 0;
                foreach (var obj in args)
                {
                    if (obj == null)
                        _str += "null";
                    else
                        _str += obj.ToString();

                    if (i != args.Length - 1) _str += " ";
                    i++;                    
                }
            }
        }
        public static void Warn(string msg)
        {
            try { TLog.LogWarning(msg); } catch { }
        }
        public static void Error(string msg)
        {
            try { TLog.LogError(msg); } catch { }
        }
        public static void Exception(Exception exception)
        {
            UnityEngine.Debug.LogException(exception);
        }
    }
}
