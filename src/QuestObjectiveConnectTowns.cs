/*
 * Tracks a castle's connection count for its tier and completes when it reaches the target from
 * the first data entry.
 */
using KingdomsRealm;

/// <summary>
/// Achieve the number of connections to other towns
/// </summary>
public class QuestObjectiveConnectTowns : QuestObjective
{
	public QuestObjectiveConnectTowns(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		if (data != null && data.Length > 0)
		{
			TargetCount = (int)data[0];
		}
	}

	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if(!state.Complete)
		{
			GameActionCastleTierConnectionCountChange castleTierConnectionCountChange = action as GameActionCastleTierConnectionCountChange;

			if (castleTierConnectionCountChange != null)
			{
				// The counter is overwritten, not added to: it becomes the count plus one when the
				// count is at least one, otherwise zero. Example: a count of 2 gives 3; a count of
				// 0 gives 0.
				state.Counter = castleTierConnectionCountChange.Castle.CastleConnectionCountForTier + 1 > 1 ? castleTierConnectionCountChange.Castle.CastleConnectionCountForTier + 1 : 0;

				if (state.Counter >= TargetCount)
				{
					state.Complete = true;
				}
			}
		}

		return state.Complete;
	}
}
