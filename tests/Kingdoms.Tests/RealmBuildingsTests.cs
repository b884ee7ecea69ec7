using System.Collections.Generic;
using KingdomsClient;
using KingdomsGameServer;
using KingdomsRealm;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The panels of the realm's buildings, from the start command with the tapper's buildings flow
/// (stubs/Player/NewUser.Buildings.cs): the market's exchange, the church's pledge, and each blacksmith's crafting
/// panels as its Craft button opens them, each active and closed with its own button; an item sold, picked up or
/// given up is gone, so the next blacksmith is the realm's crafting cell.</summary>
[Collection("Engine")]
public class RealmBuildingsTests
{
	/// <summary>What the flow sees, in order ("X" alone: X is open, then X is closed).</summary>
	const string Seen =
		"MarketExchangePanel|ChurchPledgePanel|CraftingItemPanel|EquipmentCraftingResultPanel|SellCraftingItemPanel|EquipmentCraftingResultPanel|" +
		"SellCraftingItemPanel|CraftingItemPanel|CraftingResultPanel|CraftingItemPanel|CraftingFailedPanel|CraftingItemPanel|CraftingMenuPanel is open|" +
		"CraftingItemPanel|CraftingMenuPanel|buildings done";

	[Fact]
	public void BuildingPanelsOpenAndCloseAsTheGameOpensThem()
	{
		List<string> log = FlowTests.RunPlayer("[NewUser] buildings done", 200, "buildings");

		List<string> steps = new List<string> { "(ConnectCompleted)" };
		foreach (string seen in Seen.Split('|'))
			steps.AddRange(seen.Contains(' ') ? new[] { "[NewUser] " + seen } : new[] { "[NewUser] " + seen + " is open", "[NewUser] " + seen + " is closed" });
		FlowTests.AssertInOrder(log, steps.ToArray());
		Assert.DoesNotContain(log, line => line.Contains("Exception") || line.StartsWith("Error: [NewUser]"));
	}

	/// <summary>Five steps of silver for food at the market (steps of 2 at 50%), and of gold for silver in the finances'
	/// exchange (steps of 1 at 1000%); then a realm update, before the next frame, brings the target tapped next near its
	/// cap: the amount is the most steps whose output stays below the cap, and Exchange is on.</summary>
	[Fact]
	public void ATargetNearItsCapTakesTheMostStepsThatFit()
	{
		Account account = new Account { TrialName = "trial-exchange" };
		ClientRealmState state = ClientRealmTests.Run(NewRealm.ClientTuning() + NewRealm.ClientRealm(account) + NewRealm.ClientRealmState(account)).ClientRealmState;
		GamePanelManager panels = state.UIManager.GamePanelManager;
		Assert.True(panels.TryShowMarketExchangePanel(state.HexGrid.GetCell(RealmBuildings.MarketX, RealmBuildings.MarketY)));
		AssertNearCapTap(state, GamePanelType.MarketExchangePanel, "1DesiredFood", ResourceType.Stone, "2DesiredStone", 5, "8");
		panels.HideCurrentPanel(false);
		Assert.True(panels.TryShowFinancesPanelGroupPanel(FinancesPanelGroupTabType.Exchange));
		AssertNearCapTap(state, GamePanelType.GoldExchangePanel, "0DesiredSilver", ResourceType.Food, "1DesiredFood", 25, "2");
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>The first target tapped and More four times, the near target's room set to `room`, the near target tapped:
	/// the amount shown and Exchange enabled.</summary>
	static void AssertNearCapTap(ClientRealmState state, GamePanelType type, string first, ResourceType near, string nearButton, int room, string amount)
	{
		Transform panel = state.UIManager.GamePanelManager.GetPanel(type).Transform;
		Host.Step();
		Tap(panel, first);
		for (int i = 0; i < 4; i++)
		{
			Tap(panel, "MoreButton");
			Host.Step();
		}
		state.AddPlayerResource(near, state.GetResourceLimit(near) - room - state.GetResourceAmount(near));

		Tap(panel, nearButton);
		Host.Step();
		Assert.Equal(amount, panel.FindIncludingInactive("ExchangeAmountLabel").GetComponent<UILabel>().text);
		Assert.True(panel.FindIncludingInactive("ExchangeButton").GetComponent<UIButton>().isEnabled);
	}

	/// <summary>A tap on the panel's button, enabled or not.</summary>
	static void Tap(Transform panel, string button)
	{
		panel.FindIncludingInactive(button).GetComponent<UIButtonClick>().Execute();
	}
}
