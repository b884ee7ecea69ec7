/*
 * Builds and owns the cloud layer drawn around the open part of the region grid. The constructor
 * creates one GameObject per quality-setting slice, each with its own material copy; with more
 * than one slice, each also gets a child renderer one queue step earlier. GenerateCloudGeometry
 * must be called afterwards to fill them. It builds three nested rings from the open-region
 * outline, fades out vertices by position and by a boundary grown from closed regions next to open
 * ones, and drops fully transparent triangles. The resulting mesh, plus a second mesh of
 * short-edged triangles when there are children, is shared by all slices. Destroy releases the
 * objects and the main mesh.
 */
using System.Linq;
using ClipperLib;
using KingdomsRealm;
using UnityEngine;
using System.Collections.Generic;

namespace KingdomsClient
{
    public class CloudRendering
    {
        /// <summary>
        /// This queue is used only in the single-slice setup; multi-slice materials use queues from
        /// 9500 upward.
        /// </summary>
        public const int CloudsRenderQueue = 4001;
        /// <summary>
        /// Assigned on each pass of the constructor loop, and every pass stores the same grid.
        /// </summary>
        private readonly ClientRegionGrid m_regionGrid;
        private List<Vector3> m_boundaryPolygon;
        private Mesh m_mesh;
        private Mesh m_meshLow;
        /// <summary>
        /// One object per slice. GenerateCloudGeometry builds from element 0, so at least one slice
        /// is needed.
        /// </summary>
        private GameObject[] m_gameObjects;

        public CloudRendering(HexGrid hexGrid, Transform parent)
        {
            int numYSlices = Client.PlatformQualitySettings.CloudSlices;
            m_gameObjects = new GameObject[numYSlices];

            for (int i = 0; i < numYSlices; i++)
            {
                GameObject go;
                go = new GameObject("Clouds " + i);
                go.transform.parent = parent;
                go.AddComponent<MeshFilter>();
                MeshRenderer meshRender = go.AddComponent<MeshRenderer>();
                // Each slice gets its own material instance, so the per-slice queue and shader
                // values below do not change the settings material.
                meshRender.material = Object.Instantiate<Material>(ClientRealm.CloudSettings.Material);

                if (numYSlices == 1)
                {
                    go.transform.position += new Vector3(ClientRealm.CloudSettings.PositionOffsetX, ClientRealm.CloudSettings.PositionOffsetY, ClientRealm.CloudSettings.PositionOffsetZ);
                    meshRender.material.renderQueue = CloudsRenderQueue;
                }
                else
                {
                    meshRender.material.shader = Shader.Find("GALDAVIA/CloudSlidersShader");
                    // Slice i draws at queue 9500 + 2i and its child at one less, so slice 1 uses
                    // 9502 and its child 9501. The queues interleave without overlap, and higher
                    // slices draw later.
                    meshRender.material.renderQueue = 9500 + i * 2;
                    meshRender.material.SetFloat("_ColorMod", 0.9f);
                    meshRender.material.SetFloat("_AlphaMod", 0.3f);
                    // One random value is shared by the slice and its child, so both use the same
                    // _Plus.
                    float plus = Random.Range(0.0f, 5.0f);
                    meshRender.material.SetFloat("_Plus", plus);
                    // Slices stack upward 1.5 units apart, starting 2.4 above the configured Y
                    // offset: slice 0 sits at +2.4 and slice 2 at +5.4.
                    go.transform.position += new Vector3(ClientRealm.CloudSettings.PositionOffsetX, ClientRealm.CloudSettings.PositionOffsetY + 2.4f + i * 1.5f, ClientRealm.CloudSettings.PositionOffsetZ);
                    if (go.transform.childCount == 0)
                    {
                        GameObject child = new GameObject("CloudChild");
                        child.transform.parent = go.transform;
                        child.transform.localPosition = Vector3.zero;
                        child.AddComponent<MeshFilter>();
                        MeshRenderer renderer = child.AddComponent<MeshRenderer>();
                        renderer.material = Object.Instantiate<Material>(ClientRealm.CloudSettings.Material);
                        renderer.material.shader = Shader.Find("GALDAVIA/CloudSlidersShader");
                        renderer.material.renderQueue = 9500 + i * 2 - 1;
                        renderer.material.SetFloat("_ColorMod", 0.9f);
                        renderer.material.SetFloat("_AlphaMod", 0.3f);
                        renderer.material.SetFloat("_Plus", plus);
                        renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                        renderer.receiveShadows = false;
                    }
                }

                meshRender.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                meshRender.receiveShadows = false;
                m_regionGrid = (ClientRegionGrid)hexGrid.RegionGrid;
                m_gameObjects[i] = go;
            }

            SeasonChange();
        }

