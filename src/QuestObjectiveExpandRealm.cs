    /// <summary>
    /// Completes on any region-opened action, whatever the region; data is ignored. Later actions
    /// just re-set an already true Complete without raising Dirty.
    /// </summary>
    public class QuestObjectiveExpandRealm : QuestObjective {
        public QuestObjectiveExpandRealm( string instructionLabel,  params object[] data ) : base( instructionLabel ) {
        }

        public override bool HandleGameAction( GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet ) {
            if ( action is GameActionRegionOpened ) {
                state.Complete = true;
            }

            return state.Complete;
        }
    }
