using System.Collections.Generic;
using Xunit;

/// <summary>The panels of the realm's buildings, from the start command with the tapper's buildings flow
/// (stubs/Player/NewUser.Buildings.cs): the market's exchange, the church's pledge, and each blacksmith's crafting
/// panels as its Craft button opens them, each active and closed with its own button; an item sold, picked up or
/// given up is gone, so the next blacksmith is the realm's crafting cell.</summary>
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
}
