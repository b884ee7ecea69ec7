/*
 * Passes the stored canRegister flag to GameMenuPanel.Setup, with a second argument fixed to true.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class GameMenuPanelInitialiser : GamePanelInitialiser
	{
		private readonly bool m_canRegister;

		public GameMenuPanelInitialiser(bool canRegister)
		{
			m_canRegister = canRegister;
		}

		public override bool Initialise(GamePanel panel)
		{
			(panel as GameMenuPanel).Setup(m_canRegister, true);
			return true;
		}
	}
}
