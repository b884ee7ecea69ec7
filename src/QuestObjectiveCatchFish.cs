/// <summary>
/// Counts fish catches toward a target count taken from the first data entry. Either a fished
/// action or a rush collection by a fish collector counts as one catch.
/// </summary>
public class QuestObjectiveCatchFish : QuestObjective
{
    public QuestObjectiveCatchFish(string instructionLabel, params object[] data)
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
            if (action is GameActionFishFished ||
                // For first quests, original Kingdoms was auto-catching fish, Grid is semi-player driven
                action is GameActionRushCollection && ((action as GameActionRushCollection).Collector == GridCellType.Fish))
            {
                // Each qualifying action adds exactly one, clamped to TargetCount so the counter
                // never exceeds it; with a target of 3, a counter already at 3 stays at 3.
                state.Counter = System.Math.Min(this.TargetCount, state.Counter + 1);
                if (state.Counter >= this.TargetCount)
                {
                    state.Complete = true;
                }
            }
        }
        return state.Complete;
    }
}
