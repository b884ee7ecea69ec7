/*
 * Counts shear collections and completes when the count reaches the target from the first data
 * entry.
 */
using KingdomsRealm;

/// <summary>
/// Shears sheep an amount
/// </summary>
public class QuestObjectiveShearSheep : QuestObjective
{
	public QuestObjectiveShearSheep(string instructionLabel, params object[] data)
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
				// Short-circuit evaluation means only Shear actions raise the counter, one per
				// action; other collection kinds such as butchering leave it unchanged.
				if (collectionAction.CollectionAction == GrazerActionType.Shear &&
					++state.Counter >= TargetCount)
				{
					state.Complete = true;
				}
			}
		}

		return state.Complete;
	}
}
