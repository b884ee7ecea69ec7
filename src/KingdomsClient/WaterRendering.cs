using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Splits the grid into square sections of sectionSize cells, with one WaterSection each, and
    /// keeps the water cells grouped into pools that share one level.
    /// </summary>
    public class WaterRendering
    {
        readonly WaterSection[,] m_waterSections;
        readonly WaterLevelManager m_waterLevelManager = new WaterLevelManager();
        readonly int m_sectionSize;

        public WaterRendering(HexGrid hexGrid, TerrainMasterGrid terrainMasterGrid, int sectionSize, RealmRendering realmRendering, Transform effectsGroup)
        {
            RealmRendering = realmRendering;
            m_sectionSize = sectionSize;

            int sectionCountX = hexGrid.CellCountX / m_sectionSize;
            int sectionCountY = hexGrid.CellCountY / m_sectionSize;

            m_waterSections = new WaterSection[sectionCountX, sectionCountY];

            for (int x = 0; x < sectionCountX; x++)
            {
                for (int y = 0; y < sectionCountY; y++)
                {
                    m_waterSections[x, y] = new WaterSection(this, x, y, terrainMasterGrid, realmRendering.GetSection(x, y).GroupNode);
                }
            }
        }

        public RealmRendering RealmRendering { get; private set; }

        /// <summary>
        /// Set when the pools changed, so their levels are aligned again on the next update.
        /// </summary>
        public bool Dirty { get; set; }

        public void Destroy()
        {
            foreach (var section in m_waterSections)
            {
                section.Destroy();
            }
        }

        public void AddWaterToPools(ClientGridCell cell)
        {
            m_waterLevelManager.AddWater(cell);
            m_waterSections[cell.X / m_sectionSize, cell.Y / m_sectionSize].AddWaterToPools(cell);
            Dirty = true;
        }

        public void RemoveWaterFromPools(ClientGridCell cell)
        {
            m_waterLevelManager.RemoveWater(cell);
            m_waterSections[cell.X / m_sectionSize, cell.Y / m_sectionSize].RemoveWaterFromPools(cell);
            Dirty = true;
        }

        /// <summary>
        /// A change to one water cell can move its whole pool's level, so every section holding a
        /// cell of that pool is marked for a water rebuild.
        /// </summary>
        public void ChangeWaterCell(ClientGridCell cell)
        {
            int poolIndex = m_waterLevelManager.GetIndexOfWaterpool(cell);
            if (poolIndex < 0)
            {
                return;
            }

            var sections = new HashSet<RealmRenderingSection>();
            foreach (ClientGridCell poolCell in m_waterLevelManager.GetPool(poolIndex).Cells)
            {
                sections.Add(poolCell.RenderingSection);
            }
            foreach (var section in sections)
            {
                section.SetWaterDirty(null);
            }
        }

        /// <summary>
        /// Joins pools whose levels came within tolerance of a neighbouring pool, then pushes each
        /// changed pool's level to its cells.
        /// </summary>
        public void UpdateAlign()
        {
            if (!Dirty)
            {
                return;
            }

            foreach (var pool in m_waterLevelManager.Pools.ToArray())
            {
                // A pool joined into another one earlier in this loop is already gone.
                if (m_waterLevelManager.Pools.Contains(pool))
                {
                    m_waterLevelManager.JoinPool(pool);
                }
            }
            m_waterLevelManager.AlignWaterLevel();
            Dirty = false;
        }

        public void UpdateSection(int x, int y)
        {
            m_waterSections[x, y].Update(m_waterLevelManager);
        }

        /// <summary>
        /// Hands the wave settings to the river and sea wave materials.
        /// </summary>
        public void UpdateWaves()
        {
            if (ClientRealm.WaterSettingsQuality.WaterWavesMaterial != null)
            {
                ClientRealm.WaterSettingsQuality.WaterWavesMaterial.SetFloat("_Speed", ClientRealm.WaterSettings.WaterModWaves);
            }
            if (ClientRealm.WaterSettingsQuality.SeaWavesMaterial != null)
            {
                ClientRealm.WaterSettingsQuality.SeaWavesMaterial.SetFloat("_MaxHeight", ClientRealm.WaterSettings.WaterSeaWavesMaxHeight);
            }
        }

        /// <summary>
        /// True when the cell belongs to a pool connected to the sea.
        /// </summary>
        public bool IsSeaWater(ClientGridCell cell)
        {
            int poolIndex = m_waterLevelManager.GetIndexOfWaterpool(cell);
            return poolIndex >= 0 && m_waterLevelManager.IsSea(poolIndex);
        }
    }
}
