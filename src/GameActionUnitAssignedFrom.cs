/// <summary>
/// Implements a game action for a unit assigned to the army from the building that trained it.
/// </summary>
public class GameActionUnitAssignedFrom : GameAction
{
    public GameActionUnitAssignedFrom(GridCellType from, bool isFullArmy)
    {
        From = from;
        IsFullArmy = isFullArmy;
    }

    public override bool CellsChanged
    {
        get { return false; }
    }

    public GridCellType From { get; private set; }

    public bool IsFullArmy { get; private set; }
}
