/// <summary>
/// Completes the objective on the first battle-quest-complete action. The constructor ignores its
/// data, and once complete, each later call simply returns true.
/// </summary>
public class QuestObjectiveWinBattleQuest : QuestObjective
{   
	public QuestObjectiveWinBattleQuest(string instructionLabel, params object[] data)
        : base(instructionLabel)
    {
    }

    public override bool HandleGameAction(GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if (!state.Complete)
        {
            GameActionBattleQuestComplete battleQuestAction = action as GameActionBattleQuestComplete;
            if (battleQuestAction != null)
            {
                state.Complete=true;
            }
        }
        return state.Complete;
    }
}
