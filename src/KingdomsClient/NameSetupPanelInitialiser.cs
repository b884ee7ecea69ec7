/*
 * Calls NameSetupPanel.Setup with no arguments and reports success; the initialiser carries no
 * state.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class NameSetupPanelInitialiser : GamePanelInitialiser
	{
		public NameSetupPanelInitialiser()
		{
		}
		
		public override bool Initialise(GamePanel panel)
		{
			(panel as NameSetupPanel).Setup();
			return true;
		}
	}
}
