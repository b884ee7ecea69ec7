using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// Tutorial progress shared by client and server: the section of the tutorial script the player
    /// is in.
    /// </summary>
    public abstract class SharedRealmTutorial
    {
        protected readonly RealmState m_realmState;
        protected TutorialSection m_section = new TutorialSection();
        protected int m_sectionIndex;

        protected SharedRealmTutorial(RealmState realmState)
        {
            m_realmState = realmState;
        }

        /// <summary>
        /// On once a section with commands has been received.
        /// </summary>
        public bool Enabled
        {
            get { return m_section != null && m_section.Length > 0; }
        }

        /// <summary>
        /// True while the current command is not the last of its section, so the script goes on at
        /// once and the next advisor panel follows the current one.
        /// </summary>
        public bool NextAdvisorPanelIsFlowing
        {
            get { return m_section != null && m_section.CommandIndex + 1 < m_section.Length; }
        }

        /// <summary>
        /// Reads the tutorial state; End means there is nothing left to run.
        /// </summary>
        public abstract TutorialState Initialise(TextReader reader);
    }
}
