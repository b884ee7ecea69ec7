/*
 * Advisor event about seasons, keyed on two actions: closing the seasons panel group or buying a
 * season. The first such action sets the ShownAdvisorForSeasons PlayerPrefs key, and every later
 * one returns false. PageCommands builds two pages, each a seasons text with the SeasonsWheel
 * highlighted.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class SeasonPanelClosedEvent : ClientContextualAdvisorEvent
    {
        public SeasonPanelClosedEvent()
            : base()
        {
        }

        public override List<ContextualAdvisorCommand[]> PageCommands
        {
            get
            {
                List<ContextualAdvisorCommand[]> pageCommands = new List<ContextualAdvisorCommand[]>();

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Seasons1),
                        new ContextualAdvisorCommandHighlightItems("SeasonsWheel") });

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Seasons2),
                        new ContextualAdvisorCommandHighlightItems("SeasonsWheel") });

                return pageCommands;
            }
        }

        public override bool HandleGameAction(ClientGameAction gameAction, ClientRealmState realmState)
        {
            ClientGameActionPanelClosed clientGameAction = gameAction as ClientGameActionPanelClosed;
            ClientGameActionSeasonBought clientGameActionSeasonBought = gameAction as ClientGameActionSeasonBought;

            if (clientGameAction != null || clientGameActionSeasonBought != null)
            {
                // A season purchase skips the panel check, so PanelType is read only when the
                // action really is a panel-closed action.
                if (clientGameActionSeasonBought != null || clientGameAction.PanelType == GamePanelType.SeasonsPanelGroupPanel)
                {
                    if (!PlayerPrefs.HasKey("ShownAdvisorForSeasons"))
                    {
                        PlayerPrefs.SetString("ShownAdvisorForSeasons", "Yes");
                        PlayerPrefs.Save();

                        // A purchase that comes first sets the key but returns false. After that,
                        // closing the seasons panel also returns false, because the key already
                        // exists.
                        return clientGameAction != null;
                    }
                }
            }

            return false;
        }
    }
}
