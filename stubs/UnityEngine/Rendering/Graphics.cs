// Stand-in for UnityEngine.Graphics, GL and GeometryUtility (Unity engine): drawing calls do nothing;
// the render target is remembered; frustum planes and plane/box tests are real maths.
namespace UnityEngine
{
	public sealed class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }
	}

	public sealed class GL
	{

		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}

	public sealed class GeometryUtility
	{
		/// <summary>The six planes (left, right, bottom, top, near, far) of the camera's view, facing in.</summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			return CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix);
		}
		public static Plane[] CalculateFrustumPlanes(Matrix4x4 worldToProjectionMatrix)
		{
			Matrix4x4 m = worldToProjectionMatrix;
			Vector4 r0 = m.GetRow(0), r1 = m.GetRow(1), r2 = m.GetRow(2), r3 = m.GetRow(3);
			Vector4[] rows = { r3 + r0, r3 - r0, r3 + r1, r3 - r1, r3 + r2, r3 - r2 };
			Plane[] planes = new Plane[6];
			for (int i = 0; i < 6; i++)
			{
				Vector3 n = new Vector3(rows[i].x, rows[i].y, rows[i].z);
				float len = n.magnitude;
				planes[i] = new Plane(n / len, rows[i].w / len);
			}
			return planes;
		}
		/// <summary>True unless the box lies wholly behind one of the planes.</summary>
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane p in planes)
			{
				Vector3 n = p.normal;
				Vector3 positive = new Vector3(n.x >= 0 ? bounds.max.x : bounds.min.x, n.y >= 0 ? bounds.max.y : bounds.min.y, n.z >= 0 ? bounds.max.z : bounds.min.z);
				if (p.GetDistanceToPoint(positive) < 0f) return false;
			}
			return true;
		}
	}
}
