// Stand-in for UnityEngine.TouchScreenKeyboard: the phone's on-screen keyboard. Open shows it (active) with its
// text; the host types the text (EngineHost.Type), which closes the keyboard as when the player confirms.
namespace UnityEngine
{
	public enum TouchScreenKeyboardType
	{
		Default,
		ASCIICapable,
		NumbersAndPunctuation,
		URL,
		NumberPad,
		PhonePad,
		NamePhonePad,
		EmailAddress
	}

	public class TouchScreenKeyboard
	{
		// the keyboard on the screen, if one is open
		internal static TouchScreenKeyboard s_Open;

		internal TouchScreenKeyboardType m_Type;

		public bool active { get; set; }
		public string text { get; set; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
		{
			if (s_Open != null) s_Open.active = false;
			s_Open = new TouchScreenKeyboard { text = text ?? string.Empty, m_Type = keyboardType, active = true };
			return s_Open;
		}

		// The host types the text and confirms it; false when no keyboard is open.
		internal static bool Type(string text)
		{
			TouchScreenKeyboard keyboard = s_Open;
			if (keyboard == null || !keyboard.active) return false;
			keyboard.text = text;
			keyboard.active = false;
			s_Open = null;
			return true;
		}
	}
}
