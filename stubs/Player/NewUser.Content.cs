// The tapper's content flow (--new-user content, with GAMESERVER_LORDLEVEL=4): the panels that only the realm's
// content opens, opened as the game opens them. The flock of sheep tapped shows its options, whose Clear goes to
// the realm box; the tower tapped (joined to the castle by its road) closes them and shows the tower's panel,
// closed with its Exit; the barracks tapped shows its options, whose masters button (a lord of the fourth level,
// with the overseer assignable) shows the masters to assign, and Assign sends the overseer; Confirm closes it.
// A tap on a cell is what the finger's tap on the map does (ClientRealmState.FingerUp). It decides nothing for the game.
using System;
using KingdomsClient;
using KingdomsGameServer;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsPlayer
{
	public partial class NewUser
	{
		void AddContentTaps()
		{
			AddTrialTaps();
			Add("see the realm", () => Realm != null && IsOpen(GamePanelType.RealmMenuPanel) ? Nothing : null);

			Add("tap the sheep", () => TapCell(r => (ClientGridCell)r.ClientRealmState.HexGrid.GetCell(NewRealm.GrazerX, NewRealm.GrazerY)));
			AddSeen(GamePanelType.GrazerOptionsPanel);
			Add("tap the sheep's Clear button", () => ClickIn(GamePanelType.GrazerOptionsPanel, "0"));
			// Another cell selected takes the sheep's options away.
			Add("tap the tower", () => TapCell(r => (ClientGridCell)r.ClientRealmState.HexGrid.GetCell(NewRealm.TowerX, NewRealm.TowerY)));
			AddHidden(GamePanelType.GrazerOptionsPanel);
			AddSeen(GamePanelType.EnemyTowerPanel);
			AddClose(GamePanelType.EnemyTowerPanel, GamePanelType.EnemyTowerPanel, false, "Exit");

			Add("tap the barracks", () => TapCell(r => (ClientGridCell)r.ClientRealmState.HexGrid.GetCell(NewRealm.BarracksX, NewRealm.BarracksY)));
			AddSeen(GamePanelType.StructureOptionsPanel);
			Add("tap the barracks' masters button", () => Click("StructureOptionsNode", "AssignMasterMenu"));
			AddSeen(GamePanelType.MastersAssignmentPanel);
			Add("tap Assign", () => ClickIn(GamePanelType.MastersAssignmentPanel, "Assign"));
			AddClose(GamePanelType.MastersAssignmentPanel, GamePanelType.MastersAssignmentPanel, false, "Confirm");
			Add("content done", () => Nothing);
		}
	}
}
