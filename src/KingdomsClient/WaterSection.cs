/*
 * Collects one section's water cells and, on Update, rebuilds one WaterMesh per water pool found
 * among them. Adding or removing cells draws nothing by itself. Update destroys all existing
 * meshes and groups the current cells by the pool index from WaterLevelManager. It then sets each
 * mesh's level and height and has every mesh rebuild under the parent transform.
 */
using KingdomsRealm;
using System.Collections.Generic;
using UnityEngine;
using KingdomsClient;

namespace KingdomsClient
{
    public class WaterSection
    {
        public const float WaterOffset = 1f;
        readonly TerrainMasterGrid m_terrainMasterGrid;
        readonly WaterRendering m_waterRendering;
        readonly int m_x;
        readonly int m_y;
        readonly Transform m_parent;
        /// <summary>
        /// Keyed by pool index; emptied by Destroy and refilled on each Update.
        /// </summary>
        private readonly Dictionary<int, WaterMesh> m_mapHeighWaterMeshes = new Dictionary<int, WaterMesh>();
        private readonly HashSet<ClientGridCell> m_waterCells = new HashSet<ClientGridCell>();   

        public WaterSection(WaterRendering waterRendering, int x, int y, TerrainMasterGrid terrainMasterGrid, Transform parent)
        {
            m_x = x;
            m_y = y;
            m_terrainMasterGrid = terrainMasterGrid;
            m_parent = parent;
            m_waterRendering = waterRendering;
        }

        public WaterRendering WaterRendering
        {
            get { return m_waterRendering; }
        }

        public void Destroy()
        {
            foreach (var kvp in m_mapHeighWaterMeshes)
            {
                kvp.Value.Destroy();
            }
            m_mapHeighWaterMeshes.Clear();         
        }

        public void AddWaterToPools(ClientGridCell cell)
        {
            m_waterCells.Add(cell);
        }

        public void RemoveWaterFromPools(ClientGridCell cell)
        {
            m_waterCells.Remove(cell);
        }

        public HashSet<ClientGridCell> GetCells()
        {
            return m_waterCells;
        }

        public void Update(WaterLevelManager waterLevelManager)
        {
            Destroy();

            // Counts the meshes created in this Update and gives each new mesh its creation order.
            // For example, the second distinct pool met gets 1, and HashSet order decides which
            // pool that is.
            int soundIndex = 0;
            foreach (var cell in m_waterCells)
            {
                int poolId = waterLevelManager.GetIndexOfWaterpool(cell);

                // Cells with a negative pool index belong to no pool and are skipped.
                if (poolId >= 0)
                {
                    if (!m_mapHeighWaterMeshes.ContainsKey(poolId))
                    {
                        m_mapHeighWaterMeshes[poolId] = new WaterMesh(this, m_x, m_y, soundIndex, m_terrainMasterGrid, waterLevelManager.IsSea(poolId), 
                                                                waterLevelManager);
                        soundIndex++;
                    }

                    var waterMesh = m_mapHeighWaterMeshes[poolId];

                    // Level and height are set again for every cell of a pool, with the same
                    // values each time.
                    waterMesh.WaterLevel = waterLevelManager.GetWaterLevel(poolId);

                    if (waterLevelManager.IsSea(poolId))
                    {
                        // Sea pools use a fixed height of 3; other pools sit WaterOffset (1) above
                        // the height the manager reports.
                        waterMesh.WaterHeight = 3f;
                    }
                    else
                    {
                        waterMesh.WaterHeight = waterLevelManager.GetWaterHeight(poolId) + WaterOffset;
                    }                   

                    waterMesh.AddWaterCell(cell);
                }                
            }

            foreach (var kvp in m_mapHeighWaterMeshes)
            { 
                kvp.Value.Update(m_parent);
            }
        }        
    }
}