        public void SeasonChange()
        {
        }

        /// <summary>
        /// Destroys the slice objects, with their children, and the main mesh, then nulls the
        /// array. GenerateCloudGeometry must not be called after this.
        /// </summary>
        public void Destroy()
        {
            foreach (GameObject go in m_gameObjects) Object.Destroy(go);
            Object.Destroy(m_mesh);
            m_gameObjects = null;
            if (m_boundaryPolygon != null) m_boundaryPolygon.Clear();
        }

        /// <summary>
        /// Detaches the meshes from every filter before destroying the previous main mesh, then
        /// builds new geometry on the first slice. It then points every slice at the main mesh and
        /// every child at the low mesh, so all slices share one pair of meshes.
        /// </summary>
        public void GenerateCloudGeometry()
        {
            foreach (GameObject go in m_gameObjects)
            {
                go.GetComponent<MeshFilter>().mesh = null;
                if (go.transform.childCount != 0)
                {
                    go.transform.GetChild(0).GetComponent<MeshFilter>().mesh = null;
                }
            }

            if (m_mesh != null) Object.Destroy(m_mesh);
            GenerateCloudGeometry(m_gameObjects[0]);

            foreach (GameObject go in m_gameObjects)
            {
                go.GetComponent<MeshFilter>().mesh = m_mesh;
                if (go.transform.childCount != 0)
                {
                    go.transform.GetChild(0).GetComponent<MeshFilter>().mesh = m_meshLow;
                }
            }
        }

