// Stand-in for UnityEngine.Renderer, MeshRenderer and SkinnedMeshRenderer's base (Unity engine): holds its
// materials and settings; `material`/`materials` give this renderer's own copies as Unity does. Nothing
// is drawn.
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_sharedMaterials = new Material[0];
		bool m_instanced;
		bool m_enabled = true;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool isVisible { get { return m_enabled && (object)gameObject != null && gameObject.activeInHierarchy; } }
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
		public bool castShadows { get { return shadowCastingMode != ShadowCastingMode.Off; } set { shadowCastingMode = value ? ShadowCastingMode.On : ShadowCastingMode.Off; } }
		public bool receiveShadows { get; set; } = true;
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int lightmapIndex { get; set; } = -1;
		public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);
		public bool useLightProbes { get; set; }
		public Transform probeAnchor { get; set; }
		public Matrix4x4 localToWorldMatrix { get { return transform.localToWorldMatrix; } }
		public Matrix4x4 worldToLocalMatrix { get { return transform.worldToLocalMatrix; } }

		/// <summary>A unit box at the object's position, scaled by its world scale.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

		public Material sharedMaterial
		{
			get { return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null; }
			set { if (m_sharedMaterials.Length == 0) m_sharedMaterials = new Material[1]; m_sharedMaterials[0] = value; }
		}
		public Material[] sharedMaterials { get { return (Material[])m_sharedMaterials.Clone(); } set { m_sharedMaterials = value != null ? (Material[])value.Clone() : new Material[0]; m_instanced = false; } }
		public Material material
		{
			get
			{
				if (m_sharedMaterials.Length == 0) m_sharedMaterials = new Material[] { new Material(Shader.Find("Standard")) };
				Instance();
				return m_sharedMaterials[0];
			}
			set { sharedMaterial = value; }
		}
		public Material[] materials
		{
			get { Instance(); return (Material[])m_sharedMaterials.Clone(); }
			set { sharedMaterials = value; }
		}
		void Instance()
		{
			if (m_instanced) return;
			for (int i = 0; i < m_sharedMaterials.Length; i++)
				if (m_sharedMaterials[i] != null)
				{
					Material copy = new Material(m_sharedMaterials[i]);
					copy.name = m_sharedMaterials[i].name + " (Instance)";
					m_sharedMaterials[i] = copy;
				}
			m_instanced = true;
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties) { }
		public void GetPropertyBlock(MaterialPropertyBlock dest) { }
	}

	public class MeshRenderer : Renderer
	{
		public Mesh additionalVertexStreams { get; set; }
	}

	public sealed class MaterialPropertyBlock
	{
		public void Clear() { }
		public void SetFloat(string name, float value) { }
		public void SetColor(string name, Color value) { }
		public void SetVector(string name, Vector4 value) { }
		public void SetTexture(string name, Texture value) { }
	}
}
