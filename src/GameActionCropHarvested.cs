/// <summary>
/// Implements a game action for a crop field being harvested.
/// </summary>
public class GameActionCropHarvested : GameAction
{
    public GameActionCropHarvested()
    {
    }

    public override bool CellsChanged
    {
        get { return true; }
    }
}
