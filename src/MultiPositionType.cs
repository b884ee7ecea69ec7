/// <summary>
/// Names three multi-position modes, numbered 0 to 2 in declaration order.
/// </summary>
public enum MultiPositionType
{
	MultiPositionType_SingleSource,
	MultiPositionType_MultiSources,
	MultiPositionType_MultiDirections
}
