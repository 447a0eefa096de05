// Part of the engine stand-in: what the host program (the start) uses to play the player's and the phone's part,
// besides EngineLoop (Step, Run, Pause, Quit), Resources.Load and Object.Instantiate (the start view).
//   EngineHost.ResourcesPath   the Resources folder (default: "Resources" beside the program)
//   EngineHost.DataPath        the data folder: Application.persistentDataPath, where PlayerPrefs.txt is kept;
//                              Application.temporaryCachePath is its "Cache" folder (default: "Data" beside the
//                              program)
//   EngineHost.Tap(name)       a tap on the active object of that name (or that shows that text or sprite) that has
//                              a collider (of several, the newest that a camera sees on the screen, else the newest;
//                              a path "Parent/Child" tells them apart, and "NAME#N" is the Nth of them in the order
//                              they were made): the touch begins in the next frame and ends in the one after (Input,
//                              Physics.Raycast), so run two frames or more. With no such object, a click on the
//                              OnGUI control with that label in the next frame (GUI). False when there is neither.
//   EngineHost.Drag(from, to)  a drag from one such object onto another: the finger holds still on the first for
//                              HoldTime seconds (a long press), then moves onto the second and lifts there, one frame
//                              each. False when either is missing.
//   EngineHost.Touch(x, y, s)  a touch at the point (x, y) of the screen, in pixels from its bottom-left corner,
//                              that hits no object's collider, held still for s seconds (0: a tap) (Input).
//   EngineHost.Type(text)      types the text into the on-screen keyboard and confirms it (TouchScreenKeyboard);
//                              false when no keyboard is open.
//   EngineHost.Back()          presses the back key (KeyCode.Escape) for the next frame.
//   EngineHost.ScreenText()    what the screen shows, as text (below).
// The screen text: the trees of active objects under the roots of the active cameras, then the other trees at the
// scene's root (views instantiated there), one object a line,
// indented two spaces a level, keeping only the objects that show a text or can be tapped and the objects
// above them. A line is the object's name, "[tap]" if it has an enabled collider, and the text its labels show
// in quotes, and the sprite its image shows in <>. A label is a script with a string field or property named
// "text" or "Text" (exSpriteFont.text, SysFontText.Text), an image one with "spriteName" (exSprite); empty
// texts, and those of a label switched off or on an object whose renderer is off, are left out. Then the OnGUI
// controls of the last frame ("button: Exit"), and the on-screen keyboard if it is open.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static class EngineHost
	{
		static string s_ResourcesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
		static string s_DataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
		static readonly Dictionary<string, MemberInfo> s_TextMembers = new Dictionary<string, MemberInfo>();

		public static string ResourcesPath
		{
			get { return s_ResourcesPath; }
			set
			{
				s_ResourcesPath = value;
				Resources.Forget();
			}
		}

		public static string DataPath
		{
			get { return s_DataPath; }
			set { s_DataPath = value; }
		}

		public const float HoldTime = 0.6f;

		public static bool Tap(string name)
		{
			Collider collider = Touchable(name);
			if (collider == null) return GUI.Click(name);
			Input.TapOn(collider, ScreenPoint(collider.gameObject));
			return true;
		}

		public static bool Drag(string from, string to)
		{
			Collider a = Touchable(from), b = Touchable(to);
			if (a == null || b == null) return false;
			Input.DragOn(a, ScreenPoint(a.gameObject), b, ScreenPoint(b.gameObject), (int)Math.Round(HoldTime / Time.step));
			return true;
		}

		// The enabled collider of the active object of that name: of several, the newest that a camera sees, else
		// the newest; "NAME#N" is the Nth of them in the order they were made (those a camera sees, if any). Null
		// when there is none.
		static Collider Touchable(string name)
		{
			int hash = name.LastIndexOf('#'), nth;
			if (hash < 0 || !int.TryParse(name.Substring(hash + 1), out nth)) nth = 0;
			else name = name.Substring(0, hash);
			List<Collider> all = new List<Collider>(), seen = new List<Collider>();
			foreach (GameObject go in GameObject.s_scene)
			{
				if (!go.activeInHierarchy || !Named(go, name)) continue;
				Collider c = go.GetComponent<Collider>();
				if (c == null || !c.enabled) continue;
				all.Add(c);
				if (Seeing(go) != null) seen.Add(c);
			}
			List<Collider> found = seen.Count > 0 ? seen : all;
			if (nth == 0) nth = found.Count;
			return nth >= 1 && nth <= found.Count ? found[nth - 1] : null;
		}

		public static void Touch(float x, float y, float seconds)
		{
			Input.TouchAt(new Vector2(x, y), (int)Math.Round(seconds / Time.step));
		}

		public static bool Type(string text)
		{
			return TouchScreenKeyboard.Type(text);
		}

		public static void Back()
		{
			Input.PressBack();
		}

		public static string ScreenText()
		{
			StringBuilder screen = new StringBuilder();
			List<Transform> roots = new List<Transform>();
			foreach (Camera camera in ActiveCameras())
			{
				Transform root = Root(camera.gameObject);
				if (!roots.Contains(root)) roots.Add(root);
			}
			// then the views instantiated at the scene's root, which the cameras see as well
			foreach (GameObject go in GameObject.s_scene.ToArray())
			{
				if ((object)go.transform.m_parent == null && !roots.Contains(go.transform)) roots.Add(go.transform);
			}
			foreach (Transform root in roots) Print(root, 0, screen);
			foreach (string control in GUI.s_Shown) screen.Append("OnGUI ").Append(control).Append('\n');
			TouchScreenKeyboard keyboard = TouchScreenKeyboard.s_Open;
			if (keyboard != null && keyboard.active) screen.Append("keyboard: \"").Append(keyboard.text).Append("\"\n");
			return screen.ToString();
		}

		// Whether the object has that name, or that path of names ending with it ("Parent/Child").
		static bool Named(GameObject go, string name)
		{
			string[] parts = name.Split('/');
			Transform t = go.transform;
			for (int i = parts.Length - 1; i >= 0; i--, t = t.m_parent)
				if ((object)t == null || (t.m_gameObject.name != parts[i] && (i < parts.Length - 1 || !Shows(go, parts[i])))) return false;
			return true;
		}

		static bool Shows(GameObject go, string text)
		{
			foreach (Component c in go.m_components)
				if (Text(c) == text || Text(c, "spriteName") == text) return true;
			return false;
		}

		static Transform Root(GameObject go)
		{
			Transform t = go.transform;
			while ((object)t.m_parent != null) t = t.m_parent;
			return t;
		}

		static List<Camera> ActiveCameras()
		{
			List<Camera> cameras = new List<Camera>();
			foreach (Object found in Object.FindSceneObjectsOfType(typeof(Camera)))
			{
				Camera camera = (Camera)found;
				if (camera.enabled && camera.gameObject.activeInHierarchy) cameras.Add(camera);
			}
			return cameras;
		}

		// The first active camera that has the object's place on its screen, or null.
		static Camera Seeing(GameObject go)
		{
			foreach (Camera camera in ActiveCameras())
			{
				Vector3 v = camera.WorldToViewportPoint(go.transform.position);
				if (v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f && (camera.orthographic || v.z > 0f)) return camera;
			}
			return null;
		}

		// Where the object is on the screen, seen by a camera that has it on its screen, else by an active camera
		// under the same root (else the first active camera); the middle of the screen when none sees it.
		static Vector2 ScreenPoint(GameObject go)
		{
			Camera seeing = Seeing(go);
			if (seeing == null) foreach (Camera camera in ActiveCameras())
			{
				if ((object)Root(camera.gameObject) == (object)Root(go))
				{
					seeing = camera;
					break;
				}
				if (seeing == null) seeing = camera;
			}
			Vector3 point = seeing != null ? seeing.WorldToScreenPoint(go.transform.position) : Vector3.zero;
			if (seeing == null || float.IsNaN(point.x) || float.IsInfinity(point.x) || float.IsNaN(point.y) || float.IsInfinity(point.y))
				return new Vector2(Screen.width / 2f, Screen.height / 2f);
			return new Vector2(point.x, point.y);
		}

		// Prints the object's line and those of its children that show something; false when nothing is shown.
		static bool Print(Transform t, int depth, StringBuilder screen)
		{
			GameObject go = t.m_gameObject;
			if (!go.activeSelf) return false;
			StringBuilder line = new StringBuilder().Append(' ', depth * 2).Append(go.name);
			bool shows = false;
			Collider collider = go.GetComponent<Collider>();
			if (collider != null && collider.enabled)
			{
				line.Append(" [tap]");
				shows = true;
			}
			Renderer renderer = go.GetComponent<Renderer>();
			foreach (Component c in go.m_components)
			{
				if ((renderer != null && !renderer.enabled) || (c is Behaviour && !((Behaviour)c).enabled)) continue;
				string text = Text(c);
				string sprite = Text(c, "spriteName");
				if (!string.IsNullOrEmpty(sprite)) line.Append(" <").Append(sprite).Append('>');
				shows |= !string.IsNullOrEmpty(sprite);
				if (string.IsNullOrEmpty(text)) continue;
				line.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
				shows = true;
			}
			int at = screen.Length;
			screen.Append(line).Append('\n');
			bool below = false;
			foreach (Transform child in t.m_children.ToArray())
				below |= Print(child, depth + 1, screen);
			if (!shows && !below) screen.Length = at;
			return shows || below;
		}

		// The text a label script shows: its string field or property "text" or "Text" (or the names given), if it
		// has one.
		static string Text(Component c, params string[] names)
		{
			Type type = c.GetType();
			if (type.Assembly == typeof(Object).Assembly) return null;
			if (names.Length == 0) names = new[] { "text", "Text" };
			MemberInfo member;
			string key = type.FullName + ":" + names[0];
			if (!s_TextMembers.TryGetValue(key, out member))
			{
				foreach (string name in names)
				{
					PropertyInfo p = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
					FieldInfo f = type.GetField(name, BindingFlags.Instance | BindingFlags.Public);
					if (p != null && p.PropertyType == typeof(string) && p.GetGetMethod() != null) member = p;
					else if (f != null && f.FieldType == typeof(string)) member = f;
					if (member != null) break;
				}
				s_TextMembers[key] = member;
			}
			try
			{
				if (member is PropertyInfo) return (string)((PropertyInfo)member).GetValue(c, null);
				if (member is FieldInfo) return (string)((FieldInfo)member).GetValue(c);
			}
			catch (Exception)
			{
			}
			return null;
		}
	}
}
