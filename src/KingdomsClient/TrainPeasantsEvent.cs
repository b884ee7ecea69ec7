/*
 * Defines a one-page advice that shows a message and highlights the train-workers menu. It starts
 * when the player selects a castle that meets the conditions below.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class TrainPeasantsEvent : ClientContextualAdvisorEvent
    {
        public TrainPeasantsEvent()
        {
        }

        public override List<ContextualAdvisorCommand[]> PageCommands
        {
            get
            {
                var pageCommands = new List<ContextualAdvisorCommand[]>();

                pageCommands.Add(new ContextualAdvisorCommand[]
                    {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_TrainPeasants1),
                        new ContextualAdvisorCommandHighlightItems(new string[]{"StructureOptionsPanel/TrainWorkersMenu"}),
                    });

                return pageCommands;
            }
        }

        /// <summary>
        /// Needs a select-cell action on a castle that is not being constructed, demolished or
        /// upgraded and has at least 10 workers assigned: 9 workers declines, 10 fires. The key
        /// written here is the one the advisor's constructor checks, so once it is set the event is
        /// no longer queued at startup.
        /// </summary>
        public override bool HandleGameAction(ClientGameAction gameAction, ClientRealmState realmState)
        {
            ClientGameActionSelectCell selectCell = gameAction as ClientGameActionSelectCell;

            if (selectCell != null)
            {
                bool isUpgrade;
                if (selectCell.GridCell.IsCastle && selectCell.GridCell.IsBeingConstructed == false && selectCell.GridCell.IsBeingDemolished == false && selectCell.GridCell.IsBeingUpgraded(out isUpgrade) == false && selectCell.GridCell.WorkersAssigned >= 10 && PlayerPrefs.HasKey("ShownAdvisorForTrainingPeasants") == false)
                {
                    PlayerPrefs.SetString("ShownAdvisorForTrainingPeasants", "Yes");
                    PlayerPrefs.Save();
                    return Handled;
                }
            }
            return NotHandled;
        }
    }
}
