/*
 * Defines the collect-all advice: two pages that explain rushed collection for farms or
 * woodcutters and highlight both rushed-collection buttons. It starts when the player selects an
 * idle, active farm or woodcutter cell while the preference key is still unset. The message text
 * follows the cell type selected at the time each page runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class CollectAllEvent : ClientContextualAdvisorEvent
    {
        public CollectAllEvent()
        {
        }

        public override List<ContextualAdvisorCommand[]> PageCommands
        {
            get
            {
                var pageCommands = new List<ContextualAdvisorCommand[]>();

                pageCommands.Add(new ContextualAdvisorCommand[]
                    {
                        new ContextualAdvisorCommandShowAdvisorForRushedCollections(LocalizedStringID.ContextualAdvisor_HarvestAll1, LocalizedStringID.ContextualAdvisor_FellAll1),
                        new ContextualAdvisorCommandHighlightItems(new string[]{"StructureOptionsPanel/RushedHarvest", "StructureOptionsPanel/RushedFell"}),
                    });

                pageCommands.Add(new ContextualAdvisorCommand[]
                    {
                        new ContextualAdvisorCommandShowAdvisorForRushedCollections(LocalizedStringID.ContextualAdvisor_HarvestAll2, LocalizedStringID.ContextualAdvisor_FellAll2),
                        new ContextualAdvisorCommandHighlightItems(new string[]{"StructureOptionsPanel/RushedHarvest", "StructureOptionsPanel/RushedFell"}),
                    });

                return pageCommands;
            }
        }

        /// <summary>
        /// Only select-cell actions count; the null action from the advisor's frame poll fails the
        /// cast and returns NotHandled. The cell must be active and not under construction,
        /// demolition or upgrade. The key is set on the first match, so the advice never fires
        /// again while the key is stored.
        /// </summary>
        public override bool HandleGameAction(ClientGameAction gameAction, ClientRealmState realmState)
        {
            ClientGameActionSelectCell selectCell = gameAction as ClientGameActionSelectCell;

            if (selectCell != null)
            {
                bool isUpgrade;
                if (selectCell.GridCell.IsBeingConstructed == false && selectCell.GridCell.IsBeingDemolished == false && selectCell.GridCell.IsBeingUpgraded(out isUpgrade) == false && selectCell.GridCell.Active)
                {
                    if (selectCell.GridCell.CellType == GridCellType.Farm || selectCell.GridCell.CellType == GridCellType.WoodCutter)
                    {
                        if (PlayerPrefs.HasKey("ShownAdvisorForCollectAllFarm") == false)
                        {
                            PlayerPrefs.SetString("ShownAdvisorForCollectAllFarm", "Yes");
                            PlayerPrefs.Save();
                            return Handled;
                        }
                    }    
                }    
            }
            return NotHandled;
        }
    }
}
