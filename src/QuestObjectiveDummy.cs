    /// <summary>
    /// Ignores every action and returns false regardless of state, so it never reports completion
    /// through HandleGameAction.
    /// </summary>
    public class QuestObjectiveDummy : QuestObjective {
        public QuestObjectiveDummy( string instructionLabel, params object[] data ) : base( instructionLabel ) {
        }

        public override bool HandleGameAction( GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet ) {
            return false;
        }
    }
