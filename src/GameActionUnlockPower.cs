/// <summary>
/// Implements a game action for a power being unlocked in a church.
/// </summary>
public class GameActionUnlockPower : GameAction
{
    public GameActionUnlockPower()
    {
    }

    public override bool CellsChanged
    {
        get { return true; }
    }
}
