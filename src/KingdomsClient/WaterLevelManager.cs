/*
 * Keeps the list of water pools and updates it as cells gain or lose water. Adding a cell offers
 * it to every pool and merges all pools that accept it into the first one. Removing a cell drops
 * an emptied pool. It also rebuilds a pool from scratch when the cell's remaining neighbours in
 * that pool are not all adjacent to each other. JoinPool merges pools by level tolerance and
 * adjacency. The index-based getters address pools by list position, so an index is only valid
 * until the list next changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient
{
    public class WaterLevelManager
    {
        private readonly List<WaterPool> m_waterPools = new List<WaterPool>();

        public List<WaterPool> Pools { get { return m_waterPools; } }
        
        public void AddWater(ClientGridCell cell)
        {
            List<WaterPool> ponds = new List<WaterPool>();

            // The cell is offered to every pool, not just the first that accepts it, so cells
            // bridging several pools can be detected.
            foreach (WaterPool pool in m_waterPools)
            {
                if (pool.AddCell(cell))
                {
                    ponds.Add(pool);
                }
            }

            if (ponds.Count == 0)
            {
                // No pool accepted the cell, so it seeds a new pool of its own.
                m_waterPools.Add(new WaterPool(cell));
            }
            else if (ponds.Count > 1) // Pools must be joined in one pool
            {
                for (int i = 1; i < ponds.Count; i++) // Pools from position 1
                {
                    // Loops over the collected ponds rather than the live list, so removing merged
                    // pools from m_waterPools here is allowed.
                    ponds[0].AddPool(ponds[i]);
                    m_waterPools.Remove(ponds[i]);
                }
            }
        }

        public void RemoveWater(ClientGridCell cell)
        {
            // Only the first pool containing the cell is handled. The break below also ends
            // enumeration before the removals and re-adds that modify this list could invalidate
            // it.
            foreach (WaterPool waterPool in m_waterPools)
            {
                if (waterPool.Contains(cell))
                {
                    waterPool.RemoveCell(cell);

                    // A pool left with one cell needs no split check and keeps its current level.
                    if (waterPool.Cells.Count == 0) // Pool is empty, we delete all pool
                    {
                        m_waterPools.Remove(waterPool);
                    }
                    else if (waterPool.Cells.Count > 1) // We must to verify if the pool is split in two pools or more
                    {
                        bool isSplit = false;
                        List<ClientGridCell> waterCell = new List<ClientGridCell>();

                        // We get the water cell neighbours that belong to the pool
                        foreach (ClientGridCell cellNeighbour in cell.NeighboursIncludingHardLocked)
                        {
                            if (waterPool.Contains(cellNeighbour))
                            {
                                waterCell.Add(cellNeighbour);
                            }
                        }

                        // We compare if it has direct connections
                        foreach (ClientGridCell cell1 in waterCell)
                        {
                            // Sort key from X plus Y shifted by 8 bits, e.g. X=3, Y=2 gives 3 +
                            // 512 = 515.
                            int cell1Hash = cell1.X + (cell1.Y << 8);

                            foreach (ClientGridCell cell2 in waterCell)
                            {
                                // Pairs are tested only when cell1's key is larger, so each pair
                                // is checked once. Any two remaining neighbours that do not touch
                                // directly are treated as a split.
                                if ((cell1 != cell2) && (cell1Hash > (cell2.X + (cell2.Y << 8))) && (!cell2.NeighboursIncludingHardLocked.Contains(cell1)))
                                {
                                    isSplit = true;
                                    break;
                                }
                            }

                            if (isSplit)
                            {
                                break;
                            }
                        }

                        if (isSplit == true)
                        {
                            // The pool is taken out first so its cells regroup through AddWater
                            // into fresh pools. The removed cell is skipped.
                            m_waterPools.Remove(waterPool);

                            foreach (ClientGridCell waterCell1 in waterPool.Cells)
                            {
                                if (cell != waterCell1)
                                {
                                    this.AddWater(waterCell1);
                                }
                            }
                        }
                        else
                        {
                            // No split was found, so the shrunken pool's level is realigned.
                            waterPool.AlignWaterLevel();
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Merges waterPoolJoin into the first other pool whose level is within the tolerance and
        /// that holds a neighbour of one of its cells with a close global water level. With a
        /// tolerance of 1, levels 5 and 6 pass while 5 and 7 do not.
        /// </summary>
        public void JoinPool(WaterPool waterPoolJoin)
        {
            foreach (WaterPool waterPool in m_waterPools)
            {
                if (waterPool != waterPoolJoin)
                {
                    if (Mathf.Abs(waterPool.Level - waterPoolJoin.Level) <= ClientRealm.WaterSettings.WaterToleranceBetweenPlanes)
                    {
                        foreach (ClientGridCell cell in waterPoolJoin.Cells)
                        {
                            foreach (GridCell neighbour in cell.Neighbours)
                            {
                                // Neighbour entries may be null and are skipped before the cast.
                                if ((neighbour != null) && (waterPool.Contains((ClientGridCell)neighbour)))
                                {
                                    int distance = Mathf.Abs(neighbour.GlobalWaterLevel - cell.GlobalWaterLevel);

                                    if (distance <= ClientRealm.WaterSettings.WaterToleranceBetweenPlanes) // We join both pools
                                    {
                                        waterPool.AddPool(waterPoolJoin);
                                        m_waterPools.Remove(waterPoolJoin);
                                        // Returns right after the merge because the list being
                                        // enumerated has just changed.
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public void AlignWaterLevel()
        {
            // Iterating a copy keeps the loop valid even if the pool list changes while pools
            // align.
            WaterPool[] waterPools = m_waterPools.ToArray();

            foreach (WaterPool waterPool in waterPools)
            {
                waterPool.AlignWaterLevel();
            }
        }

        /// <summary>
        /// Returns the list position of the pool holding the cell, or -1 when none does.
        /// </summary>
        public int GetIndexOfWaterpool(ClientGridCell cell)
        {
            for (int i=0; i<m_waterPools.Count; i++)
            {
                if (m_waterPools[i].Contains(cell))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// These getters take indices from GetIndexOfWaterpool. Passing -1 makes the list indexer
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        public WaterPool GetPool(int poolIndex)
        {
            return m_waterPools[poolIndex];
        }

        public int GetWaterLevel(int poolIndex)
        {
            return m_waterPools[poolIndex].Level;
        }

        public float GetWaterHeight(int poolIndex)
        {
            return m_waterPools[poolIndex].Height;
        }

        public bool IsSea(int poolIndex)
        {
            return m_waterPools[poolIndex].IsSea;
        }
    }
}
