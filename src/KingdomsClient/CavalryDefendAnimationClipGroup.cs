/*
 * Supplies twenty-six cavalry-defend categories: blocks and deaths against infantry and against
 * cavalry, then fourteen deaths by arrow, spear, impact, impaling and fire. Those fourteen also
 * appear in DefendAnimationClipGroup, but each group instance keeps its own ClipCategories, so the
 * same category can carry different clips in each group. UpdateCategories orders entries as listed
 * here and matches stored ones by name. NeedsSyncTimes is true.
 */
using KingdomsBattle;

namespace KingdomsClient
{
public class CavalryDefendAnimationClipGroup : AnimationClipGroup
{
	public override bool NeedsSyncTimes { get { return true;} }
	
	readonly BattleAnimCategoryType[] m_categoryTypes = new BattleAnimCategoryType[] 
	{ 
		
		BattleAnimCategoryType.CavalryDefendInfantryBlockMidLeft, 
		BattleAnimCategoryType.CavalryDefendInfantryBlockMidRight, 
		BattleAnimCategoryType.CavalryDefendInfantryBlockHighLeft, 
		BattleAnimCategoryType.CavalryDefendInfantryBlockHighRight, 
		BattleAnimCategoryType.CavalryDefendInfantryDieLeft,
		BattleAnimCategoryType.CavalryDefendInfantryDieRight,
		
		BattleAnimCategoryType.CavalryDefendCavalryBlockMidLeft, 
		BattleAnimCategoryType.CavalryDefendCavalryBlockMidRight,
		BattleAnimCategoryType.CavalryDefendCavalryBlockHighLeft,
		BattleAnimCategoryType.CavalryDefendCavalryBlockHighRight,
		BattleAnimCategoryType.CavalryDefendCavalryDieLeft,
		BattleAnimCategoryType.CavalryDefendCavalryDieRight,
		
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
