using KingdomsRealm;

/// <summary>
/// Implements a game action for a cell being cleared, given by the cell and the type it had before
/// the clearing.
/// </summary>
public class GameActionClearComplete : GameAction
{
    private readonly GridCellType m_cellType;

    public GameActionClearComplete(GridCell targetCell, GridCellType clearedType)
    {
        X = targetCell.X;
        Y = targetCell.Y;
        m_cellType = clearedType;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public override GridCellType CellType
    {
        get { return m_cellType; }
    }

    public int X { get; private set; }

    public int Y { get; private set; }

    public bool IsRuins
    {
        get { return m_cellType == GridCellType.Ruins; }
    }

    /// <summary>
    /// Both forest types count as trees.
    /// </summary>
    public bool IsTrees
    {
        get { return m_cellType == GridCellType.DecidForest || m_cellType == GridCellType.PineForest; }
    }
}
