using System.Collections.Generic;
using Xunit;

/// <summary>The login screen's menu, from the start command with the tapper's loginmenu flow
/// (stubs/Player/NewUser.LoginMenu.cs): a new player on the start panel opens the settings button's menu and its
/// options, the credits and the legal documents, applies a music volume and a language, and quits.</summary>
public class LoginMenuTests
{
	[Fact]
	public void TheLoginMenuAppliesVolumeAndLanguageAndQuits()
	{
		List<string> log = FlowTests.RunPlayer(null, 200, "loginmenu");

		FlowTests.AssertInOrder(log, "[NewUser] start panel in English: New Player", "[NewUser] tap the settings button",
			"[NewUser] GameMenuNode is shown", "[NewUser] GameOptionsNodeMobile is shown", "[NewUser] GameCreditsNode is shown",
			"[NewUser] GameOptionsNodeMobile is shown", "[NewUser] legal document: Terms of Service: Terms of service of the stand-in servers",
			"[NewUser] GameOptionsNodeMobile is shown",
			// Applied, the slider's volume is the sound engine's and the profile's; moved again and left with Back
			// (the harmless mistake), the previewed volume goes back to the applied one.
			"[NewUser] apply the options", "[NewUser] music volume: sound engine 25, profile 25",
			"[NewUser] music volume: sound engine 75, profile 25", "[NewUser] tap the options' Back button", "[NewUser] GameMenuNode is shown",
			"[NewUser] music volume: sound engine 25, profile 25",
			// The next language applied reloads the login in it, and the previous one back.
			"[NewUser] tap the language's Next button", "[Player] scene Login", "[NewUser] start panel in French: Nouveau joueur",
			"[NewUser] tap the language's Previous button", "[Player] scene Login", "[NewUser] start panel in English: New Player",
			"[NewUser] tap the menu's exit game button", "Application.Quit");
		// The exit game button ends the run.
		Assert.Equal("Application.Quit", log[log.Count - 1]);
		Assert.DoesNotContain(log, line => line.Contains("Exception") || line.StartsWith("Error: [NewUser]"));
	}
}
