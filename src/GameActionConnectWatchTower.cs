/// <summary>
/// Implements a game action for a watch tower joined to a town by path.
/// </summary>
public class GameActionConnectWatchTower : GameAction
{
    public GameActionConnectWatchTower()
    {
    }

    public override bool CellsChanged
    {
        get { return true; }
    }
}
