/// <summary>
/// Sums resources produced by rush collections from fish or harbour collectors and completes once
/// the total reaches the target from the first data entry.
/// </summary>
public class QuestObjectiveTrawlFish : QuestObjective
{
    public QuestObjectiveTrawlFish(string instructionLabel, params object[] data)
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
            GameActionRushCollection collectAction = action as GameActionRushCollection;
            if(collectAction==null)
            {
                return state.Complete;
            }
            bool isFishRuch=collectAction.Collector==GridCellType.Fish;
            bool isPortCrane=collectAction.Collector==GridCellType.Harbour;
            if (isFishRuch || isPortCrane)
            {
                // The full produced amount is added without clamping, so the counter can pass the
                // target; e.g. target 10, counter 8, produced 5 gives 13 and completes.
                state.Counter += collectAction.ResourcesProduced;
                if(state.Counter >= this.TargetCount)
                {
                    state.Complete=true;
                }
            }
        }

        return state.Complete;
    }
}
