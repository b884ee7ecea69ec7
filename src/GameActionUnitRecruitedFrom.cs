/// <summary>
/// Implements a game action for a unit recruited from a military building.
/// </summary>
public class GameActionUnitRecruitedFrom : GameAction
{
    public GameActionUnitRecruitedFrom(GridCellType from)
    {
        From = from;
    }

    public override bool CellsChanged
    {
        get { return false; }
    }

    public GridCellType From { get; private set; }
}
