/*
 * Drives one animated cart along a list of grid cells. The constructor spawns a random cart prefab
 * and picks a horse sprite. SetPath and NextPath load one cell-to-cell segment at a time. Update,
 * called each frame, moves the model along that segment, eases its heading and height, wobbles the
 * wheels and chassis, and queues the horse sprite. It returns false halfway through the last
 * segment, or when the path does not run from a castle, town or path cell, over path cells, to a
 * castle or town. GetOffset lets nearby walkers measure how close the cart is.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    internal class Cart
    {
        /// <summary>
        /// Prefab children 1 and 2, given the same rotation each frame; child 0 is the chassis.
        /// </summary>
        private readonly Transform[] m_modelWheels = new Transform[2];

        private int m_pathIndex;
        private List<ClientGridCell> m_path;
        private readonly GameObject m_model;
        private float m_timeTotal;
        private float m_timeCurrent;
        private Vector3 m_fromPos;
        private Vector3 m_toPos;
        /// <summary>
        /// m_ang is the yaw actually drawn; m_ang2 is the current segment's yaw, which m_ang chases
        /// each frame.
        /// </summary>
        private float m_ang;
        private float m_ang2;

        private readonly ClientCreatureSprites m_clientSprites;
        private readonly string m_character;
        private readonly string m_ani;
        private readonly Quaternion[] m_rotations = new Quaternion[2];
        private readonly Color m_color;
        private float m_wheelAngle;

        private readonly Transform m_modelChassis;
        private float m_noise;

        public Cart(List<ClientGridCell> path)
        {
            m_model = Object.Instantiate(ClientRealm.ClientCreaturesMiscSettings.Carts[Random.Range(0, ClientRealm.ClientCreaturesMiscSettings.Carts.Count)]);
            if (!Client.PlatformQualitySettings.HighQuality)
            {
                GameObjectHelpers.RecursiveShadowsOff(m_model);
            }

            m_modelChassis = m_model.transform.GetChild(0);
            m_modelWheels[0] = m_model.transform.GetChild(1);
            m_modelWheels[1] = m_model.transform.GetChild(2);

            SetPath(path);

            // Set after SetPath, so the cart starts 70% into its first segment. With a two-cell
            // path the first Update already passes the 0.5 cut-off and returns false.
            m_timeCurrent = 0.7f;
            var client = Client.Instance.ActiveComponent as ClientRealm;
            m_clientSprites = client.ClientSpritesMap[ClientRealm.ClientCreatureAnimalsSettings.CreatureModels];
            m_character = "RE_horse01";
            var m = ClientRealm.ClientCreatureAnimalsSettings.CreatureModels.ModelsMap[m_character];
            // AniMove is used as a 1-based index, hence the minus one.
            m_ani = m.Animations[m.Behaviour.AniMove - 1].Name;
            m_color = m.Colors[Random.Range(0, m.Colors.Count)];
        }

        public List<ClientGridCell> Path
        {
            get
            {
                return m_path;
            }
        }

        public ClientGridCell ActualCell { get; set; }

        public bool IsOnPath()
        {
            // True only when both cells of the segment being driven, m_path[m_pathIndex - 1] and
            // m_path[m_pathIndex], are path cells; once m_pathIndex wraps to 0 on the last segment
            // it is false.
            return m_path.Count > 1 && m_pathIndex > 0 && m_path[m_pathIndex].IsPathType && m_path[m_pathIndex - 1].IsPathType;
        }

        public void Destroy()
        {
            Object.Destroy(m_model);
        }

        /// <summary>
        /// Needs at least two cells, since NextPath reads the cell after the current index. Copying
        /// the new segment rotation into both slots keeps the model from blending out of an old
        /// rotation.
        /// </summary>
        public void SetPath(List<ClientGridCell> path)
        {
            m_path = path;
            m_pathIndex = 0;
            NextPath();
            m_rotations[0] = m_rotations[1];
            m_ang = m_model.transform.rotation.eulerAngles.y;
            m_ang = m_ang2;
        }

        private void NextPath()
        {
            ActualCell = m_path[m_pathIndex];
            m_fromPos = ClientRealm.PositionSettings.HighPosition(m_path[m_pathIndex]);
            m_toPos = ClientRealm.PositionSettings.HighPosition(m_path[m_pathIndex+1]);
            Quaternion q = Quaternion.LookRotation((m_toPos - m_fromPos).normalized);
            m_ang2 = q.eulerAngles.y;
            // Unwraps the target yaw so m_ang turns the short way: from 350 to 10 the gap is 340,
            // DeltaAngle gives 20 and m_ang2 becomes 370.
            if (Mathf.Abs(m_ang2 - m_ang) > 180f)
            {
                m_ang2 = m_ang + Mathf.DeltaAngle(m_ang, m_ang2);
            }
            m_model.transform.position = m_fromPos;
            m_rotations[0] = m_rotations[1];
            m_rotations[1] = q;
            // Segment duration at 4 units per second; m_timeCurrent runs from 0 to 1 over it.
            m_timeTotal = (m_fromPos - m_toPos).magnitude / 4f;
            m_pathIndex++;
            // For cells [A, B, C] the first call gives index 1, and the second (B to C) wraps to
            // 0, which Update reads as the final segment.
            if (m_pathIndex >= m_path.Count - 1)
            {
                m_pathIndex = 0;
            }
            m_timeCurrent = 0f;
        }

        public bool Update()
        {
            m_timeCurrent += Time.deltaTime / m_timeTotal;
            if (m_timeCurrent > 1)
            {
                NextPath();
            }
            // Ends the trip halfway through the final segment, the only one during which
            // m_pathIndex is 0.
            if (m_pathIndex == 0 && m_timeCurrent > 0.5f)
                return false;
            m_ang += (m_ang2 - m_ang) * Time.deltaTime;
            // Smoothed random wobble in [-3, 3] degrees that rolls the chassis and tilts the
            // wheels, while the wheels spin 360 degrees a second.
            m_noise += (Random.Range(-3f, 3f) - m_noise) * Mathf.Min(1f, Time.deltaTime * 7.5f);
            m_wheelAngle += 360f * Time.deltaTime;
            Quaternion qw = Quaternion.Euler(m_wheelAngle, 0, m_noise * -0.75f);
            m_modelWheels[0].localRotation = qw;
            m_modelWheels[1].localRotation = qw;
            m_modelChassis.localRotation = Quaternion.Euler(m_noise * -0.5f, 0, m_noise);

            // Blends from the previous to the current segment rotation over the first fifth of the
            // segment (time * 5 reaches 1 at 0.2), then swaps in the eased yaw m_ang.
            Quaternion q = Quaternion.Lerp(m_rotations[0], m_rotations[1], Mathf.Min(1f, m_timeCurrent * 5.0f));
            q.eulerAngles = new Vector3(q.eulerAngles.x, m_ang, q.eulerAngles.z);
            m_model.transform.rotation = q;
            // Height follows an easing curve while x and z move linearly; bridge cells use the
            // SinInOnt equation.
            float y = Mathf.Lerp(m_fromPos.y, m_toPos.y, Easing.Function(ActualCell.IsBridge ? Easing.Equation.SinInOnt : Easing.Equation.SinInOut, m_timeCurrent, 0f, 1f, 1f));
            Vector3 pos = Vector3.Lerp(m_fromPos, m_toPos, m_timeCurrent);
            m_model.transform.position = new Vector3(pos.x, y, pos.z);

            m_clientSprites.Add(m_color, Color.black, m_model.transform.position, m_ang, m_character, m_ani, Time.time);

            // Path check: first cell castle, town or path; each inner cell path; last cell castle
            // or town. Any failure returns false.
            if (!m_path[0].IsCastle && !m_path[0].IsTown && !m_path[0].IsPathType)
                return false;

            for (int i = 1; i < m_path.Count - 1; i++)
            {
                if (!m_path[i].IsPathType)
                    return false;
            }

            if (!m_path.Last().IsCastle && !m_path.Last().IsTown)
                return false;

            return true;
        }

        public bool GetOffset(ClientGridCell cell, Vector3 pos, out float offset)
        {
            // Only the cell at m_pathIndex and its neighbours in the list count, with bounds
            // checks on both sides.
            if (cell == m_path[m_pathIndex] || m_pathIndex + 1 < m_path.Count && cell == m_path[m_pathIndex + 1] || m_pathIndex - 1 >= 0 && cell == m_path[m_pathIndex - 1])
            {
                var dist = (pos - m_model.transform.position).magnitude;
                if (dist < 15f)
                {
                    // Falls linearly from 1 at the cart to 0 at 15 units: at 6 units it is (15 -
                    // 6) / 15 = 0.6.
                    offset = (15f - dist) / 15f;
                    return true;
                }
            }
            offset = 0;
            return false;
        }
    }
}
