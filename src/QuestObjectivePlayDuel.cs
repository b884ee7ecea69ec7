/// <summary>
/// Completes on a battle result for a duel battle, unless the player surrendered and did not win;
/// constructor data is ignored.
/// </summary>
public class QuestObjectivePlayDuel : QuestObjective
{   
	public QuestObjectivePlayDuel(string instructionLabel, params object[] data)
        : base(instructionLabel)
    {
    }

    public override bool HandleGameAction(GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if (!state.Complete)
        {
            GameActionBattleResult battleResultAction = action as GameActionBattleResult;
            if (battleResultAction != null && battleResultAction.BattleInfo.WasDuelBattle)
            {
                // A duel without surrender counts whether won or lost, and a surrendered one
                // counts only if PlayerWon is also set.
                if(!battleResultAction.BattleInfo.Surrendered || battleResultAction.BattleInfo.PlayerWon)
                {
                    //last two missions are a little tricky if player surrenders, so we count suspension as success
                    state.Complete = true;
                }
            }
        }
        return state.Complete;
    }
}
