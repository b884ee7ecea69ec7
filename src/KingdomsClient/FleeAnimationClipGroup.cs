/*
 * Supplies the four flee categories, three turns and a run, to the base clip group, and
 * NeedsSyncTimes is false here.
 */
using KingdomsBattle;

namespace KingdomsClient
{
public class FleeAnimationClipGroup : AnimationClipGroup
{
	public override bool NeedsSyncTimes { get { return false;} }
	
	readonly BattleAnimCategoryType[] m_categoryTypes = new BattleAnimCategoryType[] 
	{ 
		BattleAnimCategoryType.LocomoFleeTurnLeft90, 
		BattleAnimCategoryType.LocomoFleeTurnRight90,
		BattleAnimCategoryType.LocomoFleeTurn180,
		BattleAnimCategoryType.LocomoFleeRun,
	};
		
	protected override BattleAnimCategoryType[] CategoryTypes { get { return m_categoryTypes; } }
}
}
