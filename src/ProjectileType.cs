/// <summary>
/// Names projectiles 0 to 6; Count is 7 and None follows it at 8.
/// </summary>
public enum ProjectileType
{
	Arrow,
	FlamingArrow,
	Javelin,
	CrossbowBolt,
	BallistaBolt,
	TrebuchetRock,
	MangonelJar,
	Count,
	None
}
