// Stand-in for UnityEngine.Material: holds the shader, main texture, colour and the named properties the game
// sets; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

		public Material()
		{
			color = Color.white;
		}

		// A copy with the same shader and properties (what a renderer's own material starts as).
		internal Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			m_Properties = new Dictionary<string, object>(source.m_Properties);
		}

		public Shader shader { get; set; }

		public Texture mainTexture
		{
			get { return Get<Texture>("_MainTex"); }
			set { m_Properties["_MainTex"] = value; }
		}

		public Color color
		{
			get { return Get<Color>("_Color"); }
			set { m_Properties["_Color"] = value; }
		}

		public void SetColor(string propertyName, Color color) { m_Properties[propertyName] = color; }
		public void SetFloat(string propertyName, float value) { m_Properties[propertyName] = value; }
		public void SetTexture(string propertyName, Texture texture) { m_Properties[propertyName] = texture; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_Properties[propertyName + "_Offset"] = offset; }
		public void SetTextureScale(string propertyName, Vector2 scale) { m_Properties[propertyName + "_Scale"] = scale; }

		// Without shader sources, a property counts as present once it has been set.
		public bool HasProperty(string propertyName) { return m_Properties.ContainsKey(propertyName); }

		T Get<T>(string propertyName)
		{
			object value;
			return m_Properties.TryGetValue(propertyName, out value) && value is T ? (T)value : default(T);
		}
	}
}
