/*
 * Builds and maintains the wall and corner models drawn along borders between hex cells. For each
 * pair of adjacent cells, UpdatePerimeter classifies the border with GetPerimeterType and compares
 * type and level with the model stored under the pair's key. It rebuilds only on a difference,
 * then does the same for the joints at both ends. The two dictionaries are the only record of what
 * is displayed, so models are added and removed through them. ChangeSeason empties both so the
 * next update rebuilds everything, and Update steps creatures that roam some walls.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Splits joint types into slope and town-wall families, used for joint levels, heights and the
    /// castle rule below.
    /// </summary>
    public static class PerimeterJointTypeInfo
    {
        public static bool IsSlopeWallJoint(this PerimeterJointType type)
        {
            return type == PerimeterJointType.SlopeInsideAngle || type == PerimeterJointType.SlopeOutsideAngle;
        }

        public static bool IsTownWallJoint(this PerimeterJointType type)
        {
            return type == PerimeterJointType.TownWallInner || type == PerimeterJointType.TownWallOuter;
        }
    }

    public class ClientPerimeterRenderer
    {
        /// <summary>
        /// Type and Level are what UpdatePerimeter compares to decide on a rebuild; Creature is the
        /// only mutable part, replaced by WallResetCreature.
        /// </summary>
        private class WallModelInfo
        {
            public readonly PerimeterType Type;
            public readonly GameObject Model;
            public readonly int Level;
            public ClientCreatureBehaviour Creature;

            public WallModelInfo(PerimeterType type, GameObject model, int level, ClientCreatureBehaviour creature)
            {
                Type = type;
                Model = model;
                Level = level;
                Creature = creature;
            }
        }

        private class JointModelInfo
        {
            public readonly PerimeterJointType Type;
            public readonly GameObject Model;
            public readonly int Level;

            public JointModelInfo(PerimeterJointType type, GameObject model, int level)
            {
                Type = type;
                Model = model;
                Level = level;
            }
        }

        private readonly KingdomsRealm.HexGrid m_hexGrid;
        /// <summary>
        /// Keyed by the three-cell key; a joint with no prefab still gets an entry holding an empty
        /// GameObject, so it is not recreated every update.
        /// </summary>
        private readonly Dictionary<ulong, JointModelInfo> m_jointModels = new Dictionary<ulong, JointModelInfo>();
        /// <summary>
        /// Keyed by the two-cell key; a missing key reads as no wall displayed.
        /// </summary>
        private readonly Dictionary<uint, WallModelInfo> m_wallModels = new Dictionary<uint, WallModelInfo>();

        public ClientPerimeterRenderer(KingdomsRealm.HexGrid hexGrid)
        {
            m_hexGrid = hexGrid;
        }

        /// <summary>
        /// Steps each wall creature by 1, but only for walls whose model position passes the
        /// camera's IsInsideLimits check with 30; others are not advanced.
        /// </summary>
        public void Update()
        {
            foreach (var modelInfo in m_wallModels)
            {
                if (modelInfo.Value.Creature != null && ((ClientRealmState) m_hexGrid.RealmState).RealmCamera.IsInsideLimits(modelInfo.Value.Model.transform.position, 30))
                {
                    modelInfo.Value.Creature.Update(1);
                }
            }
        }

        /// <summary>
        /// With a list, each updated cell is paired with every non-null neighbour, so unchanged
        /// neighbours' shared walls and joints refresh too; with null the whole grid is rescanned.
        /// </summary>
        public void UpdatePerimeters(IEnumerable<ClientGridCell> updatedcells)
        {
            if (updatedcells != null)
            {
                foreach (ClientGridCell updatedcell in updatedcells)
                {
                    foreach (ClientGridCell neighbour in updatedcell.NeighboursIncludingHardLocked)
                    {
                        if (neighbour != null)
                        {
                            UpdatePerimeter(updatedcell, neighbour);
                        }
                    }
                }
            }
            else
            {
                KingdomsRealm.GridCell[,] cells = m_hexGrid.Cells;
                for (int x = 0, xend = cells.GetLength(0); x < xend; ++x)
                {
                    for (int y = 0, yend = cells.GetLength(1); y < yend; ++y)
                    {
                        var cell = (ClientGridCell) cells[x, y];
                        // Only three neighbour directions are visited per cell; the other borders
                        // are reached from the cell on their far side.
                        for (int i = 0; i < 3; ++i)
                        {
                            KingdomsRealm.GridCell neighbour = cell.NeighboursIncludingHardLocked[i];
                            if (neighbour != null)
                            {
                                UpdatePerimeter(cell, (ClientGridCell) neighbour);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears models without rebuilding; the next UpdatePerimeters sees nothing displayed and
        /// recreates every non-empty wall and joint.
        /// </summary>
        public void ChangeSeason()
        {
            DestroyAllPerimeters();
        }

        public GameObject GetWallModel(uint index)
        {
            return m_wallModels.ContainsKey(index) ? m_wallModels[index].Model : null;
        }

        /// <summary>
        /// With create, CreatureInit rolls again and may still give null; unknown keys are ignored.
        /// </summary>
        public void WallResetCreature(uint index, bool create)
        {
            if (m_wallModels.ContainsKey(index))
            {
                m_wallModels[index].Creature = create ? CreatureInit(m_wallModels[index].Model) : null;
            }
        }

        public GameObject GetJointModel(ulong index)
        {
            return m_jointModels.ContainsKey(index) ? m_jointModels[index].Model : null;
        }

        /// <summary>
        /// Slope walls take the lower cell level, other walls the higher; e.g. levels 1 and 3 give
        /// 1 for a slope wall, 3 for a town wall. A level change alone forces a rebuild.
        /// </summary>
        private static int GetPerimeterLevel(PerimeterType type, KingdomsRealm.GridCell cellA, KingdomsRealm.GridCell cellB)
        {
            return type.IsSlopeWall() ? Mathf.Min(cellA.Level, cellB.Level) : Mathf.Max(cellA.Level, cellB.Level);
        }

        private static int GetPerimeterJointLevel(PerimeterJointType type, KingdomsRealm.GridCell cellA, KingdomsRealm.GridCell cellB, KingdomsRealm.GridCell cellC)
        {
            return type.IsSlopeWallJoint() ? Mathf.Min(cellA.Level, cellB.Level, cellC.Level) : Mathf.Max(cellA.Level, cellB.Level, cellC.Level);
        }

        /// <summary>
        /// Gatehouse and outer walls both end in outer town-wall joints, and every slope variant in
        /// an outside angle that UpdatePerimeterJoint may turn into an inside angle.
        /// </summary>
        private static PerimeterJointType GetJointType(ClientGridCell cellA, ClientGridCell cellB)
        {
            PerimeterType type = GetPerimeterType(cellA, cellB);
            switch (type)
            {
                case PerimeterType.BarricadeWall:
                    return PerimeterJointType.BarricadeFlag;

                case PerimeterType.InnerWall:
                    return PerimeterJointType.TownWallInner;

                case PerimeterType.OuterWall:
                case PerimeterType.GatehouseWall:
                    return PerimeterJointType.TownWallOuter;

                case PerimeterType.SlopeWallBridge:
                case PerimeterType.SlopeWallCastle:
                case PerimeterType.SlopeWallHarbour:
                case PerimeterType.SlopeWallRiver:
                case PerimeterType.SlopeWallGeneric:
                    return PerimeterJointType.SlopeOutsideAngle;

                default:
                    return PerimeterJointType.None;
            }
        }

        /// <summary>
        /// Nothing stored reads as None at level -1. When type and level match, only layers are
        /// refreshed; otherwise the wall is replaced and both end joints recomputed, since their
        /// types depend on it.
        /// </summary>
        private void UpdatePerimeter(ClientGridCell cellA, ClientGridCell cellB)
        {
            uint perimeterKey = ClientHexGrid.GetCellsKey(cellA, cellB);

            PerimeterType displayedType = PerimeterType.None;
            int displayedLevel = -1;
            if (m_wallModels.ContainsKey(perimeterKey))
            {
                WallModelInfo wallInfo = m_wallModels[perimeterKey];
                displayedType = wallInfo.Type;
                displayedLevel = wallInfo.Level;
            }

            PerimeterType perimeterType = GetPerimeterType(cellA, cellB);
            int level = GetPerimeterLevel(perimeterType, cellA, cellB);

            if (perimeterType == displayedType && level == displayedLevel)
            {
                if (perimeterType != PerimeterType.None)
                {
                    UpdatePerimeterLayer(perimeterKey, cellA, cellB);
                }
                return;
            }

            //destroy and recreate the wall model
            if (displayedType != PerimeterType.None)
            {
                DestroyPerimeterWallModel(cellA, cellB);
            }
            if (perimeterType != PerimeterType.None)
            {
                CreatePerimeterWallModel(perimeterType, cellA, cellB);
            }

            // The neighbours one step either side of the A-to-B direction touch both A and B, each
            // forming the corner at one end of this border.
            int cellsDirectionClockwise = cellA.DirectionTo(cellB, true);

            int neighbourOneOffset = (cellsDirectionClockwise + 1)%HexDirection.Count;
            KingdomsRealm.GridCell neighbourOne = cellA.NeighboursIncludingHardLocked[neighbourOneOffset];
            //if the neighbour cell was not null update perimeter joint models
            if (neighbourOne != null)
            {
                UpdatePerimeterJoint(cellA, cellB, (ClientGridCell) neighbourOne);
            }

            int neighbourTwoOffset = (cellsDirectionClockwise + 5)%HexDirection.Count;
            KingdomsRealm.GridCell neighbourTwo = cellA.NeighboursIncludingHardLocked[neighbourTwoOffset];
            //if the neighbour cell was not null update perimeter joint models
            if (neighbourTwo != null)
            {
                // Passing B, A keeps the third cell one step past the first cell's direction to
                // the second, as in the neighbourOne call, so placement treats both corners alike.
                UpdatePerimeterJoint(cellB, cellA, (ClientGridCell) neighbourTwo);
            }
        }

        /// <summary>
        /// Runs when the wall is unchanged; joint layers are set only where a joint is stored,
        /// since SetPerimeterJointModelLayer skips missing keys.
        /// </summary>
        private void UpdatePerimeterLayer(uint perimeterKey, ClientGridCell cellA, ClientGridCell cellB)
        {
            SetPerimeterWallModelLayer(perimeterKey, cellA, cellB);

            int cellsDirectionClockwise = cellA.DirectionTo(cellB, true);

            int neighbourOneOffset = (cellsDirectionClockwise + 1) % HexDirection.Count;
            KingdomsRealm.GridCell neighbourOne = cellA.NeighboursIncludingHardLocked[neighbourOneOffset];
            //if the neighbour cell was not null update perimeter joint models
            if (neighbourOne != null)
            {
                SetPerimeterJointModelLayer(cellA, cellB, neighbourOne);
            }

            int neighbourTwoOffset = (cellsDirectionClockwise + 5) % HexDirection.Count;
            KingdomsRealm.GridCell neighbourTwo = cellA.NeighboursIncludingHardLocked[neighbourTwoOffset];
            //if the neighbour cell was not null update perimeter joint models
            if (neighbourTwo != null)
            {
                SetPerimeterJointModelLayer(cellA, cellB, neighbourTwo);
            }
        }

        private void DestroyAllPerimeters()
        {
            foreach (var perimeterModelInfo in m_wallModels)
            {
                Object.Destroy(perimeterModelInfo.Value.Model);
            }
            m_wallModels.Clear();
            foreach (var cornerJointModelInfo in m_jointModels)
            {
                Object.Destroy(cornerJointModelInfo.Value.Model);
            }
            m_jointModels.Clear();
        }

        /// <summary>
        /// Checks run in priority order and the first match wins.
        /// </summary>
        private static PerimeterType GetPerimeterType(ClientGridCell cellA, ClientGridCell cellB)
        {
            if (cellA == null || cellB == null)
            {
                return PerimeterType.None;
            }

            // turn it on or off based on the endpoint... hacky but seems to be working
            if ((cellA.IsBeingInvaded && !cellB.IsBeingInvaded) || (!cellA.IsBeingInvaded && cellB.IsBeingInvaded))
            {
                // Exactly one cell is being invaded: a barricade unless both cells have water. If
                // either is an invader camp, the checks below decide instead.
                if (!cellA.IsInvaderCamp && !cellB.IsInvaderCamp)
                {
                    return cellA.HasWater && cellB.HasWater ? PerimeterType.None : PerimeterType.BarricadeWall;
                }
            }

            if (!cellA.IsTown && !cellB.IsTown)
            {
                return PerimeterType.None;
            }

            //check if the cells are connected over town walls
            if (!cellA.IsTown)
            {
                // From here cellA is a town cell, so only cellB can lie outside the town.
                ClientGridCell temp = cellA;
                cellA = cellB;
                cellB = temp;
            }
            // A town wall gives an inner wall between two towns; otherwise a gatehouse when the
            // outside cell is a path explicitly connected to the town cell, else an outer wall.
            if (cellA.HasTownWall(cellB))
            {
                if (cellB.IsTown)
                {
                    return PerimeterType.InnerWall;
                }

                bool openFullPortcullis = cellB.IsPathType && cellB.HasExplicitConnection(cellA);
                return openFullPortcullis ? PerimeterType.GatehouseWall : PerimeterType.OuterWall;
            }

            if (cellA.HasWater && cellB.HasWater)
            {
                return PerimeterType.None;
            }

            // Slope walls need the town cell A to be higher, or B to be a higher town. E.g. town
            // at level 2 beside grass at 1 can get one; town at 1 beside grass at 2 gets None.
            if (cellA.Level > cellB.Level || cellA.Level < cellB.Level && cellB.IsTown)
            {
                if (!cellB.IsRiver)
                {
                    if (cellA.IsCastle || cellB.IsCastle)
                    {
                        return PerimeterType.SlopeWallCastle;
                    }

                    // check if harbour connection
                    if ((cellA.IsHarbour && cellB.DirectionTo(cellA, true) == cellA.StructureOrientation || cellB.IsHarbour && cellA.DirectionTo(cellB, true) == cellB.StructureOrientation))
                    {
                        return PerimeterType.SlopeWallHarbour;
                    }

                    bool bridgeConnectionFound = cellB.IsBridge && cellB.HasExplicitConnection(cellA);
                    if (bridgeConnectionFound)
                    {
                        return PerimeterType.SlopeWallBridge;
                    }

                    // With water involved, a river cell at either corner of the border makes it a
                    // river slope wall.
                    if (cellA.HasWater || cellB.HasWater)
                    {
                        int cellsDirectionClockwise = cellA.DirectionTo(cellB, true);
                        int neighbourOneOffset = (cellsDirectionClockwise + 1)%HexDirection.Count;
                        var neighbourOne = (ClientGridCell) cellA.NeighboursIncludingHardLocked
                                                                 [neighbourOneOffset];
                        int neighbourTwoOffset = (cellsDirectionClockwise + 5)%HexDirection.Count;
                        var neighbourTwo = (ClientGridCell) cellA.NeighboursIncludingHardLocked
                                                                 [neighbourTwoOffset];
                        if (neighbourOne != null && neighbourOne.IsRiver ||
                            neighbourTwo != null && neighbourTwo.IsRiver)
                        {
                            return PerimeterType.SlopeWallRiver;
                        }
                    }

                    if (cellA.IsHarbour && (cellB.IsHarbour || !cellB.IsTown) || cellB.IsHarbour && !cellA.IsTown)
                    {
                        return PerimeterType.None;
                    }

                    return PerimeterType.SlopeWallGeneric;
                }
            }
            return PerimeterType.None;
        }

        /// <summary>
        /// bSwap picks the anchor cell: the town cell for town walls, the invader-locked cell for
        /// barricades, otherwise cellA only if strictly higher. cellHigher follows this choice even
        /// when the town cell is lower.
        /// </summary>
        private void CreatePerimeterWallModel(PerimeterType type, ClientGridCell cellA, ClientGridCell cellB)
        {
            bool bSwap;
            switch (type)
            {
                case PerimeterType.InnerWall:
                case PerimeterType.OuterWall:
                case PerimeterType.GatehouseWall:
                    bSwap = cellA.IsTown;
                    break;
                case PerimeterType.BarricadeWall:
                    bSwap = cellA.HasInvaderLock;
                    break;
                default:
                    bSwap = cellA.Level > cellB.Level;
                    break;
            }
            var cellHigher = bSwap ? cellA : cellB;
            var cellLower = bSwap ? cellB : cellA;

            int dir = cellHigher.DirectionTo(cellLower, true);
            uint wallKey = ClientHexGrid.GetCellsKey(cellA, cellB);
            // A null prefab stores no entry, so the next update sees no wall and tries again.
            GameObject prefab = ClientRealm.PerimeterSettings.GetPerimeterModel(type, dir, wallKey, true);
            if (prefab != null)
            {
                // Placed half a cell width from the anchor toward the other cell, at the lower
                // cell height for slope walls and the higher for the rest.
                Vector3 translation = ClientHexDirection.HexDirectionVector(dir)*ClientRealm.TerrainSettings.CellTotalWidth*0.5f;

                translation.y = type.IsSlopeWall() ? Mathf.Min(cellA.Height, cellB.Height) : Mathf.Max(cellA.Height, cellB.Height);

                prefab.transform.parent = cellA.GroupNode; // Doesn't preserve localpositions
                prefab.transform.position = cellHigher.Position2D + translation;
                // Appending the key gives each border's model its own name, which CreatureInit
                // uses for its lookup.
                prefab.name += wallKey;

                // Check for flipped gate model
                if (type == PerimeterType.GatehouseWall)
                {
                    // The low gate piece shows when the town cell is below the outside cell, the
                    // high piece when above and the outside cell is not a bridge; at equal levels
                    // both are turned off.
                    Transform gateLow = prefab.transform.FindIncludingInactive("RE_wall_gatehouse_low");
                    if (gateLow != null)
                    {
                        gateLow.gameObject.SetActive(cellHigher.Level < cellLower.Level);
                    }

                    Transform gateHigh = prefab.transform.FindIncludingInactive("RE_wall_gatehouse_high");
                    if (gateHigh != null)
                    {
                        gateHigh.gameObject.SetActive(cellHigher.Level > cellLower.Level && !cellLower.IsBridge);
                    }
                }

                ClientCreatureBehaviour creatureBehaviour = null;
                if (!cellA.HasInvaderLock && !cellB.HasInvaderLock)
                {
                    creatureBehaviour = CreatureInit(prefab);
                }
                int level = GetPerimeterLevel(type, cellA, cellB);
                // Add throws on a duplicate key; UpdatePerimeter removes any stored entry first.
                m_wallModels.Add(wallKey, new WallModelInfo(type, prefab, level, creatureBehaviour));
                SetPerimeterWallModelLayer(wallKey, cellA, cellB);
            }
        }

        /// <summary>
        /// The reflection layer needs the quality setting on and a water cell whose Y is no greater
        /// than the other's. The layer is rewritten only on change, as SetLayerRecursively walks
        /// every child. The indexer throws if no wall is stored under the key.
        /// </summary>
        private void SetPerimeterWallModelLayer(uint perimeterKey, KingdomsRealm.GridCell cellA, KingdomsRealm.GridCell cellB)
        {
            //if the flag is set for water reflection set layers for the lower elevation water cell to the reflection layer
            int layer = RealmRendering.DefaultLayer;
            if (Client.PlatformQualitySettings.WaterReflection)
            {
                if ((cellA.HasWater && (cellA.Y <= cellB.Y)) || (cellB.HasWater && (cellB.Y <= cellA.Y)))
                {
                    layer = RealmRendering.ReflectionLayer;
                }
            }
            GameObject model = m_wallModels[perimeterKey].Model;
            if (layer != model.layer)
            {
                model.SetLayerRecursively(layer);
            }
        }

        private void DestroyPerimeterWallModel(KingdomsRealm.GridCell cellA, KingdomsRealm.GridCell cellB)
        {
            uint wallKey = ClientHexGrid.GetCellsKey(cellA, cellB);
            Object.Destroy(m_wallModels[wallKey].Model);
            m_wallModels.Remove(wallKey);
        }

        /// <summary>
        /// Each of the three borders maps to a joint type and the highest enum value wins, so enum
        /// order decides the joint where wall kinds meet. The level comes from that combined type
        /// before the refinements below.
        /// </summary>
        private void UpdatePerimeterJoint(ClientGridCell cellA, ClientGridCell cellB, ClientGridCell cellC)
        {
            PerimeterJointType cornerTypeA = GetJointType(cellA, cellB);
            PerimeterJointType cornerTypeB = GetJointType(cellA, cellC);
            PerimeterJointType cornerTypeC = GetJointType(cellB, cellC);

            PerimeterJointType jointType = (PerimeterJointType) Mathf.Max((int) cornerTypeA, (int) cornerTypeB, (int) cornerTypeC);

            int level = GetPerimeterJointLevel(jointType, cellA, cellB, cellC);

            // don't use slope wall joint over a castle
            if (jointType.IsTownWallJoint())
            {
                if (cellA.IsCastle || cellB.IsCastle || cellC.IsCastle)
                {
                    jointType = PerimeterJointType.None;
                }
            }

            // Counts cells below the highest level: exactly one gives an outside angle, otherwise
            // an inside angle. E.g. levels 2, 2, 1 give SlopeOutsideAngle; 2, 1, 1 give
            // SlopeInsideAngle.
            if (jointType.IsSlopeWallJoint())
            {
                int maxLevel = Mathf.Max(cellA.Level, cellB.Level, cellC.Level);
                int amountMaxLevelCells = cellA.Level < maxLevel ? 1 : 0;
                amountMaxLevelCells += cellB.Level < maxLevel ? 1 : 0;
                amountMaxLevelCells += cellC.Level < maxLevel ? 1 : 0;

                jointType = amountMaxLevelCells == 1 ? PerimeterJointType.SlopeOutsideAngle : PerimeterJointType.SlopeInsideAngle;
            }

            ulong jointKey = ClientHexGrid.GetCellsKey(cellA, cellB, cellC);

            PerimeterJointType displayedJointType = PerimeterJointType.None;
            int displayedLevel = -1;
            if (m_jointModels.ContainsKey(jointKey))
            {
                JointModelInfo jointInfo = m_jointModels[jointKey];
                displayedJointType = jointInfo.Type;
                displayedLevel = jointInfo.Level;
            }

            if (jointType == displayedJointType && level == displayedLevel)
            {
                return;
            }

            //destroy and recreate the joint model
            if (displayedJointType != PerimeterJointType.None)
            {
                DestroyPerimeterJointModel(jointKey);
            }
            if (jointType != PerimeterJointType.None)
            {
                CreatePerimeterJointModel(jointType, cellA, cellB, cellC, jointKey);
            }
        }

        /// <summary>
        /// The A-to-B direction turned 30 degrees about the vertical and scaled by the cell radius
        /// offsets the model from A's centre to a hex corner. The model then faces across the
        /// border of the two same-level cells.
        /// </summary>
        private void CreatePerimeterJointModel(PerimeterJointType jointType, ClientGridCell cellA, ClientGridCell cellB, ClientGridCell cellC, ulong jointKey)
        {
            int direction = cellA.DirectionTo(cellB, true);
            bool isSlopeTypeJoint = jointType.IsSlopeWallJoint();

            // translate relative to its center for its coordinates to match the grid's point        
            Vector3 directionVector = ClientHexDirection.HexDirectionVector(direction);
            const float modelRotationOffset = -30f;
            var quatOffset = new Quaternion();
            quatOffset.eulerAngles = new Vector3(0, modelRotationOffset, 0);
            Vector3 translation = (quatOffset) * directionVector * ClientRealm.TerrainSettings.CellRadius;

            var levels = new[] { cellA.Level, cellB.Level, cellC.Level };
            var rot = new Vector3();
            // If all three levels differ no branch runs: rot stays zero and translation.y keeps
            // the rotated direction vector's value.
            if (levels[0] == levels[1])
            {
                rot = cellA.Position2D - cellB.Position2D;
                rot.Normalize();
                rot = Vector3.Cross(rot, Vector3.up);
                rot = (levels[0] < levels[2] ? rot : -rot);
                // E.g. A and B at level 2, C at 1: a slope joint takes C's height, any other joint
                // A's.
                translation.y = levels[0] > levels[2] ? (isSlopeTypeJoint ? cellC.Height : cellA.Height) : (isSlopeTypeJoint ? cellA.Height : cellC.Height);
            }
            else if (levels[0] == levels[2])
            {
                rot = cellC.Position2D - cellA.Position2D;
                rot.Normalize();
                rot = Vector3.Cross(rot, Vector3.up);
                rot = (levels[0] < levels[1] ? rot : -rot);
                translation.y = levels[0] > levels[1] ? (isSlopeTypeJoint ? cellB.Height : cellA.Height) : (isSlopeTypeJoint ? cellA.Height : cellB.Height);
            }
            else if (levels[1] == levels[2])
            {
                rot = cellB.Position2D - cellC.Position2D;
                rot.Normalize();
                rot = Vector3.Cross(rot, Vector3.up);
                rot = (levels[1] < levels[0] ? rot : -rot);
                translation.y = levels[1] > levels[0] ? (isSlopeTypeJoint ? cellA.Height : cellB.Height) : (isSlopeTypeJoint ? cellB.Height : cellA.Height);
            }
            GameObject jointPrefab = ClientRealm.PerimeterSettings.GetPerimeterJointPrefab(jointType, (int) (cellA.Key + cellB.Key + cellC.Key));
            // With no prefab, an empty GameObject is stored so the joint keeps an entry and is not
            // retried each update.
            GameObject jointModel = jointPrefab != null ? Object.Instantiate(jointPrefab) : new GameObject();
            jointModel.transform.parent = cellA.GroupNode; // Doesn't preserve localpositions
            jointModel.transform.position = cellA.Position2D + translation;
            // Barricade flags keep the prefab rotation.
            if (jointType != PerimeterJointType.BarricadeFlag)
            {
                jointModel.transform.LookAt(jointModel.transform.position + rot);
            }

            //if the flag is set for water reflection and the model has water set the layer to the reflection layer
            if (cellA.HasWater || cellB.HasWater || cellC.HasWater)
            {
                // SetPerimeterJointModelLayer below then sets the final layer from the quality
                // setting, possibly replacing this one.
                if (cellA.CanReflection(1) || cellB.CanReflection(1) || cellC.CanReflection(1))
                {
                    jointModel.SetLayerRecursively(RealmRendering.ReflectionLayer);
                }
            }   

            int level = GetPerimeterJointLevel(jointType, cellA, cellB, cellC);
            m_jointModels[jointKey] = new JointModelInfo(jointType, jointModel, level);
            SetPerimeterJointModelLayer(cellA, cellB, cellC);
        }

        /// <summary>
        /// Unlike the wall version, returns quietly when no joint is stored. A water cell qualifies
        /// if its Y is no greater than either other cell's.
        /// </summary>
        private void SetPerimeterJointModelLayer(KingdomsRealm.GridCell cellA, KingdomsRealm.GridCell cellB, KingdomsRealm.GridCell cellC)
        {
            ulong jointKey = ClientHexGrid.GetCellsKey(cellA, cellB, cellC);
            if (!m_jointModels.ContainsKey(jointKey))
            {
                return;
            }
            //if the flag is set for water reflection set layers for the lower elevation water cell to the reflection layer
            int layer = RealmRendering.DefaultLayer;
            if (Client.PlatformQualitySettings.WaterReflection)
            {
                if ((cellA.HasWater && (cellA.Y <= cellB.Y || cellA.Y <= cellC.Y)) ||
                    (cellB.HasWater && (cellB.Y <= cellA.Y || cellB.Y <= cellC.Y)) ||
                    (cellC.HasWater && (cellC.Y <= cellA.Y || cellC.Y <= cellB.Y)))
                {
                    layer = RealmRendering.ReflectionLayer;
                }
            }
            GameObject model = m_jointModels[jointKey].Model;
            if (layer != model.layer)
            {
                model.SetLayerRecursively(layer);
            }
        }

        private void DestroyPerimeterJointModel(ulong jointKey)
        {
            Object.Destroy(m_jointModels[jointKey].Model);
            m_jointModels.Remove(jointKey);
        }

        /// <summary>
        /// Succeeds about half the time, as Random.Range(0, 2) returns 0 or 1. The parent of
        /// PathA's first transform must carry a PathBehaviour whose model name is in the creature
        /// model map; otherwise null.
        /// </summary>
        private ClientCreatureBehaviour CreatureInit(GameObject goModel)
        {
            if (Random.Range(0, 2) == 1)
            {
                int refDescriptor = ClientRealm.PositionSettings.GetIndexRef(goModel.name);
                if (refDescriptor >= 0)
                {
                    Dictionary<string, List<Transform>> map = ClientRealm.PositionSettings.PositionPath[refDescriptor];
                    if (map.ContainsKey("PathA"))
                    {
                        var path = map["PathA"][0].parent.gameObject.GetComponent<PathBehaviour>();
                        if (ClientRealm.ClientCreaturePeopleSettings.CreatureModels.ModelsMap.ContainsKey(path.ModelName))
                        {
                            return new ClientCreatureBehaviourRoaming(ClientRealm.ClientCreaturePeopleSettings.CreatureModels, goModel.transform, path.ModelName, map["PathA"]);
                        }
                    }
                }
            }
            
            return null;
        }
    }

    /// <summary>
    /// The five slope variants use min levels and heights; every other type uses max.
    /// </summary>
    public static class PerimeterTypeInfo
    {
        public static bool IsSlopeWall(this PerimeterType type)
        {
            switch (type)
            {
                case PerimeterType.SlopeWallBridge:
                case PerimeterType.SlopeWallCastle:
                case PerimeterType.SlopeWallHarbour:
                case PerimeterType.SlopeWallRiver:
                case PerimeterType.SlopeWallGeneric:
                    return true;

                default:
                    return false;
            }
        }
    }
}
