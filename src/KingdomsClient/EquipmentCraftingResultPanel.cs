/*
 * Lets the player apply a crafted piece of troop equipment or a medal to units. Setup fills the
 * header, icon and quality bonus. It then rebuilds the unit list by cloning an inactive template
 * row for each eligible non-artillery unit. Equipment goes only to units whose matching slot holds
 * a lower item type than the crafted one. Medals go only to units that do not already have them.
 * Row clicks update a selection list, which each frame update reads to colour rows and enable
 * Equip. Equip sends the selected unit IDs in one order, and Sell passes the cell on to the sell
 * panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using KingdomsRealm;
using System.Linq;

namespace KingdomsClient {
    public class EquipmentCraftingResultPanel : GamePanel {
        /// <summary>
        /// References into one list row. The same shape serves for the inactive template (its Unit
        /// is left unset) and for each cloned row.
        /// </summary>
        private class ListItemTemplate {
            public MilitaryConfig.Unit Unit;
            public Transform Transform;
            public UISprite Background;
            public UISprite UnitIcon;
            public UILabel Name;
            public UILabel Stats;
            public UILabel RankLabel;
        }

        private GridCell m_cell;
        private CraftingItem m_craftingItem;

        private readonly UILabel m_headerTitleLabel;
        private readonly UIPanel m_gridPanel;
        private readonly UIGridExtended m_itemGrid;
        private readonly ListItemTemplate m_itemTemplate;
        private readonly UISprite m_iconSprite;
        private readonly UILabel m_bonusTitleLabel;
        private readonly UILabel m_bonusAmount;
        private readonly UILabel m_noValidUnits;
        private readonly UILabel m_equipmentTitle;
        private readonly UIButton m_equipButton;

        private bool m_multipleSelectionsAllowed;
        /// <summary>
        /// Counts frame updates since the list was rebuilt. CreateItems resets it to 0, and the
        /// frame update keeps repositioning the grid while it is below 10.
        /// </summary>
        private int m_dirty;
        private readonly UIScrollBar m_scrollBar;

        /// <summary>
        /// Keys are the cloned row GameObjects, so the click handler, which receives the clicked
        /// object, can find the row's unit.
        /// </summary>
        private readonly Dictionary<GameObject, ListItemTemplate> m_units = new Dictionary<GameObject, ListItemTemplate>();
        /// <summary>
        /// Kept in selection order. In multi-select the last entry is the one replaced when the
        /// limit is reached.
        /// </summary>
        private List<ListItemTemplate> m_unitsSelected = new List<ListItemTemplate>();


        public EquipmentCraftingResultPanel(PanelManager panelManager) : base(panelManager, GamePanelType.EquipmentCraftingResultPanel) {
            m_bonusTitleLabel = InitialiseLabel("BonusText", LocalizedStringID.Crafting_WeaponQuality);

            InitialiseLabel("Header1", LocalizedStringID.ArmySetup_Header_Unit);
            InitialiseLabel("Header2", LocalizedStringID.ArmySetup_Header_Rank);
            InitialiseLabel("Header3", LocalizedStringID.ArmySetup_Header_Statistics);
            InitialiseLabel("SelectUnit", LocalizedStringID.Crafting_Crafted_SelectAUnit);
            m_noValidUnits = InitialiseLabel("NoValidUnitsLabel", LocalizedStringID.Crafting_NoValidUnits);

            m_iconSprite = TransformHelpers.FindIncludingInactive(Transform, "EquipmentSprite").GetComponent<UISprite>();

            m_headerTitleLabel = TransformHelpers.FindIncludingInactive(Transform, "Title").GetComponent<UILabel>();
            m_equipmentTitle = TransformHelpers.FindIncludingInactive(Transform, "EquipmentTitle").GetComponent<UILabel>();
            m_bonusAmount = TransformHelpers.FindIncludingInactive(Transform, "BonusAmount").GetComponent<UILabel>();

            m_itemGrid = TransformHelpers.FindIncludingInactive(Transform, "Grid").GetComponent<UIGridExtended>();
            m_gridPanel = TransformHelpers.FindIncludingInactive(Transform, "Container").GetComponent<UIPanel>();
            m_scrollBar = TransformHelpers.FindIncludingInactive(Transform, "BarBackground").GetComponent<UIScrollBar>();

            // The "Item" child is the template row. ClearItems keeps it inactive, and CreateItems
            // clones it for each listed unit.
            var itemTfrm = TransformHelpers.FindIncludingInactive(Transform, "Item");
            m_itemTemplate = new ListItemTemplate {
                Transform = itemTfrm,
                Name = TransformHelpers.FindIncludingInactive(itemTfrm, "NameLabel").GetComponent<UILabel>(),
                UnitIcon = TransformHelpers.FindIncludingInactive(itemTfrm, "Unit").GetComponent<UISprite>(),
                Background = TransformHelpers.FindIncludingInactive(itemTfrm, "Color").GetComponent<UISprite>(),
                RankLabel = TransformHelpers.FindIncludingInactive(itemTfrm, "RankLabel").GetComponent<UILabel>(),
                Stats = TransformHelpers.FindIncludingInactive(itemTfrm, "Stats").GetComponent<UILabel>(),
            };

            InitialiseButton("Sell", OnSellClicked, null, LocalizedStringID.Crafting_Action_Sell);
            // The Equip button is kept because its visibility and enabled state change every
            // frame. When disabled, a click shows a message instead of equipping.
            m_equipButton = InitialiseButton("Equip", OnEquipClicked, OnEquipClickedWhenDisabled, LocalizedStringID.Crafting_Action_Equip);
            InitialiseButton("Confirm", OnConfirmClicked);
        }

        public void Setup(GridCell cell) {
            m_cell = cell;
            m_craftingItem = ClientRealmState.ClientCraftingManager.GetCraftingItem(cell);

            var craftingQuality = m_clientRealm.ClientRealmState.ClientCraftingManager.GetCraftingQuality(m_craftingItem);

            m_headerTitleLabel.text = LanguageManager.GetLocalizedString(ClientCraftingManager.GetCraftedHeaderTitle(m_craftingItem.Type, m_craftingItem.ItemIndex));
            // Troopsequipments uses the equipment type's name. Every other type is treated as a
            // medal. Both are decoded from ItemIndex by CraftingItem helpers.
            m_equipmentTitle.text = LanguageManager.GetLocalizedString(m_craftingItem.Type == CraftingItemType.Troopsequipments ? EquipmentTypeInfo.GetEquipmentTypeNameID(CraftingItem.GetEquipmentType(m_craftingItem.ItemIndex)) : EquipmentItemTypeInfo.GetMedalNameID(CraftingItem.GetMedalType(m_craftingItem.ItemIndex)));
            // The equipment icon depends on the crafting quality, while the medal icon depends
            // only on the medal type.
            m_iconSprite.spriteName = m_craftingItem.Type == CraftingItemType.Troopsequipments ? ClientCraftingManager.GetEquipmentItemSpriteName(CraftingItem.GetEquipmentType(m_craftingItem.ItemIndex), craftingQuality) : EquipmentItemTypeInfo.GetEquipmentItemSpriteName(CraftingItem.GetMedalType(m_craftingItem.ItemIndex));

            m_bonusTitleLabel.text = LanguageManager.GetLocalizedString(ClientCraftingManager.GetQualityTitle(m_craftingItem.Type, m_craftingItem.ItemIndex));
            m_bonusAmount.text = ClientRealmState.ClientCraftingManager.GetBonusStringForQuality(m_craftingItem);

            // Old rows are destroyed and the template hidden before new rows are cloned. m_units
            // must be filled before the empty-list check below reads its count.
            ClearItems();
            CreateItems();

            NGUITools.SetActive(m_noValidUnits.gameObject, m_units.Count < 1);

            // The selection is cleared because it still refers to rows of the previous item, which
            // ClearItems just destroyed.
            m_unitsSelected.Clear();
            var craftingBonus = m_clientRealm.ClientRealmState.ClientCraftingManager.GetCraftingQualityBonus(m_craftingItem);

            // Multiple selection is allowed only for medals with a quality bonus above 1. For
            // example, bonus 1 gives a single choice, while bonus 3 lets several rows be toggled,
            // capped by BonusLeft when clicking.
            m_multipleSelectionsAllowed = m_craftingItem.Type == CraftingItemType.Medals && craftingBonus > 1;

            if (!m_craftingItem.HasSeenReward) {
                m_craftingItem.HasSeenReward = true;
                ClientRealmState.IssueCraftingSeenRewardOrder(m_cell);
            }

            // One immediate update sets Equip's state and the row colours, and starts the grid
            // repositioning before the first real frame.
            PanelFrameStepUpdate(0f);
        }

        public override void PanelFrameStepUpdate(float deltaTime) {
            base.PanelFrameStepUpdate(deltaTime);

            // Force an update of the clip range.
            m_gridPanel.clipping = UIDrawCall.Clipping.None;
            m_gridPanel.clipping = UIDrawCall.Clipping.AlphaClip;

            // Equip is hidden when no unit qualifies. Otherwise it is enabled only once at least
            // one row is selected; until then, clicks go to the disabled handler.
            NGUITools.SetActive(m_equipButton.gameObject, m_units.Count > 0);

            if (m_units.Count > 0) {
                m_equipButton.isEnabled = m_unitsSelected.Count > 0;
            }

            foreach (var item in m_units) {
                // Selected rows take the highlight colour and all others the used colour,
                // recomputed every frame.
                item.Value.Background.color = m_unitsSelected.Contains(item.Value) ? ClientRealm.RealmUISettings.ArmySetupPanelListHighlightColor : ClientRealm.RealmUISettings.ArmySetupPanelListUsedColor;
            }

            // Lame hack to force NGUI to correctly position the scroll bars.
            if (m_dirty < 10) {
                // Runs for the first ten frame updates after a rebuild, including the one Setup
                // triggers. Each time, the bar is reset to 0 and the grid laid out again; after
                // that, user scrolling is left alone.
                m_scrollBar.value = 0;
                m_dirty++;

                m_itemGrid.Reposition();
            }
        }

        private void CreateItems() {
            m_units.Clear();

            // Artillery is skipped for both equipment and medals.
            foreach (var unit in ClientRealmState.MilitaryConfig.GetAvailableUnits()) {
                var isArtillery = UnitTypeInfo.IsArtillery(unit.Type);
                if (isArtillery) {
                    continue;
                }

                // A unit is kept only if the test matching the item type passes. For any other
                // crafting item type, every unit is skipped and the list stays empty.
                if (!(m_craftingItem.Type == CraftingItemType.Troopsequipments && CanAssignEquipmentToUnit(unit))
                    && !(m_craftingItem.Type == CraftingItemType.Medals && CanAssignMedalToUnit(unit))) {
                    continue;
                }

                // Clones the template under the grid. m_units.Count, read before the add below, is
                // the new row's index.
                var item = (NGUITools.AddChild(m_itemGrid.gameObject, m_itemTemplate.Transform.gameObject)).transform;

                // The index is zero-padded to three digits, so name order matches creation order.
                // For example, the eleventh row's name starts with "010 ".
                item.name = m_units.Count.ToString("D3") + " " + unit.Type;

                // The clone comes from an inactive template, so it must be switched on here.
                NGUITools.SetActive(item.gameObject, true);

                var listItem = new ListItemTemplate {
                    Unit = unit,
                    Transform = item,
                    Name = TransformHelpers.FindIncludingInactive(item, "NameLabel").GetComponent<UILabel>(),
                    UnitIcon = TransformHelpers.FindIncludingInactive(item, "Unit").GetComponent<UISprite>(),
                    Background = TransformHelpers.FindIncludingInactive(item, "Color").GetComponent<UISprite>(),
                    Stats = TransformHelpers.FindIncludingInactive(item, "Stats").GetComponent<UILabel>(),
                    RankLabel = TransformHelpers.FindIncludingInactive(item, "RankLabel").GetComponent<UILabel>()
                };

                listItem.Name.text = ClientRealmState.GetUnitNameString(unit.Type);
                listItem.UnitIcon.spriteName = UnitTypeInfo.GetSmallPortraitSpriteName(unit.Type);
                listItem.Stats.text = ClientRealmState.GetUnitStatsString(unit);
                listItem.RankLabel.text = ClientRealmState.GetUnitRankString(unit);

                // Every row shares one handler. It receives the row's GameObject, which is the
                // m_units key.
                listItem.Transform.GetComponent<UIButtonClick>().OnClicked = OnUnitSelected;

                m_units.Add(item.gameObject, listItem);
            }

            // Restarts the repositioning frames counted in PanelFrameStepUpdate.
            m_dirty = 0;
        }

        /// <summary>
        /// A tab index below 0 means the unit has no slot for this equipment type. For equipment,
        /// the crafted item type must also compare greater than what that slot holds: a slot
        /// holding 2 with a crafted 3 is listed, while equal values are not. CreateItems calls this
        /// only for Troopsequipments.
        /// </summary>
        private bool CanAssignEquipmentToUnit(MilitaryConfig.Unit unit) {
            switch (m_craftingItem.Type) {
                case CraftingItemType.Troopsequipments: {
                    var craftingQuality = ClientRealmState.ClientCraftingManager.GetCraftingQuality(m_craftingItem);
                    var craftedPieceOfEquipment = CraftingManager.GetCraftedEquipmentItemTypeForQuality(CraftingItem.GetEquipmentType(m_craftingItem.ItemIndex), craftingQuality);
                    var tab = ClientRealmState.BattleSystemSettings.GetTabWithEquipmentItemType(unit.Type, CraftingItem.GetEquipmentType(m_craftingItem.ItemIndex));

                    return tab >= 0 && craftedPieceOfEquipment > unit.GetEquipmentItemTypeForSlot(tab);
                }
                case CraftingItemType.Medals: {
                    var tab = ClientRealmState.BattleSystemSettings.GetTabWithEquipmentItemType(unit.Type, CraftingItem.GetEquipmentType(m_craftingItem.ItemIndex));

                    return tab >= 0;
                }
                default:
                    return false;
            }
        }

        // Don't show the unit if it has the medal already.
        private bool CanAssignMedalToUnit(MilitaryConfig.Unit unit) {
            return !BattleSystemSetup.IsMedalPaidFor(unit, CraftingItem.GetMedalType(m_craftingItem.ItemIndex));
        }

        void OnUnitSelected(GameObject button) {
            // Clicks from objects that are not current rows are ignored.
            if (m_units.ContainsKey(button.gameObject)) {
                var unit = m_units[button.gameObject];

                if (m_multipleSelectionsAllowed) {
                    // See if this item is already selected and if so, unselect it.
                    if (m_unitsSelected.Contains(unit)) {
                        // Clicking an already selected row in multi-select mode toggles it off.
                        m_unitsSelected.Remove(unit);
                    }
                    else {
                        // BonusLeft caps how many rows can be selected. With BonusLeft 2 and two
                        // rows chosen, clicking a third drops the second one picked and adds the
                        // new one.
                        var itemsAllowed = m_craftingItem.BonusLeft;

                        // if we already selected as many units as allowed, remove the last selected one
                        if (m_unitsSelected.Count == itemsAllowed && m_unitsSelected.Count >= 1) {
                            m_unitsSelected.Remove(m_unitsSelected[m_unitsSelected.Count -1]);
                        }

                        m_unitsSelected.Add(unit);
                    }
                }
                else {
                    // In single-select mode each click replaces the selection, and clicking the
                    // selected row again keeps it selected.
                    m_unitsSelected.Clear();
                    m_unitsSelected.Add(unit);
                }   
            }
        }

        /// <summary>
        /// Destroys only the cloned rows; the template object is kept and hidden.
        /// </summary>
        private void ClearItems() {
            foreach (var kvp in m_units) {
                UnityEngine.Object.Destroy(kvp.Value.Transform.gameObject);
            }

            m_units.Clear();

            NGUITools.SetActive(m_itemTemplate.Transform.gameObject, false);
        }

        void OnConfirmClicked(GameObject button) {
            GamePanelManager.HideCurrentPanel();
        }

        void OnEquipClicked(GameObject button) {
            // The panel is hidden first. The order is sent only if at least one row is selected.
            GamePanelManager.HideCurrentPanel();

            if (m_unitsSelected.Count > 0) {
                var units = new List<int>();
                foreach (var unit in m_unitsSelected) {
                    // Unit IDs are sent in the order the rows were selected.
                    units.Add(unit.Unit.ID);
                }

                ClientRealmState.IssueEquipCraftedItemOrder(units);
            }
        }

        void OnEquipClickedWhenDisabled(GameObject button) {
            ClientRealmState.ShowMessage(LocalizedStringID.Crafting_CantEquip);
        }

        void OnSellClicked(GameObject button) {
            GamePanelManager.HideCurrentPanel();
            // This panel is closed before the sell panel is requested for the same cell.
            GamePanelManager.TryShowSellCraftingItemPanel(m_cell);
        }
    }
}
