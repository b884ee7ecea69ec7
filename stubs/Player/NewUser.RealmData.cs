// The tapper's flow "realmdata" (--new-user realmdata): a new player's realm as the realm box sends it. After the
// trial and the terms: read the quests panel's list; tap a free cell next to the castle and build houses from
// the construction menu (reading the advisor's advice on the way); tap a cell away from the town and build a
// farm from the menu's rural page; tap a cell far from the town, where the houses and the locked castle are
// refused; then tap the raider camp, attack it from its panel, fight the battle and come back to the realm. A
// tap on a cell is what the finger's tap on the map does (ClientRealmState.FingerUp); the panels' own buttons
// are clicked. What the panels show is logged.
using System;
using System.Text;
using KingdomsClient;
using KingdomsGameServer;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsPlayer
{
	public partial class NewUser
	{
		void AddRealmDataTaps()
		{
			AddTrialTaps();
			Add("read the quests panel", ReadQuests);
			Add("tap a free cell next to the castle", () => TapCell(NextToTheCastle));
			Add("read the construction menu", ReadConstructionMenu);
			Add("tap Houses", () => Click("ConstructionOptionsNode", "Houses"));
			// A new player's first town building brings the advisor's two pages on neighbour bonuses.
			Add("read the advice and go on", ReadAdvice);
			Add("read the next advice and go on", ReadAdvice);
			Add("read the houses' cost", ReadConstructionPopup);
			Add("build the houses", () => Click("ConstructionPopupNode", "ActionConfirm"));
			Add("tap a free cell away from the town", () => TapCell(realm => (ClientGridCell)realm.ClientRealmState.HexGrid.GetCell(8, 6)));
			Add("open the rural page", () => Click("ConstructionOptionsNode", "1RuralTab"));
			Add("tap Farm", () => Click("ConstructionOptionsNode", "Farm"));
			Add("read the farm's cost", ReadConstructionPopup);
			Add("build the farm", () => Click("ConstructionPopupNode", "ActionConfirm"));
			Add("tap a free cell far from the town", () => TapCell(realm => (ClientGridCell)realm.ClientRealmState.HexGrid.GetCell(10, 12)));
			Add("open the city page", () => Click("ConstructionOptionsNode", "0CityTab"));
			Add("tap Houses there", () => Click("ConstructionOptionsNode", "Houses"));
			Add("read the refusal", ReadMessage);
			Add("tap the locked castle", () => Click("ConstructionOptionsNode", "Base"));
			Add("read the castle's refusal", ReadMessage);
			Add("tap the raider camp", () => TapCell(realm => (ClientGridCell)realm.ClientRealmState.HexGrid.GetCell(NewRealm.RaidersX, NewRealm.RaidersY)));
			Add("attack the raiders", () => Click("EnemyInvaderNode", "Battle"));
			Add("close the battle's statistics", () => Click("StatisticsPanel", "Confirm"));
			Add("see the realm again", () => Realm == null ? null : () => { });
		}

		/// <summary>A tap on the map at the cell, once the realm is there and no order is on its way.</summary>
		static Action TapCell(Func<ClientRealm, ClientGridCell> cell)
		{
			ClientRealm realm = Realm;
			// A tap while the camera pans to a place is not taken; a person waits for it to stop.
			if (realm == null || realm.HasBlockingPendingMessage || realm.ClientRealmState.RealmCamera.PanIsBlocking) return null;
			ClientGridCell tapped = cell(realm);
			return () => realm.ClientRealmState.FingerUp(tapped);
		}

		/// <summary>The first free grass cell beside the realm's castle.</summary>
		static ClientGridCell NextToTheCastle(ClientRealm realm)
		{
			foreach (GridCell castle in realm.ClientRealmState.CastleCells)
				foreach (GridCell cell in castle.Neighbours)
					if (cell != null && cell.IsGrass && !cell.HasStructure && cell.IsUnlocked) return (ClientGridCell)cell;
			return null;
		}

		/// <summary>Logs the realm quests panel's items: the quest and its count.</summary>
		static Action ReadQuests()
		{
			GameObject grid = GameObject.Find("RealmQuestGrid");
			if (Realm == null || grid == null || !grid.activeInHierarchy || grid.transform.childCount == 0) return null;
			return () =>
			{
				foreach (Transform item in grid.transform)
					if (item.gameObject.activeSelf)
						Debug.Log("[NewUser] quest " + item.name + ": " + Label(item, "Instruction") + " " +
							(Label(item, "Count") != null && item.FindIncludingInactive("Count").gameObject.activeSelf ? Label(item, "Count") : ""));
			};
		}

		/// <summary>Logs the construction menu's page: each building, whether its button takes a build and
		/// whether it is locked.</summary>
		static Action ReadConstructionMenu()
		{
			ClientRealm realm = Realm;
			if (realm == null || !IsShown("ConstructionOptionsNode")) return null;
			ClientGridCell cell = realm.ClientRealmState.SelectedCell;
			return () =>
			{
				StringBuilder text = new StringBuilder("[NewUser] construction menu at " + cell.X + "," + cell.Y + ":");
				foreach (UIButton button in GameObject.Find("ConstructionOptionsNode").GetComponentsInChildren<UIButton>())
					if (button.GetComponent<UIButtonClick>() != null && button.transform.FindIncludingInactive("Lock") != null)
						text.Append(' ').Append(button.name).Append(button.isEnabled ? " (may be built)" : "")
							.Append(button.transform.FindIncludingInactive("Lock").gameObject.activeSelf ? " (locked)" : "").Append(',');
				Debug.Log(text.ToString().TrimEnd(','));
			};
		}

		/// <summary>Logs the construction popup: what it builds, its cost and its time.</summary>
		static Action ReadConstructionPopup()
		{
			if (!IsShown("ConstructionPopupNode")) return null;
			return () =>
			{
				Transform popup = GameObject.Find("ConstructionPopupNode").transform;
				Debug.Log("[NewUser] " + Label(popup, "Title") + " costs " + Label(popup, "Resource1Label") + " " + popup.FindIncludingInactive("Resource1Icon").GetComponent<UISprite>().spriteName +
					", " + Label(popup, "Resource2Label") + " " + popup.FindIncludingInactive("Resource2Icon").GetComponent<UISprite>().spriteName + ", takes " + Label(popup, "TimeLabel"));
			};
		}

		/// <summary>Logs the advisor's text and taps its button to go on.</summary>
		static Action ReadAdvice()
		{
			Action confirm = IsShown("AdvisorNode") ? Click("AdvisorNode", "Confirm") : null;
			if (confirm == null) return null;
			string advice = Label(GameObject.Find("AdvisorNode").transform, "Label");
			return () =>
			{
				Debug.Log("[NewUser] the advisor says: " + advice);
				confirm();
			};
		}

		static string ms_lastMessage;

		/// <summary>Logs the message bar's text once it shows a new one.</summary>
		static Action ReadMessage()
		{
			GameObject bar = GameObject.Find("MessageBarNode");
			string message = bar != null && bar.activeInHierarchy ? Label(bar.transform, "MessageLabel") : null;
			if (string.IsNullOrEmpty(message) || message == ms_lastMessage) return null;
			ms_lastMessage = message;
			return () => Debug.Log("[NewUser] the message bar says: " + message);
		}

		static string Label(Transform parent, string name)
		{
			Transform t = parent.FindIncludingInactive(name);
			UILabel label = t != null ? t.GetComponent<UILabel>() : null;
			return label != null ? label.text : null;
		}
	}
}
