/// <summary>
/// Implements a game action for the opening of the last region, after which the whole realm is
/// open.
/// </summary>
public class GameActionAllRegionsOpen : GameAction
{
    public GameActionAllRegionsOpen()
    {
    }

    public override bool CellsChanged
    {
        get { return true; }
    }
}
