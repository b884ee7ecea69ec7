/*
 * Shows the result of a craft that came out as scrap. Setup looks up the crafting item for the
 * cell, fills in its name and the fixed scrap message, and reports the reward as seen. Confirm
 * hides the panel and asks the realm to destroy the item at the stored cell, so Setup has to run
 * first.
 */
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient {
    public class CraftingFailedPanel : GamePanel {
        private GridCell m_cell;
        private readonly UILabel m_nameLabel;
        private readonly UILabel m_descriptionLabel;

        public CraftingFailedPanel(PanelManager panelManager) : base(panelManager, GamePanelType.CraftingFailedPanel) {
            SetTitle(LocalizedStringID.Crafting_Title_ScrapCrafted);

            InitialiseButton("Confirm", OnConfirmClicked);

            m_nameLabel = GetLabel("CraftingType");
            m_descriptionLabel = GetLabel("FailedCraftingMessage");
        }

        public void Setup(GridCell cell) {
            var craftingItem = ClientRealmState.ClientCraftingManager.GetCraftingItem(cell);
            if (craftingItem != null) {
                m_cell = cell;

                LocalizedStringID nameID = CraftingItem.GetNameID(craftingItem.Type, craftingItem.ItemIndex);
                m_nameLabel.text = LanguageManager.GetLocalizedString(nameID);
                m_descriptionLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Crafting_Crafted_Scrap);

                // The local flag is set before the order is sent, so calling Setup again for the
                // same item sends the seen-reward order only once.
                if (!craftingItem.HasSeenReward) {
                    craftingItem.HasSeenReward = true;
                    ClientRealmState.IssueCraftingSeenRewardOrder(m_cell);
                }
            }
        }

        void OnConfirmClicked(GameObject button) {
            GamePanelManager.HideCurrentPanel();

            ClientRealmState.IssueCraftDestroyRequest(m_cell);
        }
    }
}
