/*
 * Base for one piece of contextual advice. Subclasses decide when it starts, by returning Handled
 * from HandleGameAction, and which pages it runs, through PageCommands. The advisor tracks
 * progress with AdviceCommandsIndex and IsProcessingCommand.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public abstract class ClientContextualAdvisorEvent
    {
        /// <summary>
        /// Maps each UI path to the GameObject highlighted for it; the advisor clears this map
        /// between pages.
        /// </summary>
        private readonly Dictionary<string, GameObject> m_highlightedItems = new Dictionary<string, GameObject>();

        protected ClientContextualAdvisorEvent()
        {
        }

        public ContextualAdvisorEventType AdvisorEventType { get; set; }

        public bool IsProcessingCommand { get; set; }

        public int AdviceCommandsIndex { get; set; }

        public Dictionary<string, GameObject> HighlightedItems { get { return m_highlightedItems; } }

        public abstract bool HandleGameAction(ClientGameAction gameAction, ClientRealmState realmState);

        public abstract List<ContextualAdvisorCommand[]> PageCommands { get; }

        protected const bool Handled = true;
        protected const bool NotHandled = false;
    }
}
