/*
 * Keeps the m_returnToBattlegrounds flag and forwards it to DuelBattlePanel.Setup. The missions
 * and quest battle initialisers follow the same pattern.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class DuelBattlePanelInitialiser : GamePanelInitialiser
	{
		private readonly bool m_returnToBattlegrounds;

		public DuelBattlePanelInitialiser(bool returnToBattlegrounds)
		{
			m_returnToBattlegrounds = returnToBattlegrounds;
		}

		public override bool Initialise(GamePanel panel)
		{
            (panel as DuelBattlePanel).Setup(m_returnToBattlegrounds);
            return true;
		}
	}
}
