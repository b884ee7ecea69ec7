/// <summary>
/// Rows of the contact weapon attack mod table are indexed by this order.
/// </summary>
public enum ContactWeaponType
{
	None,
	Staff,
	Dagger,
	ShortSword,
	LongSword,
	GreatSword,
	Mace,
	GreatMace,
	Axe,
	GreatAxe,
	Spear
}
