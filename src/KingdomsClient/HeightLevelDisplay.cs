/*
 * Draws a patch of textured squares over the cells around a centre cell, one square per cell, and
 * places animated up or down arrows over chosen blocking cells. Update redraws the whole mesh only
 * when something it last drew has changed. Such changes are a new centre cell, a different lock
 * state or surface height of a drawn cell, a change in the enabled state, or blocking cells being
 * passed in. ShowBlockingCells sets a focus cell and arms a one-shot flag. The next rebuild then
 * takes arrows from per-direction pools. UpdateArrows animates them until the animation time runs
 * out or the selection leaves the focus cell, then returns them to their pools.
 */
using System.Collections.Generic;
using KingdomsRealm;

/// <summary>
/// Grid based display of height levels around a cell.
/// </summary>
namespace KingdomsClient
{
    public class HeightLevelDisplay
    {
        /// <summary>
        /// Snapshot of one drawn cell: the surface height and lock state it had at the last
        /// rebuild. Update compares these against live values to decide whether to redraw.
        /// </summary>
        private struct Spot
        {
            public ClientGridCell m_cell;
            public float m_heightLast;
            public GridCellLockingType m_lastLockState;
        }

        /// <summary>
        /// Enabled state as of the last rebuild; a mismatch with Enable forces a redraw.
        /// </summary>
        private bool m_enable;
        private ClientGridCell m_cellLast;
        /// <summary>
        /// Whether the previous Update received blocking cells. This forces one more rebuild after
        /// they stop.
        /// </summary>
        private bool m_blockedLast;
        private readonly List<Spot> m_listSpots = new List<Spot>();

        private UnityEngine.GameObject m_gameObject;
        private UnityEngine.Mesh m_mesh;

        private UnityEngine.Material m_material;

        /// <summary>
        /// Inactive arrows waiting to be reused, one pool per direction. Each arrow is either in
        /// its pool or in m_assignedArrows, never both.
        /// </summary>
        private readonly List<UnityEngine.GameObject> m_upArrowPool = new List<UnityEngine.GameObject>();
        private readonly List<UnityEngine.GameObject> m_downArrowPool = new List<UnityEngine.GameObject>();
        /// <summary>
        /// Maps a cell to the arrow currently shown over it; a cell has at most one arrow.
        /// </summary>
        private readonly Dictionary<ClientGridCell, AssignedArrow> m_assignedArrows = new Dictionary<ClientGridCell, AssignedArrow>();
        /// <summary>
        /// Cell whose blocking arrows are showing. UpdateArrows clears it once no arrow remains.
        /// </summary>
        private GridCell m_focusCell;
        /// <summary>
        /// Time of the last ShowBlockingCells; arrow lifetimes are measured from it.
        /// </summary>
        private float m_blockingCellsLastSetTime;

        /// <summary>
        /// One-shot flag: arrows are assigned only during the first rebuild after a focus change.
        /// </summary>
        private bool m_showBlockingCellsNextUpdate;
        
        /// <summary>
        /// Builds its own mesh object. It renders with a copy of the shared height-level material,
        /// so later material changes do not reach the asset. Shadows are off.
        /// </summary>
        public HeightLevelDisplay()
        {
            m_gameObject = new UnityEngine.GameObject("HeightLevels");
            m_mesh = m_gameObject.AddComponent<UnityEngine.MeshFilter>().mesh;
            var meshRenderer = m_gameObject.AddComponent<UnityEngine.MeshRenderer>();
            m_material = UnityEngine.Object.Instantiate(ClientRealm.RealmUISettings.HeightLevelsMaterial);
            meshRenderer.material = m_material;
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }

        /// <summary>
        /// Releases the material copy, the object and the mesh. Nulling the fields makes Enable
        /// read false and ignore writes afterwards.
        /// </summary>
        public void Destroy()
        {
            UnityEngine.Object.Destroy(m_material);
            UnityEngine.Object.Destroy(m_gameObject);
            UnityEngine.Object.Destroy(m_mesh);
            m_gameObject = null;
            m_material = null;
            m_mesh = null;
        }

        /// <summary>
        /// Mirrors the active state of the mesh object; it reads false once Destroy has run.
        /// </summary>
        public bool Enable
        {
            get
            {
                return m_gameObject != null && m_gameObject.GetActive();
            }
            set
            {
                if(m_gameObject != null)
                    m_gameObject.SetActive(value);
            }
        }

