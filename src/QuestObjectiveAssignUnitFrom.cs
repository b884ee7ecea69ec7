    /// <summary>
    /// Completes after TargetCount unit-assignment actions whose source matches CellType, or from
    /// any source when CellType is None. The constructor sets only CellType, so TargetCount stays 0
    /// unless Initialise loads it, and the first matching action then completes the objective.
    /// </summary>
    public class QuestObjectiveAssignUnitFrom : QuestObjective {
        public QuestObjectiveAssignUnitFrom( string instructionLabel, params object[] data ) : base( instructionLabel ) {
            if ( data != null && data.Length > 0 ) {
                CellType = (GridCellType)data[ 0 ];
            }
        }

        public override bool HandleGameAction( GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet ) {
            if ( !state.Complete ) {
                GameActionUnitAssignedFrom actionUnitAssignedFrom = action as GameActionUnitAssignedFrom;
                if ( actionUnitAssignedFrom != null ) {
                    if ( CellType == GridCellType.None || actionUnitAssignedFrom.From == CellType ) {
                        // Counter is not capped here.
                        if ( ++state.Counter >= TargetCount ) {
                            state.Complete = true;
                        }
                    }
                }
            }

            return state.Complete;
        }
    }
