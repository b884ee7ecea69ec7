/*
 * Supplies twenty-six ranged categories: nine transitions between idle, aim, fire and melee weapon
 * states, fourteen stationary deaths by arrow, spear, impact, impaling and fire, and three deaths
 * while moving. These are separate Range-prefixed members rather than the Defend death categories,
 * so their clips are assigned on their own. UpdateCategories orders entries as listed and reuses
 * stored ones by name. NeedsSyncTimes is false.
 */
using KingdomsBattle;
using UnityEngine;

namespace KingdomsClient
{
public class RangedAnimationClipGroup : AnimationClipGroup
{
	public override bool NeedsSyncTimes { get { return false;} }
	readonly BattleAnimCategoryType[] m_categoryTypes = new BattleAnimCategoryType[] 
	{ 
		BattleAnimCategoryType.RangeIdleToAim, 
		BattleAnimCategoryType.RangeAim,
		BattleAnimCategoryType.RangeAimToIdle,
		BattleAnimCategoryType.RangeFireToAim,	
		BattleAnimCategoryType.RangeFireToIdle, 	
		BattleAnimCategoryType.RangeToMeleeWeapon,
		BattleAnimCategoryType.RangeAimToMeleeWeapon,
		BattleAnimCategoryType.MeleeToRangeWeapon,
		BattleAnimCategoryType.MeleeToRangeAimWeapon,

		BattleAnimCategoryType.RangeDieArrowFront,
		BattleAnimCategoryType.RangeDieArrowBack,
		BattleAnimCategoryType.RangeDieArrowLeft,
		BattleAnimCategoryType.RangeDieArrowRight,
		BattleAnimCategoryType.RangeDieSpearFront,
		BattleAnimCategoryType.RangeDieSpearBack,
		BattleAnimCategoryType.RangeDieSpearLeft,
		BattleAnimCategoryType.RangeDieSpearRight,
		BattleAnimCategoryType.RangeDieImpactFront,
		BattleAnimCategoryType.RangeDieImpactBack,
		BattleAnimCategoryType.RangeDieImpactLeft,
		BattleAnimCategoryType.RangeDieImpactRight,
		BattleAnimCategoryType.RangeDieImpaleFront,
		BattleAnimCategoryType.RangeDieOnFire,
		
		BattleAnimCategoryType.RangeDieOnFireMoving,
		BattleAnimCategoryType.RangeDieArrowMoving,
		BattleAnimCategoryType.RangeDieSpearMoving,
	};
		
	protected override BattleAnimCategoryType[] CategoryTypes { get { return m_categoryTypes; } }
}
}
