/*
 * Keeps an insertion-ordered list of advisor event types without duplicates. Dirty is raised on
 * every change and nothing here clears it.
 */
using System.Collections.Generic;
using System.IO;

namespace KingdomsRealmServer
{
    public class ServerContextualAdvisor
    {
        readonly List<ContextualAdvisorEventType> m_contextualAdvisorEvents = new List<ContextualAdvisorEventType>();

        public bool Dirty { get; set; }

        /// <summary>
        /// Writes the count, then each event name followed by a space, then a newline.
        /// </summary>
        public void Serialize(TextWriter writer)
        {
            writer.Write(m_contextualAdvisorEvents.Count + " ");
            foreach (ContextualAdvisorEventType eventType in m_contextualAdvisorEvents)
            {
                writer.Write(eventType + " ");
            }
            writer.WriteLine();
        }

        public void AddEvent(ContextualAdvisorEventType eventType)
        {
            if(m_contextualAdvisorEvents.Contains(eventType))
                return;
            m_contextualAdvisorEvents.Add(eventType);
            Dirty = true;
        }

        /// <summary>
        /// Sets Dirty even when the list is already empty.
        /// </summary>
        public void ClearEvents()
        {
            m_contextualAdvisorEvents.Clear();
            Dirty = true;
        }
    }
}
