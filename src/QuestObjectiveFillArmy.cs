/// <summary>
/// Completes the objective on the first unit-assignment action that reports a full army.
/// Constructor data is ignored, and once complete, further actions just return true.
/// </summary>
public class QuestObjectiveFillArmy : QuestObjective
{   
	public QuestObjectiveFillArmy(string instructionLabel, params object[] data)
        : base(instructionLabel)
    {
    }

    public override bool HandleGameAction(GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if (!state.Complete)
        {
            GameActionUnitAssignedFrom assignAction = action as GameActionUnitAssignedFrom;
            if(assignAction!=null)
            {
                if(assignAction.IsFullArmy)
                {
                    state.Complete = true;
                }
            }
        }
        return state.Complete;
    }
}
