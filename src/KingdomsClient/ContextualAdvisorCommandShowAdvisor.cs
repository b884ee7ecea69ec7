/*
 * Shows a localized advisor message. The event is marked busy only if the panel was shown, while
 * the true return always stops chaining at this page. A message the panel refused is therefore
 * skipped on the next frame.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class ContextualAdvisorCommandShowAdvisor : ContextualAdvisorCommand
    {
        private readonly LocalizedStringID m_textLabel;

        public ContextualAdvisorCommandShowAdvisor(LocalizedStringID textLabel)
        {
            m_textLabel = textLabel;
        }

        public override bool Execute(ClientRealmState realmState, ClientContextualAdvisorEvent advisorEvent)
        {
            string text = Client.Instance.LanguageManager.GetLocalizedString(m_textLabel);
            advisorEvent.IsProcessingCommand = realmState.UIManager.TryShowContextualAdvisor(text, !WaitForReturnEvent);
            return true;
        }
    }
}
