/*
 * An AI player for an army that goes into battle with no consumable.
 */
namespace KingdomsBattle
{
	class Tier0AIPlayer : AIPlayer
	{
		public Tier0AIPlayer(ArmyModel army, BattleSimulation simulation) : base(army, simulation, ConsumableType.None)
		{
		}
	}
}
