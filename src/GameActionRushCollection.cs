/// <summary>
/// Implements a game action for a rushed collection, given by the collecting cell type and what it
/// produced.
/// </summary>
public class GameActionRushCollection : GameAction
{
    public GameActionRushCollection(GridCellType collector, int resourcesProduced)
    {
        Collector = collector;
        ResourcesProduced = resourcesProduced;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public GridCellType Collector { get; private set; }

    public int ResourcesProduced { get; private set; }
}
