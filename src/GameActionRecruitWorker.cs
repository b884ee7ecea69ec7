/// <summary>
/// Implements a game action for workers recruited in a castle.
/// </summary>
public class GameActionRecruitWorker : GameAction
{
    public GameActionRecruitWorker(int amount, bool skilled)
    {
        Amount = amount;
        Skilled = skilled;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public int Amount { get; private set; }

    public bool Skilled { get; private set; }
}
