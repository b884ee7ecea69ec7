/*
 * Advisor event about hiring an advisor, triggered by selecting the castle while the realm has no
 * active advisor. HandleGameAction returns true only the first time such a select-cell action
 * arrives, and records that in a PlayerPrefs key so later selections return false. PageCommands
 * builds a new list on each read with two pages, each showing a hire-advisor text and highlighting
 * the advisors icon and the advisors menu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class InitialAdvisorExpiredEvent : ClientContextualAdvisorEvent
    {
        public InitialAdvisorExpiredEvent()
            : base()
        {
        }

        public override List<ContextualAdvisorCommand[]> PageCommands
        {
            get
            {
                List<ContextualAdvisorCommand[]> pageCommands = new List<ContextualAdvisorCommand[]>();

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_HireAdvisor1),
                        new ContextualAdvisorCommandHighlightItems("UserInfoPanel/Advisors/Icon", "StructureOptionsPanel/AdvisorsMenu") });

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_HireAdvisor2),
                        new ContextualAdvisorCommandHighlightItems("UserInfoPanel/Advisors/Icon", "StructureOptionsPanel/AdvisorsMenu") });

                return pageCommands;
            }
        }

        public override bool HandleGameAction(ClientGameAction gameAction, ClientRealmState realmState)
        {
            ClientGameActionSelectCell clientGameAction = gameAction as ClientGameActionSelectCell;
            bool                       bTemp;

            // The castle must also be idle: construction, demolition or upgrade in progress each
            // block it, and the upgrade call's out value is ignored. The key check comes last, so
            // the key is only looked at once everything else matches.
            if (clientGameAction != null && !realmState.HasActiveAdvisor && !clientGameAction.GridCell.IsBeingConstructed &&
                !clientGameAction.GridCell.IsBeingDemolished && !clientGameAction.GridCell.IsBeingUpgraded(out bTemp) &&
                clientGameAction.GridCell.IsCastle && !PlayerPrefs.HasKey("ShownAdvisorForInitialAdvisorExpired"))
            {
                PlayerPrefs.SetString("ShownAdvisorForInitialAdvisorExpired", "Yes");
                PlayerPrefs.Save();

                return true;
            }

            return false;
        }
    }
}
