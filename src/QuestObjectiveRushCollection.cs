    /// <summary>
    /// Counts rush collections made by the collector cell type in data[0], completing once Counter
    /// reaches TargetCount from data[1]. Any data given must supply both elements.
    /// </summary>
    public class QuestObjectiveRushCollection : QuestObjective {
        public QuestObjectiveRushCollection( string instructionLabel, params object[] data ) : base( instructionLabel ) {
            if ( data != null && data.Length > 0 ) {
                CellType = (GridCellType)data[ 0 ];
                TargetCount = (int)data[1];
            }
        }

        public override bool HandleGameAction( GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet ) {
            if ( !state.Complete ) {
                GameActionRushCollection actionRushCollection = action as GameActionRushCollection;
                if ( actionRushCollection != null && actionRushCollection.Collector == CellType ) {
                    // The increment runs through the setter before the cap is applied, so Counter
                    // never ends above TargetCount.
                    state.Counter = System.Math.Min( TargetCount, ++state.Counter );
                    if ( state.Counter >= TargetCount ) {
                        state.Complete = true;
                    }
                }
            }

            return state.Complete;
        }
    }
