/*
 * Supplies twenty-eight defend categories: nine blocks at mid and high angles plus a dodge, four
 * directional deaths, and fourteen deaths by arrow, spear, impact, impaling and fire. Those
 * fourteen share their names with CavalryDefendAnimationClipGroup. UpdateCategories builds
 * ClipCategories in this array's order and reuses stored entries by category name, so inserting a
 * category keeps the clips already assigned to the others. NeedsSyncTimes is true for this group.
 */
using KingdomsBattle;

namespace KingdomsClient
{
public class DefendAnimationClipGroup : AnimationClipGroup
{
	public override bool NeedsSyncTimes { get { return true;} }
	
	readonly BattleAnimCategoryType[] m_categoryTypes = new BattleAnimCategoryType[] 
	{ 
		
		BattleAnimCategoryType.DefendBlockMidLeft, 
		BattleAnimCategoryType.DefendBlockMidRight, 
		BattleAnimCategoryType.DefendBlockMidCentre, 
		BattleAnimCategoryType.DefendBlockHighCentreLeft90, 
		BattleAnimCategoryType.DefendBlockHighCentreRight90, 
		BattleAnimCategoryType.DefendBlockHighCentre180, 
		BattleAnimCategoryType.DefendBlockHighLeft, 
		BattleAnimCategoryType.DefendBlockHighRight, 
		BattleAnimCategoryType.DefendBlockHighCentre, 
		BattleAnimCategoryType.DefendDodge, 
		
		BattleAnimCategoryType.DefendDieMid,
		BattleAnimCategoryType.DefendDieHighLeft, 
		BattleAnimCategoryType.DefendDieHighRight, 
		BattleAnimCategoryType.DefendDieHighCentre, 
		BattleAnimCategoryType.DefendDieArrowFront, 
		BattleAnimCategoryType.DefendDieArrowBack,
		BattleAnimCategoryType.DefendDieArrowLeft,
		BattleAnimCategoryType.DefendDieArrowRight,
		BattleAnimCategoryType.DefendDieSpearFront, 
		BattleAnimCategoryType.DefendDieSpearBack,
		BattleAnimCategoryType.DefendDieSpearLeft,
		BattleAnimCategoryType.DefendDieSpearRight, 
		BattleAnimCategoryType.DefendDieImpactFront, 
		BattleAnimCategoryType.DefendDieImpactBack,
		BattleAnimCategoryType.DefendDieImpactLeft,
		BattleAnimCategoryType.DefendDieImpactRight,
		BattleAnimCategoryType.DefendDieImpaleFront, 
		BattleAnimCategoryType.DefendDieOnFire, 
	};
		
	protected override BattleAnimCategoryType[] CategoryTypes { get { return m_categoryTypes; } }
}
}
