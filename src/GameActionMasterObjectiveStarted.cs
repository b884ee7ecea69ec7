/// <summary>
/// Implements a game action for a master's objective being taken on.
/// </summary>
public class GameActionMasterObjectiveStarted : GameAction
{
    public GameActionMasterObjectiveStarted(MasterType masterType)
    {
        MasterType = masterType;
    }

    public override bool CellsChanged
    {
        get { return false; }
    }

    public MasterType MasterType { get; private set; }
}
