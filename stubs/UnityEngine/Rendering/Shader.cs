// Stand-in for UnityEngine.Shader (Unity engine): a named shader; global properties are kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		static Dictionary<string, object> s_globals = new Dictionary<string, object>();

		/// <summary>Every name finds a (blank) shader, the same one each time.</summary>
		public static Shader Find(string name)
		{
			Shader shader;
			if (!s_shaders.TryGetValue(name, out shader))
			{
				shader = new Shader();
				shader.name = name;
				s_shaders[name] = shader;
			}
			return shader;
		}
		public static void SetGlobalFloat(string propertyName, float value) { s_globals[propertyName] = value; }
	}
}
