/// <summary>
/// Implements a game action for a dam being filled in.
/// </summary>
public class GameActionDamFilled : GameAction
{
    public GameActionDamFilled(int x, int y)
    {
        X = x;
        Y = y;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public int X { get; private set; }

    public int Y { get; private set; }
}
