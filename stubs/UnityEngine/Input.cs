// Stand-in for UnityEngine.Input: the touch screen, the mouse and the keys, fed by the host (EngineHost).
// A tap is one finger that touches the screen at a point and lifts again: in the first frame after the host's
// tap it is a touch in phase Began, with the mouse button going down at the same point (as Unity reports a
// touch as the mouse too); in the next frame the touch is Ended and the mouse button goes up; then there is
// no touch, and the mouse stays where it was. While the finger is down (those two frames), Physics.Raycast hits
// the collider of the object tapped. A touch at a point of the screen (EngineHost.Touch) hits no collider, and
// may be held: the finger then stays still (phase Stationary, the mouse button down) for the frames of the hold
// before it ends. A drag is a finger that touches one object, holds still there (Stationary) for the frames of its
// hold, moves onto another object (Moved) and lifts there (Ended); from the move on, Physics.Raycast hits the other
// object's collider. Taps made before the earlier one has ended follow it, one at a time. The back key
// (KeyCode.Escape) is down for the frame after the host presses it.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		internal Vector2 m_Position;
		internal TouchPhase m_Phase;

		public Vector2 position { get { return m_Position; } }
		public TouchPhase phase { get { return m_Phase; } }
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public sealed class Input
	{
		struct Tap
		{
			public Collider target;
			public Vector2 position;
			// a drag's: the object it ends on, and where that is
			public Collider dropTarget;
			public Vector2 dropPosition;
			public int holdFrames;
		}

		static readonly Queue<Tap> s_Taps = new Queue<Tap>();
		static Tap s_Current;
		static bool s_Touching;
		static Touch s_Touch;
		static Collider s_Target;
		static int s_HoldFrames;
		static Vector3 s_MousePosition;
		static bool s_BackPressed;
		static bool s_BackDown;

		static Input()
		{
			EngineLoop.beforeFrame += NextFrame;
		}

		public static bool multiTouchEnabled { get; set; }

		public static int touchCount { get { return s_Touching ? 1 : 0; } }

		public static Touch GetTouch(int index)
		{
			if (!s_Touching || index != 0) throw new System.ArgumentException("Index out of bounds.");
			return s_Touch;
		}

		public static Vector3 mousePosition { get { return s_MousePosition; } }

		public static bool GetMouseButtonDown(int button) { return button == 0 && s_Touching && s_Touch.m_Phase == TouchPhase.Began; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_Touching && s_Touch.m_Phase == TouchPhase.Ended; }
		public static bool GetMouseButton(int button) { return button == 0 && s_Touching && s_Touch.m_Phase != TouchPhase.Ended; }

		public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && s_BackDown; }
		public static bool GetKeyDown(string name) { return name == "escape" && s_BackDown; }

		// The collider under the finger while it touches the screen, else null (Physics.Raycast).
		internal static Collider touched { get { return s_Touching ? s_Target : null; } }

		// The host's tap on an object's collider, at the point of the screen where the object is.
		internal static void TapOn(Collider target, Vector2 position)
		{
			s_Taps.Enqueue(new Tap { target = target, position = position });
		}

		// The host's touch at a point of the screen, held still for that many frames after it begins.
		internal static void TouchAt(Vector2 position, int holdFrames)
		{
			s_Taps.Enqueue(new Tap { position = position, holdFrames = holdFrames });
		}

		// The host's drag from one object's collider to another's, holding still on the first for that many frames.
		internal static void DragOn(Collider target, Vector2 position, Collider dropTarget, Vector2 dropPosition, int holdFrames)
		{
			s_Taps.Enqueue(new Tap { target = target, position = position, dropTarget = dropTarget, dropPosition = dropPosition, holdFrames = holdFrames });
		}

		internal static void PressBack()
		{
			s_BackPressed = true;
		}

		// Moves the touch on by one frame (EngineLoop calls it as each frame starts).
		static void NextFrame()
		{
			s_BackDown = s_BackPressed;
			s_BackPressed = false;
			if (s_Touching && s_Touch.m_Phase != TouchPhase.Ended)
			{
				if (s_Touch.m_Phase != TouchPhase.Moved && s_HoldFrames-- > 0) s_Touch.m_Phase = TouchPhase.Stationary;
				else if (s_Current.dropTarget == null || s_Touch.m_Phase == TouchPhase.Moved) s_Touch.m_Phase = TouchPhase.Ended;
				else
				{
					s_Target = s_Current.dropTarget;
					s_Touch = new Touch { m_Position = s_Current.dropPosition, m_Phase = TouchPhase.Moved };
					s_MousePosition = s_Current.dropPosition;
				}
				return;
			}
			s_Touching = false;
			s_Target = null;
			if (s_Taps.Count == 0) return;
			Tap tap = s_Taps.Dequeue();
			s_Current = tap;
			s_Touching = true;
			s_Target = tap.target;
			s_HoldFrames = tap.holdFrames;
			s_Touch = new Touch { m_Position = tap.position, m_Phase = TouchPhase.Began };
			s_MousePosition = tap.position;
		}
	}
}
