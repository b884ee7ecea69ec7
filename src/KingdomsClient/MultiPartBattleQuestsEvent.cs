/*
 * Defines the battle quests advice: two advisor pages, the first of which also switches the quests
 * panel to its battle tab and highlights that tab.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class MultiPartBattleQuestsEvent : ClientContextualAdvisorEvent
    {
        public MultiPartBattleQuestsEvent()
        {
        }

        public override List<ContextualAdvisorCommand[]> PageCommands
        {
            get
            {
                var pageCommands = new List<ContextualAdvisorCommand[]>();

                pageCommands.Add(new ContextualAdvisorCommand[]
                    {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_BattleQuests1),
                        new ContextualAdvisorCommandSelectAndHighlightBattleTab(),
                    });

                // The tab is highlighted again because the advisor clears the highlight map
                // between pages.
                pageCommands.Add(new ContextualAdvisorCommand[]
                    {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_BattleQuests2),
                        new ContextualAdvisorCommandHighlightItems(new string[]{"QuestsInfoPanel/BattleQuestsTab"}),
                    });

                return pageCommands;
            }
        }

        /// <summary>
        /// Starts on the first call while the key is unset, whatever the action, and writes the key
        /// immediately.
        /// </summary>
        public override bool HandleGameAction(ClientGameAction gameAction, ClientRealmState realmState)
        {
            if (PlayerPrefs.HasKey("ShownAdvisorForBattleQuests") == false)
            {
                PlayerPrefs.SetString("ShownAdvisorForBattleQuests", "Yes");
                PlayerPrefs.Save();
                return Handled;
            }
            return NotHandled;
        }
    }
}
