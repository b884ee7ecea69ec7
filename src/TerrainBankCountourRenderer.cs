using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Scatters reeds and boulders along the water line of a water cell where it meets dry land.
/// </summary>
public class TerrainBankCountourRenderer
{
    private readonly KingdomsClient.TerrainMasterGrid m_terrainMasterGrid;
    private readonly KingdomsClient.BatchModelInfo[] m_reedModelInfos;
    private readonly KingdomsClient.BatchModelInfo[] m_boulderModelInfos;

    public TerrainBankCountourRenderer(KingdomsClient.RealmRendering realmRendering, KingdomsClient.TerrainMasterGrid terrainMasterGrid)
    {
        m_terrainMasterGrid = terrainMasterGrid;
        m_reedModelInfos = realmRendering.CreateModelInfos(KingdomsClient.ClientRealm.BankContourSettingsQuality.ReedModels);
        m_boulderModelInfos = realmRendering.CreateModelInfos(KingdomsClient.ClientRealm.BankContourSettingsQuality.BoulderModels);
    }

    /// <summary>
    /// Clears only the submodel lists of the shared model infos; batches already added to rendering
    /// sections are not touched here.
    /// </summary>
    public void Destroy()
    {
        foreach (KingdomsClient.BatchModelInfo modelInfo in m_reedModelInfos)
            modelInfo.Submodels.Clear();

        foreach (KingdomsClient.BatchModelInfo modelInfo in m_boulderModelInfos)
            modelInfo.Submodels.Clear();
    }

    public void Update(KingdomsClient.ClientGridCell gridCell)
    {
        // Only water cells with a dry neighbour get bank models, and none while the cell is being
        // built.
        if (gridCell.WaterCount > 0 && gridCell.HasDryNeighbour && !gridCell.IsBeingConstructed)
            AddModelsToBatch(gridCell);
    }

    public void AddModelsToBatch(KingdomsClient.ClientGridCell cell, Vector3 pos, float range, int min, int max)
    {
        // Seeded from the cell so the same cell gets the same scatter on every rebuild.
        System.Random random = new System.Random(cell.RandomSeed);
        // Random.Next excludes max, so the count lies in min to max minus 1.
        int number = random.Next(min, max);
        bool flip = true;
        for (int i = 0; i < number; i++)
        {
            // Offsets are uniform in a square of side 2 times range around pos; height is kept.
            Vector3 heightPos = new Vector3(pos.x + Mathf.Lerp(-range, range, (float)random.NextDouble()), pos.y, pos.z + Mathf.Lerp(-range, range, (float)random.NextDouble()));
            this.AddModelsToBatch(random, cell, heightPos, flip);
            // Alternate models are flipped to vary coverage.
            flip = !flip;
        }
    }

    private List<Vector3> GetPolygon(KingdomsClient.ClientGridCell cell)
    {
        List<Vector3> polygon = m_terrainMasterGrid.GetPolygonFromCell(cell);
        return polygon;
    }

    private void AddModelsToBatch(System.Random random, KingdomsClient.ClientGridCell cell, Vector3 pos, bool flip)
    {
        // Throws if there are no reed models, since Next(0, 0) returns 0 and indexes an empty
        // array.
        int rngModelIndex = random.Next(0, m_reedModelInfos.Length);
        // Perlin noise gives nearby reeds similar scale and colour, and lies roughly in 0 to 1, so
        // scale stays near the min to max range.
        float noise = Mathf.PerlinNoise(pos.x * KingdomsClient.ClientRealm.BankContourSettings.NoiseScale, pos.z * KingdomsClient.ClientRealm.BankContourSettings.NoiseScale);
        float reedScaleXRange = KingdomsClient.ClientRealm.BankContourSettings.MaxReedScaleX - KingdomsClient.ClientRealm.BankContourSettings.MinReedScaleX;
        float reedScaleYRange = KingdomsClient.ClientRealm.BankContourSettings.MaxReedScaleY - KingdomsClient.ClientRealm.BankContourSettings.MinReedScaleY;
        float reedScaleX = noise * reedScaleXRange + KingdomsClient.ClientRealm.BankContourSettings.MinReedScaleX;
        float reedScaleY = noise * reedScaleYRange + KingdomsClient.ClientRealm.BankContourSettings.MinReedScaleY;
        Color reedColor = Color.Lerp(KingdomsClient.ClientRealm.BankContourSettings.ReedsColorA, KingdomsClient.ClientRealm.BankContourSettings.ReedsColorB, noise);
        Vector3 heightPos = pos + new Vector3(0, KingdomsClient.ClientRealm.BankContourSettings.ReedOffsetY, 0);
        // Reeds get no rotation; variety comes only from scale, colour and flip.
        cell.RenderingSection.AddModelsToBatch(m_reedModelInfos[rngModelIndex], heightPos, 0, new Vector3(reedScaleX, reedScaleY, 1), reedColor, flip, KingdomsClient.RealmRendering.ReflectionLayer);
    }


