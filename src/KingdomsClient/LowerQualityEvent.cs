/*
 * Advisor event for lowering graphics quality. HandleGameAction returns true for any lower-quality
 * action while the realm has no active advisor; no PlayerPrefs key is kept, so it can trigger
 * every time. PageCommands gives two pages: a confirmation, then a page holding the lower-quality
 * command.
 */
using System.Collections.Generic;

namespace KingdomsClient
{
    public class LowerQualityEvent : ClientContextualAdvisorEvent
    {
        public LowerQualityEvent()
            : base()
        {
        }

        public override List<ContextualAdvisorCommand[]> PageCommands
        {
            get
            {
                List<ContextualAdvisorCommand[]> pageCommands = new List<ContextualAdvisorCommand[]>();

                pageCommands.Add(new ContextualAdvisorCommand[] { new ContextualAdvisorCommandShowConfirmLowerQuality() });

                pageCommands.Add(new ContextualAdvisorCommand[] { new ContextualAdvisorCommandLowerQuality() });

                return pageCommands;
            }
        }

        public override bool HandleGameAction(ClientGameAction gameAction, ClientRealmState realmState)
        {
            if (gameAction is ClientGameActionLowerQuality && !realmState.HasActiveAdvisor)
            {
                return true;
            }

            return false;
        }
    }
}
