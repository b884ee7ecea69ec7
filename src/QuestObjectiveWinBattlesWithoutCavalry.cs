/*
 * Counts won battles at Hard difficulty or above in which no cavalry was used, completing at the
 * target from the first data entry.
 */
using System;
using KingdomsRealm;

/// <summary>
/// Wins an amount of battles without using any cavalry
/// </summary>
public class QuestObjectiveWinBattlesWithoutCavalry : QuestObjective
{
	public QuestObjectiveWinBattlesWithoutCavalry(string instructionLabel, params object[] data)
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

			// Easier battles, losses and battles using cavalry neither add to nor reset the
			// counter.
			if (battleResult != null && battleResult.BattleInfo.Difficulty >= DifficultyType.Hard)
			{
				if (battleResult.BattleInfo.PlayerWon)
				{
					if(!battleResult.BattleInfo.UsedCavalry)
					{
						int battleCount = 1;
						// Each qualifying win adds one; the cap keeps the counter at most the
						// target.
						state.Counter = Math.Min(TargetCount, state.Counter + battleCount);

						if (state.Counter >= TargetCount)
						{
							state.Complete = true;
						}
					}
				}
			}
		}

		return state.Complete;
	}
}
