// Stand-in for UnityEngine.SkinnedMeshRenderer and TrailRenderer (Unity engine): their mesh, bones and
// settings, kept; nothing is skinned or drawn.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public Bounds localBounds { get; set; }
		public bool updateWhenOffscreen { get; set; }
	}

	public sealed class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}
}
