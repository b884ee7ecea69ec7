/*
 * Shows one crafting item assigned to a blacksmith grid cell: a stage counter, a stage progress
 * bar, one quality segment per finished stage and the craft, master craft, destroy, back and
 * confirm actions. Setup stores the cell and the context to return to. It can also place a
 * starting item in the cell through the client crafting manager, then fills the labels and quality
 * dividers that do not change and runs one frame update. After that, PanelFrameStepUpdate
 * refreshes the buttons, the stage display and the quality bar from the current item on each
 * frame. Button handlers send requests through ClientRealmState and switch panels through
 * GamePanelManager. The per-frame methods dereference m_craftingItem, m_cell and
 * m_blacksmithStructure, so they rely on Setup having found an item in the cell.
 */
using System;
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient
{
    public class CraftingItemPanel : GamePanel
    {
        /// <summary>
        /// True while the item was only placed in the cell locally by Setup. The first craft or
        /// master craft click sends the set-item request and clears it, and Confirm destroys the
        /// item while it is still true.
        /// </summary>
        private bool m_craftStart;
        private GridCell m_cell;
        /// <summary>
        /// When not null, Back returns to unit selection for this cell. It is passed on again when
        /// a destroy is cancelled.
        /// </summary>
        private GridCell m_unitSelectionCell;
        /// <summary>
        /// Used as the Back target when there is no unit selection cell, and passed back to the
        /// unit customization panel.
        /// </summary>
        private MilitaryConfig.Unit m_customizingUnit;
        private CraftingItem m_craftingItem;
        private ClientBlacksmithStructure m_blacksmithStructure;
        /// <summary>
        /// Both costs are recomputed every frame in UpdateButtons for the current stage, and the
        /// disabled-click handlers read them.
        /// </summary>
        private ConstructionCost m_craftingCost;
        private ConstructionCost m_masterCraftingCost;
        /// <summary>
        /// Kept so PostRealmDeserialization and a cancelled destroy can call Setup again with the
        /// same index.
        /// </summary>
        private CraftingItemType m_startingItemType;
        private int m_startingItemIndex;

        private readonly UILabel m_stageLabel;
        /// <summary>
        /// One timer label per crafting stage, with five stages in all. Only the current stage's
        /// label is shown.
        /// </summary>
        private readonly UILabel[] m_stageTimerLabels = new UILabel[5];

        private readonly UICostButton m_craftButton;
        private readonly UICostButton m_masterCraftButton;
        private readonly UIButton m_backButton;
        private readonly UIButton m_destroyButton;
        private readonly UILabel m_craftingMaterialValueLabel;

        private readonly UIScrollBar m_stageBar;
        private readonly UIWidget m_qualityFrameWidget;

        /// <summary>
        /// Three dividers mark the borders between the four quality bands: scrap, normal, good and
        /// perfect.
        /// </summary>
        private readonly UISprite[] m_qualityDividers = new UISprite[3];
        /// <summary>
        /// One bar segment per stage, laid end to end to show the quality gathered so far.
        /// </summary>
        private readonly UISprite[] m_qualityBars = new UISprite[5];
        private readonly UILabel m_scrapLabel;
        private readonly UILabel m_normalLabel;
        private readonly UILabel m_goodLabel;
        private readonly UILabel m_perfectLabel;

        private readonly UILabel m_qualityHeaderLabel;
        private readonly UISprite m_equipmentIconSprite;
        private readonly UISprite m_unitIconSprite;
        private readonly UILabel m_itemTitleLabel;

        /// <summary>
        /// Flash state for the newest quality segment. The index of the flashed segment is stored
        /// on the blacksmith structure, not here.
        /// </summary>
        private bool m_qualityBarFlashing = false;
        private float m_flashingTimer = 0f;

        private readonly UILabel m_titleLabel;

        public CraftingItemPanel(GamePanelManager panelManager) : base(panelManager, GamePanelType.CraftingItemPanel)
        {
            // The title text is replaced every frame in PanelFrameStepUpdate.
            m_titleLabel = InitialiseLabel("PanelTitle", LocalizedStringID.Crafting_Title_Crafting);
            m_itemTitleLabel = InitialiseLabel("TitleLabel", LocalizedStringID.Crafting_ItemBeingCrafted);

            m_qualityHeaderLabel = InitialiseLabel("QualityHeaderLabel", LocalizedStringID.Crafting_WeaponQuality);

            m_scrapLabel = InitialiseLabel("QualityName0", LocalizedStringID.Crafting_Quality_Scrap);
            m_normalLabel = InitialiseLabel("QualityName1", LocalizedStringID.Crafting_Quality_Normal);
            m_goodLabel = InitialiseLabel("QualityName2", LocalizedStringID.Crafting_Quality_Good);
            m_perfectLabel = InitialiseLabel("QualityName3", LocalizedStringID.Crafting_Quality_Perfect);

            InitialiseLabel("CraftingMaterialLabel", LocalizedStringID.Crafting_CraftingMaterial);
            // The material value label also works as a button that explains how to get crafting
            // material.
            InitialiseButton("CraftingMaterialValueLabel", OnCraftingMaterialValueClicked);
            m_craftingMaterialValueLabel = GetLabel("CraftingMaterialValueLabel");

            m_stageLabel = GetLabel("StageLabel");

            m_equipmentIconSprite = GetSprite("EquipmentSprite");
            m_unitIconSprite = GetSprite("UnitSprite");

            // Each action button gets a second callback for clicks while it is disabled, which
            // tells the player why it is disabled.
            m_destroyButton = InitialiseButton("DestroyButton", OnDestroyClick, OnDestroyClickedWhenDisabled, "DestroyLabel", LocalizedStringID.Crafting_Action_Destroy);
            m_craftButton = InitialiseCostButton("CraftButton", OnCraftButtonClicked, OnCraftButtonClickedWhenDisabled, "CraftButtonLabel", LocalizedStringID.Crafting_Action_Craft, "CraftButtonValueLabel");
            m_masterCraftButton = InitialiseCostButton("MasterCraftButton", OnMasterCraftClicked, OnMasterCraftButtonClickedWhenDisabled, "MasterCraftLabel", LocalizedStringID.Crafting_Action_MasterCraft, "MasterCraftValueLabel");
            InitialiseButton("Confirm", OnConfirmClick);
            // Back starts bound to the crafting setup; Setup rebinds it for each context.
            m_backButton = InitialiseButton("Back", OnBackToCraftingSetupClick);

            m_qualityFrameWidget = TransformHelpers.FindIncludingInactive(Transform, "QualityFrame").GetComponent<UIWidget>();
            m_stageBar = TransformHelpers.FindIncludingInactive(Transform, "StageScrollBar").GetComponent<UIScrollBar>();
            m_qualityDividers[0] = GetSprite("QualityDivider0");
            m_qualityDividers[1] = GetSprite("QualityDivider1");
            m_qualityDividers[2] = GetSprite("QualityDivider2");
            // Index i of both arrays matches stage index i. FindIncludingInactive is used because
            // these objects may be inactive when the panel is built.
            for (int i = 0; i < 5; i++)
            {
                m_qualityBars[i] = TransformHelpers.FindIncludingInactive(Transform, "QualityBar" + i).GetComponent<UISprite>();
                m_stageTimerLabels[i] = TransformHelpers.FindIncludingInactive(Transform, "StageTimer" + i).GetComponent<UILabel>();
            }
        }

        public bool IsStartingCraft
        {
            get { return m_craftStart; }
        }

        public override void Hide(bool fade = false)
        {
            // Does nothing if the panel is already hidden, so the cleanup below runs at most once
            // per showing.
            if (m_state != StateType.Hidden)
            {
                base.Hide(fade);
                // When the cell is not crafting and no stage has finished yet (stage index 0), the
                // item is cleared from the cell, so an item that was placed but never worked on
                // does not stay there.
                if (m_cell != null && !m_cell.IsCrafting && ClientRealmState.ClientCraftingManager != null)
                {
                    CraftingItem item = ClientRealmState.ClientCraftingManager.GetCraftingItem(m_cell);
                    if (item != null && item.CurrentStageIndex == 0)
                    {
                        ClientRealmState.IssueClearCraftingItemFromCellRequest(m_cell);
                    }
                }
            }
        }

        public override void PostRealmDeserialization(int ackID)
        {
            // Rebuilds the panel from the stored context after the realm state is reloaded. It
            // passes None as the starting type so the item in the cell is only read again and not
            // replaced.
            Setup(m_cell, m_craftStart, CraftingItemType.None, m_startingItemIndex, m_customizingUnit, m_unitSelectionCell);
        }

        public void Setup(GridCell cell, bool craftStart, CraftingItemType startingItemType, int startingItemIndex, MilitaryConfig.Unit customizingUnit, GridCell unitSelectionCell)
        {
            m_cell = cell;
            m_craftStart = craftStart;

            m_startingItemType = startingItemType;
            m_startingItemIndex = startingItemIndex;

            m_customizingUnit = customizingUnit;

            m_unitSelectionCell = unitSelectionCell;

            // Back target priority: unit selection cell first, then customizing unit, then the
            // crafting setup panel.
            if (unitSelectionCell != null)
            {
                m_backButton.GetComponent<UIButtonClick>().OnClicked = OnBackToUnitSelectionClick;
            }
            else if (customizingUnit != null)
            {
                m_backButton.GetComponent<UIButtonClick>().OnClicked = OnBackToUnitCustomizationClick;
            }
            else
            {
                m_backButton.GetComponent<UIButtonClick>().OnClicked = OnBackToCraftingSetupClick;
            }

            var craftingManager = ClientRealmState.ClientCraftingManager;

            // A starting type places the item in the cell locally before it is read back below.
            // The matching server request is sent by the craft handlers while m_craftStart is
            // true.
            if (startingItemType != CraftingItemType.None)
            {
                ClientRealmState.ClientCraftingManager.SetCraftingItemToCell(m_cell, startingItemType, startingItemIndex);
            }

            m_craftingItem = craftingManager.GetCraftingItem(cell);

            // With no item in the cell nothing is set up, and the fields from the previous setup
            // stay as they were.
            if (m_craftingItem != null)
            {
                // The cast gives null if the structure is not a ClientBlacksmithStructure, and
                // UpdateQualityBar dereferences it.
                m_blacksmithStructure = m_cell.Structure as ClientBlacksmithStructure;

                m_itemTitleLabel.text = LanguageManager.GetLocalizedString(CraftingItem.GetNameID(m_craftingItem.Type, m_craftingItem.ItemIndex));
                m_qualityHeaderLabel.text = LanguageManager.GetLocalizedString(ClientCraftingManager.GetQualityTitle(m_craftingItem.Type, m_craftingItem.ItemIndex));

                // Chooses the equipment icon or the unit portrait, and whether the Good and
                // Perfect labels are shown. Types not listed leave both as they were.
                switch (m_craftingItem.Type)
                {
                    case CraftingItemType.Troopsequipments:
                    case CraftingItemType.Medals:
                        NGUITools.SetActive(m_equipmentIconSprite.gameObject, true);
                        NGUITools.SetActive(m_unitIconSprite.gameObject, false);
                        // Troop equipment is shown with its Good-quality sprite. Medals use the
                        // medal type's sprite.
                        m_equipmentIconSprite.spriteName = (m_craftingItem.Type == CraftingItemType.Troopsequipments) ?
                            ClientCraftingManager.GetEquipmentItemSpriteName(CraftingItem.GetEquipmentType(m_craftingItem.ItemIndex), CraftingQualityType.Good)
                            : EquipmentItemTypeInfo.GetEquipmentItemSpriteName(CraftingItem.GetMedalType(m_craftingItem.ItemIndex));

                        NGUITools.SetActive(m_goodLabel.gameObject, true);
                        NGUITools.SetActive(m_perfectLabel.gameObject, true);
                        break;
                    case CraftingItemType.BattleConsumable:
                        NGUITools.SetActive(m_equipmentIconSprite.gameObject, true);
                        NGUITools.SetActive(m_unitIconSprite.gameObject, false);
                        m_equipmentIconSprite.spriteName = EquipmentItemTypeInfo.GetCraftingBraceletSpriteName();

                        NGUITools.SetActive(m_goodLabel.gameObject, true);
                        NGUITools.SetActive(m_perfectLabel.gameObject, true);
                        break;
                    case CraftingItemType.MilitaryUnit:
                        NGUITools.SetActive(m_equipmentIconSprite.gameObject, false);
                        NGUITools.SetActive(m_unitIconSprite.gameObject, true);
                        // For military units the item index is used directly as a UnitType.
                        UnitType unitType = (UnitType)m_craftingItem.ItemIndex;

                        // Artillery units hide the Good and Perfect labels.
                        NGUITools.SetActive(m_goodLabel.gameObject, !UnitTypeInfo.IsArtillery(unitType));
                        NGUITools.SetActive(m_perfectLabel.gameObject, !UnitTypeInfo.IsArtillery(unitType));

                        m_unitIconSprite.spriteName = UnitTypeInfo.GetPortraitSpriteName(unitType, false);
                        break;
                }

                // Bonus for each quality tier, turned into the label texts below.
                int normalQualityBonus = craftingManager.GetCraftingQualityBonus(m_craftingItem.Type, m_craftingItem.ItemIndex, CraftingQualityType.Normal);

                int pointBased = craftingManager.GetCraftingQualityBonus(m_craftingItem.Type, m_craftingItem.ItemIndex, CraftingQualityType.Good);
                int percentageBased = craftingManager.GetCraftingQualityBonus(m_craftingItem.Type, m_craftingItem.ItemIndex, CraftingQualityType.Perfect);

                CraftingItemType itemType = m_craftingItem.Type;

                // Only the scrap label gets a quality color; the other three are reset to white.
                m_scrapLabel.color = craftingManager.GetCraftingQualityColor(CraftingQualityType.Failed);
                m_normalLabel.color = Color.white;
                m_goodLabel.color = Color.white;
                m_perfectLabel.color = Color.white;

                m_normalLabel.text = craftingManager.GetEquipmentBonusStringForQualityItem(itemType, m_craftingItem.ItemIndex, CraftingQualityType.Normal, normalQualityBonus, LanguageManager);
                m_goodLabel.text = craftingManager.GetEquipmentBonusStringForQualityItem(itemType, m_craftingItem.ItemIndex, CraftingQualityType.Good, pointBased, LanguageManager);
                m_perfectLabel.text = craftingManager.GetEquipmentBonusStringForQualityItem(itemType, m_craftingItem.ItemIndex, CraftingQualityType.Perfect, percentageBased, LanguageManager);

                int width = m_qualityFrameWidget.width;

                var settings = ClientRealmState.BattleSystemSettings.CraftingSettings;

                int scrapToNormal = settings.CraftResultBoundaries[0].Value;
                int normalToGood = settings.CraftResultBoundaries[1].Value;
                int goodToPerfect = settings.CraftResultBoundaries[2].Value;

                // Each divider sits at boundary × frame width / 150, so the frame width stands for
                // a quality scale of 0 to 150. For example, a boundary of 30 in a 300-wide frame
                // puts its divider at x = 60.
                m_qualityDividers[0].transform.localPosition = new Vector3(scrapToNormal * width / 150f, 0f, 0f);
                m_qualityDividers[1].transform.localPosition = new Vector3(normalToGood * width / 150f, 0f, 0f);
                m_qualityDividers[2].transform.localPosition = new Vector3(goodToPerfect * width / 150f, 0f, 0f);

                // A new craft starts with an empty stage bar; otherwise the bar keeps its current
                // size until UpdateStage sets it.
                if (craftStart)
                {
                    m_stageBar.barSize = 0;
                }

                m_stageBar.ForceUpdate();

                // Fills the dynamic parts at once. A zero delta does not move the flash timer
                // forward.
                PanelFrameStepUpdate(0f);
            }
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            // Once the item is done, the title changes to the item type's crafted header.
            m_titleLabel.text = LanguageManager.GetLocalizedString(m_craftingItem != null && m_craftingItem.IsDoneCrafting() ? ClientCraftingManager.GetCraftedHeaderTitle(m_craftingItem.Type, m_craftingItem.ItemIndex) : LocalizedStringID.Crafting_Title_Crafting);

            UpdateButtons();
            UpdateStage();
            UpdateQualityBar(deltaTime);
        }

        private string GetCraftingStringValue(CraftingManager.CraftingType craftingType)
        {
            // Any type other than Craft gets the master craft cost.
            var cost = craftingType == CraftingManager.CraftingType.Craft ? m_craftingCost : m_masterCraftingCost;

            return RealmState.CreateCostString(cost);
        }

        private void UpdateButtons()
        {
            // The material count is refreshed every frame, so it follows resource changes while
            // the panel is open.
            m_craftingMaterialValueLabel.text = ClientRealmState.GetResourceAmount(ResourceType.CraftingMaterial) + " <Craft>";

            // Costs depend on the current stage index, so they are recomputed as stages go
            // forward.
            m_craftingCost = ClientRealmState.ClientCraftingManager.GetCraftingCost(CraftingManager.CraftingType.Craft, m_craftingItem.Type, m_craftingItem.ItemIndex, m_craftingItem.CurrentStageIndex);
            m_masterCraftingCost = ClientRealmState.ClientCraftingManager.GetCraftingCost(CraftingManager.CraftingType.MasterCraft, m_craftingItem.Type, m_craftingItem.ItemIndex, m_craftingItem.CurrentStageIndex);
            m_craftButton.SetValue(GetCraftingStringValue(CraftingManager.CraftingType.Craft));
            m_masterCraftButton.SetValue(GetCraftingStringValue(CraftingManager.CraftingType.MasterCraft));

            // Destroy is disabled once crafting is done. Its disabled-click handler then shows the
            // reason.
            m_destroyButton.isEnabled = !m_craftingItem.IsDoneCrafting();

            bool canAfford = ClientRealmState.CanAfford(m_craftingCost);
            bool canAffordMaster = ClientRealmState.CanAfford(m_masterCraftingCost);
            bool currentlyCrafting = ClientRealmState.ClientCraftingManager.IsCellCurrentlyCrafting(m_cell);

            // Crafting needs a fully staffed cell, no crafting action running, an unfinished item
            // and enough resources for that kind of craft.
            m_craftButton.Button.isEnabled = m_cell.IsFullyStaffed && !currentlyCrafting && !m_craftingItem.IsDoneCrafting() && canAfford;
            m_masterCraftButton.Button.isEnabled = m_cell.IsFullyStaffed && !currentlyCrafting && !m_craftingItem.IsDoneCrafting() && canAffordMaster;

            // Both craft buttons are hidden while a stage is being crafted, not just disabled.
            NGUITools.SetActive(m_craftButton.Button.gameObject, !currentlyCrafting);
            NGUITools.SetActive(m_masterCraftButton.Button.gameObject, !currentlyCrafting);

            // Before the first stage starts, Back is shown instead of Destroy. From then on only
            // Destroy is offered.
            if (m_craftingItem.CurrentStageIndex == 0 && !currentlyCrafting)
            {
                NGUITools.SetActive(m_backButton.gameObject, true);
                NGUITools.SetActive(m_destroyButton.gameObject, false);
            }
            else
            {
                NGUITools.SetActive(m_backButton.gameObject, false);
                NGUITools.SetActive(m_destroyButton.gameObject, true);
            }
        }

        private void UpdateStage()
        {
            bool currentlyCrafting = ClientRealmState.ClientCraftingManager.IsCellCurrentlyCrafting(m_cell);

            // Shows stage 0 of 5 before anything starts, and otherwise the current index plus one,
            // capped at 5. For example, index 2 shows stage 3, and index 5 after the last stage
            // shows 5 of 5.
            m_stageLabel.text = (m_craftingItem.CurrentStageIndex == 0 && !currentlyCrafting)
              ? string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Crafting_CraftingStage), 0, 5)
              : string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Crafting_CraftingStage), System.Math.Min(m_craftingItem.CurrentStageIndex + 1, 5), 5);

            float progress = 0f;
            CellAction currentAction = null;

            if (currentlyCrafting)
            {
                // The crafting cell action is expected to exist whenever the cell reports that it
                // is crafting.
                currentAction = ClientRealmState.GetCellAction(m_cell, CellActionType.Crafting);
                progress = currentAction.Progress;
            }

            if (currentlyCrafting || m_craftingItem.CurrentStageIndex > 0)
            {
                if (currentlyCrafting)
                {
                    // Each finished stage fills one fifth of the bar, and the running action's
                    // progress fills part of the next fifth. For example, index 2 with progress
                    // 0.5 gives 0.4 + 0.1 = 0.5.
                    m_stageBar.barSize = System.Math.Max(0, m_craftingItem.CurrentStageIndex) * 0.2f + progress * 0.2f;
                }
                else
                {
                    m_stageBar.barSize = System.Math.Max(0, m_craftingItem.CurrentStageIndex) * 0.2f;
                }
            }
            else
            {
                m_stageBar.barSize = 0;
            }

            // Only the current stage's timer is active. At index 5 no label matches, so none is
            // shown.
            for (int i = 0; i < 5; ++i)
            {
                bool isCurrentStage = i == m_craftingItem.CurrentStageIndex;
                NGUITools.SetActive(m_stageTimerLabels[i].gameObject, isCurrentStage);
                // The timer text is only set while an action is running with time left; otherwise
                // it is cleared.
                if (isCurrentStage && currentlyCrafting && currentAction.TimeRemaining > 0f)
                {
                    m_stageTimerLabels[i].text = UIManager.FormatTimePartial(currentAction.TimeRemaining, TimeHelpers.TimeFormat.Dynamic);
                }
                else
                {
                    m_stageTimerLabels[i].text = string.Empty;
                }
            }
        }

        private void UpdateQualityBar(float deltaTime)
        {
            // Each of the five stage results is read as an integer number of quality points.
            var qualityList = new System.Collections.Generic.List<int>();

            for (int i = 0; i < 5; ++i)
            {
                qualityList.Add((int)m_craftingItem.StageResults[i]);
            }

            int width = m_qualityFrameWidget.width;

            var lastIndex = -1;

            float barX = 0f;

            for (int i = 0; i < qualityList.Count; i++)
            {
                var quality = qualityList[i];

                // Only finished stages (index below the current stage) with a positive result get
                // a segment. Segments are laid left to right from x = 0.
                if (quality > 0 && i < m_craftingItem.CurrentStageIndex)
                {
                    lastIndex = i;
                    NGUITools.SetActive(m_qualityBars[i].gameObject, true);
                    m_qualityBars[i].transform.localPosition = new Vector3(barX, 0f, 0f);
                    // Uses the same scale of 150 as the dividers, so the end of the last segment
                    // can be compared directly with the quality bands. For example, results 12 and
                    // 8 in a 300-wide frame give widths 24 and 16, with the second segment
                    // starting at x = 24. The width is cut down to a whole number.
                    m_qualityBars[i].width = (int)(quality * width / 150f);
                    // Sprite by stage result: 1 to 10 uses the min segment, 11 to 20 the normal
                    // one, and anything above 20 the max one.
                    if (quality > 0 && quality <= 10)
                    {
                        m_qualityBars[i].spriteName = "RE_crafting_bar_segment_min";
                    }
                    else if (quality > 10 && quality <= 20)
                    {
                        m_qualityBars[i].spriteName = "RE_crafting_bar_segment_normal";
                    }
                    else
                    {
                        m_qualityBars[i].spriteName = "RE_crafting_bar_segment_max";
                    }

                    m_qualityBars[i].color = Color.white;

                    barX += m_qualityBars[i].width;
                }
                else
                {
                    NGUITools.SetActive(m_qualityBars[i].gameObject, false);
                }
            }

            // lastIndex is the newest drawn segment. A flash only starts when it differs from the
            // index stored on the structure, so reopening the panel for the same cell does not
            // play it again.
            if (lastIndex != m_blacksmithStructure.LastQualityBarFlashed && lastIndex >= 0)
            {
                m_qualityBarFlashing = true;
                m_blacksmithStructure.LastQualityBarFlashed = lastIndex;
                m_flashingTimer = 0f;

                m_qualityBars[m_blacksmithStructure.LastQualityBarFlashed].overbright = 1f;
            }

            if (m_qualityBarFlashing)
            {
                m_flashingTimer += deltaTime;

                // Overbright fades from 1 to 0 over the configured highlight length.
                // Mathf.LerpAngle clamps its fraction, so overbright stays at 0 once the time has
                // passed.
                m_qualityBars[m_blacksmithStructure.LastQualityBarFlashed].overbright = Mathf.LerpAngle(1, 0,
                    (m_flashingTimer) / ClientRealm.RealmUISettings.ArmySetupPanelDropHighlightAnimationLength
                    );

                // The flash ends once the timer reaches the animation length. The segment is then
                // left at overbright 0.
                if (m_flashingTimer >= ClientRealm.RealmUISettings.ArmySetupPanelDropHighlightAnimationLength)
                {
                    m_qualityBarFlashing = false;
                }
            }
        }

        private void OnCraftingMaterialValueClicked(GameObject button)
        {
            // The how-to-acquire message is formatted with the player's current crafting material
            // amount.
            ClientRealmState.ShowMessage(string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.CraftingMaterial_Message_HowToAcquire), ClientRealmState.GetResourceAmount(ResourceType.CraftingMaterial)), false, 0f, false);
        }

        private void OnCraftButtonClicked(GameObject button)
        {
            // The item placement is sent before the first craft request, and the flag is cleared
            // so later clicks only send craft requests.
            if (m_craftStart)
            {
                ClientRealmState.IssueSetCraftingItemToCellRequest(m_cell, m_craftingItem.Type, m_craftingItem.ItemIndex);
                m_craftStart = false;
            }
            ClientRealmState.IssueCraftRequest(m_cell, m_craftingItem.Type, m_craftingItem.ItemIndex);
        }

        private void OnMasterCraftClicked(GameObject button)
        {
            // Same order as OnCraftButtonClicked, but it ends with a master craft request.
            if (m_craftStart)
            {
                ClientRealmState.IssueSetCraftingItemToCellRequest(m_cell, m_craftingItem.Type, m_craftingItem.ItemIndex);
                m_craftStart = false;
            }
            ClientRealmState.IssueMasterCraftRequest(m_cell, m_craftingItem.Type, m_craftingItem.ItemIndex);
        }

        private void OnDestroyClick(GameObject button)
        {
            // The confirm panel calls OnDestroyConfirmed or OnDestroyCanceled and is given the
            // item to show.
            var initialiser = new ConfirmDestroyCraftingItemPanelInitialiser(
                    LanguageManager.GetLocalizedString(LocalizedStringID.Crafting_Title_DestroyItemConfirm),
                    LanguageManager.GetLocalizedString(LocalizedStringID.Crafting_Destroy),
                    LanguageManager.GetLocalizedString(LocalizedStringID.Crafting_Action_Destroy),
                    OnDestroyConfirmed,
                    OnDestroyCanceled,
                    m_craftingItem
                );
            GamePanelManager.TryShowConfirmDestroyCraftItemPanel(initialiser);
        }

        private void OnDestroyConfirmed(GameObject button)
        {
            // The cell's crafting reminder icon is removed before the destroy request is sent and
            // the panel is closed.
            ClientRealmState.UIManager.TryRemoveGridCellIcon((ClientGridCell)m_cell, "CraftingReminder");
            ClientRealmState.IssueCraftDestroyRequest(m_cell);
            GamePanelManager.HideCurrentPanel();
        }

        private void OnDestroyCanceled(GameObject button)
        {
            // Cancelling reopens this panel with craftStart false and no starting item, so the
            // item in the cell is kept, and with the same back target as before.
            GamePanelManager.TryShowCraftingItemMenuPanel(m_cell, false, CraftingItemType.None, m_startingItemIndex, m_customizingUnit, m_unitSelectionCell);
        }

        private void OnDestroyClickedWhenDisabled(GameObject button)
        {
            // A message is only shown when the item is finished; otherwise the click does nothing.
            if (m_craftingItem.IsDoneCrafting())
            {
                ClientRealmState.ShowMessage(LocalizedStringID.Crafting_Message_CantDestroy);
            }
        }

        private void OnCraftButtonClickedWhenDisabled(GameObject button)
        {
            ShowDisabledButtonMessage(button, m_craftingCost, LocalizedStringID.Crafting_Message_CantCraft);
        }

        private void OnMasterCraftButtonClickedWhenDisabled(GameObject button)
        {
            ShowDisabledButtonMessage(button, m_masterCraftingCost, LocalizedStringID.Crafting_Message_CantMasterCraft);
        }

        /// <summary>
        /// Gives one reason, checked in order: the item is finished, the cost cannot be paid, then
        /// the cell is not fully staffed.
        /// </summary>
        private void ShowDisabledButtonMessage(GameObject button, ConstructionCost cost, LocalizedStringID cannotCraftStringID)
        {
            if (m_craftingItem.IsDoneCrafting())
            {
                ClientRealmState.ShowMessage(cannotCraftStringID, false);
                return;
            }

            if (!ClientRealmState.CanAfford(cost))
            {
                // Checks whether everything except crafting material can be paid. If so, the
                // message names only the missing material; if not, it names the cost without
                // material. For example, with 50 of another resource and 10 material, where the 50
                // can be paid, only the 10 material is reported.
                var materialCost = new ConstructionCost(cost);
                materialCost.CraftingMaterial = 0;
                if (ClientRealmState.CanAfford(materialCost))
                {
                    cost = new ConstructionCost(ResourceType.CraftingMaterial, cost.CraftingMaterial);
                }
                else
                {
                    cost = materialCost;
                }

                ShowInsufficientResourcesMessage(button, cost, false, false);
                return;
            }

            if (!m_cell.IsFullyStaffed)
            {
                ClientRealmState.ShowMessage(LocalizedStringID.Infopanel_RequiresWorkers);
            }
        }

        private void OnBackToUnitCustomizationClick(GameObject button)
        {
            // Back is only shown at stage 0 with nothing running, so the item destroyed here has
            // no finished stages. The same is true for the other two back handlers.
            GamePanelManager.HideCurrentPanel();
            ClientRealmState.IssueCraftDestroyRequest(m_cell);
            GamePanelManager.TryShowUnitCustomizationPanel(m_customizingUnit, false);
        }

        private void OnBackToUnitSelectionClick(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
            ClientRealmState.IssueCraftDestroyRequest(m_cell);
            GamePanelManager.TryShowUnitSelectionPanel((ClientGridCell)m_unitSelectionCell);
        }

        private void OnBackToCraftingSetupClick(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
            ClientRealmState.IssueCraftDestroyRequest(m_cell);
            GamePanelManager.TryShowCraftingMenuPanel(m_cell);
        }

        private void OnConfirmClick(GameObject button)
        {
            // If the item is finished, its result is marked seen both locally and through an
            // order, and the post-crafting panel follows. If it was never sent to the server, it
            // is destroyed. In any other case the item stays in the cell.
            GamePanelManager.HideCurrentPanel();

            if (m_craftingItem.IsDoneCrafting())
            {
                m_craftingItem.HasSeenResult = true;
                ClientRealmState.IssueCraftingSeenResultOrder(m_cell);
                ClientRealmState.TryShowPostCraftingPanel(m_cell);
            }
            else if (m_craftStart)
            {
                ClientRealmState.IssueCraftDestroyRequest(m_cell);
            }
        }
    }
}
