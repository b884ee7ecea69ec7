/*
 * Reads no data and ignores every action: HandleGameAction returns the stored completion flag
 * without changing it, so nothing in this class sets it.
 */
using KingdomsRealm;

/// <summary>
/// Wins a throne war battle
/// </summary>
public class QuestObjectiveWinThroneWar : QuestObjective
{
	public QuestObjectiveWinThroneWar(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{

	}

	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		return state.Complete;
	}
}
