/// <summary>
/// Implements a game action for a forest cell being felled.
/// </summary>
public class GameActionForestChopped : GameAction
{
    public GameActionForestChopped()
    {
    }

    public override bool CellsChanged
    {
        get { return true; }
    }
}
