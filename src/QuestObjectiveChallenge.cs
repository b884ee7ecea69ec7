/*
 * Completes on the first GameActionAssignPower handled, the same test QuestObjectiveAssignPower
 * applies; no data is read and the completion flag is only ever set, not cleared.
 */
using KingdomsRealm;

/// <summary>
/// Effectively a fake tutorial
/// </summary>
public class QuestObjectiveChallenge : QuestObjective
{
	public QuestObjectiveChallenge(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{

	}

	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if(!state.Complete)
		{
			state.Complete = action is GameActionAssignPower;
		}

		return state.Complete;
	}
}
