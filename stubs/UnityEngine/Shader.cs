// Stand-in for the Unity engine: Shader (a named handle; property names map to stable ids).
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Shader : Object
	{
		static readonly Dictionary<string, int> s_propertyIds = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		// No shader assets exist here, so every name finds its one shader.
		public static Shader Find(string name)
		{
			lock (s_shaders)
			{
				Shader shader;
				if (!s_shaders.TryGetValue(name, out shader) || shader == null)
				{
					shader = new Shader();
					shader.name = name;
					s_shaders[name] = shader;
				}
				return shader;
			}
		}

		public static int PropertyToID(string name)
		{
			lock (s_propertyIds)
			{
				int id;
				if (!s_propertyIds.TryGetValue(name, out id))
				{
					id = s_propertyIds.Count + 1;
					s_propertyIds[name] = id;
				}
				return id;
			}
		}
	}
}
