/*
 * Wraps a client church structure and forwards it to ChurchPledgePanel.Setup, reporting success
 * with true on every call.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class ChurchPledgePanelInitialiser : GamePanelInitialiser
	{
		private readonly ClientChurchStructure m_church;

		public ChurchPledgePanelInitialiser(ClientChurchStructure church)
		{
			m_church = church;
		}

		public override bool Initialise(GamePanel panel)
		{
            (panel as ChurchPledgePanel).Setup(m_church);
            return true;
		}
	}
}
