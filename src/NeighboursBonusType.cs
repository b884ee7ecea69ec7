/*
 * Names neighbour bonus kinds, with None at 0 and five bonuses numbered 1 to 5.
 */
using UnityEngine;

public enum NeighboursBonusType
{
	None,
	MilitaryWorkerBonus,
	WorkerCreationBonus,
	UnitAttackBonus,
	OrderCooldownBonus,
	FishingBonus
}
