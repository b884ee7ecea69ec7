/// <summary>
/// Names stats; None is -1, Attack 0 through Charge 3, and Count 4.
/// </summary>
public enum StatType
{
	None = -1,
	Attack,
	Defence,
	RangeAttack,
	Charge,
	Count
}
