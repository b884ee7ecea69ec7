using System;
using KingdomsRealm;

/// <summary>
/// Have a number of castles joined by path, counting the castle itself, as QuestObjectiveConnectTowns
/// does: a castle with 1 connection makes 2 connected castles.
/// Data: count
/// </summary>
public class QuestObjectiveHaveConnectedTowns : QuestObjective
{
	public QuestObjectiveHaveConnectedTowns(string instructionLabel, params object[] data)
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
		state.Counter = Math.Min(TargetCount, MostConnectedCastles(realmState));
		state.Complete = state.Counter >= TargetCount;
		return state.Complete;
	}

	private static int MostConnectedCastles(RealmState realmState)
	{
		int most = 0;
		foreach (GridCell castle in realmState.CastleCells)
		{
			// A castle without connections is not connected to anything, so it counts 0, not 1.
			int connected = castle.CastleConnectionCountTotal > 0 ? castle.CastleConnectionCountTotal + 1 : 0;
			most = Math.Max(most, connected);
		}
		return most;
	}
}
