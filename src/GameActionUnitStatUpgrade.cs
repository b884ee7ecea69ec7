/// <summary>
/// Implements a game action for one of a unit's stats being upgraded.
/// </summary>
public class GameActionUnitStatUpgrade : GameAction
{
    public GameActionUnitStatUpgrade(StatType statType)
    {
        StatType = statType;
    }

    public override bool CellsChanged
    {
        get { return false; }
    }

    public StatType StatType { get; private set; }
}
