/*
 * Supplies twenty-two melee movement categories: run, sprint, melee turns and runs, charge kills
 * and deaths, melee idle and aggro states, dropping a weapon while fleeing, and six deaths while
 * moving. UpdateCategories lays out ClipCategories in this order and keeps stored clips whose
 * category name still appears. NeedsSyncTimes is false for this group.
 */
using UnityEngine;
using KingdomsBattle;

namespace KingdomsClient
{
public class MeleeLocomoAnimationClipGroup : AnimationClipGroup
{
	public override bool NeedsSyncTimes { get { return false;} }
	readonly BattleAnimCategoryType[] m_categoryTypes = new BattleAnimCategoryType[] 
	{ 
		BattleAnimCategoryType.LocomoRun, 
		BattleAnimCategoryType.LocomoSprint,
		BattleAnimCategoryType.LocomoMeleeTurnLeft90,
		BattleAnimCategoryType.LocomoMeleeTurnRight90,
		BattleAnimCategoryType.LocomoMeleeTurn180,
		BattleAnimCategoryType.LocomoMeleeRun,
		BattleAnimCategoryType.LocomoMeleeRunToStand,
		
		BattleAnimCategoryType.CavalryChargeKillCavalry,
		BattleAnimCategoryType.ChargeKill,
		BattleAnimCategoryType.ChargeDie,
		BattleAnimCategoryType.ChargeDieStationary,
		
		BattleAnimCategoryType.LocomoMeleeIdle, 
		BattleAnimCategoryType.LocomoMeleeAggro,
		BattleAnimCategoryType.LocomoMeleeFightIdle, 
		BattleAnimCategoryType.LocomoMeleeFightAggro,
		
		BattleAnimCategoryType.LocomoFleeDropWeapon,
		
		BattleAnimCategoryType.LocomoDieOnFireMoving,
		BattleAnimCategoryType.LocomoDieArrowMoving,
		BattleAnimCategoryType.LocomoDieSpearMovingFront,
		BattleAnimCategoryType.LocomoDieSpearMovingLeft,
		BattleAnimCategoryType.LocomoDieSpearMovingRight,
		BattleAnimCategoryType.LocomoDieSpearMovingRear,
	};
		
	protected override BattleAnimCategoryType[] CategoryTypes { get { return m_categoryTypes; } }
}
}
