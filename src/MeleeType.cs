/// <summary>
/// Names melee kinds, with None at 0 and Count at 5.
/// </summary>
public enum MeleeType
{
	None,
	Melee,
	Cavalry,
	Spear,
	HeavyMelee,
	Count
}
