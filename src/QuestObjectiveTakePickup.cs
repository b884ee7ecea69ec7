    /// <summary>
    /// Completes when pickups are taken at the cell given by data[0] and data[1]. If data[2] names
    /// a resource type, the pickups must also include it.
    /// </summary>
    public class QuestObjectiveTakePickup : QuestObjective {
        public QuestObjectiveTakePickup( string instructionLabel, params object[] data ) : base( instructionLabel ) {
            if ( data != null && data.Length > 0 ) {
                X = (int)data[0];
                Y = (int)data[1];
                if(data.Length > 2)
                {
                    ResourceType = (ResourceType)data[2];
                }
                else
                {
                    // ResourceType.Count marks "any resource". It is stored in the shared integer,
                    // so it survives Serialize and Initialise.
                    ResourceType = ResourceType.Count;
                }
            }
        }

        public override bool HandleGameAction( GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet ) {
            if ( !state.Complete ) {
                GameActionPickupsTaken actionPickupsTaken = action as GameActionPickupsTaken;
                if ( actionPickupsTaken != null ) {
                    if ( actionPickupsTaken.X == X && actionPickupsTaken.Y == Y ) {
                        // Count skips the resource check, so any pickup taken at the cell
                        // completes the objective.
                        if(ResourceType == ResourceType.Count ||
                           actionPickupsTaken.ContainsResourceType(ResourceType))
                        {
                            state.Complete = true;
                        }
                    }
                }
            }

            return state.Complete;
        }
    }
