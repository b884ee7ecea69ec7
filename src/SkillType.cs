/// <summary>
/// Names skills: None at 0, twelve skills 1 to 12, and Count at 13.
/// </summary>
public enum SkillType
{
	None,
	Rally,
	RiderBrotherhood,
	FeatherBrotherhood,
	Precision,
	Flurry,
	WildShot,
	Enrage,
	CriticalStrike,
	BattleCry,
	Invictus,
	SpearWall,
	Saviors,
	Count
}
