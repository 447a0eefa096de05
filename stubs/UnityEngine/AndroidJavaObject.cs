// Stand-ins for UnityEngine.AndroidJavaObject and AndroidJavaClass: the bridge to the phone's Java code. There
// is no phone: a call answers with nothing.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		public void CallStatic(string methodName, params object[] args)
		{
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
		}
	}
}
