// Stand-in for UnityEngine.Object, the base of every engine object: its name, Instantiate, Destroy, the
// "destroyed equals null" rule and the implicit bool, and the queries of live objects.
//
// Instantiate(original) of a GameObject or a Component copies the whole object tree of its GameObject: the
// objects (name, layer, tag, active state, local position/rotation/scale, children) and their components with
// their field values. A reference to an object or component inside the tree points to its copy in the copy;
// a reference outside it (an asset, a scene object) stays as it is. Which fields are copied follows Unity's
// serialization:
// - scripts (types outside this assembly: the game's and the plug-ins'): public fields and [SerializeField]
//   fields that are not static, readonly or [NonSerialized], of a type Unity saves: numbers, bool, string,
//   enums, engine structs (Vector3, Color ...), Object references, [Serializable] classes and structs of the
//   game, and arrays and List<T> of these. A null string, array, list or [Serializable] class becomes empty,
//   as a saved prefab never holds null there. Other fields keep the value their constructor gave them.
// - engine components (types in this assembly): every instance field that is not readonly or [NonSerialized];
//   arrays and lists are copied, any other reference is shared.
// The copy is live: after the whole copy exists and its fields are set, each component of an active object
// gets Awake (then OnEnable). Instantiate of any other object (a material, a texture) is a memberwise copy.
//
// Destroy(obj) takes effect at the end of the frame's current step (EngineLoop), Destroy(obj, t) at the first
// step t seconds later; then OnDestroy runs on the scripts that were awake, and the object (with its children
// and components) counts as destroyed: it equals null, converts to false, and a script that reaches the
// gameObject or transform of a destroyed component gets a MissingReferenceException.
//
// For Resources.FindObjectsOfTypeAll (Resources.cs): Object.FindAll(type, true) answers every object that
// exists and is not destroyed, assets included (objects no longer referenced anywhere drop out as the garbage
// collector takes them); FindAll(type, false) answers the live scene objects only, inactive ones included.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal string m_name = "";
		[NonSerialized] internal bool m_destroyed;

		// every Object made, weakly held, for FindAll
		static readonly List<WeakReference> s_all = new List<WeakReference>();
		static int s_prune = 1024;

		public Object()
		{
			lock (s_all)
			{
				if (s_all.Count >= s_prune)
				{
					s_all.RemoveAll(w => !w.IsAlive);
					s_prune = Math.Max(1024, s_all.Count * 2);
				}
				s_all.Add(new WeakReference(this));
			}
		}

		public string name
		{
			get { Component c = this as Component; return (object)c != null ? c.m_gameObject.m_name : m_name; }
			set { Component c = this as Component; if ((object)c != null) c.m_gameObject.m_name = value; else m_name = value; }
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// ---- null rule ----

		static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public static bool operator ==(Object x, Object y)
		{
			if ((object)x == null || (object)y == null) return IsNull(x) && IsNull(y);
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && (object)o == null) return false;
			return this == o;
		}

		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

		// ---- queries ----

		internal static Object[] FindAll(Type type, bool withAssets)
		{
			List<Object> found = new List<Object>();
			if (withAssets)
			{
				lock (s_all)
					foreach (WeakReference w in s_all)
					{
						Object o = w.Target as Object;
						if ((object)o != null && !o.m_destroyed && type.IsInstanceOfType(o)) found.Add(o);
					}
			}
			else
			{
				foreach (GameObject go in GameObject.s_scene)
				{
					if (type.IsInstanceOfType(go)) found.Add(go);
					foreach (Component c in go.m_components)
						if (type.IsInstanceOfType(c)) found.Add(c);
				}
			}
			Object[] result = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(result);
			return result;
		}

		public static Object[] FindSceneObjectsOfType(Type type) { return FindAll(type, false); }

		// ---- Destroy ----

		struct Pending
		{
			public Object obj;
			public float due;
		}

		static readonly List<Pending> s_pending = new List<Pending>();

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			s_pending.Add(new Pending { obj = obj, due = Time.time + Math.Max(0f, t) });
		}

		// Destroys the objects whose time has come (EngineLoop calls it at the end of each step of a frame).
		internal static void FlushDestroyed()
		{
			for (int i = 0; i < s_pending.Count; )
			{
				Pending p = s_pending[i];
				if (p.due > Time.time + 1e-4f) { i++; continue; }
				s_pending.RemoveAt(i);
				DestroyNow(p.obj);
				i = 0;
			}
		}

		static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if ((object)go != null)
			{
				go.m_transform.Detach();
				List<GameObject> tree = new List<GameObject>();
				go.CollectTree(tree);
				foreach (GameObject g in tree)
					foreach (Component c in g.m_components.ToArray())
						Dying(c);
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.m_components) c.m_destroyed = true;
					g.m_destroyed = true;
					GameObject.s_scene.Remove(g);
				}
			}
			else if ((object)component != null)
			{
				if (component is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + component.m_gameObject.m_name + "'.");
					return;
				}
				Dying(component);
				component.m_gameObject.m_components.Remove(component);
				component.m_destroyed = true;
			}
			else
			{
				obj.m_destroyed = true;
			}
		}

		static void Dying(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb == null) return;
			Coroutine.StopAll(mb, null);
			MonoBehaviour.s_behaviours.Remove(mb);
			if (mb.m_awoken) Messages.Call(mb, "OnDestroy");
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object original)
		{
			return Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The thing you want to instantiate is null.");
			GameObject source = original as GameObject;
			if ((object)source == null && original is Component) source = ((Component)original).m_gameObject;
			if ((object)source == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.m_name = original.m_name + "(Clone)";
				lock (s_all) s_all.Add(new WeakReference(copy));
				return copy;
			}

			Dictionary<object, object> map = new Dictionary<object, object>(new SameObject());
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyTree(source, null, map, pairs);
			root.m_name = source.m_name + "(Clone)";
			Transform from = source.m_transform, to = root.m_transform;
			to.m_localPosition = placed ? position : from.position;
			to.m_localRotation = placed ? rotation : from.rotation;
			foreach (KeyValuePair<Component, Component> pair in pairs)
				CopyFields(pair.Key, pair.Value, map);
			if (root.activeInHierarchy) root.Activate();
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject copy = new GameObject(source.m_name, true);
			copy.m_layer = source.m_layer;
			copy.m_tag = source.m_tag;
			copy.m_activeSelf = source.m_activeSelf;
			map[source] = copy;
			Transform st = source.m_transform, ct = copy.m_transform;
			ct.m_localPosition = st.m_localPosition;
			ct.m_localRotation = st.m_localRotation;
			ct.m_localScale = st.m_localScale;
			if ((object)parent != null) ct.AttachTo(parent);
			map[st] = ct;
			foreach (Component c in source.m_components)
			{
				if (c is Transform) continue;
				Component cc = copy.Attach(c.GetType());
				map[c] = cc;
				pairs.Add(new KeyValuePair<Component, Component>(c, cc));
			}
			foreach (Transform child in st.m_children)
				CopyTree(child.m_gameObject, ct, map, pairs);
			return copy;
		}

		static readonly Assembly s_engine = typeof(Object).Assembly;

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				bool engine = t.Assembly == s_engine;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (engine)
					{
						f.SetValue(to, CopyValue(f.GetValue(from), map, false, 0));
					}
					else if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Saved(f.FieldType, 0))
					{
						f.SetValue(to, CopyValue(f.GetValue(from), map, true, 0, f.FieldType));
					}
				}
			}
		}

		// Whether Unity saves a script field of this type.
		static bool Saved(Type t, int depth)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && !IsList(t.GetElementType()) && Saved(t.GetElementType(), depth);
			if (IsList(t)) { Type e = t.GetGenericArguments()[0]; return !e.IsArray && !IsList(e) && Saved(e, depth); }
			if (t.Assembly == s_engine) return t.IsValueType;
			if (depth > 7 || t.IsAbstract || t.IsGenericType || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal)) return false;
			return t.IsSerializable;
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		static object CopyValue(object value, Dictionary<object, object> map, bool script, int depth, Type declared = null)
		{
			if (value == null)
			{
				if (!script || declared == null || declared.IsValueType || typeof(Object).IsAssignableFrom(declared)) return null;
				if (declared == typeof(string)) return "";
				if (declared.IsArray) return Array.CreateInstance(declared.GetElementType(), 0);
				if (depth > 7) return null;
				return Activator.CreateInstance(declared, true);
			}
			Object o = value as Object;
			if ((object)o != null)
			{
				object copy;
				return map.TryGetValue(o, out copy) ? copy : o;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string) return value;
			if (t.IsArray)
			{
				Array a = (Array)value, b = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) b.SetValue(CopyValue(a.GetValue(i), map, script, depth + 1, t.GetElementType()), i);
				return b;
			}
			if (IsList(t))
			{
				IList a = (IList)value, b = (IList)Activator.CreateInstance(t);
				Type e = t.GetGenericArguments()[0];
				foreach (object item in a) b.Add(CopyValue(item, map, script, depth + 1, e));
				return b;
			}
			if (!script || t.Assembly == s_engine) return value;
			// a [Serializable] class or struct of the game: a new one with its saved fields copied
			object fresh = t.IsValueType ? value : Activator.CreateInstance(t, true);
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Saved(f.FieldType, depth + 1))
						f.SetValue(fresh, CopyValue(f.GetValue(value), map, true, depth + 1, f.FieldType));
			return fresh;
		}

		sealed class SameObject : IEqualityComparer<object>
		{
			public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
			public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
		}
	}
}
