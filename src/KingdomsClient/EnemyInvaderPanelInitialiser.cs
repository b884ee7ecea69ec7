/*
 * Holds an invader's grid cell and forwards it to EnemyInvaderPanel.Setup, reporting success with
 * true after the call.
 */
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient
{
	public class EnemyInvaderPanelInitialiser : GamePanelInitialiser
	{
		private readonly GridCell m_invaderCell;

		public EnemyInvaderPanelInitialiser(GridCell invaderCell)
		{
			m_invaderCell = invaderCell;
		}

		public override bool Initialise(GamePanel panel)
		{
			(panel as EnemyInvaderPanel).Setup(m_invaderCell);
			return true;
		}
	}
}
