/*
 * Static registry that builds terrain highlights. Single-cell highlights are selector-prefab
 * instances kept in CellHighlights so that Destroy can release them all. An area fill is one cell
 * highlight per cell. An area outline first works out, for each cell, a 6-bit mask of the sides
 * that face outside the area. It then builds one mesh with an upright quad along each of those
 * sides and registers it in AreaHighlights until it is removed.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public static class HighlightRenderer
    {
        private static readonly List<AreaOutlineHighlight> AreaHighlights = new List<AreaOutlineHighlight>();

        /// <summary>
        /// Local quad template: x spans about ±0.577 (0.5 / 0.866) and y spans ±2. BuildGeometry
        /// later scales only x and z, so every outline strip stays 4 units tall.
        /// </summary>
        private static readonly Vector3[] MasterVerts = {
            2f*Vector3.down + 0.5f*Vector3.left/0.866f,
            2f*Vector3.up + 0.5f*Vector3.left/0.866f,
            2f*Vector3.up + 0.5f*Vector3.right/0.866f,
            2f*Vector3.down + 0.5f*Vector3.right/0.866f
        };

        /// <summary>
        /// Two triangles that cover the template quad, indexed into MasterVerts.
        /// </summary>
        private static readonly int[] MasterTris = {
            0, 1, 2,
            0, 2, 3
        };

        /// <summary>
        /// Maps the template corners, in vertex order, onto the corners of the unit UV square.
        /// </summary>
        private static readonly Vector2[] MasterUVs = {
            Vector2.zero,
            Vector2.up,
            Vector2.up + Vector2.right,
            Vector2.right
        };
        
        private static readonly List<CellHighlight> CellHighlights = new List<CellHighlight>();

        /// <summary>
        /// Releases every registered cell highlight; area outlines are left untouched.
        /// </summary>
        public static void Destroy()
        {
            foreach (var cellHilight in CellHighlights)
                cellHilight.Destroy();
            CellHighlights.Clear();
        }
        
        public static void RemoveCellHighlight(CellHighlight highlight)
        {
            GameObject.Destroy(highlight.GameObject);
            CellHighlights.Remove(highlight);
        }

        public static void RemoveAreaOutlineHighlight(AreaOutlineHighlight highlight)
        {
            GameObject.Destroy(highlight.GameObject);
            AreaHighlights.Remove(highlight);
        }

        /// <summary>
        /// Creates a highlight over one tile of the terrain. Shouldn't need to touch it later.
        /// </summary>
        public static CellHighlight CreateCellHighlight(ClientGridCell cell)
        {
            // The initial position is later replaced by CellHighlight.Show, which places the
            // object from its bound item.
            var highlight = CreateCellHighlight();
            highlight.GameObject.transform.position = cell.Position;
            return highlight;
        }

        public static CellHighlight CreateCellHighlight()
        {
            // The CellHighlight constructor deactivates the new instance right away.
            var highlight = new CellHighlight(UnityEngine.Object.Instantiate(ClientRealm.RealmUISettings.SelectedCellHighlightModel));
            CellHighlights.Add(highlight);
            return highlight;
        }

        /// <summary>
        /// Creates a highlight over a blob of the terrain.
        /// Remember to call RemoveAreaFillHighlight() for the returned highlight.
        /// </summary>
        public static AreaFillHighlight CreateAreaFillHighlight(List<GridCell> gridCells, Color colour)
        {
            var res = new AreaFillHighlight(gridCells);

            // The foreach casts each element to ClientGridCell. An element of any other type
            // throws InvalidCastException.
            foreach (ClientGridCell cell in gridCells)
                res.CellHighlights.Add(CreateCellHighlight(cell));

            return res;
        }

        public static void RemoveAreaFillHighlight(AreaFillHighlight highlight)
        {
            // Leaves the Cells list in place; only the per-cell highlights are destroyed and
            // cleared.
            foreach (var c in highlight.CellHighlights)
                RemoveCellHighlight(c);
            highlight.CellHighlights.Clear();
        }

        public static AreaOutlineHighlight CreateAreaOutlineHighlight(Dictionary<GridCell, int> cellDistancePairs)
        {
            var edgeMasks = new List<int>();
            foreach (var outerCellKVP in cellDistancePairs)
            {
                var cell = outerCellKVP.Key;
                int away = 0;
                var neighbours = cell.Neighbours;
                // Bit i is set when neighbour i is missing or outside the area. For example, if
                // only neighbours 0 and 3 are outside, the mask is 0b1001 = 9.
                for (int i = 0; i < 6; i++)
                    if (neighbours[i] == null || !cellDistancePairs.ContainsKey(neighbours[i]))
                        away |= (1 << (i & 31));
                // Masks are stored in the dictionary's enumeration order. BuildGeometry pairs them
                // back by index, so the dictionary must not change in between.
                edgeMasks.Add(away);
            }

            return BuildGeometry(cellDistancePairs, edgeMasks);
        }

        /// <summary>
        /// For each set mask bit, appends four vertices and two triangles that stand along that
        /// side of the cell. The combined mesh is placed in a new object that is registered as an
        /// outline highlight.
        /// </summary>
        private static AreaOutlineHighlight BuildGeometry(Dictionary<GridCell, int> cellDistancePairs, List<int> edgeMasks)
        {
            var mesh = new Mesh();

            var verts = new List<Vector3>();
            var tris = new List<int>();
            var uvs = new List<Vector2>();

            int curCell = 0;
            foreach (var outerCellKVP in cellDistancePairs)
            {
                var cell = outerCellKVP.Key as ClientGridCell;
                int mask = edgeMasks[curCell];
                var pos = cell.Position;

                for (int i = 0; i < 6; i++)
                {
                    if ((mask & (1 << (i & 31))) != 0)
                    {
                        for (int j = 0; j < MasterTris.Length; j++)
                            tris.Add(verts.Count + MasterTris[j]);

                        for (int j = 0; j < MasterVerts.Length; j++)
                        {
                            var rot = new Quaternion();
                            // Side i turns the template by 90 - i × 60 degrees about y. For
                            // example, side 0 gives 90°, side 1 gives 30° and side 5 gives -210°.
                            rot.eulerAngles = new Vector3(0, 90 - i * 60, 0);
                            var vert = rot * MasterVerts[j];
                            vert.x *= ClientRealm.TerrainSettings.CellTotalWidth * 0.5f;
                            vert.z *= ClientRealm.TerrainSettings.CellTotalWidth * 0.5f;
                            // After scaling by half the cell width, the quad is pushed out from
                            // the cell centre along side i's direction by the same half width.
                            vert += ClientHexDirection.HexDirectionVector(i) * ClientRealm.TerrainSettings.CellTotalWidth * 0.5f;
                            // Vertices are stored in world positions, because the object itself
                            // sits at the origin.
                            verts.Add( pos + vert );
                            uvs.Add( MasterUVs[j] );
                        }
                    }
                }
                ++curCell;
            }

            mesh.vertices = verts.ToArray();
            mesh.triangles = tris.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.RecalculateBounds();
            mesh.RecalculateNormals();

            var go = new GameObject("Highlight_" + (AreaHighlights.Count + 1));
            go.AddComponent<MeshFilter>().mesh = mesh;
            var mr = go.AddComponent<MeshRenderer>();
            mr.material = ClientRealm.RealmUISettings.AreaHighlightMaterial;
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            mr.receiveShadows = false;

            var pos_ = go.transform.position;
            // Raises the object by half the mesh's vertical span. For example, if every cell has
            // the same height, extents.y is 2, which lifts the strips so their bottom edges sit at
            // cell height.
            pos_.y += mesh.bounds.extents.y;
            go.transform.position = pos_;

            // Keeps a copy of the keys, so later changes to the caller's dictionary do not affect
            // this highlight.
            var res = new AreaOutlineHighlight(new List<GridCell>(cellDistancePairs.Keys), go);
            AreaHighlights.Add(res);
            return res;
        }
    }
}
