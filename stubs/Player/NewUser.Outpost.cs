// The tapper's outpost flow (--new-user outpost, with GAMESERVER_LORDLEVEL=5, the honour level that unlocks the Viking
// outposts): a visit to the outpost and back. From the battles panel's outposts button the outposts panel; its Join
// button, and on the join panel a longship bought (the buy-in); back on the outposts panel the ticket held, and
// Go to outpost. In the outpost realm the discovered panel is read and confirmed; the outpost's Cargo button opens
// the cargo panel, where a shipment is made; its Leaderboard button opens the leaderboard, read; the outpost's
// user info is read and its flag opens the return to the realm: cancelled, the player stays; opened again and
// confirmed, the home realm comes back. With the realm box's setting GAMESERVER_OUTPOSTENDED the outpost has ended:
// after Go to outpost the complete panel is read, and its Confirm brings the home realm back.
using System;
using KingdomsClient;
using KingdomsGameServer;
using UnityEngine;

namespace KingdomsPlayer
{
	public partial class NewUser
	{
		void AddOutpostTaps()
		{
			AddTrialTaps();
			Add("tap the realm menu's battles button", () => Realm == null ? null : Click("RealmMenuNode", "BattlesButton"));
			Add("tap the battles' outposts button", () => IsOpen(GamePanelType.BattleTypePanel) ? Enabled("BattleTypeNode", "BattleType3") : null);
			Add("read the outposts", () => Read("VikingOutpostsNode/MainSection", "ObjectiveBase/Text", "NextOutpostSection/MapFrame/Text"));
			Add("tap Join", () => Click("NextOutpostSection", "JoinButton"));
			Add("read the longship's price", () => IsOpen(GamePanelType.JoinOutpostPanel) ? Read("JoinOutpostNode/Longship", "BuyButton/Label", "Rewards/First/Value") : null);
			Add("buy a longship", () => IsOpen(GamePanelType.JoinOutpostPanel) ? Enabled("Longship", "BuyButton") : null);
			Add("see the ticket held: no Join button", () => Realm != null && IsOpen(GamePanelType.VikingOutpostsPanel) && Realm.ClientRealmState.VikingOutpostDetails != null &&
				Click("NextOutpostSection", "JoinButton") == null ? Read("VikingOutpostsNode/MainSection", "NextOutpostSection/MapFrame/Text") : null);
			Add("tap Go to outpost", () => Enabled("OutpostSection", "GoToOutpostButton"));
			Add("see the outpost realm", SeeOutpost);
			if (Environment.GetEnvironmentVariable("GAMESERVER_OUTPOSTENDED") != null)
			{
				Add("read the complete panel", () => IsOpen(GamePanelType.OutpostCompletePanel) ? Read("OutpostCompleteNode", "Header/Title", "Text", "ActionDesc") : null);
				Add("confirm the complete panel", () => Click("OutpostCompleteNode", "Confirm"));
				AddHomeAgain();
				return;
			}
			Add("read the discovered panel", () => IsOpen(GamePanelType.OutpostDiscoveredPanel) ? Read("OutpostDiscoveredNode", "Header/Title", "TopText") : null);
			Add("confirm the discovered panel", () => Click("OutpostDiscoveredNode", "Confirm"));
			Add("tap the outpost", () => InOutpost == null || IsOpen(GamePanelType.OutpostDiscoveredPanel) ? null : TapOutpost());
			Add("read the outpost's buttons", () => OptionsButtons("StructureOptionsNode"));
			Add("tap the outpost's Cargo", () => Click("StructureOptionsNode", "OutpostCargoMenu"));
			Add("read the shipments made", () => IsOpen(GamePanelType.OutpostCargoPanel) ? Read("OutpostCargoNode", "ShipmentsMade/Amount") : null);
			Add("make a shipment", () => IsOpen(GamePanelType.OutpostCargoPanel) ? Enabled("OutpostCargoNode", "MakeShipmentButton") : null);
			Add("close the cargo panel", () => Click("OutpostCargoNode", "Exit"));
			Add("tap the outpost", () => IsOpen(GamePanelType.OutpostCargoPanel) ? null : TapOutpost());
			Add("tap the outpost's Leaderboard", () => Click("StructureOptionsNode", "OutpostLeaderboardMenu"));
			Add("read the leaderboard", () => IsOpen(GamePanelType.OutpostLeaderboardPanel) ? Rows("OutpostLeaderboardNode/MainSection", "Pos", "Name", "BundleCount") : null);
			Add("close the leaderboard", () => Click("OutpostLeaderboardNode", "Exit"));
			Add("read the outpost's user info", () => IsOpen(GamePanelType.OutpostLeaderboardPanel) ? null : Read("OutpostUserInfoNode", "Flag/Label"));
			Add("tap the user info's flag", () => Click("OutpostUserInfoNode", "Flag"));
			Add("cancel the return: stay in the outpost", () => IsOpen(GamePanelType.ReturnToRealmPanel) ? Click("ReturnToRealmNode", "Cancel") : null);
			Add("tap the user info's flag again", () => IsOpen(GamePanelType.ReturnToRealmPanel) ? null : Click("OutpostUserInfoNode", "Flag"));
			Add("return to the realm", () => IsOpen(GamePanelType.ReturnToRealmPanel) ? Click("ReturnToRealmNode", "Confirm") : null);
			AddHomeAgain();
		}

		/// <summary>Back in the home realm, built again.</summary>
		void AddHomeAgain()
		{
			Add("see the home realm", () => Realm == null || Realm.ClientRealmState.RealmMode != RealmModeType.Normal ? null
				: () => Debug.Log("[NewUser] in the home realm again"));
			Add("outpost done", () => Realm == null ? null : () => { });
		}

		/// <summary>The realm, once it is the outpost's.</summary>
		static ClientRealm InOutpost
		{
			get
			{
				ClientRealm realm = Realm;
				return realm != null && realm.ClientRealmState.RealmMode == RealmModeType.Outpost ? realm : null;
			}
		}

		/// <summary>Logs the outpost realm's outpost cell once the outpost realm is there.</summary>
		static Action SeeOutpost()
		{
			if (InOutpost == null) return null;
			KingdomsRealm.GridCell outpost = InOutpost.ClientRealmState.HexGrid.GetAllCellsOfType(GridCellType.VikingOutpost)[0];
			return () => Debug.Log("[NewUser] in the outpost realm, its outpost at " + outpost.X + "," + outpost.Y);
		}

		static Action TapOutpost()
		{
			return TapCell(realm => (ClientGridCell)realm.ClientRealmState.HexGrid.GetCell(OutpostRealm.OutpostX, OutpostRealm.OutpostY));
		}

		/// <summary>A click on the button once it is enabled.</summary>
		static Action Enabled(string parent, string name)
		{
			Action click = Click(parent, name);
			if (click == null) return null;
			foreach (UIButtonClick button in FindObjectsOfType<UIButtonClick>())
				if (button.name == name && button.gameObject.activeInHierarchy && HasAncestor(button.transform, parent))
					return button.GetComponent<UIButton>() == null || button.GetComponent<UIButton>().isEnabled ? click : null;
			return null;
		}
	}
}
