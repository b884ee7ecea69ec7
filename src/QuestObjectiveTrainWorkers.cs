/*
 * Sums workers trained by any train action and completes when the sum reaches the target from the
 * first data entry.
 */
using System;
using KingdomsRealm;

/// <summary>
/// Trains amount of workers (simple, skilled or both) in the realm
/// </summary>
public class QuestObjectiveTrainWorkers : QuestObjective
{
	public QuestObjectiveTrainWorkers(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		if (data != null && data.Length > 0)
		{
			TargetCount = (int)data[0];
		}
	}

	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if (!state.Complete)
		{
			GameActionTrainWorkers trainAction = action as GameActionTrainWorkers;

			if (trainAction != null)
			{
				// Every train action counts with its full amount, capped at the target: 2 then 6
				// against target 7 stores 2, then 7.
				state.Counter = Math.Min(state.Counter + trainAction.Amount, TargetCount);

				if (state.Counter >= TargetCount)
				{
					state.Complete = true;
				}
			}
		}

		return state.Complete;
	}
}
