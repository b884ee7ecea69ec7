/*
 * Supplies ten basic movement categories to the base clip group: idle, aggro, swap, walk, three
 * turns, and a panic start, loop and end. NeedsSyncTimes is false, as it is for the other
 * locomotion groups.
 */
using KingdomsBattle;

namespace KingdomsClient
{
public class LocomoAnimationClipGroup : AnimationClipGroup
{
	public override bool NeedsSyncTimes { get { return false;} }

	readonly BattleAnimCategoryType[] m_categoryTypes = new BattleAnimCategoryType[] 
	{ 
		BattleAnimCategoryType.LocomoIdle, 
		BattleAnimCategoryType.LocomoAggro, 
		BattleAnimCategoryType.LocomoSwap,
		BattleAnimCategoryType.LocomoWalk,
		BattleAnimCategoryType.LocomoTurnLeft90, 
		BattleAnimCategoryType.LocomoTurnRight90,
		BattleAnimCategoryType.LocomoTurn180,
		BattleAnimCategoryType.LocomoPanicStart,
		BattleAnimCategoryType.LocomoPanic,	
		BattleAnimCategoryType.LocomoPanicEnd, 
	};
		
	protected override BattleAnimCategoryType[] CategoryTypes { get { return m_categoryTypes; } }
}
}
