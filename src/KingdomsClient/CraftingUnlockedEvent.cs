/*
 * Contextual advisor event about crafting with four pages. Each page highlights the craft menu of
 * the structure options panel. The event accepts a game action only once: a cell selection on a
 * blacksmith that is not ruined and not being built, demolished or upgraded. A PlayerPrefs flag
 * records that it has fired.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class CraftingUnlockedEvent : ClientContextualAdvisorEvent
    {
        public CraftingUnlockedEvent()
            : base()
        {
        }

        public override List<ContextualAdvisorCommand[]> PageCommands
        {
            get
            {
                List<ContextualAdvisorCommand[]> pageCommands = new List<ContextualAdvisorCommand[]>();

                // Every page highlights the same item path, so only the advisor text changes from
                // page to page.
                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Crafting1),
                        new ContextualAdvisorCommandHighlightItems("StructureOptionsPanel/CraftMenu") });

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Crafting2),
                        new ContextualAdvisorCommandHighlightItems("StructureOptionsPanel/CraftMenu") });

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Crafting3),
                        new ContextualAdvisorCommandHighlightItems("StructureOptionsPanel/CraftMenu") });

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Crafting4),
                        new ContextualAdvisorCommandHighlightItems("StructureOptionsPanel/CraftMenu") });

                return pageCommands;
            }
        }

        public override bool HandleGameAction(ClientGameAction gameAction, ClientRealmState realmState)
        {
            ClientGameActionSelectCell clientGameAction = gameAction as ClientGameActionSelectCell;
            // This only receives IsBeingUpgraded's out value and is never read.
            bool                       bTemp;

            // The && chain stops at the first false test, so an action that is not a cell
            // selection never touches GridCell. The PlayerPrefs lookup comes last.
            if (clientGameAction != null && !clientGameAction.GridCell.IsRuined && !clientGameAction.GridCell.IsBeingConstructed &&
                !clientGameAction.GridCell.IsBeingDemolished && !clientGameAction.GridCell.IsBeingUpgraded(out bTemp) &&
                clientGameAction.GridCell.IsBlacksmith && !PlayerPrefs.HasKey("ShownAdvisorForCrafting"))
            {
                // Only the key's presence is tested, so the stored value itself doesn't matter.
                PlayerPrefs.SetString("ShownAdvisorForCrafting", "Yes");
                PlayerPrefs.Save();

                // The flag is saved before returning true, so later blacksmith selections, in this
                // run or later ones, are refused.
                return true;
            }

            return false;
        }
    }
}
