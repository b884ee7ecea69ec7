using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Shown the first time its condition holds on this device. A "ShownAdvisorFor..." key in
    /// PlayerPrefs records that it has already appeared. The key is checked by existence only, so
    /// its stored value does not matter.
    /// </summary>
    public class TownWallBuiltEvent : ClientContextualAdvisorEvent
    {
        public TownWallBuiltEvent()
            : base()
        {
        }

        /// <summary>
        /// Each list entry is one advisor page. The commands in a page's array run together, and
        /// pages follow in list order. A new list is built on every read.
        /// </summary>
        public override List<ContextualAdvisorCommand[]> PageCommands
        {
            get
            {
                List<ContextualAdvisorCommand[]> pageCommands = new List<ContextualAdvisorCommand[]>();

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Walls1) });

                return pageCommands;
            }
        }

        /// <summary>
        /// Reacts to any game action at all: the first action seen after the key is absent triggers
        /// the tip. Deleting the key makes it show again.
        /// </summary>
        public override bool HandleGameAction(ClientGameAction gameAction, ClientRealmState realmState)
        {
            if (!PlayerPrefs.HasKey("ShownAdvisorForTownWall"))
            {
                // The flag is written before returning true. If the tip is then interrupted, it is
                // still counted as shown and will not come back.
                PlayerPrefs.SetString("ShownAdvisorForTownWall", "Yes");
                // Save flushes to disk at once, so a crash right after the tip does not bring it
                // back on the next launch.
                PlayerPrefs.Save();

                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Unlike the other events, this one is counted rather than flagged. It shows on the first two
    /// qualifying actions and stays silent from the third onward.
    /// </summary>
    public class BuildingFloodedEvent : ClientContextualAdvisorEvent
    {
        public BuildingFloodedEvent()
            : base()
        {
        }

        public override List<ContextualAdvisorCommand[]> PageCommands
        {
            get
            {
                List<ContextualAdvisorCommand[]> pageCommands = new List<ContextualAdvisorCommand[]>();

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Flooding1) });

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Flooding2) });

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_Flooding3) });

                return pageCommands;
            }
        }

        public override bool HandleGameAction(ClientGameAction gameAction, ClientRealmState realmState)
        {
            // A missing key reads as 0. So 0 and 1 pass the check and are bumped to 1 and 2; at 2
            // the check fails. The count is never reset here.
            int numTimesShown = PlayerPrefs.GetInt("ShownAdvisorForBuildingFlooded", 0);

            if (numTimesShown < 2) //Show twice, then don't show next time
            {
                PlayerPrefs.SetInt("ShownAdvisorForBuildingFlooded", numTimesShown + 1);
                PlayerPrefs.Save();

                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// The tip pages first show the construction popup with false, then again with true while
    /// highlighting the bonus button. The false/true argument's meaning lives in
    /// ContextualAdvisorCommandShowConstructionPopup.
    /// </summary>
    public class TownBuildingNeighbourBonusesEvent : ClientContextualAdvisorEvent
    {
        public TownBuildingNeighbourBonusesEvent()
            : base()
        {
        }

        public override List<ContextualAdvisorCommand[]> PageCommands
        {
            get
            {
                List<ContextualAdvisorCommand[]> pageCommands = new List<ContextualAdvisorCommand[]>();

                pageCommands.Add(new ContextualAdvisorCommand[] { new ContextualAdvisorCommandShowConstructionPopup(false),
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_NeighbourBonus1) });

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_NeighbourBonus2) });

                pageCommands.Add(new ContextualAdvisorCommand[] { new ContextualAdvisorCommandShowConstructionPopup(true),
                        new ContextualAdvisorCommandHighlightPopupBonusButton() });

                return pageCommands;
            }
        }

        /// <summary>
        /// Only a construction popup for a non-base town cell that is not a Workshop qualifies. Any
        /// other action leaves the flag untouched, so the tip stays pending.
        /// </summary>
        public override bool HandleGameAction(ClientGameAction gameAction, ClientRealmState realmState)
        {
            ClientGameActionConstructionPopup clientGameAction = gameAction as ClientGameActionConstructionPopup;

            if (clientGameAction != null && GridCellTypeInfo.IsNonBaseTown(clientGameAction.CellType) &&
                clientGameAction.CellType != GridCellType.Workshop &&
                !PlayerPrefs.HasKey("ShownAdvisorForNeighbourBonuses"))
            {
                PlayerPrefs.SetString("ShownAdvisorForNeighbourBonuses", "Yes");
                PlayerPrefs.Save();

                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// All four pages keep the same Track button highlighted while the advisor text changes.
    /// </summary>
    public class TrackingAvailabelEvent : ClientContextualAdvisorEvent
    {
        public TrackingAvailabelEvent()
            : base()
        {
        }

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
            // Needed only as the out argument of IsBeingUpgraded; its value is ignored.
            bool                       bTemp;

            // The cell must be idle (not being constructed, demolished or upgraded), active and
            // able to track prey. The realm must also have current hunting prey. Every check comes
            // before the flag check, so the flag is set only when the tip can really show.
            if (clientGameAction != null && !clientGameAction.GridCell.IsBeingConstructed &&
                !clientGameAction.GridCell.IsBeingDemolished && !clientGameAction.GridCell.IsBeingUpgraded(out bTemp) &&
                clientGameAction.GridCell.Active && clientGameAction.GridCell.CanTrackPrey && realmState.HuntingPrey != null &&
                !PlayerPrefs.HasKey("ShownAdvisorForTracking"))
            {
                PlayerPrefs.SetString("ShownAdvisorForTracking", "Yes");
                PlayerPrefs.Save();

                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Every page highlights the same "UserInfoPanel/Flag0" item.
    /// </summary>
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
            ClientGameActionPanelClosed clientGameAction = gameAction as ClientGameActionPanelClosed;

            // The trigger is the closing of the celebration panel, not the opening. The tip then
            // appears after that panel is gone.
            if (clientGameAction != null && clientGameAction.PanelType == GamePanelType.CelebrationPanel &&
                !PlayerPrefs.HasKey("ShownAdvisorForDueling"))
            {
                PlayerPrefs.SetString("ShownAdvisorForDueling", "Yes");
                PlayerPrefs.Save();

                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Listens for both a closed panel and a bought season. Only the panel close actually shows the
    /// tip.
    /// </summary>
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
            // The as-casts are null for any other action type, and at most one of the two is
            // non-null.
            ClientGameActionSeasonBought clientGameActionSeasonBought = gameAction as ClientGameActionSeasonBought;

            if (clientGameAction != null || clientGameActionSeasonBought != null)
            {
                // Order matters here. clientGameAction.PanelType is read only when the
                // season-bought cast failed, and by then the outer check guarantees
                // clientGameAction is not null.
                if (clientGameActionSeasonBought != null || clientGameAction.PanelType == GamePanelType.SeasonsPanelGroupPanel)
                {
                    if (!PlayerPrefs.HasKey("ShownAdvisorForSeasons"))
                    {
                        PlayerPrefs.SetString("ShownAdvisorForSeasons", "Yes");
                        PlayerPrefs.Save();

                        // A season purchase sets the flag but returns false. If the season is
                        // bought before the seasons panel closes, the tip is consumed and never
                        // shown.
                        return clientGameAction != null;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Fires when the castle is selected while no advisor is active. Both pages highlight the
    /// advisor icon and the advisors menu item.
    /// </summary>
    public class InitialAdvisorExpiredEvent : ClientContextualAdvisorEvent
    {
        public InitialAdvisorExpiredEvent()
            : base()
        {
        }

        public override List<ContextualAdvisorCommand[]> PageCommands
        {
            get
            {
                List<ContextualAdvisorCommand[]> pageCommands = new List<ContextualAdvisorCommand[]>();

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_HireAdvisor1),
                        new ContextualAdvisorCommandHighlightItems("UserInfoPanel/Advisors/Icon", "StructureOptionsPanel/AdvisorsMenu") });

                pageCommands.Add(new ContextualAdvisorCommand[] {
                        new ContextualAdvisorCommandShowAdvisor(LocalizedStringID.ContextualAdvisor_HireAdvisor2),
                        new ContextualAdvisorCommandHighlightItems("UserInfoPanel/Advisors/Icon", "StructureOptionsPanel/AdvisorsMenu") });

                return pageCommands;
            }
        }

        public override bool HandleGameAction(ClientGameAction gameAction, ClientRealmState realmState)
        {
            ClientGameActionSelectCell clientGameAction = gameAction as ClientGameActionSelectCell;
            bool                       bTemp;

            // HasActiveAdvisor is tested first, so the tip is not spent while an advisor is still
            // active.
            if (clientGameAction != null && !realmState.HasActiveAdvisor && !clientGameAction.GridCell.IsBeingConstructed &&
                !clientGameAction.GridCell.IsBeingDemolished && !clientGameAction.GridCell.IsBeingUpgraded(out bTemp) &&
                clientGameAction.GridCell.IsCastle && !PlayerPrefs.HasKey("ShownAdvisorForInitialAdvisorExpired"))
            {
                PlayerPrefs.SetString("ShownAdvisorForInitialAdvisorExpired", "Yes");
                PlayerPrefs.Save();

                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// The trigger is selecting an intact, idle blacksmith cell. Ruined or busy blacksmiths leave
    /// the tip pending.
    /// </summary>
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
            bool                       bTemp;

            if (clientGameAction != null && !clientGameAction.GridCell.IsRuined && !clientGameAction.GridCell.IsBeingConstructed &&
                !clientGameAction.GridCell.IsBeingDemolished && !clientGameAction.GridCell.IsBeingUpgraded(out bTemp) &&
                clientGameAction.GridCell.IsBlacksmith && !PlayerPrefs.HasKey("ShownAdvisorForCrafting"))
            {
                PlayerPrefs.SetString("ShownAdvisorForCrafting", "Yes");
                PlayerPrefs.Save();

                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Not a once-only tip: no PlayerPrefs key is used. It fires on every lower-quality action
    /// while no advisor is active. Page one asks for confirmation, and page two performs the
    /// lowering.
    /// </summary>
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
            // With an active advisor this returns false, and nothing here confirms or applies the
            // lowering.
            if (gameAction is ClientGameActionLowerQuality && !realmState.HasActiveAdvisor)
            {
                return true;
            }

            return false;
        }
    }
}
