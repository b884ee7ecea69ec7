/*
 * Sums perfect charges reported in battle results, whatever the outcome, and completes when the
 * sum reaches the target from the first data entry.
 */
using System;
using KingdomsRealm;

/// <summary>
/// Makes an amount of perfect charges
/// </summary>
public class QuestObjectiveMakePerfectCharges : QuestObjective
{
	public QuestObjectiveMakePerfectCharges(string instructionLabel, params object[] data)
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
			GameActionBattleResult battleResult = action as GameActionBattleResult;

			if (battleResult != null)
			{
				// Clamped at the target, so with target 5, counter 4 and 3 charges the counter
				// stores 5 rather than 7.
				state.Counter = Math.Min(TargetCount, state.Counter + battleResult.BattleInfo.PerfectChargeCount);

				if (state.Counter >= TargetCount)
				{
					state.Complete = true;
				}
			}
		}

		return state.Complete;
	}
}
