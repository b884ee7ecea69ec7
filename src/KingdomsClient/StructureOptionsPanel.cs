/*
 * Builds and runs the action menu for a selected structure cell. It asks PlayerActionEvaluator
 * which StructureCapability values are capable for the cell and fills a fixed pool of option
 * buttons with their labels, counts, costs and enabled state. A click then does one of three
 * things: opens a local menu panel, enters a cell-picking mode that highlights target cells, or
 * sends a semicolon-separated order to the server. The ID returned for each sent order is stored,
 * and PostRealmDeserialization compares incoming message IDs against it to decide whether to stay
 * in the picking mode or return to the main button list. The selected cell, the active capability
 * and the set of highlighted action cells are shared by nearly every method, so the active
 * capability is changed only through SetActiveCapabilityShowingCells. Some orders first show a
 * construction popup and are sent only when that popup is confirmed.
 */
namespace KingdomsClient
{
    using System;
    using System.Collections.Generic;
    using KingdomsRealm;
    using UnityEngine;

    /// <summary>
    /// Shows structure actions based on the selected cell state
    /// </summary>
    public class StructureOptionsPanel : SelectionOptionsPanel
    {
        /// <summary>
        /// Size of the button pool created in the constructor. Every loop over buttons stops at the
        /// pool size, so capabilities past the eighth in GetButtonCapabilities' list get no button.
        /// </summary>
        private const int MaxOptionsToShow = 8;

        /// <summary>
        /// The capability whose target cells are currently highlighted; None means the panel is
        /// showing its main button list. ShouldContinuePanelState, the icon methods and the cell
        /// click handler all read it to decide which order to send and which icons to draw.
        /// </summary>
        private StructureCapability m_activeCapability = StructureCapability.None;

