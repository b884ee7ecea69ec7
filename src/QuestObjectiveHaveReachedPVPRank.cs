using KingdomsRealm;

/// <summary>
/// Reach a duelling rank; rank 1 is the best, so a rank at or below the target counts.
/// Data: rank
/// </summary>
public class QuestObjectiveHaveReachedPVPRank : QuestObjective
{
	public QuestObjectiveHaveReachedPVPRank(string instructionLabel, params object[] data)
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
		state.Complete = realmState.PVPRank != null && realmState.PVPRank.Rank <= TargetRank;
		return state.Complete;
	}
}
