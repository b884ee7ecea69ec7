/// <summary>
/// Names special parameters None (0) and LastActionCell (1).
/// </summary>
public enum SpecialParameter
{
	None,
	LastActionCell
}
