/*
 * Forwards the stored m_returnToBattlegrounds flag to QuestBattlePanel.Setup, following the same
 * pattern as the duel and missions battle initialisers.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class QuestBattlePanelInitialiser : GamePanelInitialiser
	{
		private readonly bool m_returnToBattlegrounds;

		public QuestBattlePanelInitialiser(bool returnToBattlegrounds)
		{
			m_returnToBattlegrounds = returnToBattlegrounds;
		}

		public override bool Initialise(GamePanel panel)
		{
            (panel as QuestBattlePanel).Setup(m_returnToBattlegrounds);
            return true;
		}
	}
}
