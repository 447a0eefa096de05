// Stand-in for the SysFont plug-in's text label (SysFontText): holds the text and colour the game
// sets and measures the text in pixels (a character is one font size wide, half for ASCII, a line
// one font size high). Nothing is drawn; the label's quad is scaled to that size, as SysFont does.
using UnityEngine;

public class SysFontText : MonoBehaviour
{
	[SerializeField] protected string _text = "";
	[SerializeField] protected Color _fontColor = Color.white;
	[SerializeField] protected int _fontSize = 36;

	public string Text
	{
		get { return _text; }
		set { _text = value ?? ""; }
	}

	public Color FontColor
	{
		get { return _fontColor; }
		set { _fontColor = value; }
	}

	public int TextWidthPixels
	{
		get
		{
			int widest = 0;
			foreach (string line in _text.Split('\n')) {
				int width = 0;
				foreach (char c in line) width += c < 128 ? _fontSize / 2 : _fontSize;
				if (width > widest) widest = width;
			}
			return widest;
		}
	}

	public int TextHeightPixels
	{
		get { return _text.Split('\n').Length * _fontSize; }
	}

	public void UpdateScale()
	{
		transform.localScale = new Vector3(TextWidthPixels, TextHeightPixels, transform.localScale.z);
	}

	// Renders the text again (after the app resumes); there is no texture to render.
	public void Redraw() { }
}
