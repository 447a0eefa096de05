// Stand-in for UnityEngine.Renderer and its kinds (MeshRenderer, LineRenderer, TrailRenderer, ClothRenderer):
// holders of what the game sets; nothing is drawn. As in Unity, reading `material`/`materials` first gives the
// renderer its own copies of its shared materials, so a change to one object's material leaves its siblings from
// the same prefab alone. A renderer with no material gets a blank one.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Renderer : Component
	{
		// Renderers whose materials are already their own copies. Kept outside the object, so Instantiate's copy
		// makes its own copies again.
		static readonly ConditionalWeakTable<Renderer, object> s_OwnMaterials = new ConditionalWeakTable<Renderer, object>();

		[SerializeField]
		Material[] m_Materials;
		[SerializeField]
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public Material material
		{
			get { return materials[0]; }
			set
			{
				OwnMaterials();
				m_Materials[0] = value;
			}
		}

		public Material[] materials
		{
			get { return OwnMaterials(); }
			set
			{
				m_Materials = value;
				OwnMaterials();
			}
		}

		Material[] OwnMaterials()
		{
			object own;
			if (m_Materials == null || m_Materials.Length == 0) m_Materials = new Material[] { new Material() };
			if (!s_OwnMaterials.TryGetValue(this, out own))
			{
				for (int i = 0; i < m_Materials.Length; i++)
					m_Materials[i] = m_Materials[i] != null ? new Material(m_Materials[i]) : new Material();
				s_OwnMaterials.Add(this, null);
			}
			return m_Materials;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
	}

	public class ClothRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[0];

		public bool useWorldSpace { get; set; }

		float m_StartWidth, m_EndWidth;
		Color m_StartColor, m_EndColor;

		public void SetWidth(float start, float end)
		{
			m_StartWidth = start;
			m_EndWidth = end;
		}

		public void SetColors(Color start, Color end)
		{
			m_StartColor = start;
			m_EndColor = end;
		}

		public void SetVertexCount(int count)
		{
			System.Array.Resize(ref m_Positions, count);
		}

		public void SetPosition(int index, Vector3 position)
		{
			m_Positions[index] = position;
		}
	}

	public partial class GameObject
	{
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
	}

	public partial class Component
	{
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
	}
}
