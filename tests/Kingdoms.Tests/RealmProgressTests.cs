using System;
using System.Collections.Generic;
using Xunit;

/// <summary>The realm's progress actions, from the start command with the tapper's progress flow
/// (stubs/Player/NewUser.Progress.cs) for a lord back in his realm at the fifth level who has completed quests and a
/// master's demands (GAMESERVER_LORDLEVEL=5, GAMESERVER_COMPLETED): each order the taps send, with its values, in
/// the realm box's trace (GAMESERVER_TRACE=1), and the panels' harmless mistakes, a message and no order.</summary>
public class RealmProgressTests
{
	/// <summary>One run of the flow serves every test.</summary>
	static readonly Lazy<List<string>> ms_log = new Lazy<List<string>>(() => FlowTests.RunPlayer("[NewUser] progress done", 200, "progress", null,
		new Dictionary<string, string> { { "GAMESERVER_TRACE", "1" }, { "GAMESERVER_LORDLEVEL", "5" }, { "GAMESERVER_COMPLETED", "1" } }));

	static List<string> Log()
	{
		List<string> log = ms_log.Value;
		Assert.DoesNotContain(log, line => line.Contains("Exception") || line.StartsWith("Error: [NewUser]"));
		return log;
	}

	/// <summary>The lines from the first containing `from` to the next containing `to`.</summary>
	static List<string> Between(List<string> log, string from, string to)
	{
		int start = log.FindIndex(line => line.Contains(from));
		int end = log.FindIndex(start + 1, line => line.Contains(to));
		Assert.True(start >= 0 && end > start, "no \"" + from + "\" then \"" + to + "\"");
		return log.GetRange(start, end - start);
	}

	[Fact]
	public void TheTowersTributeOpensTheNextRegion()
	{
		List<string> log = Log();

		FlowTests.AssertInOrder(log, "[NewUser] EnemyTowerPanel is open", "[NewUser] tap Use Renown", "[NewUser] the message bar says: Win a Mission",
			"[NewUser] tap Pay Tribute", "OpenNextRegion;2;10;True", "[NewUser] EnemyTowerPanel is closed");
		Assert.DoesNotContain(Between(log, "[NewUser] tap Use Renown", "[NewUser] tap Pay Tribute"), line => line.Contains("OpenNextRegion"));
	}

	[Fact]
	public void TheRaidersTakeATribute()
	{
		FlowTests.AssertInOrder(Log(), "[NewUser] EnemyInvaderPanel is open", "[NewUser] tap the raiders' Tribute", "TributeInvader;12;9",
			"[NewUser] EnemyInvaderPanel is closed", "[NewUser] progress done");
	}

	[Fact]
	public void CompletedQuestsRewardsAreOfferedAndTaken()
	{
		List<string> log = Log();

		FlowTests.AssertInOrder(log, "QuestRewardOffered;Kings_Path1_Quest2", "[NewUser] the celebration offers: Quest Complete, Attain lord level 5, 20",
			"QuestRewardAccepted;Kings_Path1_Quest2");
		FlowTests.AssertInOrder(log, "QuestRewardOffered;StandInQuest", "[NewUser] the celebration offers: Quest Complete, StandInQuest, 20",
			"QuestRewardAccepted;StandInQuest");
	}

	[Fact]
	public void AMastersObjectiveStartsAndACompletedMasterIsTaken()
	{
		List<string> log = Log();

		FlowTests.AssertInOrder(log, "CompleteMasterOffered;Overseer", "[NewUser] the celebration offers: Demand Fulfilled", "CompleteMasterAccepted;Overseer");
		FlowTests.AssertInOrder(log, "[NewUser] tap Fulfil Demand for the overseer", "[NewUser] the message bar says: Demands have been fulfilled.",
			"[NewUser] tap Fulfil Demand for the knight instructor", "StartMasterObjective;KnightInstructor", "[NewUser] the knight instructor's objective is under way",
			"[NewUser] tap Fulfil Demand again", "[NewUser] the message bar says: Already fulfilling demands.", "[NewUser] MastersSetupPanel is closed");
		Assert.Single(log, line => line.Contains("StartMasterObjective;"));
	}
}
