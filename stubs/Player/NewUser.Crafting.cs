// The tapper's "crafting" flow (--new-user crafting): a lord back in his realm, as the realm box's settings make
// him (GAMESERVER_LORDLEVEL 3, GAMESERVER_WATERBLOCKED; stubs/GameServer/RealmProgress.cs), does the realm's progress
// and crafting actions by their buttons: the blocked water source's icon, unblocked; on the setups' portrait and
// crest, the next background bought (Next, Buy; on a new realm, without the gold, the game shows the shop's
// shortcuts), then Previous and Confirm; the missions' challenging mission changed, and the next quest battle fought
// to its result; the blacksmiths (stubs/GameServer/RealmBuildings.cs): the weapon made given to the first unit
// listed, the amulet picked up, the scrap given up, and the weapon not yet begun given up for the crafting menu's
// first equipment, whose crafting panel starts a stage and a master's stage. It decides nothing for the game.
using System;
using KingdomsClient;
using KingdomsGameServer;
using UnityEngine;

namespace KingdomsPlayer
{
	public partial class NewUser
	{
		void AddCraftingTaps()
		{
			AddTrialTaps();
			Add("see the realm", () => Realm != null ? Nothing : null);

			// The blocked water source: the advisor says so; its icon asks first, and Confirm unblocks it.
			AddSeen(GamePanelType.AdvisorPanel);
			AddClose(GamePanelType.AdvisorPanel, GamePanelType.AdvisorPanel, false, "Confirm");
			Add("tap the blocked water source's icon", BlockedWaterSourceIcon);
			AddSeen(GamePanelType.SimpleConfirmationPanel);
			AddClose(GamePanelType.SimpleConfirmationPanel, GamePanelType.SimpleConfirmationPanel, false, "Confirm");

			// The portrait's and the crest's next background, bought; the setups button opens the army's tab first. Each is
			// the lord's first choice, which hides the other tabs until its Confirm.
			Add("tap the realm menu's setups button", () => IsOpen(GamePanelType.RealmMenuPanel) ? Click("RealmMenuNode", "SetupsButton") : null);
			AddSeen(GamePanelType.ArmySetupPanel);
			Add("tap the setups' portrait tab", () => Click("Tab2", "Icon"));
			AddSeen(GamePanelType.PortraitSetupPanel);
			AddBuy(GamePanelType.PortraitSetupPanel, "Background");
			AddClose(GamePanelType.SetupsPanelGroupPanel, GamePanelType.PortraitSetupPanel, false, "Confirm");
			Add("tap the realm menu's setups button", () => IsOpen(GamePanelType.RealmMenuPanel) ? Click("RealmMenuNode", "SetupsButton") : null);
			AddSeen(GamePanelType.ArmySetupPanel);
			Add("tap the setups' crest tab", () => Click("Tab3", "Icon"));
			AddSeen(GamePanelType.CrestSetupPanel);
			AddBuy(GamePanelType.CrestSetupPanel, "Background");
			AddClose(GamePanelType.SetupsPanelGroupPanel, GamePanelType.CrestSetupPanel, false, "Confirm");

			// The missions: the challenging one selected on the map and changed; Exit goes back to the battles.
			Add("tap the realm menu's battles button", () => IsOpen(GamePanelType.RealmMenuPanel) ? Click("RealmMenuNode", "BattlesButton") : null);
			AddSeen(GamePanelType.BattleTypePanel);
			Add("tap the missions", () => Click("BattleTypeNode", "BattleType0"));
			AddSeen(GamePanelType.MissionsBattlePanel);
			Add("tap the challenging mission's pip", () => Pip(MissionType.Challenging));
			Add("tap the missions' Change button", () => ClickIn(GamePanelType.MissionsBattlePanel, "ChangeButton"));
			AddClose(GamePanelType.MissionsBattlePanel, GamePanelType.MissionsBattlePanel, false, "Exit");
			// The quest battles: the battle quest's next battle, fought; its statistics and result confirmed.
			AddSeen(GamePanelType.BattleTypePanel);
			Add("tap the quest battles", () => Click("BattleTypeNode", "BattleType1"));
			AddSeen(GamePanelType.QuestBattlePanel);
			Add("fight the next quest battle", () => ClickIn(GamePanelType.QuestBattlePanel, "BattleButton"));
			Add("close the battle's statistics", () => Click("StatisticsPanel", "Confirm"));
			Add("confirm the post-battle panel", () => IsOpen(GamePanelType.PostBattlePanel) ? Click("PostBattleNode", "Confirm") : null);
			AddHidden(GamePanelType.PostBattlePanel);
			// The realm, loaded again, tells of the water source still blocked (the realm box only acknowledged).
			AddSeen(GamePanelType.AdvisorPanel);
			AddClose(GamePanelType.AdvisorPanel, GamePanelType.AdvisorPanel, false, "Confirm");

			// The blacksmiths, each in turn the realm's crafting cell: the weapon made, given to the first unit listed.
			AddCraftButton("weapon", RealmBuildings.WeaponSmithX, RealmBuildings.WeaponSmithY);
			AddClose(GamePanelType.CraftingItemPanel, GamePanelType.CraftingItemPanel, false, "Confirm");
			AddSeen(GamePanelType.EquipmentCraftingResultPanel);
			Add("tap the first unit listed", () => ClickRow(GamePanelType.EquipmentCraftingResultPanel, "Grid"));
			AddClose(GamePanelType.EquipmentCraftingResultPanel, GamePanelType.EquipmentCraftingResultPanel, false, "Equip");
			// The amulet made, picked up; the scrap, given up.
			AddCraftButton("amulet", RealmBuildings.AmuletSmithX, RealmBuildings.AmuletSmithY);
			AddClose(GamePanelType.CraftingItemPanel, GamePanelType.CraftingItemPanel, false, "Confirm");
			AddSeen(GamePanelType.CraftingResultPanel);
			AddClose(GamePanelType.CraftingResultPanel, GamePanelType.CraftingResultPanel, false, "Confirm");
			AddCraftButton("scrap", RealmBuildings.ScrapSmithX, RealmBuildings.ScrapSmithY);
			AddClose(GamePanelType.CraftingItemPanel, GamePanelType.CraftingItemPanel, false, "Confirm");
			AddSeen(GamePanelType.CraftingFailedPanel);
			AddClose(GamePanelType.CraftingFailedPanel, GamePanelType.CraftingFailedPanel, false, "Confirm");
			// The weapon not yet begun, given up for the crafting menu's first equipment: a stage and a master's stage.
			AddCraftButton("chosen weapon", RealmBuildings.ChosenSmithX, RealmBuildings.ChosenSmithY);
			AddClose(GamePanelType.CraftingItemPanel, GamePanelType.CraftingItemPanel, false, "Back");
			AddSeen(GamePanelType.CraftingMenuPanel);
			Add("tap the crafting menu's first equipment", () => ClickRow(GamePanelType.CraftingMenuPanel, "EquipmentsGrid"));
			Add("tap the crafting menu's Start button", () => ClickIn(GamePanelType.CraftingMenuPanel, "Start"));
			AddSeen(GamePanelType.CraftingItemPanel);
			Add("tap the Craft button", () => ClickIn(GamePanelType.CraftingItemPanel, "CraftButton"));
			Add("tap the Master Craft button", () => ClickIn(GamePanelType.CraftingItemPanel, "MasterCraftButton"));

			Add("tap the crafting item's Back button", () => ClickIn(GamePanelType.CraftingItemPanel, "Back"));
			AddClose(GamePanelType.CraftingMenuPanel, GamePanelType.CraftingMenuPanel, false, "Exit");

			Add("crafting done", () => Nothing);
		}

