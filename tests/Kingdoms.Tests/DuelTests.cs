using System.Collections.Generic;
using Xunit;

/// <summary>Duels: a new user's duel from the realm against the server stand-ins, and the duelling rank's rules.</summary>
public class DuelTests
{
	/// <summary>From the start with the duel's taps, at the honour level that unlocks duels: the rank on the realm's
	/// pennant, the duel panel opened from it, a search cancelled (MatchmakingCancelled), a search that finds
	/// the stand-in's opponent, the duel at the battle box (the opponent's orders, one of them late, in the
	/// client's past; the lord's order at the box's step), the box's winner and experience on the statistics,
	/// back in the realm the duel's result on the post-battle panel, and the rank changed once, when it is confirmed, on the pennant.</summary>
	[Fact]
	public void NewUserDuelsFromTheRealmAndWinsAMedal()
	{
		List<string> log = FlowTests.RunPlayer("[NewUser] the duelling rank: 20 with 2", 200, "duel", null,
			new Dictionary<string, string> { { "GAMESERVER_LORDLEVEL", "5" } });

		FlowTests.AssertInOrder(log, "(ConnectCompleted)", "[NewUser] the duelling rank: 20 with 1 medal(s)", "[NewUser] open the duel panel",
			"[NewUser] search for an opponent", "realm box: duel search started",
			"[NewUser] cancel the search", "(MatchmakingCancelled)", "[NewUser] search for an opponent again", "found for a Duel",
			"connects for a Duel", "battle box: starting the battle", "Lord Standin's order ChangeSlot", "arrives late: stamped at step",
			"[NewUser] see two of the opponent's units move beside them", "[NewUser] move a unit beside it",
			"battle box: the lord's order ChangeSlot", "[NewUser] see the unit move", "the lord won", "[NewUser] the statistics: won, ",
			"(ConnectCompleted)", "[NewUser] the post-battle panel: Victory, You defeated Lord Standin, ", "[NewUser] confirm the post-battle panel",
			"realm box: duel result, the lord won; PvP rank v,20,0 -> v,20,1", "[NewUser] close the duelling rank's celebration",
			"[NewUser] the duelling rank: 20 with 2 medal(s)");
		Assert.DoesNotContain(log, line => line.StartsWith("[NewUser] the statistics: won, 0 "));
		Assert.DoesNotContain(log, line => line.StartsWith("Exception"));
	}

	/// <summary>Above rank 17 a lost duel changes nothing; from 17 on it strips a medal, and the bronze the rank,
	/// but never below 17, where the bronze goes and no medal is left.</summary>
	[Fact]
	public void ALostDuelStripsAMedalFromRank17OnNeverBelowIt()
	{
		PVPRank rank = PVPRank.Deserialize("v,18,0");
		rank.Modify(false, false);
		Assert.Equal("v,18,0", PVPRank.Serialize(rank));
		Assert.False(rank.Changed);

		rank = PVPRank.Deserialize("v,17,1");
		rank.Modify(false, true);
		Assert.False(rank.Changed);
		string[] losses = { "v,17,0", "v,17,-1", "v,17,-1" };
		foreach (string after in losses)
		{
			rank.Modify(false, false);
			Assert.Equal(after, PVPRank.Serialize(rank));
		}
		Assert.False(rank.Changed);
		rank.Modify(true, false);
		Assert.Equal("v,17,0", PVPRank.Serialize(rank));

		rank = PVPRank.Deserialize("v,16,0");
		rank.Modify(false, false);
		Assert.Equal("v,17,2", PVPRank.Serialize(rank));
		Assert.True(rank.Changed);
	}

	/// <summary>A won duel with gold moves one rank up, at bronze.</summary>
	[Fact]
	public void AWonDuelWithGoldMovesOneRankUp()
	{
		PVPRank rank = PVPRank.Deserialize("v,20,2");
		rank.Modify(true, false);
		Assert.Equal("v,19,0", PVPRank.Serialize(rank));
	}
}
