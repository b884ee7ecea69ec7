/*
 * Shows one advisor page about walls the first time HandleGameAction is called, and never again
 * while its PlayerPrefs flag exists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class TownWallBuiltEvent : ClientContextualAdvisorEvent
    {
        public TownWallBuiltEvent()
            : base()
        {
        }

        public override List<ContextualAdvisorCommand[]> PageCommands
        {
            get
            {
                List<ContextualAdvisorCommand[]> pageCommands = new List<ContextualAdvisorCommand[]>();

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Walls1) });

                return pageCommands;
            }
        }

        public override bool HandleGameAction(ClientGameAction gameAction, ClientRealmState realmState)
        {
            // The action and realm state are not read; only whether the flag exists decides the
            // result.
            if (!PlayerPrefs.HasKey("ShownAdvisorForTownWall"))
            {
                // Saving at once keeps the flag across restarts.
                PlayerPrefs.SetString("ShownAdvisorForTownWall", "Yes");
                PlayerPrefs.Save();

                return true;
            }

            return false;
        }
    }
}
