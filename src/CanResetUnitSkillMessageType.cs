/// <summary>
/// Answer of RealmState.CanResetUnitSkills.
/// </summary>
public enum CanResetUnitSkillMessageType
{
	Unskilled,
	Possible,
	InsufficientGold
}
