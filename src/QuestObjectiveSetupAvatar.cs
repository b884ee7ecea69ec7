    /// <summary>
    /// Completes on the first portrait-configuration action; data is ignored and there is no
    /// counter, so no TargetCount is needed. Once complete, it returns true for every later action.
    /// </summary>
    public class QuestObjectiveSetupAvatar : QuestObjective {
        public QuestObjectiveSetupAvatar( string instructionLabel, params object[] data ) : base( instructionLabel ) {
        }

        public override bool HandleGameAction( GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet ) {
            if ( !state.Complete ) {
                if ( action is GameActionPortraitConfiguration ) {
                    state.Complete = true;
                }
            }

            return state.Complete;
        }
    }
