/// <summary>
/// Within each kind the T0 to T3 items are consecutive and rise in quality; the medals are
/// consecutive from St David. The equipment table is indexed by this order.
/// </summary>
public enum EquipmentItemType
{
	None,
	T0SuperiorWeapon,
	T1SuperiorWeapon,
	T2SuperiorWeapon,
	T3SuperiorWeapon,
	T0SuperiorArmour,
	T1SuperiorArmour,
	T2SuperiorArmour,
	T3SuperiorArmour,
	T0SuperiorShield,
	T1SuperiorShield,
	T2SuperiorShield,
	T3SuperiorShield,
	T0SuperiorRangeWeapon,
	T1SuperiorRangeWeapon,
	T2SuperiorRangeWeapon,
	T3SuperiorRangeWeapon,
	StDavidMedal,
	StGeorgeMedal,
	StAndrewMedal,
	StEustaceMedal
}
