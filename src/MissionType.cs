/// <summary>
/// Names mission difficulties 0 to 2; None and Count share the value 3.
/// </summary>
public enum MissionType
{
	Normal,
	Challenging,
	Brutal,
	None,
	Count = 3
}
