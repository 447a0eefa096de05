// Stand-in for UnityEngine.SendMessageOptions: whether a message with no receiver is an error (GameObject.SendMessage).
namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1,
	}
}
