/*
 * Drives the unit customisation screen: it shows one military unit's stats, rank, skills and
 * equipment, and turns clicks into rank, stat, skill, buy, craft and skill-reset requests on the
 * client realm state. The constructor finds every widget once by object name and wires the click
 * handlers. Setup binds a unit and resets the selection, and PanelFrameStepUpdate then re-reads
 * the unit each frame and redraws every section from it. Click handlers mostly just change the
 * shared selection fields (upgradable type, stat, skill index, equipment tab and row) or issue a
 * command, and the next frame update redraws the screen from those fields. The widgets are laid
 * out in fixed counts throughout: five equipment tabs, four equipment rows, one rank button, four
 * stat buttons and three skill buttons.
 */
using KingdomsRealm;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class UnitCustomizationPanel : GamePanel
    {
        /// <summary>
        /// Length in real seconds of the slide-and-fade-in of the next-skill description;
        /// HideAndRepositionSkillButtons divides the elapsed time by it to get an animation
        /// fraction.
        /// </summary>
        private const float ShowNextSkillDescTime = 0.33f;

        /// <summary>
        /// Confirms the selected rank, stat or skill upgrade; UpdateUpgradablesSection enables it
        /// only when the matching CanUpgrade check returns Possible, and hides it when the result
        /// is MaxedOut or CantUpgrade.
        /// </summary>
        private readonly UIButton m_upgradeButton;

        /// <summary>
        /// Widgets of one selectable upgrade button. PadLock is filled only for the three skill
        /// buttons; for the rank and stat buttons it stays null, so only skill buttons may have
        /// their padlock toggled.
        /// </summary>
        private class StatButton
        {
            public UIButton Button;
            public UISprite Icon;
            public UISprite PadLock;
            public UILabel UpgradeLabel;
        }

        /// <summary>
        /// Widgets of one of the five equipment slot tabs; UpdateCenterTabs brightens Background
        /// and Icon and shows Pip only for the selected tab.
        /// </summary>
        private class EquipmentTab
        {
            public UIWidget Background;
            public UISprite Icon;
            public UISprite Pip;
        }

        /// <summary>
        /// One of the four equipment rows of the selected tab. Being a struct, every copy (in the
        /// array, the dictionary, or the UpdateRow parameter) is separate, but the widget
        /// references inside still point at the same scene objects.
        /// </summary>
        private struct EquipmentRow
        {
            public EquipmentItemType EquipmentItemType;
            public Transform Transform;
            public UILabel Title;
            public UILabel UpgradeValue;
            public UILabel FlavorText;
            public UISprite Background;
            /// <summary>
            /// Fixed row index 0..3 matching the scene object name prefix; compared with
            /// m_selectedEquipmentRow to decide highlighting and which row drives the buy button.
            /// </summary>
            public int Row;
        }

        /// <summary>
        /// What the upgrade confirm button acts on; chosen by OnUpgradeButtonClicked and reset to
        /// Rank whenever a tab is clicked or Setup runs.
        /// </summary>
        private enum UpgradableType
        {
            None,
            Rank,
            Stat,
            Skill
        }

        /// <summary>
        /// Battle setup for the unit type at index 0, fetched in Setup; its Skills array decides
        /// how many skill buttons exist and which skill type each index means.
        /// </summary>
        private BattleSystemSetup.UnitSetup m_unitSetup;

        private readonly UnitCustomizationPanel.StatButton m_rankButton;

        private readonly UnitCustomizationPanel.StatButton m_attackButton;

        private readonly UnitCustomizationPanel.StatButton m_defenceButton;

        private readonly UnitCustomizationPanel.StatButton m_chargeButton;

        private readonly UnitCustomizationPanel.StatButton m_rangeAttackButton;

        private readonly UnitCustomizationPanel.StatButton m_skillButton0;

        private readonly UnitCustomizationPanel.StatButton m_skillButton1;

        private readonly UnitCustomizationPanel.StatButton m_skillButton2;

        private readonly UIButton m_resetSkillButton;

        private readonly UISprite m_resetSkillIcon;

        private readonly UILabel m_resetSkillValue;

        /// <summary>
        /// Space plus the localised experience suffix, appended to experience numbers, e.g. a cost
        /// of 150 becomes "150" followed by this text.
        /// </summary>
        private readonly string m_expPostFixString;

        /// <summary>
        /// ID of the bound unit; PanelFrameStepUpdate uses it to fetch m_unit again every frame.
        /// </summary>
        private int m_unitID;

        /// <summary>
        /// Current unit record, refreshed each frame from the realm state's military config by
        /// m_unitID.
        /// </summary>
        private MilitaryConfig.Unit m_unit;

        private readonly UILabel m_unitDetailsStatusLabel;

        private readonly UILabel m_unitDetailsCountLabel;

        private readonly UILabel m_unitDetailsAttack;

        private readonly UILabel m_unitDetailsDefence;

        private readonly UILabel m_unitDetailsCharge;

        private readonly UILabel m_unitDetailsRangeValue;

        private readonly UISprite m_unitDetailsRangeIcon;

        private readonly UILabel m_unitExperience;

        private readonly UILabel m_upgradeExperienceValue;

        private readonly UILabel m_upgradeTitle;

        private readonly UILabel m_upgradeFlavorText;

        private readonly UISprite m_unitPortraitSprite;

        private readonly UIGridExtended m_equipmentGrid;

        private readonly UILabel m_unitDescriptionText;

        /// <summary>
        /// Five tabs, indexed by equipment slot; the index is passed as the tab to the battle
        /// settings lookups.
        /// </summary>
        private readonly UnitCustomizationPanel.EquipmentTab[] m_equipmentTabs;

        private readonly UnitCustomizationPanel.EquipmentRow[] m_equipmentRows;

        /// <summary>
        /// Maps a row's background GameObject to a copy of its row taken in the constructor;
        /// OnSelectRow only reads Row from it, which never changes after construction.
        /// </summary>
        private readonly Dictionary<GameObject, UnitCustomizationPanel.EquipmentRow> m_rowDictionary;

        /// <summary>
        /// All eight upgrade buttons in fixed order: 0 rank, 1 to 4 attack, defence, charge and
        /// range attack, 5 to 7 skills 0 to 2; UpdateCenterTabs walks all eight.
        /// </summary>
        private readonly UnitCustomizationPanel.StatButton[] m_statButtons;

        /// <summary>
        /// The next three hold localised format strings for tier 1, 2 and 3 equipment titles;
        /// GetEquipmentTitle fills their placeholder with the base item name.
        /// </summary>
        private readonly string m_superiorText;

        private readonly string m_epicText;

        private readonly string m_legendaryText;

        private readonly UILabel m_skillTitleLabel;

        private readonly UIButton m_buyButton;

        private readonly UIButton m_craftButton;

        private readonly UILabel m_buyButtonValue;

        private readonly UILabel m_buyButtonLabel;

        private readonly UIButtonClick m_backOrExitButton;

        private readonly UIGridExtended m_buttonGrid;

        private readonly UIGridExtended m_statsGrid;

        private readonly UIGridExtended m_skillsGrid;

        private readonly UIGridExtended m_unitDetailsGrid;

        private readonly UILabel m_unitNameLabel;

        private readonly UILabel m_buyButtonStatus;

        /// <summary>
        /// Section headers above the equipment rows (equipped, equippable, purchasable);
        /// UpdateEquipmentSection shows each only when its section holds at least one visible row.
        /// </summary>
        private readonly Transform[] m_skillSeparator = new Transform[3];

        private UnitCustomizationPanel.UpgradableType m_selectedUpgradableType;

        private StatType m_selectedStatType;

        private int m_selectedSkillIndex;

        private int m_selectedEquipmentRow;

        /// <summary>
        /// Button GameObject currently highlighted in the upgrades area; UpdateCenterTabs compares
        /// each button's UIButton against this object's UIButton.
        /// </summary>
        private GameObject m_selectedStatButtonTransform;

        /// <summary>
        /// Selected equipment slot 0..4; it picks which slot's items fill the rows and which slot
        /// is tested for the equipped item.
        /// </summary>
        private int m_selectedEquipmentTab;

        /// <summary>
        /// The four stat limits below are recomputed every frame for the unit's type, tier and
        /// rank; a limit of 0 makes the stat button show "-".
        /// </summary>
        private int m_maxAttackUpgradeLevel;

        private int m_maxDefenceUpgradeLevel;

        private int m_maxChargeUpgradeLevel;

        private int m_maxRangeAttackUpgradeLevel;

        /// <summary>
        /// Chooses where the back button goes (army setup or straight back to the realm) and is
        /// passed on when the panel is reopened after a skill reset.
        /// </summary>
        private bool m_returnToArmySetupScreen;

        /// <summary>
        /// Per-frame counts of visible rows in the equipped, equippable and purchasable sections;
        /// reset at the start of UpdateEquipmentSection and increased by UpdateRow.
        /// </summary>
        private int m_equipmentsInUse;

        private int m_equipmentsAvailable;

        private int m_equipmentsPurchasable;

        /// <summary>
        /// Real time at which the next-skill description started showing, or -1 while it is hidden;
        /// the property below treats any value of 0 or more as shown.
        /// </summary>
        private float m_showNextSkillDescTime=-1f;

        /// <summary>
        /// Resting local x of the description's first child, read in the constructor; the slide-in
        /// ends at this position.
        /// </summary>
        private readonly float m_nextSkillDescStart;

        private readonly GameObject m_nextSkillDesc;

        private readonly UILabel m_nextSkillText;

        /// <summary>
        /// Visibility flag for the next-skill description, kept as a start time. Setting true only
        /// records the time when it was hidden, so the per-frame set from UpdateUpgradablesSection
        /// does not restart the animation; setting false resets it to -1 so the next show animates
        /// again.
        /// </summary>
        private bool ShowNextSkillDesc
        {
            get
            {
                return this.m_showNextSkillDescTime >= 0f;
            }
            set
            {
                if (value && this.m_showNextSkillDescTime < 0f)
                {
                    this.m_showNextSkillDescTime = Time.realtimeSinceStartup;
                }
                else if (!value && this.m_showNextSkillDescTime >= 0f)
                {
                    this.m_showNextSkillDescTime = -1f;
                }
            }
        }

        /// <summary>
        /// Builds the panel once: looks up every label, sprite, grid and button by scene object
        /// name, fills fixed localised headers, and attaches click handlers. Any renamed scene
        /// object would break the matching lookup here and the name switches in the click handlers.
        /// </summary>
        public UnitCustomizationPanel(GamePanelManager panelManager) : base(panelManager, GamePanelType.UnitCustomizationPanel, null)
        {
            base.SetTitle(LocalizedStringID.UnitCustomise_Title);
            this.m_unitNameLabel = this.GetLabel("LeftSectionTitleLabel", null);
            this.m_unitExperience = this.GetLabel("MiddleTitleLabel", null);
            this.m_unitDetailsStatusLabel = this.GetLabel("StatusValue", null);
            this.m_unitDetailsCountLabel = this.GetLabel("RankValue", null);
            this.m_unitDetailsAttack = this.GetLabel("AttackValue", null);
            this.m_unitDetailsDefence = this.GetLabel("DefenceValue", null);
            this.m_unitDetailsCharge = this.GetLabel("ChargeValue", null);
            this.m_unitDetailsRangeValue = this.GetLabel("RangeAttackValue", null);
            this.m_unitDescriptionText = this.GetLabel("UnitDescriptionLabel", null);
            this.m_skillTitleLabel = this.GetLabel("SkillsTitleLabel", null);
            this.m_unitDetailsRangeIcon = this.GetSprite("5RangeAttackIcon", null);
            this.m_unitPortraitSprite = this.GetSprite("Thumbnail", null);
            base.InitialiseLabel("RightSectionTitleLabel", LocalizedStringID.UnitCustomise_Header_Equipment, null);
            base.InitialiseLabel("0StatusLabel", LocalizedStringID.UnitCustomise_SubHeader_Status, null);
            base.InitialiseLabel("1RankLabel", LocalizedStringID.UnitCustomise_SubHeader_Soldiers, null);
            base.InitialiseLabel("NextSkillTitle", LocalizedStringID.ArmySetup_Header_NextRank, null);
            // Cached once, so the suffix follows the language active when the panel is built.
            this.m_expPostFixString = " " + this.LanguageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Header_EXP);

            // Tab objects are named "0Equipment" to "4Equipment"; OnEquipmentTabClicked parses
            // exactly these names back into the tab index.
            this.m_equipmentTabs = new UnitCustomizationPanel.EquipmentTab[5];
            for (int i = 0; i < 5; i++)
            {
                this.m_equipmentTabs[i] = new UnitCustomizationPanel.EquipmentTab
                {
                    Background = TransformHelpers.FindIncludingInactive(base.Transform, i + "Equipment").GetComponent<UIWidget>(),
                    Icon = this.GetSprite(i + "EquipmentIcon", null),
                    Pip = this.GetSprite(i + "EquipmentPip", null)
                };
                // Every tab shares one handler, which tells the tabs apart by the clicked object's
                // name.
                this.m_equipmentTabs[i].Background.GetComponent<UIButtonClick>().OnClicked = this.OnEquipmentTabClicked;
            }

            // Rows are named "0RowElement" to "3RowElement" at first; UpdateRow later renames each
            // row's transform to carry its section digit.
            this.m_equipmentRows = new UnitCustomizationPanel.EquipmentRow[4];
            this.m_rowDictionary = new Dictionary<GameObject, UnitCustomizationPanel.EquipmentRow>();
            for (int j = 0; j < 4; j++)
            {
                UnitCustomizationPanel.EquipmentRow equipmentRow = new EquipmentRow()
                {
                    Transform = TransformHelpers.FindIncludingInactive(base.Transform, j + "RowElement").transform,
                    Background = this.GetSprite(j + "RowBackground", null),
                    UpgradeValue = this.GetLabel(j + "RowUpgradeValue", null),
                    Title = this.GetLabel(j + "RowTitle", null),
                    FlavorText = this.GetLabel(j + "RowFlavorText", null),
                    Row = j
                };

                // Rows are selected by clicking their background, so the dictionary is keyed by
                // that background object.
                equipmentRow.Background.GetComponent<UIButtonClick>().OnClicked = this.OnSelectRow;
                this.m_rowDictionary[equipmentRow.Background.gameObject] = equipmentRow;
                this.m_equipmentRows[j] = equipmentRow;
            }

            this.m_equipmentGrid = TransformHelpers.FindIncludingInactive(base.Transform, "RowGrid").GetComponent<UIGridExtended>();
            // Button names here must match the cases in OnUpgradeButtonClicked, which tells the
            // buttons apart by name; only skill buttons get a padlock sprite.
            this.m_rankButton = this.CreateUpgradeButton("RankButton", "RankButtonIcon", "RankButtonValue", null);
            this.m_attackButton = this.CreateUpgradeButton("0StatButton", "0StatButtonIcon", "0StatButtonValue", null);
            this.m_defenceButton = this.CreateUpgradeButton("1StatButton", "1StatButtonIcon", "1StatButtonValue", null);
            this.m_chargeButton = this.CreateUpgradeButton("2StatButton", "2StatButtonIcon", "2StatButtonValue", null);
            this.m_rangeAttackButton = this.CreateUpgradeButton("3StatButton", "3StatButtonIcon", "3StatButtonValue", null);
            this.m_skillButton0 = this.CreateUpgradeButton("0SkillButton", "0SkillButtonIcon", "0SkillButtonValue", "0SkillButtonPadLock");
            this.m_skillButton1 = this.CreateUpgradeButton("1SkillButton", "1SkillButtonIcon", "1SkillButtonValue", "1SkillButtonPadLock");
            this.m_skillButton2 = this.CreateUpgradeButton("2SkillButton", "2SkillButtonIcon", "2SkillButtonValue", "2SkillButtonPadLock");
            this.m_resetSkillButton = base.InitialiseButton("ResetSkillButton", this.OnResetSkillButtonClicked, this.OnResetSkillButtonClickedWhenDisabled, null, 0, null);
            this.m_resetSkillIcon = this.GetSprite("ResetSkillIcon", null);
            this.m_resetSkillValue = this.GetLabel("ResetSkillValue", null);
            // Order here is relied on by UpdateCenterTabs, which loops over all eight entries.
            this.m_statButtons = new UnitCustomizationPanel.StatButton[8];
            this.m_statButtons[0] = this.m_rankButton;
            this.m_statButtons[1] = this.m_attackButton;
            this.m_statButtons[2] = this.m_defenceButton;
            this.m_statButtons[3] = this.m_chargeButton;
            this.m_statButtons[4] = this.m_rangeAttackButton;
            this.m_statButtons[5] = this.m_skillButton0;
            this.m_statButtons[6] = this.m_skillButton1;
            this.m_statButtons[7] = this.m_skillButton2;
            this.m_skillSeparator[0] = TransformHelpers.FindIncludingInactive(base.Transform, "0Row");
            this.m_skillSeparator[1] = TransformHelpers.FindIncludingInactive(base.Transform, "1Row");
            this.m_skillSeparator[2] = TransformHelpers.FindIncludingInactive(base.Transform, "2Row");
            base.InitialiseLabel("0RowLabel", LocalizedStringID.UnitCustomise_SubHeader_Equipped, null);
            base.InitialiseLabel("1RowLabel", LocalizedStringID.UnitCustomise_SubHeader_Equippable, null);
            base.InitialiseLabel("2RowLabel", LocalizedStringID.UnitCustomise_SubHeader_Purchasable, null);
            base.InitialiseLabel("ResetSkillLabel", LocalizedStringID.UnitCustomise_ResetSkill, null);
            TransformHelpers.FindIncludingInactive(base.Transform, "StatsTitleLabel").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_SubHeader_Attributes);
            TransformHelpers.FindIncludingInactive(base.Transform, "RankTitleLabel").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_SubHeader_Rank);
            this.m_upgradeTitle = TransformHelpers.FindIncludingInactive(base.Transform, "UpgradeTitle").GetComponent<UILabel>();
            this.m_upgradeFlavorText = TransformHelpers.FindIncludingInactive(base.Transform, "UpgradeDescriptionLabel").GetComponent<UILabel>();
            this.m_upgradeExperienceValue = TransformHelpers.FindIncludingInactive(base.Transform, "UpgradeButtonExpValue").GetComponent<UILabel>();
            this.m_statsGrid = TransformHelpers.FindIncludingInactive(base.Transform, "StatsGrid").GetComponent<UIGridExtended>();
            this.m_skillsGrid = TransformHelpers.FindIncludingInactive(base.Transform, "SkillsGrid").GetComponent<UIGridExtended>();
            this.m_unitDetailsGrid = TransformHelpers.FindIncludingInactive(base.Transform, "Content").GetComponent<UIGridExtended>();
            this.m_buttonGrid = TransformHelpers.FindIncludingInactive(base.Transform, "Buttons").GetComponent<UIGridExtended>();
            this.m_backOrExitButton = TransformHelpers.FindIncludingInactive(base.Transform, "BackOrExit").GetComponent<UIButtonClick>();
            // Failed clicks on a disabled upgrade button go to OnUpgradeSkillClickedWhenDisabled,
            // which explains why rank, stat or skill upgrading is blocked.
            this.m_upgradeButton = base.InitialiseButton("2UpgradeButton", this.OnUpgradeConfirmButtonClicked, this.OnUpgradeSkillClickedWhenDisabled, LocalizedStringID.UI_Action_Upgrade);
            this.m_buyButton = base.InitialiseButton("4BuyButton", this.OnBuyClicked, this.OnBuyClickedWhenDisabled, null, 0, null);
            this.m_buyButtonValue = this.GetLabel("4BuyButtonValue", null);
            this.m_buyButtonStatus = this.GetLabel("4BuyButtonStatus", null);
            this.m_buyButtonLabel = base.InitialiseLabel("4BuyButtonLabel", LocalizedStringID.UI_Action_Buy, null);
            this.m_superiorText = LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Equipment_Superior);
            this.m_epicText = LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Equipment_Epic);
            this.m_legendaryText = LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Equipment_Legendary);
            this.m_craftButton = base.InitialiseButton("CraftButton", this.OnCraftButtonClicked, this.OnCraftButtonClickedDisabled, LocalizedStringID.Crafting_Action_Craft);
            this.m_nextSkillDesc = TransformHelpers.FindIncludingInactive(base.Transform, "NextSkillDesc").gameObject;
            // Stores where the first child sits in the scene so the slide-in animation knows its
            // end point.
            this.m_nextSkillDescStart = this.m_nextSkillDesc.transform.GetChild(0).localPosition.x;
            this.m_nextSkillText = TransformHelpers.FindIncludingInactive(this.m_nextSkillDesc.transform, "NextSkillText").GetComponent<UILabel>();
        }

        /// <summary>
        /// Selects the clicked equipment row, or -1 for an unknown object; with -1 no row is
        /// highlighted and UpdateRow never updates the buy button for any row.
        /// </summary>
        private void OnSelectRow(GameObject button)
        {
            if (this.m_rowDictionary.ContainsKey(button))
            {
                this.m_selectedEquipmentRow = this.m_rowDictionary[button].Row;
                return;
            }
            this.m_selectedEquipmentRow = -1;
        }

        /// <summary>
        /// Looks up a button, its icon, its value label and, when a name is given, its padlock, and
        /// routes the button's clicks to OnUpgradeButtonClicked.
        /// </summary>
        private UnitCustomizationPanel.StatButton CreateUpgradeButton(string button, string icon, string label, string padLock = null)
        {
            UnitCustomizationPanel.StatButton statButton = new UnitCustomizationPanel.StatButton()
            {
                Button = TransformHelpers.FindIncludingInactive(base.Transform, button).GetComponent<UIButton>(),
                Icon = TransformHelpers.FindIncludingInactive(base.Transform, icon).GetComponent<UISprite>(),
                UpgradeLabel = TransformHelpers.FindIncludingInactive(base.Transform, label).GetComponent<UILabel>()
            };
            if (padLock != null)
            {
                statButton.PadLock = TransformHelpers.FindIncludingInactive(base.Transform, padLock).GetComponent<UISprite>();
            }
            statButton.Button.GetComponent<UIButtonClick>().OnClicked = this.OnUpgradeButtonClicked;
            return statButton;
        }

        /// <summary>
        /// Binds the panel to a unit and resets all selection state: rank button selected, tab 0
        /// and its default row. It must set m_unitSetup before HideAndRepositionSkillButtons, which
        /// reads its Skills, and it ends with an immediate frame update so the panel is filled
        /// before the first real frame.
        /// </summary>
        public void Setup(MilitaryConfig.Unit unit, bool returnToArmySetupScreen)
        {
            this.m_unitID = unit.ID;
            // The unit is read again from the realm state by ID rather than keeping the passed
            // instance; m_unit is replaced again each frame anyway.
            this.m_unit = this.ClientRealmState.MilitaryConfig.GetUnit(this.m_unitID);
            this.m_unitSetup = this.m_clientRealm.BattleSystemSettings.GetUnitSetup(unit.Type, 0);
            this.m_returnToArmySetupScreen = returnToArmySetupScreen;
            // The back button's sprite and handler both follow the return flag: back to army
            // setup, or close and return to the realm.
            this.m_backOrExitButton.GetComponent<UISprite>().spriteName = (returnToArmySetupScreen ? "RE_menu_button_back" : "RE_panel_cancel_button");
            if (this.m_returnToArmySetupScreen)
            {
                this.m_backOrExitButton.OnClicked = this.OnBackToArmyClicked;
            }
            else
            {
                this.m_backOrExitButton.OnClicked = this.OnBackToRealmClicked;
            }
            this.m_unitPortraitSprite.spriteName = UnitTypeInfo.GetPortraitSpriteName(this.m_unit.Type, false);
            this.m_rankButton.Icon.spriteName = UnitCustomizationPanel.GetRankIconSprite(this.m_unit.RankIndex);
            this.HideAndRepositionSkillButtons();
            this.m_unitDescriptionText.text = this.ClientRealmState.GetUnitDescriptionString(this.m_unit.Type);
            this.m_upgradeButton.isEnabled = false;
            // Row indices are fixed to 0..3 again; the array holds structs, so the element is
            // written in place.
            for (int i = 0; i < 4; i++)
            {
                this.m_equipmentRows[i].Row = i;
            }
            this.m_selectedStatButtonTransform = this.m_rankButton.Button.gameObject;
            this.m_selectedUpgradableType = UnitCustomizationPanel.UpgradableType.Rank;
            // Tab icons get their generic slot sprites here; UpdateCenterTabs sets sprites and
            // highlight again each frame, swapping in the medal sprite when a medal is equipped.
            for (int j = 0; j < 5; j++)
            {
                this.m_equipmentTabs[j].Icon.spriteName = this.GetSpriteNameForEquipmentTab(j);
                this.m_equipmentTabs[j].Icon.overbright = (float)((j == this.m_selectedEquipmentTab) ? 1 : 0);
            }
            this.m_equipmentGrid.animateSmoothly = false;
            // Range attack widgets exist only for ranged unit types; the grids are repositioned
            // afterwards so the hidden entries leave no gap.
            if (UnitTypeInfo.IsRangedUnit(this.m_unit.Type))
            {
                NGUITools.SetActive(this.m_unitDetailsRangeIcon.gameObject, true);
                NGUITools.SetActive(this.m_rangeAttackButton.Button.gameObject, true);
                NGUITools.SetActive(this.m_unitDetailsRangeValue.gameObject, true);
            }
            else
            {
                NGUITools.SetActive(this.m_unitDetailsRangeIcon.gameObject, false);
                NGUITools.SetActive(this.m_rangeAttackButton.Button.gameObject, false);
                NGUITools.SetActive(this.m_unitDetailsRangeValue.gameObject, false);
            }
            this.m_unitDetailsGrid.Reposition();
            this.m_statsGrid.Reposition();
            this.m_selectedEquipmentTab = 0;
            this.m_selectedEquipmentRow = 0;
            // Passing null keeps the tab set just above (0) while filling the rows' item types and
            // choosing the default row.
            this.OnEquipmentTabClicked(null);
            this.PanelFrameStepUpdate(0f);
        }

        /// <summary>
        /// Enables the craft button when a blacksmith can be evaluated and the unit craft action is
        /// allowed. A blacksmith is looked up only when no crafting is running or the running
        /// crafting cell is the selected cell. The padlock depends only on whether crafting is
        /// unlocked, separately from the enabled state.
        /// </summary>
        private void UpdateCraftButton()
        {
            bool unlocked = this.ClientRealmState.GatedContent.IsUnlocked(GatedContentType.Crafting);
            GridCell craftingCell = (this.ClientRealmState.ActiveCraftingCell == null || this.ClientRealmState.ActiveCraftingCell == this.ClientRealmState.SelectedCell) ? this.ClientRealmState.GetBestCraftingBlacksmith() : null;
            bool enabled = craftingCell != null && PlayerActionEvaluator.EvaluateStructureAction(this.ClientRealmState, craftingCell, StructureCapability.UnitCraftMenu, false).CanPerform;
            this.m_craftButton.isEnabled = enabled;
            UISprite padlock = TransformHelpers.FindIncludingInactive(this.m_craftButton.transform, "Padlock").GetComponent<UISprite>();
            padlock.gameObject.SetActive(!unlocked);
        }

        /// <summary>
        /// Shows the skill buttons the unit may use and animates the next-skill description. If any
        /// of the three skills has a rank above 0, only ranked skills stay visible; if none is
        /// ranked, every skill in the unit setup is shown, e.g. ranks 0,2,0 show only skill 1,
        /// while 0,0,0 show all. Buttons past Skills.Length are always hidden.
        /// </summary>
        private void HideAndRepositionSkillButtons()
        {
            bool anySkillRanked = false;
            for (int i = 0; i < 3; i++)
            {
                int skillRank = this.m_unit.GetSkillRank(i);
                if (skillRank > 0)
                {
                    anySkillRanked = true;
                    break;
                }
            }
            // Local array so the three skill buttons can be handled by index in the loop below.
            UnitCustomizationPanel.StatButton[] skillButtons = new UnitCustomizationPanel.StatButton[]
            {
                this.m_skillButton0,
                this.m_skillButton1,
                this.m_skillButton2
            };
            for (int i = 0; i < 3; i++)
            {
                if (i >= this.m_unitSetup.Skills.Length)
                {
                    NGUITools.SetActive(skillButtons[i].Button.gameObject, false);
                }
                else if (this.m_unit.GetSkillRank(i) > 0 || !anySkillRanked)
                {
                    skillButtons[i].Icon.spriteName = SkillTypeInfo.RealmSpriteName(this.m_unitSetup.Skills[i].Type, false);
                    NGUITools.SetActive(skillButtons[i].Button.gameObject, true);
                }
                else
                    NGUITools.SetActive(skillButtons[i].Button.gameObject, false);
            }
            // Repositions after visibility changes so visible skill buttons close up.
            this.m_skillsGrid.Reposition();

            // Runs every frame through UpdateUpgradablesSection, so the description panel follows
            // the ShowNextSkillDesc flag set there.
            this.m_nextSkillDesc.SetActive(this.ShowNextSkillDesc);
            if (this.ShowNextSkillDesc)
            {
                // Fraction of the 0.33 s duration elapsed, times pi/2. Mathf.Lerp clamps its t to
                // 0..1, so the slide finishes once this passes 1, about 0.21 s in; e.g. at 0.165 s
                // the fraction is 0.5, progress about 0.785, and the child sits 0.785 of the way
                // from half its width left of the start back to the start.
                float progress = 1.57079637f * Mathf.Clamp01((Time.realtimeSinceStartup - this.m_showNextSkillDescTime) / UnitCustomizationPanel.ShowNextSkillDescTime);
                UIPanel panel = this.m_nextSkillDesc.GetComponent<UIPanel>();
                Transform child = this.m_nextSkillDesc.transform.GetChild(0);
                float x = Mathf.Lerp(this.m_nextSkillDescStart - child.GetComponent<UIWidget>().width * 0.5f, this.m_nextSkillDescStart, progress);
                panel.alpha = progress;
                Vector3 localPosition = child.localPosition;
                localPosition.x = x;
                child.localPosition = localPosition;
            }
        }

        /// <summary>
        /// Issues the request for the current selection; the panel is not changed here, and the
        /// next frame update redraws from the unit read back from the realm state.
        /// </summary>
        private void OnUpgradeConfirmButtonClicked(GameObject button)
        {
            switch (this.m_selectedUpgradableType)
            {
                case UnitCustomizationPanel.UpgradableType.Rank:
                    this.ClientRealmState.IssueUpgradeRank(this.m_unit.ID);
                    return;
                case UnitCustomizationPanel.UpgradableType.Stat:
                    this.ClientRealmState.IssueUpgradeStat(this.m_unit.ID, this.m_selectedStatType);
                    return;
                case UnitCustomizationPanel.UpgradableType.Skill:
                    // The skill type is taken from the unit setup at the selected index, so the
                    // index must lie within Skills.
                    this.ClientRealmState.IssueUpgradeSkill(this.m_unit.ID, this.m_selectedSkillIndex, this.m_unitSetup.Skills[this.m_selectedSkillIndex].Type);
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Maps the clicked button's scene name to a selection. Choosing a stat leaves
        /// m_selectedSkillIndex as it was, and choosing a skill leaves m_selectedStatType, but only
        /// the field matching m_selectedUpgradableType is read later. Unknown names change nothing.
        /// </summary>
        private void OnUpgradeButtonClicked(GameObject button)
        {
            string name = button.name;
            switch (name)
            {
                case "RankButton":
                    // Here the clicked object itself is stored; the other cases store the matching
                    // cached button object.
                    this.m_selectedStatButtonTransform = button;
                    this.m_selectedStatType = StatType.None;
                    this.m_selectedUpgradableType = UnitCustomizationPanel.UpgradableType.Rank;
                    return;
                case "0StatButton":
                    this.m_selectedStatButtonTransform = this.m_attackButton.Button.gameObject;
                    this.m_selectedStatType = StatType.Attack;
                    this.m_selectedUpgradableType = UnitCustomizationPanel.UpgradableType.Stat;
                    return;
                case "1StatButton":
                    this.m_selectedStatButtonTransform = this.m_defenceButton.Button.gameObject;
                    this.m_selectedStatType = StatType.Defence;
                    this.m_selectedUpgradableType = UnitCustomizationPanel.UpgradableType.Stat;
                    return;
                case "2StatButton":
                    this.m_selectedStatButtonTransform = this.m_chargeButton.Button.gameObject;
                    this.m_selectedStatType = StatType.Charge;
                    this.m_selectedUpgradableType = UnitCustomizationPanel.UpgradableType.Stat;
                    return;
                case "3StatButton":
                    this.m_selectedStatButtonTransform = this.m_rangeAttackButton.Button.gameObject;
                    this.m_selectedStatType = StatType.RangeAttack;
                    this.m_selectedUpgradableType = UnitCustomizationPanel.UpgradableType.Stat;
                    return;
                case "0SkillButton":
                    this.m_selectedStatButtonTransform = this.m_skillButton0.Button.gameObject;
                    this.m_selectedSkillIndex = 0;
                    this.m_selectedUpgradableType = UnitCustomizationPanel.UpgradableType.Skill;
                    return;
                case "1SkillButton":
                    this.m_selectedStatButtonTransform = this.m_skillButton1.Button.gameObject;
                    this.m_selectedSkillIndex = 1;
                    this.m_selectedUpgradableType = UnitCustomizationPanel.UpgradableType.Skill;
                    return;
                case "2SkillButton":
                    this.m_selectedStatButtonTransform = this.m_skillButton2.Button.gameObject;
                    this.m_selectedSkillIndex = 2;
                    this.m_selectedUpgradableType = UnitCustomizationPanel.UpgradableType.Skill;
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Switches the equipment tab (null keeps the current tab) and fills the four rows with
        /// this unit type's item types for that tab. It then selects the row of the equipped tier
        /// and moves the upgrades selection back to the rank button.
        /// </summary>
        private void OnEquipmentTabClicked(GameObject button)
        {
            if (button != null)
            {
                string name = button.name;
                switch (name)
                {
                    case "0Equipment":
                        this.m_selectedEquipmentTab = 0;
                        break;
                    case "1Equipment":
                        this.m_selectedEquipmentTab = 1;
                        break;
                    case "2Equipment":
                        this.m_selectedEquipmentTab = 2;
                        break;
                    case "3Equipment":
                        this.m_selectedEquipmentTab = 3;
                        break;
                    case "4Equipment":
                        this.m_selectedEquipmentTab = 4;
                        break;
                }
            }
            for (int i = 0; i < 4; i++)
            {
                // Item type per row comes from battle settings by unit type, tab and row;
                // UpdateRow hides rows whose type is None.
                this.m_equipmentRows[i].EquipmentItemType = this.m_clientRealm.BattleSystemSettings.GetEquipmentItemType(this.m_unit.Type, this.m_selectedEquipmentTab, i);
                this.m_equipmentRows[i].Row = i;
            }
            this.m_selectedEquipmentRow = this.GetSelectedDefaultRow();
            this.m_selectedUpgradableType = UnitCustomizationPanel.UpgradableType.Rank;
            this.m_selectedStatButtonTransform = this.m_rankButton.Button.gameObject;
        }

        /// <summary>
        /// Chooses the row to preselect from the item equipped in the selected slot: tier 2 items
        /// and the St George medal give row 1, tier 3 items and the St Andrew medal give row 2, the
        /// St Eustace medal gives row 3, and any other item gives row 0.
        /// </summary>
        private int GetSelectedDefaultRow()
        {
            EquipmentItemType equipmentItemTypeForSlot = this.m_unit.GetEquipmentItemTypeForSlot(this.m_selectedEquipmentTab);
            switch (equipmentItemTypeForSlot)
            {
                case EquipmentItemType.T2SuperiorArmour:
                case EquipmentItemType.T2SuperiorShield:
                case EquipmentItemType.T2SuperiorWeapon:
                case EquipmentItemType.T2SuperiorRangeWeapon:
                case EquipmentItemType.StGeorgeMedal:
                    return 1;
                case EquipmentItemType.T3SuperiorArmour:
                case EquipmentItemType.T3SuperiorShield:
                case EquipmentItemType.T3SuperiorWeapon:
                case EquipmentItemType.T3SuperiorRangeWeapon:
                case EquipmentItemType.StAndrewMedal:
                    return 2;
                case EquipmentItemType.StEustaceMedal:
                    return 3;
            }
            return 0;
        }

        /// <summary>
        /// Opens the crafting menu at the best blacksmith for the selected row's item. It does
        /// nothing while any crafting cell is active, when no blacksmith is found, or when the
        /// CraftMenu action cannot be performed. Any forced pickup from the evaluation is taken
        /// before this panel is hidden and the crafting panel is shown.
        /// </summary>
        private void OnCraftButtonClicked(GameObject button)
        {
            if (this.ClientRealmState.ActiveCraftingCell == null)
            {
                GridCell bestCraftingBlacksmith = this.ClientRealmState.GetBestCraftingBlacksmith();
                if (bestCraftingBlacksmith != null)
                {
                    PlayerActionEvaluatorResult playerActionEvaluatorResult = PlayerActionEvaluator.EvaluateStructureAction(this.ClientRealmState, bestCraftingBlacksmith, StructureCapability.CraftMenu, false);
                    if (!playerActionEvaluatorResult.CanPerform)
                        return;
                    if (playerActionEvaluatorResult.ForcePickup != null)
                    {
                        this.ClientRealmState.TryTakePickups(playerActionEvaluatorResult.ForcePickup);
                    }
                    // The selected tab and row give the item type, which the crafting panel
                    // receives as craft item type and section index.
                    EquipmentItemType equipmentItemType = this.m_clientRealm.BattleSystemSettings.GetEquipmentItemType(this.m_unit.Type, this.m_selectedEquipmentTab, this.m_selectedEquipmentRow);
                    CraftingItemType equipmentCraftItemType = EquipmentItemTypeInfo.GetEquipmentCraftItemType(equipmentItemType);
                    int equipmentCraftSectionIndex = EquipmentItemTypeInfo.GetEquipmentCraftSectionIndex(equipmentItemType);
                    this.GamePanelManager.HideCurrentPanel(false);
                    this.GamePanelManager.TryShowCraftingItemMenuPanel(bestCraftingBlacksmith, true, equipmentCraftItemType, equipmentCraftSectionIndex, this.m_unit, null);
                }
            }
        }

        /// <summary>
        /// Explains why the craft button is disabled, checked in order: another cell is already
        /// crafting, no blacksmith is available, or else the evaluator's blocker for the unit craft
        /// action.
        /// </summary>
        private void OnCraftButtonClickedDisabled(GameObject button)
        {
            if (this.ClientRealmState.ActiveCraftingCell != null && this.ClientRealmState.ActiveCraftingCell != this.ClientRealmState.SelectedCell)
            {
                this.ClientRealmState.ShowMessage(LocalizedStringID.Crafting_Message_AlreadyCrafting, false, 0f);
                return;
            }
            GridCell bestCraftingBlacksmith = this.ClientRealmState.GetBestCraftingBlacksmith();
            if (bestCraftingBlacksmith == null)
            {
                this.ClientRealmState.ShowMessage(LocalizedStringID.Crafting_Message_NoActiveBlacksmith, false, 0f);
                return;
            }
            PlayerActionEvaluatorResult upgradeResult = PlayerActionEvaluator.EvaluateStructureAction(this.ClientRealmState, bestCraftingBlacksmith, StructureCapability.UnitCraftMenu, false);
            base.ShowPlayerActionEvaluatorBlocker(button, upgradeResult, false, false);
        }

        /// <summary>
        /// Buys (or equips) the item of the selected tab and row; the tab is passed as the slot
        /// along with the item type.
        /// </summary>
        private void OnBuyClicked(GameObject button)
        {
            EquipmentItemType equipmentItemType = this.m_clientRealm.BattleSystemSettings.GetEquipmentItemType(this.m_unit.Type, this.m_selectedEquipmentTab, this.m_selectedEquipmentRow);
            this.ClientRealmState.IssueBuyEquipment(this.m_unitID, this.m_selectedEquipmentTab, equipmentItemType);
        }

        /// <summary>
        /// When the item is already equipped, the message is formatted with the 1-based rank
        /// (RankIndex 0 shows 1); otherwise it shows the insufficient-resources message for the
        /// item's gold cost.
        /// </summary>
        private void OnBuyClickedWhenDisabled(GameObject button)
        {
            EquipmentItemType equipmentItemType = this.m_clientRealm.BattleSystemSettings.GetEquipmentItemType(this.m_unit.Type, this.m_selectedEquipmentTab, this.m_selectedEquipmentRow);
            bool isEquipped = this.m_unit.GetEquipmentItemTypeForSlot(this.m_selectedEquipmentTab) == equipmentItemType;
            if (isEquipped)
            {
                this.ClientRealmState.ShowMessage(string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Equipment_Equipped), this.m_unit.RankIndex + 1), false, 0f);
                return;
            }
            int equipmentGoldCost = this.GetEquipmentGoldCost(this.m_selectedEquipmentTab, this.m_selectedEquipmentRow);
            base.ShowInsufficientResourcesMessage(button, equipmentGoldCost, false);
        }

        /// <summary>
        /// Closes this panel and reopens army setup on its Army tab.
        /// </summary>
        private void OnBackToArmyClicked(GameObject button)
        {
            this.GamePanelManager.HideCurrentPanel(false);
            this.GamePanelManager.TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType.Army, null);
        }

        private void OnBackToRealmClicked(GameObject button)
        {
            this.GamePanelManager.HideCurrentPanel(false);
        }

        /// <summary>
        /// Per-frame refresh. The unit is fetched first so every section, and the base update,
        /// works from the realm state's current record for m_unitID rather than the one read in
        /// Setup. Center tabs are updated before the sections that read the selection.
        /// </summary>
        public override void PanelFrameStepUpdate(float deltaTime)
        {
            this.m_unit = this.ClientRealmState.MilitaryConfig.GetUnit(this.m_unitID);
            base.PanelFrameStepUpdate(deltaTime);
            this.UpdateCenterTabs();
            this.UpdateUnitInfoSection();
            this.UpdateUpgradablesSection();
            this.UpdateEquipmentSection();
            this.UpdateMainButtons();
            this.UpdateCraftButton();
        }

        /// <summary>
        /// Redraws the four rows and the section headers. The section counters must be zeroed
        /// before the rows are processed, since UpdateRow increments them, and the headers are
        /// toggled only after all rows are counted.
        /// </summary>
        private void UpdateEquipmentSection()
        {
            this.m_equipmentsInUse = 0;
            this.m_equipmentsAvailable = 0;
            this.m_equipmentsPurchasable = 0;
            UnitCustomizationPanel.EquipmentRow[] equipmentRows = this.m_equipmentRows;
            for (int i = 0; i < equipmentRows.Length; i++)
            {
                // The row struct is copied out; UpdateRow writes only to the widgets it
                // references, not to the stored struct.
                UnitCustomizationPanel.EquipmentRow equipmentRow = equipmentRows[i];
                this.UpdateRow(equipmentRow);
            }
            NGUITools.SetActive(this.m_skillSeparator[0].gameObject, this.m_equipmentsInUse > 0);
            NGUITools.SetActive(this.m_skillSeparator[1].gameObject, this.m_equipmentsAvailable > 0);
            NGUITools.SetActive(this.m_skillSeparator[2].gameObject, this.m_equipmentsPurchasable > 0);
            // The grid is repositioned without animation after rows are shown, hidden or renamed.
            this.m_equipmentGrid.animateSmoothly = false;
            this.m_equipmentGrid.Reposition();
        }

        private void UpdateMainButtons()
        {
            this.m_buttonGrid.Reposition();
        }

        /// <summary>
        /// Highlights the selected upgrade button (and a selected skill's icon), refreshes the rank
        /// icon, and for each equipment tab shows the equipped medal's sprite or the slot's generic
        /// sprite. The selected tab is brightened and gets its pip.
        /// </summary>
        private void UpdateCenterTabs()
        {
            for (int i = 0; i < 8; i++)
            {
                this.m_statButtons[i].Button.GetComponent<UISprite>().overbright = ((this.m_statButtons[i].Button == this.m_selectedStatButtonTransform.GetComponent<UIButton>()) ? 1f : 0f);
            }
            this.m_skillButton0.Icon.overbright = ((this.m_skillButton0.Button == this.m_selectedStatButtonTransform.GetComponent<UIButton>()) ? 1f : 0f);
            this.m_skillButton1.Icon.overbright = ((this.m_skillButton1.Button == this.m_selectedStatButtonTransform.GetComponent<UIButton>()) ? 1f : 0f);
            this.m_skillButton2.Icon.overbright = ((this.m_skillButton2.Button == this.m_selectedStatButtonTransform.GetComponent<UIButton>()) ? 1f : 0f);
            this.m_rankButton.Icon.spriteName = UnitCustomizationPanel.GetRankIconSprite(this.m_unit.RankIndex);
            for (int j = 0; j < 5; j++)
            {
                EquipmentItemType equipmentItemTypeForSlot = this.m_unit.GetEquipmentItemTypeForSlot(j);
                bool isMedal = BattleSystemSetup.GetEquipmentTypeFromItem(equipmentItemTypeForSlot) == EquipmentType.Medal;
                // A tab holding a medal shows that medal; GetMedalSpriteName returns null for
                // other items, so it is only called when the item is a medal.
                this.m_equipmentTabs[j].Icon.spriteName = (isMedal ? UnitCustomizationPanel.GetMedalSpriteName(equipmentItemTypeForSlot) : this.GetSpriteNameForEquipmentTab(j));
                if (this.m_selectedEquipmentTab == j)
                {
                    this.m_equipmentTabs[j].Icon.overbright = 1f;
                    this.m_equipmentTabs[j].Background.overbright = 1f;
                    NGUITools.SetActive(this.m_equipmentTabs[j].Pip.gameObject, true);
                }
                else
                {
                    this.m_equipmentTabs[j].Background.overbright = 0f;
                    this.m_equipmentTabs[j].Icon.overbright = 0f;
                    NGUITools.SetActive(this.m_equipmentTabs[j].Pip.gameObject, false);
                }
            }
        }

        /// <summary>
        /// Shows or hides one equipment row and sorts it into a section. Empty rows, non-medal rows
        /// the equipped item beats, and unequipped medals already in use are hidden. Visible medals
        /// fall into equipped, paid-for (equippable) or purchasable; other items into equipped or
        /// purchasable. The transform is renamed with the section digit first and the counter for
        /// that section goes up; only the selected row updates the buy button.
        /// </summary>
        private void UpdateRow(UnitCustomizationPanel.EquipmentRow equipmentRow)
        {
            bool isMedal = BattleSystemSetup.GetEquipmentTypeFromItem(equipmentRow.EquipmentItemType) == EquipmentType.Medal;
            if (equipmentRow.EquipmentItemType == EquipmentItemType.None || (!isMedal && BattleSystemSetup.IsEquipmentABetterThanB(this.m_unit.GetEquipmentItemTypeForSlot(this.m_selectedEquipmentTab), equipmentRow.EquipmentItemType)))
            {
                NGUITools.SetActive(equipmentRow.Transform.gameObject, false);
                return;
            }
            // The cost and affordability are looked up for the selected row, not this row, so the
            // buy button text and enabled state always describe the selected item.
            int equipmentGoldCost = this.GetEquipmentGoldCost(this.m_selectedEquipmentTab, this.m_selectedEquipmentRow);
            bool canAfford = this.ClientRealmState.GetResourceAmount(ResourceType.Gold) >= equipmentGoldCost;
            bool isEquipped = this.m_unit.GetEquipmentItemTypeForSlot(this.m_selectedEquipmentTab) == equipmentRow.EquipmentItemType;
            if (isMedal && !isEquipped)
            {
                bool medalInUse = BattleSystemSetup.IsMedalInUse(this.m_unit, equipmentRow.EquipmentItemType);
                if (medalInUse)
                {
                    NGUITools.SetActive(equipmentRow.Transform.gameObject, false);
                    return;
                }
            }
            // Medal rows show a description text; other rows show the stat token plus the buff,
            // e.g. "<Attack> +2" for a weapon worth 2.
            equipmentRow.Title.text = this.GetEquipmentTitle(this.m_selectedEquipmentTab, equipmentRow.Row);
            if (isMedal)
            {
                NGUITools.SetActive(equipmentRow.UpgradeValue.gameObject, false);
                NGUITools.SetActive(equipmentRow.FlavorText.gameObject, true);
                equipmentRow.FlavorText.text = this.GetEquipmentDescriptionText(this.m_selectedEquipmentTab, equipmentRow.Row);
            }
            else
            {
                NGUITools.SetActive(equipmentRow.UpgradeValue.gameObject, true);
                NGUITools.SetActive(equipmentRow.FlavorText.gameObject, false);
                equipmentRow.UpgradeValue.text = this.GetEquipmentSpriteName(this.m_selectedEquipmentTab, equipmentRow.Row) + " +" + this.GetEquipmentBuffValue(this.m_selectedEquipmentTab, equipmentRow.Row);
            }
            equipmentRow.Background.overbright = ((equipmentRow.Row == this.m_selectedEquipmentRow) ? 1f : 0f);
            NGUITools.SetActive(equipmentRow.Transform.gameObject, true);
            this.m_buyButtonValue.text = equipmentGoldCost.ToString() + " <Gold>";
            if (isMedal)
            {
                if (isEquipped)
                {
                    // The name begins with the section digit: 0 for equipped, 1 for paid-for
                    // medals, 2 for purchasable, followed by the row index, e.g. "2RowElement3".
                    equipmentRow.Transform.name = "0RowElement" + equipmentRow.Row;
                    this.m_equipmentsInUse++;
                    if (equipmentRow.Row == this.m_selectedEquipmentRow)
                    {
                        this.UpdateBuyButton(LocalizedStringID.UnitCustomise_Equipment_Equipped, canAfford);
                        return;
                    }
                }
                else
                {
                    bool medalPaidFor = BattleSystemSetup.IsMedalPaidFor(this.m_unit, equipmentRow.EquipmentItemType);
                    if (medalPaidFor)
                    {
                        equipmentRow.Transform.name = "1RowElement" + equipmentRow.Row;
                        this.m_equipmentsAvailable++;
                        if (equipmentRow.Row == this.m_selectedEquipmentRow)
                        {
                            this.UpdateBuyButton(LocalizedStringID.UnitCustomise_Equipment_Equip, canAfford);
                            return;
                        }
                    }
                    else
                    {
                        equipmentRow.Transform.name = "2RowElement" + equipmentRow.Row;
                        this.m_equipmentsPurchasable++;
                        if (equipmentRow.Row == this.m_selectedEquipmentRow)
                        {
                            this.UpdateBuyButton(LocalizedStringID.UI_Action_Buy, canAfford);
                            return;
                        }
                    }
                }
            }
            else
            {
                if (!isEquipped)
                {
                    equipmentRow.Transform.name = "2RowElement" + equipmentRow.Row;
                    this.m_equipmentsPurchasable++;
                    if (equipmentRow.Row == this.m_selectedEquipmentRow)
                    {
                        this.UpdateBuyButton(LocalizedStringID.UI_Action_Buy, canAfford);
                        return;
                    }
                }
                else
                {
                    equipmentRow.Transform.name = "0RowElement" + equipmentRow.Row;
                    this.m_equipmentsInUse++;
                    if (equipmentRow.Row == this.m_selectedEquipmentRow)
                    {
                        this.UpdateBuyButton(LocalizedStringID.UnitCustomise_Equipment_Equipped, canAfford);
                    }
                }
            }
        }

        /// <summary>
        /// Sets up the buy button for the selected row's state: Equipped hides it; Equip shows the
        /// status text with the soldier icon and enables it unless a tutorial is active; Buy shows
        /// the label and cost with the buy icon and enables it only when affordable and no tutorial
        /// is active. Any other ID leaves the button as it was.
        /// </summary>
        private void UpdateBuyButton(LocalizedStringID id, bool enable)
        {
            switch (id)
            {
                case LocalizedStringID.UnitCustomise_Equipment_Equipped:
                    NGUITools.SetActive(this.m_buyButton.gameObject, false);
                    return;
                case LocalizedStringID.UnitCustomise_Equipment_Equip:
                    this.m_buyButtonStatus.text = this.LanguageManager.GetLocalizedString(id);
                    TransformHelpers.FindIncludingInactive(this.m_buyButton.transform, "Icon").GetComponent<UISprite>().spriteName = "RE_icon_soldier";
                    this.m_buyButton.isEnabled = !this.ClientRealmState.TutorialActive;
                    NGUITools.SetActive(this.m_buyButtonStatus.gameObject, true);
                    NGUITools.SetActive(this.m_buyButtonLabel.gameObject, false);
                    NGUITools.SetActive(this.m_buyButtonValue.gameObject, false);
                    NGUITools.SetActive(this.m_buyButton.gameObject, true);
                    return;
                case LocalizedStringID.UI_Action_Buy:
                    this.m_buyButton.isEnabled = (enable && !this.ClientRealmState.TutorialActive);
                    TransformHelpers.FindIncludingInactive(this.m_buyButton.transform, "Icon").GetComponent<UISprite>().spriteName = "RE_icon_buy";
                    NGUITools.SetActive(this.m_buyButtonStatus.gameObject, false);
                    NGUITools.SetActive(this.m_buyButtonLabel.gameObject, true);
                    NGUITools.SetActive(this.m_buyButtonValue.gameObject, true);
                    NGUITools.SetActive(this.m_buyButton.gameObject, true);
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Fills the unit header and stat labels from battle settings' final values for the current
        /// unit; the soldier count is rows times columns, e.g. 4 by 5 gives 20.
        /// </summary>
        private void UpdateUnitInfoSection()
        {
            this.m_unitNameLabel.text = this.ClientRealmState.GetUnitNameString(this.m_unit.Type) + " " + UIArmyLayout.GetRankString(this.m_unit.Type, this.m_unit.RankIndex, "<RANK0>");
            this.m_unitDetailsStatusLabel.text = this.ClientRealmState.GetUnitStatusString(this.m_unit, true);
            this.m_unitDetailsAttack.text = m_clientRealm.BattleSystemSettings.GetFinalAttackValue(m_unit).ToString();
            this.m_unitDetailsDefence.text = m_clientRealm.BattleSystemSettings.GetFinalDefenceValue(m_unit).ToString();
            this.m_unitDetailsCharge.text = m_clientRealm.BattleSystemSettings.GetFinalChargeValue(m_unit).ToString();
            int finalRangeAttackValue = this.m_clientRealm.BattleSystemSettings.GetFinalRangeAttackValue(this.m_unit);
            // A range value of 0 or less shows "-" rather than a number.
            this.m_unitDetailsRangeValue.text = ((finalRangeAttackValue > 0) ? finalRangeAttackValue.ToString() : "-");
            int rowCount;
            int columnCount;
            this.m_clientRealm.BattleSystemSettings.GetUnitSoldierCount(this.m_unit.Type, this.m_unit.RankIndex, out rowCount, out columnCount);
            this.m_unitDetailsCountLabel.text = (rowCount * columnCount).ToString();
        }

        /// <summary>
        /// Refreshes upgrade counters, skill locks, the skill reset button and the detail area for
        /// the selected upgrade, then greys maxed buttons and refreshes the skill buttons. It also
        /// sets ShowNextSkillDesc every frame, which HideAndRepositionSkillButtons reads at the
        /// end.
        /// </summary>
        private void UpdateUpgradablesSection()
        {
            this.m_maxAttackUpgradeLevel = m_clientRealm.BattleSystemSettings.GetStatLimit(m_unit.Type, m_unit.TierIndex, m_unit.RankIndex, StatType.Attack);
            this.m_maxDefenceUpgradeLevel = m_clientRealm.BattleSystemSettings.GetStatLimit(m_unit.Type, m_unit.TierIndex, m_unit.RankIndex, StatType.Defence);
            this.m_maxChargeUpgradeLevel = m_clientRealm.BattleSystemSettings.GetStatLimit(m_unit.Type, m_unit.TierIndex, m_unit.RankIndex, StatType.Charge);
            this.m_maxRangeAttackUpgradeLevel = m_clientRealm.BattleSystemSettings.GetStatLimit(m_unit.Type, m_unit.TierIndex, m_unit.RankIndex, StatType.RangeAttack);
            // Rank shows 1-based against three ranks, e.g. RankIndex 1 gives "2/3"; stats show
            // current/limit, or "-" when the limit is 0.
            this.m_rankButton.UpgradeLabel.text = m_unit.RankIndex + 1 + "/" + 3;
            this.m_attackButton.UpgradeLabel.text = ((this.m_maxAttackUpgradeLevel == 0) ? "-" : (this.m_unit.AttackBuffUpgrade + "/" + this.m_maxAttackUpgradeLevel));
            this.m_defenceButton.UpgradeLabel.text = ((this.m_maxDefenceUpgradeLevel == 0) ? "-" : (this.m_unit.DefenceBuffUpgrade + "/" + this.m_maxDefenceUpgradeLevel));
            this.m_chargeButton.UpgradeLabel.text = ((this.m_maxChargeUpgradeLevel == 0) ? "-" : (this.m_unit.ChargeBuffUpgrade + "/" + this.m_maxChargeUpgradeLevel));
            this.m_rangeAttackButton.UpgradeLabel.text = ((this.m_maxRangeAttackUpgradeLevel == 0) ? "-" : (this.m_unit.RangeAttackBuffUpgrade + "/" + this.m_maxRangeAttackUpgradeLevel));
            // A skill's rank is shown against RankIndex + 1, e.g. rank 1 at RankIndex 1 shows
            // "1/2".
            this.m_skillButton0.UpgradeLabel.text = this.m_unit.GetSkillRank(0) + "/" + (this.m_unit.RankIndex + 1);
            this.m_skillButton1.UpgradeLabel.text = this.m_unit.GetSkillRank(1) + "/" + (this.m_unit.RankIndex + 1);
            this.m_skillButton2.UpgradeLabel.text = this.m_unit.GetSkillRank(2) + "/" + (this.m_unit.RankIndex + 1);
            BattleSystemSetup.CanUpgradeMessageType skillMessage0 = this.m_clientRealm.BattleSystemSettings.CanUnitUpgradeSkill(this.m_unit, 0);
            BattleSystemSetup.CanUpgradeMessageType skillMessage1 = this.m_clientRealm.BattleSystemSettings.CanUnitUpgradeSkill(this.m_unit, 1);
            BattleSystemSetup.CanUpgradeMessageType skillMessage2 = this.m_clientRealm.BattleSystemSettings.CanUnitUpgradeSkill(this.m_unit, 2);
            // A skill counts as locked when the upgrade check reports points already spent on
            // another skill; locked skills get the padlock and grey icon and label, and the others
            // are set back to white each frame.
            bool skillLocked0 = skillMessage0 == BattleSystemSetup.CanUpgradeMessageType.AlreadySpentPointsOnAnotherSkill && skillMessage0 != BattleSystemSetup.CanUpgradeMessageType.MaxedOut;
            bool skillLocked1 = skillMessage1 == BattleSystemSetup.CanUpgradeMessageType.AlreadySpentPointsOnAnotherSkill && skillMessage1 != BattleSystemSetup.CanUpgradeMessageType.MaxedOut;
            bool skillLocked2 = skillMessage2 == BattleSystemSetup.CanUpgradeMessageType.AlreadySpentPointsOnAnotherSkill && skillMessage2 != BattleSystemSetup.CanUpgradeMessageType.MaxedOut;
            NGUITools.SetActive(this.m_skillButton0.PadLock.gameObject, skillLocked0);
            NGUITools.SetActive(this.m_skillButton1.PadLock.gameObject, skillLocked1);
            NGUITools.SetActive(this.m_skillButton2.PadLock.gameObject, skillLocked2);
            this.m_skillButton0.Icon.color = (skillLocked0 ? Color.gray : Color.white);
            this.m_skillButton1.Icon.color = (skillLocked1 ? Color.gray : Color.white);
            this.m_skillButton2.Icon.color = (skillLocked2 ? Color.gray : Color.white);
            this.m_skillButton0.UpgradeLabel.color = (skillLocked0 ? Color.gray : Color.white);
            this.m_skillButton1.UpgradeLabel.color = (skillLocked1 ? Color.gray : Color.white);
            this.m_skillButton2.UpgradeLabel.color = (skillLocked2 ? Color.gray : Color.white);
            // The reset button is shown unless the unit is unskilled, and disabled only for
            // insufficient gold; while shown, its icon is the unit's active skill and its value
            // the reset gold cost.
            CanResetUnitSkillMessageType canResetUnitSkillMessageType = this.ClientRealmState.CanResetUnitSkills(this.m_unit);
            bool canResetSkills = canResetUnitSkillMessageType != CanResetUnitSkillMessageType.Unskilled;
            NGUITools.SetActive(this.m_resetSkillButton.gameObject, canResetSkills);
            if (canResetSkills)
            {
                this.m_resetSkillButton.isEnabled = (canResetUnitSkillMessageType != CanResetUnitSkillMessageType.InsufficientGold);
                this.m_resetSkillValue.text = this.ClientRealmState.BattleSystemSettings.GetGoldCost(GoldCostType.UnitSkillReset) + " <Gold>";
                this.m_resetSkillIcon.spriteName = SkillTypeInfo.RealmSpriteName(this.m_unit.GetActiveSkillType(this.ClientRealmState.BattleSystemSettings), false);
            }
            // The skills header reads as reset skills when a reset is possible, otherwise as
            // current skill.
            this.m_skillTitleLabel.text = LanguageManager.GetLocalizedString(canResetSkills ? LocalizedStringID.UnitCustomise_ResetSkills : LocalizedStringID.ArmySetup_Header_CurrentSkill);
            this.m_unitExperience.text = this.m_unit.Experience + this.m_expPostFixString;
            bool showNextSkill = false;
            // -1 means no cost to show; the experience label then prints "-".
            int experienceCost = -1;
            // Start with Possible so the maxed check below passes when the selected type matches
            // no case.
            if (this.m_selectedStatButtonTransform != null)
            {
                BattleSystemSetup.CanUpgradeMessageType canUpgradeMessageType = BattleSystemSetup.CanUpgradeMessageType.Possible;
                switch (this.m_selectedUpgradableType)
                {
                    case UnitCustomizationPanel.UpgradableType.Rank:
                        {
                            int currentRows;
                            int currentColumns;
                            this.m_clientRealm.BattleSystemSettings.GetUnitSoldierCount(this.m_unit.Type, this.m_unit.RankIndex, out currentRows, out currentColumns);
                            int nextRows;
                            int nextColumns;
                            this.m_clientRealm.BattleSystemSettings.GetUnitSoldierCount(this.m_unit.Type, this.m_unit.RankIndex + 1, out nextRows, out nextColumns);
                            // Extra soldiers gained at the next rank, e.g. 4x5 now and 5x5 next
                            // gives 25 - 20 = 5.
                            int extraSoldiers = nextRows * nextColumns - currentRows * currentColumns;
                            this.m_upgradeTitle.text = this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Rank);
                            // Levies and Hunters use a fixed militia text instead of the
                            // soldier-count text.
                            if (this.m_unit.Type != UnitType.Levies && this.m_unit.Type != UnitType.Hunters)
                            {
                                this.m_upgradeFlavorText.text = string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Rank_Effect), extraSoldiers);
                            }
                            else
                            {
                                this.m_upgradeFlavorText.text = string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Rank_MilitiaEffect), new object[0]);
                            }
                            // Cost of the next rank from RankExperienceCost, or -1 when the next
                            // rank is past the array, e.g. length 3 at RankIndex 2 asks for index
                            // 3 and gives -1.
                            experienceCost = ((this.m_unit.RankIndex + 1 >= this.m_clientRealm.BattleSystemSettings.RankExperienceCost.Length) ? -1 : this.m_clientRealm.BattleSystemSettings.RankExperienceCost[this.m_unit.RankIndex + 1]);
                            canUpgradeMessageType = this.ClientRealmState.CanUnitUpgradeRank(this.m_unit);
                            this.m_upgradeButton.isEnabled = (canUpgradeMessageType == BattleSystemSetup.CanUpgradeMessageType.Possible);
                            break;
                        }
                    case UnitCustomizationPanel.UpgradableType.Stat:
                        this.m_upgradeTitle.text = this.GetStatTitleText(this.m_selectedStatType);
                        this.m_upgradeFlavorText.text = this.GetStatFlavorText(this.m_selectedStatType);
                        experienceCost = this.m_clientRealm.BattleSystemSettings.GetUpgradeStatExperienceCost(this.m_unit, this.m_selectedStatType);
                        canUpgradeMessageType = this.m_clientRealm.BattleSystemSettings.CanUnitUpgradeStat(this.m_unit, this.m_selectedStatType);
                        this.m_upgradeButton.isEnabled = (canUpgradeMessageType == BattleSystemSetup.CanUpgradeMessageType.Possible);
                        break;
                    case UnitCustomizationPanel.UpgradableType.Skill:
                        {
                            BattleSystemSetup.UnitSetup.SkillSetup skillSetup = this.m_unitSetup.Skills[this.m_selectedSkillIndex];
                            int skillRank = this.m_unit.GetSkillRank(this.m_selectedSkillIndex);
                            // Index for the current rank's text: rank 0 or 1 gives 0, rank 2 gives
                            // 1, and the result never exceeds 3.
                            int displayRank = Math.Min(Math.Max(skillRank - 1, 0), 3);
                            this.m_upgradeTitle.text = this.GetSkillTitleText(skillSetup.Type);
                            this.m_upgradeFlavorText.text = this.GetSkillFlavorText(skillSetup.Type, displayRank);
                            experienceCost = this.m_clientRealm.BattleSystemSettings.GetUpgradeSkillExperienceCost(this.m_unit);
                            canUpgradeMessageType = this.m_clientRealm.BattleSystemSettings.CanUnitUpgradeSkill(this.m_unit, this.m_selectedSkillIndex);
                            this.m_upgradeButton.isEnabled = (canUpgradeMessageType == BattleSystemSetup.CanUpgradeMessageType.Possible);
                            // The next-rank preview shows only for ranks 1 and 2 and uses the rank
                            // itself as the index, e.g. rank 1 shows index 0 above and index 1 in
                            // the preview.
                            showNextSkill = (skillRank > 0 && skillRank < 3);
                            if (showNextSkill)
                            {
                                this.m_nextSkillText.text = this.GetSkillFlavorText(skillSetup.Type, skillRank);
                            }
                            break;
                        }
                }
                // A maxed or impossible upgrade hides the confirm button and shows "-" as cost;
                // otherwise the button is shown, and a cost of 0 or less also shows "-".
                if (canUpgradeMessageType == BattleSystemSetup.CanUpgradeMessageType.MaxedOut || canUpgradeMessageType == BattleSystemSetup.CanUpgradeMessageType.CantUpgrade)
                {
                    this.m_upgradeExperienceValue.text = "-";
                    this.m_upgradeButton.gameObject.SetActive(false);
                }
                else
                {
                    this.m_upgradeButton.gameObject.SetActive(true);
                    this.m_upgradeExperienceValue.text = ((experienceCost > 0) ? (experienceCost + this.m_expPostFixString) : "-");
                }
            }
            else
            {
                this.m_upgradeFlavorText.text = string.Empty;
                this.m_upgradeExperienceValue.text = "-";
                this.m_upgradeButton.gameObject.SetActive(false);
            }
            this.ShowNextSkillDesc = showNextSkill;
            // Rank icon and label are reset to white every frame.
            UISprite icon = this.m_rankButton.Icon;
            this.m_rankButton.UpgradeLabel.color = (icon.color = Color.white);
            // Each index 0..3 is cast to StatType; only the four named cases recolour a button,
            // and a stat that reports MaxedOut is greyed.
            for (int i = 0; i < 4; i++)
            {
                StatType statType = (StatType)i;
                BattleSystemSetup.CanUpgradeMessageType canUpgradeMessageType = this.m_clientRealm.BattleSystemSettings.CanUnitUpgradeStat(this.m_unit, statType);
                bool maxedOut = canUpgradeMessageType == BattleSystemSetup.CanUpgradeMessageType.MaxedOut;
                switch (statType)
                {
                    case StatType.Attack:
                        this.SetStatButtonColor(this.m_attackButton, maxedOut);
                        break;
                    case StatType.Defence:
                        this.SetStatButtonColor(this.m_defenceButton, maxedOut);
                        break;
                    case StatType.Charge:
                        this.SetStatButtonColor(this.m_chargeButton, maxedOut);
                        break;
                    case StatType.RangeAttack:
                        this.SetStatButtonColor(this.m_rangeAttackButton, maxedOut);
                        break;
                }
            }
            // Skill indices past 2 match no case, so only the first three skills can be greyed
            // here.
            for (int j = 0; j < this.m_unitSetup.Skills.Length; j++)
            {
                BattleSystemSetup.CanUpgradeMessageType canUpgradeMessageType = this.m_clientRealm.BattleSystemSettings.CanUnitUpgradeSkill(this.m_unit, j);
                switch (j)
                {
                    case 0:
                        this.SetStatButtonColor(this.m_skillButton0, canUpgradeMessageType == BattleSystemSetup.CanUpgradeMessageType.MaxedOut);
                        break;
                    case 1:
                        this.SetStatButtonColor(this.m_skillButton1, canUpgradeMessageType == BattleSystemSetup.CanUpgradeMessageType.MaxedOut);
                        break;
                    case 2:
                        this.SetStatButtonColor(this.m_skillButton2, canUpgradeMessageType == BattleSystemSetup.CanUpgradeMessageType.MaxedOut);
                        break;
                }
            }
            // Called last so skill visibility and the next-skill animation use the flag just set.
            this.HideAndRepositionSkillButtons();
        }

        /// <summary>
        /// Greys a button's icon and label when the value is true; when it is false nothing is
        /// changed.
        /// </summary>
        private void SetStatButtonColor(UnitCustomizationPanel.StatButton button, bool value)
        {
            if (value)
            {
                button.Icon.color = Color.grey;
                button.UpgradeLabel.color = Color.grey;
            }
        }

        /// <summary>
        /// Explains why the upgrade button is disabled by re-running the check for the current
        /// selection. With no matching selection it keeps InsufficientExperience, and results that
        /// match no message case show an empty string.
        /// </summary>
        private void OnUpgradeSkillClickedWhenDisabled(GameObject button)
        {
            BattleSystemSetup.CanUpgradeMessageType canUpgradeMessageType = BattleSystemSetup.CanUpgradeMessageType.InsufficientExperience;
            switch (this.m_selectedUpgradableType)
            {
                case UnitCustomizationPanel.UpgradableType.Rank:
                    canUpgradeMessageType = this.ClientRealmState.CanUnitUpgradeRank(this.m_unit);
                    break;
                case UnitCustomizationPanel.UpgradableType.Stat:
                    canUpgradeMessageType = this.m_clientRealm.BattleSystemSettings.CanUnitUpgradeStat(this.m_unit, this.m_selectedStatType);
                    break;
                case UnitCustomizationPanel.UpgradableType.Skill:
                    canUpgradeMessageType = this.m_clientRealm.BattleSystemSettings.CanUnitUpgradeSkill(this.m_unit, this.m_selectedSkillIndex);
                    break;
            }
            string text = string.Empty;
            switch (canUpgradeMessageType)
            {
                case BattleSystemSetup.CanUpgradeMessageType.InsufficientExperience:
                    text = this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Message_InsufficientEXP);
                    break;
                case BattleSystemSetup.CanUpgradeMessageType.NeedToUpgradeRank:
                    // Rank numbers in messages are 1-based and name the next rank, so RankIndex 0
                    // shows 2.
                    text = string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Message_IncreaseRank), this.m_unit.RankIndex + 2);
                    break;
                case BattleSystemSetup.CanUpgradeMessageType.NeedToCompleteUpgradesBeforeUpgradingDifferentSKill:
                    text = this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Message_Upgrade);
                    break;
                case BattleSystemSetup.CanUpgradeMessageType.NeedToReachMinimumStatUpgrades:
                    text = string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Message_UpgradeStats), BattleSystemSetup.MinimumStatBeforeUpgradingRank(this.m_unit));
                    break;
                case BattleSystemSetup.CanUpgradeMessageType.AlreadySpentPointsOnAnotherSkill:
                    text = this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Message_SkillAlreadyChosen);
                    break;
                case BattleSystemSetup.CanUpgradeMessageType.Detached:
                case BattleSystemSetup.CanUpgradeMessageType.NeedToLevelUpBuilding:
                    // Militia units name the castle as the building to upgrade; others name their
                    // own building type, found from the unit type.
                    if(m_unit.IsMilitia)
                    {
                        text = string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_UpgradeCondition_Castle), this.m_unit.RankIndex + 2);
                        break;
                    }
                    GridCellType cellTypeFromUnitType = UnitTypeInfo.GetCellTypeFromUnitType(this.m_unit.Type);
                    // Cell types not listed keep None as the string ID.
                    LocalizedStringID id = LocalizedStringID.None;
                    switch (cellTypeFromUnitType)
                    {
                        case GridCellType.Barracks:
                            id = LocalizedStringID.UnitCustomise_UpgradeCondition_Barracks;
                            break;
                        case GridCellType.VikingBarracks:
                            id = LocalizedStringID.UnitCustomise_UpgradeCondition_VikingBarracks;
                            break;
                        case GridCellType.ArcheryRange:
                            id = LocalizedStringID.UnitCustomise_UpgradeCondition_ArcheryRange;
                            break;
                        case GridCellType.Stables:
                            id = LocalizedStringID.UnitCustomise_UpgradeCondition_Stables;
                            break;
                        case GridCellType.KnightsQuarters:
                            id = LocalizedStringID.UnitCustomise_UpgradeCondition_KnightsManor;
                            break;
                    }
                    text = string.Format(this.LanguageManager.GetLocalizedString(id), this.m_unit.RankIndex + 2);
                    break;
            }
            this.ClientRealmState.ShowMessage(text, false, 0f);
        }

        /// <summary>
        /// Asks for confirmation; both confirm and cancel reopen this panel for the same unit with
        /// the same return flag.
        /// </summary>
        private void OnResetSkillButtonClicked(GameObject button)
        {
            string title = this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_ResetSkill_Confirm_Title);
            string description = this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_ResetSkill_Confirm_Description);
            this.GamePanelManager.TryShowSimpleConfirmationPanel(title, description, new SimpleConfirmationPanelInitialiser.ConfirmDelegate(this.OnResetSkillConfirmed), new SimpleConfirmationPanelInitialiser.CancelDelegate(this.OnResetSkillConfirmationClosed));
        }

        /// <summary>
        /// The reset request is issued before the panel is reopened.
        /// </summary>
        private void OnResetSkillConfirmed()
        {
            this.ClientRealmState.IssueResetSkills(this.m_unit.ID);
            this.OnResetSkillConfirmationClosed();
        }

        private void OnResetSkillConfirmationClosed()
        {
            this.GamePanelManager.TryShowUnitCustomizationPanel(this.m_unit, this.m_returnToArmySetupScreen);
        }

        /// <summary>
        /// Only a lack of gold produces a message here; other reasons show nothing.
        /// </summary>
        private void OnResetSkillButtonClickedWhenDisabled(GameObject button)
        {
            CanResetUnitSkillMessageType canResetUnitSkillMessageType = this.ClientRealmState.CanResetUnitSkills(this.m_unit);
            if (canResetUnitSkillMessageType == CanResetUnitSkillMessageType.InsufficientGold)
            {
                int goldCost = this.m_clientRealm.BattleSystemSettings.GetGoldCost(GoldCostType.UnitSkillReset);
                base.ShowInsufficientResourcesMessage(button, goldCost, false);
                return;
            }
        }

        /// <summary>
        /// Generic sprite for a tab from the unit type's tab list at that index; unknown equipment
        /// types give an empty name.
        /// </summary>
        private string GetSpriteNameForEquipmentTab(int tab)
        {
            EquipmentType equipmentType = this.m_clientRealm.BattleSystemSettings.GetEquipmentTabs(this.m_unit.Type)[tab];
            switch (equipmentType)
            {
                case EquipmentType.Weapon:
                    return "RE_crafting_sword_small";
                case EquipmentType.Armour:
                    return "RE_crafting_breastplate_small";
                case EquipmentType.Shield:
                    return "RE_crafting_kiteshield_small";
                case EquipmentType.RangeWeapon:
                    return "RE_crafting_arrows_small";
                case EquipmentType.Medal:
                    return "RE_crafting_medal_generic_small";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Sprite for the four known medals, otherwise null; UpdateCenterTabs calls it only for
        /// medals.
        /// </summary>
        private static string GetMedalSpriteName(EquipmentItemType type)
        {
            switch (type)
            {
                case EquipmentItemType.StDavidMedal:
                    return "RE_crafting_medal_david_small";
                case EquipmentItemType.StGeorgeMedal:
                    return "RE_crafting_medal_george_small";
                case EquipmentItemType.StAndrewMedal:
                    return "RE_crafting_medal_andrew_small";
                case EquipmentItemType.StEustaceMedal:
                    return "RE_crafting_medal_eustace_small";
            }
            return null;
        }

        /// <summary>
        /// Rank icon for RankIndex 0 to 2; any other index gives null.
        /// </summary>
        private static string GetRankIconSprite(int rank)
        {
            switch (rank)
            {
                case 0:
                    return "RE_panel_rank1_icon";
                case 1:
                    return "RE_panel_rank2_icon";
                case 2:
                    return "RE_panel_rank3_icon";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Title for the item at a tab and row: tier 1, 2 and 3 items fill the superior, epic or
        /// legendary format with the unit setup's base weapon, armour, shield or range weapon name;
        /// medals use their own localised name; anything else, tier 0 included, gives an empty
        /// string.
        /// </summary>
        private string GetEquipmentTitle(int tab, int row)
        {
            EquipmentItemType equipmentItemType = this.m_clientRealm.BattleSystemSettings.GetEquipmentItemType(this.m_unit.Type, tab, row);
            switch (equipmentItemType)
            {
                case EquipmentItemType.T1SuperiorWeapon:
                    return string.Format(this.m_superiorText, this.GetContactWeaponName(this.m_unitSetup.ContactWeapon));
                case EquipmentItemType.T2SuperiorWeapon:
                    return string.Format(this.m_epicText, this.GetContactWeaponName(this.m_unitSetup.ContactWeapon));
                case EquipmentItemType.T3SuperiorWeapon:
                    return string.Format(this.m_legendaryText, this.GetContactWeaponName(this.m_unitSetup.ContactWeapon));
                case EquipmentItemType.T1SuperiorArmour:
                    return string.Format(this.m_superiorText, this.GetArmourName(this.m_unitSetup.Armour));
                case EquipmentItemType.T2SuperiorArmour:
                    return string.Format(this.m_epicText, this.GetArmourName(this.m_unitSetup.Armour));
                case EquipmentItemType.T3SuperiorArmour:
                    return string.Format(this.m_legendaryText, this.GetArmourName(this.m_unitSetup.Armour));
                case EquipmentItemType.T1SuperiorShield:
                    return string.Format(this.m_superiorText, this.GetShieldName(this.m_unitSetup.Shield));
                case EquipmentItemType.T2SuperiorShield:
                    return string.Format(this.m_epicText, this.GetShieldName(this.m_unitSetup.Shield));
                case EquipmentItemType.T3SuperiorShield:
                    return string.Format(this.m_legendaryText, this.GetShieldName(this.m_unitSetup.Shield));
                case EquipmentItemType.T1SuperiorRangeWeapon:
                    return string.Format(this.m_superiorText, this.GetRangeWeaponName(this.m_unitSetup.RangeWeapon));
                case EquipmentItemType.T2SuperiorRangeWeapon:
                    return string.Format(this.m_epicText, this.GetRangeWeaponName(this.m_unitSetup.RangeWeapon));
                case EquipmentItemType.T3SuperiorRangeWeapon:
                    return string.Format(this.m_legendaryText, this.GetRangeWeaponName(this.m_unitSetup.RangeWeapon));
                case EquipmentItemType.StAndrewMedal:
                    return this.LanguageManager.GetLocalizedString(EquipmentItemTypeInfo.GetMedalNameID(EquipmentItemType.StAndrewMedal));
                case EquipmentItemType.StDavidMedal:
                    return this.LanguageManager.GetLocalizedString(EquipmentItemTypeInfo.GetMedalNameID(EquipmentItemType.StDavidMedal));
                case EquipmentItemType.StEustaceMedal:
                    return this.LanguageManager.GetLocalizedString(EquipmentItemTypeInfo.GetMedalNameID(EquipmentItemType.StEustaceMedal));
                case EquipmentItemType.StGeorgeMedal:
                    return this.LanguageManager.GetLocalizedString(EquipmentItemTypeInfo.GetMedalNameID(EquipmentItemType.StGeorgeMedal));
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Buff value of the item at a tab and row, read from battle settings.
        /// </summary>
        private int GetEquipmentBuffValue(int tab, int row)
        {
            EquipmentItemType equipmentItemType = this.m_clientRealm.BattleSystemSettings.GetEquipmentItemType(this.m_unit.Type, tab, row);
            return this.m_clientRealm.BattleSystemSettings.GetEquipmentValue(equipmentItemType);
        }

        /// <summary>
        /// Stat token shown before an item's buff: armour and shield both give "&lt;Defence&gt;",
        /// weapons "&lt;Attack&gt;", range weapons "&lt;Ranged&gt;", tiers 0 to 3 alike; other
        /// items give null.
        /// </summary>
        private string GetEquipmentSpriteName(int tab, int row)
        {
            EquipmentItemType equipmentItemType = this.m_clientRealm.BattleSystemSettings.GetEquipmentItemType(this.m_unit.Type, tab, row);
            switch (equipmentItemType)
            {
                case EquipmentItemType.T0SuperiorArmour:
                case EquipmentItemType.T1SuperiorArmour:
                case EquipmentItemType.T2SuperiorArmour:
                case EquipmentItemType.T3SuperiorArmour:
                    return "<Defence>";
                case EquipmentItemType.T0SuperiorShield:
                case EquipmentItemType.T1SuperiorShield:
                case EquipmentItemType.T2SuperiorShield:
                case EquipmentItemType.T3SuperiorShield:
                    return "<Defence>";
                case EquipmentItemType.T0SuperiorWeapon:
                case EquipmentItemType.T1SuperiorWeapon:
                case EquipmentItemType.T2SuperiorWeapon:
                case EquipmentItemType.T3SuperiorWeapon:
                    return "<Attack>";
                case EquipmentItemType.T0SuperiorRangeWeapon:
                case EquipmentItemType.T1SuperiorRangeWeapon:
                case EquipmentItemType.T2SuperiorRangeWeapon:
                case EquipmentItemType.T3SuperiorRangeWeapon:
                    return "<Ranged>";
            }
            return null;
        }

        /// <summary>
        /// Gold cost of the item at a tab and row, read from battle settings.
        /// </summary>
        private int GetEquipmentGoldCost(int tab, int row)
        {
            EquipmentItemType equipmentItemType = this.m_clientRealm.BattleSystemSettings.GetEquipmentItemType(this.m_unit.Type, tab, row);
            return this.m_clientRealm.BattleSystemSettings.GetEquipmentCost(equipmentItemType);
        }

        /// <summary>
        /// Localised name of the base contact weapon; unmatched types look up
        /// LocalizedStringID.None. The armour, shield and range weapon helpers below follow the
        /// same pattern.
        /// </summary>
        private string GetContactWeaponName(ContactWeaponType type)
        {
            LocalizedStringID id = LocalizedStringID.None;
            switch (type)
            {
                case ContactWeaponType.Dagger:
                    id = LocalizedStringID.UnitCustomise_Equipment_Dagger;
                    break;
                case ContactWeaponType.ShortSword:
                    id = LocalizedStringID.UnitCustomise_Equipment_ShortSword;
                    break;
                case ContactWeaponType.LongSword:
                    id = LocalizedStringID.UnitCustomise_Equipment_LongSword;
                    break;
                case ContactWeaponType.Axe:
                    id = LocalizedStringID.UnitCustomise_Equipment_Axe;
                    break;
                case ContactWeaponType.Mace:
                    id = LocalizedStringID.UnitCustomise_Equipment_Mace;
                    break;
                case ContactWeaponType.Spear:
                    id = LocalizedStringID.UnitCustomise_Equipment_Spear;
                    break;
                case ContactWeaponType.GreatAxe:
                    id = LocalizedStringID.UnitCustomise_Equipment_GreatAxe;
                    break;
                case ContactWeaponType.GreatSword:
                    id = LocalizedStringID.UnitCustomise_Equipment_GreatSword;
                    break;
            }
            return this.LanguageManager.GetLocalizedString(id);
        }

        private string GetArmourName(ArmourType type)
        {
            LocalizedStringID id = LocalizedStringID.None;
            switch (type)
            {
                case ArmourType.Cloth:
                    id = LocalizedStringID.UnitCustomise_Equipment_Cloth;
                    break;
                case ArmourType.SoftLeather:
                    id = LocalizedStringID.UnitCustomise_Equipment_SoftLeather;
                    break;
                case ArmourType.HardLeather:
                    id = LocalizedStringID.UnitCustomise_Equipment_HardLeather;
                    break;
                case ArmourType.ChainMail:
                    id = LocalizedStringID.UnitCustomise_Equipment_ChainMail;
                    break;
                case ArmourType.SemiPlate:
                    id = LocalizedStringID.UnitCustomise_Equipment_SemiPlate;
                    break;
                case ArmourType.ScaleArmour:
                    id = LocalizedStringID.UnitCustomise_Equipment_ScaleArmour;
                    break;
            }
            return this.LanguageManager.GetLocalizedString(id);
        }

        private string GetShieldName(ShieldType type)
        {
            LocalizedStringID id = LocalizedStringID.None;
            switch (type)
            {
                case ShieldType.Small:
                    id = LocalizedStringID.UnitCustomise_Equipment_SmallShield;
                    break;
                case ShieldType.Medium:
                    id = LocalizedStringID.UnitCustomise_Equipment_MediumShield;
                    break;
                case ShieldType.Large:
                    id = LocalizedStringID.UnitCustomise_Equipment_LargeShield;
                    break;
            }
            return this.LanguageManager.GetLocalizedString(id);
        }

        private string GetRangeWeaponName(RangeWeaponType type)
        {
            LocalizedStringID id = LocalizedStringID.None;
            switch (type)
            {
                case RangeWeaponType.CompositeBow:
                    id = LocalizedStringID.UnitCustomise_Equipment_CompositeBow;
                    break;
                case RangeWeaponType.Crossbow:
                    id = LocalizedStringID.UnitCustomise_Equipment_Crossbow;
                    break;
                case RangeWeaponType.Javelin:
                    id = LocalizedStringID.UnitCustomise_Equipment_Javelin;
                    break;
                case RangeWeaponType.LongBow:
                    id = LocalizedStringID.UnitCustomise_Equipment_LongBow;
                    break;
            }
            return this.LanguageManager.GetLocalizedString(id);
        }

        /// <summary>
        /// Rank text of a skill, filled from the SkillValues and SkillDurations tables. A rank past
        /// the table's second dimension is clamped to its last column, e.g. with 3 columns rank 3
        /// becomes 2. The brotherhood and flurry skills pick fixed texts by rank, rank 2 or above
        /// using the third.
        /// </summary>
        private string GetSkillFlavorText(SkillType skillType, int skillRank)
        {
            if (this.m_clientRealm.BattleSystemSettings.SkillValues.GetLength(1) <= skillRank)
            {
                skillRank = this.m_clientRealm.BattleSystemSettings.SkillValues.GetLength(1) - 1;
            }
            // Both tables are indexed by the skill type's integer value and the rank.
            int skillValue = this.m_clientRealm.BattleSystemSettings.SkillValues[(int)skillType, skillRank];
            int skillDuration = this.m_clientRealm.BattleSystemSettings.SkillDurations[(int)skillType, skillRank];
            switch (skillType)
            {
                case SkillType.BattleCry:
                    return string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_BattleCry_Rank), skillValue);
                case SkillType.CriticalStrike:
                    return string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_CriticalStrike_Rank), skillDuration);
                case SkillType.Enrage:
                    return string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Enrage_Rank), skillValue, skillDuration);
                case SkillType.FeatherBrotherhood:
                    if (skillRank == 0)
                        return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_FeatherBrotherhood_Rank1);
                    if (skillRank == 1)
                        return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_FeatherBrotherhood_Rank2);
                    return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_FeatherBrotherhood_Rank3);
                case SkillType.Flurry:
                    if (skillRank == 0)
                        return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Flurry_Rank1);
                    if (skillRank == 1)
                        return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Flurry_Rank2);
                    return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Flurry_Rank3);
                case SkillType.Invictus:
                    return string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Invictus_Rank), skillDuration);
                case SkillType.Precision:
                    return string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Precision_Rank), skillDuration);
                case SkillType.Rally:
                    return string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Rally_Rank), skillValue);
                case SkillType.RiderBrotherhood:
                    if (skillRank == 0)
                        return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_RiderBrotherhood_Rank1);
                    if (skillRank == 1)
                        return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_RiderBrotherhood_Rank2);
                    return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_RiderBrotherhood_Rank3);
                case SkillType.Saviors:
                    return string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Saviors_Rank), skillValue, skillDuration);
                case SkillType.SpearWall:
                    return string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_SpearWall_Rank), skillDuration);
                case SkillType.WildShot:
                    return string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_WildShot_Rank), skillDuration);
            }
            return string.Empty;
        }

        /// <summary>
        /// Localised title for each known skill type; unknown types give an empty string.
        /// </summary>
        private string GetSkillTitleText(SkillType skillType)
        {
            switch (skillType)
            {
                case SkillType.BattleCry:
                    return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_BattleCry);
                case SkillType.CriticalStrike:
                    return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_CriticalStrike);
                case SkillType.Enrage:
                    return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Enrage);
                case SkillType.FeatherBrotherhood:
                    return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_FeatherBrotherhood);
                case SkillType.Flurry:
                    return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Flurry);
                case SkillType.Invictus:
                    return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Invictus);
                case SkillType.Precision:
                    return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Precision);
                case SkillType.Rally:
                    return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Rally);
                case SkillType.RiderBrotherhood:
                    return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_RiderBrotherhood);
                case SkillType.Saviors:
                    return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Saviors);
                case SkillType.SpearWall:
                    return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_SpearWall);
                case SkillType.WildShot:
                    return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_WildShot);
            }
            return string.Empty;
        }

        /// <summary>
        /// Unformatted effect text for a stat; GetEquipmentDescriptionText formats the same IDs
        /// with a buff value.
        /// </summary>
        private string GetStatFlavorText(StatType statType)
        {
            switch (statType)
            {
                case StatType.Attack:
                    return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Attack_Effect);
                case StatType.Defence:
                    return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Defence_Effect);
                case StatType.Charge:
                    return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Charge_Effect);
                case StatType.RangeAttack:
                    return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Ranged_Effect);
            }
            return string.Empty;
        }

        /// <summary>
        /// Localised title for each stat shown in the upgrade detail area.
        /// </summary>
        private string GetStatTitleText(StatType statType)
        {
            switch (statType)
            {
                case StatType.Attack:
                    return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Attack);
                case StatType.Defence:
                    return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Defence);
                case StatType.Charge:
                    return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Charge);
                case StatType.RangeAttack:
                    return this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Ranged);
            }
            return string.Empty;
        }

        /// <summary>
        /// Effect text for the item at a tab and row, formatted with its buff value; UpdateRow
        /// shows it only for medal rows. Tier 0 items and unknown types give an empty string.
        /// </summary>
        private string GetEquipmentDescriptionText(int tab, int row)
        {
            int equipmentBuffValue = this.GetEquipmentBuffValue(tab, row);
            EquipmentItemType equipmentItemType = this.m_clientRealm.BattleSystemSettings.GetEquipmentItemType(this.m_unit.Type, tab, row);
            switch (equipmentItemType)
            {
                case EquipmentItemType.T1SuperiorWeapon:
                case EquipmentItemType.T2SuperiorWeapon:
                case EquipmentItemType.T3SuperiorWeapon:
                    return string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Attack_Effect), equipmentBuffValue);
                case EquipmentItemType.T1SuperiorShield:
                case EquipmentItemType.T2SuperiorShield:
                case EquipmentItemType.T3SuperiorShield:
                    return string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Defence_Effect), equipmentBuffValue);
                case EquipmentItemType.T1SuperiorArmour:
                case EquipmentItemType.T2SuperiorArmour:
                case EquipmentItemType.T3SuperiorArmour:
                    return string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Defence_Effect), equipmentBuffValue);
                case EquipmentItemType.T1SuperiorRangeWeapon:
                case EquipmentItemType.T2SuperiorRangeWeapon:
                case EquipmentItemType.T3SuperiorRangeWeapon:
                    return string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Ranged_Effect), equipmentBuffValue);
                case EquipmentItemType.StAndrewMedal:
                    return string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Equipment_StAndrewMedal_Effect), equipmentBuffValue);
                case EquipmentItemType.StDavidMedal:
                    return string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Equipment_StDavidMedal_Effect), equipmentBuffValue);
                case EquipmentItemType.StEustaceMedal:
                    return string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Equipment_StEustaceMedal_Effect), equipmentBuffValue);
                case EquipmentItemType.StGeorgeMedal:
                    return string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Equipment_StGeorgeMedal_Effect), equipmentBuffValue);
                default:
                    return string.Empty;
            }

        }
    }
}
