/// <summary>
/// Counts clear-complete actions that match this objective's cell type and completes once the
/// counter reaches TargetCount. A cleared cell matches when its type equals CellType directly. When
/// CellType is Ruins or Tree, it also matches when the action flags ruins or trees respectively.
/// </summary>
public class QuestObjectiveClear : QuestObjective
{
    public QuestObjectiveClear(string instructionLabel, params object[] data)
        :base(instructionLabel)
    {
        //Dependency beacause we want to point the quest start on the map (stored in the second data entry)
        if(data != null && data.Length>0)
        {
            // Coordinates are unboxed from the first two data entries; CellType and TargetCount
            // are not assigned in this constructor.
            this.X = (int)data[0];
            this.Y = (int)data[1];
        }
    }

    public override bool HandleGameAction(GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        if (!state.Complete)
        {
            GameActionClearComplete clearAction = action as GameActionClearComplete;
            if(clearAction!=null)
            {
                //count generic tiles
                if(clearAction.CellType==this.CellType)
                {
                    // The counter is not clamped in any branch, and completion is recomputed on
                    // each match; once it is true, later calls skip this block, so it never
                    // resets.
                    ++state.Counter;
                    state.Complete=state.Counter>=TargetCount;
                }
                else
                {
                    // count ruins
                    if (this.CellType==GridCellType.Ruins && clearAction.IsRuins)
                    {
                        ++state.Counter;
                        state.Complete=state.Counter>=TargetCount;
                    }
                    else
                    {
                        // count trees
                        if(this.CellType==GridCellType.Tree && clearAction.IsTrees)
                        {
                            ++state.Counter;
                            state.Complete=state.Counter>=TargetCount;
                        }
                    }
                }
            }
        }
        return state.Complete;
    }
}
