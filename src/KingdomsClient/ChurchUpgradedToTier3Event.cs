/*
 * Defines the pledge advice: a camera pan to a tier 3 church followed by six advisor pages,
 * started the first time it is offered while its preference key is unset. Each page after the
 * first shows a localized message and highlights a UI path. Because ShowAdvisor always returns
 * true, the advisor waits for each message to be dismissed before it runs the next page.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class ChurchUpgradedToTier3Event : ClientContextualAdvisorEvent
    {
        public ChurchUpgradedToTier3Event()
        {
        }

        /// <summary>
        /// Built afresh on every read, so the advisor gets new command objects each time it indexes
        /// a page; pages run in the order they are added here.
        /// </summary>
        public override List<ContextualAdvisorCommand[]> PageCommands
        {
            get
            {
                var pageCommands = new List<ContextualAdvisorCommand[]>();

                // Page 0 selects the church and pans to it over one second at zoom 1. The pan
                // command sets IsProcessingCommand, so the advisor holds here until the pan
                // completes.
                pageCommands.Add(new ContextualAdvisorCommand[]
                    {
                        new ContextualAdvisorCommandSelectAndPanCameraToRank3Church(1f, 1f),
                    });

                pageCommands.Add(new ContextualAdvisorCommand[]
                    {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Pledges1),
                        new ContextualAdvisorCommandHighlightItems(new string[]{"StructureOptionsPanel/PledgeMenu"}),
                    });

                pageCommands.Add(new ContextualAdvisorCommand[]
                    {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Pledges2),
                        new ContextualAdvisorCommandHighlightItems(new string[]{"StructureOptionsPanel/PledgeMenu"}),
                    });

                pageCommands.Add(new ContextualAdvisorCommand[]
                    {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Pledges3),
                        new ContextualAdvisorCommandHighlightItems(new string[]{"StructureOptionsPanel/PledgeMenu"}),
                    });

                pageCommands.Add(new ContextualAdvisorCommand[]
                    {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Pledges4),
                        new ContextualAdvisorCommandHighlightItems(new string[]{"StructureOptionsPanel/PledgeMenu"}),
                    });

                pageCommands.Add(new ContextualAdvisorCommand[]
                    {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Pledges5),
                        new ContextualAdvisorCommandHighlightItems(new string[]{"StructureOptionsPanel/PledgeMenu"}),
                    });

                // The final page points at the records button instead of the pledge menu.
                pageCommands.Add(new ContextualAdvisorCommand[]
                {
                    new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Pledges6),
                    new ContextualAdvisorCommandHighlightItems(new string[]{"RealmMenuPanel/RecordsButton"}),
                });

                return pageCommands;
            }
        }

        /// <summary>
        /// Ignores both arguments, so it fires on the first call while the key is unset, including
        /// the advisor's per-frame poll with a null action. The key is written before any page
        /// runs, so the advice is recorded as shown as soon as it starts.
        /// </summary>
        public override bool HandleGameAction(ClientGameAction gameAction, ClientRealmState realmState)
        {
            if (PlayerPrefs.HasKey("ShownAdvisorForPledges") == false)
            {
                PlayerPrefs.SetString("ShownAdvisorForPledges", "Yes");
                PlayerPrefs.Save();
                return Handled;
            }
            return NotHandled;
        }
    }
}
