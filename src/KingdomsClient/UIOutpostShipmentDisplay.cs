/*
 * Fills a grid with one icon-and-amount item per resource in a construction cost, cloning a hidden
 * template kept as the grid's first child. Populate reuses existing children by position, adds
 * clones once they run out, hides leftovers and records items by resource type. Destroy removes
 * every recorded item. The same instance can be populated again with a different cost.
 */
using System.Collections.Generic;
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient
{
    public class UIOutpostShipmentDisplay
    {
        private readonly UIGridExtended m_grid;
        private readonly GameObject m_gridItemTemplate;
        private readonly Transform m_rootTransform;
        /// <summary>
        /// Maps each resource type to the grid item last used for it; Populate returns this
        /// dictionary itself, not a copy.
        /// </summary>
        private readonly Dictionary<ResourceType, GameObject> m_createdItems = new Dictionary<ResourceType, GameObject>();

        public UIOutpostShipmentDisplay(Transform rootTransform, ConstructionCost resources = null)
        {
            m_rootTransform = rootTransform;
            m_grid = m_rootTransform.GetComponentInChildren<UIGridExtended>();
            // The grid must already hold at least one child, which serves as the template.
            m_gridItemTemplate = m_grid.transform.GetChild(0).gameObject; // First item is the template
            // The template is hidden so it never shows as an entry.
            NGUITools.SetActive(m_gridItemTemplate, false);

            if (resources != null)
            {
                Populate(resources);
            }
        }

        /// <summary>
        /// Destroys each recorded item, leaves the template in place and empties the map.
        /// </summary>
        public void Destroy()
        {
            foreach (KeyValuePair<ResourceType, GameObject> kvp in m_createdItems)
            {
                UnityEngine.Object.Destroy(kvp.Value);
            }
            m_createdItems.Clear();
        }

        public Dictionary<ResourceType, GameObject> Populate(ConstructionCost resources)
        {
            // Index 0 is the template, so real entries start at 1.
            int gridIndex = 1;
            foreach (KeyValuePair<ResourceType, int> kvp in resources.Items)
            {
                ResourceType resourceType = kvp.Key;
                int cost = kvp.Value;

                // Children from a previous call are reused in place; new clones are added only
                // once the grid runs out of them.
                bool childAlreadyExists = m_grid.transform.childCount > gridIndex;
                GameObject item = childAlreadyExists ? m_grid.transform.GetChild(gridIndex).gameObject : NGUITools.AddChild(m_grid.gameObject, m_gridItemTemplate);

                if (!childAlreadyExists)
                {
                    // The same resource type may already be recorded from an earlier call.
                    m_createdItems[resourceType] = item;
                }
                else
                {
                    m_createdItems[resourceType] = item;
                }

                UISprite icon = item.transform.FindIncludingInactive(UIConstants.Common.Icon).GetComponent<UISprite>();
                icon.spriteName = IconTypeInfo.GetIconSpriteName(resourceType);

                UILabel amount = item.transform.FindIncludingInactive(UIConstants.Common.Amount).GetComponent<UILabel>();
                amount.text = cost.ToString();

                // Reactivated because an earlier call may have hidden this child.
                item.SetActive(true);
                gridIndex++;
            }

            // Hides children past the last filled slot. Example: a first cost with three resources
            // fills children 1 to 3; a later cost with two leaves gridIndex at 3, so child 3 is
            // hidden.
            for (int i = Mathf.Max(1, gridIndex); i < m_grid.transform.childCount; ++i)
            {
                m_grid.transform.GetChild(i).gameObject.SetActive(false);
            }

            // Lays the grid out again now that the set of active items may have changed.
            m_grid.Reposition();
            return m_createdItems;
        }
    }
}
