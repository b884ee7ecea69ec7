/*
 * Completes the first time a GameActionUnlockPower is handled; no data is read, and once the flag
 * is set later actions simply return it.
 */
using KingdomsRealm;

/// <summary>
/// Purchase a unit power
/// </summary>
public class QuestObjectiveUnlockPower : QuestObjective
{
	public QuestObjectiveUnlockPower(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{

	}

	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if(!state.Complete)
		{
			state.Complete = action is GameActionUnlockPower;
		}

		return state.Complete;
	}
}
