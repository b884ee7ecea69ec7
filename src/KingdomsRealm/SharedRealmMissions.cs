/*
 * Keeps three mission slots, each a mission index and a cooldown timer addressed by casting
 * MissionType to int, plus the active mission type. Initialise reads and Serialize writes the same
 * order: three indices, three timers, then the active type as an integer.
 */
using System.IO;

namespace KingdomsRealm
{
	public abstract class SharedRealmMissions
	{
		protected readonly EventTimer[] m_timers = new EventTimer[3];
		protected readonly int[] m_missionIndices = new int[3];

		protected SharedRealmMissions()
		{
		}

		public EventTimer[] Timers => m_timers;

		public MissionType ActiveMissionType { get; set; }

		public virtual void Initialise(TextReader reader)
		{
			// A null reader leaves the indices at 0 and the timers null, which CanChangeMission
			// treats as free.
			if (reader == null) return;

			for (int i = 0; i < m_missionIndices.Length; ++i)
			{
				m_missionIndices[i] = int.Parse(ParsingHelpers.ReadWord(reader));
			}

			for (int i = 0; i < m_timers.Length; ++i)
			{
				m_timers[i] = EventTimer.Initialise(reader);
			}

			ActiveMissionType = (MissionType)int.Parse(ParsingHelpers.ReadWord(reader));
		}

		public string Serialize(bool serverSave)
		{
			string s = string.Empty;

			foreach (int t in m_missionIndices)
			{
				s += t + " ";
			}

			foreach (var t in m_timers)
			{
				s += EventTimer.Serialize(t, serverSave) + " ";
			}

			s += (int)ActiveMissionType + " ";

			return s;
		}
		
		/// <summary>
		/// Unlike CanChangeMission, this reads the slot's timer directly, so a timer must be set
		/// for that slot.
		/// </summary>
		public float GetMissionTimeLeftSeconds(MissionType missionType) => m_timers[(int)missionType].Seconds;

		public bool CanChangeMission(MissionType missionType)
		{
            EventTimer timer = m_timers[(int)missionType];

			// A slot is free when it has no timer or its timer has run down to zero or below.
			return timer == null || timer.Seconds <= 0;
		}

		public int GetMissionIndex(MissionType missionType) => m_missionIndices[(int)missionType];

		protected EventTimer GetTimer(MissionType missionType) => m_timers[(int)missionType];

		protected void SetTimer(MissionType missionType, EventTimer timer) => m_timers[(int)missionType] = timer;

		protected void SetMissionIndex(MissionType missionType, int index) => m_missionIndices[(int)missionType] = index;
	}
}
