/// <summary>
/// Names sides as None (0), Left (1) or Right (2).
/// </summary>
public enum SideType
{
	None,
	Left,
	Right
}
