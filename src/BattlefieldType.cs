/// <summary>
/// The four playable fields come first, so a random map is picked by index modulo 4; the scene name
/// table follows this order.
/// </summary>
public enum BattlefieldType
{
	Woods,
	Grassland,
	Village,
	Beach,
	None
}
