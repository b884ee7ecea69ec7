/*
 * Lets the player choose a military unit to recruit at a training building cell, then hands the
 * cell and the chosen unit type to the realm state. Setup stores the cell, sets the header from
 * the cell type, clears any earlier choice and rebuilds the unit buttons by cloning a hidden
 * template once per slot, in slot order. PanelFrameStepUpdate then recomputes every frame which
 * unit, Buy, Confirm and Craft buttons are shown or enabled, from m_selectedUnitType and realm
 * state. Clicking a unit only changes m_selectedUnitType and the info labels; the next frame
 * update brings the buttons in line. Premium units are taken through Buy, the others through
 * Confirm, and every disabled button has a handler that shows why it cannot be used.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class UnitSelectionPanel : GamePanel
    {
        /// <summary>
        /// Visible when nothing is selected or the selected unit is not premium, so for a selected
        /// unit it is never shown alongside the Buy button.
        /// </summary>
        readonly UIButton m_confirmButton;
        readonly GameObject m_cancelGameObject;
        readonly UILabel m_headerLabel;
        readonly UILabel m_nameLabel;
        readonly UILabel m_infoLabel;
        readonly UIButton m_buyButton;
        readonly UIButton m_craftButton;
        readonly UILabel m_buyValueLabel;
        readonly Transform m_infoTransform;
        readonly Transform m_nameTransform;
        readonly UIGridExtended m_unitsGrid;
        /// <summary>
        /// Hidden template row that AddUnitItem clones for each unit; only the clones are ever
        /// shown in the grid.
        /// </summary>
        readonly Transform m_defaultUnitTransform;

        /// <summary>
        /// One entry per building slot, in slot order. Index 0 is the only entry that can be
        /// enabled while the tutorial is active.
        /// </summary>
        readonly List<UnitItem> m_unitItems = new List<UnitItem>();

        /// <summary>
        /// Repositioned at the end of every frame update, because Buy, Confirm and Craft are
        /// switched on and off in the same frame.
        /// </summary>
        readonly UIGridExtended m_premiumButtonsGrid;

        /// <summary>
        /// UnitType.None means nothing is selected. This value drives the highlights, info labels
        /// and the state of every action button.
        /// </summary>
        UnitType m_selectedUnitType;

        /// <summary>
        /// Set by Setup. GetUnitTypeInSlotIndex reads its CellType and both pickup paths pass it
        /// on, so Setup must run before the unit list is built.
        /// </summary>
        ClientGridCell m_cell;

        /// <summary>
        /// All children are found by object name, including inactive ones, so renaming objects in
        /// the panel hierarchy breaks these lookups.
        /// </summary>
        public UnitSelectionPanel(GamePanelManager panelManager) : base(panelManager, GamePanelType.UnitSelectionPanel)
        {
            m_headerLabel = TransformHelpers.FindIncludingInactive(Transform, "HeaderTitle").gameObject.GetComponent<UILabel>();
            m_cancelGameObject = TransformHelpers.FindIncludingInactive(Transform, "Cancel").gameObject;

            m_unitsGrid = TransformHelpers.FindIncludingInactive(Transform, "Units").GetComponent<UIGridExtended>();
            m_defaultUnitTransform = TransformHelpers.FindIncludingInactive(Transform, "Unit");
            // The template is deactivated so it does not appear as an extra unit in the grid;
            // AddUnitItem switches each clone back on.
            NGUITools.SetActive(m_defaultUnitTransform.gameObject, false);
            m_nameTransform = TransformHelpers.FindIncludingInactive(Transform, "UnitNameLabel");
            m_infoTransform = TransformHelpers.FindIncludingInactive(Transform, "UnitInfoLabel");
            m_nameLabel = m_nameTransform.GetComponent<UILabel>();
            m_infoLabel = m_infoTransform.GetComponent<UILabel>();

            m_buyButton = InitialiseButton("Buy", OnBuyButtonClicked, OnBuyButtonClickedWhenDisabled);
            m_craftButton = InitialiseButton("CraftButton", OnCraftButtonClicked, OnCraftButtonClickedWhenDisabled, LocalizedStringID.Crafting_Action_Craft);
            m_buyValueLabel = GetLabel("BuyValueLabel");
            m_premiumButtonsGrid = TransformHelpers.FindIncludingInactive(Transform, "Grid").GetComponent<UIGridExtended>();
            InitialiseLabel("BuyLabel", LocalizedStringID.UI_Action_Buy);
            m_cancelGameObject.GetComponent<UIButtonClick>().OnClicked = OnCancelClicked;
            m_confirmButton = InitialiseButton("Confirm", OnConfirmClicked, OnConfirmClickedWhenDisabled);
        }

        /// <summary>
        /// Resets the panel for a new building cell. It must be called before the panel is shown,
        /// because the unit list depends on the cell type.
        /// </summary>
        public void Setup(ClientGridCell cell)
        {
            m_selectedUnitType = UnitType.None;
            m_cell = cell;

            // A cell type that is not in the switch leaves this as None, and that cell also gets
            // an empty unit list.
            var headerStringId = LocalizedStringID.None;
            switch (cell.CellType)
            {
                case GridCellType.Barracks:
                    headerStringId = LocalizedStringID.Barracks_Name;
                    break;
                case GridCellType.VikingBarracks:
                    headerStringId = LocalizedStringID.VikingBarracks_Name;
                    break;
                case GridCellType.ArcheryRange:
                    headerStringId = LocalizedStringID.Archery_Range_Name;
                    break;
                case GridCellType.KnightsQuarters:
                    headerStringId = LocalizedStringID.Knights_Quarters_Name;
                    break;
                case GridCellType.Stables:
                    headerStringId = LocalizedStringID.Stables_Name;
                    break;
                case GridCellType.Workshop:
                    headerStringId = LocalizedStringID.Workshop_Name;
                    break;
            }

            m_headerLabel.text = LanguageManager.GetLocalizedString(headerStringId);
            // The name label shows a recruitment prompt until a unit is clicked; UpdateUnitInfo
            // then replaces it with the unit's name.
            m_nameLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.UnitSelection_UnitRecruitment);
            ClearValues();
            InitializeUnitItems();
            // Runs one update with zero time so the button states are right at once instead of
            // only after the next frame.
            PanelFrameStepUpdate(0);
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            UpdateUnits();

            for (int i = 0; i < m_unitItems.Count; i++)
            {
                var item = m_unitItems[i];
                // The limit check is skipped for None, although AddUnitItem only ever creates
                // items with a real unit type.
                var maxReached = item.UnitType != UnitType.None && ClientRealmState.MilitaryUnitLimitReached(item.UnitType);
                // During the tutorial only the first slot can be clicked. For a Barracks, only
                // Swordsmen would be enabled.
                var unitIndexRestricted = ClientRealmState.TutorialActive && i > 0;
                item.Button.isEnabled = !unitIndexRestricted && item.UnitType != UnitType.None && !maxReached;
            }

            var selectedUnitMaxReached = m_selectedUnitType != UnitType.None && ClientRealmState.MilitaryUnitLimitReached(m_selectedUnitType);
            // The Buy section is only refreshed while a unit is selected. With nothing selected it
            // stays hidden from ClearValues.
            if (m_selectedUnitType != UnitType.None)
            {
                var goldCost = ClientRealmState.MilitaryUnitGoldCost(m_selectedUnitType);
                m_buyValueLabel.text = goldCost + " <Gold>";

                // Example: with a cost of 50 and 40 gold the button is disabled, and a click goes
                // to OnBuyButtonClickedWhenDisabled instead.
                m_buyButton.isEnabled = goldCost <= ClientRealmState.GetResourceAmount(ResourceType.Gold) && !selectedUnitMaxReached;
                NGUITools.SetActive(m_buyButton.gameObject, ClientRealmState.IsPremiumMilitaryUnit(m_selectedUnitType));
            }

            // With nothing selected, Confirm stays visible but disabled, so a click shows the
            // recruitment prompt from OnConfirmClickedWhenDisabled.
            NGUITools.SetActive(m_confirmButton.gameObject, m_selectedUnitType == UnitType.None || !ClientRealmState.IsPremiumMilitaryUnit(m_selectedUnitType));
            m_confirmButton.isEnabled = m_selectedUnitType != UnitType.None && !selectedUnitMaxReached && !ClientRealmState.IsPremiumMilitaryUnit(m_selectedUnitType);

            UpdateCraftButton();
            m_premiumButtonsGrid.Reposition();
        }

        /// <summary>
        /// Shows the Craft button only for craftable units. It is enabled only when a blacksmith is
        /// usable, the item can be crafted and the craft menu action passes evaluation.
        /// </summary>
        void UpdateCraftButton()
        {
            var isCraftableMilitaryUnit = m_selectedUnitType != UnitType.None && ClientRealmState.IsCraftableMilitaryUnit(m_selectedUnitType);
            m_craftButton.gameObject.SetActive(isCraftableMilitaryUnit);

            if (isCraftableMilitaryUnit)
            {
                var isCraftingGated = !ClientRealmState.GatedContent.IsUnlocked(GatedContentType.Crafting);
                // A blacksmith is looked up only when no crafting is active or the active crafting
                // cell is the selected cell. Otherwise blacksmithCell stays null, which disables
                // the button.
                var blacksmithCell = ClientRealmState.ActiveCraftingCell == null || ClientRealmState.ActiveCraftingCell == ClientRealmState.SelectedCell ? ClientRealmState.GetBestCraftingBlacksmith() : null;
                var isButtonEnabled = m_selectedUnitType != UnitType.None && blacksmithCell != null && ClientRealmState.CanCraftItem(CraftingItemType.MilitaryUnit, m_selectedUnitType) && PlayerActionEvaluator.EvaluateStructureAction(ClientRealmState, blacksmithCell, StructureCapability.CraftMenu, false).CanPerform;

                m_craftButton.isEnabled = isButtonEnabled;

                var craftLabel = TransformHelpers.FindIncludingInactive(m_craftButton.transform, "Label").GetComponent<UILabel>();
                // While crafting is gated, the label is 34 high and moved down by 16 to make room
                // for the padlock sprite. Once unlocked, it is 66 high at y 0.
                craftLabel.height = isCraftingGated ? 34 : 66;
                var labelPosition = craftLabel.transform.localPosition;
                labelPosition.y = isCraftingGated ? -16 : 0;
                craftLabel.transform.localPosition = labelPosition;

                var padlockSprite = TransformHelpers.FindIncludingInactive(m_craftButton.transform, "Padlock").GetComponent<UISprite>();
                padlockSprite.gameObject.SetActive(isCraftingGated);

                // The Craft button's parent grid is repositioned after the label and padlock
                // changes.
                m_craftButton.transform.parent.GetComponent<UIGridExtended>().Reposition();
            }
        }

        /// <summary>
        /// Shows the uniqueness message when the military config already has this unit, and the
        /// generic failure message otherwise.
        /// </summary>
        LocalizedStringID UnitLimitReachedErrorStringID(UnitType unitType)
        {
            return ClientRealmState.MilitaryConfig.HasUnit(unitType) ? LocalizedStringID.UnitSelection_Description_Unique : LocalizedStringID.Action_Failure_Generic;
        }

        /// <summary>
        /// Highlights only the item that matches the selection. With None selected no item matches,
        /// so nothing is highlighted.
        /// </summary>
        void UpdateUnits()
        {
            foreach (var item in m_unitItems)
            {
                NGUITools.SetActive(item.HighlightSprite.gameObject, item.UnitType == m_selectedUnitType);
            }
        }

        /// <summary>
        /// Resets the selection and the labels to "-", and hides the info label and the Buy button.
        /// The name label and Confirm button are left for later code to set.
        /// </summary>
        void ClearValues()
        {
            m_selectedUnitType = UnitType.None;
            m_infoLabel.text = "-";
            m_buyValueLabel.text = "-";
            NGUITools.SetActive(m_infoTransform.gameObject, false);
            NGUITools.SetActive(m_buyButton.gameObject, false);
        }

        /// <summary>
        /// Checks the blacksmith, the selection and CanCraftItem again before acting, because state
        /// may have changed since the last frame update.
        /// </summary>
        void OnCraftButtonClicked(GameObject button)
        {
            var bestCraftingBlacksmith = ClientRealmState.GetBestCraftingBlacksmith();
            if (bestCraftingBlacksmith != null && m_selectedUnitType != UnitType.None && ClientRealmState.CanCraftItem(CraftingItemType.MilitaryUnit, m_selectedUnitType))
            {
                var result = PlayerActionEvaluator.EvaluateStructureAction(ClientRealmState, bestCraftingBlacksmith, StructureCapability.CraftMenu, false);
                if (!result.CanPerform)
                {
                    return;
                }
                // Any forced pickup from the evaluation is taken first, before this panel is
                // hidden and the crafting menu opens.
                if (result.ForcePickup != null)
                {
                    ClientRealmState.TryTakePickups(result.ForcePickup);
                }
                GamePanelManager.HideCurrentPanel();
                // The crafting menu gets the unit type cast to int, together with this panel's
                // cell.
                GamePanelManager.TryShowCraftingItemMenuPanel(bestCraftingBlacksmith, true, CraftingItemType.MilitaryUnit, (int)m_selectedUnitType, null, m_cell);
            }
        }

        /// <summary>
        /// Picks one explanation in a fixed order and shows only the first that applies: crafting
        /// still gated, unit limit reached, crafting in progress at another cell, no blacksmith,
        /// and otherwise the evaluator's blocker.
        /// </summary>
        void OnCraftButtonClickedWhenDisabled(GameObject button)
        {
            if (!ClientRealmState.GatedContent.IsUnlocked(GatedContentType.Crafting))
            {
                int tier;
                // The out parameter tier fills the placeholder in the localized unlock message.
                var messageId = ClientRealmState.GatedContent.UnlockRequirementsInfo(GatedContentType.Crafting, out tier);
                ClientRealmState.ShowMessage(string.Format(LanguageManager.GetLocalizedString(messageId), tier));
            }
            else if(ClientRealmState.MilitaryUnitLimitReached(m_selectedUnitType))
            {
                ClientRealmState.ShowMessage(LocalizedStringID.UnitSelection_Description_Unique);
            }
            else if (ClientRealmState.ActiveCraftingCell != null && ClientRealmState.ActiveCraftingCell != ClientRealmState.SelectedCell)
            {
                ClientRealmState.ShowMessage(LocalizedStringID.Crafting_Message_AlreadyCrafting);
            }
            else
            {
                var bestCraftingBlacksmith = ClientRealmState.GetBestCraftingBlacksmith();
                if (bestCraftingBlacksmith == null)
                {
                    ClientRealmState.ShowMessage(LocalizedStringID.Crafting_Message_NoActiveBlacksmith);
                }
                else
                {
                    var evaluatorResult = PlayerActionEvaluator.EvaluateStructureAction(ClientRealmState, bestCraftingBlacksmith, StructureCapability.CraftMenu, false);
                    ShowPlayerActionEvaluatorBlocker(button, evaluatorResult, false, false);
                }
            }
        }

        /// <summary>
        /// Hides the panel first, then passes the cell and unit to OnPickedUp. Confirm does the
        /// same for units that are not premium.
        /// </summary>
        void OnBuyButtonClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
            ClientRealmState.OnPickedUp(m_cell, m_selectedUnitType);
        }

        /// <summary>
        /// Checks the unit limit first. If the limit is not reached and the gold is enough, nothing
        /// is shown.
        /// </summary>
        void OnBuyButtonClickedWhenDisabled(GameObject button)
        {
            if (ClientRealmState.MilitaryUnitLimitReached(m_selectedUnitType))
            {
                ClientRealmState.ShowMessage(UnitLimitReachedErrorStringID(m_selectedUnitType));
            }
            else
            {
                var goldCost = GetPurchaseGoldCost(m_selectedUnitType);
                if (goldCost > ClientRealmState.GetResourceAmount(ResourceType.Gold))
                {
                    ShowInsufficientResourcesMessage(button, goldCost);
                }
            }
        }

        /// <summary>
        /// Used both for the cost labels on premium unit buttons and for the gold checks in the
        /// disabled-click handlers.
        /// </summary>
        int GetPurchaseGoldCost(UnitType unitType)
        {
            // The purchase cost is the same across all units, so just use one
            var unitSetup = m_clientRealm.BattleSystemSettings.GetUnitSetup(unitType, 0);
            return unitSetup.PurchaseCost;
        }

        void OnConfirmClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
            ClientRealmState.OnPickedUp(m_cell, m_selectedUnitType);
        }

        /// <summary>
        /// The gold check mirrors the one for Buy. With nothing selected, the recruitment prompt is
        /// shown instead.
        /// </summary>
        void OnConfirmClickedWhenDisabled(GameObject button)
        {
            if (m_selectedUnitType != UnitType.None)
            {
                if(ClientRealmState.MilitaryUnitLimitReached(m_selectedUnitType))
                {
                    ClientRealmState.ShowMessage(UnitLimitReachedErrorStringID(m_selectedUnitType));
                }
                else
                {
                    var goldCost = GetPurchaseGoldCost(m_selectedUnitType);
                    if (goldCost > ClientRealmState.GetResourceAmount(ResourceType.Gold))
                    {
                        ShowInsufficientResourcesMessage(button, goldCost);
                    }
                }
            }
            else
            {
                ClientRealmState.ShowMessage(LocalizedStringID.UnitSelection_UnitRecruitment);
            }
        }

        void OnCancelClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
        }

        /// <summary>
        /// Only the selection and the info labels change here; highlights and button states follow
        /// in the next PanelFrameStepUpdate.
        /// </summary>
        void OnUnitClicked(GameObject button)
        {
            m_selectedUnitType = GetUnitType(button);
            UpdateUnitInfo();
        }

        /// <summary>
        /// Linear search by GameObject identity. Returns None if the object is not one of the
        /// current unit buttons.
        /// </summary>
        UnitType GetUnitType(GameObject button)
        {
            foreach (var item in m_unitItems)
            {
                if (item.Button.gameObject == button)
                {
                    return item.UnitType;
                }
            }
            return UnitType.None;
        }

        /// <summary>
        /// Whatever disabled the button, including the tutorial restriction, the message comes from
        /// UnitLimitReachedErrorStringID.
        /// </summary>
        void OnUnitClickedWhenDisabled(GameObject button)
        {
            var unitType = GetUnitType(button);
            if (unitType != UnitType.None)
            {
                ClientRealmState.ShowMessage(UnitLimitReachedErrorStringID(unitType));
            }
        }

        /// <summary>
        /// Fixed list of units for each building, indexed from 0. Each building returns None after
        /// its last slot, and InitializeUnitItems relies on that None to stop, so slots must be
        /// numbered without gaps.
        /// </summary>
        UnitType GetUnitTypeInSlotIndex(int unitIndex)
        {
            switch (m_cell.CellType)
            {
                case GridCellType.Barracks:
                {
                    switch (unitIndex)
                    {
                        case 0:
                            return UnitType.Swordsmen;
                        case 1:
                            return UnitType.Spearmen;
                        case 2:
                            return UnitType.Axemen;
                        case 3:
                            return UnitType.Macemen;
                    }
                    break;
                }

                case GridCellType.VikingBarracks:
                {
                    switch (unitIndex)
                    {
                        case 0:
                            return UnitType.VikingHunters;
                        case 1:
                            return UnitType.VikingSwordsmen;
                        case 2:
                            return UnitType.VikingArchers;
                        case 3:
                            return UnitType.VikingAxemen;	
                        case 4:
                            return UnitType.VikingLords;
					}
                    break;
                }

                case GridCellType.KnightsQuarters:
                {
                    switch (unitIndex)
                    {
                        case 0:
                            return UnitType.LongswordKnights;
                        case 1:
                            return UnitType.GreatswordKnights;
                        case 2:
                            return UnitType.GreataxeKnights;
                    }
                    break;
                }

                case GridCellType.Stables:
                {
                    switch (unitIndex)
                    {
                        case 0:
                            return UnitType.LightCavalry;
                        case 1:
                            return UnitType.MediumCavalry;
                        case 2:
                            return UnitType.KnightsCavalry;
                    }
                    break;
                }

                case GridCellType.ArcheryRange:
                {
                    switch (unitIndex)
                    {
                        case 0:
                            return UnitType.LongbowArchers;
                        case 1:
                            return UnitType.JavelinThrowers;
                        case 2:
                            return UnitType.CompositeBowArchers;
                        case 3:
                            return UnitType.Crossbowmen;
                    }
                    break;
                }

                case GridCellType.Workshop:
                {
                    switch (unitIndex)
                    {
                        case 0:
                            return UnitType.Ballista;
                        case 1:
                            return UnitType.Trebuchet;
                        case 2:
                            return UnitType.Mangonel;
                    }
                    break;
                }	
			}

            // Reached for an index past the end of a building's list, and for a cell type that is
            // not listed.
            return UnitType.None;
        }

        /// <summary>
        /// Shows the name and description labels only while a unit is selected.
        /// </summary>
        void UpdateUnitInfo()
        {
            var showUnitInfo = m_selectedUnitType != UnitType.None;

            NGUITools.SetActive(m_nameTransform.gameObject, showUnitInfo);
            NGUITools.SetActive(m_infoTransform.gameObject, showUnitInfo);

            if (showUnitInfo)
            {
                m_nameLabel.text = ClientRealmState.GetUnitNameString(m_selectedUnitType);
                m_infoLabel.text = ClientRealmState.GetUnitDescriptionString(m_selectedUnitType);
            }
        }

        /// <summary>
        /// Rebuilds the unit buttons for m_cell. Example: for a Workshop, indices 0 to 2 add
        /// Ballista, Trebuchet and Mangonel, and index 3 returns None and ends the loop.
        /// </summary>
        void InitializeUnitItems()
        {
            // Removes the previous cell's buttons so calling Setup again does not add duplicate
            // rows.
            ClearAllUnitItems();

            UnitType unitType;
            var index = 0;
            do
            {
                unitType = GetUnitTypeInSlotIndex(index);
                if (unitType != UnitType.None)
                {
                    AddUnitItem(unitType);
                }
                index++;
            } while (unitType != UnitType.None);

            // A fresh build has no selection yet, so this clears every highlight before the grid
            // lays out the new children.
            UpdateUnits();
            m_unitsGrid.Reposition();
        }

        /// <summary>
        /// Destroys the cloned objects before clearing the list, so no orphaned rows are left in
        /// the grid.
        /// </summary>
        void ClearAllUnitItems()
        {
            foreach (var unitItem in m_unitItems)
            {
                NGUITools.Destroy(unitItem.Transform.gameObject);
            }
            m_unitItems.Clear();
        }

        void AddUnitItem(UnitType unitType)
        {
            var unitTransform = NGUITools.AddChild(m_unitsGrid.gameObject, m_defaultUnitTransform.gameObject).transform;
            // Names clones by their position in the list, for example "Unit0" for the first.
            unitTransform.name = "Unit" + m_unitItems.Count;

            // The clone starts inactive because the template was deactivated in the constructor.
            NGUITools.SetActive(unitTransform.gameObject, true);
            var unitItem = new UnitItem
            {   
                UnitType = unitType,
				Transform = unitTransform,
                Button = unitTransform.GetComponent<UIButton>(),
				PortraitSprite = TransformHelpers.FindIncludingInactive(unitTransform, "Portrait").GetComponent<UISprite>(),
				HighlightSprite = TransformHelpers.FindIncludingInactive(unitTransform, "Highlight").GetComponent<UISprite>(),
                GoldCostSection = TransformHelpers.FindIncludingInactive(unitTransform, "GoldCostSection"),
                GoldCostLabel = TransformHelpers.FindIncludingInactive(unitTransform, "GoldCostValue").GetComponent<UILabel>()
            };
			
            unitItem.PortraitSprite.spriteName = UnitTypeInfo.GetPortraitSpriteName(unitType, true);
			// All unit buttons share one pair of handlers, which find the unit type again through
			// GetUnitType.
			unitItem.Transform.GetComponent<UIButtonClick>().OnClicked = OnUnitClicked;
            unitItem.Transform.GetComponent<UIButtonClick>().OnClickedDisabled = OnUnitClickedWhenDisabled;

            // The gold cost section is shown only on premium units. Others are recruited through
            // Confirm, which has no cost label.
            var isPremium = ClientRealmState.IsPremiumMilitaryUnit(unitItem.UnitType);
            NGUITools.SetActive(unitItem.GoldCostSection.gameObject, isPremium);
            if (isPremium)
            {
                unitItem.GoldCostLabel.text = GetPurchaseGoldCost(unitItem.UnitType).ToString();
            }

            m_unitItems.Add(unitItem);
        }

        /// <summary>
        /// Holds the unit type and the cached child components for one cloned unit row.
        /// </summary>
        private class UnitItem
        {
            public UnitType UnitType;
            public Transform Transform;
            public UIButton Button;
            public UISprite PortraitSprite;
            public UISprite HighlightSprite;
            public Transform GoldCostSection;
            public UILabel GoldCostLabel;
        }
    }
}
