using System.Collections.Generic;
using Xunit;

/// <summary>A friend's duel request, seen and answered: two trial players who are friends on one set of stand-ins.</summary>
public class FriendlyDuelTests
{
	/// <summary>From the start with the friendly duel's taps, at the honour level that unlocks duels: Bertha asks the
	/// player (DuelRequest with the player's id), the realm box sends the player FriendlyDuelRequest, the confirm
	/// panel shows her name and the time left, Accept (DuelRequestConfirm;Accept) sends both StartDuelBattle, each
	/// fights a FriendlyDuel at the battle box, and no rank changes; the player asks Bertha from the friends panel,
	/// she declines and the player's search ends (MatchmakingCancelled) with the game's message; with a unit taken
	/// out of the army, the confirm panel's disabled Accept shows the game's message, and Not ready is her answer.</summary>
	[Fact]
	public void AFriendsDuelRequestIsSeenAcceptedAndDeclined()
	{
		List<string> log = FlowTests.RunPlayer("[NewUser] Bertha hears the answer", 240, "friendlyduel", null,
			new Dictionary<string, string> { { "GAMESERVER_LORDLEVEL", "5" }, { "GAMESERVER_TRACE", "1" } });

		FlowTests.AssertInOrder(log, "[NewUser] see Bertha among the friends", "[NewUser] Bertha asks the player to a friendly duel",
			"\\nDuelRequest;1", "realm box: Bertha asks Lord_trial-",
			"[NewUser] FriendlyDuelConfirmNode Message: Bertha has challenged you to a Friendly Duel. Do you accept?; TimeTitle: Time Left; Time: 59",
			"[NewUser] tap Accept", "\\nDuelRequestConfirm;Accept", "answers Bertha's duel request: Accept",
			"found for a FriendlyDuel of Bertha", "[NewUser] the second player gets StartDuelBattle",
			"battle box: Bertha connects for a FriendlyDuel", "battle box: Lord_trial-", "[NewUser] the statistics: ",
			"[NewUser] confirm the post-battle panel", "(friendly); PvP rank v,20,0 -> v,20,0",
			"[NewUser] the second player acknowledges their duel's result", "(friendly); PvP rank v,20,0 -> v,20,0",
			"[NewUser] tap Duel", "\\nDuelRequest;2", "[NewUser] the second player gets FriendlyDuelRequest 1 60",
			"[NewUser] FriendlyDuelRequestNode Message: Now waiting for Bertha to respond to your request.",
			"\\nDuelRequestConfirm;Decline", "[NewUser] the message bar says: Bertha declined your request.",
			"[NewUser] take the swordsmen at (0,0) out of the army", "\\nArmyConfig;", "[NewUser] read the confirm panel", "[NewUser] tap Accept, disabled",
			"[NewUser] the message bar says: Your army must contain at least 5 non artillery units.",
			"[NewUser] tap Not ready", "\\nDuelRequestConfirm;Postpone", "[NewUser] the second player gets MatchmakingCancelled False Postpone");
		// The player's match is logged by the realm box's thread, Bertha's StartDuelBattle by her own: either may come first.
		FlowTests.AssertInOrder(log, "answers Bertha's duel request: Accept", "found for a FriendlyDuel of Lord_trial-", "battle box: Lord_trial-");
		Assert.DoesNotContain(log, line => line.Contains("(friendly); PvP rank") && !line.Contains("v,20,0 -> v,20,0"));
		Assert.DoesNotContain(log, line => line.StartsWith("Exception"));
	}
}
