/// <summary>
/// Implements a game action for the tutorial battle being won. Truncated is set when the battle was
/// cut short rather than fought to the end.
/// </summary>
public class GameActionTutorialBattleWon : GameAction
{
    public GameActionTutorialBattleWon(bool truncated)
    {
        Truncated = truncated;
    }

    public override bool CellsChanged
    {
        get { return false; }
    }

    public bool Truncated { get; private set; }
}
