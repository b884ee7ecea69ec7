/*
 * Computes per-vertex tangents for a mesh from its positions, UVs and normals, then writes them
 * back. A first pass adds each triangle's UV-aligned directions to every vertex the triangle uses.
 * A second pass orthonormalizes that sum against the vertex normal and stores a handedness sign in
 * w.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class MeshHelpers {
		
		public static void CalculateMeshTangents(Mesh mesh) {
			//speed up math by copying the mesh arrays
			int[] triangles = mesh.triangles;
			Vector3[] vertices = mesh.vertices;
			Vector2[] uv = mesh.uv;
			Vector3[] normals = mesh.normals;
			
			//variable definitions
			int triangleCount = triangles.Length;
			int vertexCount = vertices.Length;
			
			// Running sums, per vertex, of the U direction (tan1) and the V direction (tan2) of
			// every triangle that uses that vertex.
			Vector3[] tan1 = new Vector3[vertexCount];
			Vector3[] tan2 = new Vector3[vertexCount];
			
			Vector4[] tangents = new Vector4[vertexCount];
			
			for (int a = 0; a < triangleCount; a += 3) {
				long i1 = triangles[a + 0];
				long i2 = triangles[a + 1];
				long i3 = triangles[a + 2];
				
				Vector3 v1 = vertices[i1];
				Vector3 v2 = vertices[i2];
				Vector3 v3 = vertices[i3];
				
				Vector2 w1 = uv[i1];
				Vector2 w2 = uv[i2];
				Vector2 w3 = uv[i3];
				
				float x1 = v2.x - v1.x;
				float x2 = v3.x - v1.x;
				float y1 = v2.y - v1.y;
				float y2 = v3.y - v1.y;
				float z1 = v2.z - v1.z;
				float z2 = v3.z - v1.z;
				
				float s1 = w2.x - w1.x;
				float s2 = w3.x - w1.x;
				float t1 = w2.y - w1.y;
				float t2 = w3.y - w1.y;
				
				// r is the inverse of the UV-space determinant. It lets each triangle edge be
				// solved as a combination of the U and V directions.
				float r = 1.0f / (s1 * t2 - s2 * t1);
				
				Vector3 sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
				Vector3 tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);
				
				tan1[i1] += sdir;
				tan1[i2] += sdir;
				tan1[i3] += sdir;
				
				tan2[i1] += tdir;
				tan2[i2] += tdir;
				tan2[i3] += tdir;
			}
			
			
			for (int a = 0; a < vertexCount; ++a) {
				Vector3 n = normals[a];
				Vector3 t = tan1[a];
				
				Vector3.OrthoNormalize(ref n, ref t);
				
				tangents[a].x = t.x;
				tangents[a].y = t.y;
				tangents[a].z = t.z;
				
				// w is -1 when cross(n, t) points against the summed V direction, as happens with
				// mirrored UVs. This way a bitangent built as cross(normal, tangent) * w points
				// the right way.
				tangents[a].w = (Vector3.Dot(Vector3.Cross(n, t), tan2[a]) < 0.0f) ? -1.0f : 1.0f;
			}
			
			// Mesh array properties are read and assigned as whole arrays, so the tangents only
			// take effect through this assignment.
			mesh.tangents = tangents;
		}
	}
}
