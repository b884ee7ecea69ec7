// Stand-in for UnityEngine.Graphics, GL and GeometryUtility (Unity engine): drawing calls do nothing;
// the render target is remembered; frustum planes and plane/box tests are real maths.
namespace UnityEngine
{
	public sealed class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
		public static void Blit(Texture source, Material mat) { }
		public static void Blit(Texture source, Material mat, int pass) { }
		public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }
		public static void SetRenderTarget(RenderTexture rt, int mipLevel) { RenderTexture.active = rt; }
		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera) { }
		public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation) { }
		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
		public static void DrawTexture(Rect screenRect, Texture texture) { }
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat) { }
	}

	public sealed class GL
	{
		public const int TRIANGLES = 4;
		public const int TRIANGLE_STRIP = 5;
		public const int QUADS = 7;
		public const int LINES = 1;

		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth) { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
		public static void LoadIdentity() { }
		public static void LoadPixelMatrix() { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Vertex3(float x, float y, float z) { }
		public static void Vertex(Vector3 v) { }
		public static void TexCoord2(float x, float y) { }
		public static void Color(Color c) { }
		public static void Flush() { }
		public static void IssuePluginEvent(int eventID) { }
		public static bool invertCulling { get; set; }
		public static bool sRGBWrite { get; set; }
		public static Matrix4x4 modelview { get; set; } = Matrix4x4.identity;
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