        public void ShowBlockingCells( ClientGridCell forCell )
        {
            // Repeating the same cell does nothing, so arrows that are already animating keep
            // running.
            if(m_focusCell != forCell)
            {
                m_focusCell = forCell;
                // The keys are copied first because TryUnassignArrow removes entries from the
                // dictionary.
                var curArrows = new List<ClientGridCell>(m_assignedArrows.Keys);
                foreach(var arrowcell in curArrows)
                    TryUnassignArrow(arrowcell);

                // A null cell only clears the arrows and arms nothing.
                if(m_focusCell != null)
                {
                    m_showBlockingCellsNextUpdate = true;
                    m_blockingCellsLastSetTime = UnityEngine.Time.time;
                }
            }
        }

        /// <summary>
        /// Runs in two phases. A cheap scan decides whether the last drawn patch is stale; the mesh
        /// is then rebuilt only when needed. UpdateArrows runs on every call either way.
        /// </summary>
        public void Update(ClientGridCell cell, HashSet<KingdomsRealm.GridCell> blockingCells = null, bool lowering = false)
        {
            bool needsRedraw = false;
            foreach(var spot in m_listSpots)
            {
                if(spot.m_cell.LockType != spot.m_lastLockState)
                {
                    needsRedraw = true;
                    break;
                }

                // This must use the same height formula as the rebuild below (Position.y + 1, plus
                // the water depth). If the two differed, every call would see a change and redraw.
                float height = spot.m_cell.Position.y + 1f;
                if (spot.m_cell.HasWater)
                {
                    float depth = spot.m_cell.WaterPoolHeight - spot.m_cell.Height;
                    height += depth;
                }

                if (height != spot.m_heightLast)
                {
                    needsRedraw = true;
                    break;
                }
            }

            bool isBlocked = blockingCells != null;
            // Passing blocking cells forces a rebuild every call. m_blockedLast forces one more
            // rebuild after they stop, so highlighted state does not linger.
            if (isBlocked || m_blockedLast || cell != m_cellLast || needsRedraw || m_enable != Enable)
            {
                m_enable = Enable;
                m_cellLast = cell;
                m_blockedLast = isBlocked;

                // The mesh is cleared even when the display is disabled, so a disabled display
                // draws nothing. m_listSpots keeps its old entries in that case.
                m_mesh.Clear();

                if (m_enable)
                {
                    m_listSpots.Clear();

                    var verts = new List<UnityEngine.Vector3>();
                    var uvs = new List<UnityEngine.Vector2>();
                    var indices = new List<int>();
                    var colors = new List<UnityEngine.Color32>();
                    var size = new UnityEngine.Vector2(ClientRealm.RealmUISettings.HeightLevelSize, ClientRealm.RealmUISettings.HeightLevelSize);
                    var grid = (ClientHexGrid)cell.HexGrid;
                    int radius = ClientRealm.RealmUISettings.HeightLevelsRadius;

                    // Scans a (2r+1) by (2r+1) block of grid coordinates around the centre. For
                    // radius 2 that is 25 candidates. Missing cells and cells that are not
                    // ClientGridCell come back null and are skipped.
                    for (int dy = 0; dy < radius * 2 + 1; dy++)
                    {
                        for (int dx = 0; dx < radius * 2 + 1; dx++)
                        {
                            var spotCell = grid.GetCell(cell.X - radius + dx, cell.Y - radius + dy) as ClientGridCell;
                            if (spotCell != null)
                            {
                                float dist = (spotCell.Position - cell.Position).magnitude;
                                // Trims the square block to a roughly round patch. For example,
                                // radius 2 and a cell width of 10 keep only cells closer than 22.5
                                // units to the centre.
                                if (dist < (grid.CellWidth * radius) * 1.125f)
                                {
                                    var pos = spotCell.Position + new UnityEngine.Vector3(0f, 1f, 0f);
                                    if (spotCell.HasWater)
                                    {
                                        float depth = spotCell.WaterPoolHeight - spotCell.Height;
                                        pos.y += depth;
                                    }

                                    Spot spot;
                                    spot.m_cell = spotCell;
                                    spot.m_heightLast = pos.y;
                                    spot.m_lastLockState = spotCell.LockType;
                                    m_listSpots.Add(spot);

                                    // Each square adds four vertices, so four colors are added
                                    // below to keep the arrays the same length.
                                    MakeSquare(pos, size, spotCell.Level, verts, uvs, indices);
                                    var vertColor = new UnityEngine.Color32(255, 255, 255, 255);
                                    bool isHilighted = blockingCells != null && blockingCells.Contains(spotCell);
                                    // Arrows appear only on the rebuild right after
                                    // ShowBlockingCells, and only for levels up to MaxCellLevel.
                                    // Highlighted cells get an arrow; every other cell has any
                                    // arrow it holds removed.
                                    if(m_showBlockingCellsNextUpdate && spotCell.Level <= KingdomsRealm.HexGrid.MaxCellLevel)
                                    {
                                        ShowArrow(isHilighted, spotCell, lowering, spotCell.Level);
                                    }
                                    for (int i = 0; i < 4; i++)
                                        colors.Add(vertColor);
                                }
                            }
                        }
                    }

                    // Vertices are assigned before triangles because Unity checks triangle indices
                    // against the current vertex count.
                    m_mesh.vertices = verts.ToArray();
                    m_mesh.uv = uvs.ToArray();
                    m_mesh.triangles = indices.ToArray();
                    m_mesh.colors32 = colors.ToArray();
                }
            }

            // The flag is cleared after every call, even without a rebuild. Arrows therefore
            // appear only if the first Update after ShowBlockingCells rebuilds while enabled.
            m_showBlockingCellsNextUpdate = false;
            UpdateArrows(cell);
        }

