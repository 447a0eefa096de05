// Stand-in for UnityEngine.Time: frame time on a fixed step (EngineLoop.Step), so a run does not depend on the
// speed of the machine. realtimeSinceStartup counts the same frames unscaled.
namespace UnityEngine
{
	public static class Time
	{
		public const float step = 1f / 30f;

		static float s_timeScale = 1f;

		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0f ? 0f : value; }
		}
	}
}
