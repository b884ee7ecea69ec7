// Stand-in for UnityEngine.Material (Unity engine): a shader and the property values set on it (kept and
// read back); nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, object> m_properties = new Dictionary<string, object>();
		HashSet<string> m_keywords = new HashSet<string>();

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_properties = new Dictionary<string, object>(source.m_properties);
			m_keywords = new HashSet<string>(source.m_keywords);
			renderQueue = source.renderQueue;
		}
		[System.Obsolete("Creating materials from shader source string is no longer supported. Use Shader assets instead.")]
		public Material(string contents) { shader = Shader.Find("Blank"); }
		internal Material() { shader = Shader.Find("Standard"); }

		internal override Object CloneAsset() { return new Material(this); }

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public int passCount { get { return 1; } }
		public string[] shaderKeywords { get { return new List<string>(m_keywords).ToArray(); } set { m_keywords = new HashSet<string>(value ?? new string[0]); } }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		/// <summary>True for every property: the shader's property list is not known.</summary>
		public bool HasProperty(string propertyName) { return true; }
		public bool HasProperty(int nameID) { return true; }

		T Get<T>(string key, T fallback) { object v; return m_properties.TryGetValue(key, out v) && v is T ? (T)v : fallback; }
		static string Id(int nameID) { return "#" + nameID; }

		public void SetColor(string propertyName, Color color) { m_properties[propertyName] = color; }
		public void SetColor(int nameID, Color color) { m_properties[Id(nameID)] = color; }
		public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
		public Color GetColor(int nameID) { return Get(Id(nameID), Color.white); }
		public void SetFloat(string propertyName, float value) { m_properties[propertyName] = value; }
		public void SetFloat(int nameID, float value) { m_properties[Id(nameID)] = value; }
		public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
		public float GetFloat(int nameID) { return Get(Id(nameID), 0f); }
		public void SetInt(string propertyName, int value) { m_properties[propertyName] = (float)value; }
		public int GetInt(string propertyName) { return (int)Get(propertyName, 0f); }
		public void SetVector(string propertyName, Vector4 vector) { m_properties[propertyName] = vector; }
		public void SetVector(int nameID, Vector4 vector) { m_properties[Id(nameID)] = vector; }
		public Vector4 GetVector(string propertyName) { return Get(propertyName, Vector4.zero); }
		public Vector4 GetVector(int nameID) { return Get(Id(nameID), Vector4.zero); }
		public void SetMatrix(string propertyName, Matrix4x4 matrix) { m_properties[propertyName] = matrix; }
		public Matrix4x4 GetMatrix(string propertyName) { return Get(propertyName, Matrix4x4.identity); }
		public void SetTexture(string propertyName, Texture texture) { m_properties[propertyName] = texture; }
		public void SetTexture(int nameID, Texture texture) { m_properties[Id(nameID)] = texture; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public Texture GetTexture(int nameID) { return Get<Texture>(Id(nameID), null); }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_properties[propertyName + "#offset"] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + "#offset", Vector2.zero); }
		public void SetTextureScale(string propertyName, Vector2 scale) { m_properties[propertyName + "#scale"] = scale; }
		public Vector2 GetTextureScale(string propertyName) { return Get(propertyName + "#scale", Vector2.one); }
		public void SetFloatArray(string name, float[] values) { m_properties[name] = values; }
		public void SetVectorArray(string name, Vector4[] values) { m_properties[name] = values; }
		public void SetColorArray(string name, Color[] values) { m_properties[name] = values; }

		public void EnableKeyword(string keyword) { m_keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { m_keywords.Remove(keyword); }
		public bool IsKeywordEnabled(string keyword) { return m_keywords.Contains(keyword); }
		public void CopyPropertiesFromMaterial(Material mat)
		{
			m_properties = new Dictionary<string, object>(mat.m_properties);
			m_keywords = new HashSet<string>(mat.m_keywords);
		}
		public void SetPass(int pass) { }
		public void Lerp(Material start, Material end, float t)
		{
			color = Color.Lerp(start.color, end.color, t);
		}
		public string GetTag(string tag, bool searchFallbacks) { return ""; }
		public string GetTag(string tag, bool searchFallbacks, string defaultValue) { return defaultValue; }
	}
}
