// Stand-in for UnityEngine.TextAsset: a text file from the Resources folder (Resources.Load).
namespace UnityEngine
{
	public class TextAsset : Object
	{
		string m_Text;

		internal TextAsset(string text)
		{
			m_Text = text;
		}

		public string text { get { return m_Text; } }
	}
}
