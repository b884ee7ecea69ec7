/*
 * Explains tracking prey over four advisor pages, the first time the player selects a finished,
 * active cell that can track prey while the realm has prey to hunt. Each page highlights the Track
 * item of the structure options panel. A PlayerPrefs flag keeps the event from firing twice.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class TrackingAvailableEvent : ClientContextualAdvisorEvent
    {
        public TrackingAvailableEvent()
            : base()
        {
        }

        /// <summary>
        /// The list is built anew on each get. Every page repeats the same highlight, so the Track
        /// control stays marked while the advisor text changes.
        /// </summary>
        public override List<ContextualAdvisorCommand[]> PageCommands
        {
            get
            {
                List<ContextualAdvisorCommand[]> pageCommands = new List<ContextualAdvisorCommand[]>();

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Tracking1),
                        new ContextualAdvisorCommandHighlightItems("StructureOptionsPanel/Track") });

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Tracking2),
                        new ContextualAdvisorCommandHighlightItems("StructureOptionsPanel/Track") });

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Tracking3),
                        new ContextualAdvisorCommandHighlightItems("StructureOptionsPanel/Track") });

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Tracking4),
                        new ContextualAdvisorCommandHighlightItems("StructureOptionsPanel/Track") });

                return pageCommands;
            }
        }

        public override bool HandleGameAction(ClientGameAction gameAction, ClientRealmState realmState)
        {
            ClientGameActionSelectCell clientGameAction = gameAction as ClientGameActionSelectCell;
            // Receives the out value of IsBeingUpgraded, which nothing here reads.
            bool                       bTemp;

            // Every condition must hold. The action is a cell selection, and the cell is not being
            // built, demolished or upgraded. It is active and can track prey. The realm state has
            // prey to hunt, and the flag is not set.
            if (clientGameAction != null && !clientGameAction.GridCell.IsBeingConstructed &&
                !clientGameAction.GridCell.IsBeingDemolished && !clientGameAction.GridCell.IsBeingUpgraded(out bTemp) &&
                clientGameAction.GridCell.Active && clientGameAction.GridCell.CanTrackPrey && realmState.HuntingPrey != null &&
                !PlayerPrefs.HasKey("ShownAdvisorForTracking"))
            {
                // Once set and saved, the flag makes every later call return false.
                PlayerPrefs.SetString("ShownAdvisorForTracking", "Yes");
                PlayerPrefs.Save();

                return true;
            }

            return false;
        }
    }
}
