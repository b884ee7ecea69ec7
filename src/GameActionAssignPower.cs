/// <summary>
/// Implements a game action for a power assigned to the army.
/// </summary>
public class GameActionAssignPower : GameAction
{
    public GameActionAssignPower()
    {
    }

    public override bool CellsChanged
    {
        get { return false; }
    }
}
