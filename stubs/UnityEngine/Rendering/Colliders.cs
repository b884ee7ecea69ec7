// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider, CapsuleCollider and MeshCollider (Unity
// engine): shapes and settings kept; there is no physics world, so nothing collides.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public PhysicMaterial material { get; set; }
		public PhysicMaterial sharedMaterial { get; set; }
		/// <summary>No physics world: a ray never hits.</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			return false;
		}
		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public void AddForce(Vector3 force) { }
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
	}

	public class PhysicMaterial : Object
	{
		public float bounciness { get; set; }
		public float dynamicFriction { get; set; }
		public float staticFriction { get; set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Vector2 textureCoord { get; set; }
		public int triangleIndex { get; set; }
	}
}
