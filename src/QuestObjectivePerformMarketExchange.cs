using KingdomsRealm;

/// <summary>
/// Perform market exchange of resource for coin
/// </summary>
public class QuestObjectivePerformMarketExchange : QuestObjective
{
	public QuestObjectivePerformMarketExchange(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		if (data != null && data.Length > 0)
		{
			ExchangeAmount = (int)data[0];
		}
	}

	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if (!state.Complete)
		{
			GameActionCurrencyExchange exchangeAction = action as GameActionCurrencyExchange;

			// Exchanges from gold never count, and it is one exchange of at least ExchangeAmount,
			// not a running total across exchanges.
			if (exchangeAction != null && exchangeAction.SourceResource != ResourceType.Gold && exchangeAction.SourceAmount >= ExchangeAmount)
			{
				state.Complete = true;
			}
		}

		return state.Complete;
	}
}
