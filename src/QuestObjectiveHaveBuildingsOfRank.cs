using System;
using KingdomsRealm;

/// <summary>
/// Have a building of a type at a rank or above.
/// Data: cell type, rank counting from 0 (1 is Rank 2)
/// </summary>
public class QuestObjectiveHaveBuildingsOfRank : QuestObjective
{
	public QuestObjectiveHaveBuildingsOfRank(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		TargetCount = 1;
		if (data != null && data.Length > 1)
		{
			CellType = (GridCellType)data[0];
			TargetRank = (int)data[1];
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
		state.Counter = Math.Min(TargetCount, QuestObjectiveHaveActiveBuildings.CountCells(realmState, cell => cell.CellType == CellType && !cell.IsRuined && cell.Tier >= TargetRank));
		state.Complete = state.Counter >= TargetCount;
		return state.Complete;
	}
}
