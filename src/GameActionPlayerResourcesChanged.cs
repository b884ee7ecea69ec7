using KingdomsRealm;

/// <summary>
/// Implements a game action for player resources change.
/// </summary>
public class GameActionPlayerResourcesChanged : GameAction
{
    /// <summary>
    /// The argument is ignored, and no metrics are sent.
    /// </summary>
    public GameActionPlayerResourcesChanged(int[] newResourceValues)
    {
    }

    public override bool CellsChanged
    {
        get { return false; }
    }
}
