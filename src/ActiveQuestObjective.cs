/*
 * Holds one player's progress on a quest objective. The progress is a completion flag and a
 * counter, layered over a QuestObjective that defines the goal. Activation and game actions are
 * forwarded to that objective, which receives this instance back and writes progress through the
 * Complete and Counter setters. Each real change to either value raises Dirty. Serialize writes
 * the progress, prefixed by the objective's own fields when version is 0, and a reader passed to
 * the constructor must hold that same layout for the same version.
 */
using System.IO;

    public class ActiveQuestObjective
    {
        private QuestObjective m_objective;
        private bool m_complete;
        private int m_counter;

        public ActiveQuestObjective( QuestObjective realmObjective, TextReader reader = null, int version = 0 )
        {
            m_objective = realmObjective;
            // m_objective is assigned before loading because a version-0 load first reads the
            // objective's own fields into it.
            if ( reader != null )
            {
                Initialise( reader, version );
            }
        }

        public string Name { get { return m_objective.Name; } }

        public QuestObjectiveType Type { get { return m_objective.Type; } }

        public string Instruction { get { return m_objective.Instruction; } }

        public int TargetCount { get { return m_objective.TargetCount; } }

        public ulong CheckSum { get { return m_objective.ParamatersCheckSum; } }

        /// <summary>
        /// Raised by the Complete and Counter setters and by OnBecameActive; nothing here clears
        /// it.
        /// </summary>
        public bool Dirty { get; set; }

        public QuestObjective ObjectiveData { set { m_objective = value; } }

        public bool Complete
        {
            get { return m_complete; }
            set
            {
                if ( m_complete != value )
                {
                    Dirty = true;
                    m_complete = value;
                }
            }
        }

        public int Counter
        {
            get { return m_counter; }
            set
            {
                if ( m_counter != value )
                {
                    Dirty = true;
                    m_counter = value;
                }
            }
        }

        /// <summary>
        /// Marks the record dirty even when the objective's answer leaves Complete unchanged, then
        /// stores that answer as the completion flag.
        /// </summary>
        public bool OnBecameActive( KingdomsRealm.RealmState realmState )
        {
            Dirty = true;
            Complete = m_objective.OnBecameActive( realmState, this );
            return Complete;
        }

        public KingdomsRealm.GridCell ActionCell( KingdomsRealm.RealmState realmState )
        {
            return m_objective.ActionCell( realmState );
        }

        public bool HandleGameAction( GameAction action, ActiveQuestObjectivesSet activeObjectivesSet, KingdomsRealm.RealmState realmState )
        {
            return m_objective.HandleGameAction( action, realmState, this, activeObjectivesSet );
        }

        public string Serialize( int version = 0 )
        {
            // Example: Complete true and Counter 3 at version 1 give "True 3 "; at version 0 the
            // objective's eight space-separated fields come first.
            string serialized = version == 0 ? m_objective.Serialize( version ) + " " : string.Empty;
            serialized += Complete + " " + Counter + " ";
            return serialized;
        }

        private void Initialise( TextReader reader, int version )
        {
            if ( version == 0 )
            {
                m_objective.Initialise( reader, version );
            }
            // Values are parsed through the setters, so loading anything other than false and 0
            // also raises Dirty.
            Complete = bool.Parse( ParsingHelpers.ReadWord( reader ) );
            Counter = int.Parse( ParsingHelpers.ReadWord( reader ) );
        }
    }
