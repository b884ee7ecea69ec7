/*
 * Sums artillery kills from battle results and completes when the total reaches the target from
 * the first data entry.
 */
using System;
using KingdomsRealm;

/// <summary>
/// Kills an amount of units with artillery
/// </summary>
public class QuestObjectiveKillUnitsWithArtillery : QuestObjective
{
	public QuestObjectiveKillUnitsWithArtillery(string instructionLabel, params object[] data)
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
				// The total is capped at the target: with target 10, counter 8 and 5 artillery
				// kills, the counter becomes 10 and the objective completes.
				state.Counter = Math.Min(TargetCount, state.Counter + battleResult.BattleInfo.ArtilleryKillCount);

				if (state.Counter >= TargetCount)
				{
					state.Complete = true;
				}
			}
		}

		return state.Complete;
	}
}
