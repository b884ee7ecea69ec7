/*
 * Drives the on-screen model of one fishing boat belonging to a harbour. SetDocked, SetNavigating
 * and SetCircling store a path and an event timer, and each FrameStepUpdate derives a state from
 * the timer's elapsed seconds and places the model from it. A navigating boat spends 4 seconds per
 * path cell, moving along a polyline that each SetNavigating builds. The polyline runs from the
 * parking spot, to a point off the harbour, through the water centres of the inner path cells, to
 * the start of the circle around the last cell. After that it circles the last cell, and with no
 * timer it sits at its parking spot. Two model instances are kept, one docked and one sailing, and
 * only the one matching the state is shown.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient {
    public class ClientFishingBoat {
        private enum State {
            Docked,
            Docking,
            Undocking,
            Navigating,
            Circling,
        }

        /// <summary>
        /// One polyline point; Length is the distance from the previous point, so the first point
        /// carries 0 and all Lengths sum to m_totalPathLength.
        /// </summary>
        private class NavigationStep {
            public float Length { get; private set; }
            public Vector3 Position { get; private set; }
            public NavigationStep(Vector3 position, float length) {
                Length = length;
                Position = position;
            }
        }

        private const float MaxPitch = 1.5f;
        private const float MaxYaw = 3f;
        private const float CellCircleTime = 32f;

        /// <summary>
        /// Selects this boat's parking transform and sailing prefab, and is compared with the boat
        /// count in FrameStepUpdate.
        /// </summary>
        private readonly int m_boatIndex;
        private readonly ClientHarbourStructure m_harbour;
        private readonly List<NavigationStep> m_navigationSteps = new List<NavigationStep>();

        /// <summary>
        /// Seconds accumulated over displayed frames; drives the keel rocking phase.
        /// </summary>
        private float m_pitchYawTime;
        private GameObject m_visibleModel;
        private State m_state;
        private EventTimer m_actionTimer;
        private GridCell m_circlingCell;

        private List<GridCell> m_pathCells;
        private GameObject m_dockedModel;
        private GameObject m_sailingModel;
        private float m_totalPathLength;

        public ClientFishingBoat(ClientHarbourStructure harbour, int boatIndex, Transform parent) {
            m_harbour = harbour;
            m_boatIndex = boatIndex;
            CreateModels(parent);
        }

        /// <summary>
        /// After this the boat must not be updated again, since the display code uses both models.
        /// </summary>
        public void Destroy() {
            Object.Destroy(m_dockedModel);
            m_dockedModel = null;
            Object.Destroy(m_sailingModel);
            m_sailingModel = null;
        }

        /// <summary>
        /// With no timer, CurrentState reports Docked.
        /// </summary>
        public void SetDocked() {
            m_pathCells = null;
            m_circlingCell = null;
            m_actionTimer = null;
            UpdateDisplay();
        }
        public void SetNavigating(List<GridCell> pathCells, EventTimer timer) {
            // The last path cell becomes the circling cell, so once the path time is used up the
            // boat circles the destination on the same timer; pathCells must hold at least one
            // cell.
            m_circlingCell = pathCells[pathCells.Count - 1];
            m_actionTimer = timer;
            m_pathCells = pathCells;
            // Points must exist before UpdateDisplay, which reads them in the moving states.
            BuildNavigationPoints();
            UpdateDisplay();
        }
        public void SetCircling(GridCell cell, EventTimer timer) {
            m_pathCells = null;
            m_circlingCell = cell;
            m_actionTimer = timer;
            UpdateDisplay();
        }

        /// <summary>
        /// Boats at or past numBoats are hidden and skip the update, so their rocking time stops;
        /// with numBoats 2, boat index 2 is hidden.
        /// </summary>
        public void FrameStepUpdate(int numBoats) {
            bool visible = m_boatIndex < numBoats;
            if(!visible) {
                m_dockedModel.SetActive(false);
                m_sailingModel.SetActive(false);
            } else  {
                UpdateDisplay();
            }
        }

        private void UpdateDisplay() {
            // Must run first: it picks m_visibleModel, which the position, rotation and keel code
            // all use.
            UpdateState();
            Vector3 position = Vector3.zero;
            Quaternion rotation = Quaternion.identity;

            switch(m_state) {
            case State.Circling:
                position = CirclingPosition(m_circlingCell, m_actionTimer.SecondsPassed);
                rotation = CirclingRotation(m_circlingCell, m_actionTimer.SecondsPassed);
                break;
            case State.Docked:
                position = DockedPosition(m_harbour.GridCell);
                rotation = DockedRotation;
                break;
            case State.Undocking:
            case State.Docking:
            case State.Navigating:
                // Each path cell is given 4 seconds, and elapsed time is clamped so progress stops
                // at 1; with 5 cells and 10 seconds passed, progress is 10/20 = 0.5.
                float timePassed = Mathf.Min(m_actionTimer.SecondsPassed, 4f * m_pathCells.Count);
                float progress = timePassed / (4f * m_pathCells.Count);
                position = GetNavigationPosition(progress);
                // Heading comes from a small step along the path: forward near the start, where no
                // earlier point exists, otherwise backward from the current point.
                Vector3 headTowards = progress < 0.01f
                    ? GetNavigationPosition(progress + 0.01f) - position
                    : position - GetNavigationPosition(progress - 0.01f);
                // The atan2 angle in the horizontal plane is turned into degrees, negated and
                // offset by 90 to give a yaw about y.
                float yaw = -57.29578f * Mathf.Atan2(headTowards.z, headTowards.x) - 90;
                rotation = Quaternion.Euler(new Vector3(0, yaw, 0));
                break;
            default:
                break;
            }

            UpdatePosition(position);
            UpdateRotation(rotation);
            m_pitchYawTime += Time.deltaTime;
        }

        private State CurrentState {
            get {
                if(m_actionTimer == null) {
                    return State.Docked;
                } else if(m_pathCells == null || m_actionTimer.SecondsPassed >= m_pathCells.Count * 4f) {
                    return State.Circling;
                } else {
                    // A path ending at the home harbour cell is a return trip; Docking takes the
                    // timer's final second and is checked before Undocking.
                    bool returning = (m_pathCells[m_pathCells.Count - 1] == m_harbour.GridCell);
                    if(returning &&
                       m_actionTimer.SecondsPassed >= m_actionTimer.Seconds - 1f) {
                       return State.Docking;
                    } else if(m_actionTimer.SecondsPassed < 1f) {
                       return State.Undocking;
                    }  else {
                       return State.Navigating;
                    }
                }
            }
        }
        private void UpdatePosition(Vector3 position) {
            m_visibleModel.transform.position = position;
        }
        private void UpdateRotation(Quaternion targetRotation) {
            m_visibleModel.transform.rotation = Quaternion.Lerp(m_visibleModel.transform.rotation,
                                                                targetRotation,
                                                                1f);
        }

        /// <summary>
        /// Point 0.75 cell radii out from the parking spot, in the direction of the harbour model's
        /// yaw plus 90 degrees; cell.Structure must be a ClientHarbourStructure.
        /// </summary>
        private Vector3 UndockedPosition(GridCell cell) {
            float yaw = ((ClientHarbourStructure)cell.Structure).Model.transform.rotation.eulerAngles.y + 90;
            Vector3 direction = new Vector3(Mathf.Sin(0.01745329f * yaw),
                                            0,
                                            Mathf.Cos(0.01745329f * yaw));
            return DockedPosition(cell) + direction * ClientRealm.TerrainSettings.CellRadius * 0.75f;
        }

        private Quaternion DockedRotation {
            get {
                // Rocking is added only when the harbour cell has water and it is not winter;
                // otherwise the boat holds its parking yaw minus 90.
                bool isHarbourCell = (m_harbour.GridCell.WaterCount > 0);
                bool isWinter = (m_harbour.ClientRealmState.Season == SeasonType.Winter);
                Vector3 rotation = new Vector3(0, m_harbour.ParkingTransforms[m_boatIndex].rotation.eulerAngles.y - 90, 0);
                Quaternion staticRotation = Quaternion.Euler(rotation + ((isWinter || !isHarbourCell) ? Vector3.zero : KeelRotation(m_boatIndex)));
                return staticRotation;
            }
        }

        private Vector3 DockedPosition(GridCell cell) {
            // Harbour cells use this boat's parking transform at water height; any other cell uses
            // its centre unchanged.
            if(cell.IsHarbour) {
                return WaterPosition(((ClientHarbourStructure)cell.Structure).ParkingTransforms[m_boatIndex].position);
            }
            return ((ClientGridCell)cell).Position;
        }
        private Quaternion CirclingRotation(GridCell circlingCell, float timePassed) {
            Vector3 thisPosition = CirclingPosition(circlingCell, timePassed);
            // Direction is sampled 0.1 seconds ahead on the circle, so the boat faces along its
            // travel.
            Vector3 nextPosition = CirclingPosition(circlingCell, timePassed + 0.1f);
            Vector3 direction = nextPosition - thisPosition;
            return Quaternion.Euler(new Vector3(0, -57.29578f * Mathf.Atan2(direction.z,
                                                                           direction.x) - 90, 0));
        }
        private Vector3 CirclingPosition(GridCell cell, float timePassed) {
            Vector3 position = Vector3.zero;
            // River cells circle at 0.75 of the river width, others at 0.75 of the cell radius.
            float radius = (((ClientGridCell)cell).CanBeRiverTerrain
                            ?  ClientRealm.WaterSettings.RiverWidth
                            :  ClientRealm.TerrainSettings.CellRadius) * 0.75f;
            // One turn every CellCircleTime seconds starting at +z; at 8 seconds the offset is
            // (radius, 0, 0).
            position.x = radius * Mathf.Sin(2f * Mathf.PI * (timePassed / CellCircleTime));
            position.z = radius * Mathf.Cos(2f * Mathf.PI * (timePassed / CellCircleTime));
            return WaterPosition(((ClientGridCell)cell).Position + position);
        }

        private Vector3 KeelRotation(int posIndex) {
            // A sine with a 3 second period (MaxYaw doubles as the period), shifted a third of a
            // second per index so neighbouring boats rock out of phase.
            float pitchYawSin = Mathf.Sin(2 * Mathf.PI * ((m_pitchYawTime + posIndex / 3f) % MaxYaw / MaxYaw));
            Vector3 position = m_visibleModel.transform.position;
            float x = position.x + posIndex * 100,
                  z = position.z + posIndex * 100;
            // Perlin noise at the model position, shifted 100 per index, gives each boat its own
            // amplitude; the second sample's extra 1000 makes pitch differ from yaw.
            float yaw = Mathf.PerlinNoise(x, z) * pitchYawSin;

            float x2 = position.x + posIndex * 100 + 1000f,
                  z2 = position.z + posIndex * 100 + 1000f;
            float pitch = Mathf.PerlinNoise(x2, z2) * pitchYawSin;

            var yawAngle = MaxYaw * yaw;
            var pitchAngle = MaxPitch * pitch;

            // Roughly within MaxPitch degrees about x and MaxYaw degrees about z, since the noise
            // is about 0..1 and the sine -1..1.
            return new Vector3(pitchAngle, 0,yawAngle);
        }
        private Vector3 WaterPosition(Vector3 position) {
            // The height becomes one unit above the water pool of the cell under the point; a
            // point off the grid keeps its own height.
            ClientGridCell cell = m_harbour.ClientRealmState.ClientHexGrid.GetCell(position);
            return cell == null ? position : new Vector3(position.x, cell.WaterPoolHeight + 1, position.z);
        }

        private void UpdateState() {
            var state = CurrentState;
            // A null model forces the first pick; on a swap the new model takes the old transform,
            // so the change does not jump.
            if(m_state != state || m_visibleModel == null) {
                m_state = state;
                var oldModel = m_visibleModel;
                m_visibleModel = (m_state == State.Docked) ? m_dockedModel : m_sailingModel;
                if(oldModel != null && m_visibleModel != oldModel) {
                    m_visibleModel.transform.position = oldModel.transform.position;
                    m_visibleModel.transform.rotation = oldModel.transform.rotation;
                }
            }
            // Both models stay hidden while the harbour cell has no water, whatever the state.
            m_dockedModel.SetActive(m_visibleModel == m_dockedModel && m_harbour.GridCell.WaterCount > 0);
            m_sailingModel.SetActive(m_visibleModel == m_sailingModel && m_harbour.GridCell.WaterCount > 0);
        }

        private Vector3 GetNavigationPosition(float progress) {
            // Accumulates Lengths until passing the target, then interpolates in that step:
            // lengths 0, 2, 3, 5 at progress 0.5 pass 5 only at the fourth step, giving 1 - 5/5 =
            // 0, the third point. Progress 1 never passes strictly, so the last point is returned.
            float navDistance = m_totalPathLength * progress;
            float stepDistance = 0f;
            for(int i = 1; i < m_navigationSteps.Count; i++) {
                stepDistance += m_navigationSteps[i].Length;
                if(stepDistance > navDistance) {
                    float stepProgress = 1f - ((stepDistance - navDistance) / m_navigationSteps[i].Length);
                    return Vector3.Lerp(m_navigationSteps[i - 1].Position,
                                        m_navigationSteps[i].Position,
                                        stepProgress);
                }
            }
            return m_navigationSteps.Last().Position;
        }

        private void BuildNavigationPoints() {
            m_totalPathLength = 0f;
            m_navigationSteps.Clear();
            var dockedPosition = DockedPosition(m_harbour.GridCell);
            var undockedPosition = UndockedPosition(m_harbour.GridCell);
            m_navigationSteps.Add(new NavigationStep(dockedPosition, 0f));
            float positionLength = (undockedPosition - dockedPosition).magnitude;
            m_totalPathLength += positionLength;
            m_navigationSteps.Add(new NavigationStep(undockedPosition, positionLength));

            Vector3 previousPositon = undockedPosition;
            // The first and last path cells are skipped: the start comes from this boat's harbour
            // and the end is the circle point; harbour cells on the way use their off-shore point.
            for(int i = 1; i < m_pathCells.Count - 1; i++) {
                ClientGridCell cell = (ClientGridCell)m_pathCells[i];
                Vector3 position = cell.IsHarbour
                                   ? UndockedPosition(cell)
                                   : WaterPosition(cell.Position);
                positionLength = (position - previousPositon).magnitude;
                m_totalPathLength += positionLength;
                m_navigationSteps.Add(new NavigationStep(position, positionLength));
                previousPositon = position;
            }

            // Evaluated at the path's end time, this matches where Circling places the boat at
            // that moment, so the switch is continuous.
            var circlingPosition = CirclingPosition(m_pathCells[m_pathCells.Count - 1], m_pathCells.Count * 4f);
            positionLength = (circlingPosition - previousPositon).magnitude;
            m_totalPathLength += positionLength;
            m_navigationSteps.Add(new NavigationStep(circlingPosition, positionLength));
        }
        private void CreateModels(Transform parent) {
            // Every boat uses the first docked prefab, but the sailing prefab is picked by boat
            // index, which must lie within FishingBoatModels; both start inactive until
            // UpdateState shows one.
            m_dockedModel = Object.Instantiate(ClientRealm.BoatsSettings.DockedBoatModels[0]);
            m_dockedModel.transform.parent = parent;
            GameObjectHelpers.SetLayerRecursively(m_dockedModel, RealmRendering.ReflectionLayer);
            m_dockedModel.SetActive(false);

            m_sailingModel = Object.Instantiate(ClientRealm.BoatsSettings.FishingBoatModels[m_boatIndex]);
            m_sailingModel.transform.parent = parent;
            GameObjectHelpers.SetLayerRecursively(m_sailingModel, RealmRendering.ReflectionLayer);
            m_sailingModel.SetActive(false);
        }
    }
}
