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
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
		public bool receiveShadows { get; set; } = true;

		public Material sharedMaterial
		{
			get { return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null; }
			// Unlike Unity, setting this after material or materials was read leaves m_instanced
			// set, so a later material read returns the assigned material itself, not a copy.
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
	}

	public class MeshRenderer : Renderer
	{
	}
}
