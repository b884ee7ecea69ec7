// The tapper's "progress" flow (--new-user progress, with GAMESERVER_LORDLEVEL=5 and GAMESERVER_COMPLETED; README): a
// lord back in his realm takes what he has completed and moves his realm on. The game offers, one after the other
// (UIManager's popups), the King's Path quest his level completed, the battle quest he won and the overseer whose
// demands he met, each taken with its Confirm; in the setups' masters tab, Fulfil Demand for the overseer says his
// demands are met and sends nothing, the knight instructor's starts his objective, and a second tap says it is under
// way; the enemy tower's Use Renown says what it needs and Pay Tribute opens the next region; the raider camp's
// Tribute pays the raiders off. A tap on a cell is what the finger's tap on the map does (ClientRealmState.FingerUp).
// It decides nothing for the game.
using System;
using KingdomsClient;
using KingdomsGameServer;
using UnityEngine;

namespace KingdomsPlayer
{
	public partial class NewUser
	{
		void AddProgressTaps()
		{
			AddTrialTaps();
			// The game offers them in its own order (a popup it can't show yet waits while the next one shows).
			for (int offer = 0; offer < 3; offer++) Add("take what the celebration offers", TakeCelebration);
			AddHidden(GamePanelType.CelebrationPanel);

			Add("tap the realm menu's setups button", () => Click("RealmMenuNode", "SetupsButton"));
			AddSeen(GamePanelType.ArmySetupPanel);
			Add("tap the setups' masters tab", () => Click("Tab4", "Icon"));
			AddSeen(GamePanelType.MastersSetupPanel);
			// The panel selects the first master, the overseer, whose demands are met.
			Add("tap Fulfil Demand for the overseer", () => ClickIn(GamePanelType.MastersSetupPanel, "StartObjective"));
			Add("read the message", ReadMessage);
			Add("tap the knight instructor", () => ClickRow(GamePanelType.MastersSetupPanel, "Grid", MasterType.KnightInstructor.ToString()));
			Add("tap Fulfil Demand for the knight instructor", () => StartObjectiveEnabled() ? ClickIn(GamePanelType.MastersSetupPanel, "StartObjective") : null);
			Add("see his objective under way", Within(5f, () => Realm != null && Realm.ClientRealmState.ActiveMasterObjective != null,
				"the knight instructor's objective is under way", "no objective under way"));
			Add("tap Fulfil Demand again", () => StartObjectiveEnabled() ? null : ClickIn(GamePanelType.MastersSetupPanel, "StartObjective"));
			Add("read the message", ReadMessage);
			AddClose(GamePanelType.MastersSetupPanel, GamePanelType.MastersSetupPanel, false, "Confirm");

			Add("tap the tower", () => TapCell(realm => (ClientGridCell)realm.ClientRealmState.HexGrid.GetCell(NewRealm.TowerX, NewRealm.TowerY)));
			AddSeen(GamePanelType.EnemyTowerPanel);
			Add("tap Use Renown", () => ClickIn(GamePanelType.EnemyTowerPanel, "2 RenownButton"));
			Add("read the message", ReadMessage);
			Add("tap Pay Tribute", () => ClickIn(GamePanelType.EnemyTowerPanel, "1 TributeButton"));
			AddHidden(GamePanelType.EnemyTowerPanel);

			Add("tap the raider camp", () => TapCell(realm => (ClientGridCell)realm.ClientRealmState.HexGrid.GetCell(NewRealm.RaidersX, NewRealm.RaidersY)));
			AddSeen(GamePanelType.EnemyInvaderPanel);
			Add("tap the raiders' Tribute", () => ClickIn(GamePanelType.EnemyInvaderPanel, "Tribute"));
			AddHidden(GamePanelType.EnemyInvaderPanel);
			Add("progress done", () => Nothing);
		}

		/// <summary>What the last celebration offered (its title: a quest's name, a master's).</summary>
		string m_celebrated;

		/// <summary>The celebration's Confirm once it offers something new (a quest's rewards, a master), which it
		/// logs first.</summary>
		Action TakeCelebration()
		{
			Action confirm = ClickIn(GamePanelType.CelebrationPanel, "Confirm");
			if (confirm == null) return null;
			Transform panel = Panels.GetPanel(GamePanelType.CelebrationPanel).Transform;
			string offered = Label(panel, "ContentTitle");
			if (string.IsNullOrEmpty(offered) || offered == m_celebrated) return null;
			string reward = Label(panel, "RewardAmount");
			return () =>
			{
				m_celebrated = offered;
				Debug.Log("[NewUser] the celebration offers: " + Label(panel, "PanelTitle") + ", " + offered + (string.IsNullOrEmpty(reward) ? "" : ", " + reward));
				confirm();
			};
		}

		/// <summary>Whether the masters panel's Fulfil Demand button is enabled (for the master selected).</summary>
		static bool StartObjectiveEnabled()
		{
			return IsOpen(GamePanelType.MastersSetupPanel) && Panels.GetPanel(GamePanelType.MastersSetupPanel).Transform.FindIncludingInactive("StartObjective").GetComponent<UIButton>().isEnabled;
		}
	}
}
