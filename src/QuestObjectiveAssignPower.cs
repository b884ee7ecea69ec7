/*
 * Marks the objective complete the first time a GameActionAssignPower is handled; once set, the
 * flag is never cleared here and later actions only return it.
 */
using KingdomsRealm;

/// <summary>
/// Assign a unit power
/// </summary>
public class QuestObjectiveAssignPower : QuestObjective
{
	public QuestObjectiveAssignPower(string instructionLabel, params object[] data)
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
