/*
 * Completes the first time a GameActionAllRegionsOpen is handled; the objective reads no data, and
 * any other action leaves the flag as it was.
 */
using KingdomsRealm;

/// <summary>
/// Completes when all regions are open
/// </summary>
public class QuestObjectiveDiscoverAllRegions : QuestObjective
{
	public QuestObjectiveDiscoverAllRegions(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{

	}

	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if (!state.Complete)
		{
			state.Complete = action is GameActionAllRegionsOpen;
		}

		return state.Complete;
	}
}
