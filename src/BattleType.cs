/// <summary>
/// Duel is 0: a quest objective that names no battle type reads Duel, meaning any battle that is
/// not a duel.
/// </summary>
public enum BattleType
{
	Duel,
	None,
	Tutorial,
	Mission,
	Quest,
	PVP,
	Invaders,
	Raiders,
	Tower,
	FriendlyDuel,
	SharedPledgeFriendlyDuel
}
