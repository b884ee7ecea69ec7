/*
 * Shows what a finished craft produced: a military unit, or for any other item type, silver
 * bracelet text. Setup reads the cell's crafting item, switches the unit portrait and bracelet
 * icons, and fills the labels with localized strings. The client crafting manager computes the
 * quality and bonus, which are formatted into the amount label. Setup marks the reward as seen
 * once. Confirm hides the panel and sends a pickup order that carries no cell.
 */
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient {
    public class CraftingResultPanel : GamePanel {
        private GridCell m_cell;
        private CraftingItem m_craftingItem;

        private readonly UILabel m_titleLabel;
        private readonly UILabel m_infoTextLabel;
        private readonly UILabel m_craftingResultTypeLabel;
        private readonly UILabel m_bonusTextLabel;
        private readonly UILabel m_bonusAmountLabel;
        private readonly UISprite m_unitPortraitSprite;
        private readonly Transform m_unitPortrait;
        private readonly Transform m_braceletIcon;

        public CraftingResultPanel(PanelManager panelManager) : base(panelManager, GamePanelType.CraftingResultPanel) {
            m_titleLabel = GetLabel("Title");
            m_infoTextLabel = GetLabel("InfoText");
            m_craftingResultTypeLabel = GetLabel("CraftingItemType");
            m_bonusTextLabel = GetLabel("BonusText");
            m_bonusAmountLabel = GetLabel("BonusAmount");
            m_unitPortraitSprite = GetSprite("UnitPortrait");

            InitialiseButton("Confirm", OnConfirmClicked);
            
            // Both transforms are looked up once here, including inactive objects, because Setup
            // switches them on and off for each item.
            m_unitPortrait = TransformHelpers.FindIncludingInactive(GameObject.transform, "UnitPortrait");
            m_braceletIcon = TransformHelpers.FindIncludingInactive(GameObject.transform, "BraceletIcon");
        }

        public void Setup(GridCell cell) {
            var craftingManager = ClientRealmState.ClientCraftingManager;

            m_cell = cell;
            m_craftingItem = craftingManager.GetCraftingItem(cell);

            if (m_craftingItem != null) {
                m_titleLabel.text = LanguageManager.GetLocalizedString(ClientCraftingManager.GetCraftedHeaderTitle(m_craftingItem.Type, m_craftingItem.ItemIndex));

                // The portrait is active only for MilitaryUnit and the bracelet icon only for
                // BattleConsumable. For any other type both are hidden, but the else branch below
                // still fills in the bracelet text.
                NGUITools.SetActive(m_unitPortrait.gameObject, m_craftingItem.Type == CraftingItemType.MilitaryUnit);
                NGUITools.SetActive(m_braceletIcon.gameObject, m_craftingItem.Type == CraftingItemType.BattleConsumable);
                
                // The bonus block is looked up on every Setup. It is hidden only for artillery
                // units.
                var resultInfoBonus = TransformHelpers.FindIncludingInactive(Transform, "CraftingResultBonus").gameObject;

                if (m_craftingItem.Type == CraftingItemType.MilitaryUnit) {
                    var unitType = (UnitType)m_craftingItem.ItemIndex;
                    // The info string ID is built from the unit type's enum name: a unit type X
                    // gives "Crafting_Crafted_X", parsed case-insensitively. Enum.Parse throws
                    // ArgumentException if LocalizedStringID has no such member.
                    var stringID = (LocalizedStringID)System.Enum.Parse(typeof(LocalizedStringID), "Crafting_Crafted_" + unitType, true);
                    m_infoTextLabel.text = LanguageManager.GetLocalizedString(stringID);
                    m_craftingResultTypeLabel.text = LanguageManager.GetLocalizedString(UnitTypeInfo.GetNameLocalizedStringID(unitType));
                    m_bonusTextLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Crafting_Crafted_StartingXP);
                    m_unitPortraitSprite.spriteName = UnitTypeInfo.GetPortraitSpriteName(unitType); 

                    NGUITools.SetActive(resultInfoBonus, !UnitTypeInfo.IsArtillery(unitType));
                }
                else {
                    m_infoTextLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Crafting_Result_SilverBraceletInfo);
                    m_craftingResultTypeLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Crafting_Item_SilverBracelet);
                    m_bonusTextLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Crafting_Result_SilverBraceletCount);
                    m_unitPortraitSprite.spriteName = EquipmentItemTypeInfo.GetCraftingBraceletPortraitSpriteName();
                    NGUITools.SetActive(resultInfoBonus, true);
                }

                // Quality and bonus are read the same way for both branches and combined into one
                // formatted amount string.
                var craftingQuality = craftingManager.GetCraftingQuality(m_craftingItem);
                var craftingBonus = craftingManager.GetCraftingQualityBonus(m_craftingItem);
                m_bonusAmountLabel.text = craftingManager.GetEquipmentBonusStringForQualityItem(m_craftingItem.Type, m_craftingItem.ItemIndex, craftingQuality, craftingBonus, LanguageManager);

                if (!m_craftingItem.HasSeenReward) {
                    m_craftingItem.HasSeenReward = true;
                    ClientRealmState.IssueCraftingSeenRewardOrder(m_cell);
                }
            }
        }


        void OnConfirmClicked(GameObject button) {
            GamePanelManager.HideCurrentPanel();

            // This order carries no cell, unlike the scrap panel's destroy request.
            ClientRealmState.IssuePickupCraftedUnitOrder();
        }
    }
}
