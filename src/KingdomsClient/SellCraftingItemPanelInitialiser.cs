/*
 * Stores a grid cell and forwards it to SellCraftingItemPanel.Setup, returning true once the panel
 * has been set up.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class SellCraftingItemPanelInitialiser : GamePanelInitialiser
	{
		private readonly KingdomsRealm.GridCell m_cell;
		
		public SellCraftingItemPanelInitialiser(KingdomsRealm.GridCell cell)
		{
			m_cell = cell;
		}
		
		public override bool Initialise(GamePanel panel)
		{
			(panel as SellCraftingItemPanel).Setup(m_cell);
			return true;
		}
	}
}
