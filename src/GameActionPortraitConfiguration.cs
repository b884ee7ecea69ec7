/// <summary>
/// Implements a game action for the player setting up their portrait.
/// </summary>
public class GameActionPortraitConfiguration : GameAction
{
    public GameActionPortraitConfiguration()
    {
    }

    public override bool CellsChanged
    {
        get { return false; }
    }
}
