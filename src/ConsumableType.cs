/// <summary>
/// None is 0, so an army without a consumable reads as None. Tables of consumables are indexed by
/// this order.
/// </summary>
public enum ConsumableType
{
	None,
	FlamingArrows,
	FieldBlacksmith,
	SaxonMercenaries,
	PictMercenaries,
	VikingMercenaries,
	TacticalAdvisor
}
