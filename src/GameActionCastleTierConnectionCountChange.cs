using KingdomsRealm;

/// <summary>
/// Implements a game action for a change in the number of towns connected to a castle.
/// </summary>
public class GameActionCastleTierConnectionCountChange : GameAction
{
    public GameActionCastleTierConnectionCountChange(GridCell castle)
    {
        Castle = castle;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public GridCell Castle { get; private set; }
}
