/*
 * Opens the confirm-lower-quality panel and marks the event busy only if the panel opened; the
 * true return always stops chaining at this page.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class ContextualAdvisorCommandShowConfirmLowerQuality : ContextualAdvisorCommand
    {
        public ContextualAdvisorCommandShowConfirmLowerQuality()
        {
        }

        public override bool Execute(ClientRealmState realmState, ClientContextualAdvisorEvent advisorEvent)
        {
            advisorEvent.IsProcessingCommand = realmState.UIManager.GamePanelManager.TryShowConfirmLowerQualityPanel();
            return true;
        }
    }
}
