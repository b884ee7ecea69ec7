/*
 * A contextual advisor event that, on the first construction popup for a non-base town building
 * other than the Workshop, runs three pages about neighbour bonuses. The first page passes false
 * to the construction popup command and the last passes true, highlighting the popup's bonus
 * button.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class TownBuildingNeighbourBonusesEvent : ClientContextualAdvisorEvent
    {
        public TownBuildingNeighbourBonusesEvent()
            : base()
        {
        }

        /// <summary>
        /// Each page is an array of commands run together; the list is rebuilt on every get, and
        /// its order is the page order.
        /// </summary>
        public override List<ContextualAdvisorCommand[]> PageCommands
        {
            get
            {
                List<ContextualAdvisorCommand[]> pageCommands = new List<ContextualAdvisorCommand[]>();

                pageCommands.Add(new ContextualAdvisorCommand[] { new ContextualAdvisorCommandShowConstructionPopup(false),
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_NeighbourBonus1) });

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_NeighbourBonus2) });

                pageCommands.Add(new ContextualAdvisorCommand[] { new ContextualAdvisorCommandShowConstructionPopup(true),
                        new ContextualAdvisorCommandHighlightPopupBonusButton() });

                return pageCommands;
            }
        }

        public override bool HandleGameAction(ClientGameAction gameAction, ClientRealmState realmState)
        {
            ClientGameActionConstructionPopup clientGameAction = gameAction as ClientGameActionConstructionPopup;

            // All conditions must hold: a construction popup action, a non-base town cell type
            // that is not the Workshop, and no PlayerPrefs flag yet.
            if (clientGameAction != null && GridCellTypeInfo.IsNonBaseTown(clientGameAction.CellType) &&
                clientGameAction.CellType != GridCellType.Workshop &&
                !PlayerPrefs.HasKey("ShownAdvisorForNeighbourBonuses"))
            {
                // Setting and saving the flag before returning true makes every later call return
                // false, so the advisor shows once per PlayerPrefs store.
                PlayerPrefs.SetString("ShownAdvisorForNeighbourBonuses", "Yes");
                PlayerPrefs.Save();

                return true;
            }

            return false;
        }
    }
}
