using System.Collections.Generic;
using KingdomsClient;
using KingdomsGameServer;
using KingdomsRealm;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The realm's progress and crafting actions by their buttons, from the start command with the tapper's crafting
/// flow (stubs/Player/NewUser.Crafting.cs) and the realm box's settings for a lord back in his realm (honour level 3, a
/// blocked water source): each sends its order with the values chosen; on a new realm, without the gold, the portrait's
/// Buy shows the shop's shortcuts and sends nothing.</summary>
[Collection("Engine")]
public class RealmCraftingTests
{
	[Fact]
	public void TheProgressAndCraftingActionsSendTheirOrders()
	{
		Dictionary<string, string> settings = new Dictionary<string, string> { { "GAMESERVER_LORDLEVEL", "3" }, { "GAMESERVER_WATERBLOCKED", "1" }, { "GAMESERVER_TRACE", "1" } };
		List<string> log = FlowTests.RunPlayer("[NewUser] crafting done", 280, "crafting", null, settings);

		FlowTests.AssertInOrder(log, "(ConnectCompleted)", "[NewUser] tap the blocked water source's icon", "realm box <- Msg 5\\nUnblockWaterSources",
			"[NewUser] buy Background Blue Drape for 100", "UnlockPortraitAttribute;Male;Background;2", "[NewUser] buy Background Plain for 100",
			"UnlockCrestAttribute;Background;0", "[NewUser] tap the challenging mission's pip",
			"[NewUser] tap the missions' Change button", "ChangeMission;1", "[NewUser] fight the next quest battle", "StartNextBattleQuestMission",
			"battle box: battle over", "AcknowledgeBattleResult", "[NewUser] tap the first unit listed", "EquipCraftedItem;6;12;1;",
			"[NewUser] tap the Craft button", "SetCraftingItemToCell;6;11;Troopsequipments;0", "StartCraftStage;6;11;Troopsequipments;0",
			"[NewUser] tap the Master Craft button", "StartMasterCraftStage;6;11;Troopsequipments;0", "[NewUser] crafting done");
		Assert.DoesNotContain(log, line => line.Contains("Exception") || line.StartsWith("Error: [NewUser]"));
	}

	[Fact]
	public void ABuyWithoutTheGoldOnANewRealmShowsTheShopsShortcuts()
	{
		Dictionary<string, string> settings = new Dictionary<string, string> { { "GAMESERVER_WATERBLOCKED", "1" }, { "GAMESERVER_TRACE", "1" } };
		List<string> log = FlowTests.RunPlayer("[NewUser] tap the Background's Previous button", 150, "crafting", null, settings);

		// The game's answer to a price above the gold: the shop's shortcuts to the gold missing.
		FlowTests.AssertInOrder(log, "[NewUser] buy Background Blue Drape for 100", "[NewUser] the shop's shortcuts show", "[NewUser] tap the Background's Previous button");
		Assert.DoesNotContain(log, line => line.Contains("UnlockPortraitAttribute"));
		Assert.DoesNotContain(log, line => line.Contains("Exception"));
	}

	/// <summary>A unit's crafting, started as the unit selection starts it, with its first stage paid: the destroy
	/// asked and cancelled keeps the item at its stage.</summary>
	[Fact]
	public void ACancelledDestroyKeepsTheItemsStage()
	{
		Account account = new Account { TrialName = "trial-crafting" };
		ClientRealmState state = ClientRealmTests.Run(NewRealm.ClientTuning() + NewRealm.ClientRealm(account) + NewRealm.ClientRealmState(account)).ClientRealmState;
		GridCell smith = state.GetBestCraftingBlacksmith();
		GamePanelManager panels = state.UIManager.GamePanelManager;
		panels.TryShowCraftingItemMenuPanel(smith, true, CraftingItemType.MilitaryUnit, (int)UnitType.Swordsmen, null, state.HexGrid.GetCell(NewRealm.CastleX, NewRealm.CastleY));
		// The realm box's answer to the first Craft: the item at its second stage.
		state.ClientCraftingManager.GetCraftingItem(smith).CurrentStageIndex = 1;
		Host.Step();

		Click(panels, GamePanelType.CraftingItemPanel, "DestroyButton");
		Click(panels, GamePanelType.AdvanceConfirmationPanel, "Cancel");
		Host.Step();
		Assert.True(panels.IsPanelVisible(GamePanelType.CraftingItemPanel));
		Assert.Equal(1, state.ClientCraftingManager.GetCraftingItem(smith).CurrentStageIndex);
		Assert.Empty(Host.Exceptions);
	}

	static void Click(GamePanelManager panels, GamePanelType panel, string button)
	{
		GameObject buttonObject = panels.GetPanel(panel).Transform.FindIncludingInactive(button).gameObject;
		buttonObject.GetComponent<UIButtonClick>().OnClicked(buttonObject);
	}
}