        /// <summary>
        /// Each arrow lives while the selected cell is still the focus cell and the time since
        /// ShowBlockingCells is within _Cycles × _Seconds from its material. For example, 3 cycles
        /// of 0.5 s give 1.5 s. A live arrow is kept over its cell and fed the current time; any
        /// other arrow goes back to its pool.
        /// </summary>
        private void UpdateArrows(ClientGridCell selectedCell)
        {
            bool isNewSelection = m_focusCell != selectedCell;
            float timeSinceCellSet = UnityEngine.Time.time - m_blockingCellsLastSetTime;

            // Iterates over a copy because TryUnassignArrow removes entries from m_assignedArrows.
            var assigned = new Dictionary<ClientGridCell, AssignedArrow>(m_assignedArrows);
            foreach (var kv in assigned)
            {
                var assignedCell = kv.Key;
                var assignedArrow = kv.Value;
                // Reading .material gives this renderer its own material instance, so each arrow
                // animates independently.
                var material = assignedArrow.GameObject.GetComponent<UnityEngine.MeshRenderer>().material;
                var animTime = material.GetFloat("_Cycles") * material.GetFloat("_Seconds");
                
                // keep updating these arrows for their animation lifetime unless in a new cell
                bool keepUpdatingArrows = !isNewSelection && timeSinceCellSet <= animTime;
                if (keepUpdatingArrows)
                {
                    assignedArrow.GameObject.transform.position = assignedCell.Position;
                    material.SetFloat("_UnityTime", UnityEngine.Time.time);
                } 
                else TryUnassignArrow(assignedCell);
            }

            // With no arrows left, the focus is dropped, so a later ShowBlockingCells for the same
            // cell is treated as new.
            if (m_assignedArrows.Count == 0) m_focusCell = null;
        }

        /// <summary>
        /// Remembers the arrow's direction so that unassigning returns it to the pool it came from.
        /// </summary>
        private class AssignedArrow
        {
            public AssignedArrow(UnityEngine.GameObject gameObject, bool down)
            {
                this.Down = down;
                this.GameObject = gameObject;
            }

            public bool Down { get; private set; }
            public UnityEngine.GameObject GameObject { get; private set; }
        }
        
        private void ShowArrow(bool show, ClientGridCell cell, bool down, int level)
        {
            if(show) TryAssignArrow(cell, down, level);
            else TryUnassignArrow(cell);
        }

