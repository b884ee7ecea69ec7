/*
 * Completes once any available unit has reached the target rank given as the first data entry,
 * checking on activation and after each unit rank upgrade.
 */
using System.Collections.Generic;
using KingdomsRealm;

/// <summary>
/// Upgrades unit's rank 
/// Data: Target Rank
/// </summary>
public class QuestObjectiveUpgradeUnitRank : QuestObjective
{
	public QuestObjectiveUpgradeUnitRank(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		if (data != null && data.Length > 0)
		{
			TargetRank = (int)data[0];
		}
	}

	public override bool OnBecameActive(RealmState realmState, ActiveQuestObjective state)
	{
		// Evaluating on activation completes the objective at once when a unit already holds the
		// rank.
		return EvaluateState(realmState, state);
	}

	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if (!state.Complete)
		{
			GameActionUnitRankUpgrade rankIncreased = action as GameActionUnitRankUpgrade;

			if (rankIncreased != null)
			{
				// The action itself is not inspected; the whole unit list is rescanned.
				EvaluateState(realmState, state);
			}
		}

		return state.Complete;
	}

	private bool EvaluateState(RealmState realmState, ActiveQuestObjective state)
	{
		if (!state.Complete)
		{
			List<MilitaryConfig.Unit> unlockedUnits = realmState.MilitaryConfig.GetAvailableUnits();

			foreach (MilitaryConfig.Unit unlockedUnit in unlockedUnits)
			{
				MilitaryConfig.Unit unit = realmState.MilitaryConfig.GetUnit(unlockedUnit.ID);

				// The rank index is compared with the target minus one, so a target of 3 is met by
				// a rank index of 2.
				if (unit.RankIndex >= TargetRank - 1)
				{
					state.Complete = true;
					break;
				}
			}
		}

		return state.Complete;
	}
}
