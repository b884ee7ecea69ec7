/*
 * Grades a charge as Perfect (0), Average (1) or Missed (2).
 */
namespace KingdomsBattle
{
	public enum ChargeQualityType
	{
		Perfect,
		Average,
		Missed
	}
}
