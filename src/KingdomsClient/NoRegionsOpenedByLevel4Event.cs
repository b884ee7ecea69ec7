/*
 * Defines a two-page advice: a one-second camera pan at zoom 1 to the fixed cell given here, then
 * a single advisor message once the pan has finished.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class NoRegionsOpenedByLevel4Event : ClientContextualAdvisorEvent
    {
        public NoRegionsOpenedByLevel4Event()
        {
        }

        public override List<ContextualAdvisorCommand[]> PageCommands
        {
            get
            {
                var pageCommands = new List<ContextualAdvisorCommand[]>();

                pageCommands.Add(new ContextualAdvisorCommand[]
                    {
                        new ContextualAdvisorCommandPanCamera(12, 11, 1f, 1f),
                    });

                pageCommands.Add(new ContextualAdvisorCommand[]
                {
                    new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Stuck1),
                });

                return pageCommands;
            }
        }

        /// <summary>
        /// Fires on the first call while its key is unset, whatever the action, and records the key
        /// as soon as it fires.
        /// </summary>
        public override bool HandleGameAction(ClientGameAction gameAction, ClientRealmState realmState)
        {
            if (PlayerPrefs.HasKey("ShownAdvisorForConquerRegions") == false)
            {
                PlayerPrefs.SetString("ShownAdvisorForConquerRegions", "Yes");
                PlayerPrefs.Save();
                return Handled;
            }
            return NotHandled;
        }
    }
}
