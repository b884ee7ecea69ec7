/// <summary>
/// Kinds of equipment; None is 0, so an unset value reads as None.
/// </summary>
public enum EquipmentType
{
	None,
	Weapon,
	Armour,
	Shield,
	RangeWeapon,
	Medal
}
