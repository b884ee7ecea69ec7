using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Builds the terrain mesh of each rendering section from the master grid's triangles, and
    /// chooses the terrain texture of each cell type. Sections asked for during a frame are rebuilt
    /// once, on the next frame step.
    /// </summary>
    public class TerrainRendering
    {
        readonly RealmRendering m_realmRendering;
        readonly TerrainMasterGrid m_masterGrid;
        readonly int m_sectionSize;
        readonly Dictionary<GameObject, Vector2> m_pendingSections = new Dictionary<GameObject, Vector2>();
        readonly List<GameObject> m_terrainObjects = new List<GameObject>();

        public TerrainRendering(RealmRendering realmRendering, TerrainMasterGrid masterGrid, int sectionSize)
        {
            m_realmRendering = realmRendering;
            m_masterGrid = masterGrid;
            m_sectionSize = sectionSize;
        }

        /// <summary>
        /// Town buildings stand on cobbles, mines and deposits on rock, worked ground and camps on
        /// light dirt, river beds and dams on dark dirt, and the shore on sand; everything else is
        /// grass.
        /// </summary>
        public static TerrainType GetCellTerrainType(GridCellType cellType)
        {
            if (cellType.IsTown() || cellType == GridCellType.Path || cellType == GridCellType.Bridge || cellType == GridCellType.Harbour ||
                cellType == GridCellType.VikingOutpost || cellType == GridCellType.EnemyTower)
            {
                return TerrainType.Cobbles;
            }

            switch (cellType)
            {
                case GridCellType.StoneDeposit:
                case GridCellType.CoalDeposit:
                case GridCellType.SilverDeposit:
                case GridCellType.GoldDeposit:
                case GridCellType.Quarry:
                case GridCellType.NaturalStone:
                case GridCellType.NaturalSilver:
                    return TerrainType.Rock;
                case GridCellType.Barren:
                case GridCellType.Clearing:
                case GridCellType.Digsite:
                case GridCellType.Crop:
                case GridCellType.Farm:
                case GridCellType.Ruins:
                case GridCellType.Raising:
                case GridCellType.Lowering:
                case GridCellType.EnemyTowerBase:
                case GridCellType.BanditCamp:
                case GridCellType.RaiderCamp:
                case GridCellType.InvaderCamp:
                    return TerrainType.DirtLight;
                case GridCellType.Riverbed:
                case GridCellType.Dam:
                case GridCellType.Tomb:
                    return TerrainType.DirtDark;
                case GridCellType.Sand:
                case GridCellType.Sea:
                case GridCellType.Fish:
                case GridCellType.FishingBoat:
                    return TerrainType.Sand;
                default:
                    return TerrainType.Grass;
            }
        }

        /// <summary>
        /// Grass and light dirt take one of five shades by level, grass on the top level taking
        /// the highest texture; wet light dirt is dark dirt and rock uses the highest texture.
        /// </summary>
        public static TextureType GetCellTextureType(GridCellType cellType, int level, bool wetLand)
        {
            int shade = Mathf.Clamp(level, 0, 4);
            switch (GetCellTerrainType(cellType))
            {
                case TerrainType.DirtLight:
                    return wetLand ? TextureType.DirtDark : TextureType.Dirt1 + shade;
                case TerrainType.DirtDark:
                    return TextureType.DirtDark;
                case TerrainType.Rock:
                    return TextureType.Highest;
                case TerrainType.Cobbles:
                    return TextureType.Cobbles;
                case TerrainType.Sand:
                    return TextureType.Sand;
                default:
                    return level >= HexGrid.MaxCellLevel ? TextureType.Highest : TextureType.Grass1 + shade;
            }
        }

        /// <summary>
        /// The section whose first cell is (startX, startY) is rebuilt on the next frame step.
        /// </summary>
        public void UpdateTerrainSection(GameObject terrainObject, int startX, int startY)
        {
            m_pendingSections[terrainObject] = new Vector2(startX, startY);
            if (!m_terrainObjects.Contains(terrainObject))
            {
                m_terrainObjects.Add(terrainObject);
            }
        }

        public void FrameStep()
        {
            foreach (var pending in m_pendingSections)
            {
                BuildSection(pending.Key, (int)pending.Value.x, (int)pending.Value.y);
            }
            m_pendingSections.Clear();
        }

        /// <summary>
        /// Puts the season's terrain material on every section built so far.
        /// </summary>
        public void ChangeSeason()
        {
            m_terrainObjects.RemoveAll(terrainObject => terrainObject == null);
            foreach (var terrainObject in m_terrainObjects)
            {
                terrainObject.GetComponent<MeshRenderer>().material = ClientRealm.TerrainMaterialSettings.TerrainMaterial;
            }
        }

        void BuildSection(GameObject terrainObject, int startX, int startY)
        {
            // A section destroyed since it was asked for has nothing left to build.
            if (terrainObject == null)
            {
                return;
            }

            var vertices = new List<Vector3>();
            var normals = new List<Vector3>();
            var uv = new List<Vector2>();
            var uv2 = new List<Vector2>();
            var colors = new List<Color>();
            var indices = new List<int>();

            int endX = Mathf.Min(startX + m_sectionSize, m_realmRendering.HexGrid.CellCountX);
            int endY = Mathf.Min(startY + m_sectionSize, m_realmRendering.HexGrid.CellCountY);
            for (int y = startY; y < endY; y++)
            {
                for (int x = startX; x < endX; x++)
                {
                    m_masterGrid.UpdateBuffers(x, y);
                    foreach (var triangle in m_masterGrid.GetTriangles((ClientGridCell)m_realmRendering.HexGrid.GetCell(x, y)))
                    {
                        indices.AddRange(triangle.BuildIndicesSafeThreading(vertices.Count));
                        vertices.AddRange(triangle.Vertices);
                        normals.AddRange(triangle.Normals);
                        uv.AddRange(triangle.AtlasCoordinates1);
                        uv2.AddRange(triangle.AtlasCoordinates2);
                        colors.AddRange(triangle.TextureBlending);
                    }
                }
            }

            Mesh mesh = terrainObject.GetComponent<MeshFilter>().mesh;
            mesh.Clear();
            mesh.vertices = vertices.ToArray();
            mesh.normals = normals.ToArray();
            mesh.uv = uv.ToArray();
            mesh.uv2 = uv2.ToArray();
            mesh.colors = colors.ToArray();
            mesh.triangles = indices.ToArray();
        }
    }
}
