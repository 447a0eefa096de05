// Stand-ins for UnityEngine.Coroutine, YieldInstruction, WaitForSeconds and WaitForEndOfFrame: the coroutines
// of the scripts. StartCoroutine runs the routine at once up to its first yield; then what it yields says when
// it goes on (EngineLoop.Step):
// - null, or any other value: the next frame, after the Updates;
// - WaitForSeconds(s): the first frame, after the Updates, when Time.time has advanced by s (never the same frame);
// - WaitForEndOfFrame: at the end of this frame (after LateUpdate and OnGUI), or of the next one if it is
//   already the end of the frame;
// - a Coroutine (from StartCoroutine): when that coroutine has finished;
// - an IEnumerator: runs inside this coroutine at once, and this one goes on when it ends;
// - an object with a public bool isDone property (WWW, AsyncOperation): when isDone is true, checked after the
//   Updates of each frame.
// A coroutine ends with its routine, when StopCoroutine names it, when its script's object is destroyed or made
// inactive, or when the routine throws (the exception is logged).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		static readonly List<Coroutine> s_running = new List<Coroutine>();
		static readonly Dictionary<Type, PropertyInfo> s_isDone = new Dictionary<Type, PropertyInfo>();

		readonly MonoBehaviour m_owner;
		readonly string m_name;
		readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		object m_wait;
		int m_frame;
		bool m_atEndOfFrame;
		float m_until;
		bool m_done;

		Coroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			m_owner = owner;
			m_name = name;
			m_stack.Push(routine);
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			GameObject go = owner.m_gameObject;
			if (owner.m_destroyed || !go.m_live || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + go.m_name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine, name);
			s_running.Add(c);
			c.Advance();
			return c;
		}

		// Stops the owner's coroutines started by that name, or all of them when the name is null.
		internal static void StopAll(MonoBehaviour owner, string name)
		{
			foreach (Coroutine c in s_running)
				if ((object)c.m_owner == owner && (name == null || c.m_name == name)) c.Finish();
		}

		// Goes on with the coroutines whose wait is over: after the Updates, or at the end of the frame.
		internal static void ResumeAll(bool endOfFrame)
		{
			foreach (Coroutine c in s_running.ToArray())
			{
				if (c.m_done) continue;
				if (!c.m_owner.m_gameObject.activeInHierarchy || c.m_owner.m_destroyed) { c.Finish(); continue; }
				if (c.Ready(endOfFrame)) c.Advance();
			}
			s_running.RemoveAll(c => c.m_done);
		}

		bool Ready(bool endOfFrame)
		{
			if (m_wait is WaitForEndOfFrame) return endOfFrame && (EngineLoop.frameCount > m_frame || !m_atEndOfFrame);
			if (endOfFrame) return false;
			if (m_wait is WaitForSeconds) return EngineLoop.frameCount > m_frame && Time.time + 1e-4f >= m_until;
			if (m_wait is Coroutine) return ((Coroutine)m_wait).m_done;
			if (m_wait != null)
			{
				PropertyInfo isDone = IsDone(m_wait.GetType());
				if (isDone != null) return (bool)isDone.GetValue(m_wait, null);
			}
			return EngineLoop.frameCount > m_frame;
		}

		static PropertyInfo IsDone(Type type)
		{
			PropertyInfo p;
			if (!s_isDone.TryGetValue(type, out p))
			{
				p = type.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
				if (p != null && p.PropertyType != typeof(bool)) p = null;
				s_isDone[type] = p;
			}
			return p;
		}

		void Advance()
		{
			while (!m_done)
			{
				if (m_stack.Count == 0) { Finish(); return; }
				IEnumerator top = m_stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish();
					return;
				}
				if (m_done) return;
				if (!more) { m_stack.Pop(); continue; }
				object yielded = top.Current;
				if (yielded is IEnumerator) { m_stack.Push((IEnumerator)yielded); continue; }
				m_wait = yielded;
				m_frame = EngineLoop.frameCount;
				m_atEndOfFrame = EngineLoop.inEndOfFrame;
				if (yielded is WaitForSeconds) m_until = Time.time + ((WaitForSeconds)yielded).m_seconds;
				return;
			}
		}

		void Finish()
		{
			m_done = true;
			m_stack.Clear();
			m_wait = null;
		}
	}
}
