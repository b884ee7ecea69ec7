/*
 * Picks and places the bridge model for a path cell from its neighbours along the path axis.
 * CreateDisplay and OnPostRealmDeserialize both call SetModel. SetModel asks
 * DetermineBridgePieceType for a piece kind, which can also rewrite the cell's PathDirection. It
 * swaps in a new prefab instance only when the piece kind or direction differs from the cached
 * pair. DestroySelf clears that cache and the cell's bridge connections, so a later display
 * rebuild starts fresh.
 */
using UnityEngine;
using KingdomsRealm;
using System;

namespace KingdomsClient
{
    public class ClientBridgeStructure : ClientStructure
    {
        string m_modelName;
        BridgePieceType m_currentBridgePiece;
        int m_currentModelRotation = -1; // Rotation of the model instantiated

        public ClientBridgeStructure(RealmState realmState, GridCell cell)
            : base(realmState, cell)
        {
        }

        public override void CreateDisplay()
        {
            base.CreateDisplay();

            SetModel(GridCell.PathDirection);
        }

        public override void OnPostRealmDeserialize()
        {
            SetModel(GridCell.PathDirection);
        }

        public override void DestroySelf()
        {
            ClientRealmState.RemoveAllBridgeConnection(ClientGridCell);
            m_currentBridgePiece = BridgePieceType.None;
            // Resetting the cached piece kind and rotation lets the next SetModel rebuild the
            // model instead of trusting a cache that belonged to the destroyed one.
            m_currentModelRotation = -1;
            base.DestroySelf();
        }

        public override void PositionModel()
        {
            if (Model != null)
            {
                Vector3 p = ((ClientGridCell)GridCell).Position;
                // The model is placed at the fixed cell level height from the terrain settings,
                // not at the height of the cell position.
                p.y = ClientRealm.TerrainSettings.CellLevelHeight;
                Model.transform.position = p + m_modelOffset;
            }
        }

        void SetModel(int direction)
        {
            BridgePieceType pieceType = DetermineBridgePieceType(GridCell, direction);
            // PathDirection is read after DetermineBridgePieceType, which may just have rewritten
            // it, so a re-aimed path also triggers a rebuild.
            if (pieceType != m_currentBridgePiece || GridCell.PathDirection != m_currentModelRotation)
            {
                GameObject prefab = ClientRealm.PathSettingsQuality.GetBridgePrefab(pieceType);
                if (prefab == null)
                {
                    return;
                }

                ChangeModel(UnityEngine.Object.Instantiate(prefab));
                Model.transform.parent = ClientGridCell.GroupNode;
                if (!Client.PlatformQualitySettings.HighQuality)
                {
                    GameObjectHelpers.RecursiveShadowsOff(Model);
                }

                // Turns the hex direction into Unity degrees and backs it off by 90 to line up the
                // prefab; for example, 90 degrees gives a Y rotation of 0.
                int adjustModelDelta = (HexDirection.ToUnityDegrees(GridCell.PathDirection) - 90) % 360;
                Model.transform.rotation = new Quaternion { eulerAngles = new Vector3(0f, (float)(adjustModelDelta % 360), 0f) };

                if (m_scaffolding != null) // Constructor does not have transform assigned yet
                {
                    m_scaffolding.transform.rotation = Model.transform.rotation;
                }

                PositionModel();
                if (GridCell.IsBeingConstructed)
                {
                    SetDarkenedLook(true);
                }

                ClientRealmState.UpdateBridgeTowers(ClientGridCell, Model);

                // Caching the piece kind and direction lets later calls skip instantiating a new
                // prefab when neither has changed.
                m_currentBridgePiece = pieceType;
                m_currentModelRotation = GridCell.PathDirection;

                // Refresh the decal system to prevent rendering order issues on new model instances created with the same Unity's name candidate
                if (m_modelName == string.Empty || m_modelName == Model.name)
                {
                    ClientGridCell.CreatureActualize();
                }
                else
                {
                    ClientGridCell.CreatureInit(true);
                }

                m_modelName = Model.name;
            }
        }

