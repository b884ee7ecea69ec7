/// <summary>
/// Names powers: None at 0, nine powers 1 to 9, and Count at 10.
/// </summary>
public enum PowerType
{
	None,
	LastStand,
	Overwhelm,
	Reinforce,
	Scout,
	ShieldWall,
	SlayThemAll,
	Swarm,
	TakeAim,
	WarCry,
	Count
}
