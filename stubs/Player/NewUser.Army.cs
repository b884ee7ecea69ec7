// The tapper's "army" flow (--new-user army): the army's screens, from the realm menu's setups button, each action
// tapped to the order it sends. A new lord (the realm box's GAMESERVER_LORDLEVEL unset) arranges his army on the
// army tab: a locked slot tapped (its message), the archers' remove button, the archers from the list put back in
// the empty slot, the swordsmen dragged onto the spearmen (swapped); then a stat upgrade without the experience (the
// game's message). A lord back in his realm (GAMESERVER_LORDLEVEL set: his units have experience, his second
// spearmen are wounded, the Shield Wall is his) heals his wounded spearmen and all, upgrades his first swordsmen's
// attack, skill and rank, resets their skills and buys equipment, disbands his second swordsmen, and on the powers
// tab gives the Shield Wall a slot (a power not his tapped first: the game's message), removes the War Cry and
// confirms; then he unlocks a power at the second town's church, where an artefact waits. Which lord the realm box
// makes him (its setting, read here) decides which of the two the person taps; it decides nothing for the game.
using System;
using KingdomsClient;
using KingdomsGameServer;
using UnityEngine;

namespace KingdomsPlayer
{
	public partial class NewUser
	{
		void AddArmyTaps()
		{
			AddTrialTaps();
			Add("see the realm", () => Realm != null && IsOpen(GamePanelType.RealmMenuPanel) ? Nothing : null);
			Add("tap the realm menu's setups button", () => Click("RealmMenuNode", "SetupsButton"));
			AddSeen(GamePanelType.ArmySetupPanel);
			if (Environment.GetEnvironmentVariable("GAMESERVER_LORDLEVEL") == null)
				AddArrangeTaps();
			else
				AddReturningArmyTaps();
			Add("army done", () => Nothing);
		}

		/// <summary>A new lord's army arranged, and a stat upgrade without the experience.</summary>
		void AddArrangeTaps()
		{
			// The cards by slot (UIArmyLayout.GetCoordinateFromIndex): card5 (1,0), card3 (1,2, locked for a new lord),
			// card8 (0,0), card7 (0,1).
			Add("tap the locked slot (1,2)", () => Card(3));
			Add("read the message", ReadMessage);
			Add("tap the remove button of the archers at (1,0)", () => IsOpen(GamePanelType.ArmySetupPanel) ? Click("card5", "remove5") : null);
			Add("tap the archers in the army list", () => ClickRow(GamePanelType.ArmySetupPanel, "Grid", "LongbowArchers"));
			Add("tap the empty slot (1,0)", () => Card(5));
			Add("drag the swordsmen at (0,0) onto the spearmen at (0,1)", () => Drag(8, 7));
			Add("tap the army list's swordsmen", () => ClickRow(GamePanelType.ArmySetupPanel, "Grid", "Swordsmen"));
			Add("tap the army's Details button", () => Click("ArmySetupNode", "0Details"));
			AddSeen(GamePanelType.UnitCustomizationPanel);
			Add("tap the attack", () => ClickIn(GamePanelType.UnitCustomizationPanel, "0StatButton"));
			Add("tap Upgrade", () => ClickIn(GamePanelType.UnitCustomizationPanel, "2UpgradeButton"));
			Add("read the message", ReadMessage);
		}

