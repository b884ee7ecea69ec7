/*
 * Holds battle animation info in a jagged array of 138 rows, and each row stays null until it is
 * assigned.
 */
namespace KingdomsBattle
{
	public class SoldierAnimations
	{
		public BattleAnimInfo[][] Infos = new BattleAnimInfo[138][];		
	}	
}
