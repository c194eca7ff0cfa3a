using System.Text;

namespace Zenletia.Support
{
	/// <summary>
	/// The game's log. The pieces of a message are joined without separators and written to
	/// UnityEngine.Debug when <see cref="level"/> lets their severity through.
	/// </summary>
	public static class TLog
	{
		public static LogLevel level = LogLevel.DEBUG;

		public static void Log(params object[] args)
		{
			if (level >= LogLevel.DEBUG) UnityEngine.Debug.Log(Join(args));
		}

		public static void LogFormat(string format, params object[] args)
		{
			if (level >= LogLevel.DEBUG) UnityEngine.Debug.Log(string.Format(format, args));
		}

		public static void LogWarning(params object[] args)
		{
			if (level >= LogLevel.WARN) UnityEngine.Debug.LogWarning(Join(args));
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			if (level >= LogLevel.WARN) UnityEngine.Debug.LogWarning(string.Format(format, args));
		}

		public static void LogError(params object[] args)
		{
			if (level >= LogLevel.ERROR) UnityEngine.Debug.LogError(Join(args));
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			if (level >= LogLevel.ERROR) UnityEngine.Debug.LogError(string.Format(format, args));
		}

		/// <summary>
		/// Records an error the engine has already reported (the log callback passes it on), so
		/// it is written as a plain log line: an error line would come back to the callback.
		/// </summary>
		public static void LogException(string condition, string stackTrace)
		{
			if (level >= LogLevel.ERROR) UnityEngine.Debug.Log(condition + "\n" + stackTrace);
		}

		static string Join(object[] args)
		{
			if (args == null) return string.Empty;
			StringBuilder sb = new StringBuilder();
			foreach (var arg in args)
			{
				sb.Append(arg);
			}
			return sb.ToString();
		}

		/// <summary>
		/// The form the SNS code logs through, one message piece per array item.
		/// </summary>
		public static class Logger
		{
			public static void Log(params string[] args)
			{
				TLog.Log(args);
			}

			public static void LogError(params string[] args)
			{
				TLog.LogError(args);
			}
		}
	}
}
