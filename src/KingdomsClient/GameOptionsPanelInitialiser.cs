/*
 * Calls GameOptionsPanel.Setup with no arguments; nothing is stored between construction and
 * initialisation.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class GameOptionsPanelInitialiser : GamePanelInitialiser
	{
		public GameOptionsPanelInitialiser()
		{
		}
		
		public override bool Initialise(GamePanel panel)
		{
			(panel as GameOptionsPanel).Setup();
			return true;
		}
	}
}
