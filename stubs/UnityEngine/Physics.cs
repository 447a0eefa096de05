// Stand-ins for UnityEngine.Physics, RaycastHit, Collider, BoxCollider and Collision: the touch screen's hit
// test. No shapes are simulated: while the host's tap holds a finger on an object (Input), a raycast hits that
// object's collider if the collider is enabled, its object is active and its layer is in the ray's layer mask
// (by default every layer but "Ignore Raycast"); at any other time a raycast hits nothing.
namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Collider m_Collider;
		internal Vector3 m_Point;

		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
		public Vector3 point { get { return m_Point; } }
	}

	public class Collider : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		// The collider's box in world space (a collider that isn't a box is a point).
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				Vector3 worldSize = Vector3.Scale(size, scale);
				return new Bounds(transform.position + transform.rotation * Vector3.Scale(center, scale), new Vector3(System.Math.Abs(worldSize.x), System.Math.Abs(worldSize.y), System.Math.Abs(worldSize.z)));
			}
		}
	}

	public class Collision
	{
	}

	public class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }

		static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Collider target = Input.touched;
			if (target == null || !target.enabled || !target.gameObject.activeInHierarchy || (layerMask & (1 << target.gameObject.layer)) == 0) return false;
			// The point of the ray nearest the collider's centre.
			Vector3 dir = direction.normalized;
			Vector3 toCenter = target.bounds.center - origin;
			hitInfo.m_Collider = target;
			hitInfo.m_Point = origin + dir * (toCenter.x * dir.x + toCenter.y * dir.y + toCenter.z * dir.z);
			return true;
		}
	}

	public partial class GameObject
	{
		public Collider collider { get { return GetComponent<Collider>(); } }
	}

	public partial class Component
	{
		public Collider collider { get { return GetComponent<Collider>(); } }
	}
}
