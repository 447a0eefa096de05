// Stand-in for UnityEngine.StackTraceUtility: the caller's stack trace as text.
using System.Diagnostics;

namespace UnityEngine
{
	public class StackTraceUtility
	{
		public static string ExtractStackTrace()
		{
			return new StackTrace(1, true).ToString();
		}
	}
}
