/*
 * Merges the meshes of collected child objects into one camera-facing mesh, drawn with a copy of
 * the first child's material and without shadows. AddFake gathers children into a shared list.
 * CreateFakeMesh rebuilds the combined object from that list, first destroying the one it built
 * last time. Destroy releases the latest one. Triangles are ordered from farthest to nearest so
 * they draw back to front.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
namespace KingdomsClient
{
    public class BatchingFake
    {
        private class FaceSort
		{
			public float averageZ = 0;
			public int[] indices = new int[3];
		}

        /// <summary>
        /// Every direct child passed to AddFake, in insertion order. Nothing here removes entries,
        /// so repeated calls add the same children again.
        /// </summary>
        private List<Pair<float,GameObject>> m_listGrass = new List<Pair<float, GameObject>>();
        /// <summary>
        /// Combined object from the latest CreateFakeMesh, kept so its copied material and mesh can
        /// be freed before the next rebuild.
        /// </summary>
        private GameObject m_lastObject;

        public BatchingFake()
        {

        }

        /// <summary>
        /// Only direct children are added, not go itself, and a null go is ignored.
        /// </summary>
        public void AddFake(GameObject go)
        {
            if (go!=null)
            {
                for (int i = 0; i < go.transform.childCount; i++)
                {
                    Transform child = go.transform.GetChild(i);
                    m_listGrass.Add(new Pair<float, GameObject>(0f, child.gameObject));
                }
            }
        }

        public void CreateFakeMesh(Camera camera,Vector3 extraUp)
        {
            if (m_lastObject!=null)
            {
                UnityEngine.Object.Destroy(m_lastObject.GetComponent<MeshRenderer>().sharedMaterial);
                UnityEngine.Object.Destroy(m_lastObject.GetComponent<MeshFilter>().mesh);
                UnityEngine.Object.Destroy(m_lastObject);
                m_lastObject = null;
            }

            if (m_listGrass.Count>0)
            {
                var newVerts=new List<Vector3>();
                var newUV = new List<Vector2>();
                var newTriangles= new List<int>();
                Material material = UnityEngine.Object.Instantiate(m_listGrass[0].Second.GetComponent<Renderer>().material);

                List<FaceSort> faces = new List<FaceSort>();
                foreach(var pair in m_listGrass)
                {
                    Mesh meshFilter = pair.Second.GetComponent<MeshFilter>().mesh;
                    // Index of this mesh's first vertex in the merged list. For example, after a
                    // 4-vertex mesh, the next mesh's triangle index 0 becomes 4.
                    int indexOffset = newVerts.Count;

                    for (int i=0;i<meshFilter.vertices.Length;i++)
                    {
                        // Shifts y down by 1.5, so a source point at height 1.5 lands exactly on
                        // the child's position.
                        Vector3 localPoint = meshFilter.vertices[i] - new Vector3(0f, 1.5f, 0f);
                        // Rebuilds the point on camera right and forward, with the vertical axis
                        // halfway between camera up and world up. This turns the mesh to face the
                        // camera while keeping it partly upright.
                        Vector3 worldPoint = localPoint.x * camera.transform.right + (camera.transform.up + new Vector3(0f,1f,0f)).normalized * localPoint.y + localPoint.z * camera.transform.forward;
                        newVerts.Add(pair.Second.transform.position + worldPoint);
                        newUV.Add(meshFilter.uv[i]);
                    }

                    for (int i = 0; i < meshFilter.triangles.Length; i+=3)
                    {
                        FaceSort sort = new FaceSort();
                        sort.indices[0] = meshFilter.triangles[i] + indexOffset;
                        sort.indices[1] = meshFilter.triangles[i + 1] + indexOffset;
                        sort.indices[2] = meshFilter.triangles[i + 2] + indexOffset;
                        // Viewport z is the distance in front of the camera, so this is the
                        // triangle's average depth.
                        sort.averageZ = (camera.WorldToViewportPoint(newVerts[sort.indices[0]]).z + camera.WorldToViewportPoint(newVerts[sort.indices[1]]).z + camera.WorldToViewportPoint(newVerts[sort.indices[2]]).z)/3f;
                        faces.Add(sort);
                    }
                }
                // Sorting by descending depth puts far triangles first, so nearer ones draw over
                // them.
                faces.Sort(FaceSortComparison);
				foreach(var sort in faces)
				{
					newTriangles.Add(sort.indices[0]);
					newTriangles.Add(sort.indices[1]);
					newTriangles.Add(sort.indices[2]);
                }

                GameObject result = new GameObject("Grass_" + camera.gameObject.name);
                Mesh mesh = result.AddComponent<MeshFilter>().mesh;
                MeshRenderer renderer = result.AddComponent<MeshRenderer>();
                renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                renderer.material = material;
                
                mesh.vertices = newVerts.ToArray();
                mesh.uv = newUV.ToArray();
                mesh.triangles = newTriangles.ToArray();

                m_lastObject = result;
            }
            else
            {
                m_lastObject = null;
            }
        }

        public void Destroy()
        {
            if (m_lastObject!=null)
            {
                UnityEngine.Object.Destroy(m_lastObject.GetComponent<MeshRenderer>().sharedMaterial);
                UnityEngine.Object.Destroy(m_lastObject.GetComponent<MeshFilter>().mesh);
                UnityEngine.Object.Destroy(m_lastObject);
            }
        }

        private int FaceSortComparison(FaceSort left, FaceSort right)
		{
			// The reversed operands give descending order.
			return right.averageZ.CompareTo(left.averageZ);
		}

    }
}
