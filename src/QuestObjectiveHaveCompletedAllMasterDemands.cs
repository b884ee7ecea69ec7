using System;
using KingdomsRealm;

/// <summary>
/// Have fulfilled the demands of every master: each master whose demands are fulfilled becomes
/// assignable.
/// </summary>
public class QuestObjectiveHaveCompletedAllMasterDemands : QuestObjective
{
	public QuestObjectiveHaveCompletedAllMasterDemands(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		TargetCount = (int)MasterType.Count;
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
		state.Counter = Math.Min(TargetCount, realmState.AssignableMasters.Count);
		state.Complete = state.Counter >= TargetCount;
		return state.Complete;
	}
}
