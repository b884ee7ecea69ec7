/*
 * Counts purchases of one grazer type and completes at the target; data holds the mobile type then
 * the count.
 */
using KingdomsRealm;

/// <summary>
/// Purchases grazers of a given type
/// </summary>
public class QuestObjectivePurchaseGrazers : QuestObjective
{
	public QuestObjectivePurchaseGrazers(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		if (data != null && data.Length > 0)
		{
			// data[1] is read whenever data is non-empty, so both entries must be supplied
			// together.
			MobileType = (MobileType)data[0];
            TargetCount = (int)data[1];
		}
	}

	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if (!state.Complete)
		{
			GameActionPurchaseGrazers purchaseAction = action as GameActionPurchaseGrazers;

			if (purchaseAction != null && purchaseAction.MobileType == MobileType)
			{
				// Each matching purchase adds one regardless of how many animals it bought; on
				// completion the owning set's flow type is changed to None before the flag is set.
				if(++state.Counter >= TargetCount)
                {
                    activeObjectivesSet.FlowType = QuestObjectivesSetFlowType.None;
                    state.Complete = true;
                }
			}
		}

		return state.Complete;
	}
}
