using System;
using KingdomsRealm;

/// <summary>
/// Have a number of crop fields or trees on fertile terrain (wetted or irrigated). Tree stands for
/// both forest types.
/// Data: cell type (Crop or Tree), count
/// </summary>
public class QuestObjectiveHaveIrrigatedCells : QuestObjective
{
	public QuestObjectiveHaveIrrigatedCells(string instructionLabel, params object[] data)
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
		state.Counter = Math.Min(TargetCount, QuestObjectiveHaveActiveBuildings.CountCells(realmState, cell => (cell.CellType == CellType || (CellType == GridCellType.Tree && cell.IsTreeType)) && cell.IsFertile));
		state.Complete = state.Counter >= TargetCount;
		return state.Complete;
	}
}
