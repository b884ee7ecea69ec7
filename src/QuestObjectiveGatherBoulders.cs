/// <summary>
/// Counts natural stone extraction actions toward a target from the first data entry and completes
/// when the clamped counter reaches it.
/// </summary>
public class QuestObjectiveGatherBoulders : QuestObjective
{
    public QuestObjectiveGatherBoulders(string instructionLabel, params object[] data)
        : base(instructionLabel)
    {
        if (data != null && data.Length > 0)
        {
            this.TargetCount = (int)data[0];
        }
    }

    public override bool HandleGameAction(GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if (!state.Complete && action is GameActionExtraction && ((action as GameActionExtraction).ExtractedType == GridCellType.NaturalStone))
        {
            // An extraction with zero or negative Amount is ignored, and a positive one adds one
            // regardless of its size; extracting 5 stone still moves the counter by 1.
            if ((action as GameActionExtraction).Amount > 0)
            {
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
