/*
 * Supplies eighteen cavalry attack categories to the base clip group: hits and kills against
 * infantry from front and rear on each side, hits and kills against cavalry, and misses against
 * infantry. UpdateCategories builds ClipCategories in this array's order and carries stored clips
 * over by category name, so editing the list keeps existing assignments for names that remain.
 * NeedsSyncTimes is true here, as it is for the other attack and defend groups.
 */
using KingdomsBattle;

namespace KingdomsClient
{
public class CavalryAttackAnimationClipGroup : AnimationClipGroup
{
	public override bool NeedsSyncTimes { get { return true;} }
	
	readonly BattleAnimCategoryType[] m_categoryTypes = new BattleAnimCategoryType[] 
	{ 
		BattleAnimCategoryType.CavalryAttackInfantryHitLeftFront, 
		BattleAnimCategoryType.CavalryAttackInfantryHitRightFront, 
		BattleAnimCategoryType.CavalryAttackInfantryHitLeftRear, 
		BattleAnimCategoryType.CavalryAttackInfantryHitRightRear, 
		 
		BattleAnimCategoryType.CavalryAttackCavalryHitMidLeft, 
		BattleAnimCategoryType.CavalryAttackCavalryHitMidRight, 
		BattleAnimCategoryType.CavalryAttackCavalryHitHighLeft, 
		BattleAnimCategoryType.CavalryAttackCavalryHitHighRight, 
		
		BattleAnimCategoryType.CavalryAttackInfantryKillLeftFront, 
		BattleAnimCategoryType.CavalryAttackInfantryKillRightFront, 
		BattleAnimCategoryType.CavalryAttackInfantryKillLeftRear, 
		BattleAnimCategoryType.CavalryAttackInfantryKillRightRear, 
		 
		BattleAnimCategoryType.CavalryAttackCavalryKillLeft, 
		BattleAnimCategoryType.CavalryAttackCavalryKillRight, 
	
		BattleAnimCategoryType.CavalryAttackInfantryMissLeftFront,
		BattleAnimCategoryType.CavalryAttackInfantryMissRightFront,
		BattleAnimCategoryType.CavalryAttackInfantryMissLeftRear,
		BattleAnimCategoryType.CavalryAttackInfantryMissRightRear,
	};
		
	protected override BattleAnimCategoryType[] CategoryTypes { get { return m_categoryTypes; } }
}
}
