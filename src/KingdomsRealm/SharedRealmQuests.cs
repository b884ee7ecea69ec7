using System;
using System.Collections.Generic;
using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// The realm quests the player has on the go, and where they stand on the King's Path.
    /// </summary>
    public class SharedRealmQuests
    {
        protected readonly RealmState m_realmState;
        protected List<ActiveQuestObjectivesSet> m_activeRealmQuests;

        public SharedRealmQuests(RealmState realmState)
        {
            m_realmState = realmState;
        }

        public List<ActiveQuestObjectivesSet> ActiveQuests { get { return m_activeRealmQuests; } }

        /// <summary>
        /// The King's Path stage counting from 0; stage 0 offers the "Kings_Path1" quests.
        /// </summary>
        public int KingsPathStage { get; private set; }

        /// <summary>
        /// Set when the player reached a new stage whose choice of quests has not been shown yet.
        /// </summary>
        public bool KingsPathAdvanced { get; set; }

        /// <summary>
        /// Reads the King's Path stage, its advanced flag (True/False) and a quest count, then for
        /// each quest its name, save version, rewards pending flag (True/False) and the progress of
        /// its objectives. The list is replaced as a whole, so a count of 0 clears it.
        /// </summary>
        public virtual void Initialise(TextReader reader)
        {
            KingsPathStage = int.Parse(ParsingHelpers.ReadWord(reader));
            KingsPathAdvanced = bool.Parse(ParsingHelpers.ReadWord(reader));
            int questCount = int.Parse(ParsingHelpers.ReadWord(reader));
            var activeQuests = new List<ActiveQuestObjectivesSet>(questCount);
            for (int i = 0; i < questCount; ++i)
            {
                string name = ParsingHelpers.ReadWord(reader);
                int version = int.Parse(ParsingHelpers.ReadWord(reader));
                bool rewardsPending = bool.Parse(ParsingHelpers.ReadWord(reader));
                var activeQuest = new ActiveQuestObjectivesSet(FindObjectivesSet(name), reader, version);
                activeQuest.RewardsPending = rewardsPending;
                activeQuests.Add(activeQuest);
            }
            m_activeRealmQuests = activeQuests;
        }

        /// <summary>
        /// The main quest line is searched first, then the battle quests. An unknown name throws,
        /// because the progress that follows it can't be read without its objectives.
        /// </summary>
        private QuestObjectivesSet FindObjectivesSet(string name)
        {
            foreach (var objectivesSet in MainQuestLineObjectiveSets.ObjectivesSets)
            {
                if (objectivesSet.TitleLabel == name)
                {
                    return objectivesSet;
                }
            }
            foreach (var questSetup in m_realmState.BattleQuestsSetup)
            {
                if (questSetup != null && questSetup.NameStringID == name)
                {
                    return QuestObjectivesSet.Create(m_realmState, questSetup, null);
                }
            }
            throw new InvalidDataException("Unknown realm quest " + name);
        }
    }
}
