/*
 * Sums enemy units killed across battle results, won or lost, and completes when the sum reaches
 * the target from the first data entry.
 */
using System;
using KingdomsRealm;

/// <summary>
/// Slays an amount of enemy units
/// </summary>
public class QuestObjectiveSlayUnits : QuestObjective
{
	public QuestObjectiveSlayUnits(string instructionLabel, params object[] data)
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
				int battleCount = battleResult.BattleInfo.KilledEnemyUnitCount;
				// The sum is clamped to the target; for example target 20, counter 15 and 9 kills
				// gives 20 and completion.
				state.Counter = Math.Min(TargetCount, state.Counter + battleCount);

				if (state.Counter >= TargetCount)
				{
					state.Complete = true;
				}
			}
		}

		return state.Complete;
	}
}
