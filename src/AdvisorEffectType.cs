/// <summary>
/// The advisor effect tables are indexed by this order; None comes last and has no slot in them.
/// </summary>
public enum AdvisorEffectType
{
	Military,
	Economic,
	Political,
	Demolish,
	None
}
