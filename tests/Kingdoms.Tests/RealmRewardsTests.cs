using System.Collections.Generic;
using KingdomsClient;
using KingdomsGameServer;
using KingdomsRealm;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The screens a lord coming back to his realm is shown, from the start command with the tapper's rewards
/// flow (stubs/Player/NewUser.Rewards.cs) and the realm box's settings for such a lord (his login day, honour level 3,
/// a decade ended): each opens the way the game opens it, is active, and closes with its own button.</summary>
[Collection("Engine")]
public class RealmRewardsTests
{
	[Fact]
	public void TheDailyRewardQuestBattleAndDecadeEndScreensOpenAndClose()
	{
		Dictionary<string, string> settings = new Dictionary<string, string>
		{
			{ "GAMESERVER_LOGINDAY", "3" }, { "GAMESERVER_LORDLEVEL", "3" }, { "GAMESERVER_DECADEEND", "1" },
		};
		List<string> log = FlowTests.RunPlayer("[NewUser] rewards done", 200, "rewards", null, settings);

		FlowTests.AssertInOrder(log, "(ConnectCompleted)", "[NewUser] tap the chest on the castle", "[NewUser] DailyRewardPanel is open",
			"[NewUser] DailyRewardPanel is closed", "[NewUser] the chest is taken", "[NewUser] QuestBattlePanel is open",
			"[NewUser] QuestBattlePanel is closed", "[NewUser] HeroesPanel is open", "[NewUser] DecadeEndPanel is open", "[NewUser] DecadeEndPanel is closed", "[NewUser] rewards done");
		// The chest's Claim sends the pickup, and the decade's Confirm its acceptance.
		Assert.Contains(log, line => line.Contains("realm box: Pickup acknowledged"));
		Assert.Contains(log, line => line.Contains("realm box: the decade's end seen"));
		Assert.DoesNotContain(log, line => line.Contains("Exception") || line.StartsWith("Error: [NewUser]"));
	}

	/// <summary>A duel's new rank celebrated while the lord's level-up waits: the celebration's Confirm shows, so it
	/// can be closed.</summary>
	[Fact]
	public void ARankCelebratedWithALevelUpPendingCanBeConfirmed()
	{
		Account account = new Account { TrialName = "trial-rank" };
		ClientRealmState state = ClientRealmTests.Run(NewRealm.ClientTuning() + NewRealm.ClientRealm(account) + NewRealm.ClientRealmState(account)).ClientRealmState;
		state.ShowLevelUpPending = true;

		GamePanelManager panels = state.UIManager.GamePanelManager;
		panels.TryShowCelebrationPanel(CelebrationType.PVP);
		for (int i = 0; i < 5; i++) Host.Step();
		Assert.True(panels.GetPanel(GamePanelType.CelebrationPanel).Transform.FindIncludingInactive("Confirm").gameObject.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>With three days' rewards listed, the daily rewards show three days; the other sections are hidden,
	/// so none of them can be tapped for a reward that isn't there.</summary>
	[Fact]
	public void DaysWithoutARewardAreHidden()
	{
		Account account = new Account { TrialName = "trial-rewards" };
		ClientRealmState state = ClientRealmTests.Run(NewRealm.ClientTuning() + NewRealm.ClientRealm(account) + NewRealm.ClientRealmState(account)).ClientRealmState;
		for (int day = 0; day < 3; day++)
			state.LoginDailyRewards.Add(new DailyRewards(day, new List<DailyReward> { new DailyReward(ResourceType.Gold, 10) }, day == 0));

		GamePanelManager panels = state.UIManager.GamePanelManager;
		panels.TryShowDailyRewardPanel(new DailyRewardPanelInitialiser(state.HexGrid.GetCell(NewRealm.CastleX, NewRealm.CastleY), 1));
		Host.Step();
		Transform panel = panels.GetPanel(GamePanelType.DailyRewardPanel).Transform;
		Assert.True(panel.FindIncludingInactive("Day3").gameObject.activeSelf);
		Assert.False(panel.FindIncludingInactive("Day4").gameObject.activeSelf);
		Assert.False(panel.FindIncludingInactive("Day6").gameObject.activeSelf);
		Assert.Empty(Host.Exceptions);
	}
}
