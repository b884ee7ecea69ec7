using System.Collections.Generic;
using Xunit;

/// <summary>The panels that only the realm's content opens, from the start command with the tapper's content flow
/// (stubs/Player/NewUser.Content.cs) and a lord of the fourth level: the sheep's options (a cell with grazers
/// selected), the enemy tower's panel (the tower joined to the castle by its road) and the masters to assign to
/// the barracks (its options' masters button); each is active and closes as the game closes it.</summary>
public class RealmContentTests
{
	[Fact]
	public void ContentPanelsOpenAsTheGameOpensThemAndClose()
	{
		List<string> log = FlowTests.RunPlayer("[NewUser] content done", 200, "content", null,
			new Dictionary<string, string> { { "GAMESERVER_LORDLEVEL", "4" } });

		FlowTests.AssertInOrder(log, "(ConnectCompleted)", "[NewUser] GrazerOptionsPanel is open", "realm box: GrazerAction OK",
			"[NewUser] GrazerOptionsPanel is closed", "[NewUser] EnemyTowerPanel is open", "[NewUser] EnemyTowerPanel is closed",
			"[NewUser] MastersAssignmentPanel is open", "realm box: AssignMaster acknowledged", "[NewUser] MastersAssignmentPanel is closed",
			"[NewUser] content done");
		Assert.DoesNotContain(log, line => line.Contains("Exception") || line.StartsWith("Error: [NewUser]"));
	}
}
