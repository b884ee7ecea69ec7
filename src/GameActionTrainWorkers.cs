/// <summary>
/// Implements a game action for workers trained into skilled workers.
/// </summary>
public class GameActionTrainWorkers : GameAction
{
    public GameActionTrainWorkers(int amount)
    {
        Amount = amount;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public int Amount { get; private set; }
}
