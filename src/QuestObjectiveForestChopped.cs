    /// <summary>
    /// Counts forest-chopped actions and rush collections made by a woodcutter, completing once
    /// Counter reaches TargetCount from data[0].
    /// </summary>
    public class QuestObjectiveForestChopped : QuestObjective {
        public QuestObjectiveForestChopped( string instructionLabel, params object[] data ) : base( instructionLabel ) {
            if ( data != null && data.Length > 0 ) {
                TargetCount = (int)data[ 0 ];
            }
        }

        public override bool HandleGameAction( GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet ) {
            if ( action is GameActionForestChopped || ( action is GameActionRushCollection && ( action as GameActionRushCollection ).Collector == GridCellType.WoodCutter ) ) {
                // Increments, then caps at the target read through state. With TargetCount 3 and
                // Counter 3, the increment gives 4 and the cap restores 3. The cap is needed
                // because Complete is not checked first, so calls keep arriving after completion.
                state.Counter = System.Math.Min( state.TargetCount, ++state.Counter );
                if ( state.Counter >= state.TargetCount ) {
                    state.Complete = true;
                }
            }

            return state.Complete;
        }
    }
