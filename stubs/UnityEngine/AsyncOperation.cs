// Stand-in for UnityEngine.AsyncOperation: work the engine does in the background; here it is always done.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }
	}
}
