/*
 * Counts butcher collections of grazers and completes once the count reaches the target given as
 * the first data entry.
 */
using KingdomsRealm;

/// <summary>
/// Butchers sheep an amount
/// </summary>
public class QuestObjectiveButcherSheep : QuestObjective
{
	public QuestObjectiveButcherSheep(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		if (data != null && data.Length > 0)
		{
			TargetCount = (int)data[0];
		}
	}

	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if (!state.Complete)
		{
			GameActionMobileCollection collectionAction = action as GameActionMobileCollection;

			if (collectionAction != null)
			{
				// The && short-circuits, so the counter only rises for Butcher actions, one per
				// action whatever the number of animals; with target 3 the third butcher completes
				// it.
				if (collectionAction.CollectionAction == GrazerActionType.Butcher &&
					++state.Counter >= TargetCount)
				{
					state.Complete = true;
				}
			}
		}

		return state.Complete;
	}
}
