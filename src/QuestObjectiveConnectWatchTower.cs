    /// <summary>
    /// Any watch-tower connection action completes the objective, with no cell or count check.
    /// Repeats after completion leave Dirty alone because the Complete setter ignores an unchanged
    /// value.
    /// </summary>
    public class QuestObjectiveConnectWatchTower : QuestObjective {
        public QuestObjectiveConnectWatchTower( string instructionLabel, params object[] data ) : base( instructionLabel ) {
        }

        public override bool HandleGameAction( GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet ) {
            if ( action is GameActionConnectWatchTower ) {
                state.Complete = true;
            }

            return state.Complete;
        }
    }
