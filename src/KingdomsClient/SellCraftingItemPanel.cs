/*
 * Asks the player to confirm selling the crafted item on a grid cell. Setup looks up the cell's
 * item and fills in its name, sprite, bonus text and gold value. Confirm hides the panel and
 * issues the sell order. Cancel hides it and reopens the post-crafting panel for the stored cell.
 * When the cell has no item, Setup changes no labels or m_cell, so values from any earlier call
 * remain.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
	public class SellCraftingItemPanel : GamePanel
	{
		/// <summary>
		/// Kept only so Cancel can reopen the post-crafting panel for the same cell.
		/// </summary>
		private GridCell m_cell;
		private CraftingItem m_craftingItem;
		private readonly UILabel m_craftingName;
		private readonly UISprite m_itemSprite;

		public SellCraftingItemPanel(PanelManager panelManager) : base(panelManager, GamePanelType.SellCraftingItemPanel, null)
		{
			InitialiseLabel("Title", LocalizedStringID.Crafting_Title_SellItemConfirm);
			InitialiseLabel("Label", LocalizedStringID.Action_Confirmation);
			InitialiseLabel("SellValueText", LocalizedStringID.Crafting_Sell_YouReceive);
			InitialiseLabel("ConfirmMessageQuestion", LocalizedStringID.Crafting_Sell);
			m_craftingName = TransformHelpers.FindIncludingInactive(GameObject.transform, "CraftingName").GetComponent<UILabel>();
			m_itemSprite = TransformHelpers.FindIncludingInactive(GameObject.transform, "CraftingItemSprite").GetComponent<UISprite>();

			TransformHelpers.FindIncludingInactive(GameObject.transform, "Confirm").GetComponent<UIButtonClick>().OnClicked = OnConfirmClicked;
			TransformHelpers.FindIncludingInactive(GameObject.transform, "Cancel").GetComponent<UIButtonClick>().OnClicked = OnCancelClicked;
		}

		public void Setup(GridCell cell)
		{
			ClientCraftingManager craftingManager = ClientRealmState.ClientCraftingManager;
			m_craftingItem = craftingManager.GetCraftingItem(cell);
			if (m_craftingItem != null)
			{
				m_cell = cell;
				m_craftingName.text = LanguageManager.GetLocalizedString(CraftingItem.GetNameID(m_craftingItem.Type, m_craftingItem.ItemIndex));
				// Equipment always shows its Good quality sprite, whatever its actual quality.
				// Medals use their medal type sprite and battle consumables the bracelet sprite.
				// Any other type keeps the sprite name from before.
				switch (m_craftingItem.Type)
				{
					case CraftingItemType.Troopsequipments:
					case CraftingItemType.Medals: m_itemSprite.spriteName = m_craftingItem.Type == CraftingItemType.Troopsequipments
							? ClientCraftingManager.GetEquipmentItemSpriteName(CraftingItem.GetEquipmentType(m_craftingItem.ItemIndex), CraftingQualityType.Good)
							: EquipmentItemTypeInfo.GetEquipmentItemSpriteName(CraftingItem.GetMedalType(m_craftingItem.ItemIndex)); break;
					case CraftingItemType.BattleConsumable: m_itemSprite.spriteName = EquipmentItemTypeInfo.GetCraftingBraceletSpriteName(); break;
				}
				TransformHelpers.FindIncludingInactive(GameObject.transform, "BonusText").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(ClientCraftingManager.GetQualityTitle(m_craftingItem.Type, m_craftingItem.ItemIndex));
				TransformHelpers.FindIncludingInactive(GameObject.transform, "BonusAmount").GetComponent<UILabel>().text = craftingManager.GetBonusStringForQuality(m_craftingItem);
				CraftingQualityType qualityType = craftingManager.GetCraftingQuality(m_craftingItem);
				// For medals, the sell price comes from BonusLeft cast to a quality value instead
				// of the computed quality.
				CraftingQualityType sellValueQuality = (CraftingQualityType)(m_craftingItem.Type == CraftingItemType.Medals ? m_craftingItem.BonusLeft : (int)qualityType);
				string goldString = craftingManager.GetGoldSellingValue(sellValueQuality) + " <Gold>";
				TransformHelpers.FindIncludingInactive(GameObject.transform, "Value").GetComponent<UILabel>().text = goldString;
			}
		}

		private void OnConfirmClicked(GameObject button)
		{
			GamePanelManager.HideCurrentPanel();
			// The order takes no item or cell from this panel.
			ClientRealmState.IssueSellCraftedItemOrder();
		}

		private void OnCancelClicked(GameObject button)
		{
			GamePanelManager.HideCurrentPanel();
			ClientRealmState.TryShowPostCraftingPanel(m_cell);
		}
	}
}