        /// <summary>
        /// Works in two coordinate spaces: Clipper operations use integers at 100000 per world
        /// unit, and the cloud mesh is built in world units.
        /// </summary>
        private void GenerateCloudGeometry(GameObject go)
        {
            var islandPolygons = new List<List<IntPoint>>();
            // 3e10 in Clipper units is 300000 world units, so each quad reaches far past the map.
            const float stretch = 30.0f*1000.0f*1000.0f;

            for (int z = 0; z < m_regionGrid.RegionCountY; z++)
            {
                for (int x = 0; x < m_regionGrid.RegionCountX; x++)
                {
                    var rz = m_regionGrid.Regions[x + z*m_regionGrid.RegionCountX];
                    // Only closed neighbours of open regions produce quads, so the quads together
                    // cover the closed ground bordering the open area.
                    if (!rz.IsOpen) continue;

                    for (int i = 0; i < rz.Neighbours.Length; i++)
                    {
                        var rzn = rz.Neighbours[i];
                        if (rzn == null || rzn.IsOpen) continue;

                        var rzn0 = rzn.Neighbours[0];
                        var rzn1 = rzn.Neighbours[1];
                        var rzn2 = rzn.Neighbours[2];
                        var rzn3 = rzn.Neighbours[3];
                        // By default each far corner flares outward along the shared edge by
                        // stretch. Where the closed neighbour's own neighbour on that side is
                        // open, the sign flips and the corner tapers inward instead.
                        var wStretch0 = stretch;
                        var wStretch1 = stretch;
                        var wStretch2 = -stretch;
                        var wStretch3 = -stretch;

                        if (rzn0 != null && rzn0.IsOpen) wStretch0 = -stretch;
                        if (rzn1 != null && rzn1.IsOpen) wStretch1 = -stretch;
                        if (rzn2 != null && rzn2.IsOpen) wStretch2 = stretch;
                        if (rzn3 != null && rzn3.IsOpen) wStretch3 = stretch;

                        // These are the four corners of region (x, z): minr at low x and low z,
                        // maxr at high x and low z, maxru at high x and high z, minru at low x and
                        // high z.
                        var minr = ClientHexGrid.Cell2DPosition(m_regionGrid.WorldCellSizeX,
                            x*m_regionGrid.RegionCellCountX, z*m_regionGrid.RegionCellCountY);
                        var maxr = ClientHexGrid.Cell2DPosition(m_regionGrid.WorldCellSizeX,
                            (x + 1)*m_regionGrid.RegionCellCountX, z*m_regionGrid.RegionCellCountY);
                        var maxru = ClientHexGrid.Cell2DPosition(m_regionGrid.WorldCellSizeX,
                            (x + 1)*m_regionGrid.RegionCellCountX, (z + 1)*m_regionGrid.RegionCellCountY);
                        var minru = ClientHexGrid.Cell2DPosition(m_regionGrid.WorldCellSizeX,
                            x*m_regionGrid.RegionCellCountX, (z + 1)*m_regionGrid.RegionCellCountY);

                        var topLeft = new IntPoint();
                        var topRight = new IntPoint();
                        var bottomRight = new IntPoint();
                        var bottomleft = new IntPoint();

                        // Index i picks the edge: 0 is the high-x edge, 1 the high-z edge, 2 the
                        // low-x edge and 3 the low-z edge. Each quad starts on that edge and
                        // extends stretch away from the region.
                        switch (i)
                        {
                            case 0:
                                topLeft = new IntPoint((long) (maxr.x*100000), (long) maxr.z*100000);
                                topRight = new IntPoint((long) (maxr.x*100000 + stretch), (long) (maxr.z*100000 + wStretch3));
                                bottomRight = new IntPoint((long) (maxr.x*100000 + stretch), (long) (maxru.z*100000 + wStretch1));
                                bottomleft = new IntPoint((long) (maxr.x*100000), (long) maxru.z*100000);
                                break;
                            case 1:
                                topLeft = new IntPoint((long) (minru.x*100000), (long) minru.z*100000);
                                topRight = new IntPoint((long) (maxru.x*100000), (long) maxru.z*100000);
                                bottomRight = new IntPoint((long) (maxru.x*100000 + wStretch0), (long) (maxru.z*100000 + stretch));
                                bottomleft = new IntPoint((long) (minru.x*100000 + wStretch2), (long) (minru.z*100000 + stretch));
                                break;
                            case 2:
                                topLeft = new IntPoint((long) (minr.x*100000), (long) minr.z*100000);
                                topRight = new IntPoint((long) (minr.x*100000 - stretch), (long) (minr.z*100000 + wStretch3));
                                bottomRight = new IntPoint((long) (minr.x*100000 - stretch), (long) (minru.z*100000 + wStretch1));
                                bottomleft = new IntPoint((long) (minr.x*100000), (long) minru.z*100000);
                                break;
                            case 3:
                                topLeft = new IntPoint((long) (minr.x*100000), (long) minr.z*100000);
                                topRight = new IntPoint((long) (maxr.x*100000), (long) maxr.z*100000);
                                bottomRight = new IntPoint((long) (maxr.x*100000 + wStretch0), (long) (maxr.z*100000 - stretch));
                                bottomleft = new IntPoint((long) (minr.x*100000 + wStretch2), (long) (minr.z*100000 - stretch));
                                break;
                        }

                        List<IntPoint> polygon = new List<IntPoint>() {topLeft, topRight, bottomRight, bottomleft};
                        // Reversing when Orientation is false gives every quad the same winding
                        // before the offsets.
                        if (!Clipper.Orientation(polygon))
                        {
                            polygon.Reverse();
                        }
                        islandPolygons.Add(polygon);
                    }
                }
            }

            // Create Boundary polygon that encompasses the islands so we can stop clouds reaching this with an offset
            islandPolygons = Clipper.OffsetPolygons(islandPolygons, 100000, JoinType.jtMiter);
            // The 1-unit mitred offset above and this cleaning with a 1-unit tolerance merge the
            // quads; the next line then grows the result by 100 world units.
            islandPolygons = Clipper.CleanPolygons(islandPolygons, 100000);
            islandPolygons = Clipper.OffsetPolygons(islandPolygons, 10000000);

            List<List<Vector3>> tempBoundaryPolygons = new List<List<Vector3>>();
            foreach (var island in islandPolygons)
            {
                // Converts back to world units by the same 100000 factor. These polygons are used
                // below only for the point-in-polygon fade test.
                tempBoundaryPolygons.Add(TerrainUtilities.CreatePolygonFromVertices(island, 100000));
            }
            
            //Generate cloud geometry from boundary
            m_boundaryPolygon = new List<Vector3>(m_regionGrid.OpenRegionPolygon);

            // The box starts inverted, with min 5000 and max -5000 on each axis, so the
            // encapsulated points set its limits rather than the origin.
            Bounds bounds = new Bounds(Vector3.zero, Vector3.one * -10000);

            foreach (Vector3 pos in m_boundaryPolygon)
            {
                bounds.Encapsulate(pos);
            }

            // Create 3 polygons, one furthest away to bound clouds so camera position black mask doesn't intersect them
            // Containing 2 others as you approach the map that are closer and bound the clouds to the map
            List<Vector3> largePoly = new List<Vector3>(m_boundaryPolygon);
            List<Vector3> mediumPoly = new List<Vector3>(m_boundaryPolygon);
            List<Vector3> smallPoly = new List<Vector3>(m_boundaryPolygon);
            // All three copies get the same Z shift and differ only in extrusion distance.
            // CreateIndices and the tangent lists below use largePoly.Count for all three rings,
            // so the three rings must end with equal counts.
            TerrainUtilities.OffsetPolygon(ref largePoly, new Vector3(0, 0, ClientRealm.CloudSettings.PositionOffsetZ));
            TerrainUtilities.OffsetPolygon(ref mediumPoly, new Vector3(0, 0, ClientRealm.CloudSettings.PositionOffsetZ));
            TerrainUtilities.OffsetPolygon(ref smallPoly, new Vector3(0, 0, ClientRealm.CloudSettings.PositionOffsetZ));
            TerrainUtilities.ExtrudePolygon(ref largePoly, ClientRealm.CloudSettings.ExtrusionDistance1);
            TerrainUtilities.ExtrudePolygon(ref mediumPoly, ClientRealm.CloudSettings.ExtrusionDistance2);
            TerrainUtilities.ExtrudePolygon(ref smallPoly, ClientRealm.CloudSettings.ExtrusionDistance3);
            // For example, bounds.max.x of 2000 gives 40.
            var subdivisions = (int) (bounds.max.x/50);
            TerrainUtilities.SubdividePolygon(ref largePoly, subdivisions, true);
            TerrainUtilities.SubdividePolygon(ref mediumPoly, subdivisions, true);
            TerrainUtilities.SubdividePolygon(ref smallPoly, subdivisions, true);
            // Only the medium and small rings are smoothed; the outer ring keeps its subdivided
            // shape.
            TerrainUtilities.SmoothPolygon(ref mediumPoly, 1);
            TerrainUtilities.SmoothPolygon(ref smallPoly, 1);


            // Appending the first point closes each ring, so the strip from CreateIndices, which
            // never wraps, still covers the last segment.
            largePoly.Add(largePoly[0]);
            mediumPoly.Add(mediumPoly[0]);
            smallPoly.Add(smallPoly[0]);

            //Create Cloud Mesh
            List<Vector3> cloudVertices = new List<Vector3>();
            cloudVertices.AddRange(largePoly);
            cloudVertices.AddRange(mediumPoly);
            cloudVertices.AddRange(smallPoly);

            List<int> cloudIndices = new List<int>();
            // Three rings give two bands of quads: outer to medium, and medium to small.
            cloudIndices.AddRange(CreateIndices(largePoly.Count, 3));

            // The outer and medium rings start opaque and the small ring fully transparent, so
            // alpha fades out across the inner band.
            List<Color> cloudColours = new List<Color>(largePoly.Count + mediumPoly.Count + smallPoly.Count);
            for (int i = 0; i < largePoly.Count; i++)
            {
                cloudColours.Add(new Color(1.0f, 1.0f, 1.0f, 1.0f));
            }
            for (int i = 0; i < mediumPoly.Count; i++)
            {
                cloudColours.Add(new Color(1.0f, 1.0f, 1.0f, 1.0f));
            }
            for (int i = 0; i < smallPoly.Count; i++)
            {
                cloudColours.Add(new Color(1.0f, 1.0f, 1.0f, 0.0f));
            }
            //Turn off clouds that are at the boundary of our camera so we don't have cloudys floating around inside mask
            for (int i = 0; i < cloudVertices.Count; i++)
            {
                bool inPoly = false;
                // First test: a vertex left of max.x - 32 and below min.z + 100 becomes
                // transparent outright. With max.x 2000 and min.z 0, a vertex at (1500, y, 50) is
                // cleared.
                if (cloudVertices[i].x < bounds.max.x - 32 && (cloudVertices[i].z < bounds.min.z + 100))
                {
                    cloudColours[i] = new Color(cloudColours[i].r, cloudColours[i].g, cloudColours[i].b, 0.0f);
                    continue;
                }

                // A vertex inside any grown closed-region polygon keeps its alpha. Otherwise it
                // keeps its alpha only if it lies at least 1000 units past the box on x or z, and
                // it becomes transparent in all other cases.
                foreach (var poly in tempBoundaryPolygons)
                {
                    if (!TerrainUtilities.IsPointInsidePolygon(poly, cloudVertices[i])) continue;
                    inPoly = true;
                }

                if (inPoly) continue;

                if (cloudVertices[i].x >= bounds.max.x + 1000 || cloudVertices[i].z >= bounds.max.z + 1000) continue;
                cloudColours[i] = new Color(cloudColours[i].r, cloudColours[i].g, cloudColours[i].b, 0.0f);
            }
            
            // Each ring gets one constant tangent, (0, 0, 1) for the outer ring, (0, 1, 0) for the
            // medium and (1, 0, 0) for the small, sized from largePoly.Count.
            List<Vector4> cloudTangents = new List<Vector4>(largePoly.Count * 3);
          
            for (int i = 0; i < largePoly.Count; i++)
            {
                cloudTangents.Add(new Vector4(0.0f, 0.0f, 1.0f, 0.0f));
            }
            for (int i = 0; i < largePoly.Count; i++)
            {
                cloudTangents.Add(new Vector4(0.0f, 1.0f, 0.0f, 0.0f));
            }
            for (int i = 0; i < largePoly.Count; i++)
            {
                cloudTangents.Add(new Vector4(1.0f, 0.0f, 0.0f, 0.0f));
            }

            //Create normals
            List<Vector3> cloudNormals = new List<Vector3>();
            cloudNormals.AddRange(TerrainUtilities.CreateNormalsFromPolygon(largePoly));
            cloudNormals.AddRange(TerrainUtilities.CreateNormalsFromPolygon(mediumPoly));
            cloudNormals.AddRange(TerrainUtilities.CreateNormalsFromPolygon(smallPoly));

            //Optimise geometry, remove duplicate vertices and indices for alpha 0 verts, they will all be transparent and just eating up precious GPU time
            int[] verticesRemap = new int[cloudVertices.Count];
            for (int i = 0; i < cloudVertices.Count; i++)
            {
                verticesRemap[i] = -1;
            }
            List<int> cloudIndicesOptimised = new List<int>();
            List<Vector3> cloudVerticesOptimised = new List<Vector3>();
            List<Color> cloudColoursOptimised = new List<Color>();
            List<Vector4> cloudTangentsOptimised = new List<Vector4>();
            List<Vector3> cloudNormalsOptimised = new List<Vector3>();

            // A triangle is kept if any of its three vertices has alpha above zero. Kept vertices
            // are renumbered in first-use order: if the first kept triangle uses old vertices 7, 3
            // and 8, they become 0, 1 and 2. Vertices used by no kept triangle are dropped along
            // with their colour, tangent and normal.
            for (int i = 0; i < cloudIndices.Count; i += 3)
            {
                if (cloudColours[cloudIndices[i]].a <= 0 && cloudColours[cloudIndices[i + 1]].a <= 0 && cloudColours[cloudIndices[i + 2]].a <= 0)
                {
                    continue;
                }

                for (int j = 0; j < 3; j++)
                {
                    if (verticesRemap[cloudIndices[i + j]] < 0)
                    {
                        verticesRemap[cloudIndices[i + j]] = cloudVerticesOptimised.Count;
                        cloudVerticesOptimised.Add(cloudVertices[cloudIndices[i + j]]);
                        cloudColoursOptimised.Add(cloudColours[cloudIndices[i + j]]);
                        cloudTangentsOptimised.Add(cloudTangents[cloudIndices[i + j]]);
                        cloudNormalsOptimised.Add(cloudNormals[cloudIndices[i + j]]);
                    }
                    cloudIndicesOptimised.Add(verticesRemap[cloudIndices[i + j]]);
                }
            }

            // The single-slice setup has no child, so everything goes into one mesh and m_meshLow
            // is not built.
            if (go.transform.childCount == 0)
            {
                m_mesh = go.GetComponent<MeshFilter>().mesh;
                m_mesh.Clear();
                m_mesh.vertices = cloudVerticesOptimised.ToArray();
                m_mesh.triangles = cloudIndicesOptimised.ToArray();
                m_mesh.colors = cloudColoursOptimised.ToArray();
                m_mesh.tangents = cloudTangentsOptimised.ToArray();
                m_mesh.normals = cloudNormalsOptimised.ToArray();
            }
            else
            {
                //Split mesh by triangle size into 2 meshes high and low poly
                List<int> cloudHighPolyMeshIndicesOptimised = new List<int>();
                List<int> cloudLowPolyMeshIndicesOptimised = new List<int>();
                // Triangles whose three edges are all at most half of ExtrusionDistance1 go to the
                // child's low mesh, and the rest go to the main mesh. With ExtrusionDistance1 at
                // 200 the limit is 100, compared squared as 10000.
                float lowpolydistancecompare = ClientRealm.CloudSettings.ExtrusionDistance1 * 0.5f;
                lowpolydistancecompare *= lowpolydistancecompare;
                for (int i = 0; i < cloudIndicesOptimised.Count; i += 3)
                {
                    Vector3 pos1 = cloudVerticesOptimised[cloudIndicesOptimised[i]];
                    Vector3 pos2 = cloudVerticesOptimised[cloudIndicesOptimised[i + 1]];
                    Vector3 pos3 = cloudVerticesOptimised[cloudIndicesOptimised[i + 2]];
                    if ((pos1 - pos2).sqrMagnitude <= lowpolydistancecompare && (pos1 - pos3).sqrMagnitude <= lowpolydistancecompare && (pos3 - pos2).sqrMagnitude <= lowpolydistancecompare)
                    {
                        cloudLowPolyMeshIndicesOptimised.Add(cloudIndicesOptimised[i]);
                        cloudLowPolyMeshIndicesOptimised.Add(cloudIndicesOptimised[i + 1]);
                        cloudLowPolyMeshIndicesOptimised.Add(cloudIndicesOptimised[i + 2]);
                    }
                    else
                    {
                        cloudHighPolyMeshIndicesOptimised.Add(cloudIndicesOptimised[i]);
                        cloudHighPolyMeshIndicesOptimised.Add(cloudIndicesOptimised[i + 1]);
                        cloudHighPolyMeshIndicesOptimised.Add(cloudIndicesOptimised[i + 2]);
                    }
                }

                m_mesh = go.GetComponent<MeshFilter>().mesh;
                m_mesh.Clear();
                // Both meshes get the full vertex arrays; only their triangle lists differ.
                m_mesh.vertices = cloudVerticesOptimised.ToArray();
                m_mesh.triangles = cloudHighPolyMeshIndicesOptimised.ToArray();
                m_mesh.colors = cloudColoursOptimised.ToArray();
                m_mesh.tangents = cloudTangentsOptimised.ToArray();
                m_mesh.normals = cloudNormalsOptimised.ToArray();

                m_meshLow = go.transform.GetChild(0).GetComponent<MeshFilter>().mesh;
                m_meshLow.Clear();
                m_meshLow.vertices = cloudVerticesOptimised.ToArray();
                m_meshLow.triangles = cloudLowPolyMeshIndicesOptimised.ToArray();
                m_meshLow.colors = cloudColoursOptimised.ToArray();
                m_meshLow.tangents = cloudTangentsOptimised.ToArray();
                m_meshLow.normals = cloudNormalsOptimised.ToArray();
            }
        }

        /// <summary>
        /// Emits two triangles per segment between consecutive rings of size points stored back to
        /// back. With size 5 and 3 rings it emits 2 bands × 4 segments × 6 = 48 indices. Because j
        /// stops at size - 2, j1 never wraps to 0, and the duplicated closing point supplies the
        /// last segment.
        /// </summary>
        private static IEnumerable<int> CreateIndices(int size, int rings)
        {
            var indices = new List<int>();
            for (var i = 0; i < rings - 1; i++)
            {
                for (var j = 0; j < size - 1; j++)
                {
                    var j0 = j;
                    var j1 = j + 1;
                    if (j1 > size - 1)
                    {
                        j1 = 0;
                    }

                    int off0 = i * size;
                    int off1 = (i + 1) * size;
                    indices.Add(j1 + off0);
                    indices.Add(j0 + off0);
                    indices.Add(j0 + off1);
                    indices.Add(j1 + off0);
                    indices.Add(j0 + off1);
                    indices.Add(j1 + off1);
                }
            }

            return indices;
        }
    }
}
