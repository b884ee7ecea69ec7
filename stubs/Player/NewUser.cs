// The host's stand-in for the person holding the device, for runs without a screen (--new-user): a new
// player's taps, in order, each made once what it taps is on screen (an active button whose UIButtonClick
// takes the click, as NGUI's OnClick): start a trial, accept the terms, pick a PvE mission from the battles button,
// close the battle's statistics, confirm its result, then buy gold in the shop and see it end unpaid. Each tap is logged. It
// decides nothing for the game: the game reacts to the taps as it would to a finger.
using System;
using System.Collections.Generic;
using KingdomsClient;
using UnityEngine;

namespace KingdomsPlayer
{
	public partial class NewUser : MonoBehaviour
	{
		class Tap
		{
			public string What;
			/// <summary>The tap to make now, or null while its button isn't there.</summary>
			public Func<Action> Find;
		}

		readonly List<Tap> m_taps = new List<Tap>();
		int m_next;
		/// <summary>When the last tap was made (real time: a paused game doesn't stop the person).</summary>
		float m_tappedAt;

		/// <summary>Seconds to wait after a tap, as a person does, before looking for the next one.</summary>
		public float Pause = 0.5f;

		public bool Done { get { return m_next >= m_taps.Count; } }

		/// <summary>Makes the user; it stays across scenes.</summary>
		public static NewUser Create()
		{
			GameObject go = new GameObject("NewUser");
			DontDestroyOnLoad(go);
			return go.AddComponent<NewUser>();
		}

		/// <summary>The flow to tap through: null for the new user's (below); other flows are in NewUser.*.cs.</summary>
		public static string Flow;

		void Awake()
		{
			switch (Flow)
			{
				case null: break;
				case "returning": AddReturningTaps(); return;
				case "register": AddRegisterTaps(); return;
				case "realmdata": AddRealmDataTaps(); return;
				case "duel": AddDuelTaps(); return;
				case "battleui": AddBattleUITaps(); return;
				case "panels": AddPanelsTaps(); return;
				case "friends": AddFriendsTaps(); return;
				case "answers": AddAnswersTaps(); return;
				case "tutorial": AddTutorialTaps(); return;
				case "content": AddContentTaps(); return;
				case "rewards": AddRewardsTaps(); return;
				case "buildings": AddBuildingsTaps(); return;
				case "loginmenu": AddLoginMenuTaps(); return;
				case "progress": AddProgressTaps(); return;
				case "outpost": AddOutpostTaps(); return;
				case "army": AddArmyTaps(); return;
				case "friendlyduel": AddFriendlyDuelTaps(); return;
				case "crafting": AddCraftingTaps(); return;
				case "services": AddServicesTaps(); return;
				default: Debug.LogError("[NewUser] no flow " + Flow); return;
			}
			// The welcome box is up while the device is benchmarked; the start panel waits for it.
			AddTrialTaps();
			AddMissionTaps();
			Add("close the battle's statistics", () => Click("StatisticsPanel", "Confirm"));
			Add("confirm the post-battle panel", () => IsOpen(GamePanelType.PostBattlePanel) ? Click("PostBattleNode", "Confirm") : null);
			// The finances button opens the shop's tab first; its grid shows once the shop is ready.
			Add("tap the realm menu's finances button", () => Realm == null ? null : Click("RealmMenuNode", "FinancesButton"));
			Add("buy gold in the shop", () => IsOpen(GamePanelType.ShopPanel) ? Click("GoldPack0", "CostButton") : null);
			// The store (the billing stand-in) takes no money: once the realm box's payload has gone to it,
			// no purchase is in flight and none waits to be handed over.
			Add("see the purchase end unpaid", () => Realm == null || GooglePlayInterface.HasPendingTransaction ? null : () => { });
		}

		/// <summary>A new player's first taps, in every flow: a trial started once the welcome box is gone, the terms accepted.</summary>
		void AddTrialTaps()
		{
			Add("start a trial", () => IsShown("WelcomeBoxNode") ? null : Click("StartGameButton"));
			Add("accept the terms", () => Click("AcceptButton"));
		}

		void Add(string what, Func<Action> find)
		{
			m_taps.Add(new Tap { What = what, Find = find });
		}

		void Update()
		{
			if (Done) return;
			if (Time.realtimeSinceStartup - m_tappedAt < Pause) return;
			Action tap = m_taps[m_next].Find();
			if (tap != null)
			{
				Debug.Log("[NewUser] " + m_taps[m_next].What);
				m_next++;
				m_tappedAt = Time.realtimeSinceStartup;
				tap();
			}
		}

		/// <summary>A click on the active button of this name (under an object of the parent name, if
		/// given); null when there is none.</summary>
		static Action Click(string name, string child = null)
		{
			foreach (UIButtonClick button in FindObjectsOfType<UIButtonClick>())
			{
				GameObject go = button.gameObject;
				if (!go.activeInHierarchy || button.OnClicked == null) continue;
				if (child == null ? go.name != name : go.name != child || !HasAncestor(go.transform, name)) continue;
				return () => go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
			return null;
		}

		static bool IsShown(string name)
		{
			GameObject go = GameObject.Find(name);
			return go != null && go.activeInHierarchy;
		}

		static bool HasAncestor(Transform t, string name)
		{
			for (Transform p = t.parent; p != null; p = p.parent)
				if (p.name == name) return true;
			return false;
		}

		static ClientRealm Realm
		{
			get
			{
				ClientRealm realm = FindObjectOfType<ClientRealm>();
				return realm != null && realm.ClientRealmState != null && !realm.HasPendingMessage ? realm : null;
			}
		}

		/// <summary>A PvE mission: the realm menu's battles button, the missions, and the missions panel's Battle
		/// button (for the mission it selects first).</summary>
		void AddMissionTaps()
		{
			Add("tap the realm menu's battles button", () => Realm == null ? null : Click("RealmMenuNode", "BattlesButton"));
			Add("tap the missions", () => IsOpen(GamePanelType.BattleTypePanel) ? Click("BattleTypeNode", "BattleType0") : null);
			Add("fight a PvE mission", () => IsOpen(GamePanelType.MissionsBattlePanel) ? Click("MissionsBattleNode", "BattleButton") : null);
		}
	}
}
