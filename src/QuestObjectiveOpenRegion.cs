/*
 * Completes when the region whose index was given as the first data entry is opened.
 */
using KingdomsRealm;

/// <summary>
/// Opens a region
/// Data: regionIndex
/// </summary>
public class QuestObjectiveOpenRegion : QuestObjective
{
	public QuestObjectiveOpenRegion(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		if (data != null && data.Length > 0)
		{
			RegionIndex = (int)data[0];
		}
	}

	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if (!state.Complete)
		{
			GameActionOpenRegion openRegionActioner = action as GameActionOpenRegion;

			// Opening any other region is ignored; only an exact index match sets the flag, which
			// later actions never clear.
			if (openRegionActioner != null && openRegionActioner.RegionIndex == RegionIndex)
			{
				state.Complete = true;
			}
		}

		return state.Complete;
	}
}
