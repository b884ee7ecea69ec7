/*
 * Names battle animation groups by weapon and role, such as attack, defend and locomotion; Count
 * is 36, the number of groups before it, and None follows at 37, outside the 0 to 35 range of real
 * groups.
 */
namespace KingdomsBattle
{
	public enum BattleAnimGroupType
	{
		AxeAttack,
		AxeDefend,
		AxedoubleAttack,
		AxedoubleDefend,
		AxedoubleLocomo,
		AxedoubleMeleeLocomo,
		BowRanged,
		BowLocomo,
		CrossbowRanged,
		CrossbowLocomo,
		LongswordAttack,
		LongswordDefend,
		LongswordLocomo,
		LongswordMeleeLocomo,
		SpearAttack,
		SpearDefend,
		SpearLocomo,
		SpearMeleeLocomo,
		SpearRanged,
		SwordAttack,
		SwordDefend,
		SwordLocomo,
		SwordMeleeLocomo,
		SworddoubleAttack,
		SworddoubleDefend,
		SworddoubleLocomo,
		SworddoubleMeleeLocomo,
		CavalryLocomo,
		CavalryLightMeleeLocomo,
		CavalryLightAttack,
		CavalryLightDefend,
		CavalryHeavyMeleeLocomo,
		CavalryHeavyAttack,
		CavalryHeavyDefend,
		InfantryFlee,
		CavalryFlee,
		Count,
		None
	}
}
