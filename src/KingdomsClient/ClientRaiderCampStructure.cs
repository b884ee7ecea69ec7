/*
 * Displays a raider camp and its siege engines, decodes camp details packed into the cell's
 * Invader value, and bombards a neighbouring cell. CreateDisplay turns each trebuchet or mangonel
 * child to the packed orientation. It then finds the neighbour whose Invader equals this cell's
 * key and notifies the perimeter renderer for that cell pair. UpdateProgressDisplay advances
 * flying projectiles and launches a new one from any idle engine at a random burning point on the
 * target's structure. DestroySelf removes the projectiles and repeats the perimeter call with true
 * for the same pair. A winter camp on water is lifted above the water pool on the next frame step.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;
using Random = UnityEngine.Random;

namespace KingdomsClient
{
    public class ClientRaiderCampStructure : ClientStructure
    {
        public ClientRaiderCampStructure(RealmState realmState, GridCell cell) : base(realmState, cell) { }

        /// <summary>
        /// Invader packs several fields: bits 0-12 hold the cost, 13-15 the orientation, 16-22 the
        /// percentage, bit 23 the wall flag and bits 24-31 the mission number. With an active
        /// advisor the cost is cut by its Political percent and truncated, so 1000 at 25% gives
        /// 750.
        /// </summary>
        public int TributeCost
        {
            get
            {
                int cost = (int)(GridCell.Invader & 0x1fff); // First 13 bits
                float reduction = RealmState.HasActiveAdvisor
                    ? 1.0f - RealmState.BattleSystemSettings.GetAdvisorEffectPercent(AdvisorEffectType.Political) / 100.0f
                    : 1.0f;

                var total = (int)(cost * reduction);
                return total;
            }
        }

        /// <summary>
        /// Seven bits, so the value runs from 0 to 127.
        /// </summary>
        public int Percentage { get { return (int)((GridCell.Invader >> 16) & 0x7f); } }

        public bool IsWall { get { return ((GridCell.Invader >> 23) & 0x1) == 0x1; } }

        /// <summary>
        /// Three bits give a value from 0 to 7, which CreateDisplay converts to Unity degrees
        /// through HexDirection.
        /// </summary>
        private int Orientation { get { return (int)((GridCell.Invader >> 13) & 0x7); } }

        /// <summary>
        /// The top byte becomes a suffix; for example, 5 gives Raider5.
        /// </summary>
        public string Mission { get { return "Raider" + ((GridCell.Invader >> 24) & 0xff); } }

        public override void DestroySelf()
        {
            base.DestroySelf();

            foreach (Projectile p in m_projectiles)
            {
                p.Destroy();
            }
            m_projectiles.Clear();

            // Runs only when CreateDisplay found a target; the key is built from the same cell
            // pair used there.
            if (m_target != null)
            {
                uint key = HexGrid.GetCellsKey(GridCell, m_target);
                ClientRealmState.ClientRealm.RealmRenderer.PerimeterRenderer.WallResetCreature(key, true);
            }
        }

        public override void CreateDisplay()
        {
            base.CreateDisplay();

            for (int i = 0; i < Model.transform.childCount; i++)
            {
                Transform child = Model.transform.GetChild(i);
                if (child.name.Contains("trebuchet") || child.name.Contains("mangonel"))
                {
                    Vector3 rotation = child.eulerAngles;
                    int degree = HexDirection.ToUnityDegrees(Orientation);
                    // Only the yaw is replaced; the child's existing pitch and roll are kept.
                    child.rotation = new Quaternion { eulerAngles = new Vector3(rotation.x, degree, rotation.z) };
                    // A random start time within the fire clip staggers the engines.
                    child.GetComponent<Animation>()["fire"].time = Random.Range(0.0f, child.GetComponent<Animation>()["fire"].length);
                }
            }

            foreach (GridCell cell in GridCell.Neighbours)
            {
                // If several neighbours match, the last one in Neighbours becomes the target.
                if (cell.Invader == GridCell.Key)
                {
                    m_target = cell;
                }
            }

            if (m_target != null)
            {
                uint key = HexGrid.GetCellsKey(GridCell, m_target);
                ClientRealmState.ClientRealm.RealmRenderer.PerimeterRenderer.WallResetCreature(key, false);
            }

            if(ClientRealmState.Season == SeasonType.Winter && GridCell.HasWater)
            {
                // The height change is deferred to the next FrameStepUpdate.
                m_pendientOffset = true;
            }
        }

        public override void FrameStepUpdate()
        {
            base.FrameStepUpdate();
            if (m_pendientOffset)
            {
                m_pendientOffset = false;

                Vector3 pos = Model.transform.position;
                // Places the camp one unit above the cell's water pool height before
                // CreatureInit(true) is called.
                pos.y = ClientGridCell.WaterPoolHeight + 1;
                Model.transform.position = pos;
                ClientGridCell.CreatureInit(true);
            }
        }

        protected override void UpdateProgressDisplay()
        {
            base.UpdateProgressDisplay();
            UpdateAttackProjectiles();
        }

        private void UpdateAttackProjectiles()
        {
            // Finished projectiles are collected first and removed afterwards, because removing
            // from m_projectiles inside its own foreach would throw.
            var moveOn = new List<Projectile>();
            foreach (Projectile p in m_projectiles)
            {
                if (p.Update())
                {
                    moveOn.Add(p);
                }
            }

            foreach (Projectile p in moveOn)
            {
                p.Impact();
                m_projectiles.Remove(p);
            }

            // New shots are fired only while the target cell still has a structure.
            if (m_target != null && m_target.HasStructure)
            {
                for (int i = 0; i < Model.transform.childCount; i++)
                {
                    Transform child = Model.transform.GetChild(i);
                    if (child.name.Contains("trebuchet") || child.name.Contains("mangonel"))
                    {
                        GameObject burnFlags = ((ClientStructure)m_target.Structure).BurningRef;
                        Transform burnTransform = ((ClientStructure)m_target.Structure).BurningTransform;
                        // An engine fires again only after its previous fire animation has
                        // finished, and only if the target structure has a BurningRef.
                        if (!child.GetComponent<Animation>().IsPlaying("fire") && burnFlags)
                        {
                            Transform childTarget = burnFlags.transform.GetChild(Random.Range(0, burnFlags.transform.childCount));
                            child.GetComponent<Animation>().Play("fire");
                            Transform tx = child.FindChild("Reference/Body/Arm/Projectile");
                            // The aim point is the local position of a random BurningRef child,
                            // placed using BurningTransform's position and rotation at unit scale.
                            var mat = Matrix4x4.TRS(burnTransform.position, burnTransform.rotation, Vector3.one);
                            // The flight lasts 1.125 seconds after the launch delay.
                            var p = new Projectile(child, tx, mat.MultiplyPoint(childTarget.localPosition), 1.125f);
                            m_projectiles.Add(p);
                            SoundEngine.TriggerOneShotSound("realm_projectile_fire", tx.position);
                        }
                    }
                }
            }
        }

        bool m_pendientOffset = false;
        private GridCell m_target;
        /// <summary>
        /// Projectiles owned by this camp; each is destroyed in DestroySelf or removed after its
        /// impact.
        /// </summary>
        private readonly List<Projectile> m_projectiles = new List<Projectile>();

        private class Projectile
        {
            private readonly GameObject m_projectile;
            private readonly Transform m_txStart;
            private readonly float m_timeTotal;
            private readonly Vector3 m_end;
            private Vector3 m_start;
            private float m_time;

            public Projectile(Transform parent, Transform txStart, Vector3 end, float time)
            {
                m_projectile = Object.Instantiate<GameObject>(ClientRealm.BurningSettings.Projectile);
                m_projectile.GetComponent<TrailRenderer>().time = 0.5f;
                m_projectile.transform.parent = parent;
                // A negative start time gives a 0.2 s delay during which the projectile follows
                // the arm's transform before it flies.
                m_time = -0.2f;
                m_timeTotal = time;
                m_txStart = txStart;
                m_start = m_txStart.position;
                m_end = end;

                m_projectile.transform.position = m_start;
            }

            public void Destroy()
            {
                Object.Destroy(m_projectile);
            }

            public void Impact()
            {
                SoundEngine.TriggerOneShotSound("realm_projectile_impact", m_end);

                GameObject impact = Object.Instantiate(ClientRealm.BurningSettings.Impact);
                impact.transform.parent = m_projectile.transform.parent;
                impact.transform.position = m_end;
                
                m_projectile.GetComponent<MeshRenderer>().enabled = false;
                // The mesh is hidden at once and the object is removed after 0.5 s, the same as
                // the trail time set in the constructor.
                Object.Destroy(m_projectile, 0.5f);
            }

            public bool Update()
            {
                m_time += Time.deltaTime;
                if (m_time < 0.0f)
                {
                    m_projectile.transform.position = m_txStart.position;
                    // The start point is sampled again throughout the delay, so the flight begins
                    // from where the arm was at release.
                    m_start = m_txStart.position;
                }
                else
                {
                    // Example: in a 1.125 s flight at 0.5625 s the fraction is 0.5, so the
                    // projectile is midway and lifted by sin(pi/2) * 15 = 15 units at the arc's
                    // peak.
                    m_projectile.transform.position = Vector3.Lerp(m_start, m_end, m_time / m_timeTotal);
                    float height = Mathf.Sin(Mathf.PI * (m_time / m_timeTotal));
                    m_projectile.transform.position += Vector3.up * height * 15;
                }
                // Returns true once the flight time is reached; the caller then calls Impact and
                // drops the projectile.
                return (m_time >= m_timeTotal);
            }
        }
    }
}
