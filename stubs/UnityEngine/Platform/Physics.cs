// Stand-in for UnityEngine.Physics and LayerMask (Unity engine): there is no physics world; a ray cast
// hits the enabled box and mesh colliders of the active objects on the asked-for layers (real maths, the
// nearest hit, none from inside a box or on a triangle's back, as Unity's casts); layers are numbered by
// name (Unity's built-in ones, then project layers from 8 on first use).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Physics
	{
		/// <summary>The nearest collider hit within maxDistance on a layer of layerMask: its point,
		/// distance and collider.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			foreach (GameObject root in PlayerLoop.Roots)
				Raycast(root.transform, ray, maxDistance, layerMask, ref hitInfo);
			return hitInfo.collider != null;
		}

		/// <summary>Casts at the colliders of an active object and its active children, keeping the nearest
		/// hit so far.</summary>
		static void Raycast(Transform t, Ray ray, float maxDistance, int layerMask, ref RaycastHit hitInfo)
		{
			GameObject go = t.gameObject;
			if (go.m_destroyed || !go.m_activeSelf) return;
			if ((layerMask & (1 << go.layer)) != 0)
			{
				foreach (Component c in go.m_components)
				{
					Collider collider = c as Collider;
					if (collider == null || !collider.enabled) continue;
					// The ray in the collider's space: a point at distance d along it is the same point there.
					Vector3 origin = t.InverseTransformPoint(ray.origin);
					Vector3 direction = t.InverseTransformPoint(ray.origin + ray.direction) - origin;
					float distance = Hit(collider, origin, direction);
					if (distance < 0f || distance > maxDistance || (hitInfo.collider != null && distance >= hitInfo.distance)) continue;
					hitInfo = new RaycastHit { point = ray.GetPoint(distance), distance = distance, collider = collider };
				}
			}
			foreach (Transform child in t.m_children)
				Raycast(child, ray, maxDistance, layerMask, ref hitInfo);
		}

		/// <summary>Where a ray (in the collider's space) enters a box or the front of a mesh's triangle;
		/// -1 for none.</summary>
		static float Hit(Collider collider, Vector3 origin, Vector3 direction)
		{
			BoxCollider box = collider as BoxCollider;
			if (box != null)
			{
				// The slabs between each pair of faces: the ray is inside all three between near and far.
				Vector3 min = box.center - box.size * 0.5f, max = box.center + box.size * 0.5f;
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				for (int i = 0; i < 3; i++)
				{
					if (direction[i] == 0f)
					{
						if (origin[i] < min[i] || origin[i] > max[i]) return -1f;
						continue;
					}
					float t1 = (min[i] - origin[i]) / direction[i], t2 = (max[i] - origin[i]) / direction[i];
					near = Mathf.Max(near, Mathf.Min(t1, t2));
					far = Mathf.Min(far, Mathf.Max(t1, t2));
				}
				return near <= far && near >= 0f ? near : -1f;
			}
			MeshCollider meshCollider = collider as MeshCollider;
			if (meshCollider == null || meshCollider.sharedMesh == null) return -1f;
			Vector3[] vertices = meshCollider.sharedMesh.vertices;
			int[] triangles = meshCollider.sharedMesh.triangles;
			float nearest = -1f;
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				// Moller-Trumbore: the hit's barycentric u, v and distance; a clockwise triangle faces the ray
				// when the determinant is positive.
				Vector3 v0 = vertices[triangles[i]];
				Vector3 edge1 = vertices[triangles[i + 1]] - v0, edge2 = vertices[triangles[i + 2]] - v0;
				Vector3 p = Vector3.Cross(direction, edge2);
				float determinant = Vector3.Dot(edge1, p);
				if (determinant <= 1E-12f) continue;
				Vector3 s = origin - v0;
				float u = Vector3.Dot(s, p) / determinant;
				if (u < 0f || u > 1f) continue;
				Vector3 q = Vector3.Cross(s, edge1);
				float v = Vector3.Dot(direction, q) / determinant;
				if (v < 0f || u + v > 1f) continue;
				float distance = Vector3.Dot(edge2, q) / determinant;
				if (distance >= 0f && (nearest < 0f || distance < nearest)) nearest = distance;
			}
			return nearest;
		}
	}

	public struct LayerMask
	{
		static readonly List<string> s_layers = new List<string>
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
		};

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator LayerMask(int intVal) { LayerMask m = new LayerMask(); m.m_Mask = intVal; return m; }

		/// <summary>Built-in layers keep Unity's numbers; other names get the next free layer from 8.</summary>
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int index = s_layers.IndexOf(layerName);
			if (index >= 0) return index;
			if (s_layers.Count >= 32) return -1;
			s_layers.Add(layerName);
			return s_layers.Count - 1;
		}
	}
}
