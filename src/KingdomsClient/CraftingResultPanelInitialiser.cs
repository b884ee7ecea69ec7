/*
 * Stores a grid cell and passes it to CraftingResultPanel.Setup, returning true once the call
 * completes.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class CraftingResultPanelInitialiser : GamePanelInitialiser
	{
		private readonly KingdomsRealm.GridCell m_cell;
		
		public CraftingResultPanelInitialiser(KingdomsRealm.GridCell cell)
		{
			m_cell = cell;
		}
		
		public override bool Initialise(GamePanel panel)
		{
			(panel as CraftingResultPanel).Setup(m_cell);
			return true;
		}
	}
}
