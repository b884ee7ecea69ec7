/// <summary>
/// Ordered from easiest to hardest; comparisons such as >= Easy and >= Hard rely on it, and reward
/// tables are indexed by it.
/// </summary>
public enum DifficultyType
{
	TutorialWin,
	Easy,
	Normal,
	Challenging,
	Hard,
	Brutal,
	Insane
}
