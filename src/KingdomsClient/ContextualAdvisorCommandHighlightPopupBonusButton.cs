/*
 * Highlights the construction popup's bonus button. Because RemoveHighlights returns false, the
 * advisor leaves that widget highlighted when this is the last highlight command run.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class ContextualAdvisorCommandHighlightPopupBonusButton : ContextualAdvisorCommandHighlightItems
    {
        public ContextualAdvisorCommandHighlightPopupBonusButton()
            : base(new string[]{"ConstructionPopupPanel/BonusButton"})
        {
        }

        public override bool RemoveHighlights { get { return false; } }
    }
}
