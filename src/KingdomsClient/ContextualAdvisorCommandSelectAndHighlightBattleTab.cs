/*
 * Highlights the battle quests tab, then switches the quests info panel to its battle page. Like
 * its base it returns false, so it never makes the page wait.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class ContextualAdvisorCommandSelectAndHighlightBattleTab : ContextualAdvisorCommandHighlightItems
    {
        public ContextualAdvisorCommandSelectAndHighlightBattleTab()
            : base(new string[]{"QuestsInfoPanel/BattleQuestsTab"})
        {
        }

        public override bool Execute(ClientRealmState realmState, ClientContextualAdvisorEvent advisorEvent)
        {
            base.Execute(realmState, advisorEvent);
            realmState.UIManager.GamePanelManager.QuestsInfoPanel.SetActiveTabPage(QuestPageType.Battle);
            return !WaitForReturnEvent;
        }
    }
}
