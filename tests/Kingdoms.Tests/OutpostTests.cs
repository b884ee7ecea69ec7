using System.Collections.Generic;
using System.Threading.Tasks;
using Xunit;

/// <summary>The Viking outpost: a new user's visit to it and back, against the server stand-ins.</summary>
public class OutpostTests
{
	/// <summary>From the start with the outpost's taps, at the honour level that unlocks the outposts: a longship bought
	/// (SaveOutpostOptin 0) and the ticket held; Visit gets the outpost's session, whose Connect builds the outpost realm
	/// with its discovered panel; a shipment (MakeShipment), the leaderboard and the user info; the return cancelled
	/// leaves the player in the outpost, confirmed brings the home realm back on the home session. With the outpost
	/// ended (GAMESERVER_OUTPOSTENDED), its complete panel shows instead, and its Confirm goes home.</summary>
	[Fact]
	public void NewUserVisitsTheOutpostAndReturns()
	{
		Task<List<string>> ended = Task.Run(() => FlowTests.RunPlayer("[NewUser] outpost done", 200, "outpost", null,
			new Dictionary<string, string> { { "GAMESERVER_LORDLEVEL", "5" }, { "GAMESERVER_OUTPOSTENDED", "1" }, { "GAMESERVER_TRACE", "1" } }));
		List<string> log = FlowTests.RunPlayer("[NewUser] outpost done", 200, "outpost", null,
			new Dictionary<string, string> { { "GAMESERVER_LORDLEVEL", "5" }, { "GAMESERVER_TRACE", "1" } });

		FlowTests.AssertInOrder(log, "built the realm (ConnectCompleted)", "[NewUser] tap the battles' outposts button", "\\nUpdateVikingOutpostDetails;0",
			"[NewUser] buy a longship", "\\nSaveOutpostOptin;0", "[NewUser] see the ticket held", "[NewUser] tap Go to outpost", "\\nVisitOutpost",
			"-outpost (AlternativeRealmCreated)", "\\nConnect;", "connects to the outpost", "built the outpost (ConnectCompleted)",
			"in the outpost realm, its outpost at 8,8", "OutpostDiscoveredNode Header/Title: Outpost0 Discovered", "OutpostCargoMenu, OutpostLeaderboardMenu",
			"ShipmentsMade/Amount: 0", "[NewUser] make a shipment", "\\nMakeShipment", "\\nUpdateVikingOutpostDetails;0", "| 1 Sigrid 3 | 2 Ragnar 1",
			"OutpostUserInfoNode Flag/Label: ", "[NewUser] cancel the return", "[NewUser] return to the realm", "\\nConnect;",
			"connects; sending the realm", "built the realm (ConnectCompleted)", "[NewUser] in the home realm again");
		int cancelled = log.FindIndex(line => line.Contains("[NewUser] cancel the return"));
		Assert.DoesNotContain(log.GetRange(cancelled, log.FindIndex(line => line.Contains("[NewUser] return to the realm")) - cancelled), line => line.Contains("Connect;"));
		Assert.DoesNotContain(log, line => line.StartsWith("Exception"));

		FlowTests.AssertInOrder(ended.Result, "[NewUser] tap Go to outpost", "built the outpost (ConnectCompleted)", "OutpostCompleteNode Header/Title: Viking Outpost Complete",
			"[NewUser] confirm the complete panel", "built the realm (ConnectCompleted)", "[NewUser] in the home realm again");
		Assert.Contains(ended.Result, line => line.Contains("Lord Sigrid has earned the title of 'Pathfinder'.; ActionDesc: Made 3 shipments"));
		Assert.DoesNotContain(ended.Result, line => line.Contains("OutpostDiscoveredNode") || line.StartsWith("Exception"));
	}
}