		/// <summary>The row's Next (the next variation), its Buy (its price said), what the game answers (a message, or
		/// none within two seconds), and its Previous (the variation before, so Confirm takes it).</summary>
		void AddBuy(GamePanelType panel, string row)
		{
			Add("tap the " + row + "'s Next button", () => ClickAt(panel, row + "/Next"));
			Add("tap the " + row + "'s Buy button", () =>
			{
				Action buy = ClickAt(panel, row + "/Buy");
				return buy == null ? null : () =>
				{
					Transform node = Panels.GetPanel(panel).Transform;
					Debug.Log("[NewUser] buy " + row + " " + Label(node, row + "/VariationName") + " for " + Label(node, row + "/Buy/Gold/Label"));
					buy();
				};
			});
			Add("see the game's answer", () => IsShown("ShopShortcutsNode") ? () => Debug.Log("[NewUser] the shop's shortcuts show")
				: ReadMessage() ?? (Time.realtimeSinceStartup - m_tappedAt > 2f ? () => Debug.Log("[NewUser] no message") : null));
			Add("tap the " + row + "'s Previous button", () => ClickAt(panel, row + "/Previous"));
		}

		/// <summary>A click on the active button at the path inside the panel.</summary>
		static Action ClickAt(GamePanelType type, string path)
		{
			Transform node = IsOpen(type) ? TransformHelpers.FindIncludingInactive(Panels.GetPanel(type).Transform, path) : null;
			UIButtonClick button = node != null ? node.GetComponent<UIButtonClick>() : null;
			if (button == null || !node.gameObject.activeInHierarchy || button.OnClicked == null) return null;
			return () => node.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>A click on the missions map's pip of the mission.</summary>
		static Action Pip(MissionType mission)
		{
			foreach (BattlePip pip in FindObjectsOfType<BattlePip>())
				if (pip.MissionType == mission && pip.gameObject.activeInHierarchy)
					return () => pip.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			return null;
		}

		/// <summary>A click on the blocked water source's icon (its frame's).</summary>
		static Action BlockedWaterSourceIcon()
		{
			foreach (UIButtonClick button in FindObjectsOfType<UIButtonClick>())
				if (button.name == "Frame" && button.gameObject.activeInHierarchy && button.OnClicked != null && button.OnClicked.Target is BlockedWaterSourceGridCellIcon)
					return () => button.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			return null;
		}
	}
}
