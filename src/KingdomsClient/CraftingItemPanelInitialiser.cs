/*
 * Captures a crafting context: a cell, a start flag, the item type and index, a unit and a second
 * cell for unit selection. All six go to CraftingItemPanel.Setup.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
	public class CraftingItemPanelInitialiser : GamePanelInitialiser
	{
		private readonly bool m_craftStart;
		private readonly KingdomsRealm.GridCell m_cell;
		private readonly KingdomsRealm.GridCell m_selectUnitCell;
		private readonly MilitaryConfig.Unit m_unit;
		private readonly CraftingItemType m_itemType;
		private readonly int m_itemIndex;
		
		/// <summary>
		/// Fields are assigned in a different order from the parameters. Initialise passes them in
		/// the same order as this constructor receives them, so a new value must be added at both
		/// places.
		/// </summary>
		public CraftingItemPanelInitialiser(KingdomsRealm.GridCell cell, bool craftStart, CraftingItemType itemType, int itemIndex, MilitaryConfig.Unit unit, KingdomsRealm.GridCell selectUnitCell)
		{
			m_craftStart = craftStart;
			m_cell = cell;
			m_unit = unit;
			m_itemType = itemType;
			m_itemIndex = itemIndex;
			m_selectUnitCell = selectUnitCell;
		}
		
		public override bool Initialise(GamePanel panel)
		{
			(panel as CraftingItemPanel).Setup(m_cell, m_craftStart, m_itemType, m_itemIndex, m_unit, m_selectUnitCell);
			return true;
		}
	}
}
