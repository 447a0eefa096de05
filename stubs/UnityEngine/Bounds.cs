// Stand-in for UnityEngine.Bounds: an axis-aligned box (a collider's bounds).
namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
	}
}
