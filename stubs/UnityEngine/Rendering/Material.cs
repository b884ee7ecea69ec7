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
		internal Material() { shader = Shader.Find("Standard"); }

		internal override Object CloneAsset() { return new Material(this); }

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		/// <summary>True for every property: the shader's property list is not known.</summary>
		public bool HasProperty(string propertyName) { return true; }

		/// <summary>
		/// An unset property, or one stored with another type, gives the fixed fallback passed in
		/// here; in Unity an unset value comes from the material's shader.
		/// </summary>
		T Get<T>(string key, T fallback) { object v; return m_properties.TryGetValue(key, out v) && v is T ? (T)v : fallback; }

		public void SetColor(string propertyName, Color color) { m_properties[propertyName] = color; }
		public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
		public void SetFloat(string propertyName, float value) { m_properties[propertyName] = value; }
		public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
		public void SetVector(string propertyName, Vector4 vector) { m_properties[propertyName] = vector; }
		public Vector4 GetVector(string propertyName) { return Get(propertyName, Vector4.zero); }
		public void SetTexture(string propertyName, Texture texture) { m_properties[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
	}
}
