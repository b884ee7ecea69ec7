/// <summary>
/// Labels the Simple, Large and MultiPosition modes as values 0, 1 and 2.
/// </summary>
public enum MultiPositionTypeLabel
{
	Simple_Mode,
	Large_Mode,
	MultiPosition_Mode
}
