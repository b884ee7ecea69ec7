/*
 * Keeps the grass objects of one grid cell and bakes them into a single camera-facing mesh.
 * CreateGrassMesh builds the mesh and clears Dirty. DestroyGrassMesh frees the mesh, its material
 * copy and its object and sets Dirty, so BatchingGrass.Update rebuilds the group when it is
 * visible. Removing grass rebuilds at once with the main camera and the last up bias.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace KingdomsClient
{
	public class BatchingGrassGroup
	{
		public BatchingGrassGroup(Bounds bounds)
		{
			this.m_bounds = bounds;
			this.Dirty = true;
		}

		public Bounds Bounds
		{
			get
			{
				return this.m_bounds;
			}
		}

		public bool Dirty { get; private set; }

		public void AddGrass(Pair<float, GameObject> item)
		{
			this.m_listGrass.Add(item);
		}

		public void RemoveGrassInRadius(Vector3 pos, float radius)
		{
			// Distance is measured in 3D against the squared radius. A match is overwritten by the
			// last entry and the tail is removed, and i steps back so the moved entry is tested
			// too; the order of the list is not kept.
			float num = radius * radius;
			for (int i = 0; i < this.m_listGrass.Count; i++)
			{
				float sqrMagnitude = (this.m_listGrass[i].Second.transform.position - pos).sqrMagnitude;
				if (sqrMagnitude < num)
				{
					int index = this.m_listGrass.Count - 1;
					this.m_listGrass[i] = this.m_listGrass[index];
					this.m_listGrass.RemoveAt(index);
					i--;
				}
			}
			this.DestroyGrassMesh();
			// m_extraUp is the bias from the last build, and it is zero before any build.
			this.CreateGrassMesh(Camera.main, this.m_extraUp);
		}

		public void DestroyGrassMesh()
		{
			if (this.m_lastObject != null)
			{
				UnityEngine.Object.Destroy(this.m_lastObject.GetComponent<MeshFilter>().mesh);
				UnityEngine.Object.Destroy(this.m_lastObject.GetComponent<MeshRenderer>().sharedMaterial);
				UnityEngine.Object.Destroy(this.m_lastObject);
			}
			this.Dirty = true;
		}

		public void CreateGrassMesh(Camera camera, Vector3 extraUp)
		{
			// An empty group clears Dirty and leaves no object.
			this.Dirty = false;
			if (this.m_listGrass.Count > 0)
			{
				List<Vector3> vertices = new List<Vector3>();
				List<Color> colors = new List<Color>();
				List<Vector2> uvs = new List<Vector2>();
				List<int> triangles = new List<int>();
				// Every blade is drawn with a copy of the first blade's material.
				Material material = UnityEngine.Object.Instantiate<Material>(this.m_listGrass[0].Second.GetComponent<Renderer>().material);
				List<BatchingGrassGroup.FaceSort> faces = new List<BatchingGrassGroup.FaceSort>();
				Vector3 centre = Vector3.zero;
				foreach (Pair<float, GameObject> pair in this.m_listGrass)
				{
					Mesh mesh = pair.Second.GetComponent<MeshFilter>().mesh;
					int vertexOffset = vertices.Count;
					for (int j = 0; j < mesh.vertices.Length; j++)
					{
						Vector3 localVertex = mesh.vertices[j];
						// Local vertices are re-expressed on the camera's axes, with height along
						// the normalised sum of up and extraUp, then added to the blade's world
						// position. The blade's own rotation and scale are not applied.
						Vector3 facingVertex = localVertex.x * camera.transform.right + localVertex.y * (camera.transform.up + extraUp).normalized + localVertex.z * camera.transform.forward;
						centre += pair.Second.transform.position + facingVertex;
						vertices.Add(pair.Second.transform.position + facingVertex);
						// Colour marks height: vertices at or below 0 in local y are black, and
						// those above are white.
						colors.Add((mesh.vertices[j].y <= 0f) ? Color.black : Color.white);
						uvs.Add(mesh.uv[j]);
					}
					for (int k = 0; k < mesh.triangles.Length; k += 3)
					{
						BatchingGrassGroup.FaceSort faceSort = new BatchingGrassGroup.FaceSort();
						faceSort.indices[0] = mesh.triangles[k] + vertexOffset;
						faceSort.indices[1] = mesh.triangles[k + 1] + vertexOffset;
						faceSort.indices[2] = mesh.triangles[k + 2] + vertexOffset;
						// Each triangle stores its indices, shifted by the vertex offset, and its
						// mean viewport depth for sorting.
						faceSort.averageZ = (camera.WorldToViewportPoint(vertices[faceSort.indices[0]]).z + camera.WorldToViewportPoint(vertices[faceSort.indices[1]]).z + camera.WorldToViewportPoint(vertices[faceSort.indices[2]]).z) / 3f;
						faces.Add(faceSort);
					}
				}
				centre /= (float)vertices.Count;
				// The comparison puts larger depth first, so faces are drawn from far to near.
				faces.Sort(new Comparison<BatchingGrassGroup.FaceSort>(this.FaceSortComparison));
				foreach (BatchingGrassGroup.FaceSort faceSort in faces)
				{
					triangles.Add(faceSort.indices[0]);
					triangles.Add(faceSort.indices[1]);
					triangles.Add(faceSort.indices[2]);
				}
				GameObject grassObject = new GameObject("Grass_" + camera.gameObject.name);
				Mesh grassMesh = grassObject.AddComponent<MeshFilter>().mesh;
				MeshRenderer meshRenderer = grassObject.AddComponent<MeshRenderer>();
				meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
				meshRenderer.material = material;
				// The render queue grows with the centroid's distance along the view direction;
				// for example, 37.8 units ahead gives 4037.
				material.renderQueue = 4000 + (int)Vector3.Dot(centre - camera.transform.position, camera.transform.forward);
				grassMesh.vertices = vertices.ToArray();
				grassMesh.colors = colors.ToArray();
				grassMesh.uv = uvs.ToArray();
				grassMesh.triangles = triangles.ToArray();
				this.m_lastObject = grassObject;
				this.m_lastObject.GetComponent<MeshRenderer>().receiveShadows = this.m_shadows;
			}
			else
			{
				this.m_lastObject = null;
			}
			this.m_extraUp = extraUp;
		}

		public void EnableShadows(bool b)
		{
			this.m_shadows = b;
			if (this.m_lastObject != null)
			{
				this.m_lastObject.GetComponent<MeshRenderer>().receiveShadows = this.m_shadows;
			}
		}

		private int FaceSortComparison(BatchingGrassGroup.FaceSort left, BatchingGrassGroup.FaceSort right)
		{
			// This returns 1 when left is no deeper than right, which places deeper faces first.
			return (left.averageZ <= right.averageZ) ? 1 : -1;
		}

		private List<Pair<float, GameObject>> m_listGrass = new List<Pair<float, GameObject>>();

		private Vector3 m_extraUp;

		private GameObject m_lastObject;

		private Bounds m_bounds;

		/// <summary>
		/// The setting is kept so a rebuilt mesh gets the current receiveShadows value.
		/// </summary>
		private bool m_shadows;

		private class FaceSort
		{
			public FaceSort()
			{
				this.indices = new int[3];
			}

			public float averageZ;

			public int[] indices;
		}
	}
}
