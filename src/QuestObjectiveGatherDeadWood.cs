/// <summary>
/// Counts natural wood extractions: each one with a positive amount adds one to a counter clamped
/// at the target from the first data entry.
/// </summary>
public class QuestObjectiveGatherDeadWood : QuestObjective
{
    public QuestObjectiveGatherDeadWood(string instructionLabel, params object[] data)
        : base(instructionLabel)
    {
        if (data != null && data.Length > 0)
        {
            this.TargetCount = (int)data[0];
        }
    }

    public override bool HandleGameAction(GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if (!state.Complete && action is GameActionExtraction && ((action as GameActionExtraction).ExtractedType == GridCellType.NaturalWood))
        {
            if ((action as GameActionExtraction).Amount > 0)
            {
                state.Counter = System.Math.Min(this.TargetCount, state.Counter+1);
                // With a target of 2, the second qualifying extraction sets the counter to 2 and
                // completes the objective.
                if (state.Counter >= this.TargetCount)
                {
                    state.Complete = true;
                }
            }
        }
        return state.Complete;
    }
}
