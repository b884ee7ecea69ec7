/// <summary>
/// Adds battle reward amounts of one resource type to the counter, clamped at a target, and
/// completes once the target is reached. The resource type (as an int) and the target come from the
/// first two data entries. They are set only when at least two entries exist.
/// </summary>
public class QuestObjectiveObtainBattleRewards : QuestObjective
{
    public QuestObjectiveObtainBattleRewards(string instructionLabel, params object[] data)
        : base(instructionLabel)
    {
        if (data != null && data.Length > 1)
        {
            this.ResourceType = (ResourceType)((int)data[0]);
            this.TargetCount = (int)data[1];
        }
    }

    public override bool HandleGameAction(GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        GameActionBattleRewardsObtained rewardAction = action as GameActionBattleRewardsObtained;
        if (rewardAction != null)
        {
            // we count as mission complete
            if( rewardAction.BattleRewards.Type1 == this.ResourceType)
            {
                // Type2 is checked only when Type1 differs, so a matching Amount2 is ignored if
                // both slots match; e.g. target 10, counter 7, Amount1 5 gives 10.
                state.Counter = System.Math.Min(this.TargetCount, state.Counter + rewardAction.BattleRewards.Amount1);
            }
            else
            {
                // or as pickup complete
                if (rewardAction.BattleRewards.Type2 == this.ResourceType)
                {
                    state.Counter = System.Math.Min(this.TargetCount, state.Counter + rewardAction.BattleRewards.Amount2);
                }
            }
            // check for success
            if (state.Counter >= this.TargetCount)
            {
                state.Complete = true;
            }   
        }
        return state.Complete;
    }
}
