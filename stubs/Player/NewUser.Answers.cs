// The tapper's answers flow (--new-user answers): the realm screens that wait for the realm box's reply.
// With GAMESERVER_LIVEOPS set, the live-ops bar shows its text at the realm's start; the heroes and outposts
// panels are opened and their data comes; a voucher code no one listed gets the game's error on the message
// bar. The panels' art is not in the tree, so opening a panel and its Redeem button do what the game does
// (HeroesPanel.Show, VikingOutpostsPanel.Show, ShopVoucherPanel's Redeem), saying so; the tapper reads the
// bars' labels as a person reads the screen.
using System;
using KingdomsClient;
using UnityEngine;

namespace KingdomsPlayer
{
	public partial class NewUser
	{
		void AddAnswersTaps()
		{
			Add("start a trial", () => IsShown("WelcomeBoxNode") ? null : Click("StartGameButton"));
			Add("accept the terms", () => Click("AcceptButton"));
			if (Environment.GetEnvironmentVariable("GAMESERVER_LIVEOPS") != null)
				Add("read the live-ops bar", () => BarText("LiveOpsMessageBarNode", null));
			Add("open the heroes panel (what its Show does)", () => Realm == null ? null : (Action)(() => Realm.ClientRealmState.UpdateHeroes(0)));
			Add("see the heroes", () =>
			{
				ClientRealm realm = Realm;
				if (realm == null || !realm.ClientRealmState.HeroesDetailsAvailable) return null;
				HeroCategoryDetails heroes = realm.ClientRealmState.GetHeroCategoryDetails(HeroType.SaintProtector);
				return () => Debug.Log("[NewUser] heroes: " + heroes.HeroesDetails.Count + ", the first " + heroes.TopHeroDetails.Name);
			});
			Add("open the outposts panel (what its Show does)", () => Realm == null ? null : (Action)(() => Realm.ClientRealmState.UpdateVikingOutpost(0)));
			Add("see the outpost", () =>
			{
				ClientRealm realm = Realm;
				if (realm == null || realm.ClientRealmState.VikingOutpostDetails == null) return null;
				VikingOutpostDetails outpost = realm.ClientRealmState.VikingOutpostDetails;
				return () => Debug.Log("[NewUser] outpost open: " + outpost.HasOutpostAvailable + ", its first pathfinder " + outpost.TopOutpostDetails.Name);
			});
			Add("redeem a code no one listed (the voucher panel's Redeem)", () => Realm == null ? null : (Action)(() => Realm.ClientRealmState.IssueRedeemVoucherCodeOrder("WRONG-CODE1")));
			Add("read the message bar", () => BarText("MessageBarNode", Client.Instance.LanguageManager.GetLocalizedString(LocalizedStringID.RedeemCode_Message_InvalidCode)));
		}

		/// <summary>The post-battle panel once its counts are done (the experience counted; a duel's rank
		/// shown): its title, the battle's name, the experience and a duel's rank.</summary>
		static Action ReadPostBattle()
		{
			GameObject panel = GameObject.Find("PostBattleNode");
			if (panel == null || !panel.activeInHierarchy || Click("PostBattleNode", "Confirm") == null) return null;
			UILabel xp = Label(panel, "XPSection/Value"), rank = Label(panel, "PVPSection/Value");
			bool duel = Label(panel, "PVPSection/Title").gameObject.activeInHierarchy;
			if (!xp.gameObject.activeInHierarchy || !xp.text.Contains(" ") || (duel && !rank.gameObject.activeInHierarchy)) return null;
			string read = Label(panel, "Header/Title").text + ", " + Label(panel, "BattleName").text + ", " + xp.text;
			return () => Debug.Log("[NewUser] the post-battle panel: " + read + (duel ? ", duelling rank " + rank.text : ""));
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
