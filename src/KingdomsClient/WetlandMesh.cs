/*
 * Builds the surface for all wet cells of one section at one terrain level. The constructor
 * creates the GameObject, the mesh and a material clone, and cells are then added with AddCell.
 * Update rebuilds the mesh in three passes: each cell's own hexagon, strips toward same-level wet
 * neighbours, and a band toward neighbours that are not linked. Unless water quality is Low,
 * stacked copies of the mesh with their own material clones are added as grass layers, and
 * reflection settings apply when reflection is on. Destroy releases the grass, material, mesh and
 * object.
 */
using UnityEngine;
using System.Collections.Generic;
using KingdomsRealm;
using KingdomsClient;

namespace KingdomsClient
{
    public class WetlandMesh
    {
        readonly TerrainMasterGrid m_terrainMasterGrid;
        readonly WetlandSection m_wetlandSection;
        readonly int m_x;
        readonly int m_y;
        /// <summary>
        /// World height of the surface, level times CellLevelHeight; vertices are placed 0.5 above
        /// it.
        /// </summary>
        readonly float m_height;
        readonly int m_level;

        GameObject m_gameObject;
        Mesh m_mesh;
        Material m_material;

        /// <summary>
        /// Fixed slots for grass layer objects, indexed by layer number.
        /// </summary>
        readonly GameObject[] m_goGrass = new GameObject[10];
        /// <summary>
        /// Filled by AddCell; nothing here removes cells, and WetlandSection makes a new instance
        /// for each rebuild.
        /// </summary>
        readonly HashSet<ClientGridCell> m_wetCells = new HashSet<ClientGridCell>();     

        public WetlandMesh(WetlandSection wetlandSection, int x, int y, TerrainMasterGrid terrainMasterGrid, int level)
        {
            m_x = x;
            m_y = y;
            m_level = level;
            m_height = level * ClientRealm.TerrainSettings.CellLevelHeight;
            m_wetlandSection = wetlandSection;
            m_terrainMasterGrid = terrainMasterGrid;

            CreateObject();
        }

        public void Destroy()
        {
            DestroyObject();
        }

        public void AddCell(ClientGridCell cell)
        {
            m_wetCells.Add(cell);
        }

        public void Update(Transform parent)
        {
            CreateMesh(parent);
        }

        /// <summary>
        /// A neighbour is joined by a strip rather than an edge band only when it is wetland at
        /// exactly this mesh's level.
        /// </summary>
        bool HasLink(ClientGridCell cell)
        {
            return cell.IsWetLand && cell.Level == m_level;
        }

        /// <summary>
        /// Adds one vertex per polygon point of the cell, all at the same height. Each vertex gets
        /// uv = (reflection, shallow) and uv2.x = WaterCount / 5 (3 gives 0.6). The hexagon starts
        /// at vertices.Count before the call, and the index math in CreateMesh assumes six points
        /// per cell.
        /// </summary>
        void CreateMeshAddVertexHex(List<Vector3> vertices, 
                                    List<Vector2> data0,
                                    List<Vector2> data1,
                                    List<Color> colors,
                                    ClientGridCell cell, 
                                    Color color,
                                    float reflection,
                                    float shallow,
                                    float scale)
        {
            foreach (var p in m_terrainMasterGrid.GetPolygonFromCell(cell))
            {
                vertices.Add(new Vector3(p.x, m_height + 0.5f, p.z));
                data0.Add(new Vector2(reflection, shallow));
                data1.Add(new Vector2(cell.WaterCount / 5f, 0f));
                colors.Add(color);
            }
        }

