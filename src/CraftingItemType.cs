/// <summary>
/// The four craftable kinds come first (0 to 3), so they can be walked by index; None follows them.
/// </summary>
public enum CraftingItemType
{
	Troopsequipments,
	Medals,
	MilitaryUnit,
	BattleConsumable,
	None
}
