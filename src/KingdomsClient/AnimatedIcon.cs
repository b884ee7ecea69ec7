/*
 * Base for icons built from a fresh copy of a prefab, made in the constructor and removed again by
 * Destroy. Subclasses implement Update, which returns true once their animation has finished. The
 * 2D variant also moves the copy under the scene object named "AnimatedIcons".
 */
using UnityEngine;

namespace KingdomsClient
{
    public abstract class AnimatedIcon
    {
        protected readonly GameObject m_gameObject;

        public abstract bool Update();

        protected AnimatedIcon(GameObject prefab)
        {
            m_gameObject = GameObject.Instantiate(prefab);
        }

        public GameObject GameObject { get { return m_gameObject; } }

        public virtual void Destroy()
        {
            GameObject.Destroy(m_gameObject);
        }
    }

    public abstract class AnimatedIcon3D : AnimatedIcon
    {
        protected AnimatedIcon3D(GameObject prefab) : base(prefab)
        {
        }
    }

    public abstract class AnimatedIcon2D : AnimatedIcon
    {
        protected AnimatedIcon2D(GameObject prefab) : base(prefab)
        {
            // Setting transform.parent keeps the world transform, which would change localScale
            // under a scaled parent, so the prefab's local scale is saved and put back.
            Vector3 scale = m_gameObject.transform.localScale;
            m_gameObject.transform.parent = GameObject.Find("AnimatedIcons").transform;
            m_gameObject.transform.localScale = scale;

            // On small screens the restored scale is multiplied by the configured cell icon scale,
            // e.g. 1 with a factor of 0.5 gives 0.5.
            if (Client.IsSmallScreen)
            {
                m_gameObject.transform.localScale = m_gameObject.transform.localScale * Client.DisplaySettings.SmallScreenSettings.CellIconScale;
            }
        }

        /// <summary>
        /// Same reparenting as the constructor above, but the small-screen scale is not applied.
        /// </summary>
        protected AnimatedIcon2D(GameObject prefab, int desiredLevel) : base(prefab)
        {
            Vector3 scale = m_gameObject.transform.localScale;
            m_gameObject.transform.parent = GameObject.Find("AnimatedIcons").transform;
            m_gameObject.transform.localScale = scale;
        }
    }
}