        void CreateMesh(Transform parent)
        {
            // Reparents the object on each rebuild so it sits under the given section node.
            m_gameObject.transform.parent = parent;

            var vertices = new List<Vector3>();
            var data0 = new List<Vector2>();
            var data1 = new List<Vector2>();
            var triangles = new List<int>();
            var colors = new List<Color>();

            // Maps each cell, own or neighbour, to its first vertex index, so each hexagon is
            // added once and shared by all three passes.
            var cellVertColor = new Dictionary<ClientGridCell, int>();

            // main
            foreach (var cell in m_wetCells)
            {
                // First vertex of this cell's hexagon.
                int count = vertices.Count;

                cellVertColor[cell] = count;

                Color color = ClientRealm.WaterSettingsQuality.WetColor;
                // WetColor's alpha is reused as the reflection amount stored in uv.x.
                float reflection = color.a;
                color.a = 1.0f; // no alpha in mesh, while waters do; this force wets to not be affected by shallowness

                CreateMeshAddVertexHex(vertices, data0, data1, colors, cell, color, reflection, 1f, 0.5f);

                // Fans four triangles around vertex 4, which covers the hexagon: i=0 gives
                // (0,5,4), then (1,0,4), (2,1,4) and (3,2,4).
                for (int i = 0; i < 4; i++)
                {
                    triangles.Add(count + (i + 2 + 4) % 6);
                    triangles.Add(count + (i + 1 + 4) % 6);
                    triangles.Add(count + 4);
                }
            }

            // links
            foreach (var cell in m_wetCells)
            {
                int firstlastvertex = -1;
                // Only neighbour directions 0 to 2 get strips in this pass; firstlastvertex holds
                // the previous linked neighbour so a corner triangle can fill the gap between
                // consecutive strips.
                for (int i = 0; i < 3; i++)
                {
                    var n = (ClientGridCell)cell.NeighboursIncludingHardLocked[i];
                    if (n != null && HasLink(n))
                    {
                        // A linked neighbour not yet indexed, such as one outside this mesh's
                        // cells, gets its own hexagon added so the strip has vertices to attach
                        // to.
                        if (!cellVertColor.ContainsKey(n))
                        {
                            cellVertColor[n] = vertices.Count;

                            Color color = ClientRealm.WaterSettingsQuality.WetColor;
                            float reflection = color.a;
                            color.a = 1.0f;

                            // always use 1 alpha for wetland to not have depth issues
                            CreateMeshAddVertexHex(vertices, data0, data1, colors, n, color, reflection, 1f, ClientRealm.WaterSettings.WaterDeepScale);
                        }

                        int neicellVertColor = cellVertColor[n];

                        int curvertex = cellVertColor[cell];

                        // Two triangles join this cell's edge (i, i+1) to the neighbour's edge
                        // (3+i, 4+i); for i=0 they are (cur+0, cur+1, n+4) and (n+3, n+4, cur+1).
                        triangles.Add(curvertex + i);
                        triangles.Add(curvertex + 1 + i);
                        triangles.Add(neicellVertColor + (4 + i) % 6);
                        triangles.Add(neicellVertColor + (3 + i) % 6);
                        triangles.Add(neicellVertColor + (4 + i) % 6);
                        triangles.Add(curvertex + 1 + i);

                        // If the previous direction also had a linked neighbour, a triangle from
                        // vertex i to both neighbours closes the corner between the two strips.
                        if (firstlastvertex != -1)
                        {
                            triangles.Add(curvertex + i);
                            triangles.Add(neicellVertColor + (4 + i) % 6);
                            triangles.Add(firstlastvertex + (2 + i) % 6);
                        }

                        firstlastvertex = neicellVertColor;
                    }
                    else // not even a link
                    {
                        // A break in the chain means the next direction adds no corner triangle.
                        firstlastvertex = -1;
                    }
                }
            }

            // edges 50%-0% from neighbours
            foreach (var cell in m_wetCells)
            {     
                int firstlastvertex = -1;           

                // This loop only makes sure every neighbour has a hexagon. Unlinked neighbours get
                // zero reflection, zero shallow and WetColor's own alpha; linked ones get the same
                // data as own cells. Direction 5 also seeds firstlastvertex, so direction 0 can
                // close its corner with it.
                for (int i = 0; i < 6; i++)
                {
                    var n = (ClientGridCell)cell.NeighboursIncludingHardLocked[i];
                    if (n != null)
                    {
                        if (!HasLink(n))
                        {
                            if (!cellVertColor.ContainsKey(n))
                            {
                                cellVertColor[n] = vertices.Count;
                                CreateMeshAddVertexHex(vertices, data0, data1, colors, n, ClientRealm.WaterSettingsQuality.WetColor, 0f, 0f, 1.5f);
                            }
                        }
                        else
                        {
                            if (!cellVertColor.ContainsKey(n)) 
                            {
                                cellVertColor[n] = vertices.Count;

                                Color color = ClientRealm.WaterSettingsQuality.WetColor;
                                float reflection = color.a;
                                color.a = 1.0f;
                                CreateMeshAddVertexHex(vertices, data0, data1, colors, n, color, reflection, 1f, 0.5f);
                            }
                        }

                        if (i == 5)
                            firstlastvertex = cellVertColor[n];                       
                    }
                }
                for (int i = 0; i < 6; i++)
                {
                    var n = (ClientGridCell)cell.NeighboursIncludingHardLocked[i];

                    if (n == null || !cellVertColor.ContainsKey(n))
                    {
                        firstlastvertex = -1; // if the cell do not exit it will do nothing
                        continue; // in the case neighbour not found hex is in edge
                    }

                    // (1+i)%6 wraps direction 5 back to vertex 0; the links pass needs no wrap
                    // because i stays below 3 there.
                    int neicellVertColor = cellVertColor[n];
                    int curcellVertColor = cellVertColor[cell];
                    // Unlinked neighbours get the same two-triangle strip and corner triangle as
                    // in the links pass. Their hexagon carries shallow 0 and reflection 0, so the
                    // uv values blend from the cell's values down to zero across the band.
                    if (!HasLink(n))
                    {
                        triangles.Add(curcellVertColor + i);
                        triangles.Add(curcellVertColor + (1 + i) % 6);
                        triangles.Add(neicellVertColor + (i + 4) % 6);
                        triangles.Add(neicellVertColor + (i + 3) % 6);
                        triangles.Add(neicellVertColor + (i + 4) % 6);
                        triangles.Add(curcellVertColor + (1 + i) % 6);

                        if (firstlastvertex != -1)
                        {
                            triangles.Add(curcellVertColor + i);
                            triangles.Add(neicellVertColor + (4 + i) % 6);
                            triangles.Add(firstlastvertex + (2 + i) % 6);
                        }

                        firstlastvertex = neicellVertColor;
                    }
                    else
                    {
                        // Linked neighbours already have strips from the links pass; here they
                        // only become the previous vertex for the next corner.
                        firstlastvertex = cellVertColor[n];
                    }
                }
            }

            // All mesh arrays are replaced in full on each rebuild.
            m_mesh.vertices = vertices.ToArray();
            m_mesh.uv = data0.ToArray();
            m_mesh.uv2 = data1.ToArray();
            m_mesh.colors = colors.ToArray();
            m_mesh.triangles = triangles.ToArray();

            // Old grass layers and their material clones are removed before new ones are made.
            DestroyGrass();
            
            if (Client.PlatformQualitySettings.WaterQuality != PlatformQualitySettings.WaterQualityType.Low)
            {
                // addition grass effect
                const float SpeedFactor = 0.02f;
                // Quality is not Low here, so gm is 8 and gh is 0.1 × 10 / 8 = 0.125; layer i sits
                // i × 0.125 up, from 0 to 0.875.
                int gm = Client.PlatformQualitySettings.WaterQuality == PlatformQualitySettings.WaterQualityType.Low ? 5 : 8; // number of grass layers
                float gh = 0.1f * (10f / gm);
                for (int i = gm - 1; i >= 0; i--)
                {
                    // create material to have a different speed per layer
                    Material mat = Object.Instantiate(ClientRealm.WaterSettingsQuality.WetGrassMaterial);
                    // Speed comes from a QuadraticIn easing of the layer's height times
                    // SpeedFactor. Colour moves from WetGrassColorDown toward WetGrassColorUp by i
                    // × 0.1, so the top layer (i=7) is 70% of the way.
                    mat.SetFloat("_Speed", Easing.Function(Easing.Equation.QuadraticIn, (i * gh), 0, 1, 1) * SpeedFactor);
                    mat.SetColor("_Colour", Color.Lerp(ClientRealm.WaterSettingsQuality.WetGrassColorDown, ClientRealm.WaterSettingsQuality.WetGrassColorUp, i * 0.1f));
                    var goGrass = new GameObject("grass " + m_x + ", " + m_y + ", " + m_level);
                    // Every layer shares m_mesh; only the material and position differ.
                    goGrass.AddComponent<MeshFilter>().mesh = m_mesh;
                    goGrass.transform.parent = parent;
                    goGrass.transform.localPosition = Vector3.up * i * gh;
                    var goGrassMeshRenderer = goGrass.AddComponent<MeshRenderer>();
                    goGrassMeshRenderer.material = mat;
                    goGrassMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    // Stored by layer index so DestroyGrass can find the layer.
                    m_goGrass[i] = goGrass;
                }
            }

            if (Client.PlatformQualitySettings.WaterReflection)
            {
                var sr = (SurfaceReflection)m_gameObject.GetComponent("SurfaceReflection");

                sr.Offset = new Vector3(0, m_height, 0);
                // The reflection level is chosen per band of five levels, since (m_level - 1) / 5
                // maps levels 0–5 to 0 and 6–10 to 1. The offset set above is then replaced by the
                // chosen level's Index times 5.
                sr.SurfaceReflectionLevel = m_wetlandSection.WetlandRendering.RealmRenderer.SurfaceReflectionLevels.GetSurfaceByIndex((m_level - 1) / 5);
                var index = sr.SurfaceReflectionLevel.Index;
                sr.Offset = new Vector3(0, index * 5, 0);
            }
        }