        private void TryAssignArrow(ClientGridCell cell, bool down, int level)
        {
            // A cell that already has an arrow keeps it, along with its running animation.
            if (m_assignedArrows.ContainsKey(cell)) return;

            var pooled = down ? m_downArrowPool : m_upArrowPool;

            // CreateArrow also adds the new arrow to the pool, so the Remove at the end works for
            // both sources.
            var fromPool = pooled.Count > 0 ? pooled.First() : CreateArrow(pooled);

            fromPool.SetActive(true);
            fromPool.GetComponent<UnityEngine.MeshRenderer>().material.SetFloat("_StartTime", UnityEngine.Time.time);
            // level is used as an index into HeightArrowLevelColors, so it must be within that
            // array.
            fromPool.GetComponent<UnityEngine.MeshRenderer>().material.color = ClientRealm.RealmUISettings.HeightArrowLevelColors[level];

            if (!m_assignedArrows.ContainsKey(cell)) m_assignedArrows.Add(cell, null);
            m_assignedArrows[cell] = new AssignedArrow(fromPool, down);
            pooled.Remove(fromPool);
        }

        private void TryUnassignArrow(ClientGridCell cell)
        {
            // Cells without an arrow are ignored, which lets callers unassign freely.
            if (!m_assignedArrows.ContainsKey(cell)) return;

            var assigned = m_assignedArrows[cell];
            var arrow = assigned.GameObject;

            arrow.SetActive(false);

            var pooled = assigned.Down ? m_downArrowPool : m_upArrowPool;
            pooled.Add(arrow);

            m_assignedArrows.Remove(cell);
        }

        private UnityEngine.GameObject CreateArrow(List<UnityEngine.GameObject> arrowPool)
        {
            // The direction comes from which pool list was passed, compared by reference.
            bool down = arrowPool == m_downArrowPool;
            var go = UnityEngine.Object.Instantiate(down ? ClientRealm.RealmUISettings.HeightDisplayArrowDown : ClientRealm.RealmUISettings.HeightDisplayArrowUp);
            go.name = "HeightArrow_" + ( down ? "DOWN" : "UP" );
            go.SetActive(false);
            arrowPool.Add(go);
            return go;
        }

        /// <summary>
        /// Adds one flat quad centred on pos, 0.1 above it, with half-extents taken from lenght.
        /// The quad shows one tile of a 3×3 texture atlas picked by part = 7 - level. For example,
        /// level 2 gives part 5, column 5 % 3 = 2 and row 5 / 3 = 1, so u covers 0.667–1.0 and v
        /// covers 0.333–0.667 before u is mirrored. Levels 0 to 7 map to tiles 7 to 0.
        /// </summary>
        private void MakeSquare(UnityEngine.Vector3 pos, UnityEngine.Vector2 lenght, int inlevel, List<UnityEngine.Vector3> vertices, List<UnityEngine.Vector2> uvs, List<int> indices)
        {
            Enable = m_enable;
            int part = 7 - inlevel;

            int spotStart = vertices.Count;

            // The corners go clockwise as seen from above, so the triangles 0-1-2 and 2-3-0 face
            // upward under Unity's winding rule.
            vertices.Add(pos + new UnityEngine.Vector3(-lenght.x, 0.1f, lenght.y));
            vertices.Add(pos + new UnityEngine.Vector3(lenght.x, 0.1f, lenght.y));
            vertices.Add(pos + new UnityEngine.Vector3(lenght.x, 0.1f, -lenght.y));
            vertices.Add(pos + new UnityEngine.Vector3(-lenght.x, 0.1f, -lenght.y));
            
            float uStart, uEnd, vStart;
            uStart = 0.33333334f * (part % 3);
            uEnd = uStart + 0.33333334f;
            vStart = 0.33333334f * (part / 3);
            float vEnd = vStart + 0.33333334f;

            // u is written as 1 minus the value, which mirrors each atlas tile horizontally.
            uvs.Add(new UnityEngine.Vector2(1f - uStart, vEnd));
            uvs.Add(new UnityEngine.Vector2(1f - uEnd, vEnd));
            uvs.Add(new UnityEngine.Vector2(1f - uEnd, vStart));
            uvs.Add(new UnityEngine.Vector2(1f - uStart, vStart));

            indices.Add(spotStart);
            indices.Add(spotStart + 1);
            indices.Add(spotStart + 2);
            indices.Add(spotStart + 2);
            indices.Add(spotStart + 3);
            indices.Add(spotStart);
        }
    }
}
