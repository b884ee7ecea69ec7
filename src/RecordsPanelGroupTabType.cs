/// <summary>
/// Names records tabs; None is -1, so Heroes starts at 0 and Count is 2.
/// </summary>
public enum RecordsPanelGroupTabType
{
	None = -1,
	Heroes,
	Friends,
	Count
}
