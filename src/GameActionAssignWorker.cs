/// <summary>
/// Implements a game action for a worker assigned to a building.
/// </summary>
public class GameActionAssignWorker : GameAction
{
    public GameActionAssignWorker(int x, int y)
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
