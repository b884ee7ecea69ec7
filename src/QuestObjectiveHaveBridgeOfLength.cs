using System;
using KingdomsRealm;

/// <summary>
/// Have a bridge of a number of segments in one straight line.
/// Data: length
/// </summary>
public class QuestObjectiveHaveBridgeOfLength : QuestObjective
{
	public QuestObjectiveHaveBridgeOfLength(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		if (data != null && data.Length > 0)
		{
			TargetLength = (int)data[0];
			TargetCount = TargetLength;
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
		state.Counter = Math.Min(TargetCount, LongestBridge(realmState));
		state.Complete = state.Counter >= TargetCount;
		return state.Complete;
	}

	private static int LongestBridge(RealmState realmState)
	{
		int longest = 0;
		foreach (GridCell cell in realmState.HexGrid.Cells)
		{
			if (cell.IsBridge && cell.IsUnlocked && cell.PathDirection >= 0 && cell.PathDirection < 6)
			{
				int direction = cell.PathDirection;
				int length = 1 + BridgeSegmentsFrom(cell, direction) + BridgeSegmentsFrom(cell, HexDirection.Opposite(direction));
				longest = Math.Max(longest, length);
			}
		}
		return longest;
	}

	/// <summary>
	/// Counts the bridge cells that go on from the cell in the direction, stopping at the first
	/// cell that is not a bridge lying along that line.
	/// </summary>
	private static int BridgeSegmentsFrom(GridCell cell, int direction)
	{
		int count = 0;
		GridCell next = cell.Neighbours[direction];
		while (next != null && next.IsBridge
			&& (next.PathDirection == direction || next.PathDirection == HexDirection.Opposite(direction)))
		{
			++count;
			next = next.Neighbours[direction];
		}
		return count;
	}
}
