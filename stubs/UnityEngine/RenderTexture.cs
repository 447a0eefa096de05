// Stand-in for UnityEngine.RenderTexture: a texture a camera renders into; nothing is drawn.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
	}
}
