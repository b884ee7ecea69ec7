/*
 * Counts wins of the battle whose ID matches this objective's name and completes after the number
 * of wins given as the first data entry.
 */
using System;
using KingdomsRealm;

/// <summary>
/// Wins a specific battle
/// </summary>
public class QuestObjectiveWinBattle : QuestObjective
{
	public QuestObjectiveWinBattle(string instructionLabel, params object[] data)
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

			if (battleResult != null && battleResult.BattleInfo.PlayerWon)
			{
				// Both the battle ID and the state name have every space removed before comparing,
				// so Hill Fort matches HillFort; the comparison stays case-sensitive.
				string battleName = battleResult.BattleInfo.BattleID;

				// Remove whitespace
				if (battleName.Replace(" ", string.Empty) == state.Name.Replace(" ", string.Empty))
				{
					int battleCount = 1;
					// Each matching win adds one, clamped to the target.
					state.Counter = Math.Min(TargetCount, state.Counter + battleCount);

					if (state.Counter >= TargetCount)
					{
						state.Complete = true;
					}
				}
			}
		}

		return state.Complete;
	}
}
