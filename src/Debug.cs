/// <summary>
/// Global static Debug whose Log, LogWarning and LogError overloads have empty bodies, so any call
/// that binds to it outputs nothing.
/// </summary>
public static class Debug
{
	public static void Log(object message)
	{
    }

	public static void Log(object message, UnityEngine.Object context)
	{
    }
	
	public static void LogWarning(object message)
	{
    }

	public static void LogWarning(object message, UnityEngine.Object context)
	{
    }

	public static void LogError(object message)
	{
    }

	public static void LogError(object message, UnityEngine.Object context)
	{
    }
}
