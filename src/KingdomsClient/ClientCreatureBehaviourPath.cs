/*
 * Walks a creature sprite from cell to cell along two-way explicit connections. SetStatePath picks
 * a random connected neighbour, avoiding the cell just left, and times the step from its distance.
 * Update advances the step, moves the creature into the target cell's list when it arrives, and
 * shifts the sprite sideways when the carts manager reports a cart nearby. It returns false once
 * either end of the current step is not a path cell.
 */
using KingdomsRealm;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace KingdomsClient
{
    public class ClientCreatureBehaviourPath : ClientCreatureBehaviour
    {
        private float m_totalTimeState;
        private float m_actualTimeStateNormalized;

        private Vector3 m_targetPosition;
        private ClientGridCell m_targetCell;

        private Vector3 m_pathOffsetDir;
        private readonly float m_pathOffsetAmount;

        public ClientCreatureBehaviourPath(CreatureModels creatureModels, ClientGridCell cell, string nameModel)
            : base(cell, creatureModels.ModelsMap[nameModel], creatureModels)
        {
            // Fixed side preference in [-1, 1]; its sign picks the side of the path the walker
            // keeps to.
            m_pathOffsetAmount = Random.Range(-1f, 1f);
            SetStatePath();
        }

        public override bool Update(float alpha)
        {
            m_actualTimeStateNormalized += Time.deltaTime / m_totalTimeState;
            if (m_actualTimeStateNormalized >= 1)
            {
                var prevCell = Cell;
                Cell.RemoveCreature(this);
                // The creature is added only to a target cell that has a structure.
                if (m_targetCell != null && m_targetCell.Structure != null)
                {
                    m_targetCell.AddCreature(this);
                }
                SetStatePath(prevCell);
            }
            if (m_alpha > 0.01f)
            {
                m_color1.a = m_alpha;
                var pos = m_position + Vector3.Lerp(m_positionLocal, m_targetPosition, m_actualTimeStateNormalized);
                float offSetX = Cell.ClientRealmState.CartsManager.GetOffset(Cell, pos);
                // The side offset grows as a cart gets closer and is capped at 2 units. A negative
                // preference puts it on the other side: cart factor 0.6 with preference -0.3 gives
                // 1.2 + 0.3 = 1.5, flipped to -1.5, while preference 0.3 gives 1.5.
                float offset = offSetX * 2f;
                if (m_pathOffsetAmount < 0)
                {
                    offset -= m_pathOffsetAmount;
                    offset = Mathf.Max(-2f, -offset);
                }
                else
                {
                    offset += m_pathOffsetAmount;
                    offset = Mathf.Min(2f, offset);
                }
                
                m_clientSprites.Add(m_color1, m_color2, pos + m_pathOffsetDir * offset, m_angle, m_character, m_animationName, 
                    Time.time + m_randomRange);
            }
            // Fades in toward full alpha.
            m_alpha += (1.0f - m_alpha) * 2 * m_alphaModTime * Time.deltaTime;
            return Cell.IsPathType && m_targetCell != null && m_targetCell.IsPathType;
        }

        private void SetStatePath(ClientGridCell prevCell = null)
        {
            m_positionLocal = Vector3.zero;
            var targetCells = new List<ClientGridCell>();
            foreach (GridCell t in Cell.Neighbours)
            {
                // A neighbour qualifies only if it is connected in both directions and is not the
                // cell just left; at a dead end the walker goes back.
                if (t != prevCell && Cell.HasExplicitConnection(t) && t.HasExplicitConnection(Cell))
                {
                    targetCells.Add(t as ClientGridCell);
                }
            }

            if (targetCells.Count == 0 && prevCell != null)
            {
                targetCells.Add(prevCell);
            }

            if (targetCells.Count > 0)
            {
                int ind = Random.Range(0, targetCells.Count);
                m_targetCell = targetCells[ind];
                m_position = ClientRealm.PositionSettings.HighPosition(Cell);
                m_targetPosition = ClientRealm.PositionSettings.HighPosition(m_targetCell) - m_position;
                m_totalTimeState = m_targetPosition.magnitude / m_alphaModTime / 1.5f;
                var dir = (m_targetPosition - m_positionLocal).normalized;
                m_angle = Quaternion.LookRotation(dir).eulerAngles.y;
                // The first step starts at a random point, so walkers created together are spread
                // along it.
                m_actualTimeStateNormalized = prevCell == null ? Random.Range(0, 1f) : 0;
                // Horizontal perpendicular to the walk, the axis of the side offset.
                m_pathOffsetDir = Vector3.Cross(dir, Vector3.up);
                m_animationName = m_walkAnimationName;
            }
            else
            {
                // With no exit the walker waits a long time before trying again. On the first call
                // m_targetCell stays null, so Update returns false.
                m_totalTimeState = 1000;
            }
        }
    }
}
