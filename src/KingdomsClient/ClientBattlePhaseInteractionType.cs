/*
 * Names battle-phase interaction modes, with None as the zero default and seven modes after it.
 */
namespace KingdomsClient
{
	public enum ClientBattlePhaseInteractionType
	{
		None,
		SelectingSwapSlot,
		SelectingTauntEnemy,
		SelectingRangeEnemy,
		SelectingPowerTarget,
		StopRangeAttack,
		SelectingArtilleryTarget,
		StartActiveSkill
	}
}
