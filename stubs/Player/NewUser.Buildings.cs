// The tapper's "buildings" flow (--new-user buildings): a new player reaches the realm (a trial, the terms) and opens
// the panels of the second town's buildings (stubs/GameServer/RealmBuildings.cs) the way the game opens them: the
// market's Exchange and the church's Pledge buttons, and the Craft button of each blacksmith in turn, the realm's
// crafting cell once the one before has been dealt with: the weapon made (seen, Sell asked and cancelled, then sold),
// the amulet made (picked up), the scrap (given up), then the weapon not yet begun, whose Back shows the crafting menu,
// whose Start shows its crafting panel again. Each panel is seen active and closed with its own Exit/Back/Confirm/
// Cancel (or Sell, which gives way to the sale). It decides nothing for the game.
using System;
using KingdomsClient;
using KingdomsGameServer;
using UnityEngine;

namespace KingdomsPlayer
{
	public partial class NewUser
	{
		void AddBuildingsTaps()
		{
			AddTrialTaps();
			Add("see the realm's menu", () => Realm != null && IsOpen(GamePanelType.RealmMenuPanel) ? Nothing : null);

			// The market's and the church's buttons.
			Add("tap the market", () => TapCell(r => Cell(r, RealmBuildings.MarketX, RealmBuildings.MarketY)));
			AddSeen(GamePanelType.StructureOptionsPanel);
			Add("tap the market's exchange button", () => Click("StructureOptionsNode", "ExchangeMenu"));
			AddSeen(GamePanelType.MarketExchangePanel);
			AddClose(GamePanelType.MarketExchangePanel, GamePanelType.MarketExchangePanel, false, "Exit");
			Add("tap the church", () => TapCell(r => Cell(r, RealmBuildings.ChurchX, RealmBuildings.ChurchY)));
			AddSeen(GamePanelType.StructureOptionsPanel);
			Add("tap the church's pledge button", () => Click("StructureOptionsNode", "PledgeMenu"));
			AddSeen(GamePanelType.ChurchPledgePanel);
			AddClose(GamePanelType.ChurchPledgePanel, GamePanelType.ChurchPledgePanel, false, "Exit");

			// The blacksmiths, each in turn the realm's crafting cell, whose Craft button shows its item's crafting
			// panel. The weapon made: Confirm shows the result; Sell asks first and Cancel comes back; then sold.
			AddCraftButton("weapon", RealmBuildings.WeaponSmithX, RealmBuildings.WeaponSmithY);
			AddClose(GamePanelType.CraftingItemPanel, GamePanelType.CraftingItemPanel, false, "Confirm");
			AddSeen(GamePanelType.EquipmentCraftingResultPanel);
			AddClose(GamePanelType.EquipmentCraftingResultPanel, GamePanelType.EquipmentCraftingResultPanel, false, "Sell");
			AddSeen(GamePanelType.SellCraftingItemPanel);
			AddClose(GamePanelType.SellCraftingItemPanel, GamePanelType.SellCraftingItemPanel, false, "Cancel");
			AddSeen(GamePanelType.EquipmentCraftingResultPanel);
			AddClose(GamePanelType.EquipmentCraftingResultPanel, GamePanelType.EquipmentCraftingResultPanel, false, "Sell");
			AddSeen(GamePanelType.SellCraftingItemPanel);
			AddClose(GamePanelType.SellCraftingItemPanel, GamePanelType.SellCraftingItemPanel, false, "Confirm");
			// The amulet made, picked up; the scrap, given up; the weapon not yet begun: Back gives it up and shows the
			// crafting menu, where an item chosen and Start show its crafting panel again; Back, then the menu's Exit.
			AddAmuletScrapAndChosenWeaponTaps();
			AddClose(GamePanelType.CraftingItemPanel, GamePanelType.CraftingItemPanel, false, "Back");
			AddSeen(GamePanelType.CraftingMenuPanel);
			AddClose(GamePanelType.CraftingMenuPanel, GamePanelType.CraftingMenuPanel, false, "Exit");

			Add("buildings done", () => Nothing);
		}

		/// <summary>The amulet made, picked up; the scrap, given up; the weapon not yet begun, given up (Back) for the
		/// crafting menu, where its first equipment chosen and Start show its crafting panel.</summary>
		void AddAmuletScrapAndChosenWeaponTaps()
		{
			AddCraftButton("amulet", RealmBuildings.AmuletSmithX, RealmBuildings.AmuletSmithY);
			AddClose(GamePanelType.CraftingItemPanel, GamePanelType.CraftingItemPanel, false, "Confirm");
			AddSeen(GamePanelType.CraftingResultPanel);
			AddClose(GamePanelType.CraftingResultPanel, GamePanelType.CraftingResultPanel, false, "Confirm");
			AddCraftButton("scrap", RealmBuildings.ScrapSmithX, RealmBuildings.ScrapSmithY);
			AddClose(GamePanelType.CraftingItemPanel, GamePanelType.CraftingItemPanel, false, "Confirm");
			AddSeen(GamePanelType.CraftingFailedPanel);
			AddClose(GamePanelType.CraftingFailedPanel, GamePanelType.CraftingFailedPanel, false, "Confirm");
			AddCraftButton("chosen weapon", RealmBuildings.ChosenSmithX, RealmBuildings.ChosenSmithY);
			AddClose(GamePanelType.CraftingItemPanel, GamePanelType.CraftingItemPanel, false, "Back");
			AddSeen(GamePanelType.CraftingMenuPanel);
			Add("tap the crafting menu's first equipment", () => ClickRow(GamePanelType.CraftingMenuPanel, "EquipmentsGrid"));
			Add("tap the crafting menu's Start button", () => ClickIn(GamePanelType.CraftingMenuPanel, "Start"));
			AddSeen(GamePanelType.CraftingItemPanel);
		}

		static ClientGridCell Cell(ClientRealm realm, int x, int y)
		{
			return (ClientGridCell)realm.ClientRealmState.HexGrid.GetCell(x, y);
		}

		/// <summary>The blacksmith tapped, its options, and its Craft button, which shows its item's crafting panel.</summary>
		void AddCraftButton(string item, int x, int y)
		{
			Add("tap the " + item + "'s blacksmith", () => TapCell(r => Cell(r, x, y)));
			AddSeen(GamePanelType.StructureOptionsPanel);
			Add("tap the blacksmith's craft button", () => Click("StructureOptionsNode", "CraftMenu"));
			AddSeen(GamePanelType.CraftingItemPanel);
		}
	}
}
