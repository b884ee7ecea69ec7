/*
 * Decorates lake-edge cells with reeds and water lilies. The constructor builds the lily model set
 * once, and Destroy clears those models' submodels. For each cell, Update checks the six
 * neighbours to decide whether the cell borders a lake bank. If so, it requests reeds from the
 * bank contour renderer and adds lilies to the cell's rendering section.
 */
using KingdomsClient;
using KingdomsRealm;
using UnityEngine;

public class WaterLiliesRenderer
{
    private readonly BatchModelInfo[] m_modelInfos;
    
    private readonly RealmRendering m_realmRendering;

    public WaterLiliesRenderer(RealmRendering realmRendering)
    {
        m_realmRendering = realmRendering;
        
        m_modelInfos = realmRendering.CreateModelInfos(ClientRealm.VegetationSettingsQuality.WaterLilliModelsSize);
    }

    public void Destroy()
    {
        foreach (var modelInfo in m_modelInfos)
        {
            modelInfo.Submodels.Clear();
        }
    }

    public void Update(ClientGridCell cell)
    {
        if (!cell.HasWater || cell.Structure != null || cell.HexGrid.RealmState.Season == SeasonType.Winter || m_realmRendering.WaterRenderer.IsSeaWater(cell) || cell.ClientRealmState.WaterSources.ContainsKey(cell))
        {
            return;
        }
        
        // Starts the walk below at a watery neighbour, or at neighbour 0 if none has water.
        int lakeIndex = 0;
        for (int i = 0; i < 6; i++)
        {
            var neighbour = (ClientGridCell)cell.NeighboursIncludingHardLocked[i];
            if (neighbour != null && neighbour.HasWater)
            {
                lakeIndex = i;
                break;
            }
        }

        int lakeAmount = 0;
        Vector3 averagePoint = Vector3.zero; //points that are lake edge - bank of the lake!
        bool stop = false;
        // Dry neighbours must form one unbroken run: a dry one after water that followed dry ones
        // resets the count. A missing or lower neighbour, or water at another pool height, also
        // resets it. Water at 0 and 3 gives dry 1, 2, water, dry 4, so the count becomes 0.
        for (int i = 0; i < 6; i++)
        {
            var lake = (ClientGridCell)cell.NeighboursIncludingHardLocked[(lakeIndex + i) % 6];
            if (lake == null || lake.Height < cell.Height || lake.HasWater && lake.WaterPoolHeight != cell.WaterPoolHeight)
            {
                lakeAmount = 0;
                break;
            }

            if (!lake.HasWater)
            {
                if (stop)
                {
                    lakeAmount = 0; //results in lakes with single islands on them (non-continuous lake)
                    break;
                }
                lakeAmount++;
                averagePoint += lake.Position;
            }
            else
            {
                if (lakeAmount > 0)
                {
                    stop = true;
                }
            }
        }
        
        if (lakeAmount > 2)
        {
            // Seeded per cell so the layout repeats. Draws run count, then per lily model, x and
            // z, so reordering them changes every placement.
            var random = new System.Random(cell.RandomSeed);

            float radius = ClientRealm.TerrainSettings.CellRadius;
            averagePoint = averagePoint / lakeAmount;
            var direction = (averagePoint - cell.Position).normalized;
            // Half a cell radius from the cell toward the mean bank position, one unit above the
            // pool.
            var centeringPosition = cell.Position + direction * radius * 0.5f;
            centeringPosition.y = cell.WaterPoolHeight + 1f;
            m_realmRendering.TerrainBankContourRenderer.AddModelsToBatch(cell, centeringPosition, radius * ClientRealm.VegetationSettings.WaterLillyReedRadius, 
                (int)ClientRealm.VegetationSettings.WaterLillyReedAmount.x, (int)ClientRealm.VegetationSettings.WaterLillyReedAmount.y);
            
            radius *= ClientRealm.VegetationSettings.WaterLillyRadius;
            
            var lilliesAmount = random.Next((int)ClientRealm.VegetationSettings.WaterLillyAmount.x, (int)ClientRealm.VegetationSettings.WaterLillyAmount.y);

            // Each lily lands uniformly in a square of side 2*radius and sits 0.01 higher than the
            // previous one, so no two share a height.
            for (int i = 0; i < lilliesAmount; i++)
            {
                cell.RenderingSection.AddModelsToBatch(m_modelInfos[random.Next(0, m_modelInfos.Length)], 
                    new Vector3(centeringPosition.x + Mathf.Lerp(-radius, radius, (float)random.NextDouble()),
                        cell.WaterPoolHeight + i * 0.01f + 1f + 0.4f, centeringPosition.z + Mathf.Lerp(-radius, radius, (float)random.NextDouble())),
                            0f, new Vector3(1, 1, 1), Color.white, false, RealmRendering.ReflectionLayer);
            }
        }
    }
}
