// Stand-in for UnityEngine.Texture: an image's size and sampling settings. The renderer draws nothing, so no
// pixels are kept.
namespace UnityEngine
{
	public enum TextureWrapMode
	{
		Repeat,
		Clamp
	}

	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public virtual int width { get { return m_Width; } }
		public virtual int height { get { return m_Height; } }

		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; }
	}
}
