    /// <summary>
    /// Completes on the first worker assignment at exactly the cell given by data[0] and data[1];
    /// there is no counter. Without data, X and Y stay -1, so only an action reporting (-1, -1)
    /// could match.
    /// </summary>
    public class QuestObjectiveAssignWorker : QuestObjective {
        public QuestObjectiveAssignWorker( string instructionLabel, params object[] data ) : base( instructionLabel ) {
            if ( data != null && data.Length > 0 ) {
                X = (int)data[0]; Y = (int)data[1];
            }
        }

        public override bool HandleGameAction( GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet ) {
            if ( !state.Complete ) {
                GameActionAssignWorker actionAssignWorker = action as GameActionAssignWorker;
                if ( actionAssignWorker != null ) {
                    if ( actionAssignWorker.X == X && actionAssignWorker.Y == Y ) {
                        state.Complete = true;
                    }
                }
            }

            return state.Complete;
        }
    }
