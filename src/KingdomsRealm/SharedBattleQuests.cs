using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// The one battle quest the player has on the go, if any.
    /// </summary>
    public class SharedBattleQuests
    {
        protected readonly RealmState m_realmState;

        public SharedBattleQuests(RealmState realmState)
        {
            m_realmState = realmState;
        }

        /// <summary>
        /// null when no battle quest is active.
        /// </summary>
        public ActiveQuestObjectivesSet ActiveBattleQuest { get; private set; }

        /// <summary>
        /// Reads the quest's name, or "x" for none. A name is followed by the save version, the
        /// rewards pending flag (True/False) and the progress of its objectives. The quest is
        /// rebuilt from the battle quest setup whose name string matches; an unknown name throws,
        /// because the progress that follows it can't be read.
        /// </summary>
        public virtual void Initialise(TextReader reader)
        {
            string name = ParsingHelpers.ReadWord(reader);
            if (name == "x")
            {
                ActiveBattleQuest = null;
                return;
            }
            int version = int.Parse(ParsingHelpers.ReadWord(reader));
            bool rewardsPending = bool.Parse(ParsingHelpers.ReadWord(reader));

            BattleSystemSetup.QuestSetup questSetup = null;
            foreach (var setup in m_realmState.BattleQuestsSetup)
            {
                if (setup != null && setup.NameStringID == name)
                {
                    questSetup = setup;
                    break;
                }
            }
            if (questSetup == null)
            {
                throw new InvalidDataException("Unknown battle quest " + name);
            }

            var activeQuest = new ActiveQuestObjectivesSet(QuestObjectivesSet.Create(m_realmState, questSetup, null), reader, version);
            activeQuest.RewardsPending = rewardsPending;
            ActiveBattleQuest = activeQuest;
        }
    }
}
