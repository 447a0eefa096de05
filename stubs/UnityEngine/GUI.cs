// Stand-ins for UnityEngine.GUI, GUILayout and GUILayoutOption: the immediate-mode controls of the OnGUI menus.
// Nothing is drawn: each frame's OnGUI pass records the controls it shows (their kind and label, for the host's
// screen print), and a click that the host makes on a label (EngineHost.Tap) goes, in the next frame's pass, to
// the first clickable control with that label: a button returns true, a toggle flips, a selection grid selects
// that entry. A click no control takes in that frame is dropped. A window's contents are drawn at once.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUI
	{
		public delegate void WindowFunction(int id);

		// the controls shown in this frame's OnGUI pass, as "kind: label"
		internal static readonly List<string> s_Shown = new List<string>();
		// the labels of the clickable controls shown in this frame's pass
		internal static readonly List<string> s_Clickable = new List<string>();
		static string s_Pending;
		static string s_Click;

		static GUI()
		{
			EngineLoop.beforeFrame += NextFrame;
		}

		public static Matrix4x4 matrix { get; set; }

		public static bool Button(Rect position, string text) { return Clicked("button", text); }
		public static bool Toggle(Rect position, bool value, string text) { return Clicked("toggle", text) ? !value : value; }
		public static void Label(Rect position, string text) { Show("label", text); }
		public static string TextArea(Rect position, string text) { Show("text", text); return text; }
		public static string TextField(Rect position, string text, int maxLength) { Show("text", text); return text; }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DragWindow() { }

		// The host's click on a control of this label, for the next frame; false when no clickable control
		// of this label is shown.
		internal static bool Click(string label)
		{
			if (!s_Clickable.Contains(label)) return false;
			s_Pending = label;
			return true;
		}

		internal static void Show(string kind, string text)
		{
			s_Shown.Add(kind + ": " + text);
		}

		internal static bool Clicked(string kind, string text)
		{
			Show(kind, text);
			s_Clickable.Add(text);
			if (s_Click == null || s_Click != text) return false;
			s_Click = null;
			return true;
		}

		static void NextFrame()
		{
			s_Shown.Clear();
			s_Clickable.Clear();
			s_Click = s_Pending;
			s_Pending = null;
		}
	}

	public sealed class GUILayoutOption
	{
	}

	public class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Clicked("button", text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Clicked("toggle", text) ? !value : value; }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Show("label", text); }
		public static void Box(Texture image, params GUILayoutOption[] options) { }

		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
		{
			for (int i = 0; i < texts.Length; i++)
				if (GUI.Clicked("choice", texts[i])) selected = i;
			return selected;
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }

		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }

		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
		{
			GUI.Show("window", text);
			func(id);
			return screenRect;
		}
	}
}
