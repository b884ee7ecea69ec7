/// <summary>
/// Counts mission battles that ended without surrender, with the target taken from the first data
/// entry.
/// </summary>
public class QuestObjectivePlayMissions : QuestObjective
{   
	public QuestObjectivePlayMissions(string instructionLabel, params object[] data)
        : base(instructionLabel)
    {
        if (data != null && data.Length > 0)
        {
            this.TargetCount = (int)data[0];
        }
    }

    public override bool HandleGameAction(GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if (!state.Complete)
        {
            GameActionBattleResult battleResultAction = action as GameActionBattleResult;
            if (battleResultAction != null && battleResultAction.BattleInfo.WasMissionBattle && !battleResultAction.BattleInfo.Surrendered)
            {
                // The counter is pre-incremented before comparison and is not clamped; with a
                // target of 2, the first result makes it 1, and the second makes it 2 and
                // completes.
                if (++state.Counter >= this.TargetCount)
                {
                    state.Complete = true;
                }
            }
        }
        return state.Complete;
    }
}
