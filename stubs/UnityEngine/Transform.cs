// Stand-in for UnityEngine.Transform: an object's place in the hierarchy (parent, children in order, Find by
// path) and its local and world position, rotation and scale. Setting the parent keeps the world position,
// rotation and scale, as in Unity; the world scale ignores rotation (no skew).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_localPosition;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;
		[NonSerialized] internal Transform m_parent;
		[NonSerialized] internal readonly List<Transform> m_children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Vector3 position
		{
			get { return (object)m_parent == null ? m_localPosition : m_parent.rotation * Vector3.Scale(m_parent.lossyScale, m_localPosition) + m_parent.position; }
			set { m_localPosition = (object)m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = (object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		internal Vector3 lossyScale
		{
			get { return (object)m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}

		// a world point in this object's local space
		public Vector3 InverseTransformPoint(Vector3 worldPosition) { return Divide(Quaternion.Inverse(rotation) * (worldPosition - position), lossyScale); }

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		// moves along the object's own axes
		public void Translate(float x, float y, float z) { position += rotation * new Vector3(x, y, z); }

		public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }

		// ---- hierarchy ----

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value); }
		}

		public void SetParent(Transform parent)
		{
			if ((object)parent == (object)m_parent) return;
			for (Transform t = parent; (object)t != null; t = t.m_parent)
				if ((object)t == this)
				{
					Debug.LogError("Can't make '" + m_gameObject.m_name + "' a child of itself.");
					return;
				}
			bool was = m_gameObject.activeInHierarchy;
			Vector3 p = position, s = lossyScale;
			Quaternion r = rotation;
			Detach();
			if ((object)parent != null) AttachTo(parent);
			position = p;
			rotation = r;
			m_localScale = (object)m_parent == null ? s : Divide(s, m_parent.lossyScale);
			m_gameObject.ActiveChanged(was);
		}

		// Changes the parent and nothing else (the local values stay).
		internal void AttachTo(Transform parent)
		{
			Detach();
			m_parent = parent;
			parent.m_children.Add(this);
		}

		internal void Detach()
		{
			if ((object)m_parent != null) m_parent.m_children.Remove(this);
			m_parent = null;
		}

		public Transform GetChild(int index) { return m_children[index]; }

		public int GetChildCount() { return m_children.Count; }

		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

		// The child at that path of names ("a/b/c"), inactive ones included, or null.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.m_children)
					if (child.m_gameObject.m_name == part) { next = child; break; }
				if ((object)next == null) return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }
	}
}
