// Part of the engine stand-in: the frame loop that the host drives (Unity's player loop). Step() runs one frame
// of Time.step (1/30 s); Run(seconds) runs frames for that long. Each frame, in Unity's order:
//   Time advances; Start for the scripts that have not started; Update; the coroutines that wait for a frame,
//   for seconds, for another coroutine or for a WWW; LateUpdate; OnGUI; the coroutines that wait for the end of
//   the frame. The objects destroyed meanwhile go after the Updates and the coroutines, after LateUpdate, and
//   at the end of the frame.
// A script runs when it is live, awake, enabled and its object is active (MonoBehaviour.Runs).
// For the rest of the engine: beforeFrame is called at the start of each frame, after Time advances (Input
// uses it to move the touches on by one frame); frameCount is the number of the frame running (0 before any).
using System;
using System.Collections;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static int frameCount;
		internal static bool inEndOfFrame;
		internal static Action beforeFrame;

		static double s_time;
		static double s_realtime;

		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / Time.step - 1e-3);
			for (int i = 0; i < frames; i++) Step();
		}

		public static void Step()
		{
			frameCount++;
			Time.deltaTime = Time.step * Time.timeScale;
			s_time += Time.deltaTime;
			s_realtime += Time.step;
			Time.time = (float)s_time;
			Time.realtimeSinceStartup = (float)s_realtime;
			if (beforeFrame != null) beforeFrame();
			Object.FlushDestroyed();

			MonoBehaviour[] scripts = MonoBehaviour.s_behaviours.ToArray();
			foreach (MonoBehaviour mb in scripts)
			{
				if (!mb.Runs || mb.m_started) continue;
				mb.m_started = true;
				object routine;
				Messages.Call(mb, "Start", null, false, out routine);
				if (routine is IEnumerator && mb.Runs) mb.StartCoroutine((IEnumerator)routine);
			}
			Call(scripts, "Update");
			Coroutine.ResumeAll(false);
			Object.FlushDestroyed();
			Call(MonoBehaviour.s_behaviours.ToArray(), "LateUpdate");
			Object.FlushDestroyed();
			Call(MonoBehaviour.s_behaviours.ToArray(), "OnGUI");
			inEndOfFrame = true;
			Coroutine.ResumeAll(true);
			inEndOfFrame = false;
			Object.FlushDestroyed();
		}

		static void Call(MonoBehaviour[] scripts, string message)
		{
			foreach (MonoBehaviour mb in scripts)
				if (mb.m_started && mb.Runs) Messages.Call(mb, message);
		}

		// The app goes to the background (true) or comes back (false): OnApplicationPause, then OnApplicationFocus.
		public static void Pause(bool paused)
		{
			Send("OnApplicationPause", paused);
			Send("OnApplicationFocus", !paused);
		}

		// The app ends, as a phone ends it: it goes to the background first (OnApplicationPause(true),
		// OnApplicationFocus(false)), then OnApplicationQuit.
		public static void Quit()
		{
			Pause(true);
			Send("OnApplicationQuit", null);
		}

		static void Send(string message, object value)
		{
			foreach (MonoBehaviour mb in MonoBehaviour.s_behaviours.ToArray())
				if (!mb.m_destroyed && mb.m_awoken && mb.m_gameObject.activeInHierarchy) Messages.Call(mb, message, value, value != null);
		}
	}
}
