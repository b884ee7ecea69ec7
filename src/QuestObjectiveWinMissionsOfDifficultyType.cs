/*
 * Counts won mission battles at or above a minimum difficulty and completes at the target count;
 * data holds the difficulty then the count.
 */
using System;
using KingdomsRealm;

/// <summary>
/// Wins an amount of battles
/// </summary>
public class QuestObjectiveWinMissionsOfDifficultyType : QuestObjective
{
	public QuestObjectiveWinMissionsOfDifficultyType(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		if (data != null)
		{
			// data[0] is read whenever data is not null, so a difficulty must always be supplied;
			// the target is taken only when a second entry exists.
			DifficultyType = (DifficultyType)data[0];

			if (data.Length > 1)
			{
				TargetCount = (int)data[1];
			}
		}
	}

	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if (!state.Complete)
		{
			GameActionBattleResult battleResult = action as GameActionBattleResult;

			// Only count missions (not duel) and only victories
			if (battleResult != null && 
				battleResult.BattleInfo.PlayerWon &&
				battleResult.BattleInfo.WasMissionBattle &&
				(int)battleResult.BattleInfo.Difficulty >= (int)DifficultyType)
			{
				// Each qualifying victory adds one, capped at the target; losses leave the counter
				// unchanged.
				int battleCount = 1;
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
