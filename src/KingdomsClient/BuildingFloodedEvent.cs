/*
 * Contextual advisor event about flooding with three text-only pages. It accepts any game action
 * it is handed the first two times, then refuses from then on. The count is kept under a
 * PlayerPrefs key, so it carries over between runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class BuildingFloodedEvent : ClientContextualAdvisorEvent
    {
        public BuildingFloodedEvent()
            : base()
        {
        }

        public override List<ContextualAdvisorCommand[]> PageCommands
        {
            get
            {
                // A new list is built on every read of the property.
                List<ContextualAdvisorCommand[]> pageCommands = new List<ContextualAdvisorCommand[]>();

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Flooding1) });

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Flooding2) });

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Flooding3) });

                return pageCommands;
            }
        }

        public override bool HandleGameAction(ClientGameAction gameAction, ClientRealmState realmState)
        {
            // The key is absent at first, so the count starts at 0.
            int numTimesShown = PlayerPrefs.GetInt("ShownAdvisorForBuildingFlooded", 0);

            if (numTimesShown < 2) //Show twice, then don't show next time
            {
                // The count is raised before returning true: it goes 0 → 1 and then 1 → 2, and
                // from the third call on the check fails and false is returned.
                PlayerPrefs.SetInt("ShownAdvisorForBuildingFlooded", numTimesShown + 1);
                // Writing the count out at once keeps it even if the game quits before PlayerPrefs
                // would otherwise be saved.
                PlayerPrefs.Save();

                return true;
            }

            return false;
        }
    }
}