        /// <summary>
        /// Static presentation data for each capability. Only the button type, the label and the
        /// optional popup confirm label are fixed here. GetCapabilityButtonDetails overwrites the
        /// count, lock flag, cost, seconds and sounds on these same shared instances at every
        /// lookup. Any capability that can be clicked or ordered needs an entry here, because
        /// OnButtonClicked and IssueServerStructureOrder read members of the lookup result
        /// directly. Several cancel capabilities share one Cancel type and label, and ModifyWalls
        /// shares its type and labels with BuildWall.
        /// </summary>
        private static readonly Dictionary<StructureCapability, StructureButtonDetails> CapabilityButtonDetails =
            new Dictionary<StructureCapability, StructureButtonDetails>
        {
            { StructureCapability.OutpostCargoMenu,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Cargo,
                    ButtonLabel = LocalizedStringID.Outpost_Action_Shipments
                }
            },
            { StructureCapability.OutpostLeaderboardMenu,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Leaderboard,
                    ButtonLabel = LocalizedStringID.Outpost_Action_Leaderboard
                }
            },
            { StructureCapability.AdvisorsMenu,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Advisors,
                    ButtonLabel = LocalizedStringID.Advisors_Title
                }
            },
            { StructureCapability.TrainWorkersMenu,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.TrainWorkers,
                    ButtonLabel = LocalizedStringID.TrainPeasants_Title
                }
            },
            { StructureCapability.ExchangeMenu,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Exchange,
                    ButtonLabel = LocalizedStringID.Structure_Action_Exchange
                }
            },
            { StructureCapability.CraftMenu,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.CraftingMenu,
                    ButtonLabel = LocalizedStringID.Crafting_Action_Craft
                }
            },
            { StructureCapability.CancelDemolish,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Cancel,
                    ButtonLabel = LocalizedStringID.Structure_Action_Cancel
                }
            },
            { StructureCapability.CancelAllHarvesting,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Cancel,
                    ButtonLabel = LocalizedStringID.Structure_Action_CancelAll
                }
            },
            { StructureCapability.CancelAllFelling,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Cancel,
                    ButtonLabel = LocalizedStringID.Structure_Action_CancelAll
                }
            },
            { StructureCapability.Clear,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Clear,
                    ButtonLabel = LocalizedStringID.Structure_Action_Clear
                }
            },
            { StructureCapability.Battle,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Battle,
                    ButtonLabel = LocalizedStringID.Structure_Action_Battle
                }
            },
            { StructureCapability.Complete,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Complete,
                    ButtonLabel = LocalizedStringID.Structure_Action_SpeedupConstruction
                }
            },
            { StructureCapability.Harvest,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Harvest,
                    ButtonLabel = LocalizedStringID.Structure_Action_HarvestFood
                }
            },
            { StructureCapability.RushedHarvest,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.RushedHarvest,
                    ButtonLabel = LocalizedStringID.Structure_Action_Rushed_Harvest
                }
            },
            { StructureCapability.Fell,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Fell,
                    ButtonLabel = LocalizedStringID.Structure_Action_HarvestWood
                }
            },
            { StructureCapability.RushedFell,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.RushedFelling,
                    ButtonLabel = LocalizedStringID.Structure_Action_Rushed_ChopDown
                }
            },
            { StructureCapability.Mine,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Mine,
                    ButtonLabel = LocalizedStringID.Structure_Action_HarvestStone
                }
            },
            { StructureCapability.Dig,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Dig,
                    ButtonLabel = LocalizedStringID.Structure_Action_Dig
                }
            },
            { StructureCapability.Prospect,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Prospect,
                    ButtonLabel = LocalizedStringID.Structure_Action_Prospect
                }
            },
            { StructureCapability.CancelProspecting,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Cancel,
                    ButtonLabel = LocalizedStringID.Structure_Action_Cancel
                }
            },
            { StructureCapability.BuySheep,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.BuySheep,
                    ButtonLabel = LocalizedStringID.Structure_Action_BuySheep
                }
            },
            { StructureCapability.CancelBuySheep,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Cancel,
                    ButtonLabel = LocalizedStringID.Structure_Action_Cancel
                }
            },
            { StructureCapability.BuyCattle,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.BuyCattle,
                    ButtonLabel = LocalizedStringID.Structure_Action_BuyCattle
                }
            },
            { StructureCapability.CancelBuyCattle,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Cancel,
                    ButtonLabel = LocalizedStringID.Structure_Action_Cancel
                }
            },
            { StructureCapability.ConnectPath,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Connect,
                    ButtonLabel = LocalizedStringID.Structure_Action_Extend
                }
            },
            { StructureCapability.Demolish,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Demolish,
                    ButtonLabel = LocalizedStringID.Structure_Action_Demolish
                }
            },
            { StructureCapability.CancelConstruction,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Cancel,
                    ButtonLabel = LocalizedStringID.Structure_Action_Cancel
                }
            },
            { StructureCapability.AssignMasterMenu,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Masters,
                    ButtonLabel = LocalizedStringID.Masters_Title
                }
            },
            { StructureCapability.UnassignMaster,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Masters,
                    ButtonLabel = LocalizedStringID.Masters_Action_Unassign
                }
            },
            { StructureCapability.PowersSetupMenu,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Power,
                    ButtonLabel = LocalizedStringID.Structure_Action_OrderSetup
                }
            },
            { StructureCapability.CustomiseUnitMenu,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.CustomiseUnit,
                    ButtonLabel = LocalizedStringID.UnitCustomise_Title
                }
            },
            { StructureCapability.ModifyWalls,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.BuildWall,
                    ButtonLabel = LocalizedStringID.Structure_Action_BuildWall,
                    PopupConfirmLabel = LocalizedStringID.Structure_Build
                }
            },
            { StructureCapability.DestroyWall,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.DestroyWall,
                    ButtonLabel = LocalizedStringID.Structure_Action_DestroyWall
                }
            },
            { StructureCapability.BuildWall,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.BuildWall,
                    ButtonLabel = LocalizedStringID.Structure_Action_BuildWall,
                    PopupConfirmLabel = LocalizedStringID.Structure_Build
                }
            },
            { StructureCapability.ShearSheep,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Shear,
                    ButtonLabel = LocalizedStringID.Structure_Action_Shear
                }
            },
            { StructureCapability.ButcherSheep,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Butcher,
                    ButtonLabel = LocalizedStringID.Structure_Action_Butcher
                }
            },
            { StructureCapability.TradeCattle,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Trade,
                    ButtonLabel = LocalizedStringID.Structure_Action_Trade
                }
            },
            { StructureCapability.SkinCattle,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Skin,
                    ButtonLabel = LocalizedStringID.Structure_Action_Skin
                }
            },
            { StructureCapability.FillDam,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.FillDam,
                    ButtonLabel = LocalizedStringID.Structure_Action_FillDam,
                    PopupConfirmLabel = LocalizedStringID.Structure_Build
                }
            },
            { StructureCapability.CancelFillDam,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Cancel,
                    ButtonLabel = LocalizedStringID.Structure_Action_Cancel
                }
            },
            { StructureCapability.CancelClear,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Cancel,
                    ButtonLabel = LocalizedStringID.Structure_Action_Cancel
                }
            },
            { StructureCapability.CancelUpgrade,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Cancel,
                    ButtonLabel = LocalizedStringID.Structure_Action_Cancel
                }
            },
            { StructureCapability.PledgeMenu,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.PledgingMenu,
                    ButtonLabel = LocalizedStringID.Structure_Action_Pledge
                }
            },
            { StructureCapability.UpgradeBuildingMenu,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Upgrade,
                    ButtonLabel = LocalizedStringID.Structure_Action_Upgrade
                }
            },
            { StructureCapability.Upgrade,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Upgrade,
                    ButtonLabel = LocalizedStringID.Structure_Action_Upgrade
                }
            },
            { StructureCapability.CancelCollect,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Cancel,
                    ButtonLabel = LocalizedStringID.Structure_Action_Cancel
                }
            },
            { StructureCapability.ExtractFish,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Fish,
                    ButtonLabel = LocalizedStringID.Structure_Action_Fishing
                }
            },
            { StructureCapability.ExtractTombTreasure,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.ExploreTomb,
                    ButtonLabel = LocalizedStringID.Structure_Action_Explore
                }
            },
            { StructureCapability.ExtractNaturalFood,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.CollectAllNaturalFood,
                    ButtonLabel = LocalizedStringID.Structure_Action_Hunt
                }
            },
            { StructureCapability.ExtractNaturalWood,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.CollectAllNaturalWood,
                    ButtonLabel = LocalizedStringID.Structure_Action_Gather
                }
            },
            { StructureCapability.ExtractNaturalStone,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.CollectAllNaturalStone,
                    ButtonLabel = LocalizedStringID.Structure_Action_Gather
                }
            },
            { StructureCapability.ExtractNaturalSilver,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.CollectAllNaturalSilver,
                    ButtonLabel = LocalizedStringID.Structure_Action_Collect
                }
            },
            { StructureCapability.CancelExtract,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Cancel,
                    ButtonLabel = LocalizedStringID.Structure_Action_Cancel
                }
            },
            { StructureCapability.CancelDigging,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Cancel,
                    ButtonLabel = LocalizedStringID.Structure_Action_Cancel
                }
            },
            { StructureCapability.AssignWorker,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.AddWorker,
                    ButtonLabel = LocalizedStringID.Structure_Action_Add_Worker
                }
            },
            { StructureCapability.ReplaceWorker,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.ReplaceWorker,
                    ButtonLabel = LocalizedStringID.ReplaceWorker_Action_Peasant
                }
            },
            { StructureCapability.AssignSkilledWorker,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.AddSkilledWorker,
                    ButtonLabel = LocalizedStringID.Structure_Action_Add_Skilled_Worker
                }
            },
            { StructureCapability.ReplaceSkilledWorker,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.ReplaceSkilledWorker,
                    ButtonLabel = LocalizedStringID.ReplaceWorker_Action_Craftsmen
                }
            },
            { StructureCapability.Track,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Track,
                    ButtonLabel = LocalizedStringID.Structure_Action_Track
                }
            },
            { StructureCapability.CancelTracking,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Cancel,
                    ButtonLabel = LocalizedStringID.Structure_Action_Cancel
                }
            },
            { StructureCapability.Hunt,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Hunt,
                    ButtonLabel = LocalizedStringID.Structure_Action_Hunt
                }
            },
            { StructureCapability.CancelHunting,
                new StructureButtonDetails
                {
                    ButtonType = SelectionOptionsButtonType.Cancel,
                    ButtonLabel = LocalizedStringID.Structure_Action_Cancel
                }
            },
                    };

        /// <summary>
        /// Icon used to mark target cells for each capability that can become active.
        /// SetActiveCapabilityShowingCells uses the dictionary indexer, so a capability made active
        /// must be listed here or the lookup throws KeyNotFoundException. ModifyWalls maps to
        /// WallBuild. ClearActionIcons and OnGridCellClicked treat WallBuild as the sign of wall
        /// mode, even though each wall cell actually shows either a build icon or a destroy icon.
        /// </summary>
        private static readonly Dictionary<StructureCapability, IconType> StructureCapabilityIcons =
            new Dictionary<StructureCapability, IconType>
        {
            { StructureCapability.Harvest, IconType.Harvesting },
            { StructureCapability.RushedHarvest, IconType.RushedHarvesting },
            { StructureCapability.Fell, IconType.Felling },
            { StructureCapability.RushedFell, IconType.RushedFelling },
            { StructureCapability.Mine, IconType.Mining },
            { StructureCapability.ModifyWalls, IconType.WallBuild },
            { StructureCapability.ConnectPath, IconType.ConnectPath },
            { StructureCapability.ShearSheep, IconType.Shearing },
            { StructureCapability.ButcherSheep, IconType.Butchering },
            { StructureCapability.SkinCattle, IconType.Skinning },
            { StructureCapability.TradeCattle, IconType.Trading },
            { StructureCapability.Track, IconType.Tracking },
        };

        /// <summary>
        /// Creates the button pool once, as eight clones of the options button template under the
        /// panel's grid. Each clone is wired to the normal and disabled click handlers, and later
        /// shows are handled by turning pooled buttons on and off. The grid cell width is the
        /// template widget's width, plus extra spacing on small screens. For example, a 100-wide
        /// template with 20 extra spacing gives 120-wide cells.
        /// </summary>
        public StructureOptionsPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.StructureOptionsPanel)
        {
            // The child with this name holds the grid component and becomes the parent of every
            // pooled button.
            var panel = this.Transform.FindIncludingInactive("StructureOptionsPanel");

            this.m_buttonGrid = panel.GetComponent<UIGridExtended>();
            var cellWidth = this.m_optionsButton.GetComponent<UIWidget>().width;
            if (Client.IsSmallScreen)
            {
                cellWidth += Client.DisplaySettings.SmallScreenSettings.AdditionalOptionsMenusButtonSpacing;
            }

            this.m_buttonGrid.cellWidth = cellWidth;

            // The list is cleared before filling so the pool holds exactly MaxOptionsToShow
            // entries and no leftover buttons.
            this.m_optionsButtons.Clear();
            for (var index = 0; index < MaxOptionsToShow; ++index)
            {
                var newChild = NGUITools.AddChild(panel.gameObject, this.m_optionsButton);
                // The index name is only a placeholder; InitialiseButton renames each button to
                // its capability when the button is shown.
                newChild.name = $"{index}";
                var optionsButton = new SelectedCellOptionsButton(this, newChild, SelectionOptionsButtonType.Generic);
                // Buttons start hidden; SetupButtons turns on only the ones that have a capability
                // to show.
                optionsButton.Active = false;
                optionsButton.GameObject.GetComponent<UIButtonClick>().OnClicked = this.OnButtonClicked;
                // The disabled-click handler lets a greyed button still explain why its action is
                // blocked.
                optionsButton.GameObject.GetComponent<UIButtonClick>().OnClickedDisabled = this.OnButtonClickedDisabled;
                this.m_optionsButtons.Add(optionsButton);
            }

            // Lays out the new children in the grid using the cell width set above.
            this.m_buttonGrid.Reposition();
        }

        /// <summary>
        /// Asks the evaluator with StructureCapability.None, so the answer covers the cell as a
        /// whole rather than one specific action.
        /// </summary>
        public override bool CanHandle(GridCell cell)
        {
            return PlayerActionEvaluator.EvaluateStructureAction(this.ClientRealmState, cell, StructureCapability.None).Capable;
        }

        /// <summary>
        /// Runs with the ID of the realm message that was just applied. It restores a hidden panel,
        /// resolves any pending order response, and always finishes by rebuilding the buttons from
        /// the updated realm.
        /// </summary>
        public override void PostRealmDeserialization(int messageID)
        {
            // HiddenUntilAckID is set only by BeginWaitingForServerUpdate for Demolish orders.
            // This branch shows the first child again once that message has arrived.
            if (this.HiddenUntilAckID == messageID)
            {
                this.HiddenUntilAckID = NotWaitingAck;
                NGUITools.SetActive(this.Transform.GetChild(0).gameObject, true);
            }

            // The first check stops a message whose ID equals the NotWaitingAck marker from
            // counting as the response to an order.
            bool waitingResponseSuccess = this.m_waitingAckID != NotWaitingAck && this.m_waitingAckID == messageID;
            if (waitingResponseSuccess)
            {
                // Passing true here makes ConnectPath and ModifyWalls always return to the main
                // state after their order is acknowledged. Other modes continue while targets
                // remain and the action can still be performed.
                if (this.ShouldContinuePanelState(this.ClientRealmState.SelectedCell, true))
                {
                    // The modes are reapplied to refresh the target cells, because the
                    // acknowledged order may have used up one of them.
                    this.SetActiveCapabilityShowingCells(this.m_activeCapability);
                }
                else
                {
                    this.ReturnToMainState();
                }

                // Cleared so that later messages are not treated as this order's response.
                this.m_waitingAckID = NotWaitingAck;
            }
            else if (this.IsShowingActionIcons)
            {
                // Other realm updates during a picking mode also refresh the highlighted cells and
                // icons, so they follow the new state.
                this.SetActiveCapabilityShowingCells(this.m_activeCapability);
            }

            // The rebuild runs on every update, so labels, counts, costs and enabled states always
            // reflect the latest realm.
            this.SetupButtons();
        }

        /// <summary>
        /// Returns true only when the clicked cell is one of the highlighted targets and the order
        /// was not stopped by the wall check. Returns false for a click on the selected cell
        /// itself, a blocked wall target, or any cell outside the target set. It also decides
        /// whether the picking mode survives the click.
        /// </summary>
        public override bool OnGridCellClicked(ClientGridCell cell, GameObject button)
        {
            // don't allow selection of the cell stay still selected
            if (cell == this.m_selectedCell)
            {
                return false;
            }

            // Stays false for clicks off the highlighted cells, so those clicks fall through to
            // ReturnToMainState below.
            bool dismissTouchChange = false;
            // Stored even for invalid clicks. ReturnToMainState clears it again whenever the click
            // does not continue the mode.
            this.m_secondaryCell = cell;

            bool validOrder = this.m_activeActionCells.Contains(cell);
            if (validOrder)
            {
                // In wall mode, this turns ModifyWalls into BuildWall or DestroyWall for this
                // specific cell. Other capabilities pass through unchanged.
                var refinedCapability = this.RefinedActiveCapability(this.m_activeCapability, cell);

                if (this.m_actionCellsIconType == IconType.WallBuild)
                {
                    var preOrderEvaluation =
                        PlayerActionEvaluator.EvaluateStructureAction(this.ClientRealmState, this.m_selectedCell, refinedCapability);

                    // Wall actions have a special overlay (replacing a wall with a wall overlay)
                    // they show all action cells, regardless of if a wall can be built from it...
                    // opposed to other structures which only show build cells when they have resources to do so
                    if (!preOrderEvaluation.CanPerform)
                    {
                        // Shows the reason next to the clicked button and returns before any state
                        // changes, so the wall mode stays exactly as it was.
                        this.ShowPlayerActionEvaluatorBlocker(button, preOrderEvaluation, false);
                        return false;
                    }
                }

                // This may send the order at once, or it may first open the construction popup.
                // IssueServerStructureOrder decides which, based on the capability's cost.
                this.IssueServerStructureOrder(refinedCapability, this.m_selectedCell, this.m_secondaryCell);

                // we can continue to build until either we run out of action cells
                // or if the secondary selection popup is visible
                int activeActionCount = this.m_selectedCell.Structure.GetCellActiveCapabilityActions().Count + 1; // plus one additional action (sim not finshed)
                // Track allows one action at a time whatever the cell's limit is. For example,
                // with a limit of 3 and one action already running, the count is 1 + 1 = 2, which
                // is below 3, so more can be queued. With two actions running, 3 >= 3 ends the
                // mode.
                var activeActionLimit = refinedCapability == StructureCapability.Track ? 1 : this.m_selectedCell.ActiveActionsLimit;
                bool atFullActionCapacity = activeActionCount >= activeActionLimit;

                // Needs at least two highlighted cells: the one just used and at least one more.
                // With a single target left, the mode ends after this order.
                bool canStillQueueMoreActions = this.m_activeActionCells.Count > 1 && !atFullActionCapacity;
                // A visible construction popup also keeps the mode alive, so the pending
                // confirmation stays tied to it. Both paths still require ShouldContinuePanelState
                // to accept the stored cell.
                dismissTouchChange = (canStillQueueMoreActions || this.GamePanelManager.ConstructionPopupPanel.IsVisible) && this.ShouldContinuePanelState(this.m_selectedCell);
            }

            if (dismissTouchChange)
            {
                // While the popup is open, the icons stay hidden, because
                // IssueServerStructureOrder removed them so they would not cover the popup.
                if (!this.GamePanelManager.ConstructionPopupPanel.IsVisible)
                {
                    // allow building more within options panel...
                    // as long as we can stay in this mode and there are remaining cells to act on
                    this.SetActiveCapabilityShowingCells(this.m_activeCapability);
                }
            }
            else
            {
                // Ends the mode: clears the secondary cell, removes the icons, hides the popup and
                // rebuilds the main buttons.
                this.ReturnToMainState();
            }

            // The next finger-up is dismissed only while the action mode continues.
            this.ClientRealmState.DismissNextFingerUp = dismissTouchChange;
            // The return value reports whether the click hit a target cell, whichever way the mode
            // went afterwards.
            return validOrder;
        }

        /// <summary>
        /// Update handler called when the panel is the leaf
        /// in the visible panel stack.
        /// </summary>
        public override void PanelFrameStepUpdate(float deltaTime)
        {
            // Refreshes the wall icons every frame so their build and destroy enabled states
            // follow the evaluator. Outside wall mode the call does nothing.
            this.UpdateWallActionIcons();
        }

        /// <summary>
        /// Sometimes we dont continue in this panel to avoid obscuring our own game flow
        /// any other panels that are shown due to performing capability activities
        /// must be closed if the activity cannot be done anymore
        /// </summary>
        public override void CloseInvalidCapabilityMenuPanels(KingdomsRealm.GridCell selectedCell)
        {
            // Casts each integer from 0 to 62 to a capability and tests it against the given cell.
            // Any capability that is no longer capable, or can no longer be performed, has its
            // menu panel closed. Values with no menu panel fall through CloseCapabilityMenuPanel's
            // switch without effect.
            for (int capability = 0; capability <= 62; ++capability)
            {
                var evaluation = PlayerActionEvaluator.EvaluateStructureAction(this.ClientRealmState, selectedCell, (StructureCapability)capability);
                if (!evaluation.Capable || !evaluation.CanPerform)
                {
                    // we don't have any resources/money
                    // or we rushed away and the parent panel no longer shows the relevant capability
                    this.CloseCapabilityMenuPanel((StructureCapability)capability);
                }
            }
        }

        /// <summary>
        /// Initialises the panel based on the specified cell to show
        /// the actions its structure can perform.
        /// </summary>
        public override void SetupAndShow(ClientGridCell selectedCell)
        {
            // This check runs before m_selectedCell is replaced, so it compares the previously
            // stored cell with the new one. Only reselecting the same cell can keep a picking
            // mode.
            bool continuePanelState = this.ShouldContinuePanelState(selectedCell);
            if (continuePanelState)
            {
                this.SetActiveCapabilityShowingCells(this.m_activeCapability);
            }
            else
            {
                this.ReturnToMainState();
            }

            // The panel is shown before the new cell and its flags are stored.
            base.Show();

            // Changing cells drops the pending order ID, so a response to the old cell's order is
            // not applied to the new selection.
            if (this.m_selectedCell != selectedCell)
            {
                this.m_waitingAckID = NotWaitingAck;
            }

            this.m_selectedCell = selectedCell;
            // These cell flags are copied onto the panel from the selection just made.
            this.CellType = this.m_selectedCell.CellType;
            this.HasWater = this.m_selectedCell.HasWater;
            this.IsConnected = this.m_selectedCell.HasConnectedPathNeighbours;
            this.IsBreakableIce = this.m_selectedCell.IsBreakableIce;

            // When not continuing, ReturnToMainState has already built buttons for the previously
            // stored cell. This second call rebuilds them for the cell just stored. In the
            // continuing case the buttons stay hidden by the picking mode.
            if (!continuePanelState)
            {
                this.SetupButtons();
            }
        }

        /// <summary>
        /// Removes the marker from every highlighted cell, then empties the list so the next
        /// ShowActionCells starts from nothing.
        /// </summary>
        protected override void ClearActionIcons()
        {
            foreach (ClientGridCell cell in this.m_activeActionCells)
            {
                // In wall mode a cell may carry either a build icon or a destroy icon, so removal
                // of both is requested for every cell.
                if (this.m_actionCellsIconType == IconType.WallBuild)
                {
                    this.GamePanelManager.UIManager.TryRemoveGridCellIcon(cell, IconTypeInfo.GetIconSpriteName(IconType.WallBuild));
                    this.GamePanelManager.UIManager.TryRemoveGridCellIcon(cell, IconTypeInfo.GetIconSpriteName(IconType.WallDestroy));
                }
                else
                {
                    this.GamePanelManager.UIManager.TryRemoveGridCellIcon(cell, IconTypeInfo.GetIconSpriteName(this.m_actionCellsIconType));
                }
            }

            this.m_activeActionCells.Clear();
        }

        protected override void ShowActionIcons()
        {
            // Draws one marker per highlighted cell, using the icon type chosen when the mode was
            // entered.
            foreach (GridCell cell in this.m_activeActionCells)
            {
                // Display arrow icon for a tile traversal based activity (path extension)
                if (this.m_actionCellsIconType == IconType.ConnectPath)
                {
                    // Path extension draws an arrow from the selected cell toward the target
                    // instead of a cell icon.
                    this.ClientRealmState.ShowArrowIcon(this.m_selectedCell, cell, IconTypeInfo.GetIconSpriteName(this.m_actionCellsIconType));
                }
                else
                {
                    var hasWall = this.m_selectedCell.HasTownWall(cell);

                    // In wall mode a target that already has a town wall shows the destroy icon
                    // and an empty one shows the build icon. Other modes use the mode's own icon.
                    var icon = m_activeCapability == StructureCapability.ModifyWalls
                        ? (hasWall ? IconType.WallDestroy : IconType.WallBuild)
                        : this.m_actionCellsIconType;
                    var cellActionIcon = this.GamePanelManager.UIManager.ShowCellActionIcon((ClientGridCell)cell, icon);
                    bool enabled = true;
                    // Only build icons in wall mode are checked; destroy icons and all other modes
                    // start enabled. BuildWall is evaluated for the selected cell, not the target,
                    // so every build icon gets the same result.
                    if (this.m_activeCapability == StructureCapability.ModifyWalls && !hasWall)
                    {
                        enabled = PlayerActionEvaluator.EvaluateStructureAction(this.ClientRealmState, this.m_selectedCell, StructureCapability.BuildWall).CanPerform;
                    }

                    cellActionIcon.ShowEnabled(enabled);
                }
            }
        }

        /// <summary>
        /// Closes the menu panel associated with the given capability if it is visible
        /// due to active actions.
        /// </summary>
        private void CloseCapabilityMenuPanel(StructureCapability capability)
        {
            // Maps a menu capability to its panel and hides that panel only if it is the active
            // non-overlay panel, so a different panel that happens to be open is left alone.
            // Capabilities not listed here do nothing.
            switch (capability)
            {
                case StructureCapability.Demolish:
                    if (this.ClientRealmState.UIManager.GamePanelManager.ActiveNonOverlayPanelType == GamePanelType.DemolishPanel)
                    {
                        this.ClientRealmState.UIManager.GamePanelManager.HidePanel(GamePanelType.DemolishPanel);
                    }

                    break;

                case StructureCapability.TrainWorkersMenu:
                    if (this.ClientRealmState.UIManager.GamePanelManager.ActiveNonOverlayPanelType == GamePanelType.TrainWorkersPanel)
                    {
                        this.ClientRealmState.UIManager.GamePanelManager.HidePanel(GamePanelType.TrainWorkersPanel);
                    }

                    break;

                case StructureCapability.ExchangeMenu:
                    if (this.ClientRealmState.UIManager.GamePanelManager.ActiveNonOverlayPanelType == GamePanelType.MarketExchangePanel)
                    {
                        this.ClientRealmState.UIManager.GamePanelManager.HidePanel(GamePanelType.MarketExchangePanel);
                    }

                    break;

                case StructureCapability.CraftMenu:
                // Both crafting capabilities share the crafting menu panel.
                case StructureCapability.UnitCraftMenu:
                    if (this.ClientRealmState.UIManager.GamePanelManager.ActiveNonOverlayPanelType == GamePanelType.CraftingMenuPanel)
                    {
                        this.ClientRealmState.UIManager.GamePanelManager.HidePanel(GamePanelType.CraftingMenuPanel);
                    }

                    break;

                case StructureCapability.PledgeMenu:
                    if (this.ClientRealmState.UIManager.GamePanelManager.ActiveNonOverlayPanelType == GamePanelType.ChurchPledgePanel)
                    {
                        this.ClientRealmState.UIManager.GamePanelManager.HidePanel(GamePanelType.ChurchPledgePanel);
                    }

                    break;

                case StructureCapability.AssignMasterMenu:
                    if (this.ClientRealmState.UIManager.GamePanelManager.ActiveNonOverlayPanelType == GamePanelType.MastersAssignmentPanel)
                    {
                        this.ClientRealmState.UIManager.GamePanelManager.HidePanel(GamePanelType.MastersAssignmentPanel);
                    }

                    break;

                case StructureCapability.UpgradeBuildingMenu:
                    if (this.ClientRealmState.UIManager.GamePanelManager.ActiveNonOverlayPanelType == GamePanelType.UpgradeBuildingPanel)
                    {
                        this.ClientRealmState.UIManager.GamePanelManager.HidePanel(GamePanelType.UpgradeBuildingPanel);
                    }

                    break;
            }
        }

        private void UpdateWallActionIcons()
        {
            // The body runs only while ModifyWalls is the active capability.
            if (this.m_activeCapability == StructureCapability.ModifyWalls)
            {
                // This logic is in place to allow you to enable/disable the build/destroy options per cell.
                // The entire point of having a large wall structure is that you are only able to place/destroy individual wall segments at the edges of that structure's territory.
                // Treating these operations (build/destroy) as structure level actions would result in being able to destroy the entire area covered by that structure rather than the smaller and restrictive area.
                foreach (GridCell nBCell in this.m_selectedCell.NeighboursIncludingHardLocked)
                {
                    // Looks up both icon kinds for each neighbour. A cell with neither icon is
                    // skipped, and a build icon takes precedence if both were present.
                    var buildIcon = this.m_uiManager.GetCellActionIcon(nBCell, IconTypeInfo.GetIconSpriteName(IconType.WallBuild));
                    var destroyIcon = this.m_uiManager.GetCellActionIcon(nBCell, IconTypeInfo.GetIconSpriteName(IconType.WallDestroy));
                    if (buildIcon != null)
                    {
                        // The result depends only on the selected cell, so every neighbour's build
                        // icon gets the same enabled state, recomputed for each neighbour.
                        var canBuildWall = PlayerActionEvaluator.EvaluateStructureAction(this.ClientRealmState, this.m_selectedCell, StructureCapability.BuildWall).CanPerform;
                        buildIcon.ShowEnabled(canBuildWall);
                    }
                    else if (destroyIcon != null)
                    {
                        var canDestroyWall = PlayerActionEvaluator.EvaluateStructureAction(this.ClientRealmState, this.m_selectedCell, StructureCapability.DestroyWall).CanPerform;
                        destroyIcon.ShowEnabled(canDestroyWall);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the panel to the main button list. PanelState is set to Main before SetupButtons
        /// runs, because InitialiseButton only activates buttons in the Main state; in the reverse
        /// order every button would stay hidden.
        /// </summary>
        private void ReturnToMainState()
        {
            this.m_secondaryCell = null;

            this.PanelState = KingdomsClient.PanelState.Main;

            this.SetActiveCapabilityShowingCells(StructureCapability.None);
            this.GamePanelManager.ConstructionPopupPanel.Hide();
            this.SetupButtons();
        }

        /// <summary>
        /// Decides whether a picking mode may go on. It needs a stored cell with a structure, and
        /// it refuses wall and path modes when called for an order response. It also needs
        /// remaining targets for the active capability, a visible panel, and a stored cell equal to
        /// the one passed in. Finally, either the construction popup must be open, or the active
        /// capability must be set and still performable.
        /// </summary>
        private bool ShouldContinuePanelState(KingdomsRealm.GridCell currentSelectedCell, bool forOrderResponse = false)
        {
            if (this.m_selectedCell == null || this.m_selectedCell.Structure == null)
            {
                return false;
            }

            if ((m_activeCapability == StructureCapability.ConnectPath || m_activeCapability == StructureCapability.ModifyWalls) && forOrderResponse)
            {
                // they never can continue since its has its own actions panel state
                return false;
            }

            // If the structure has no target cells left for the active capability, the mode ends.
            bool capabilityActionsExist = this.m_selectedCell.Structure.CapabilityActionCells(this.m_activeCapability).Count > 0;
            // For example, in Harvest mode with two fields left, a visible panel, the same cell
            // selected and harvesting still performable, this returns true. If harvesting can no
            // longer be performed and no popup is open, it returns false.
            return capabilityActionsExist
                && this.IsVisible
                && this.m_selectedCell == currentSelectedCell
                && (this.GamePanelManager.ConstructionPopupPanel.IsVisible
                    || (this.m_activeCapability != StructureCapability.None
                        && PlayerActionEvaluator.EvaluateStructureAction(this.ClientRealmState, this.m_selectedCell, this.m_activeCapability).CanPerform));
        }

        /// <summary>
        /// Update the enabled state of all structure buttons based on the current state.
        /// </summary>
        private void UpdateButtonStates()
        {
            // Pairs each pooled button with the capability at the same index of a freshly computed
            // list. Only the enabled state is updated; labels and icons are left as SetupButtons
            // set them.
            List<StructureCapability> buttonCapabilities = this.GetButtonCapabilities();
            for (var index = 0; index < this.m_optionsButtons.Count; ++index)
            {
                var showButton = index < buttonCapabilities.Count;
                if (showButton)
                {
                    var buttonCapability = buttonCapabilities[index];
                    var canPerform = PlayerActionEvaluator.EvaluateStructureAction(this.ClientRealmState, this.m_selectedCell, buttonCapability).CanPerform;
                    // A button switched off through the UIManager stays disabled even when the
                    // action itself is allowed.
                    var enabled = canPerform && !this.ClientRealmState.UIManager.IsButtonDisabled(this.m_optionsButtons[index].UIButton.gameObject);
                    if (!canPerform)
                    {
                        // An action that can no longer be performed also closes any menu panel it
                        // opened.
                        this.CloseCapabilityMenuPanel(buttonCapability);
                    }

                    this.m_optionsButtons[index].Enabled = enabled;
                }
                else
                {
                    // Pool entries beyond the list length are hidden.
                    this.m_optionsButtons[index].Active = false;
                }
            }
        }

        /// <summary>
        /// Initialises the selected cell buttons.
        /// </summary>
        private void SetupButtons()
        {
            // ensure that even if the panel hasnt been hidden, the buttons are updated
            // from their set up and pooled option to allow new buttons and re-orders
            List<StructureCapability> buttonCapabilities = this.GetButtonCapabilities();

            // show the given setups
            for (var index = 0; index < this.m_optionsButtons.Count; ++index)
            {
                // Entries beyond the capability list are turned off, so a shorter list after an
                // update leaves no stale buttons visible.
                var showButton = index < buttonCapabilities.Count;
                if (showButton)
                {
                    this.InitialiseButton(this.m_optionsButtons[index], buttonCapabilities[index]);
                }
                else
                {
                    this.m_optionsButtons[index].Active = false;
                }
            }

            // The grid is laid out again because the set of active buttons, and so their
            // positions, may have changed.
            this.m_buttonGrid.Reposition();

            this.SetDarkBackground();
        }

        /// <summary>
        /// Gets the list of capabilities to show buttons for.
        /// </summary>
        private List<StructureCapability> GetButtonCapabilities()
        {
            // Collects capabilities in rising enum order from 0 to 62 that are meant to show a
            // button and that the evaluator reports as capable for the selected cell. The order
            // decides the button order. For example, with ten such capabilities, only the first
            // eight by value get a button.
            List<StructureCapability> buttonCapabilities = new List<StructureCapability>();
            for (int capability = 0; capability <= 62; ++capability)
            {
                if (this.ShowButtonForCapability((StructureCapability)capability)
                    && PlayerActionEvaluator.EvaluateStructureAction(this.ClientRealmState, this.m_selectedCell, (StructureCapability)capability).Capable)
                {
                    buttonCapabilities.Add((StructureCapability)capability);
                }
            }

            return buttonCapabilities;
        }

        private bool ShowButtonForCapability(StructureCapability capability)
        {
            return capability != StructureCapability.Upgrade // autogenerated actions by server upon upgrade order
                   && capability != StructureCapability.BuildWall // shown via build wall icons
                   && capability != StructureCapability.DestroyWall // shown via destroy wall icons
                   && capability != StructureCapability.UnitCraftMenu; // duplicate capability for unit crafting action only shown via animal hut
        }

        /// <summary>
        /// Initialise the state of a structure options button.
        /// </summary>
        private void InitialiseButton(SelectedCellOptionsButton button, StructureCapability capability)
        {
            // Pooled buttons are reused, so any color tween left on the button or its children is
            // destroyed first and cannot tint the new action.
            this.RemoveColorTweensRecursive(button.GameObject);

            // Starts disabled; the button is enabled only after its details are found and the
            // checks below pass.
            button.Enabled = false;
            button.Capability = (int)capability;

            var actionEvaluation = PlayerActionEvaluator.EvaluateStructureAction(this.ClientRealmState, this.m_selectedCell, capability);
            // In any picking mode every button stays inactive, whatever the evaluator says.
            button.Active = actionEvaluation.Capable && this.PanelState == PanelState.Main;

            if (button.Active)
            {
                var capabilityDetails = this.GetCapabilityButtonDetails(this.ClientRealmState, capability);
                if (capabilityDetails != null)
                {
                    button.GameObject.name = capability.ToString();

                    var labelID = capabilityDetails.ButtonLabel;
                    // Only the Clear label can be swapped, and only for breakable ice outside a
                    // fishing hut.
                    if (labelID == LocalizedStringID.Structure_Action_Clear)
                    {
                        // Hack to show Break Ice instead of Clear action for breakable ice on non-fishing huts.
                        if (this.m_selectedCell.IsBreakableIce && !this.Cell.IsFishingHut)
                        {
                            labelID = LocalizedStringID.Structure_Action_BreakIce;
                        }
                    }

                    button.Name = this.LanguageManager.GetLocalizedString(labelID);
                    // Capabilities without a cost show a gold cost of 0.
                    button.GoldCost = capabilityDetails.ActionCost != null ? capabilityDetails.ActionCost.Gold : 0;
                    button.ButtonType = capabilityDetails.ButtonType;
                    button.Count = capabilityDetails.ButtonCount;
                    button.Locked = capabilityDetails.Locked;
                    // Both the UIManager switch and the evaluator's CanPerform must allow the
                    // action before the button is enabled.
                    button.Enabled = !this.ClientRealmState.UIManager.IsButtonDisabled(button.UIButton.gameObject) && actionEvaluation.CanPerform;
                }
            }
        }

        private void RemoveColorTweensRecursive(GameObject uiGameObject)
        {
            // Walks the whole hierarchy depth-first, removing the tween from each object that has
            // one.
            TweenColor colorTween = uiGameObject.GetComponent<TweenColor>();
            if (colorTween != null)
            {
                UnityEngine.Object.Destroy(colorTween);
            }

            for (int childIdx = 0; childIdx < uiGameObject.transform.childCount; ++childIdx)
            {
                this.RemoveColorTweensRecursive(uiGameObject.transform.GetChild(childIdx).gameObject);
            }
        }

        /// <summary>
        /// Callback from the demolish panel 'No' button.
        /// </summary>
        private void OnDemolishCancelled(GameObject button)
        {
            // nothing to do
        }

        /// <summary>
        /// Callback from the demolish panel 'Yes' confirm button.
        /// </summary>
        private void OnDemolishConfirmed(GameObject button)
        {
            // If the advisor is still showing the demolish panel, its because we are only
            // now hiding the panel. It is unsafe to rely on the contextual advisor's knowledge of
            // the state of this panel, so hide the advisor now to force it to close
            if (this.ClientRealmState.ContextualAdvisor != null)
            {
                this.ClientRealmState.ContextualAdvisor.TerminateAdvice();
            }

            // The demolish order targets m_lastSelectedCell rather than m_selectedCell, and it is
            // the one order in BeginWaitingForServerUpdate that hides the panel.
            this.IssueServerStructureOrder(StructureCapability.Demolish, this.m_lastSelectedCell);
        }

        /// <summary>
        /// Callback when a clickable structure details button is clicked.
        /// </summary>
        private void OnButtonClicked(GameObject button)
        {
            // Resolves the clicked button to its capability and rechecks it. It takes any forced
            // pickups, plays the button sound, and then either opens a local menu, enters a
            // picking mode or sends the order.
            SelectedCellOptionsButton optionsButton = this.FindOptionsButton(button);
            if (optionsButton != null)
            {
                var capability = (StructureCapability)optionsButton.Capability;

                var evaluation = PlayerActionEvaluator.EvaluateStructureAction(this.ClientRealmState, this.m_selectedCell, capability);
                // The evaluator is asked again because the realm may have changed since the button
                // was enabled; a refusal is silent.
                if (!evaluation.CanPerform)
                {
                    return;
                }

                // When the evaluation asks for pickups, the action goes ahead only if taking them
                // succeeds.
                if (evaluation.ForcePickup != null && !this.ClientRealmState.TryTakePickups(evaluation.ForcePickup))
                {
                    return;
                }

                // The sound comes from the details lookup, which also refreshes the shared entry's
                // counts and costs.
                var buttonSound = this.GetCapabilityButtonDetails(this.ClientRealmState, capability).ButtonSound;
                if (!string.IsNullOrEmpty(buttonSound))
                {
                    SoundEngine.TriggerUISound(buttonSound);
                }

                // some buttons open additional menus for more detail
                PanelState nextActionState = CapabilitiesActivePanelState(capability);

                // Menu capabilities are handled entirely by ProcessCapabilityLocalAction and end
                // here.
                if (!this.ProcessCapabilityLocalAction(capability))
                {
                    // structure actions take multiple frames to process - the panel must
                    // hide to avoid any accidental selection of the cell to build on
                    this.GamePanelManager.ConstructionPopupPanel.Hide(false);

                    // Capabilities with a picking state highlight their targets, and the order is
                    // sent later from OnGridCellClicked. All others send at once with the current
                    // secondary cell, which is normally null after ReturnToMainState.
                    if (nextActionState != PanelState.Main)
                    {
                        // the server expects multiple orders at once so
                        // this is only the beginning of the order procedure
                        this.PanelState = nextActionState;
                        this.SetActiveCapabilityShowingCells(capability);
                    }
                    else
                    {
                        this.IssueServerStructureOrder(capability, this.m_selectedCell, this.m_secondaryCell);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the active capability and shows or hides the cells it can act on.
        /// </summary>
        private void SetActiveCapabilityShowingCells(StructureCapability capability)
        {
            // Set before the icons are drawn, because ShowActionIcons reads this field to choose
            // the wall build or destroy icons.
            m_activeCapability = capability;

            // secondary actions like building, othing etc require an additional state for selection of a secondary cell
            if (m_activeCapability != StructureCapability.None)
            {
                // The target cells come from the structure for this capability. The icon lookup
                // requires the capability to be in StructureCapabilityIcons.
                HashSet<GridCell> cells = this.m_selectedCell.Structure.CapabilityActionCells(this.m_activeCapability);
                this.ShowActionCells(true, StructureCapabilityIcons[this.m_activeCapability], cells);

                // can no longer use any buttons whilst doing capability actions
                this.HideOptionsButtons();
            }
            else
            {
                // None removes all highlights and icons.
                this.ShowActionCells(false, IconType.None, null);
            }
        }

        /// <summary>
        /// Explains why a disabled button's action is blocked. It shows the evaluator's reason,
        /// highlights any blocking cells, and may pan the camera over 0.5 seconds to a cell or
        /// select another cell the evaluation names.
        /// </summary>
        private void OnButtonClickedDisabled(GameObject button)
        {
            SelectedCellOptionsButton optionsButton = this.FindOptionsButton(button);
            if (optionsButton != null)
            {
                var evaluation = PlayerActionEvaluator.EvaluateStructureAction(this.ClientRealmState, this.m_selectedCell, (StructureCapability)optionsButton.Capability);
                this.ShowPlayerActionEvaluatorBlocker(button, evaluation, false);
                if (evaluation.BlockingCells != null && evaluation.BlockingCells.Count > 0)
                {
                    this.m_uiManager.SetTerrainChangeBlockingCells(evaluation.BlockingCells, evaluation.BlockingLower, true);
                }

                if (evaluation.PanToOnFail != null)
                {
                    this.ClientRealmState.TryPanCamera(((ClientGridCell)evaluation.PanToOnFail).Position, 0.5f);
                }

                if (evaluation.SelectOnFail != null)
                {
                    this.ClientRealmState.TryChangeSelection(new CellSelection((ClientGridCell)evaluation.SelectOnFail, this.ClientRealmState));
                }
            }
        }

        /// <summary>
        /// Maps a capability to the panel state used while choosing a target cell. The rushed
        /// variants and every menu or cancel capability return Main, so they are sent or opened
        /// directly without a picking step.
        /// </summary>
        private static PanelState CapabilitiesActivePanelState(StructureCapability capability)
        {
            switch (capability)
            {
                // single cell actions only for structure panel
                case StructureCapability.Harvest:
                    return PanelState.Harvest;
                case StructureCapability.Fell:
                    return PanelState.Fell;
                case StructureCapability.Mine:
                    return PanelState.Mine;
                case StructureCapability.ConnectPath:
                    return PanelState.PathExtension;
                case StructureCapability.ModifyWalls:
                    return PanelState.ModifyWalls;
                case StructureCapability.ShearSheep:
                    return PanelState.ShearSheep;
                case StructureCapability.ButcherSheep:
                    return PanelState.ButcherSheep;
                case StructureCapability.SkinCattle:
                    return PanelState.SkinCattle;
                case StructureCapability.TradeCattle:
                    return PanelState.TradeCattle;
                case StructureCapability.Track:
                    return PanelState.Track;

                default:
                    return PanelState.Main;
            }
        }

        /// <summary>
        /// Locate the capability button instance that owns the button
        /// </summary>
        private SelectedCellOptionsButton FindOptionsButton(GameObject button)
        {
            // A linear search over the pool; the button is matched by its GameObject reference.
            foreach (SelectedCellOptionsButton optionsButton in this.m_optionsButtons)
            {
                if (optionsButton.GameObject == button)
                {
                    return optionsButton;
                }
            }

            return null;
        }

        /// <summary>
        /// Sends an order, or first opens a confirmation popup. The popup is used only when the
        /// capability has a cost object whose gold is zero or less. For example, Complete with a
        /// speedup cost of 15 gold is sent straight away, while Complete with a speedup cost of 0
        /// goes through the popup. Capabilities with no cost are always sent directly.
        /// </summary>
        private void IssueServerStructureOrder(StructureCapability capability, GridCell primaryCell, GridCell secondaryCell = null)
        {
            var capabilityDetails = this.GetCapabilityButtonDetails(this.ClientRealmState, capability);
            if (capabilityDetails.ActionCost != null && capabilityDetails.ActionCost.Gold <= 0)
            {
                // remove the action icons so that the UI for each cell doesn't obscure the contract prompt
                this.ShowActionCells(false, IconType.None, null);

                // currently only sheep and cattle contracts have user defined values
                if (capability == StructureCapability.BuySheep || capability == StructureCapability.BuyCattle)
                {
                    // Sheep and cattle use the count popup. The callback ignores the chosen count
                    // and sends the same order fields as any other capability.
                    var contractType = (capability == StructureCapability.BuySheep) ? MobileType.Sheep : MobileType.Cattle;
                    this.GamePanelManager.ConstructionPopupPanel.Show((ClientGridCell)primaryCell, contractType, (int count) =>
                    {
                        this.IssueOrderActual(capability, primaryCell, secondaryCell, capabilityDetails.DeferredSound);
                    });
                }
                else
                {
                    // None falls back to the generic build label.
                    var popupLabel = capabilityDetails.PopupConfirmLabel == LocalizedStringID.None ? LocalizedStringID.Structure_Build : capabilityDetails.PopupConfirmLabel;

                    SoundEngine.TriggerUISound("realm_ui_generic_click");
                    // The confirm label falls back to Structure_Build, the action seconds appear
                    // in the popup, and PopupConfirmAlwaysActive keeps the confirm button enabled.
                    this.GamePanelManager.ConstructionPopupPanel.ShowBetween((ClientGridCell)primaryCell, (ClientGridCell)secondaryCell, capabilityDetails.ButtonLabel, capabilityDetails.ActionCost, capabilityDetails.ActionSeconds, popupLabel, this.PopupConfirmAlwaysActive, (int _) =>
                    {
                        this.IssueOrderActual(capability, primaryCell, secondaryCell, capabilityDetails.DeferredSound);
                    });
                }
            }
            else
            {
                this.IssueOrderActual(capability, primaryCell, secondaryCell, capabilityDetails.DeferredSound);
            }
        }

        /// <summary>
        /// Confirm-state callback for the construction popup; it always reports the button as
        /// enabled.
        /// </summary>
        private void PopupConfirmAlwaysActive(out bool enabled)
        {
            enabled = true;
        }

        private void IssueOrderActual(StructureCapability capability, GridCell primaryCell, GridCell secondaryCell, string soundName = null)
        {
            // The order type and capability are written by their string form, followed by the
            // primary and secondary coordinates, with -1 for both when there is no secondary cell.
            // For example, Fell from (3,5) to (4,5) ends in ";Fell;3;5;4;5".
            string message = $"{RealmClientOrderType.StructureAction};{capability};{primaryCell.X};{primaryCell.Y};{(secondaryCell != null ? secondaryCell.X : -1)};{(secondaryCell != null ? secondaryCell.Y : -1)}";

            var waitingAckId = this.ClientRealmState.ClientRealm.SendClientMessage(message);

            // Only Demolish hides the panel until its acknowledgement arrives.
            bool firstOrderOfContract = capability == StructureCapability.Demolish;
            this.BeginWaitingForServerUpdate(waitingAckId, firstOrderOfContract);

            // The deferred sound plays after the order is sent, not when the button is clicked.
            if (!string.IsNullOrEmpty(soundName))
            {
                SoundEngine.TriggerUISound(soundName);
            }

            // Runs after the blanket disable in BeginWaitingForServerUpdate, so every button
            // immediately gets its own enabled state back from the evaluator.
            this.UpdateButtonStates();
        }

        /// <summary>
        /// Records the order's ID for PostRealmDeserialization and disables every button. When
        /// asked, it also hides the panel's first child until that same ID arrives.
        /// </summary>
        private void BeginWaitingForServerUpdate(int ackIDToWaitFor, bool hideOptions)
        {
            // Order response will update panel accordingly
            this.m_waitingAckID = ackIDToWaitFor;

            this.DisableOptionsButtons();
            if (hideOptions)
            {
                // since this will be the first order, no response
                // will be sent and the panel will get stuck...
                NGUITools.SetActive(this.Transform.GetChild(0).gameObject, false);
                // PostRealmDeserialization shows the child again once this ID arrives.
                this.HiddenUntilAckID = ackIDToWaitFor;
            }
        }

        /// <summary>
        /// Hides every button by setting Active; SetupButtons turns them back on.
        /// </summary>
        private void HideOptionsButtons()
        {
            foreach (SelectedCellOptionsButton button in this.m_optionsButtons)
            {
                button.Active = false;
            }
        }

        /// <summary>
        /// Keeps the buttons visible but unclickable by setting Enabled only.
        /// </summary>
        private void DisableOptionsButtons()
        {
            foreach (SelectedCellOptionsButton button in this.m_optionsButtons)
            {
                button.Enabled = false;
            }
        }

        /// <summary>
        /// Process a capability action using locally stored information
        /// </summary>
        private bool ProcessCapabilityLocalAction(StructureCapability capability)
        {
            // Returns true for capabilities that only open another panel. Those send no server
            // order and enter no picking mode, so OnButtonClicked stops after this call.
            var processed = false;
            switch (capability)
            {
                // local actions requiring other panels
                case StructureCapability.OutpostCargoMenu:
                    this.GamePanelManager.TryShowOutpostCargoPanel();
                    processed = true;
                    break;
                case StructureCapability.OutpostLeaderboardMenu:
                    this.GamePanelManager.TryShowOutpostLeaderboardPanel(false, false);
                    processed = true;
                    break;
                case StructureCapability.Demolish:
                    this.GamePanelManager.TryShowDemolishPanel(new DemolishPanelInitialiser(this.m_selectedCell, this.OnDemolishConfirmed, this.OnDemolishCancelled));
                    processed = true;
                    break;
                case StructureCapability.AdvisorsMenu:
                    this.GamePanelManager.TryShowCourtAdvisorsPanel();
                    processed = true;
                    break;
                case StructureCapability.TrainWorkersMenu:
                    this.GamePanelManager.TryShowTrainWorkersPanel(this.m_selectedCell);
                    processed = true;
                    break;
                case StructureCapability.ExchangeMenu:
                    this.GamePanelManager.TryShowMarketExchangePanel(this.m_selectedCell);
                    processed = true;
                    break;
                case StructureCapability.CraftMenu:
                case StructureCapability.UnitCraftMenu:
                    if (this.m_selectedCell == this.ClientRealmState.ActiveCraftingCell)
                    {
                        // there are times we end up in this case but we are not in the crafting mode anymore
                        // e.g. You demolish a Dam, enter crafting mode (because that was set earlier), you get this.m_selectedCell == s_activeCraftingCell
                        this.GamePanelManager.TryShowCraftingItemMenuPanel(this.m_selectedCell, false, CraftingItemType.None, 0, null, null);
                    }
                    else
                    {
                        this.GamePanelManager.TryShowCraftingMenuPanel(this.m_selectedCell);
                    }

                    processed = true;
                    break;
                case StructureCapability.PledgeMenu:
                    this.GamePanelManager.TryShowChurchPledgePanel(this.m_selectedCell);
                    processed = true;
                    break;
                case StructureCapability.AssignMasterMenu:
                    this.GamePanelManager.TryShowMastersAssignmentPanel(this.m_selectedCell);
                    processed = true;
                    break;
                case StructureCapability.PowersSetupMenu:
                    this.GamePanelManager.TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType.Power, this.m_selectedCell);
                    processed = true;
                    break;
                case StructureCapability.CustomiseUnitMenu:
                    this.GamePanelManager.TryShowUnitCustomizationPanel(this.m_selectedCell.ResidentUnit, false);
                    processed = true;
                    break;
                case StructureCapability.UpgradeBuildingMenu:
                    this.GamePanelManager.TryShowUpgradeBuildingPanel(this.m_selectedCell);
                    processed = true;
                    break;
            }

            return processed;
        }

        /// <summary>
        /// Returns the shared static entry for the capability after overwriting its count, lock
        /// flag, cost, seconds and sounds for the current cell. Every caller gets the same
        /// instance, so values read from it reflect the most recent call. Returns null when the
        /// capability has no entry.
        /// </summary>
        private StructureButtonDetails GetCapabilityButtonDetails(ClientRealmState realmState, StructureCapability capability)
        {
            if (!CapabilityButtonDetails.ContainsKey(capability))
            {
                return null;
            }

            var capabilityDetails = CapabilityButtonDetails[capability];
            capabilityDetails.ButtonCount = this.GetCapabilityActionCount(capability);
            capabilityDetails.Locked = this.IsCapabilityLocked(capability);
            capabilityDetails.ActionCost = this.GetCapabilityActionCost(capability);
            capabilityDetails.ActionSeconds = this.GetCapabilityActionSeconds(capability);

            var soundSource = capability.ToString();
            // In winter, fishing uses a different sound key formed by adding "FromHut" to the
            // capability name.
            if (capability == StructureCapability.ExtractFish && realmState.Season == SeasonType.Winter)
            {
                soundSource += "FromHut";
            }

            capabilityDetails.ButtonSound = SoundEngine.GetStructureActionButtonSound(soundSource);
            capabilityDetails.DeferredSound = SoundEngine.GetStructureActionDeferredSound(soundSource);

            return capabilityDetails;
        }

        /// <summary>
        /// Decides the padlock shown on a button. Most cases depend on gated content being
        /// unlocked; Demolish is locked only on a castle cell, and only until castle content is
        /// unlocked.
        /// </summary>
        private bool IsCapabilityLocked(StructureCapability capability)
        {
            switch (capability)
            {
                case StructureCapability.Demolish:
                    return this.m_selectedCell != null
                       && this.m_selectedCell.IsCastle
                       && !this.ClientRealmState.GatedContent.IsUnlocked(GatedContentType.Castle);
                case StructureCapability.RushedHarvest:
                    return !this.ClientRealmState.GatedContent.IsUnlocked(GatedContentType.HarvestAll);
                case StructureCapability.RushedFell:
                    return !this.ClientRealmState.GatedContent.IsUnlocked(GatedContentType.FellAll);
                case StructureCapability.CraftMenu:
                case StructureCapability.UnitCraftMenu:
                    return !this.ClientRealmState.GatedContent.IsUnlocked(GatedContentType.Crafting);
                case StructureCapability.AssignMasterMenu:
                    // The masters menu is locked while content is not force-unlocked and the lord
                    // level is below the honor level that this structure type needs for its first
                    // master.
                    return !this.ClientRealmState.UnlockContent
                           && this.m_selectedCell != null
                           && this.ClientRealmState.LordLevel < this.ClientRealmState.HonorLevelForStructuresFirstMaster(this.m_selectedCell.CellType, out var _);
                case StructureCapability.Track:
                    return !this.ClientRealmState.GatedContent.IsUnlocked(GatedContentType.Tracking);
            }

            return false;
        }

        /// <summary>
        /// Returns null for every capability not listed. Complete builds a new cost holding only
        /// the cell's speedup gold; the others take their costs from realm setup data.
        /// </summary>
        private ConstructionCost GetCapabilityActionCost(StructureCapability capability)
        {
            switch (capability)
            {
                case StructureCapability.Complete:
                    return new ConstructionCost { Gold = this.m_selectedCell.SpeedupCost };
                case StructureCapability.BuildWall:
                    return this.ClientRealmState.GetConstructionCost(GridCellType.TownWall);
                case StructureCapability.ConnectPath:
                    return this.ClientRealmState.GetStructureSetup(GridCellType.Path).PathConnectionCost;
                case StructureCapability.FillDam:
                    return this.ClientRealmState.GetStructureSetup(GridCellType.Dam).FillDamCost;
                case StructureCapability.BuySheep:
                    return this.ClientRealmState.GetConstructionCost(MobileType.Sheep);
                case StructureCapability.BuyCattle:
                    return this.ClientRealmState.GetConstructionCost(MobileType.Cattle);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only FillDam has a duration; every other capability returns 0.
        /// </summary>
        private int GetCapabilityActionSeconds(StructureCapability capability)
        {
            switch (capability)
            {
                case StructureCapability.FillDam:
                    return this.ClientRealmState.GetStructureSetup(GridCellType.Dam).FillDamSeconds;
            }

            return 0;
        }

        /// <summary>
        /// The number shown on a button. Worker counts come from the town's castle cell and are 0
        /// when the cell is not in a connected town. Harvest, Fell and Mine show the structure's
        /// available collection count.
        /// </summary>
        private int GetCapabilityActionCount(StructureCapability capability)
        {
            switch (capability)
            {
                case StructureCapability.AssignSkilledWorker:
                case StructureCapability.ReplaceSkilledWorker:
                    return this.m_selectedCell.IsConnectedTown ? this.m_selectedCell.TownCastleCell.SkilledWorkersAssigned : 0;
                case StructureCapability.AssignWorker:
                case StructureCapability.ReplaceWorker:
                    return this.m_selectedCell.IsConnectedTown ? this.m_selectedCell.TownCastleCell.WorkersAssigned : 0;
                case StructureCapability.Harvest:
                case StructureCapability.Fell:
                case StructureCapability.Mine:
                    return this.m_selectedCell.Structure.AvailableCollectionCount;
                case StructureCapability.ModifyWalls:
                    return this.ClientRealmState.TownCastlesRemainingWallCount(this.m_selectedCell);
                case StructureCapability.BuyCattle:
                    return this.ClientRealmState.AvailableCattleCount;
            }

            return 0;
        }

        /// After having obtained the initial choice - modify walls - we can
        /// refine our choice between build & destroy whilst in the context of our current cell
        /// we do not want to use leaked FiredCell values to retrieve a refined capability
        /// as they can change state between the time the players final cell selection
        /// takes place, to the time the order is processed
        private StructureCapability RefinedActiveCapability(StructureCapability capability, GridCell cell)
        {
            // For example, a cell that already has a town wall turns ModifyWalls into DestroyWall,
            // and an empty cell turns it into BuildWall. The wall is checked against the current
            // selected cell at click time.
            if (capability == StructureCapability.ModifyWalls)
            {
                var hasWall = this.m_selectedCell.HasTownWall(cell);
                capability = hasWall ? StructureCapability.DestroyWall : StructureCapability.BuildWall;
            }

            return capability;
        }

        /// <summary>
        /// Holds per-capability button data. The first three properties are set once in the static
        /// table; the rest are overwritten by GetCapabilityButtonDetails at every lookup.
        /// </summary>
        private class StructureButtonDetails
        {
            public SelectionOptionsButtonType ButtonType { get; set; }

            public LocalizedStringID ButtonLabel { get; set; }

            /// <summary>
            /// None means no custom label; IssueServerStructureOrder then uses Structure_Build.
            /// </summary>
            public LocalizedStringID PopupConfirmLabel { get; set; }

            public int ButtonCount { get; set; }

            public bool Locked { get; set; }

            public int ActionSeconds { get; set; }

            /// <summary>
            /// A null cost means the order is sent without a popup; a cost with gold zero or less
            /// routes the order through the construction popup.
            /// </summary>
            public ConstructionCost ActionCost { get; set; }

            public string ButtonSound { get; set; }

            public string DeferredSound { get; set; }
        }
    }
}
