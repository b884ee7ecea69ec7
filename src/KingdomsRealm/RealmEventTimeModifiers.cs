/*
 * ModifiedTimerDetails turns a base and a modified duration in seconds into display strings
 * through the client UI formatter, and reports the change as a percentage of the base.
 */
using System.Collections.Generic;

namespace KingdomsRealm
{
	public class ModifiedTimerDetails
	{
		readonly int m_baseSeconds;
		readonly int m_modifiedSeconds;

		public ModifiedTimerDetails(int baseSeconds, int modifiedSeconds)
		{
			m_baseSeconds = baseSeconds;
			m_modifiedSeconds = modifiedSeconds;
		}

		public string BaseTime => KingdomsClient.UIManager.FormatTimePartial(m_baseSeconds, TimeHelpers.TimeFormat.Pair);

		public string ModifiedTime => KingdomsClient.UIManager.FormatTimePartial(m_modifiedSeconds, TimeHelpers.TimeFormat.Pair);

		/// <summary>
		/// The difference is negative when the modified time is shorter. Example: 80 - 100 = -20
		/// seconds.
		/// </summary>
		public string Modification => KingdomsClient.UIManager.FormatTimePartial(m_modifiedSeconds - m_baseSeconds, TimeHelpers.TimeFormat.Pair);

		/// <summary>
		/// Gives the modified time as a percentage of the base: 100 / (base / modified). Example:
		/// base 100 and modified 80 give 100 / 1.25 = 80.
		/// </summary>
		public int ModificationPercent => (int)(100 / ((float)m_baseSeconds / m_modifiedSeconds));
	}

	public static class RealmEventTimeModifiers
	{
		public static Dictionary<TimerModifierType, ModifiedTimerDetails> GetEventTimeModifiers(RealmState realmState, CellAction cellAction)
		{
			return null;
		}

		static int SeasonModifierToRelativePercentage(float modifier)
		{
			int relativePercentage = ((int)(modifier * 100));
			
			if (relativePercentage >= 100)
			{
				relativePercentage -= 100;
			}
			else
			{
				relativePercentage -= 100;
			}

			return relativePercentage;
		}
	}
}
