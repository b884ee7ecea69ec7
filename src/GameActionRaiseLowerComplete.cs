/// <summary>
/// Implements a game action for a cell being raised or lowered.
/// </summary>
public class GameActionRaiseLowerComplete : GameAction
{
    public GameActionRaiseLowerComplete(bool raised, int x, int y)
    {
        Raised = raised;
        X = x;
        Y = y;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public bool Raised { get; private set; }

    public int X { get; private set; }

    public int Y { get; private set; }
}
