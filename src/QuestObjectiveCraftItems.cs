using System;
using KingdomsRealm;

/// <summary>
/// Craft a number of items; an item counts when its last crafting step completes.
/// Data: count
/// </summary>
public class QuestObjectiveCraftItems : QuestObjective
{
	public QuestObjectiveCraftItems(string instructionLabel, params object[] data)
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
			GameActionCraftingStepCompleted stepAction = action as GameActionCraftingStepCompleted;

			// Each matching action adds one, capped at TargetCount.
			if (stepAction != null && stepAction.IsCompleted)
			{
				state.Counter = Math.Min(TargetCount, state.Counter + 1);
				state.Complete = state.Counter >= TargetCount;
			}
		}

		return state.Complete;
	}
}
