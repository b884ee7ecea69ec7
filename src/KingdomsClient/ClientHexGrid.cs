/*
 * Maps between a hexagonal cell grid and Unity world space, and rebuilds the terrain mesh and
 * rivers for the client. The constructor derives the hexagon sizes from the terrain settings and
 * then builds a TerrainMasterGrid. GetCell turns a point or a camera ray into a cell. Deserialize
 * reads a token stream of cell, manual lock and town wall records until the end token, then calls
 * UpdateTerrain. UpdateTerrain consumes the two dirty sets filled through AddDirtyTerrainCells and
 * clears them when done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientHexGrid : HexGrid
    {
        /// <summary>
        /// Cells whose terrain buffers UpdateTerrain must rebuild, and where it reconsiders river
        /// placement.
        /// </summary>
        private readonly HashSet< ClientGridCell > m_dirtyGeometryCells = new HashSet< ClientGridCell > ();
        /// <summary>
        /// Cells whose river UpdateTerrain must undo before river placement is decided again.
        /// </summary>
        private readonly HashSet< ClientGridCell > m_dirtyRiverCells = new HashSet< ClientGridCell > ();
        
        public ClientHexGrid (int cellCountX, int cellCountY, RegionGrid regionGrid)
            : base (cellCountX, cellCountY, regionGrid)
        {
            CellWidth = ClientRealm.TerrainSettings.CellTotalWidth;
            // W / (2 cos 30°) = W / √3 is the edge length of a pointy-top hexagon of width W, so a
            // width of 2 gives about 1.1547.
            CellHeightSide = 0.5f * CellWidth / Mathf.Cos (Mathf.PI / 6);
            CellHeightMiddle = 2 * CellHeightSide;
        
            // The cast below relies on every cell being a ClientGridCell, which CreateGridCell
            // produces; the sizes above are set before cells are positioned.
            int length0 = m_cells.GetLength (0), length1 = m_cells.GetLength (1);
            for (int x = 0; x < length0; ++x)
            {
                for (int y = 0; y < length1; ++y)
                {
                    ClientGridCell cell = (ClientGridCell)m_cells[x, y];
                    cell.SetPosition ();
                }
            }
            
            TerrainMasterGrid = new TerrainMasterGrid ();
            
            ClientTerrainSetup setup = ClientRealm.TerrainSettings;
            // Border subdivisions are passed plus one.
            TerrainMasterGrid.GenerateGrid (CellCountX, CellCountY, setup.CellBorderSubdivisions + 1, setup.CellBorderWidth, setup.CellTotalWidth, setup.CellLevelHeight);
        }
        
        public ClientRealmState ClientRealmState { get { return RealmState as ClientRealmState; } }
        
        public float CellHeightMiddle { get; private set; }
        public float CellHeightSide { get; private set; }
        public float CellWidth { get; private set; }

        public TerrainMasterGrid TerrainMasterGrid { get; private set; }
        
        /// <summary>
        /// Uses the same hexagon sizes as the constructor, but it takes the width as an argument
        /// and never shifts alternate rows sideways.
        /// </summary>
        public static Vector3 Cell2DPosition (float cellWidth, int x, int y)
        {
            float cellHeightSide = 0.5f * cellWidth / Mathf.Cos (Mathf.PI / 6);
            float cellHeightMiddle = 2 * cellHeightSide;
            
            float midSide = 0.5f * cellHeightMiddle;
            float sideHeight = 0.5f * cellHeightSide;
            return new Vector3 (cellWidth * x, 0, sideHeight + (midSide + sideHeight) * y);
        }

        public void Destroy ()
        {
            TerrainMasterGrid = null;
        }
        
        /// <summary>
        /// Turns a ray into a cell in two passes. The first pass intersects the ray with horizontal
        /// planes at levels 0 to 5 and keeps the first cell hit. The second pass intersects again
        /// at that cell's own surface height, up to three times, and stops early once the result
        /// stops changing.
        /// </summary>
        public ClientGridCell GetCell (Ray ray)
        {
            ClientGridCell cell = null;
            Vector3 point = Vector3.zero;
            
            //  Top down. Not sure how high buildings can be.
            for (int level = 0; level < 6; level++)
            {
                point.y = ClientRealm.TerrainSettings.CellLevelHeight * level;
                Plane plane = new Plane (Vector3.up, point);
            
                float distance;
                plane.Raycast (ray, out distance);
                Vector3 rayPoint = ray.GetPoint (distance);
                Vector3 p = new Vector3 (rayPoint.x, 0, rayPoint.z);
                cell = GetCell (p);
                
                if (cell != null)
                {
                    break;
                }
            }
            
            //  Bottom up. This kind of fixes selecting the top most cell in certain conditions.
            for (int i = 0; i < 3 && cell != null; ++i)
            {
                // Water cells use their pool height plus 1; other cells use their terrain height.
                point.y = cell.HasWater ? cell.WaterPoolHeight + 1.0f : cell.Height;
                Plane plane = new Plane (Vector3.up, point);

                float distance;
                plane.Raycast (ray, out distance);
                Vector3 rayPoint = ray.GetPoint (distance);
                Vector3 p = new Vector3 (rayPoint.x, 0, rayPoint.z);
                ClientGridCell newCell = GetCell (p);

                if (cell == newCell) { break; }
                cell = newCell;
            }
            
            return cell;
        }
        
        /// <summary>
        /// Finds the row from bands 1.5 × side high, shifts odd rows by half a width, and then
        /// tests the pointed bottom of the hexagon. For example, with W = 2 (side ≈ 1.1547) and p =
        /// (0.1, 0, 1.2): positionY = 1.777, so y = 1 with remainder 0.045. Odd row, so positionX =
        /// 1.1, giving x = 0. On the right half, m = 0.1 × 0.57735 ≈ 0.058 &gt; 0.045, so the
        /// result is row 0 and x stays 0, giving cell (0,0).
        /// </summary>
        public ClientGridCell GetCell (Vector3 p)
        {        
            // The half-side offset puts the bottom tip of row 0 at zero, so a result below zero
            // lies before the first row.
            float positionY = p.z + 0.5f * CellHeightSide;
            
            if (positionY < 0)
            {
                return null;
            }

            float cellHeightSpace = 1.5f * CellHeightSide;
            float cellWidthHalf = 0.5f * CellWidth;
            int y = Mathf.FloorToInt (positionY / cellHeightSpace);  //  Rows are organised through shifting by half the width
            positionY -= y * cellHeightSpace;
        
            float positionX = p.x;
            bool isOdd = y % 2 == 1;
            if (isOdd)
            {
                positionX += cellWidthHalf;
            }

            int x = Mathf.FloorToInt (positionX  / CellWidth);
            positionX -= x * CellWidth;
            
            // Only the lower half-side of each band can hold the neighbouring row's hexagon,
            // beneath the slanted bottom edges.
            if (positionY < 0.5f * CellHeightSide)
            {
                if (positionX < cellWidthHalf)
                {
                    // 0.57735 is tan 30°, the slope of the bottom edges. A point under the edge
                    // belongs to the row below.
                    float m = (cellWidthHalf - positionX) * 0.57735f;
                    if (m > positionY)
                    {
                        --y;
                        if (isOdd) { --x; }
                    }
                }
                else
                {
                    float m = (positionX - cellWidthHalf) * 0.57735f;
                    if (m > positionY)
                    {
                        --y;
                        if (!isOdd) { ++x; }
                    }
                }
            }

            return (ClientGridCell)GetCell (x, y);
        }

        /// <summary>
        /// Returns the cells read from the stream, plus one cell per town-wall change whose two
        /// cells were both missing from that set. Castle membership in realmState is brought into
        /// line with each read cell's IsCastle flag.
        /// </summary>
        public HashSet<ClientGridCell> Deserialize (TextReader reader, ClientRealmState realmState)
        {
            HashSet<ClientGridCell> serializedCells = new HashSet<ClientGridCell> ();
            Dictionary<uint, bool> townWallCells = new Dictionary<uint, bool> ();
            bool ended = false;
            while (!ended)
            {
                ClientHexGridSerializationToken token = (ClientHexGridSerializationToken) ParsingHelpers.ReadTokenChar<ClientHexGridSerializationToken> (reader);
                switch (token)
                {
                case ClientHexGridSerializationToken.ManualLocks:
                    ParsingHelpers.ReadWord (reader, "{");
                    DeserializeManualCellLocks (reader);
                    break;
                case ClientHexGridSerializationToken.Cell:
                    ClientGridCell cell = ClientGridCell.Deserialize (reader, this, realmState);
                    serializedCells.Add (cell);
                    break;
                case ClientHexGridSerializationToken.TownWall:
                    bool add = ParsingHelpers.ReadWord (reader) == "A";
                    // Dictionary.Add throws when the same pair key appears twice in one stream.
                    uint key = uint.Parse (ParsingHelpers.ReadWord (reader));
                    townWallCells.Add (key, add);
                    break;
                case ClientHexGridSerializationToken.HexGridEnd:
                    ended = true;
                    break;
                }
            }
            
            // Terrain is rebuilt only once, after all records are read, rather than once for each
            // cell.
            UpdateTerrain ();

            foreach (ClientGridCell gridCell in serializedCells)
            {
                if (realmState.CastleCells.Contains (gridCell) && !gridCell.IsCastle)
                {
                    realmState.CastleCells.Remove (gridCell);
                }
                else if (!realmState.CastleCells.Contains (gridCell) && gridCell.IsCastle)
                {
                    realmState.CastleCells.Add (gridCell);
                }
                
                if (gridCell.IsBeingDecayed)
                {
                    // Re-renders cells that are decaying, with the last argument set to false.
                    gridCell.RenderingSection.OnCellChanged (gridCell, gridCell.CellType, gridCell.ProductionRank, gridCell.Level, gridCell.WaterCount, gridCell.GrassLevel, gridCell.IsWetLand, gridCell.IsRuined, false);
                }
            }
            
            // Town walls are applied after all cells are read, so both cells of each pair already
            // hold their new state.
            foreach (KeyValuePair<uint, bool> pair in townWallCells)
            {
                uint cellsKey = pair.Key;
                bool add = pair.Value;
                GridCell cellA;
                GridCell cellB;
                GetCellPairFromKey (cellsKey, out cellA, out cellB);
                ClientGridCell gridCell = (ClientGridCell)cellA;
                ClientGridCell neighbourCell = (ClientGridCell)cellB;
                
                gridCell.RenderingSection.SetBatchesDirty (null);
                neighbourCell.RenderingSection.SetBatchesDirty (null);
                
                if (add)
                {
                    AddTownWall (gridCell, neighbourCell);
                }
                else
                {
                    RemoveTownWall (gridCell, neighbourCell);
                }
                
                // Adds gridCell to the result so that a wall change still reaches the caller when
                // neither of its cells was itself serialized.
                if (!serializedCells.Contains (gridCell) && !serializedCells.Contains (neighbourCell))
                {
                    serializedCells.Add (gridCell);
                }
            }
            
            return serializedCells;
        }

        /// <summary>
        /// Offsets even rows, not odd ones, by half a width, which matches the odd-row shift that
        /// GetCell(Vector3) applies before dividing by the width.
        /// </summary>
        public Vector3 Cell2DPosition (int x, int y)
        {        
            float cellHeightMiddle = 2 * CellHeightSide;

            float midSide = 0.5f * cellHeightMiddle;
            float sideHeight = 0.5f * CellHeightSide;
            return new Vector3 (CellWidth * x + (y % 2 == 0 ? 0.5f * CellWidth : 0), 0, sideHeight + (midSide + sideHeight) * y);
        }

        /// <summary>
        /// Produces the same key for any order of the three cells by sorting their ShortKeys in
        /// ascending order before packing. For example, 5, 2, 9 packs as 9&lt;&lt;32 | 5&lt;&lt;16
        /// | 2.
        /// </summary>
        public static ulong GetCellsKey (GridCell cell0, GridCell cell1, GridCell cell2)
        {
            ulong x = cell0.ShortKey, y = cell1.ShortKey, z = cell2.ShortKey;
            if (x > y) { ulong t = y; y = x; x = t; }
            if (x > z) { ulong t = z; z = x; x = t; }
            if (y > z) { ulong t = z; z = y; y = t; }
            return z << 32 | y << 16 | x;
        }

        /// <summary>
        /// Queues the cell and its neighbours that hold water for river redo. Each of those cells
        /// and all of its neighbours are queued for geometry rebuild, so the rebuild reaches two
        /// rings out along the water.
        /// </summary>
        public void AddDirtyTerrainCells (ClientGridCell cell)
        {
            HashSet< ClientGridCell > riverCells = new HashSet< ClientGridCell > { cell };
        
            m_dirtyRiverCells.Add (cell);
            
            foreach (ClientGridCell neighbour in cell.Neighbours)
            {
                if (neighbour.HasWater) 
                {
                    riverCells.Add (neighbour);
                    m_dirtyRiverCells.Add (neighbour);
                }
            }
            
            foreach (ClientGridCell riverCell in riverCells)
            {
                m_dirtyGeometryCells.Add (riverCell);
            
                foreach (ClientGridCell neighbour in riverCell.Neighbours)
                {
                    m_dirtyGeometryCells.Add (neighbour);
                }
            }
        }

        protected override GridCell CreateGridCell (int x, int y, HexGrid grid)
        {
            return new ClientGridCell (x, y, (ClientHexGrid)grid);
        }
        
        /// <summary>
        /// Every river is undone before any is placed again, so a cell that still qualifies gets a
        /// fresh river and one that no longer qualifies keeps none.
        /// </summary>
        private void UpdateTerrain ()
        {
            foreach (ClientGridCell cell in m_dirtyRiverCells)
            {
                TerrainMasterGrid.UndoRiver (cell.X, cell.Y);
                cell.IsRiver = false;
                cell.RenderingSection.SetTerrainDirty (cell, true);
            }
            
            foreach (ClientGridCell cell in m_dirtyGeometryCells)
            {
                if (cell.CellType != GridCellType.Lowering &&
                    cell.CellType != GridCellType.Raising &&
                    !cell.IsTown &&
                    !cell.IsDam &&
                    !cell.IsHarbour)
                {
                    if (cell.HasWater || cell.IsActiveDam)
                    {
                        // Only interior cells with six neighbours are considered. They also need
                        // more than one higher neighbour, no dry neighbour on the same level and
                        // no neighbouring harbour.
                        if (cell.Neighbours.Count == 6 && 
                            cell.GetHigherNeighbourCount (false) > 1 && 
                            cell.DryEqualLevelNeighbourCount == 0 &&
                            !cell.HasNeigbouringType (GridCellType.Harbour, false))
                        {
                            // True when some opposite pair (i, i+3) has both neighbours exactly
                            // one level above the cell, which is a channel between two banks.
                            bool higherOppositeNeighbours =
                                (cell.Neighbours[0].Level == cell.Neighbours[3].Level && cell.Level + 1 == cell.Neighbours[0].Level) ||
                                (cell.Neighbours[1].Level == cell.Neighbours[4].Level && cell.Level + 1 == cell.Neighbours[1].Level) ||
                                (cell.Neighbours[2].Level == cell.Neighbours[5].Level && cell.Level + 1 == cell.Neighbours[2].Level);
                            if (higherOppositeNeighbours)
                            {
                                bool mergeToLeft;
                                int riverDirection = cell.GetRiverDirection (out mergeToLeft);
                                // A negative direction means no river is made.
                                if (riverDirection >= 0)
                                {
                                    TerrainMasterGrid.MakeRiver (cell.X, cell.Y, (int)cell.Key, riverDirection, mergeToLeft);
                                    cell.IsRiver = true;
                                    cell.RenderingSection.SetTerrainDirty (cell, true);
                                    
                                    foreach (GridCell neighbour2 in cell.Neighbours)
                                    {
                                        ClientGridCell neighbour = neighbour2 as ClientGridCell;
                                        if (neighbour != null)
                                        {
                                            neighbour.RenderingSection.SetTerrainDirty (neighbour, true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Buffers are rebuilt for every geometry-dirty cell, whether or not it gained a river.
            foreach (ClientGridCell cell in m_dirtyGeometryCells)
            {
                TerrainMasterGrid.UpdateBuffers (cell.X, cell.Y);
            }

            m_dirtyGeometryCells.Clear ();
            m_dirtyRiverCells.Clear ();
        }
    }
}
