    /// <summary>
    /// Holds a MobileType and an optional target cell from data, which feed the checksum and
    /// ActionCell. HandleGameAction changes nothing and only reports the current Complete flag.
    /// </summary>
    public class QuestObjectiveMobileConstruction : QuestObjective {
        public QuestObjectiveMobileConstruction( string instructionLabel, params object[] data ) : base( instructionLabel ) {
            if ( data != null && data.Length > 0 ) {
                MobileType = (KingdomsRealm.MobileType)data[0];
                X = data.Length > 1 ? (int)data[1] : -1;
                Y = data.Length > 1 ? (int)data[2] : -1;
            }
        }

        public override bool HandleGameAction( GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet ) {
            return state.Complete;
        }
    }
