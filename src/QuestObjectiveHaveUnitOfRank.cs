using System.Collections.Generic;
using KingdomsRealm;

/// <summary>
/// Have a unit at a rank or above.
/// Data: rank counting from 1
/// </summary>
public class QuestObjectiveHaveUnitOfRank : QuestObjective
{
	public QuestObjectiveHaveUnitOfRank(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		if (data != null && data.Length > 0)
		{
			TargetRank = (int)data[0];
		}
	}

	/// <summary>
	/// Judged from the realm when the objective starts, so what the player already has counts.
	/// </summary>
	public override bool OnBecameActive(RealmState realmState, ActiveQuestObjective state)
	{
		return EvaluateState(realmState, state);
	}

	/// <summary>
	/// Any action may have changed the realm, so each one judges it again.
	/// </summary>
	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if (!state.Complete)
		{
			EvaluateState(realmState, state);
		}

		return state.Complete;
	}

	private bool EvaluateState(RealmState realmState, ActiveQuestObjective state)
	{
		foreach (MilitaryConfig.Unit unit in realmState.MilitaryConfig.GetAvailableUnits())
		{
			// TargetRank counts from 1 and RankIndex from 0, as in QuestObjectiveUpgradeUnitRank.
			if (unit.RankIndex >= TargetRank - 1)
			{
				state.Complete = true;
				return true;
			}
		}
		return false;
	}
}
