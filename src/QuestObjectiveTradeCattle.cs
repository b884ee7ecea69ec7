/*
 * Counts cattle trades and completes when the count reaches the target from the first data entry.
 */
using System;
using KingdomsRealm;

/// <summary>
/// Trades cattle an amount
/// </summary>
public class QuestObjectiveTradeCattle : QuestObjective
{
	public QuestObjectiveTradeCattle(string instructionLabel, params object[] data)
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
				if (collectionAction.CollectionAction == GrazerActionType.Trade)
				{
					// The pre-increment adds one per trade action and Math.Min keeps the stored
					// count at most the target, so later trades cannot push it past it.
					state.Counter = Math.Min(TargetCount, ++state.Counter);

					if (state.Counter >= TargetCount)
					{
						state.Complete = true;
					}
				}
			}
		}

		return state.Complete;
	}
}
