/// <summary>
/// Names four raider or invader events, numbered 0 to 3 in declaration order.
/// </summary>
public enum RaiderInvaderEventType
{
	StartsRaiding,
	StartsInvading,
	StartsLooting,
	CompletesLooting
}
