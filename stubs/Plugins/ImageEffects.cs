// Stand-ins for the image effects of Unity's Standard Assets (ImageEffectBase, VortexEffect,
// Fisheye): camera components that hold their shader and settings; nothing is rendered.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
	public Shader shader;
	Material m_material;

	// The material made from the shader, on first use.
	protected Material material
	{
		get
		{
			if (m_material == null) {
				m_material = new Material();
				m_material.shader = shader;
			}
			return m_material;
		}
	}
}

public class VortexEffect : ImageEffectBase
{
	public Vector2 radius;
	public float angle;
	public Vector2 center;
}

public class Fisheye : MonoBehaviour
{
	public float strengthX;
	public float strengthY;
	public Shader fishEyeShader;
}
