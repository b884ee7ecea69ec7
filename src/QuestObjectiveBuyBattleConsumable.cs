/// <summary>
/// Marks the objective complete on the first battle result whose battle info reports a bought
/// consumable. The constructor ignores its data, and once the objective is complete, later actions
/// only return the stored flag.
/// </summary>
public class QuestObjectiveBuyBattleConsumable : QuestObjective
{   
	public QuestObjectiveBuyBattleConsumable(string instructionLabel, params object[] data)
        : base(instructionLabel)
    {}

    public override bool HandleGameAction(GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if (!state.Complete)
        {
            GameActionBattleResult battleResultAction = action as GameActionBattleResult;
            if (battleResultAction != null && battleResultAction.BattleInfo.BoughtConsumable)
            {
                state.Complete = true;
            }
        }
        return state.Complete;
    }
}
