/*
 * Stores a grid cell and forwards it to CraftingFailedPanel.Setup when the panel is initialised,
 * always returning true.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class CraftingFailedPanelInitialiser : GamePanelInitialiser
	{
		private readonly KingdomsRealm.GridCell m_cell;
		
		public CraftingFailedPanelInitialiser(KingdomsRealm.GridCell cell)
		{
			m_cell = cell;
		}
		
		public override bool Initialise(GamePanel panel)
		{
			(panel as CraftingFailedPanel).Setup(m_cell);
			return true;
		}
	}
}
