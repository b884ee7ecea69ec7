/*
 * Holds one section's wet cells and turns them into one WetlandMesh per terrain level. AddCell and
 * RemoveCell only edit the set. Update destroys all meshes and creates a fresh mesh for each
 * distinct level among the current cells. It hands each cell to its level's mesh and then has
 * every mesh build under the section's parent transform.
 */
using UnityEngine;
using System.Collections.Generic;
using KingdomsRealm;
using KingdomsClient;

namespace KingdomsClient
{
    public class WetlandSection
    {
        readonly TerrainMasterGrid m_terrainMasterGrid;
        readonly WetlandRendering m_wetlandRendering;
        readonly int m_x;
        readonly int m_y;
        readonly Transform m_parent;
        /// <summary>
        /// Keyed by cell level and rebuilt from scratch on every Update, so no mesh survives
        /// between rebuilds.
        /// </summary>
        private readonly Dictionary<int, WetlandMesh> m_mapHeighWetMeshes = new Dictionary<int, WetlandMesh>();
        private readonly HashSet<ClientGridCell> m_wetlandCells = new HashSet<ClientGridCell>();

        public WetlandSection(WetlandRendering wetlandRendering, int x, int y,
                                  TerrainMasterGrid terrainMasterGrid, Transform parent)
        {
            m_x = x;
            m_y = y;
            m_terrainMasterGrid = terrainMasterGrid;
            m_parent = parent;
            m_wetlandRendering = wetlandRendering;
        }

        public WetlandRendering WetlandRendering
        {
            get { return m_wetlandRendering; }
        }

        public void Destroy()
        {
            DestroyMeshes();
        }

        public void AddCell(ClientGridCell cell)
        {
            m_wetlandCells.Add(cell);
        }

        public void RemoveCell(ClientGridCell cell)
        {
            m_wetlandCells.Remove(cell);
        }

        public void Update()
        {
            // Destroying first means a level whose cells were all removed leaves no mesh behind.
            DestroyMeshes();

            foreach (var cell in m_wetlandCells)
            {
                if (!m_mapHeighWetMeshes.ContainsKey(cell.Level))
                {
                    m_mapHeighWetMeshes[cell.Level] = new WetlandMesh(this, m_x, m_y, m_terrainMasterGrid, cell.Level);
                }

                WetlandMesh wetMesh = m_mapHeighWetMeshes[cell.Level];
                wetMesh.AddCell(cell);
            }
          

            // Meshes are built only after every cell is assigned, because each mesh's passes look
            // at its whole cell set.
            foreach (var kvp in m_mapHeighWetMeshes)
            {
                kvp.Value.Update(m_parent);
            }
        }

        void DestroyMeshes()
        {
            foreach (var mesh in m_mapHeighWetMeshes.Values)
            {
                mesh.Destroy();
            }

            m_mapHeighWetMeshes.Clear();
        }
    }
}
