    /// <summary>
    /// Completes after TargetCount unit-recruitment actions whose source matches CellType, or from
    /// any source when CellType is None. The constructor sets only CellType, so TargetCount stays 0
    /// unless Initialise loads it, and the first matching action then completes the objective.
    /// </summary>
    public class QuestObjectiveRecruitUnitFrom : QuestObjective {
        public QuestObjectiveRecruitUnitFrom( string instructionLabel, params object[] data ) : base( instructionLabel ) {
            if ( data != null && data.Length > 0 ) {
                CellType = (GridCellType)data[ 0 ];
            }
        }

        public override bool HandleGameAction( GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet ) {
            if ( !state.Complete ) {
                GameActionUnitRecruitedFrom actionUnitRecruitedFrom = action as GameActionUnitRecruitedFrom;
                if ( actionUnitRecruitedFrom != null ) {
                    if ( CellType == GridCellType.None || actionUnitRecruitedFrom.From == CellType ) {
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
