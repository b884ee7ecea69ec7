    /// <summary>
    /// Adds the Amount of each worker-recruitment action to Counter until it reaches TargetCount
    /// from data[0].
    /// </summary>
    public class QuestObjectiveRecruitWorkers : QuestObjective {
        public QuestObjectiveRecruitWorkers( string instructionLabel, params object[] data ) : base( instructionLabel ) {
            if ( data != null && data.Length > 0 ) {
                TargetCount = (int)data[0];
            }
        }

        public override bool HandleGameAction( GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet ) {
            if ( !state.Complete ) {
                GameActionRecruitWorker actionRecruitWorker = action as GameActionRecruitWorker;
                if ( actionRecruitWorker != null ) {
                    // Capped at the target: with TargetCount 5, Counter 3 and Amount 4, Counter
                    // becomes min(5, 7) = 5 and the objective completes.
                    state.Counter = System.Math.Min( TargetCount, state.Counter + actionRecruitWorker.Amount );
                    if ( state.Counter >= TargetCount ) {
                        state.Complete = true;
                    }
                }
            }

            return state.Complete;
        }
    }
