/*
 * Highlights UI widgets found by hierarchical path and records each one in the event's highlight
 * map, so the advisor can switch them off later. It never asks the advisor to wait.
 */
using System;
using UnityEngine;

namespace KingdomsClient
{
    public class ContextualAdvisorCommandHighlightItems : ContextualAdvisorCommand
    {
        private readonly string[] m_itemPaths;

        public ContextualAdvisorCommandHighlightItems(params string[] itemPaths)
        {
            m_itemPaths = itemPaths;
        }

        /// <summary>
        /// Read by the advisor's RemoveHighlights; subclasses return false to keep their widgets
        /// highlighted.
        /// </summary>
        public virtual bool RemoveHighlights { get { return true; } }

        public override bool Execute(ClientRealmState realmState, ClientContextualAdvisorEvent advisorEvent)
        {
            foreach (string path in m_itemPaths)
            {
                Transform parent;
                string truncatedPath;
                Transform gameObject = realmState.UIManager.FindTransformInHierarchicalPosition(path, out parent, out truncatedPath);
                if (gameObject != null)
                {
                    realmState.UIManager.HighlightWidget(gameObject.gameObject, true);
                    // Adding a path that is already in the map throws ArgumentException. The
                    // exception is swallowed, so the first entry is kept and the remaining paths
                    // still run.
                    try
                    {
                        advisorEvent.HighlightedItems.Add(path, gameObject.gameObject);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return !WaitForReturnEvent;
        }
    }
}
