/// <summary>
/// Implements a game action for a unit's rank being upgraded.
/// </summary>
public class GameActionUnitRankUpgrade : GameAction
{
    public GameActionUnitRankUpgrade()
    {
    }

    public override bool CellsChanged
    {
        get { return false; }
    }
}
