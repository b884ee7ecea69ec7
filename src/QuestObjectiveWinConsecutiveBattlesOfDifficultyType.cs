using System;
using KingdomsRealm;

/// <summary>
/// Wins an amount of battles consectivly without failing
/// </summary>
public class QuestObjectiveWinConsecutiveBattlesOfDifficultyType : QuestObjective
{
	public QuestObjectiveWinConsecutiveBattlesOfDifficultyType(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		if (data != null)
		{
			// Data order: difficulty, then count, then an optional battle type.
			MissionDifficulty = (int)data[0];

			if (data.Length > 1)
			{
				TargetCount = (int)data[1];
			}

			if(data.Length > 2)
			{
				BattleType = (BattleType)data[2];
			}
		}
	}

	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if (!state.Complete)
		{
			GameActionBattleResult battleResult = action as GameActionBattleResult;

			if (battleResult != null)
			{
                // BattleType.Duel here means no specific battle was asked for.
                bool specificBattleRequested = BattleType != BattleType.Duel && BattleType == battleResult.BattleInfo.BattleType;

                // If we want a specific battle, we test for that. If we want mission battles, we test for battle = mission and no duel
				bool isBattleVictory = specificBattleRequested || 
                                       (BattleType == BattleType.Duel && !battleResult.BattleInfo.WasDuelBattle);

				if (isBattleVictory && (int)battleResult.BattleInfo.Difficulty >= MissionDifficulty)
				{
					if (battleResult.BattleInfo.PlayerWon)
					{
						int battleCount = 1;
						state.Counter = Math.Min(TargetCount, state.Counter + battleCount);

						if (state.Counter >= TargetCount)
						{
							state.Complete = true;
						}
					}
					else
					{
						// Reset on a failed battle
						state.Counter = 0;
					}
				}
			}
		}

		return state.Complete;
	}
}
