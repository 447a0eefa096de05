// Stand-in for UnityEngine.Debug: log lines go to standard error (the screen print keeps standard output). The
// engine logs the exceptions that scripts throw in its calls (frame loop, coroutines, SendMessage) here, and
// goes on, as Unity does.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Emit(Text(message), "", null); }
		public static void LogWarning(object message) { Emit(Text(message), "", "Warning"); }
		public static void LogError(object message) { Emit(Text(message), "", "Error"); }

		internal static void LogException(Exception e)
		{
			Emit(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", "Exception");
		}

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		static void Emit(string condition, string stackTrace, string type)
		{
			Console.Error.WriteLine(type == null ? condition : type + ": " + condition);
			if (stackTrace.Length > 0) Console.Error.WriteLine(stackTrace);
		}
	}
}
