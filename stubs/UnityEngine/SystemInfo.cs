// Stand-in for UnityEngine.SystemInfo: the device answers with nothing.
namespace UnityEngine
{
	public sealed class SystemInfo
	{
		public static int systemMemorySize { get { return 0; } }
	}
}
