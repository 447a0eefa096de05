// Stand-in for UnityEngine.Screen: a fixed portrait screen of 640 x 960 pixels (the 2:3 phone screen the
// game's cameras are laid out for: ResizeCamera gives the GUI camera its orthographic size of 400 there).
namespace UnityEngine
{
	public sealed class Screen
	{
		public static int width { get { return 640; } }
		public static int height { get { return 960; } }
	}
}
