/*
 * Names unit actions; Count is 4, the number of actions before it.
 */
namespace KingdomsBattle
{
	public enum UnitActionType
	{
		Move,
		Fire,
		StopFire,
		Taunt,
		Count
	}
}
