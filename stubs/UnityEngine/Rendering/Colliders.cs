// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider and RaycastHit
// (Unity engine): the box's shape and the mesh kept for Physics.Raycast; there is no physics world, so nothing collides.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class SphereCollider : Collider
	{
	}

	public class CapsuleCollider : Collider
	{
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
	}
}
