using System;
using System.Collections.Generic;
using Xunit;

/// <summary>The army's screens, from the start command with the tapper's army flow (stubs/Player/NewUser.Army.cs) and
/// GAMESERVER_TRACE=1, which logs each order the realm box gets: a new lord's run (the army arranged, a locked slot and
/// an upgrade without experience) and a returning lord's (GAMESERVER_LORDLEVEL=5: heals, upgrades, disband, powers,
/// the church's power), each run once for the facts that read it.</summary>
public class ArmyTests
{
	static readonly Lazy<List<string>> ms_newLord = new Lazy<List<string>>(() => Run(null));
	static readonly Lazy<List<string>> ms_returningLord = new Lazy<List<string>>(() => Run("5"));

	static List<string> Run(string lordLevel)
	{
		Dictionary<string, string> settings = new Dictionary<string, string> { { "GAMESERVER_TRACE", "1" } };
		if (lordLevel != null) settings["GAMESERVER_LORDLEVEL"] = lordLevel;
		List<string> log = FlowTests.RunPlayer("[NewUser] army done", 200, "army", null, settings);
		Assert.DoesNotContain(log, line => line.Contains("Exception") || line.StartsWith("Error: [NewUser]"));
		return log;
	}

	/// <summary>No order reaches the realm box between the two steps' lines.</summary>
	static void AssertNothingSent(List<string> log, string from, string to)
	{
		int start = log.FindIndex(line => line.Contains(from));
		int end = log.FindIndex(start + 1, line => line.Contains(to));
		Assert.True(start >= 0 && end > start, "no \"" + from + "\" then \"" + to + "\"");
		Assert.DoesNotContain(log.GetRange(start, end - start), line => line.Contains("realm box <- Msg"));
	}

	[Fact]
	public void TheArmyIsArrangedByTapsAndALockedSlotSaysWhy()
	{
		List<string> log = ms_newLord.Value;
		// ArmyConfig: the count, then each unit's ID and slot (x, y). The army starts 1 (0,0), 2 (0,1), 3 (0,2), 4 (1,0), 5 (1,1)
		// (the ballista, 6, is out of it: its slot at the back is locked for a new lord).
		FlowTests.AssertInOrder(log, "[NewUser] tap the locked slot (1,2)", "the message bar says: Reach Lord level 2 to unlock.",
			"[NewUser] tap the remove button of the archers at (1,0)", "ArmyConfig;4;1;0;0;2;0;1;3;0;2;5;1;1",
			"[NewUser] tap the empty slot (1,0)", "ArmyConfig;5;1;0;0;2;0;1;3;0;2;5;1;1;4;1;0",
			"[NewUser] drag the swordsmen at (0,0) onto the spearmen at (0,1)", "ArmyConfig;5;3;0;2;5;1;1;4;1;0;1;0;1;2;0;0");
		AssertNothingSent(log, "[NewUser] tap the locked slot (1,2)", "[NewUser] tap the remove button");
	}

	[Fact]
	public void DisbandAndHealsSendTheirOrders()
	{
		FlowTests.AssertInOrder(ms_returningLord.Value, "[NewUser] tap the army's Heal button", "HealUnit;7",
			"[NewUser] tap the army's Heal All button", "HealAllUnits",
			"[NewUser] close AdvanceConfirmationPanel", "DisbandUnitFromBuilding;5;12;3");
	}

	[Fact]
	public void UpgradesSendTheirOrdersAndWithoutExperienceSayWhy()
	{
		FlowTests.AssertInOrder(ms_returningLord.Value, "[NewUser] tap Upgrade for the attack", "UpgradeUnitStat;1;Attack",
			"[NewUser] tap Upgrade for the skill", "UpgradeUnitSkill;1;0;Enrage", "[NewUser] tap Upgrade for the rank", "UpgradeUnitRank;1",
			"[NewUser] close SimpleConfirmationPanel", "ResetUnitSkills;1", "[NewUser] tap Buy", "BuyUnitEquipment;1;0;T1SuperiorWeapon");
		List<string> log = ms_newLord.Value;
		FlowTests.AssertInOrder(log, "[NewUser] tap Upgrade", "the message bar says: Insufficient XP.");
		AssertNothingSent(log, "[NewUser] tap Upgrade", "[NewUser] army done");
	}

	[Fact]
	public void PowersAreAssignedRemovedAndUnlockedAtTheChurch()
	{
		List<string> log = ms_returningLord.Value;
		// PowerConfig: the slots' count, then each slot's power.
		FlowTests.AssertInOrder(log, "[NewUser] tap a power not his, the Swarm", "the message bar says:", "[NewUser] tap the second power slot",
			"PowerConfig;3;WarCry;ShieldWall;None", "[NewUser] tap the War Cry's remove button", "PowerConfig;3;None;ShieldWall;None",
			"[NewUser] PowerSetupPanel is closed", "[NewUser] close ChurchPanel", "UnlockPowerType;5;11;LastStand");
		AssertNothingSent(log, "[NewUser] tap a power not his", "[NewUser] tap the second power slot");
	}
}
