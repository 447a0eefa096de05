// Stand-in for UnityEngine.Debug: log lines go to standard error (the screen print keeps standard output) and to
// the log callback that Application.RegisterLogCallback sets. The engine logs the exceptions that scripts throw
// in its calls (frame loop, coroutines, SendMessage) here with LogType.Exception, and goes on, as Unity does.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Write(message, LogType.Log); }
		public static void LogWarning(object message) { Write(message, LogType.Warning); }
		public static void LogError(object message) { Write(message, LogType.Error); }

		internal static void LogException(Exception e)
		{
			Emit(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception);
		}

		static void Write(object message, LogType type)
		{
			Emit(message == null ? "Null" : message.ToString(), "", type);
		}

		static void Emit(string condition, string stackTrace, LogType type)
		{
			Console.Error.WriteLine(type == LogType.Log ? condition : type + ": " + condition);
			if (stackTrace.Length > 0) Console.Error.WriteLine(stackTrace);
			Application.CallLogCallback(condition, stackTrace, type);
		}
	}
}
