// Stand-in for UnityEngine.Behaviour: a component that can be switched on and off. A script that is off gets no
// Start/Update/LateUpdate/OnGUI; switching a live, awake script on calls its OnEnable.
using System;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (value && (object)mb != null && mb.m_awoken && !m_destroyed && m_gameObject.activeInHierarchy)
					Messages.Call(mb, "OnEnable");
			}
		}
	}
}
