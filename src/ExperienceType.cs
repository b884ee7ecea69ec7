/// <summary>
/// The battle experience categories, in the order of ArmyExperience's count and point arrays; Count
/// is their number.
/// </summary>
public enum ExperienceType
{
	EasyVictory,
	MediumVictory,
	HardVictory,
	Defeat,
	EnemyUnitKilled,
	NoUnitsLost,
	HumanOpponent,
	EnemyFled,
	Count
}
