using System;
using System.Collections.Generic;
using Xunit;

/// <summary>A new player's realm tutorial from the start (the tapper's flow "tutorial"): the client runs the
/// script, the realm box stand-in keeps the player's place in it.</summary>
public class RealmTutorialTests
{
	/// <summary>From the realm's first step to the tutorial's battle: the advisor's first text in the player's
	/// language, closed; the river cell asked for, where a tap on the cell beside it moves nothing on; each
	/// construction under way, then done, the place held at its WaitConstructionOf meanwhile; the residence's
	/// worker and the felling and prospecting completed with gold; the pickups, the felling icons and the
	/// woodcutter's hold; the barracks' soldier and the church's artefact; the ruins cleared, the road's path and
	/// the bridge; then the bandit camp's battle, which the battle tutorial walks through.</summary>
	[Fact]
	public void NewRealmWalksThePlayerThroughTheTutorialToItsBattle()
	{
		List<string> log = FlowTests.RunPlayer("[NewUser] the battle advisor says", 240, "tutorial");

		FlowTests.AssertInOrder(log, "(ConnectCompleted)",
			"[NewUser] the advisor says: Welcome home", "AdvisorPanel/Confirm", "realm box: TutorialAdvance to step 9",
			"[NewUser] a mistake: tap the cell", "[NewUser] tap the lit cell 3,9", "ConstructionOptionsPanel/Buttons/Dam",
			"ConstructionPopupNode/ActionConfirm", "the tutorial's Construct of Dam at 3,9 started", "realm box: TutorialAdvance to step 24",
			"the tutorial's Construct of Dam at 3,9 done", "the tutorial moves on to step 25",
			"[NewUser] the advisor says: The Dam will hold", "Buttons/Houses", "the tutorial's Construct of Houses at 4,5 done",
			"StructureOptionsPanel/Complete", "the tutorial's CreatingWorker at 4,5 completed with gold",
			"[NewUser] tap the lit cell 4,5", "the tutorial's Worker at 4,5 collected",
			"StructureOptionsPanel/AssignSkilledWorker", "StructureOptionsPanel/Fell", "[NewUser] tap the lit Felling icon on the cell 5,9",
			"the tutorial's Collecting of DecidForest at 5,9 started", "the tutorial's Collecting at 5,9 completed with gold",
			"[NewUser] hold the lit cell 6,8", "the tutorial's Wood at 5,9 collected", "the tutorial's Construct of Lowering at 5,10 done",
			"StructureOptionsPanel/Prospect", "the tutorial's Prospecting at 12,5 completed with gold", "[NewUser] tap the lit cell 12,7",
			"StructureOptionsPanel/Dig", "the tutorial's Digging of Digsite at 12,7 done",
			"the tutorial's Construct of Barracks at 3,7 done", "UnitSelectionPanel/Units/Unit0", "the tutorial's Soldier at 3,7 taken",
			"ArmySetupPanel/RightGrid/card7", "the tutorial's Construct of Church at 3,4 done", "ChurchPanel/Option3",
			"the tutorial's Church at 3,4 taken", "PowerSetupPanel/1LeftPanel/Grid/Item8", "PowerSetupPanel/Confirm",
			"[NewUser] tap the lit cell 7,8", "StructureOptionsPanel/Clear", "the tutorial's Clearing of Ruins at 7,8 done",
			"Buttons/Path", "the tutorial's Construct of Path at 7,8 done", "Buttons/Bridge", "[NewUser] tap the lit Arrow icon",
			"the tutorial's Construct of Bridge at 8,8 done", "[NewUser] tap the lit cell 12,9", "StructureOptionsPanel/Battle",
			"realm box: PvE battle Tutorial", "battle box: starting the battle", "[NewUser] the battle advisor says: The bandits were caught off guard");
		// The tap beside the lit cell takes the tutorial nowhere: the next tap is the lit cell's, with no
		// TutorialAdvance between.
		int mistake = log.FindIndex(line => line.Contains("[NewUser] a mistake"));
		int next = log.FindIndex(mistake + 1, line => line.Contains("[NewUser] tap"));
		Assert.Contains("tap the lit cell 3,9", log[next]);
		Assert.DoesNotContain(log.GetRange(mistake, next - mistake), line => line.Contains("TutorialAdvance"));
		Assert.DoesNotContain(log, line => line.Contains("Exception") || line.StartsWith("Warning"));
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
