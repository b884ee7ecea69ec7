/*
 * Shows or hides the construction popup panel, passing false to either call. It returns false, so
 * the advisor chains into the next page at once.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class ContextualAdvisorCommandShowConstructionPopup : ContextualAdvisorCommand
    {
        private readonly bool m_show;

        public ContextualAdvisorCommandShowConstructionPopup(bool show)
        {
            m_show = show;
        }

        public override bool Execute(ClientRealmState realmState, ClientContextualAdvisorEvent advisorEvent)
        {
            if (m_show)
            {
                realmState.UIManager.GamePanelManager.ConstructionPopupPanel.Show(false);
            }
            else
            {
                realmState.UIManager.GamePanelManager.ConstructionPopupPanel.Hide(false);
            }
            return !WaitForReturnEvent;
        }
    }
}
