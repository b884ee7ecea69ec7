using System.Collections.Generic;
using Xunit;

/// <summary>The castle's, the buildings' and the fortune teller's services, from the start command with the tapper's
/// services flow (stubs/Player/NewUser.Services.cs) and every message traced: each service's order with the values chosen
/// by taps, for a lord back in his realm (one run serves them all), and the harmless mistakes, which show the game's
/// message and send nothing.</summary>
public class RealmServicesTests : IClassFixture<RealmServicesTests.LordBackInHisRealm>
{
	/// <summary>One run of the flow for a lord back in his realm (honour level 2).</summary>
	public class LordBackInHisRealm
	{
		public readonly List<string> Log = FlowTests.RunPlayer("[NewUser] services done", 240, "services", null,
			new Dictionary<string, string> { { "GAMESERVER_LORDLEVEL", "2" }, { "GAMESERVER_TRACE", "1" } });
	}

	readonly List<string> m_log;

	public RealmServicesTests(LordBackInHisRealm run)
	{
		m_log = run.Log;
	}

	/// <summary>The steps in order in the run's log, which has no exception.</summary>
	void AssertSteps(params string[] steps)
	{
		FlowTests.AssertInOrder(m_log, steps);
		Assert.DoesNotContain(m_log, line => line.Contains("Exception") || line.StartsWith("Error: [NewUser]"));
	}

	/// <summary>The order sent only after the tap: nothing goes out before it.</summary>
	void AssertSentAfter(string tap, string order)
	{
		Assert.True(m_log.FindIndex(line => line.Contains(order)) > m_log.FindIndex(line => line.Contains(tap)), order + " before " + tap);
	}

	[Fact]
	public void WorkersAreTrainedInTheAmountChosenWithMore()
	{
		AssertSteps("TrainWorkersNode PeasantCount: 25", "[NewUser] tap Train with none chosen", "the message bar says: Insufficient Peasants.",
			"[NewUser] tap More", "[NewUser] tap More", "InAmountLabel: 20; OutAmountLabel: 2", "[NewUser] tap Train", "\\nTrainWorkers;5;12;20");
		AssertSentAfter("[NewUser] tap More", "TrainWorkers;");
	}

	[Fact]
	public void AnAdvisorIsBoughtForTheDurationChosen()
	{
		AssertSteps("BuyButtons/1/Label: 7 Days; BuyButtons/1/Cost: 25", "[NewUser] buy the advisor for a week", "\\nBuyAdvisor;1");
	}

	[Fact]
	public void TheQuarryIsUpgradedFromItsPanel()
	{
		AssertSteps("[NewUser] UpgradeBuildingPanel is open", "[NewUser] tap Upgrade", "\\nUpgradeStructure;13;4", "[NewUser] UpgradeBuildingPanel is closed");
	}

	/// <summary>Each card names its own season; Buy with none chosen says so; the card bought is the season sent.</summary>
	[Fact]
	public void TheFortuneTellersCardBoughtIsTheSeasonSent()
	{
		AssertSteps("1Season/SeasonName: Spring; 2Season/SeasonName: Summer; 3Season/SeasonName: Autumn; 4Season/SeasonName: Winter",
			"[NewUser] tap Buy with no card chosen", "the message bar says: You must first choose a card.", "[NewUser] tap the fourth card",
			"SeasonsTitleLabel: Winter", "[NewUser] tap Buy", "\\nSetSeason;" + (int)SeasonType.Winter);
		AssertSentAfter("[NewUser] tap the fourth card", "\\nSetSeason;");
	}

	[Fact]
	public void GoldAndSilverAreExchangedForTheResourceAndAmountChosen()
	{
		AssertSteps("[NewUser] tap 1DesiredFood", "GoldExchangeNode ExchangeAmountLabel: 2; ReceivingValueLabel: 20", "\\nCurrencyExchange;Gold;Food;2",
			"[NewUser] tap 2DesiredStone", "MarketExchangeNode ExchangeAmountLabel: 4; ReceivingValueLabel: 2", "\\nCurrencyExchange;Silver;Stone;4");
	}

	[Fact]
	public void APledgeIsMadeThenCancelled()
	{
		AssertSteps("PledgeButton/Label: Pledge;", "[NewUser] tap Pledge", "\\nChurchPledge;5;11", "PledgeButton/Label: Cancel Pledge; PledgeCostTitle: Pledge Time Remaining",
			"[NewUser] tap Cancel Pledge", "\\nCancelChurchPledge;5;11", "PledgeButton/Label: Pledge; PledgeCostTitle: Pledge Cost", "[NewUser] services done");
	}

	/// <summary>A new realm's castle hasn't the peasants for a group: More and Train say so, and nothing is sent (the
	/// panel stays).</summary>
	[Fact]
	public void TrainOnANewRealmSaysItHasTooFewPeasantsAndSendsNothing()
	{
		List<string> log = FlowTests.RunPlayer("[NewUser] see the train workers panel close", 120, "services", null, new Dictionary<string, string> { { "GAMESERVER_TRACE", "1" } });

		FlowTests.AssertInOrder(log, "TrainWorkersNode PeasantCount: 3", "[NewUser] tap Train with none chosen", "the message bar says: Insufficient Peasants.",
			"InAmountLabel: 0; OutAmountLabel: 0", "[NewUser] tap Train", "[NewUser] see the train workers panel close");
		Assert.DoesNotContain(log, line => line.Contains("TrainWorkers;") || line.Contains("Exception"));
	}
}
