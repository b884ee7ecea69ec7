/*
 * Shows the battle result: both titles are localised up front, and ShowOutcome hides the players
 * info panel if one exists under the UI root, activates the Victory or Defeat child and shows the
 * panel.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class OutcomeBattlePanel : BattlePanel
    {
        public OutcomeBattlePanel(GameObject panelObject)
            : base(panelObject)
        {
            InitialiseLabel("VictoryTitle", LocalizedStringID.Battle_Victory);
            InitialiseLabel("DefeatTitle", LocalizedStringID.Battle_Defeat);
        }

        public void ShowOutcome(bool victory)
        {
            Transform panelsParent = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "PlayersInfoPanel");
            if(panelsParent != null)
            {
                panelsParent.gameObject.SetActive(false);
            }

            // A child with the matching name must exist under the panel.
            Transform child = TransformHelpers.FindIncludingInactive(GameObject.transform, victory ? "Victory" : "Defeat");
            NGUITools.SetActive(child.gameObject, true);

            Show(true);
        }
    }
}
