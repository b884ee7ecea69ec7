/// <summary>
/// Implements a game action for a fish cell being fished.
/// </summary>
public class GameActionFishFished : GameAction
{
    public GameActionFishFished()
    {
    }

    public override bool CellsChanged
    {
        get { return true; }
    }
}
