// Stand-in for UnityEngine.GameObject: an object of the scene with its Transform and components, its active
// state, SendMessage by name and Find. Its Unity 4 shortcuts to components (renderer, animation, audio, camera,
// collider, particleSystem) are in the other part of this partial class, beside the types they return.
//
// Prefab assets: GameObject.CreateAsset(name) makes an object that is an asset, not live: the view loader
// (Resources.Load) builds a view with it, parents the children (transform.parent, then the local values), adds
// the components with AddComponent(Type) and sets their fields. An asset object gets no Awake/Start/Update and
// is not found by Find or FindSceneObjectsOfType; Object.Instantiate makes a live copy of it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		// the live objects, in the order they were made
		internal static readonly List<GameObject> s_scene = new List<GameObject>();

		[NonSerialized] internal readonly List<Component> m_components = new List<Component>();
		[NonSerialized] internal readonly Transform m_transform;
		[NonSerialized] internal bool m_activeSelf = true;
		[NonSerialized] internal int m_layer;
		[NonSerialized] internal string m_tag = "Untagged";
		[NonSerialized] internal readonly bool m_live;

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool live)
		{
			m_name = name;
			m_live = live;
			if (live) s_scene.Add(this);
			m_transform = (Transform)Attach(typeof(Transform));
		}

		internal static GameObject CreateAsset(string name) { return new GameObject(name, false); }

		public Transform transform
		{
			get
			{
				if (m_destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
				return m_transform;
			}
		}

		public GameObject gameObject { get { return this; } }

		public int layer
		{
			get { return m_layer; }
			set { m_layer = value; }
		}

		public string tag
		{
			get { return m_tag; }
			set { m_tag = value; }
		}

		// ---- components ----

		// Adds a component without any call to it (Instantiate, the view loader through AddComponent).
		internal Component Attach(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (m_live && (object)mb != null) MonoBehaviour.s_behaviours.Add(mb);
			return c;
		}

		internal Component AddComponent(Type type)
		{
			Component c = Attach(type);
			MonoBehaviour mb = c as MonoBehaviour;
			if (m_live && (object)mb != null && activeInHierarchy) mb.Wake();
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in m_components)
				if (c is T) found.Add((T)(object)c);
			return found.ToArray();
		}

		// depth first, this object first; only objects that are active
		public T GetComponentInChildren<T>()
		{
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<GameObject> tree = new List<GameObject>();
			CollectTree(tree);
			List<T> found = new List<T>();
			foreach (GameObject go in tree)
				if (go.activeInHierarchy)
					foreach (Component c in go.m_components)
						if (c is T) found.Add((T)(object)c);
			return found.ToArray();
		}

		// this object and all below it, depth first
		internal void CollectTree(List<GameObject> tree)
		{
			tree.Add(this);
			foreach (Transform child in m_transform.m_children)
				child.m_gameObject.CollectTree(tree);
		}

		// ---- active state ----

		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; (object)t != null; t = t.m_parent)
					if (!t.m_gameObject.m_activeSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			ActiveChanged(was);
		}

		public void SetActiveRecursively(bool state)
		{
			bool was = activeInHierarchy;
			List<GameObject> tree = new List<GameObject>();
			CollectTree(tree);
			foreach (GameObject go in tree) go.m_activeSelf = state;
			ActiveChanged(was);
		}

		// After this object's place or active state changed: wakes the scripts below it that came alive, or stops
		// the coroutines of those that went inactive.
		internal void ActiveChanged(bool was)
		{
			if (!m_live || m_destroyed) return;
			bool now = activeInHierarchy;
			if (now == was) return;
			if (now)
			{
				Activate();
				return;
			}
			List<GameObject> tree = new List<GameObject>();
			CollectTree(tree);
			foreach (GameObject go in tree)
				foreach (Component c in go.m_components)
					if (c is MonoBehaviour) Coroutine.StopAll((MonoBehaviour)c, null);
		}

		// Awake (once) and OnEnable for the scripts of this active object and its active children.
		internal void Activate()
		{
			if (!m_activeSelf || m_destroyed) return;
			foreach (Component c in m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && !mb.m_destroyed && m_activeSelf) mb.Wake();
			}
			foreach (Transform child in m_transform.m_children.ToArray())
				if (child.m_parent == m_transform && activeInHierarchy) child.m_gameObject.Activate();
		}

		// ---- messages ----

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		// Calls the method of that name (public or not; with the value as its argument, or with none) on every
		// script of this object. An inactive object gets no message.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (Component c in m_components.ToArray())
					if (c is MonoBehaviour && Messages.Call((MonoBehaviour)c, methodName, value, true)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- Find ----

		// The active live object of that name, or at that path ("Parent/Child", "/Root/Child").
		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			bool rooted = name.StartsWith("/", StringComparison.Ordinal);
			string first = rooted ? path[1] : path[0];
			string rest = string.Join("/", path, rooted ? 2 : 1, path.Length - (rooted ? 2 : 1));
			foreach (GameObject go in s_scene.ToArray())
			{
				if (go.m_name != first || (rooted && (object)go.m_transform.m_parent != null)) continue;
				Transform found = rest.Length == 0 ? go.m_transform : go.m_transform.Find(rest);
				if ((object)found != null && found.m_gameObject.activeInHierarchy) return found.m_gameObject;
			}
			return null;
		}
	}
}
