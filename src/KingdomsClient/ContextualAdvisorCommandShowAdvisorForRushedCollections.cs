/*
 * Shows the farm or woodcutter variant of a localized advisor message and waits the way
 * ShowAdvisor does.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class ContextualAdvisorCommandShowAdvisorForRushedCollections : ContextualAdvisorCommand
    {
        private readonly LocalizedStringID m_farmLabel;
        private readonly LocalizedStringID m_woodcutterLabel;

        public ContextualAdvisorCommandShowAdvisorForRushedCollections(LocalizedStringID farmLabel, LocalizedStringID woodcutterLabel)
        {
            m_farmLabel = farmLabel;
            m_woodcutterLabel = woodcutterLabel;
        }

        public override bool Execute(ClientRealmState realmState, ClientContextualAdvisorEvent advisorEvent)
        {
            // The selection is read each time the page runs; no selection, or any cell that is not
            // a farm, gets the woodcutter text.
            LocalizedStringID textLabel = realmState.SelectedCell != null && realmState.SelectedCell.CellType == GridCellType.Farm ? m_farmLabel : m_woodcutterLabel;
            string text = Client.Instance.LanguageManager.GetLocalizedString(textLabel);
            advisorEvent.IsProcessingCommand = realmState.UIManager.TryShowContextualAdvisor(text, !WaitForReturnEvent);
            return true;
        }
    }
}
