/// <summary>
/// Implements a game action for a region being opened.
/// </summary>
public class GameActionRegionOpened : GameAction
{
    public GameActionRegionOpened()
    {
    }

    public override bool CellsChanged
    {
        get { return true; }
    }
}
