/// <summary>
/// Implements a game action for the construction of a town buildings.
/// </summary>
public class GameActionTownBuildingComplete : GameActionConstructionComplete
{
    /// <summary>
    /// Passes 0 as Length to the base, so town buildings never carry a length. Forest folding and
    /// the Building_Construct metrics come from the base. The two extra counts are stored as
    /// properties only and are not added to MetricsValues.
    /// </summary>
    public GameActionTownBuildingComplete(GridCellType cellType, int x, int y, int realmCellTypeCount, int activeTownBuildingCount, int totalMilitaryWorkersAssigned) :
        base(cellType, x, y, realmCellTypeCount, 0)
    {
        ActiveTownBuildingCount = activeTownBuildingCount;
        TotalMilitaryWorkersAssigned = totalMilitaryWorkersAssigned;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public int ActiveTownBuildingCount
    {
        get;
        private set;
    }

    public int TotalMilitaryWorkersAssigned
    {
        get;
        private set;
    }
}
