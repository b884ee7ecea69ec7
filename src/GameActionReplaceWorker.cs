/// <summary>
/// Implements a game action for a worker replaced by a skilled worker.
/// </summary>
public class GameActionReplaceWorker : GameAction
{
    public GameActionReplaceWorker()
    {
    }

    public override bool CellsChanged
    {
        get { return true; }
    }
}
