/*
 * Reads per-action resource values and durations for one mobile type from a word stream and
 * answers collection queries from them. The reader passes to GrazerActionsDetails, which consumes
 * only its own block, so the caller can keep reading the same stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using KingdomsRealm;

namespace KingdomsClient
{
	public class ClientMobileSetup : MobileSetup
	{
		private readonly GrazerActionsDetails m_actionsDetails;
		public ClientMobileSetup(TextReader reader)
		{
			m_actionsDetails = new GrazerActionsDetails(reader);
		}

		public override int GrazerCollectionSeconds(GrazerActionType actionType)
		{
			return m_actionsDetails.GetActionDetails(actionType).ActionSeconds;
		}

		public override int TierCollectionValue(GrazerActionType actionType, int tier)
		{
			return m_actionsDetails.GetActionDetails(actionType, tier).ResourceValue;
		}

		private class GrazerActionsDetails
		{
			private readonly Dictionary<GrazerActionType, GrazerActionDetails[]> m_actionsDetails = new Dictionary<GrazerActionType, GrazerActionDetails[]>();

			public GrazerActionsDetails(TextReader reader)
			{
				// The format is a count, then for each action a type name, a tier count and that
				// many value-and-seconds pairs. For example, 1, a name, 2, 10 30 20 60 gives tier
				// 0 worth 10 over 30 seconds and tier 1 worth 20 over 60 seconds.
				int numDetails = Int32.Parse(ParsingHelpers.ReadWord(reader));
				for (int i = 0; i < numDetails; ++i)
				{
					GrazerActionType actionType = (GrazerActionType) Enum.Parse(typeof (GrazerActionType), ParsingHelpers.ReadWord(reader));
					int detailsCount = Int32.Parse(ParsingHelpers.ReadWord(reader));

					GrazerActionDetails[] actionsDetails = new GrazerActionDetails[detailsCount];
					// A repeated action type makes Add throw, and an unknown name makes Enum.Parse
					// throw.
					m_actionsDetails.Add(actionType, actionsDetails);

					for (int j = 0; j < detailsCount; ++j)
					{
						int resourceVale = Int32.Parse(ParsingHelpers.ReadWord(reader));
						int actionSeconds = Int32.Parse(ParsingHelpers.ReadWord(reader));

						actionsDetails[j] = new GrazerActionDetails(resourceVale, actionSeconds);
					}
				}
			}

			/// <summary>
			/// An absent action type gives null, which the two overrides above then dereference; a
			/// tier beyond the array throws.
			/// </summary>
			public GrazerActionDetails GetActionDetails(GrazerActionType actionType, int tier = 0)
			{
				return m_actionsDetails.ContainsKey(actionType) ? m_actionsDetails[actionType][tier] : null;
			}
		}

		private class GrazerActionDetails
		{
			public GrazerActionDetails(int resourceValue, int actionSeconds)
			{
				this.ResourceValue = resourceValue;
				this.ActionSeconds = actionSeconds;
			}

			public int ResourceValue { get; private set; }
			public int ActionSeconds { get; private set; }
		}
	}
}
