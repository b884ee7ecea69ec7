/*
 * Stores a grid cell and forwards it to EquipmentCraftingResultPanel.Setup, returning true. It
 * mirrors the plain crafting result initialiser.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class EquipmentCraftingResultPanelInitialiser : GamePanelInitialiser
	{
		private readonly KingdomsRealm.GridCell m_cell;
		
		public EquipmentCraftingResultPanelInitialiser(KingdomsRealm.GridCell cell)
		{
			m_cell = cell;
		}
		
		public override bool Initialise(GamePanel panel)
		{
			(panel as EquipmentCraftingResultPanel).Setup(m_cell);
			return true;
		}
	}
}
