/*
 * Spawns a random boat prefab near a water cell and rocks it in place each frame. The boat is
 * parented under the cell's rendering group only if that group exists and has no child with the
 * clone's name. Otherwise the model is destroyed at once, and Update then returns false.
 */
using KingdomsRealm;
using UnityEngine;
using Object = UnityEngine.Object;

namespace KingdomsClient
{
    public class ClientCreatureBehaviourBoat : ClientCreatureBehaviour
    {
        private readonly GameObject m_model;
        private float m_time;
        public ClientCreatureBehaviourBoat(ClientGridCell cell)
        {
            var boats = ClientRealm.ClientCreaturesMiscSettings.Boats;
            m_model = Object.Instantiate(boats[Random.Range(0, boats.Count)]);
            if (cell.RenderingSection.GroupNode != null && cell.RenderingSection.GroupNode.transform.Find(m_model.name) == null)
            {
                if (m_model)
                {
                    // Scattered in x and z by the integer range -10 to 9, one unit above the
                    // water.
                    m_model.transform.position = new Vector3(cell.Position.x + Random.Range(-10, 10), cell.WaterHeight + 1, cell.Position.z + Random.Range(-10, 10));
                    m_model.transform.parent = cell.RenderingSection.GroupNode;
                }
            }
            else
            {
                Object.Destroy(m_model);
                m_model = null;
            }
            m_angle = Random.Range(0, 360);
        }

        public override bool Update(float alpha)
        {
            if (m_model != null)
            {
                // Pitch swings about ±5.7 degrees (0.1 rad) and roll about ±2.9 (0.05 rad), a
                // quarter cycle apart; yaw stays at the random heading.
                m_model.transform.rotation = Quaternion.Euler(Mathf.Sin(m_time) * Mathf.Rad2Deg * 0.1f, m_angle, Mathf.Cos(m_time) * Mathf.Rad2Deg * 0.05f);
                m_time += Time.deltaTime;
                return true;
            }
            return false;
        }

        public override void Destroy()
        {
            if (m_model != null)
            {
                Object.Destroy(m_model);
            }
        }
    }
}
