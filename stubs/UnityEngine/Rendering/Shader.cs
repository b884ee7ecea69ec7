// Stand-in for UnityEngine.Shader (Unity engine): a named shader; global properties are kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		static Dictionary<string, object> s_globals = new Dictionary<string, object>();
		static Dictionary<string, int> s_ids = new Dictionary<string, int>();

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
		public bool isSupported { get { return true; } }
		public int maximumLOD { get; set; } = -1;
		public static int globalMaximumLOD { get; set; } = -1;
		public int renderQueue { get { return 2000; } }

		public static int PropertyToID(string name)
		{
			int id;
			if (!s_ids.TryGetValue(name, out id)) { id = s_ids.Count + 1; s_ids[name] = id; }
			return id;
		}
		public static void SetGlobalFloat(string propertyName, float value) { s_globals[propertyName] = value; }
		public static void SetGlobalInt(string propertyName, int value) { s_globals[propertyName] = (float)value; }
		public static void SetGlobalColor(string propertyName, Color value) { s_globals[propertyName] = value; }
		public static void SetGlobalVector(string propertyName, Vector4 value) { s_globals[propertyName] = value; }
		public static void SetGlobalTexture(string propertyName, Texture value) { s_globals[propertyName] = value; }
		public static void SetGlobalMatrix(string propertyName, Matrix4x4 value) { s_globals[propertyName] = value; }
		public static float GetGlobalFloat(string propertyName) { object v; return s_globals.TryGetValue(propertyName, out v) && v is float ? (float)v : 0f; }
		public static Color GetGlobalColor(string propertyName) { object v; return s_globals.TryGetValue(propertyName, out v) && v is Color ? (Color)v : Color.clear; }
		public static Vector4 GetGlobalVector(string propertyName) { object v; return s_globals.TryGetValue(propertyName, out v) && v is Vector4 ? (Vector4)v : Vector4.zero; }
		public static void EnableKeyword(string keyword) { }
		public static void DisableKeyword(string keyword) { }
		public static void WarmupAllShaders() { }
	}
}
