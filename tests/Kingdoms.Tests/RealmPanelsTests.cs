using System.Collections.Generic;
using KingdomsClient;
using Xunit;

/// <summary>The realm's screens, from the start command with the tapper's panels flow (stubs/Player/NewUser.Panels.cs):
/// each opens the way the game opens it, is active, and closes with its own Close/Back; a realm button's click posts
/// its sound; the crest and portrait each change one attribute and Confirm sends them; the options' language buttons
/// switch the game between its four languages. Panels that wait for realm data the realm box doesn't send yet (army,
/// shop, seasons, missions, structures, quests, outposts...) or for other issues' nodes (game menu, registration,
/// construction options) are not in the flow.</summary>
public class RealmPanelsTests
{
	static readonly GamePanelType[] Screens =
	{
		GamePanelType.RecordsPanelGroupPanel, GamePanelType.FriendsSetupPanel, GamePanelType.BattleTypePanel, GamePanelType.PowerSetupPanel, GamePanelType.ShopVoucherPanel,
		GamePanelType.SimpleConfirmationPanel, GamePanelType.AdvanceConfirmationPanel, GamePanelType.DuelBattlePanel, GamePanelType.AdvisorPanel,
		GamePanelType.WarningPanel, GamePanelType.MotdPanel, GamePanelType.CourtAdvisorsPanel, GamePanelType.ConfirmResolutionPanel,
		GamePanelType.KingsPathPanel, GamePanelType.RaidersInvadersPanel, GamePanelType.RateUsPanel, GamePanelType.ConfirmLowerQualityPanel,
		GamePanelType.VikingOutpostsPanel, GamePanelType.ReturnToRealmPanel, GamePanelType.OutpostCargoPanel, GamePanelType.OutpostLeaderboardPanel,
		GamePanelType.CrestSetupPanel, GamePanelType.PortraitSetupPanel, GamePanelType.NameSetupPanel, GamePanelType.CelebrationPanel,
		GamePanelType.AdvisorSmallPanel, GamePanelType.AdvisorVerySmallPanel,
	};

	[Fact]
	public void RealmPanelsOpenAndCloseAsTheGameOpensThem()
	{
		List<string> log = FlowTests.RunPlayer("[NewUser] panels done", 400, "panels");

		List<string> steps = new List<string> { "(ConnectCompleted)", "[NewUser] see the realm's menu, top and user panels",
			"[NewUser] tap the realm menu's records button", "[NewUser] heard realm_ui_generic_click" };
		foreach (GamePanelType type in Screens)
		{
			steps.Add("[NewUser] " + type + " is open");
			steps.Add("[NewUser] " + type + " is closed");
		}
		// The options, its credits and legal documents, then each language applied (the options close) and
		// the language row's title read again.
		steps.AddRange(new[] { "GameOptionsPanel is open", "GameCreditsPanel is open", "GameCreditsPanel is closed", "TermsOfServicePanel is open",
			"TermsOfServicePanel is closed", "[NewUser] language English: Language", "GameOptionsPanel is closed", "[NewUser] language French: Langue",
			"GameOptionsPanel is closed", "[NewUser] language German: Sprache", "GameOptionsPanel is closed", "[NewUser] language Spanish: Idioma",
			"[NewUser] panels done" });
		FlowTests.AssertInOrder(log, steps.ToArray());
		Assert.Contains(log, line => line.Contains("realm box: ApplyCrestSettings acknowledged"));
		Assert.Contains(log, line => line.Contains("realm box: ApplyPortraitSettings acknowledged"));
		Assert.DoesNotContain(log, line => line.Contains("Exception") || line.StartsWith("Error: [NewUser]"));
	}
}
