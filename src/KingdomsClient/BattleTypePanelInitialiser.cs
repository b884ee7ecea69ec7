/*
 * Initialise leaves the panel untouched and only reports success by returning true.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class BattleTypePanelInitialiser : GamePanelInitialiser
	{
		public BattleTypePanelInitialiser()
		{
		}

		public override bool Initialise(GamePanel panel)
		{
            return true;
		}
	}
}
