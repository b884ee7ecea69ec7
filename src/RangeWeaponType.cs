/// <summary>
/// Names ranged weapon kinds: None at 0, five weapons 1 to 5, and Count at 6.
/// </summary>
public enum RangeWeaponType
{
	None,
	LongBow,
	CompositeBow,
	Crossbow,
	Javelin,
	Jar,
	Count
}
