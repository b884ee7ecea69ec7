using System.Collections.Generic;
using KingdomsClient;
using KingdomsGameServer;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The realm's screens, from the start command with the tapper's panels flow (stubs/Player/NewUser.Panels.cs):
/// each opens the way the game opens it (a cell or a button tapped, a tab, otherwise the GamePanelManager call that the
/// realm or another panel makes), is active, and closes with its own Close/Back; a realm button's click posts its sound;
/// the locked tabs and battle types say why; the crest and portrait each change one attribute and Confirm sends them;
/// the options' language buttons switch the game between its four languages.</summary>
[Collection("Engine")]
public class RealmPanelsTests
{
	/// <summary>What the flow sees, in order ("X" alone: X is open, then X is closed).</summary>
	const string Seen =
		"QuestsInfoPanel is open|StructureOptionsPanel is open|CellInfoPanel is open|TrainWorkersPanel|CourtAdvisorsPanel|UpgradeBuildingPanel|DemolishPanel|QuestDetailsPanel|" +
		"heard realm_ui_generic_click|SetupsPanelGroupPanel is open|ArmySetupPanel is open|RealmMenuPanel is closed|UserInfoPanel is closed|" +
		"UnitCustomizationPanel is open|SimpleConfirmationPanel|UnitCustomizationPanel is closed|AdvanceConfirmationPanel|PowerSetupPanel is open|" +
		"the message bar says: Reach Lord level 4 to unlock.|the message bar says: Reach Lord level 2 to unlock.|SetupsPanelGroupPanel is closed|" +
		"RealmMenuPanel is open|UserInfoPanel is open|PortraitSetupPanel|CrestSetupPanel|MastersSetupPanel|FinancesPanelGroupPanel is open|ShopPanel is open|" +
		"GoldExchangePanel is open|ShopVoucherPanel is open|FinancesPanelGroupPanel is closed|BattleTypePanel is open|MissionsBattlePanel|" +
		"the message bar says: Reach Lord level 3 to unlock.|the message bar says: Reach Lord level 5 to unlock.|BattleTypePanel is closed|" +
		"SeasonsPanelGroupPanel is open|SeasonInfoPanel is open|SetSeasonPanel is open|SeasonsPanelGroupPanel is closed|GameMenuPanel is open|" +
		"RegistrationPanel|FriendlyDuelConfirmPanel|FriendlyDuelRequestPanel is open|FriendlyDuelRequestPanel is closed|DisconnectPanel|" +
		"WarningPanel|ConfirmResolutionPanel|KingsPathPanel|RaidersInvadersPanel|RateUsPanel|ConfirmLowerQualityPanel|VikingOutpostsPanel is open|JoinOutpostPanel|VikingOutpostsPanel is open|VikingOutpostsPanel is closed|" +
		"ReturnToRealmPanel|OutpostCargoPanel|OutpostLeaderboardPanel|GameOptionsPanel is open|GameCreditsPanel|TermsOfServicePanel|language English: Language|GameOptionsPanel is closed|" +
		"language French: Langue|GameOptionsPanel is closed|language German: Sprache|GameOptionsPanel is closed|language Spanish: Idioma|" +
		"GameOptionsPanel is closed|GameMenuPanel is open|GameMenuPanel is closed|RecordsPanelGroupPanel is open|RecordsPanelGroupPanel is closed|" +
		"FriendsSetupPanel|panels done";

	[Fact]
	public void RealmPanelsOpenAndCloseAsTheGameOpensThem()
	{
		List<string> log = FlowTests.RunPlayer("[NewUser] panels done", 400, "panels");

		List<string> steps = new List<string> { "(ConnectCompleted)" };
		foreach (string seen in Seen.Split('|'))
			steps.AddRange(seen.Contains(' ') ? new[] { "[NewUser] " + seen } : new[] { "[NewUser] " + seen + " is open", "[NewUser] " + seen + " is closed" });
		FlowTests.AssertInOrder(log, steps.ToArray());
		Assert.Contains(log, line => line.Contains("realm box: ApplyCrestSettings acknowledged"));
		Assert.Contains(log, line => line.Contains("realm box: ApplyPortraitSettings acknowledged"));
		Assert.DoesNotContain(log, line => line.Contains("Exception") || line.StartsWith("Error: [NewUser]"));
	}

	/// <summary>The portrait set up again while the setups show the army's tab (the portrait's OnEnable asks for it):
	/// the portrait's panel is the one shown, and the army's is hidden.</summary>
	[Fact]
	public void APortraitSetUpOnTheArmysTabShowsThePortrait()
	{
		Account account = new Account { TrialName = "trial-portrait" };
		GamePanelManager panels = ClientRealmTests.Run(NewRealm.ClientTuning() + NewRealm.ClientRealm(account) + NewRealm.ClientRealmState(account)).ClientRealmState.UIManager.GamePanelManager;
		panels.TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType.Army);
		for (int i = 0; i < 5; i++) Host.Step();
		panels.RecreatePortrait();
		for (int i = 0; i < 5; i++) Host.Step();
		Assert.True(panels.GetPanel(GamePanelType.PortraitSetupPanel).IsVisible);
		Assert.False(panels.GetPanel(GamePanelType.ArmySetupPanel).IsVisible);
		Assert.Empty(Host.Exceptions);
	}
}
