/*
 * Supplies eighteen attack categories to the base clip group: hits at mid and high angles, a miss,
 * kills, and hits and kills against cavalry. UpdateCategories lays out ClipCategories in this
 * array's order and matches stored entries by name. Reordering or adding entries therefore keeps
 * assigned clips but makes the next update report a change. NeedsSyncTimes is true for this group.
 */
using KingdomsBattle;

namespace KingdomsClient
{
public class AttackAnimationClipGroup : AnimationClipGroup
{
	public override bool NeedsSyncTimes { get { return true;} }
	
	readonly BattleAnimCategoryType[] m_categoryTypes = new BattleAnimCategoryType[] 
	{ 
		BattleAnimCategoryType.AttackHitMidLeft, 
		BattleAnimCategoryType.AttackHitMidRight, 
		BattleAnimCategoryType.AttackHitMidCentre, 
		BattleAnimCategoryType.AttackHitHighCentreRight90, 
		BattleAnimCategoryType.AttackHitHighCentreLeft90, 
		BattleAnimCategoryType.AttackHitHighCentre180, 
		BattleAnimCategoryType.AttackHitHighLeft, 
		BattleAnimCategoryType.AttackHitHighRight, 
		BattleAnimCategoryType.AttackHitHighCentre, 
		BattleAnimCategoryType.AttackMiss, 
		
		BattleAnimCategoryType.AttackKillMid, 
		BattleAnimCategoryType.AttackKillHighLeft, 
		BattleAnimCategoryType.AttackKillHighRight, 
		BattleAnimCategoryType.AttackKillHighCentre, 

		BattleAnimCategoryType.AttackCavalryHitMid, 
		BattleAnimCategoryType.AttackCavalryHitHigh, 
		BattleAnimCategoryType.AttackCavalryKillMid, 
		BattleAnimCategoryType.AttackCavalryKillHigh, 
	  
	};
		
	protected override BattleAnimCategoryType[] CategoryTypes { get { return m_categoryTypes; } }
}
}
