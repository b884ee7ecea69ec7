/// <summary>
/// Implements a game action for a region opened.
/// </summary>
public class GameActionOpenRegion : GameAction
{
    public int RegionIndex { get; private set; }

    public GameActionOpenRegion(int regionIndex)
    {
        RegionIndex = regionIndex;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }
}
