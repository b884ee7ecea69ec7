using System;
using KingdomsRealm;

/// <summary>
/// Have a number of buildings of a type, ruined ones and locked cells left out.
/// Data: cell type, count
/// </summary>
public class QuestObjectiveHaveBuildings : QuestObjective
{
	public QuestObjectiveHaveBuildings(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		if (data != null && data.Length > 1)
		{
			CellType = (GridCellType)data[0];
			TargetCount = (int)data[1];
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
		state.Counter = Math.Min(TargetCount, realmState.GetCellTypeCount(CellType));
		state.Complete = state.Counter >= TargetCount;
		return state.Complete;
	}
}
