// Stand-in for UnityEngine.Application: the app's folders (under the data folder the host sets through EngineHost),
// the frame rate the game asks for, URLs printed instead of opened, and the log callback.
using System;
using System.IO;

namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public sealed class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static LogCallback s_LogCallback;

		public static string persistentDataPath { get { return Folder(EngineHost.DataPath); } }
		public static string temporaryCachePath { get { return Folder(Path.Combine(EngineHost.DataPath, "Cache")); } }

		public static int targetFrameRate { get; set; }

		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL: " + url);
		}

		public static void RegisterLogCallback(LogCallback handler)
		{
			s_LogCallback = handler;
		}

		// Hands a log entry (a message, or an exception that a script threw) to the registered callback.
		internal static void CallLogCallback(string condition, string stackTrace, LogType type)
		{
			LogCallback callback = s_LogCallback;
			if (callback != null) callback(condition, stackTrace, type);
		}

		static string Folder(string path)
		{
			Directory.CreateDirectory(path);
			return path;
		}
	}
}