    /// <summary>
    /// Calculates where reeds need to be placed on the bank and calls AddModelsToBatch with this data.
    /// </summary>
    /// <param name="cell">The cell representing the banking.</param>
    private void AddModelsToBatch(KingdomsClient.ClientGridCell cell)
    {
        // The same seed as the other overload, so a cell's bank layout is repeatable.
        System.Random random = new System.Random(cell.RandomSeed);
        // Need to remember to rotate counter-clockwise because the directions in the array are reversed but we use them clockwise internally so '5' should be '0' in larger context.
        int harbourDirection = -1;
        var harbour = cell.Structure as KingdomsClient.ClientHarbourStructure;
        if (harbour != null)
            harbourDirection = (harbour.Common.Direction + 3) % 6;

        // Depth of the water pool above this cell's ground; it sets how far up the bank slope the
        // water line lies.
        float waterPoolDif = cell.WaterPoolHeight - cell.Height;  // Current water cell water height - Height of bank, create a variable for code readability

        List<Pair<Vector3, Vector3>> vertices = new List<Pair<Vector3, Vector3>>();
        List<UnityEngine.Vector3> p1 = GetPolygon(cell);    // Current cell polygon 

        // Seeds the edge from the last direction so the first pass of the loop has a previous edge
        // to join.
        int startDirection = 5;    // Set the starting direction to 5, we can use any number but this way its easier to start on a cell which is NOT a water cell.
        Vector3 edge = Vector3.zero;   // A vector3 
        Vector3 vectorCache = Vector3.zero;  // A vector3 we use to cache the vertices of a polygon
        bool hasEdge = false;    // Bool of whether we have an edge, this becomes true once the starting edge between p1 and p2 is set up. p1 and p2 are polygons.
        float bankHeightDif;

        var d1Cell = (KingdomsClient.ClientGridCell)cell.NeighboursIncludingHardLocked[startDirection];

        if (d1Cell != null)     // Just some code to setup the initial edge before we start on the loop.
        {
            List<UnityEngine.Vector3> p2 = GetPolygon(d1Cell);

            if (!d1Cell.HasWater && !d1Cell.IsSand && startDirection != harbourDirection)
            {
                int rngDir = (startDirection + 1) % 6;
                int d2 = (startDirection + 3) % 6;  // Circular
                vectorCache = p2[d2] - p1[rngDir];  // Cache between 2 points IE: start of edge on p1 and end of edge on p2
                
                // Fraction of the way up the slope where the water line meets it; for example a
                // depth of 2 over a rise of 8 gives 0.25. A non-positive depth or rise gives 0.
                float mid = waterPoolDif > 0 && vectorCache.y > 0 ? waterPoolDif / vectorCache.y : 0;

                float opMeanThingy = 1f - mid; // 1 - mid
                Vector3 normal = new Vector3(vectorCache.x, 0, vectorCache.z).normalized;
                // Lerp to the water line, then push 1 unit out horizontally along the slope.
                edge = (p1[rngDir] * opMeanThingy) + (p2[d2] * mid) + normal * 1f;

                hasEdge = true;
            }
            else if (cell.NeighboursIncludingHardLocked[(startDirection + 1) % 6] != null)
            {
                // Only reached when the following neighbour exists; otherwise no start edge is set.
                var beyondCell = (KingdomsClient.ClientGridCell)cell.NeighboursIncludingHardLocked[(startDirection + 1) % 6];
                List<UnityEngine.Vector3> p1b = GetPolygon(beyondCell);
                int rngDir = (startDirection + 5) % 6;
                int d2 = (startDirection + 3) % 6;  // Circular

                vectorCache = p1b[rngDir] - p2[d2];
                
                float mid = waterPoolDif / vectorCache.y;

                float opMeanThingy = 1f - mid; // 1 - mid
                Vector3 normal = new Vector3(vectorCache.x, 0, vectorCache.z).normalized;
                edge = (p2[d2] * opMeanThingy) + (p1b[rngDir] * mid) + normal * 1f;

                var harbourStructure = d1Cell.Structure as KingdomsClient.ClientHarbourStructure;
                // A harbour on that neighbour facing this direction or either side of it leaves no
                // edge to start from.
                hasEdge = !(harbourStructure != null
                    && (harbourStructure.Common.Direction == startDirection
                    || harbourStructure.Common.Direction == (startDirection + 1) % 6
                    || harbourStructure.Common.Direction == (startDirection + 5) % 6));
            }
        }

        for (int d = 0; d < 6; d++)
        {
            var d1c = (KingdomsClient.ClientGridCell)cell.NeighboursIncludingHardLocked[d];      // New Neighbour cell for this cycle.
            if (d1c != null)      // It should be observed that polygon p1 is always the same 1 cell throughout the entire loop.
            {
                List<UnityEngine.Vector3> p2 = GetPolygon(d1c);
                // We're on the bank and we need to calculate where to place models; an active dam at the water level is not treated as bank.
                if (!d1c.HasWater && !d1c.IsSand && d != harbourDirection
                    && !(d1c.IsActiveDam && cell.WaterPoolHeight + 1 > d1c.Height && cell.WaterPoolHeight < d1c.Height + KingdomsClient.ClientRealm.TerrainSettings.CellLevelHeight - 1))
                {
                    int rng = d;
                    int d1 = (rng + 1) % 6; // Circular
                    int d2 = (d + 4) % 6;  // Circular
                    int d3 = (d1 + 2) % 6;  // Circular

                    // Bank height above the water surface; it scales how far models scatter up the
                    // bank.
                    bankHeightDif = d1c.Height - (waterPoolDif + cell.Height);

                    Vector3 vectorCacheG = p2[d2] - p1[rng]; //startEdge
                    Vector3 vectorCacheI = p2[d3] - p1[d1];
                    // Here a non-positive depth or rise gives 0, keeping the water line at this
                    // cell's own vertex instead of dividing.
                    float fs1 = waterPoolDif > 0 && vectorCacheI.y > 0 ? waterPoolDif / vectorCacheI.y : 0;
                    float fs2 = 1f - fs1;

                    Vector3 normalVertexStart = new Vector3(vectorCacheG.x, 0f, vectorCacheG.z).normalized;
                    // Start and end of this side's water line, each moved 1 unit outward.
                    Vector3 vertexStart = p1[rng] * fs2 + p2[d2] * fs1 + normalVertexStart * 1f;
                    
                    if (!hasEdge)    // If we don't have an edge, use one that we know is valid... just setting edge to one of the first vertices...
                    {
                        edge = vertexStart;
                        vectorCache= vectorCacheG; // We also need to add a caching of this target vector to loop stage cache. we use this in the loop.
                    }

                    Vector3 normalVertexEnd = new Vector3(vectorCacheI.x, 0f, vectorCacheI.z).normalized;
                    Vector3 vertexEnd = p1[d1] * fs2 + p2[d3] * fs1 + normalVertexEnd * 1f;

                    // The side is covered as two segments, from the carried edge to the start
                    // vertex and then to the end vertex, so models join up with the previous side.
                    float magnitude1 = (edge - vertexStart).magnitude; // Magnitude of the edge direction, write it down so we don't need to calculate it later over and over.
                    float magnitude2 = (vertexStart - vertexEnd).magnitude; // Magnitude of the neighbours direction, write it down so we don't need to calculate it later over and over.
                    float magnitudeT = magnitude1 + magnitude2;   // Total magnitude of the edge direction along the neighbours direction.

                    // Step length that spreads EdgeSubdivisions points evenly over both segments;
                    // for example a total of 10 with 5 subdivisions places points at 0, 2, 4, 6
                    // and 8.
                    float subdivisions = magnitudeT / KingdomsClient.ClientRealm.BankContourSettings.EdgeSubdivisions; // Incremental movement along subdivisions.
                    Vector3 normal1 = -(edge - vertexStart).normalized;  // Normal 1, outwards facing edge normal.
                    Vector3 normal2 = -(vertexStart - vertexEnd).normalized; // Normal 2, outwards facing edge-neighbour (edge's adjacent) normal.

                    for (int u = 0; u < KingdomsClient.ClientRealm.BankContourSettings.EdgeSubdivisions; u++)
                    {
                        float u1 = subdivisions * u;    // u * magnitude; a part of the lerp.
                        // First point of the pair is pushed up the slope by up to the bank height
                        // and is used for reeds; the second, within half the height either way, is
                        // used for boulders.
                        float u2 = (float)random.NextDouble() * bankHeightDif; // random interval on the normal * height dif
                        float u3 = ((float)random.NextDouble() * 2f - 1f) * bankHeightDif * 0.5f; // [Unlikely] slight height adjust
                        
                        if (u1 < magnitude1) // we are still on the edge part of the calculation, create positions based on the edge
                        {
                            Vector3 bankCoordA = edge + normal1 * u1;  // edge offset by normal & increment
                            vertices.Add(new Pair<Vector3, Vector3>(bankCoordA + vectorCacheG.normalized * u2, bankCoordA + vectorCacheG.normalized * u3));    // Adding our vertices to the pair
                        }
                        else 
                        {// This is the VERY same thing as above but the inverse conditional, so we're accessing the edgeB's vertices space
                            Vector3 bankCoordB = vertexStart + normal2 * (u1 - magnitude1);
                            vertices.Add(new Pair<Vector3, Vector3>(bankCoordB + vectorCacheI.normalized * u2, bankCoordB + vectorCacheI.normalized * u3));
                        }
                    }

                    // end of edgeB part of the processing code / new edge(B) start loop starter
                    vectorCache= vectorCacheI; // Our cache is important, this allows us to keep re-using previously calculated values 
                    // The end of this side becomes the start edge for the next neighbour.
                    edge = vertexEnd;   // Just edge now (before this is edgeB)

                    // We have an edge. 
                    hasEdge = true;
                }
                else  // The neighbour is not bank: set up the next edge from the following neighbour.
                {
                    var d1cc = (KingdomsClient.ClientGridCell)cell.NeighboursIncludingHardLocked[(d + 1) % 6];  // This is very much copy-past from the starter part of this method.
                    if (d1cc != null)
                    {
                        List<UnityEngine.Vector3> p1b = GetPolygon(d1cc);
                        
                        int d4 = (d + 5) % 6;   // Circular
                        int d5 = (d + 3) % 6;  // Circular

                        vectorCache= p1b[d4] - p2[d5];

                        // Recomputes the start edge from the following neighbour so the next bank
                        // side does not join across a gap.
                        float fs3 = waterPoolDif > 0 && vectorCache.y > 0 ? waterPoolDif / vectorCache.y : 0;
                        float fs4 = 1f - fs3;

                        Vector3 normalFormer = new Vector3(vectorCache.x, 0f, vectorCache.z).normalized;
                        edge = p2[d5] * fs4 + p1b[d4] * fs3 + normalFormer * 1f;

                        var formerH = d1c.Structure as KingdomsClient.ClientHarbourStructure;
                        hasEdge = !(formerH != null
                                    && (formerH.Common.Direction == d
                                         || formerH.Common.Direction == (d + 1) % 6
                                         || formerH.Common.Direction == (d + 5) % 6));
                    }
                }
            }
        }
    
        // Just one sub loop at the bottom now, did this last, probably a nicer way to handle this.
        bool keepFlipping = false; // We want to turn the mesh upright and upside-down to get more coverage, or ... flipflopping - get it?
        // Every point uses the same random stream as placement, so changing the order or count of
        // draws changes the whole layout.
        foreach (Pair<UnityEngine.Vector3, UnityEngine.Vector3> vert in vertices)   // iterate through the vertices [Finished processing]
        {
            keepFlipping = !keepFlipping;
            // Rolls 0 to 99: below ReedPercentage a reed, then boulders up to 100 minus
            // BlankPercentage, and nothing above that. For example 60 and 20 give 60 reeds, 20
            // boulders and 20 blanks per 100.
            int keepBoulderOrReed = (int)random.Next(0, 100);
            if (keepBoulderOrReed < KingdomsClient.ClientRealm.BankContourSettings.ReedPercentage)  // Place a reed model
                this.AddModelsToBatch(random, cell, vert.First, keepFlipping);
            else if (keepBoulderOrReed >= KingdomsClient.ClientRealm.BankContourSettings.ReedPercentage && keepBoulderOrReed < 100 - KingdomsClient.ClientRealm.BankContourSettings.BlankPercentage) // Place a boulder model
            {
                int rngModelIndex = random.Next(0, m_boulderModelInfos.Length);
                Vector3 heightPos = vert.Second;
                float noise = Mathf.PerlinNoise(heightPos.x * KingdomsClient.ClientRealm.BankContourSettings.NoiseScale, heightPos.z * KingdomsClient.ClientRealm.BankContourSettings.NoiseScale);
                float rockScaleRange = KingdomsClient.ClientRealm.BankContourSettings.MaxRockScale - KingdomsClient.ClientRealm.BankContourSettings.MinRockScale;
                float rockScale = noise * rockScaleRange + KingdomsClient.ClientRealm.BankContourSettings.MinRockScale;
                Color rockColor = Color.Lerp(KingdomsClient.ClientRealm.BankContourSettings.RockColorA, KingdomsClient.ClientRealm.BankContourSettings.RockColorB, noise);
                // Boulders get a random turn of whole degrees about the vertical axis and are
                // never flipped.
                Quaternion rot = Quaternion.AngleAxis(random.Next(0, 360), Vector3.up);
                cell.RenderingSection.AddModelsToBatch(m_boulderModelInfos[rngModelIndex], heightPos, rot, new Vector3(rockScale, rockScale, rockScale), rockColor, false, KingdomsClient.RealmRendering.ReflectionLayer);
            }
        }
    }
}
