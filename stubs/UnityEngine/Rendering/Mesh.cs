// Stand-in for UnityEngine.Mesh and MeshFilter (Unity engine): vertex data kept in memory, bounds computed
// from the vertices; nothing is uploaded.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		Vector3[] m_normals = new Vector3[0];
		Vector4[] m_tangents = new Vector4[0];
		Vector2[] m_uv = new Vector2[0];
		Vector2[] m_uv2 = new Vector2[0];
		Color[] m_colors = new Color[0];
		List<int[]> m_submeshes = new List<int[]> { new int[0] };
		BoneWeight[] m_boneWeights = new BoneWeight[0];
		Matrix4x4[] m_bindposes = new Matrix4x4[0];
		Bounds m_bounds;

		public Mesh() { }

		internal override Object CloneAsset()
		{
			Mesh copy = (Mesh)MemberwiseClone();
			copy.m_submeshes = new List<int[]>();
			foreach (int[] tris in m_submeshes) copy.m_submeshes.Add((int[])tris.Clone());
			return copy;
		}
		/// <summary>
		/// Setting vertices recalculates the bounds in this stub; Unity does not do this when
		/// vertices are set, only when triangles are assigned.
		/// </summary>
		public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; RecalculateBounds(); } }
		public Vector3[] normals { get { return (Vector3[])m_normals.Clone(); } set { m_normals = Copy(value); } }
		public Vector4[] tangents { get { return (Vector4[])m_tangents.Clone(); } set { m_tangents = Copy(value); } }
		public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = Copy(value); } }
		public Vector2[] uv2 { get { return (Vector2[])m_uv2.Clone(); } set { m_uv2 = Copy(value); } }
		public Color[] colors { get { return (Color[])m_colors.Clone(); } set { m_colors = Copy(value); } }
		public Color32[] colors32
		{
			get { Color32[] c = new Color32[m_colors.Length]; for (int i = 0; i < c.Length; i++) c[i] = m_colors[i]; return c; }
			set { m_colors = new Color[value != null ? value.Length : 0]; for (int i = 0; i < m_colors.Length; i++) m_colors[i] = value[i]; }
		}
		public int[] triangles
		{
			get { List<int> all = new List<int>(); foreach (int[] s in m_submeshes) all.AddRange(s); return all.ToArray(); }
			set { m_submeshes = new List<int[]> { Copy(value) }; }
		}
		public BoneWeight[] boneWeights { get { return (BoneWeight[])m_boneWeights.Clone(); } set { m_boneWeights = Copy(value); } }
		public Matrix4x4[] bindposes { get { return (Matrix4x4[])m_bindposes.Clone(); } set { m_bindposes = Copy(value); } }
		public Bounds bounds { get { return m_bounds; } set { m_bounds = value; } }
		public int subMeshCount
		{
			get { return m_submeshes.Count; }
			set { while (m_submeshes.Count < value) m_submeshes.Add(new int[0]); while (m_submeshes.Count > value && value > 0) m_submeshes.RemoveAt(m_submeshes.Count - 1); }
		}

		static T[] Copy<T>(T[] value) { return value != null ? (T[])value.Clone() : new T[0]; }

		public int[] GetTriangles(int submesh) { return (int[])m_submeshes[submesh].Clone(); }

		public void Clear() { Clear(true); }
		public void Clear(bool keepVertexLayout)
		{
			m_vertices = new Vector3[0]; m_normals = new Vector3[0]; m_tangents = new Vector4[0];
			m_uv = new Vector2[0]; m_uv2 = new Vector2[0]; m_colors = new Color[0];
			m_submeshes = new List<int[]> { new int[0] }; m_bounds = new Bounds();
		}
		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0) { m_bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_vertices[0], Vector3.zero);
			foreach (Vector3 v in m_vertices) b.Encapsulate(v);
			m_bounds = b;
		}
		/// <summary>Area-weighted face normals averaged per vertex.</summary>
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_vertices.Length];
			foreach (int[] tris in m_submeshes)
				for (int i = 0; i + 2 < tris.Length; i += 3)
				{
					Vector3 a = m_vertices[tris[i]], b = m_vertices[tris[i + 1]], c = m_vertices[tris[i + 2]];
					Vector3 face = Vector3.Cross(b - a, c - a);
					n[tris[i]] += face; n[tris[i + 1]] += face; n[tris[i + 2]] += face;
				}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_normals = n;
		}

		/// <summary>Joins the meshes' vertices (moved by each transform) and triangles.</summary>
		public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
		/// <summary>
		/// Takes only submesh 0 of each mesh, where Unity uses each instance's submesh index. Only
		/// vertices, normals, uvs and colours are carried, and a channel is kept only when its
		/// count matches the vertex count (one mesh without normals drops all normals). Tangents,
		/// uv2, bone weights and bind poses are not combined, unlike Unity, which combines them.
		/// </summary>
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> verts = new List<Vector3>();
			List<Vector3> norms = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<Color> cols = new List<Color>();
			List<int[]> subs = new List<int[]>();
			List<int> merged = new List<int>();
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null) continue;
				int offset = verts.Count;
				foreach (Vector3 v in ci.mesh.m_vertices) verts.Add(useMatrices ? ci.transform.MultiplyPoint3x4(v) : v);
				foreach (Vector3 v in ci.mesh.m_normals) norms.Add(useMatrices ? ci.transform.MultiplyVector(v).normalized : v);
				uvs.AddRange(ci.mesh.m_uv);
				cols.AddRange(ci.mesh.m_colors);
				int[] tris = ci.mesh.GetTriangles(0);
				for (int i = 0; i < tris.Length; i++) tris[i] += offset;
				if (mergeSubMeshes) merged.AddRange(tris); else subs.Add(tris);
			}
			m_vertices = verts.ToArray();
			m_normals = norms.Count == verts.Count ? norms.ToArray() : new Vector3[0];
			m_uv = uvs.Count == verts.Count ? uvs.ToArray() : new Vector2[0];
			m_colors = cols.Count == verts.Count ? cols.ToArray() : new Color[0];
			m_submeshes = mergeSubMeshes ? new List<int[]> { merged.ToArray() } : (subs.Count > 0 ? subs : new List<int[]> { new int[0] });
			RecalculateBounds();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public struct BoneWeight
	{
		public int boneIndex0 { get; set; }
		public int boneIndex1 { get; set; }
		public int boneIndex2 { get; set; }
		public int boneIndex3 { get; set; }
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_sharedMesh;
		bool m_instanced;

		public Mesh sharedMesh { get { return m_sharedMesh; } set { m_sharedMesh = value; m_instanced = false; } }
		/// <summary>This filter's own copy of the mesh (made on first use, as Unity does).</summary>
		public Mesh mesh
		{
			get
			{
				if (m_sharedMesh == null) { m_sharedMesh = new Mesh(); m_instanced = true; }
				if (!m_instanced)
				{
					Mesh copy = Object.Instantiate(m_sharedMesh);
					copy.name = m_sharedMesh.name + " Instance";
					m_sharedMesh = copy;
					m_instanced = true;
				}
				return m_sharedMesh;
			}
			set { sharedMesh = value; m_instanced = true; }
		}
	}
}
