using KingdomsRealm;

/// <summary>
/// The end of a raider or invader looting, with the resources the army took.
/// </summary>
public class RaiderInvaderCompleteLootingEvent : RaiderInvaderEvent
{
	public RaiderInvaderCompleteLootingEvent(bool isRaider, GridCell gridCell, string armyName, int lootPercent, ConstructionCost loot)
		: base(RaiderInvaderEventType.CompletesLooting, isRaider, gridCell, armyName, lootPercent)
	{
		Loot = loot;
	}

	public ConstructionCost Loot { get; private set; }
}
