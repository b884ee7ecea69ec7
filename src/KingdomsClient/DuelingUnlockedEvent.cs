/*
 * Contextual advisor event about duels with six pages. Each page highlights the first flag of the
 * user info panel. It accepts a game action only when the celebration panel is closed and the
 * PlayerPrefs flag is not yet set. Accepting sets the flag, so the pages are offered once for as
 * long as that PlayerPrefs data is kept.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class DuelingUnlockedEvent : ClientContextualAdvisorEvent
    {
        public DuelingUnlockedEvent()
            : base()
        {
        }

        public override List<ContextualAdvisorCommand[]> PageCommands
        {
            get
            {
                // Built anew on each read. The six pages differ only in their advisor text, and
                // all of them highlight the same flag.
                List<ContextualAdvisorCommand[]> pageCommands = new List<ContextualAdvisorCommand[]>();

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Duels1),
                        new ContextualAdvisorCommandHighlightItems("UserInfoPanel/Flag0") });

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Duels2),
                        new ContextualAdvisorCommandHighlightItems("UserInfoPanel/Flag0") });

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Duels3),
                        new ContextualAdvisorCommandHighlightItems("UserInfoPanel/Flag0") });

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Duels4),
                        new ContextualAdvisorCommandHighlightItems("UserInfoPanel/Flag0") });

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Duels5),
                        new ContextualAdvisorCommandHighlightItems("UserInfoPanel/Flag0") });

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Duels6),
                        new ContextualAdvisorCommandHighlightItems("UserInfoPanel/Flag0") });

                return pageCommands;
            }
        }

        public override bool HandleGameAction(ClientGameAction gameAction, ClientRealmState realmState)
        {
            // Any other kind of action casts to null and is refused below.
            ClientGameActionPanelClosed clientGameAction = gameAction as ClientGameActionPanelClosed;

            // The panel type is tested before HasKey, so closing any other panel never reads
            // PlayerPrefs.
            if (clientGameAction != null && clientGameAction.PanelType == GamePanelType.CelebrationPanel &&
                !PlayerPrefs.HasKey("ShownAdvisorForDueling"))
            {
                // Only the key's presence is checked later, so the stored value doesn't matter.
                PlayerPrefs.SetString("ShownAdvisorForDueling", "Yes");
                // Saving at once keeps the flag even if the game quits right after this, so a
                // restart doesn't offer the duel pages again.
                PlayerPrefs.Save();

                return true;
            }

            return false;
        }
    }
}
