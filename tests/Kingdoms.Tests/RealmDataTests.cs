using System.Collections.Generic;
using Xunit;

/// <summary>A new player's realm from the start with the realmdata flow (stubs/Player/NewUser.RealmData.cs).</summary>
public class RealmDataTests
{
	/// <summary>Houses built from the construction menu of a cell beside the castle, then the raider camp attacked from
	/// its invader panel: the battle box's battle against it, and back to the realm.</summary>
	[Fact]
	public void NewUserBuildsThenAttacksTheRaiderCampFromItsPanel()
	{
		List<string> log = FlowTests.RunPlayer("[NewUser] see the realm again", 200, "realmdata");

		FlowTests.AssertInOrder(log, "(ConnectCompleted)", "[NewUser] build the houses", "realm box: StartConstruction acknowledged",
			"[NewUser] attack the raiders", "at the raider camp", "battle box: battle over",
			"[NewUser] close the battle's statistics", "(ConnectCompleted)", "[NewUser] see the realm again");
		Assert.DoesNotContain(log, line => line.StartsWith("Exception"));
	}
}
