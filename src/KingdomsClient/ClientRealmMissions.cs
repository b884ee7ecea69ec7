using KingdomsRealm;

namespace KingdomsClient
{
    /// <summary>
    /// Система заданий для клиента
    /// </summary>
    public class ClientRealmMissions : SharedRealmMissions
    {
        private readonly ClientRealm m_clientRealm;

        /// <summary>
        /// Every lookup reads BattleSystemSettings through this realm when it is called, so
        /// missions reflect the realm's current settings.
        /// </summary>
        public ClientRealmMissions(ClientRealm clientRealm)
        {
            m_clientRealm = clientRealm;
        }

        /// <summary>
        /// Получить миссию по сложности
        /// </summary>
        /// <param name="difficulty">Сложность миссии</param>
        public BattleSystemSetup.MissionSetup GetMission(MissionType difficulty)
        {
            int missionIndex = GetMissionIndex(difficulty);
            // A negative index from GetMissionIndex means the difficulty has no mission, so null
            // is returned instead of indexing the array.
            return (missionIndex < 0) ? null : m_clientRealm.BattleSystemSettings.Missions[missionIndex];
        }

        /// <summary>
        /// Получить миссию по имени
        /// </summary>
        public BattleSystemSetup.MissionSetup GetMission(string missionName)
        {
            return m_clientRealm.BattleSystemSettings.GetMission(missionName);
        }

        /// <summary>
        /// Получить миссию по индексу
        /// </summary>
        public BattleSystemSetup.MissionSetup GetMission(int missionIndex)
        {
            // Only negative indices are mapped to null; an index at or past GetMissionCount()
            // still goes to the array and throws.
            return (missionIndex < 0) ? null : m_clientRealm.BattleSystemSettings.Missions[missionIndex];
        }

        /// <summary>
        /// Получить количество заданий
        /// </summary>
        public int GetMissionCount()
        {
            return m_clientRealm.BattleSystemSettings.Missions.Length;
        }
    }
}
