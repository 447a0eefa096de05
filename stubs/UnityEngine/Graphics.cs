// Stand-in for UnityEngine.Graphics: nothing is drawn, so a blit leaves the target as it is.
namespace UnityEngine
{
	public class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
		}
	}
}
