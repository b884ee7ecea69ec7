/*
 * Sums skilled recruits from recruit actions and completes when the sum reaches the target from
 * the first data entry.
 */
using System;
using KingdomsRealm;

/// <summary>
/// Recruits amount of skilled workers in the realm
/// </summary>
public class QuestObjectiveRecruitSkilledWorkers : QuestObjective
{
	public QuestObjectiveRecruitSkilledWorkers(string instructionLabel, params object[] data)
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
			GameActionRecruitWorker recruitAction = action as GameActionRecruitWorker;

			// Unskilled recruits are ignored; each skilled recruit's amount is added and capped at
			// the target, so 3 plus 4 against target 5 stores 5.
			if (recruitAction != null && recruitAction.Skilled)
			{
				state.Counter = Math.Min(state.Counter + recruitAction.Amount, TargetCount);

				if (state.Counter >= TargetCount)
				{
					state.Complete = true;
				}
			}
		}

		return state.Complete;
	}
}
