/*
 * Counts skin collections and completes once the count reaches the target from the first data
 * entry.
 */
using KingdomsRealm;

/// <summary>
/// Skins cattle an amount
/// </summary>
public class QuestObjectiveSkinCattle : QuestObjective
{
	public QuestObjectiveSkinCattle(string instructionLabel, params object[] data)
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
				// Only Skin actions reach the increment because of the &&; each adds one, so
				// target 2 completes on the second skinning.
				if (collectionAction.CollectionAction == GrazerActionType.Skin &&
					++state.Counter >= TargetCount)
				{
					state.Complete = true;
				}
			}
		}

		return state.Complete;
	}
}
