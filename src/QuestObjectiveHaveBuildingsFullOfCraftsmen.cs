using System;
using KingdomsRealm;

/// <summary>
/// Have a number of town vendors whose every worker slot holds a craftsman (a skilled or military
/// worker).
/// Data: count
/// </summary>
public class QuestObjectiveHaveBuildingsFullOfCraftsmen : QuestObjective
{
	public QuestObjectiveHaveBuildingsFullOfCraftsmen(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		if (data != null && data.Length > 0)
		{
			TargetCount = (int)data[0];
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
		// The counter is read from the realm, not added to, so it can drop again until the
		// objective completes.
		state.Counter = Math.Min(TargetCount, QuestObjectiveHaveActiveBuildings.CountCells(realmState, cell => cell.RequiresPopulating && cell.IsFullySkilled));
		state.Complete = state.Counter >= TargetCount;
		return state.Complete;
	}
}
