// Stand-ins for UnityEngine.Animation, AnimationClip and AnimationState: the legacy animation player, on a clock.
// Nothing moves on screen; a clip is its name, its length in seconds, whether it loops, and its events. Playing
// a clip runs its state's time on with the frames (EngineLoop); at each event's time the clip calls the event's
// function on the scripts of the animation's object (SendMessage, with the event's parameter if it has one),
// which is how the game's screens hear that a stage of an animation was reached. A clip that doesn't loop stops
// at its end, and its time goes back to 0, as Stop does. A live Animation that plays automatically starts its
// default clip (`clip`, else the first of `clips`) when its object is first active.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		// an event of the clip: the function called at that time, and its argument (none when null)
		[Serializable]
		internal sealed class Event
		{
			public float time;
			public string function;
			public object parameter;
		}

		public float length { get; internal set; }
		internal bool loop;
		internal Event[] events = new Event[0];
	}

	public sealed class AnimationState
	{
		internal AnimationClip m_Clip;
		internal bool m_Playing;
		float m_Time;

		public float time
		{
			get { return m_Time; }
			set { m_Time = value; }
		}

		// Runs the state's time on by dt, calling the events passed on the way (those at 0 too, when the state
		// starts from 0), and stopping at the end of a clip that doesn't loop.
		internal void Advance(float dt, GameObject target)
		{
			if (dt <= 0f) return;
			float length = m_Clip.length;
			float from = m_Time, to = m_Time + dt;
			while (true)
			{
				float end = Math.Min(to, length);
				foreach (AnimationClip.Event e in m_Clip.events)
					if (m_Playing && (e.time > from || (from == 0f && e.time == 0f)) && e.time <= end)
						target.SendMessage(e.function, e.parameter, SendMessageOptions.RequireReceiver);
				// an event may have stopped the state, or played another clip
				if (!m_Playing) return;
				if (to < length)
				{
					m_Time = to;
					return;
				}
				if (!m_Clip.loop || length <= 0f)
				{
					m_Playing = false;
					m_Time = 0f;
					return;
				}
				from = 0f;
				to -= length;
			}
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		static readonly List<Animation> s_Playing = new List<Animation>();

		[SerializeField]
		AnimationClip[] clips = new AnimationClip[0];
		[SerializeField]
		AnimationClip m_Clip;
		[SerializeField]
		bool m_PlayAutomatically = true;
		[NonSerialized]
		List<AnimationState> m_States;
		[NonSerialized]
		bool m_Started;

		static Animation()
		{
			EngineLoop.beforeFrame += Tick;
		}

		public AnimationClip clip
		{
			get { return m_Clip != null ? m_Clip : clips.Length > 0 ? clips[0] : null; }
			set { m_Clip = value; }
		}

		public bool playAutomatically
		{
			get { return m_PlayAutomatically; }
			set { m_PlayAutomatically = value; }
		}

		public bool isPlaying
		{
			get
			{
				AutoPlay();
				foreach (AnimationState state in States) if (state.m_Playing) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AutoPlay();
			AnimationState state = State(name);
			return state != null && state.m_Playing;
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState state = State(name);
			return state != null ? state.m_Clip : null;
		}

		public bool Play()
		{
			AnimationClip main = clip;
			return main != null && Play(main.name);
		}

		// Plays the clip of that name, from its state's time, and stops the others; false if there is none.
		public bool Play(string animation)
		{
			AnimationState state = State(animation);
			if (state == null) return false;
			m_Started = true;
			foreach (AnimationState other in States)
				if (other != state) Rewind(other);
			state.m_Playing = true;
			if (!s_Playing.Contains(this)) s_Playing.Add(this);
			return true;
		}

		public void CrossFade(string animation) { Play(animation); }

		public void Stop()
		{
			foreach (AnimationState state in States) Rewind(state);
		}

		public void Stop(string name)
		{
			AnimationState state = State(name);
			if (state != null) Rewind(state);
		}

		public IEnumerator GetEnumerator() { return States.GetEnumerator(); }

		static void Rewind(AnimationState state)
		{
			state.m_Playing = false;
			state.time = 0f;
		}

		List<AnimationState> States
		{
			get
			{
				if (m_States == null)
				{
					m_States = new List<AnimationState>();
					foreach (AnimationClip c in clips)
						if (c != null) m_States.Add(new AnimationState { m_Clip = c });
					if (m_Clip != null && State(m_Clip.name) == null) m_States.Add(new AnimationState { m_Clip = m_Clip });
				}
				return m_States;
			}
		}

		AnimationState State(string name)
		{
			foreach (AnimationState state in States)
				if (state.m_Clip.name == name) return state;
			return null;
		}

		bool Runs { get { return !m_destroyed && m_gameObject.m_live && enabled && m_gameObject.activeInHierarchy; } }

		// A live animation that plays automatically starts its default clip once its object is active.
		void AutoPlay()
		{
			if (m_Started || !m_PlayAutomatically || !Runs) return;
			m_Started = true;
			Play();
		}

		// Each frame: starts the animations that play automatically, and runs on the time of those playing.
		static void Tick()
		{
			foreach (Object found in FindSceneObjectsOfType(typeof(Animation)))
				((Animation)found).AutoPlay();
			foreach (Animation animation in s_Playing.ToArray())
			{
				if (animation.Runs)
					foreach (AnimationState state in animation.States.ToArray())
						if (state.m_Playing) state.Advance(Time.deltaTime, animation.m_gameObject);
				if (animation.m_destroyed || !animation.States.Exists(state => state.m_Playing)) s_Playing.Remove(animation);
			}
		}
	}

	public partial class GameObject
	{
		public Animation animation { get { return GetComponent<Animation>(); } }
	}

	public partial class Component
	{
		public Animation animation { get { return GetComponent<Animation>(); } }
	}
}
