// Stand-in for UnityEngine.RenderSettings: holds the lighting and fog the game sets; nothing is drawn.
namespace UnityEngine
{
	public sealed class RenderSettings
	{
		public static Color ambientLight { get; set; }
		public static bool fog { get; set; }
		public static Color fogColor { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }
	}
}
