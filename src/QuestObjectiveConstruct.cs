    /// <summary>
    /// Counts construction-type events for one cell type: completed clearings, raisings or
    /// lowerings, and finished constructions. An objective may be limited to one cell and may need
    /// TargetCount events. Each call tests the action against the three kinds in turn and clamps
    /// Counter to TargetCount at the end.
    /// </summary>
    public class QuestObjectiveConstruct : QuestObjective {
        /// <summary>
        /// Accepted data layouts are [cellType], [cellType, count], [cellType, x, y] and [cellType,
        /// x, y, count]. A length-2 array is read as a count, not a coordinate. Example: (Bridge,
        /// 4) gives TargetCount 4 with X = Y = -1, meaning any cell.
        /// </summary>
        public QuestObjectiveConstruct( string instructionLabel = "", params object[] data ) : base( instructionLabel ) {
            if ( data != null && data.Length > 0 ) {
                CellType = (GridCellType)data[ 0 ];
                X = -1; Y = -1;
                if ( data.Length > 1 ) {
                    if ( data.Length == 2 ) {
                        TargetCount = (int)data[ 1 ];
                    }
                    else {
                        X = (int)data[ 1 ];
                        Y = (int)data[ 2 ];
                        if ( data.Length > 3 ) {
                            TargetCount = (int)data[ 3 ];
                        }
                    }
                }
            }
        }

        public override bool HandleGameAction( GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet ) {
            if ( !state.Complete ) {
                GameActionClearComplete actionClearComplete = action as GameActionClearComplete;
                if ( actionClearComplete != null ) {
                    if ( CellType == GridCellType.Clearing ) {
                        // A negative X accepts any cell, and Y is then not checked.
                        if ( X < 0 || ( actionClearComplete.X == X && actionClearComplete.Y == Y ) ) {
                            if ( ++state.Counter >= TargetCount ) {
                                state.Complete = true;
                            }
                        }
                    }
                }
                else {
                    GameActionRaiseLowerComplete actionRaiseLowerComplete = action as GameActionRaiseLowerComplete;
                    if ( actionRaiseLowerComplete != null ) {
                        if ( ( CellType == GridCellType.Raising && actionRaiseLowerComplete.Raised ) || ( CellType == GridCellType.Lowering && !actionRaiseLowerComplete.Raised ) ) {
                            if ( X < 0 || ( actionRaiseLowerComplete.X == X && actionRaiseLowerComplete.Y == Y ) ) {
                                // During a tutorial, each counted raise or lower also calls
                                // TutorialAddWater before it is counted.
                                if ( realmState.TutorialActive ) {
                                    realmState.TutorialAddWater();
                                }

                                if ( ++state.Counter >= TargetCount ) {
                                    state.Complete = true;
                                }
                            }
                        }
                    }
                    else {
                        GameActionConstructionComplete actionConstructionComplete = action as GameActionConstructionComplete;
                        if ( actionConstructionComplete != null ) {
                            if ( actionConstructionComplete.CellType == CellType ) {
                                // X and Y are tested separately here, so X = -1 with a set Y
                                // matches any cell having that Y.
                                if ( X < 0 || ( actionConstructionComplete.X == X ) ) {
                                    if ( Y < 0 || ( actionConstructionComplete.Y == Y ) ) {
                                        if ( TargetCount > 0 ) {
                                            // A bridge sets Counter to its length, capped at
                                            // TargetCount, instead of adding one. With TargetCount
                                            // 5, a length-3 bridge gives Counter 3 and a later
                                            // length-5 bridge completes the objective. Before
                                            // completion, a shorter bridge built afterwards lowers
                                            // the counter again.
                                            if ( CellType == GridCellType.Bridge ) {
                                                state.Counter = System.Math.Min( actionConstructionComplete.Length, TargetCount );
                                            }
                                            else {
                                                state.Counter++;
                                            }
                                            if ( state.Counter >= TargetCount ) {
                                                state.Complete = true;
                                            }
                                        }
                                        else {
                                            // With TargetCount 0 or less, the first matching
                                            // construction completes the objective without
                                            // touching Counter.
                                            state.Complete = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Runs for every action, matched or not, so the stored counter never exceeds
            // TargetCount. With TargetCount 0, the increment from a clearing or raising is pulled
            // back to 0.
            state.Counter = System.Math.Min( TargetCount, state.Counter );
            return state.Complete;
        }
    }
