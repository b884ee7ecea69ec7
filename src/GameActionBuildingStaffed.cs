/// <summary>
/// Implements a game action for a building getting all the workers it needs.
/// </summary>
public class GameActionBuildingStaffed : GameAction
{
    private readonly GridCellType m_cellType;

    public GameActionBuildingStaffed(GridCellType cellType)
    {
        m_cellType = cellType;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public override GridCellType CellType
    {
        get { return m_cellType; }
    }
}
