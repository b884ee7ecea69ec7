// The tapper's answers flow (--new-user answers): the realm screens that wait for the realm box's reply, on
// screen. With GAMESERVER_MOTD and GAMESERVER_LIVEOPS set, the message of the day's panel is read and
// accepted and the live-ops bar read at the realm's start. The castle's buttons are read; the quarry is
// tapped and prospected: its buttons wait for the box and come back. The records' heroes panel fills, with a table's rows;
// the battles panel's outposts button (locked for a new lord, so the tap is what the button does) opens the
// outposts panel, filled. On the finances' voucher tab a code no one listed gets the game's error on the
// message bar and the listed one its gift's celebration, whose Confirm acknowledges it. Last a PvE mission
// from the battles button, and back in the realm the post-battle panel shows its
// result and its Confirm acknowledges it. The codes are typed into the entry as the keyboard does (the
// input's value); the tapper reads the panels' labels as a person reads the screen.
using System;
using System.Text;
using KingdomsClient;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsPlayer
{
	public partial class NewUser
	{
		void AddAnswersTaps()
		{
			AddTrialTaps();
			if (Environment.GetEnvironmentVariable("GAMESERVER_MOTD") != null)
			{
				Add("read the message of the day", () => Realm == null || Click("MotdNode", "Accept") == null ? null : Read("MotdNode", "Info"));
				Add("accept the message of the day", () => Click("MotdNode", "Accept"));
			}
			if (Environment.GetEnvironmentVariable("GAMESERVER_LIVEOPS") != null)
				Add("read the live-ops bar", () => BarText("LiveOpsMessageBarNode", null));

			// The castle's one action sent to the realm box, Demolish, waits for the castles to unlock: the
			// quarry's Prospect is the new lord's. Its buttons wait for the box's answer and come back.
			Add("tap the castle", () => TapCell(realm => (ClientGridCell)realm.ClientRealmState.HexGrid.GetCell(KingdomsGameServer.NewRealm.CastleX, KingdomsGameServer.NewRealm.CastleY)));
			Add("read the castle's buttons", () => OptionsButtons("StructureOptionsNode"));
			Add("tap the quarry", () => TapCell(realm => (ClientGridCell)realm.ClientRealmState.HexGrid.GetCell(KingdomsGameServer.NewRealm.QuarryX, KingdomsGameServer.NewRealm.QuarryY)));
			Add("read the quarry's buttons", () => OptionsButtons("StructureOptionsNode"));
			Add("tap the quarry's Prospect, and read its buttons", () =>
			{
				Action tap = Click("StructureOptionsNode", "Prospect");
				return tap == null ? null : () => { tap(); OptionsButtons("StructureOptionsNode")(); };
			});
			Add("see the quarry's buttons come back", () =>
			{
				GameObject prospect = GameObject.Find("StructureOptionsNode").transform.FindIncludingInactive("Prospect").gameObject;
				return prospect.activeInHierarchy && prospect.GetComponent<UIButton>().isEnabled ? OptionsButtons("StructureOptionsNode") : null;
			});

			Add("tap the realm menu's records button", () => Realm == null ? null : Click("RealmMenuNode", "RecordsButton"));
			Add("read the heroes", () => Read("HeroesNode/MainSection", "SaintProtector/Details/Name", "GreatestDuelist/Details/Name", "TimeLeft/Time"));
			Add("tap the saint protector's details", () => Click("SaintProtector", "DetailsButton"));
			Add("read the saint protector's table", () => Rows("HeroesNode/SaintProtectorSection", "Pos", "Name", "Pledges", "Prize"));
			Add("go back to the heroes", () => Click("SaintProtectorSection", "Back"));
			Add("close the heroes", () => Click("HeroesNode", "Exit"));

			// The outposts flag beside the lord shows once the outposts' details have come, which only the outposts
			// panel asks the realm box for; the panel's other way in, the battles panel's outposts button, is locked
			// for a new lord. So the first step is what that button does (BattleTypePanel.OnVikingOutpostClicked).
			Add("open the outposts panel (what the battles panel's outposts button does)", () => Panels == null ? null : () =>
				Panels.TryShowPanel(GamePanelType.VikingOutpostsPanel, new VikingOutpostsPanelInitialiser(false)));
			Add("read the outposts", () => Read("VikingOutpostsNode/MainSection", "ObjectiveBase/Text", "PreviousWinnerSection/Details/Name", "NextOutpostSection/MapFrame/Text"));
			Add("close the outposts", () => Click("VikingOutpostsNode", "ExitOrBack"));
			Add("tap the outposts flag beside the lord", () => Click("UserInfoNode", "Flag1"));
			Add("read the outposts again", () => Read("VikingOutpostsNode/MainSection", "ObjectiveBase/Text"));
			Add("close the outposts", () => Click("VikingOutpostsNode", "ExitOrBack"));

			// The finances button opens the shop's tab first; then the voucher tab.
			Add("tap the realm menu's finances button", () => Realm == null ? null : Click("RealmMenuNode", "FinancesButton"));
			Add("tap the finances' voucher tab", () => IsOpen(GamePanelType.ShopPanel) ? Click("Tab2", "Icon") : null);
			Add("type a code no one listed", () => Typing("ShopVoucherNode", "CodeEntry", "WRONG-CODE1"));
			Add("tap Redeem", () => Click("ShopVoucherNode", "RedeemCodeButton"));
			Add("read the error", ReadMessage);
			Add("type the listed code", () => Typing("ShopVoucherNode", "CodeEntry", "STAND-GOLD1"));
			Add("tap Redeem", () => Click("ShopVoucherNode", "RedeemCodeButton"));
			Add("read the gift's celebration", () => Read("CelebrationNode", "PanelTitle", "ContentTitle", "VoucherReward1/Value"));
			Add("confirm the gift", () => Click("CelebrationNode", "Confirm"));

			AddMissionTaps();
			Add("close the battle's statistics", () => Click("StatisticsPanel", "Confirm"));
			Add("read the post-battle panel", ReadPostBattle);
			Add("confirm the post-battle panel", () => Click("PostBattleNode", "Confirm"));
			Add("answers done", () => Realm == null ? null : () => { });
		}

		/// <summary>Typing into the panel's input, as the keyboard does, once the panel is shown.</summary>
		static Action Typing(string node, string input, string text)
		{
			return IsShown(node) ? () => Type(node, input, text) : null;
		}

		/// <summary>Logs each shown row of the panel's grid: its labels.</summary>
		static Action Rows(string node, params string[] labels)
		{
			GameObject panel = GameObject.Find(node);
			if (panel == null || !panel.activeInHierarchy) return null;
			StringBuilder text = new StringBuilder();
			foreach (Transform row in panel.transform.FindIncludingInactive("Grid"))
			{
				if (!row.gameObject.activeSelf) continue;
				text.Append(" |");
				foreach (string label in labels) text.Append(' ').Append(Label(row.gameObject, label).text);
			}
			if (text.Length == 0) return null;
			return () => Debug.Log("[NewUser] " + node + ":" + text);
		}

		/// <summary>Logs the options panel's buttons once they are shown: each one's name, and whether it is
		/// disabled.</summary>
		static Action OptionsButtons(string node)
		{
			GameObject panel = GameObject.Find(node);
			if (panel == null || !panel.activeInHierarchy) return null;
			StringBuilder text = new StringBuilder();
			foreach (UIButton button in panel.GetComponentsInChildren<UIButton>())
				if (button.GetComponent<UIButtonClick>() != null && button.GetComponent<UIButtonClick>().OnClicked != null)
					text.Append(' ').Append(button.name).Append(button.isEnabled ? "" : " (disabled)").Append(',');
			if (text.Length == 0) return null;
			return () => Debug.Log("[NewUser] " + node + ":" + text.ToString().TrimEnd(','));
		}

		/// <summary>Logs labels of the panel once it is shown (their paths below the panel's node).</summary>
		static Action Read(string node, params string[] labels)
		{
			GameObject panel = GameObject.Find(node);
			if (panel == null || !panel.activeInHierarchy) return null;
			StringBuilder text = new StringBuilder("[NewUser] " + node);
			foreach (string label in labels) text.Append(label == labels[0] ? " " : "; ").Append(label).Append(": ").Append(Label(panel, label).text);
			return () => Debug.Log(text.ToString());
		}

		string m_postBattleRead;
		float m_postBattleReadAt;

		/// <summary>The post-battle panel once its counts have stopped (what it shows unchanged for a second and
		/// a half): its title, the battle's name, the experience, the reward and a duel's rank.</summary>
		Action ReadPostBattle()
		{
			GameObject panel = GameObject.Find("PostBattleNode");
			if (panel == null || !panel.activeInHierarchy || Click("PostBattleNode", "Confirm") == null) return null;
			StringBuilder read = new StringBuilder(Label(panel, "Header/Title").text + ", " + Label(panel, "BattleName").text);
			foreach (string value in new[] { "XPSection/Value", "RewardsSection/Value1", "PVPSection/Value" })
				if (Label(panel, value).gameObject.activeInHierarchy) read.Append(", ").Append(value.Substring(0, value.IndexOf("Section"))).Append(' ').Append(Label(panel, value).text);
			if (read.ToString() != m_postBattleRead)
			{
				m_postBattleRead = read.ToString();
				m_postBattleReadAt = Time.realtimeSinceStartup;
				return null;
			}
			if (Time.realtimeSinceStartup - m_postBattleReadAt < 1.5f) return null;
			return () => Debug.Log("[NewUser] the post-battle panel: " + read);
		}

		/// <summary>Logs the bar's text once it shows (this text, if given).</summary>
		static Action BarText(string bar, string text)
		{
			GameObject label = GameObject.Find(bar + "/MessageBarPanel/MessageLabel");
			string shown = label != null && label.activeInHierarchy ? label.GetComponent<UILabel>().text : null;
			if (string.IsNullOrEmpty(shown) || (text != null && shown != text)) return null;
			return () => Debug.Log("[NewUser] " + bar + ": " + shown);
		}
	}
}
