/// <summary>
/// Implements a game action for a battle quest completion.
/// </summary>
public class GameActionBattleQuestComplete : GameAction
{
    /// <summary>
    /// Has no metrics name, so it keeps the base null MetricsID and empty values.
    /// </summary>
    public GameActionBattleQuestComplete(string questNameStringID)
    {
        QuestNameStringID = questNameStringID;
    }

    public override bool CellsChanged
    {
        get { return false; }
    }

    public string QuestNameStringID { get; private set; }
}