        void CreateObject()
        {
            // Each mesh owns its own material clone, which DestroyObject destroys.
            m_material = Object.Instantiate(ClientRealm.WaterSettingsQuality.WetMaterial);
            m_gameObject = new GameObject("Wetlands " + m_x + ", " + m_y + ", " + m_level);
            m_gameObject.layer = RealmRendering.WaterLayer;
            // Reading MeshFilter.mesh gives a mesh instance owned by this object, which CreateMesh
            // fills later.
            m_mesh = m_gameObject.AddComponent<MeshFilter>().mesh;            

            if (Client.PlatformQualitySettings.WaterReflection)
            {
                // CreateMesh looks this component up under the same WaterReflection condition.
                m_gameObject.AddComponent<SurfaceReflection>();               
            }

            MeshRenderer meshRenderer = m_gameObject.AddComponent<MeshRenderer>();

            // Only High quality adjusts the material. With reflection on, _Speed is zeroed;
            // without it, _Speed and the reflection texture are copied from the sky-reflection
            // material.
            switch (Client.PlatformQualitySettings.WaterQuality)
            {
                case PlatformQualitySettings.WaterQualityType.High:
                    {
                        if (Client.PlatformQualitySettings.WaterReflection)
                        {
                            if (m_material.HasProperty("_Speed"))
                            {
                                m_material.SetVector("_Speed", new Vector4(0f, 0f, 0f, 0f));
                            }
                        }
                        else
                        {
                            if (m_material.HasProperty("_Speed") && ClientRealm.WaterSettingsQuality.MaterialSkyReflection.HasProperty("_Speed"))
                            {
                                m_material.SetVector("_Speed", ClientRealm.WaterSettingsQuality.MaterialSkyReflection.GetVector("_Speed"));
                            }

                            var reflection = ClientRealm.WaterSettingsQuality.MaterialSkyReflection.GetTexture("_MainTex");
                            m_material.SetTexture("_ReflectionTex", reflection);
                        }                      
                    }                                       
                    break;                
            }

            meshRenderer.material = m_material;
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }

        void DestroyGrass()
        {
            // Destroys each layer's material before its object, because destroying a GameObject
            // does not destroy material assets.
            for (int i = 0; i < m_goGrass.Length; i++)
            {
                if (m_goGrass[i] != null)
                {
                    Material mat = m_goGrass[i].GetComponent<MeshRenderer>().material;
                    Object.Destroy(mat);
                    Object.Destroy(m_goGrass[i]);
                    m_goGrass[i] = null;
                }
            }
        }

        void DestroyObject()
        {
            // Grass goes first, then the material, mesh and object; the Unity null checks skip
            // anything already destroyed.
            DestroyGrass(); 

            if (m_material)
            {
                Object.Destroy(m_material);
            }

            if (m_mesh)
            {
                Object.Destroy(m_mesh);
            }
        
            if (m_gameObject)
            {
                Object.Destroy(m_gameObject);
            }
        }
    }
}