        /// <summary>
        /// Classifies the cell from its two neighbours on the path axis: the back cell lies in
        /// direction and the front cell opposite it. A neighbour counts as same material when it is
        /// a bridge cell whose path runs along the same axis either way. It counts as going around
        /// when it is not such a bridge and is absent, at level 2, or a town. For path cells it
        /// also re-aims PathDirection toward a going-around end first, else toward a lone bridge
        /// neighbour.
        /// </summary>
        static BridgePieceType DetermineBridgePieceType(GridCell cell, int direction)
        {
            GridCell backCell = cell.NeighboursIncludingHardLocked[direction];
            GridCell frontcell = cell.NeighboursIncludingHardLocked[HexDirection.Opposite(direction)];

            // Both checks test Structure for null before reading its path.
            bool backCellSameMaterial = backCell != null && backCell.CellType == GridCellType.Bridge && backCell.Structure != null && backCell.Structure.Path != null && (backCell.PathDirection == direction || backCell.PathDirection == HexDirection.Opposite(direction));
            bool frontCellSameMaterial = frontcell != null && frontcell.CellType == GridCellType.Bridge && frontcell.Structure != null && frontcell.Structure.Path != null && (frontcell.PathDirection == direction || frontcell.PathDirection == HexDirection.Opposite(direction));

            bool backCellGoingAround = !backCellSameMaterial && (backCell == null || backCell.Level == 2 || backCell.IsTown);
            bool frontCellGoingAround = !frontCellSameMaterial && (frontcell == null || frontcell.Level == 2 || frontcell.IsTown);

            if (cell.IsPathType)
            {
                if (frontcell != null && frontCellGoingAround)
                {
                    cell.PathDirection = frontcell.DirectionTo(cell, false);
                }
                else if (backCell != null && backCellGoingAround)
                {
                    cell.PathDirection = backCell.DirectionTo(cell, false);
                }
                // Only override the mandatory points if there's a conflict, we don't
                // want to go changing to disconnected if that's what it's supposed to be
                else if (frontCellSameMaterial && !backCellSameMaterial)
                {
                    cell.PathDirection = frontcell.DirectionTo(cell, false);
                }
                else if (!frontCellSameMaterial && backCellSameMaterial)
                {
                    cell.PathDirection = backCell.DirectionTo(cell, false);
                }

                // When neither neighbour is a bridge, the back cell is applied first and the front
                // cell second, so with both ends going around the front cell decides the
                // direction.
                if (!frontCellSameMaterial && !backCellSameMaterial)
                {
                    if (backCellGoingAround && backCell != null)
                    {
                        cell.PathDirection = backCell.DirectionTo(cell, false);
                    }

                    if (frontCellGoingAround && frontcell != null)
                    {
                        cell.PathDirection = frontcell.DirectionTo(cell, false);
                    }
                }
            }

            // Worked cases: a bridge in front and nothing behind gives Start; a bridge on one side
            // and a plain level cell on the other gives MiddleDisconnected; no bridge with both
            // ends going around gives OnePiece; no bridge with only one going-around end gives
            // StartDisconnected.
            if (frontCellSameMaterial && !backCellSameMaterial && backCellGoingAround || !frontCellSameMaterial && backCellSameMaterial && frontCellGoingAround)
            {
                return BridgePieceType.Start;
            }
            else if (frontCellSameMaterial && !backCellSameMaterial || !frontCellSameMaterial && backCellSameMaterial)
            {
                return BridgePieceType.MiddleDisconnected;
            }
            else if (!frontCellSameMaterial && !frontCellGoingAround && !backCellGoingAround)
            {
                return BridgePieceType.DoubleDisconnected;
            }
            else if (frontCellSameMaterial)
            {
                return BridgePieceType.Middle;
            }
            else if (backCellGoingAround && frontCellGoingAround)
            {
                return BridgePieceType.OnePiece;
            }

            return BridgePieceType.StartDisconnected;
        }
    }
}
