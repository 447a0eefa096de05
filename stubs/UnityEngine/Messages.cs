// Part of the engine stand-in: calls a script's method by name, as Unity does for its messages (Awake, Start,
// Update ... and SendMessage). The method may be public or not and may be declared in a base class (the most
// derived one of that name wins). With a value, a method of one parameter that takes it is preferred, else one
// without parameters; without a value, one without parameters. An exception thrown by the method is logged
// (Debug) and does not reach the caller.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		static MethodInfo[] Candidates(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!s_cache.TryGetValue(type, out byName)) s_cache[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] found;
			if (!byName.TryGetValue(name, out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
				byName[name] = found = list.ToArray();
			}
			return found;
		}

		internal static bool Call(MonoBehaviour target, string name)
		{
			object result;
			return Call(target, name, null, false, out result);
		}

		internal static bool Call(MonoBehaviour target, string name, object value, bool withValue)
		{
			object result;
			return Call(target, name, value, withValue, out result);
		}

		internal static bool Call(MonoBehaviour target, string name, object value, bool withValue, out object result)
		{
			result = null;
			MethodInfo one = null, none = null;
			foreach (MethodInfo m in Candidates(target.GetType(), name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (none == null) none = m; }
				else if (one == null && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) one = m;
			}
			MethodInfo chosen = withValue && value != null ? (one ?? none) : (none ?? one);
			if (chosen == null) return false;
			try
			{
				result = chosen.Invoke(target, chosen.GetParameters().Length == 0 ? null : new object[] { value });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return true;
		}
	}
}