		/// <summary>A returning lord's heals, upgrades, disband, powers and the church's power.</summary>
		void AddReturningArmyTaps()
		{
			Add("tap the army list's wounded spearmen", () => ClickRow(GamePanelType.ArmySetupPanel, "Grid", "07 Spearmen"));
			Add("tap the army's Heal button", () => Click("ArmySetupNode", "2Heal"));
			Add("tap the army's Heal All button", () => Click("ArmySetupNode", "3HealAll"));

			Add("tap the army list's first swordsmen", () => ClickRow(GamePanelType.ArmySetupPanel, "Grid", "01 Swordsmen"));
			Add("tap the army's Details button", () => Click("ArmySetupNode", "0Details"));
			AddSeen(GamePanelType.UnitCustomizationPanel);
			Add("tap the attack", () => ClickIn(GamePanelType.UnitCustomizationPanel, "0StatButton"));
			Add("tap Upgrade for the attack", () => ClickIn(GamePanelType.UnitCustomizationPanel, "2UpgradeButton"));
			Add("tap the first skill", () => ClickIn(GamePanelType.UnitCustomizationPanel, "0SkillButton"));
			Add("tap Upgrade for the skill", () => ClickIn(GamePanelType.UnitCustomizationPanel, "2UpgradeButton"));
			Add("tap the rank", () => ClickIn(GamePanelType.UnitCustomizationPanel, "RankButton"));
			Add("tap Upgrade for the rank", () => ClickIn(GamePanelType.UnitCustomizationPanel, "2UpgradeButton"));
			Add("tap the skills' reset button", () => ClickIn(GamePanelType.UnitCustomizationPanel, "ResetSkillButton"));
			AddSeen(GamePanelType.SimpleConfirmationPanel);
			AddClose(GamePanelType.SimpleConfirmationPanel, GamePanelType.SimpleConfirmationPanel, false, "Confirm");
			Add("tap the first equipment tab", () => ClickIn(GamePanelType.UnitCustomizationPanel, "0Equipment"));
			Add("tap Buy", () => ClickIn(GamePanelType.UnitCustomizationPanel, "4BuyButton"));
			AddClose(GamePanelType.UnitCustomizationPanel, GamePanelType.UnitCustomizationPanel, false, "BackOrExit");
			AddSeen(GamePanelType.ArmySetupPanel);

			Add("tap the army list's second swordsmen", () => ClickRow(GamePanelType.ArmySetupPanel, "Grid", "03 Swordsmen"));
			Add("tap the army's Disband button", () => Click("ArmySetupNode", "4Disband"));
			AddSeen(GamePanelType.AdvanceConfirmationPanel);
			AddClose(GamePanelType.AdvanceConfirmationPanel, GamePanelType.AdvanceConfirmationPanel, false, "Confirm");
			AddSeen(GamePanelType.ArmySetupPanel);

			Add("tap the setups' powers tab", () => Click("Tab1", "Icon"));
			AddSeen(GamePanelType.PowerSetupPanel);
			Add("tap a power not his, the Swarm", () => PowerItem(PowerType.Swarm));
			Add("read the message", ReadMessage);
			Add("tap the Shield Wall", () => PowerItem(PowerType.ShieldWall));
			Add("tap the second power slot", () => IsOpen(GamePanelType.PowerSetupPanel) ? Click("2RightPanel", "Item1") : null);
			Add("tap the War Cry's remove button", () => IsOpen(GamePanelType.PowerSetupPanel) ? Click("Item0", "Remove") : null);
			AddClose(GamePanelType.PowerSetupPanel, GamePanelType.PowerSetupPanel, false, "Confirm");

			// A finger on the second town's church, where the artefact waits (ClientRealm's drag start:
			// HandleFingerDownOnCell), shows the church's powers; the first chosen and confirmed.
			Add("tap the church", () =>
			{
				ClientRealm realm = Realm;
				if (realm == null || realm.HasBlockingPendingMessage || realm.ClientRealmState.RealmCamera.PanIsBlocking) return null;
				return () => realm.ClientRealmState.HandleFingerDownOnCell(Cell(realm, RealmBuildings.ChurchX, RealmBuildings.ChurchY));
			});
			AddSeen(GamePanelType.ChurchPanel);
			Add("tap the church's first artefact", () => ClickIn(GamePanelType.ChurchPanel, "Option1"));
			AddClose(GamePanelType.ChurchPanel, GamePanelType.ChurchPanel, false, "Confirm");
		}

		/// <summary>A click on the army card (card0 to card8, under the army's grid).</summary>
		static Action Card(int index)
		{
			return IsOpen(GamePanelType.ArmySetupPanel) ? Click("RightGrid", "card" + index) : null;
		}

		/// <summary>A finger down on one card, dragged to another and lifted there, as NGUI sends a drag: its start
		/// to the card pressed, its end with the other card under the finger.</summary>
		static Action Drag(int from, int to)
		{
			if (!IsOpen(GamePanelType.ArmySetupPanel)) return null;
			Transform grid = TransformHelpers.FindIncludingInactive(Panels.GetPanel(GamePanelType.ArmySetupPanel).Transform, "RightGrid");
			GameObject pressed = grid.Find("card" + from).gameObject, under = grid.Find("card" + to).gameObject;
			return () =>
			{
				pressed.SendMessage("OnDragStart", SendMessageOptions.DontRequireReceiver);
				UICamera.hoveredObject = under;
				pressed.SendMessage("OnDragEnd", SendMessageOptions.DontRequireReceiver);
				UICamera.hoveredObject = null;
			};
		}

		/// <summary>A click on the power's item in the powers tab's list of powers.</summary>
		static Action PowerItem(PowerType power)
		{
			if (!IsOpen(GamePanelType.PowerSetupPanel)) return null;
			Transform panel = Panels.GetPanel(GamePanelType.PowerSetupPanel).Transform;
			foreach (PowerDragDropItem item in panel.GetComponentsInChildren<PowerDragDropItem>(false))
				if (item.Type == power && item.Left)
				{
					GameObject go = item.gameObject;
					return () => go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				}
			return null;
		}
	}
}
