/*
 * Stores the m_returnToBattlegrounds flag and forwards it to MissionsBattlePanel.Setup. A panel of
 * any other type makes the cast null and Setup throw.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class MissionsBattlePanelInitialiser : GamePanelInitialiser
	{
		private readonly bool m_returnToBattlegrounds;

		public MissionsBattlePanelInitialiser(bool returnToBattlegrounds)
		{
			m_returnToBattlegrounds = returnToBattlegrounds;
		}

		public override bool Initialise(GamePanel panel)
		{
            (panel as MissionsBattlePanel).Setup(m_returnToBattlegrounds);
            return true;
		}
	}
}
