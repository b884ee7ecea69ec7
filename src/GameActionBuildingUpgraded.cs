/// <summary>
/// Implements a game action for a building upgraded to a new rank.
/// </summary>
public class GameActionBuildingUpgraded : GameAction
{
    private readonly GridCellType m_cellType;

    public int NewRank { get; private set; }

    public GameActionBuildingUpgraded(GridCellType cellType, int newRank)
    {
        m_cellType = cellType;
        NewRank = newRank;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public override GridCellType CellType
    {
        get
        {
            return m_cellType;
        }
    }
}
