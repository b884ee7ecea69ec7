    /// <summary>
    /// Completes on a tutorial-battle-won action unless that action is marked Truncated. A
    /// truncated win leaves the objective open, to be completed by a later untruncated win.
    /// </summary>
    public class QuestObjectiveWinTutorialBattle : QuestObjective {
        public QuestObjectiveWinTutorialBattle( string instructionLabel, params object[] data ) : base( instructionLabel ) {
        }

        public override bool HandleGameAction( GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet ) {
            if ( !state.Complete ) {
                if ( action is GameActionTutorialBattleWon && !( action as GameActionTutorialBattleWon ).Truncated )
                {
                    state.Complete = true;
                }
            }

            return state.Complete;
        }
    }
