// Stand-in for UnityEngine.Component: a part of a GameObject, reaching its object, its Transform and the other
// components. The Unity 4 shortcuts (renderer, animation, audio, camera, collider, particleSystem) are in the
// other part of this partial class, beside the types they return.
using System;

namespace UnityEngine
{
	public partial class Component : Object
	{
		[NonSerialized] internal GameObject m_gameObject;

		public GameObject gameObject { get { Alive(); return m_gameObject; } }

		public Transform transform { get { Alive(); return m_gameObject.m_transform; } }

		void Alive()
		{
			if (m_destroyed)
				throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
		}

		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }

		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
	}
}
