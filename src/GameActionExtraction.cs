/// <summary>
/// Implements a game action for a completed extraction from a natural resource, deposit or fish
/// cell.
/// </summary>
public class GameActionExtraction : GameAction
{
    public GameActionExtraction(GridCellType extractedType, int amount)
    {
        ExtractedType = extractedType;
        Amount = amount;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public GridCellType ExtractedType { get; private set; }

    public int Amount { get; private set; }
}
