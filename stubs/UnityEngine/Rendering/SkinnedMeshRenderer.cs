// Stand-in for UnityEngine.SkinnedMeshRenderer and TrailRenderer (Unity engine): their mesh, bones and
// settings, kept; nothing is skinned or drawn.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public Transform rootBone { get; set; }
		public Bounds localBounds { get; set; }
		public bool updateWhenOffscreen { get; set; }
		public SkinQuality quality { get; set; }
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(localBounds.center), Vector3.Scale(localBounds.size, transform.lossyScale)); } }
		public void BakeMesh(Mesh mesh)
		{
			if (sharedMesh == null) { mesh.Clear(); return; }
			mesh.vertices = sharedMesh.vertices;
			mesh.normals = sharedMesh.normals;
			mesh.uv = sharedMesh.uv;
			mesh.triangles = sharedMesh.triangles;
		}
		public float GetBlendShapeWeight(int index) { return 0f; }
		public void SetBlendShapeWeight(int index, float value) { }
	}

	public enum SkinQuality
	{
		Auto = 0,
		Bone1 = 1,
		Bone2 = 2,
		Bone4 = 4
	}

	public sealed class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public bool autodestruct { get; set; }
		public float minVertexDistance { get; set; } = 0.1f;
		public void Clear() { }
	}
}
