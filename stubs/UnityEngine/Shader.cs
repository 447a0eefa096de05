// Stand-in for UnityEngine.Shader: a shader known by its name. Shader.Find gives one object a name.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			Shader shader;
			if (!s_Shaders.TryGetValue(name, out shader))
			{
				shader = new Shader();
				shader.name = name;
				s_Shaders[name] = shader;
			}
			return shader;
		}
	}
}
