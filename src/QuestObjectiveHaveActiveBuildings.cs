using System;
using KingdomsRealm;

/// <summary>
/// Have a number of active buildings of a type; one being built or repaired is not active yet.
/// Data: cell type, count
/// </summary>
public class QuestObjectiveHaveActiveBuildings : QuestObjective
{
	public QuestObjectiveHaveActiveBuildings(string instructionLabel, params object[] data)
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
		state.Counter = Math.Min(TargetCount, CountCells(realmState, cell => cell.CellType == CellType && cell.Active && !cell.IsBeingConstructed));
		state.Complete = state.Counter >= TargetCount;
		return state.Complete;
	}

	/// <summary>
	/// Counts the unlocked cells of the realm that pass the test; the other Have objectives use it
	/// too.
	/// </summary>
	internal static int CountCells(RealmState realmState, Func<GridCell, bool> counts)
	{
		int count = 0;
		foreach (GridCell cell in realmState.HexGrid.Cells)
		{
			if (cell.IsUnlocked && counts(cell))
			{
				++count;
			}
		}
		return count;
	}
}
