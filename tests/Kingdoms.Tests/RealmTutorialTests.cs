using System;
using System.Collections.Generic;
using Xunit;

/// <summary>A new player's realm tutorial from the start (the tapper's flow "tutorial"): the client runs the
/// script, the realm box stand-in keeps the player's place in it.</summary>
public class RealmTutorialTests
{
	/// <summary>The first sections: the advisor's first texts in the player's language, each closed; the river
	/// cell asked for, where a tap on the cell beside it moves nothing on; the construction tab, the dam and its
	/// confirmation; each step taken sent as TutorialAdvance and answered with the next place.</summary>
	[Fact]
	public void NewRealmWalksThePlayerThroughTheTutorialsFirstSections()
	{
		List<string> log = FlowTests.RunPlayer("Buttons/Raising", 240, "tutorial");

		FlowTests.AssertInOrder(log, "(ConnectCompleted)",
			"[NewUser] the advisor says: Welcome home", "AdvisorPanel/Confirm", "realm box: TutorialAdvance to step 9",
			"[NewUser] the advisor says: One of our Dams broke", "AdvisorPanel/Confirm", "realm box: TutorialAdvance to step 12",
			"[NewUser] the advisor says: It must be rebuilt", "AdvisorPanel/Confirm", "realm box: TutorialAdvance to step 15",
			"[NewUser] a mistake: tap the cell", "[NewUser] tap the lit cell 3,9", "realm box: TutorialAdvance to step 17",
			"ConstructionOptionsPanel/3ConstructionTab", "realm box: TutorialAdvance to step 19",
			"ConstructionOptionsPanel/Buttons/Dam", "realm box: TutorialAdvance to step 21",
			"ConstructionPopupNode/ActionConfirm", "realm box: TutorialAdvance to step 23",
			"[NewUser] the advisor says: The Dam will hold", "AdvisorPanel/Confirm", "realm box: TutorialAdvance to step 29");
		// The tap beside the lit cell takes the tutorial nowhere: the next tap is the lit cell's, with no
		// TutorialAdvance between.
		int mistake = log.FindIndex(line => line.Contains("[NewUser] a mistake"));
		int next = log.FindIndex(mistake + 1, line => line.Contains("[NewUser] tap"));
		Assert.Contains("tap the lit cell 3,9", log[next]);
		Assert.DoesNotContain(log.GetRange(mistake, next - mistake), line => line.Contains("TutorialAdvance"));
		Assert.DoesNotContain(log, line => line.Contains("Exception"));
	}

	/// <summary>From the restore point before the bandit camp (GAMESERVER_TUTORIAL 16): the camp's battle is the
	/// battle box's tutorial battle, which the battle tutorial walks through.</summary>
	[Fact]
	public void TheTutorialsBattleRunsTheBattleTutorial()
	{
		List<string> log = Run("16", "[NewUser] the battle advisor says", 240);

		FlowTests.AssertInOrder(log, "[NewUser] tap the lit cell 12,9", "StructureOptionsPanel/Battle", "realm box: PvE battle Tutorial",
			"battle box: starting the battle", "[NewUser] the battle advisor says: The bandits were caught off guard");
	}

	/// <summary>From the restore point after the bandit camp's battle (GAMESERVER_TUTORIAL 17): the realm tutorial
	/// goes on from the battle's result, through the honour level's celebration and the army and unit panels,
	/// to its end.</summary>
	[Fact]
	public void AfterTheBattleTheRealmTutorialGoesOnToItsEnd()
	{
		List<string> log = Run("17", "realm box: the tutorial is complete", 240);

		FlowTests.AssertInOrder(log, "(ConnectCompleted)", "[NewUser] the advisor says: Well fought",
			"realm box: TutorialAdvance to step 349", "CelebrationPanel/Base/Confirm", "ArmySetupPanel/Grid/001 Swordsmen",
			"ArmySetupPanel/CenterButtons/0Details", "UnitCustomizationPanel/0StatButton", "UnitCustomizationPanel/2UpgradeButton",
			"UnitCustomizationPanel/BackOrExit", "ArmySetupButtons/Confirm", "realm box: the tutorial is complete");
		Assert.DoesNotContain(log, line => line.Contains("Exception") || line.StartsWith("Warning"));
	}

	/// <summary>The tutorial flow from the restore point given.</summary>
	static List<string> Run(string restorePoint, string until, int seconds)
	{
		Environment.SetEnvironmentVariable("GAMESERVER_TUTORIAL", restorePoint);
		try { return FlowTests.RunPlayer(until, seconds, "tutorial"); }
		finally { Environment.SetEnvironmentVariable("GAMESERVER_TUTORIAL", null); }
	}
}
