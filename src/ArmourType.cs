/// <summary>
/// Ordered by rising protection; mod tables are indexed by it.
/// </summary>
public enum ArmourType
{
	None,
	Cloth,
	SoftLeather,
	HardLeather,
	ChainMail,
	ScaleArmour,
	SemiPlate
}
