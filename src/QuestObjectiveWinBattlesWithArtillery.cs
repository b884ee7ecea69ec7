/*
 * Completes on a single won battle of Hard difficulty or above that fielded at least the artillery
 * count given as the first data entry.
 */
using KingdomsRealm;

/// <summary>
/// Wins a battle with an amount of artillery units
/// </summary>
public class QuestObjectiveWinBattlesWithArtillery : QuestObjective
{
	public QuestObjectiveWinBattlesWithArtillery(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		if (data != null && data.Length > 0)
		{
			ArtilleryCount = (int)data[0];
		}
	}

	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if (!state.Complete)
		{
			GameActionBattleResult battleResult = action as GameActionBattleResult;

			// Difficulty is compared by enum order, so any level ordered after Hard also
			// qualifies; no counter is kept, one qualifying battle is enough.
			if (battleResult != null && battleResult.BattleInfo.Difficulty >= DifficultyType.Hard)
			{
				if (battleResult.BattleInfo.PlayerWon)
				{
					if(battleResult.BattleInfo.ArtilleryCount >= ArtilleryCount)
					{
						state.Complete = true;
					}
				}
			}
		}

		return state.Complete;
	}
}
