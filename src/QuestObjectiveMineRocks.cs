    /// <summary>
    /// Counts stone-deposit extractions that yielded a positive amount, one per action whatever the
    /// amount. It completes at TargetCount from data[0].
    /// </summary>
    public class QuestObjectiveMineRocks : QuestObjective {
        public QuestObjectiveMineRocks( string instructionLabel, params object[] data ) : base( instructionLabel ) {
            if ( data != null && data.Length > 0 ) {
                TargetCount = (int)data[0];
            }
        }

        public override bool HandleGameAction( GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet ) {
            if ( !state.Complete ) {
                if ( action is GameActionExtraction && ( action as GameActionExtraction ).ExtractedType == GridCellType.StoneDeposit && ( action as GameActionExtraction ).Amount > 0 ) {
                    // Capped at TargetCount, so an extraction of 5 stones still adds only 1 and an
                    // extraction of 0 adds nothing.
                    state.Counter = System.Math.Min( TargetCount, state.Counter + 1 );
                    if ( state.Counter >= TargetCount ) {
                        state.Complete = true;
                    }
                }
            }

            return state.Complete;
        }
    }
