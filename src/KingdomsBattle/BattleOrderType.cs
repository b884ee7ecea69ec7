/*
 * Names battle order kinds, from Power at 0 to EnableAIPlayers at 8.
 */
namespace KingdomsBattle
{
	public enum BattleOrderType
	{
		Power,
		RangeAttack,
		ChangeSlot,
		ChargeBoost,
		FireArtillery,
		Taunt,
		StartActiveSkill,
		ArmiesWaitTime,
		EnableAIPlayers
	}
}
