// Stand-in for UnityEngine.MonoBehaviour, the base of the game's scripts: the engine calls their Awake,
// OnEnable, Start, Update, LateUpdate, OnGUI, OnDestroy and OnApplicationPause/Focus/Quit by name (EngineLoop),
// and runs their coroutines (Coroutine.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		// the live scripts, in the order they were made
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();

		[NonSerialized] internal bool m_awoken;
		[NonSerialized] internal bool m_started;

		// Awake the first time the script's object is active, then OnEnable if the script is on.
		internal void Wake()
		{
			if (!m_awoken)
			{
				m_awoken = true;
				Messages.Call(this, "Awake");
			}
			if (enabled && !m_destroyed && m_gameObject.activeInHierarchy) Messages.Call(this, "OnEnable");
		}

		// whether the frame loop calls the script: live, awake, on, and its object active
		internal bool Runs
		{
			get { return !m_destroyed && m_awoken && enabled && m_gameObject.activeInHierarchy; }
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null, false); }

		public Coroutine StartCoroutine(string methodName, object value) { return StartCoroutine(methodName, value, true); }

		Coroutine StartCoroutine(string methodName, object value, bool withValue)
		{
			object routine;
			// A method that is no coroutine has run as a plain call, as in Unity.
			bool found = Messages.Call(this, methodName, value, withValue, out routine);
			if (!(routine is IEnumerator))
			{
				if (!found) Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Coroutine.Start(this, (IEnumerator)routine, methodName);
		}

		// Stops the coroutines of this script that were started by that name.
		public void StopCoroutine(string methodName) { Coroutine.StopAll(this, methodName); }
	}
}
