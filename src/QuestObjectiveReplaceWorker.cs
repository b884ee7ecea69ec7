/*
 * Completes the first time any GameActionReplaceWorker is handled; no data is read, no detail of
 * the replacement is checked, and once set the flag stays set here.
 */
using KingdomsRealm;

/// <summary>
/// Completes when a worker is replaced
/// </summary>
public class QuestObjectiveReplaceWorker : QuestObjective
{
	public QuestObjectiveReplaceWorker(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{

	}

	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if (!state.Complete)
		{
			GameActionReplaceWorker replaceAction = action as GameActionReplaceWorker;

			if (replaceAction != null)
			{
				state.Complete = true;
			}
		}

		return state.Complete;
	}
}
