/*
 * Lists two kinds of battle metrics trigger: army composition and unit death.
 */
namespace KingdomsBattle
{
	public enum BattleMetricsTriggerType
	{
		Battle_Army_Composition,
		Battle_Unit_Dies
	}
}
