/*
 * Moves a creature sprite around a list of waypoint transforms, switching between walking between
 * waypoints and standing at one. SetStateRoaming picks the next waypoint using the mode of a
 * PathBehaviour on the waypoints' parent. It then starts either a standby, whose time, angle and
 * animation come from the waypoint's PosBehaviour, or a walk timed from its distance. Update draws
 * the current sub-state and fades alpha toward m_alpha2, which the activable and castle variants
 * set each frame to show or hide the creature.
 */
using KingdomsRealm;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace KingdomsClient
{
    public class ClientCreatureBehaviourRoaming : ClientCreatureBehaviour
    {
        /// <summary>
        /// Target that m_alpha eases toward each frame; 1 for plain roamers.
        /// </summary>
        protected float m_alpha2;
        private readonly bool m_isSoldier;
        private SubStateType m_subState;
        private float m_totalTimeState;
        private float m_actualTimeStateNormalized;

        private Vector3 m_targetPosition;

        private List<Transform> m_path;
        private int m_pathIndex;
        /// <summary>
        /// Step of +1 or -1 through the path in PingPong mode.
        /// </summary>
        private int m_pathDir;

        private enum SubStateType
        {
            Standby,
            Walk
        }

        public ClientCreatureBehaviourRoaming(CreatureModels creatureModels, ClientGridCell cell, string modelName, 
            List<Transform> path)
            : base(cell, creatureModels.ModelsMap[modelName], creatureModels)
        {
            m_isSoldier = ClientRealm.ClientCreaturesMiscSettings.Soldiers.Contains(modelName);
            // Set before SetStateRoaming, since PingPong mode reads it.
            m_pathDir = 1;
            SetStateRoaming(path);
            m_alpha2 = 1;
            m_position.y = cell.WaterPoolHeight + 1;
        }

        public ClientCreatureBehaviourRoaming(CreatureModels creatureModels, Transform transform, string modelName,
            List<Transform> path)
            : base(transform, creatureModels.ModelsMap[modelName], creatureModels)
        {
            m_isSoldier = ClientRealm.ClientCreaturesMiscSettings.Soldiers.Contains(modelName);
            m_pathDir = 1;
            SetStateRoaming(path);
            m_alpha2 = 1;
        }

        //Frame update !
        public override bool Update(float alpha)
        {
            m_actualTimeStateNormalized += Time.deltaTime / m_totalTimeState;
            if (m_actualTimeStateNormalized >= 1)
            {
                // When a walk or standby ends, the next state starts from the waypoint last
                // targeted.
                SetStateRoaming(m_path, m_pathIndex);
            }
            if (m_alpha > 0.01f)
            {
                if (m_isSoldier)
                {
                    // Soldiers are repainted in the avatar crest colours every frame.
                    m_color1 = CrestGenerator.PrimaryColour(ClientRealm.AvatarCrestConfig.AttributeValues);
                    m_color2 = CrestGenerator.SecondaryColour(ClientRealm.AvatarCrestConfig.AttributeValues);
                }
                m_color1.a = m_alpha;
                switch (m_subState)
                {
                    case SubStateType.Standby:
                        m_clientSprites.Add(m_color1, m_color2, 
                            m_position + m_positionLocal, m_angle, m_character, m_animationName, 
                            Time.time + m_randomRange);
                        break;
                    case SubStateType.Walk:
                        m_clientSprites.Add(m_color1, m_color2, m_position + Vector3.Lerp(m_positionLocal, m_targetPosition,
                            m_actualTimeStateNormalized), m_angle, m_character, m_animationName, 
                            Time.time + m_randomRange);
                        break;
                }
            }
            // Eases toward m_alpha2 at a rate scaled by m_alphaModTime; this roamer never ends
            // itself.
            m_alpha += (m_alpha2 - m_alpha) * 2 * m_alphaModTime * Time.deltaTime;
            return true;
        }

        private void SetStateRoaming(List<Transform> path, int index = 0)
        {
            m_path = path;

            // Without a PathBehaviour on the first waypoint's parent, the path loops in order.
            PathBehaviour pathBehaviour = path[0].parent.GetComponent<PathBehaviour>();
            if (pathBehaviour)
            {
                switch (pathBehaviour.Path)
                {
                    case PathBehaviour.PathType.Path:
                        // Loops: with 4 waypoints, index 3 goes to 0.
                        m_pathIndex = (index + 1) % m_path.Count;
                        break;
                    case PathBehaviour.PathType.Random:
                        // Jumps by a random offset, which can be 0 and then gives a standby at the
                        // same waypoint.
                        m_pathIndex = (index + Random.Range(0, m_path.Count)) % m_path.Count;
                        break;
                    case PathBehaviour.PathType.PingPong:
                        // Reverses at either end. The test uses the previous target index, which
                        // equals index when called from Update: with 3 waypoints and direction +1,
                        // index 2 turns back to 1.
                        if (m_pathIndex + m_pathDir >= m_path.Count)
                        {
                            m_pathDir = -m_pathDir;
                        }
                        if (m_pathIndex + m_pathDir < 0)
                        {
                            m_pathDir = -m_pathDir;
                        }
                        m_pathIndex = (index + m_pathDir) % m_path.Count;
                        break;
                }
            }
            else
            {
                m_pathIndex = (index + 1) % m_path.Count;
            }

            var posBehaviour = m_path[index].GetComponent<PosBehaviour>();
            // Stands when the next waypoint is the current one or, right after a walk, when a 0 to
            // 100 roll is below StandbyPercentage. After a standby the roll is skipped, so a walk
            // follows unless the next index equals the current one.
            if (posBehaviour && (index == m_pathIndex || m_subState == SubStateType.Walk && posBehaviour.StandbyPercentage > Random.Range(0,100)))
            {
                // A one-waypoint path reads its position from the waypoint itself; otherwise the
                // last target position is reused.
                if (path.Count == 1)
                {
                    m_targetPosition = m_positionLocal = m_path[index].localPosition;
                    if (m_transform)
                    {
                        // TransformPoint minus the transform's position gives the waypoint's
                        // offset in world axes, rotated and scaled by the owning transform.
                        m_positionLocal = m_transform.TransformPoint(m_positionLocal) - m_transform.position;
                        m_targetPosition = m_transform.TransformPoint(m_targetPosition) - m_transform.position;
                    }
                }
                else
                    m_positionLocal = m_targetPosition;
                // Keeps the current waypoint, so the next state starts from here.
                m_pathIndex = index;
                m_totalTimeState = Random.Range(posBehaviour.StandbyTime.x, posBehaviour.StandbyTime.y);
                
                if (posBehaviour.StandbyAngle)
                {
                    m_angle = m_path[m_pathIndex].localEulerAngles.y;
                    if (m_transform)
                    {
                        // Adds the owner's yaw to get a world angle, wrapped below 360.
                        m_angle = (m_angle + m_transform.localEulerAngles.y)%360f;
                    }
                }

                // The name "default" selects the base class's AniAction.
                m_animationName = posBehaviour.AniActionName != "default" ? posBehaviour.AniActionName : AniAction;
                m_subState = SubStateType.Standby;
            }
            else
            {
                m_positionLocal = m_path[index].localPosition;
                m_targetPosition = m_path[m_pathIndex].localPosition;
                if (m_transform)
                {
                    m_positionLocal = m_transform.TransformPoint(m_positionLocal) - m_transform.position;
                    m_targetPosition = m_transform.TransformPoint(m_targetPosition) - m_transform.position;
                }
                // Walks at 1.5 times m_alphaModTime units per second: 6 units at a modifier of 2
                // take 2 seconds.
                m_totalTimeState = (m_targetPosition - m_positionLocal).magnitude / m_alphaModTime / 1.5f;
                var dir = (m_targetPosition - m_positionLocal).normalized;
                m_angle = Quaternion.LookRotation(dir).eulerAngles.y;
                m_subState = SubStateType.Walk;
                m_animationName = m_walkAnimationName;
            }
            // Both branches restart the normalized timer.
            m_actualTimeStateNormalized = 0;
        }
    }

    public class ClientCreatureBehaviourRoamingActivable : ClientCreatureBehaviourRoaming
    {
        public ClientCreatureBehaviourRoamingActivable(CreatureModels creatureModels, ClientGridCell cell, string modelName,
            List<Transform> path)
            : base(creatureModels, cell, modelName, path)
        {
            // Starts invisible; Update then sets the fade target to the alpha it is given.
            m_alpha2 = 0;
            m_position.y = cell.WaterPoolHeight + 1;
        }
        public override bool Update(float alpha)
        {
            m_alpha2 = alpha;
            return base.Update(alpha);
        }
    }

    public class ClientCreatureBehaviourRoamingCastle : ClientCreatureBehaviourRoaming
    {
        private readonly bool m_soldierDoor;
        public ClientCreatureBehaviourRoamingCastle(CreatureModels creatureModels, ClientGridCell cell, string modelName,
           List<Transform> path)
            : base(creatureModels, cell, modelName, path)
        {
            // A first waypoint whose name contains "pos_I" marks a door soldier. It is shown only
            // when the fifth entry of NeighboursIncludingHardLocked has a WaterCount of 2 or less;
            // other castle roamers keep a fade target of 1.
            m_soldierDoor = path[0].name.Contains("pos_I");
        }
        public override bool Update(float alpha)
        {
            if (m_soldierDoor)
            {
                alpha = Cell.NeighboursIncludingHardLocked[4].WaterCount > 2 ? 0 : 1;
                m_alpha2 = alpha;
                return base.Update(alpha);
            }
            else
                return base.Update(alpha);
        }
    }
}
