// The tapper's "panels" flow (--new-user panels): a new player reaches the realm (a trial, the terms) and opens the
// realm's screens the way the game opens them: a realm menu button, a cell tapped, a tab, and otherwise the
// GamePanelManager call that the realm or another panel makes (made here where that panel waits for realm data the
// realm box doesn't send yet, see the Panels list). Each screen is seen active and closed with its own Close/Back
// button. Then a realm button's click sound, the options' four languages, and one change each on the crest and the
// portrait, confirmed. It decides nothing for the game.
using System;
using System.Collections.Generic;
using KingdomsClient;
using KingdomsGameServer;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsPlayer
{
	public partial class NewUser
	{
		/// <summary>The names of the buttons that close a panel, as the panels name them.</summary>
		static readonly string[] CloseButtons = { "Exit", "Back", "BackOrExit", "ExitOrBack", "Close", "Cancel", "Decline", "Confirm", "OK", "Accept" };

		static readonly Action Nothing = () => { };

		void AddPanelsTaps()
		{
			AddTrialTaps();
			Add("see the realm's menu, top and user panels", () => Realm != null && IsOpen(GamePanelType.RealmMenuPanel) && IsOpen(GamePanelType.TopPanel) && IsOpen(GamePanelType.UserInfoPanel) ? Nothing : null);
			AddSeen(GamePanelType.QuestsInfoPanel);

			// The castle tapped shows its options and its cell's info; its train workers and advisors buttons.
			Add("tap the castle", () => TapCell(r => (ClientGridCell)r.ClientRealmState.HexGrid.GetCell(NewRealm.CastleX, NewRealm.CastleY)));
			AddSeen(GamePanelType.StructureOptionsPanel);
			AddSeen(GamePanelType.CellInfoPanel);
			Add("tap the castle's train workers button", () => Click("StructureOptionsNode", "TrainWorkersMenu"));
			AddSeen(GamePanelType.TrainWorkersPanel);
			AddClose(GamePanelType.TrainWorkersPanel, GamePanelType.TrainWorkersPanel, false, "Exit");
			Add("tap the castle's advisors button", () => Click("StructureOptionsNode", "AdvisorsMenu"));
			AddSeen(GamePanelType.CourtAdvisorsPanel);
			AddClose(GamePanelType.CourtAdvisorsPanel, GamePanelType.CourtAdvisorsPanel);
			Add("tap the castle's upgrade button", () => Click("StructureOptionsNode", "UpgradeBuildingMenu"));
			AddSeen(GamePanelType.UpgradeBuildingPanel);
			AddClose(GamePanelType.UpgradeBuildingPanel, GamePanelType.UpgradeBuildingPanel, false, "Exit");
			// The quarry tapped shows its options; its demolish button asks first, and Cancel keeps the quarry.
			Add("tap the quarry", () => TapCell(r => (ClientGridCell)r.ClientRealmState.HexGrid.GetCell(NewRealm.QuarryX, NewRealm.QuarryY)));
			AddSeen(GamePanelType.StructureOptionsPanel);
			Add("tap the quarry's demolish button", () => Click("StructureOptionsNode", "Demolish"));
			AddSeen(GamePanelType.DemolishPanel);
			AddClose(GamePanelType.DemolishPanel, GamePanelType.DemolishPanel, false, "Cancel");
			AddSeen(GamePanelType.StructureOptionsPanel);
			// A realm quest of the quests panel tapped shows its details.
			Add("tap the first realm quest", () => Click("QuestsInfoNode", "KingsPath_000:Kings_Path1_Quest1"));
			AddSeen(GamePanelType.QuestDetailsPanel);
			AddClose(GamePanelType.QuestDetailsPanel, GamePanelType.QuestDetailsPanel);

			// A realm button's click: the setups button posts its click sound and opens the setups on the army;
			// the realm menu and the user panel give way to it.
			Add("tap the realm menu's setups button", () => Click("RealmMenuNode", "SetupsButton"));
			Add("listen", Within(2f, () => AkSoundEngine.PostedEvents.Exists(e => e.Key == "realm_ui_generic_click"), "heard realm_ui_generic_click", "no click sound"));
			AddSeen(GamePanelType.SetupsPanelGroupPanel);
			AddSeen(GamePanelType.ArmySetupPanel);
			AddHidden(GamePanelType.RealmMenuPanel);
			AddHidden(GamePanelType.UserInfoPanel);
			// A unit of the army list, then its details: the unit's customisation; its skill reset asks first
			// and comes back to it; its Back goes back to the army.
			Add("tap the army list's swordsmen", () => ClickRow(GamePanelType.ArmySetupPanel, "Grid", "Swordsmen"));
			Add("tap the army's Details button", () => Click("ArmySetupNode", "0Details"));
			AddSeen(GamePanelType.UnitCustomizationPanel);
			Add("tap the skill's reset button", () => ClickIn(GamePanelType.UnitCustomizationPanel, "ResetSkillButton"));
			AddSeen(GamePanelType.SimpleConfirmationPanel);
			AddClose(GamePanelType.SimpleConfirmationPanel, GamePanelType.SimpleConfirmationPanel, false, "Cancel");
			AddSeen(GamePanelType.UnitCustomizationPanel);
			AddClose(GamePanelType.UnitCustomizationPanel, GamePanelType.UnitCustomizationPanel, false, "BackOrExit");
			AddSeen(GamePanelType.ArmySetupPanel);
			// Disbanding the selected unit asks first.
			Add("tap the army list's swordsmen", () => ClickRow(GamePanelType.ArmySetupPanel, "Grid", "Swordsmen"));
			Add("tap the army's Disband button", () => Click("ArmySetupNode", "4Disband"));
			AddSeen(GamePanelType.AdvanceConfirmationPanel);
			AddClose(GamePanelType.AdvanceConfirmationPanel, GamePanelType.AdvanceConfirmationPanel, false, "Cancel");
			AddSeen(GamePanelType.ArmySetupPanel);
			// The powers tab; the crest's and the masters' tabs are locked for a new player: each says why.
			Add("tap the setups' powers tab", () => Click("Tab1", "Icon"));
			AddSeen(GamePanelType.PowerSetupPanel);
			Add("tap the setups' masters tab", () => Click("Tab4", "Icon"));
			Add("read the message", ReadMessage);
			Add("tap the setups' crest tab", () => Click("Tab3", "Icon"));
			Add("read the message", ReadMessage);
			AddClose(GamePanelType.SetupsPanelGroupPanel, GamePanelType.PowerSetupPanel);
			AddSeen(GamePanelType.RealmMenuPanel);
			AddSeen(GamePanelType.UserInfoPanel);

			// The portrait as the tutorial's avatar step opens it (the user panel's portrait opens it only once a
			// first portrait is chosen), and the crest as the crest's unlock celebration opens it: one attribute
			// each changed with its Next button, then Confirm.
			AddScreen(GamePanelType.PortraitSetupPanel, p => p.TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType.Portrait), "Confirm", false, "Face");
			AddScreen(GamePanelType.CrestSetupPanel, p => p.TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType.Crest), "Confirm", false, "PrimaryColour");
			// The masters, as the quests panel's master quest button opens them.
			AddScreen(GamePanelType.MastersSetupPanel, p => { p.ShowMastersSetupPanel(); return true; });

			// The finances: the shop, then the gold exchange and voucher tabs.
			Add("tap the realm menu's finances button", () => Click("RealmMenuNode", "FinancesButton"));
			AddSeen(GamePanelType.FinancesPanelGroupPanel);
			AddSeen(GamePanelType.ShopPanel);
			Add("tap the finances' exchange tab", () => Click("Tab1", "Icon"));
			AddSeen(GamePanelType.GoldExchangePanel);
			Add("tap the finances' voucher tab", () => Click("Tab2", "Icon"));
			AddSeen(GamePanelType.ShopVoucherPanel);
			AddClose(GamePanelType.FinancesPanelGroupPanel, GamePanelType.ShopVoucherPanel);

			// The battles: the missions; quest battles and duels are locked for a new player: each says why.
			Add("tap the realm menu's battles button", () => Click("RealmMenuNode", "BattlesButton"));
			AddSeen(GamePanelType.BattleTypePanel);
			Add("tap the missions", () => Click("BattleTypeNode", "BattleType0"));
			AddSeen(GamePanelType.MissionsBattlePanel);
			AddClose(GamePanelType.MissionsBattlePanel, GamePanelType.MissionsBattlePanel, false, "Exit");
			AddSeen(GamePanelType.BattleTypePanel);
			Add("tap the quest battles", () => Click("BattleTypeNode", "BattleType1"));
			Add("read the message", ReadMessage);
			Add("tap the duels", () => Click("BattleTypeNode", "BattleType2"));
			Add("read the message", ReadMessage);
			AddClose(GamePanelType.BattleTypePanel, GamePanelType.BattleTypePanel, false, "Exit");

			// The seasons from the top panel's wheel: the season's information, then the season to set.
			Add("tap the top panel's seasons wheel", () => Click("TopNode", "SeasonsWheel"));
			AddSeen(GamePanelType.SeasonsPanelGroupPanel);
			AddSeen(GamePanelType.SeasonInfoPanel);
			Add("tap the seasons' set season tab", () => Click("Tab1", "Icon"));
			AddSeen(GamePanelType.SetSeasonPanel);
			AddClose(GamePanelType.SeasonsPanelGroupPanel, GamePanelType.SetSeasonPanel, false, "Exit");

			// The game menu from the realm menu's options button: the registration (it takes the game menu's place).
			// The rate button shows once rating is unlocked, which it isn't for a new player.
			Add("tap the realm menu's options button", () => Click("RealmMenuNode", "OptionsButton"));
			AddSeen(GamePanelType.GameMenuPanel);
			Add("tap the game menu's register button", () => Click("GameMenuNode", "0Register"));
			AddSeen(GamePanelType.RegistrationPanel);
			AddClose(GamePanelType.RegistrationPanel, GamePanelType.RegistrationPanel);

			// Panels the game opens on its own; the tap is the call the game makes.
			// A friend's duel request (ClientRealmState.OnIncomingFriendlyDuelRequest): declined; the request
			// the player sent closes when its time runs out.
			AddScreen(GamePanelType.FriendlyDuelConfirmPanel, p => { p.TryShowFriendlyDuelConfirm(1, 60); return true; }, "Decline");
			Add("open " + GamePanelType.FriendlyDuelRequestPanel, () => Panels == null ? null : () => Panels.TryShowFriendlyDuelRequest(1, 2));
			AddSeen(GamePanelType.FriendlyDuelRequestPanel);
			AddHidden(GamePanelType.FriendlyDuelRequestPanel);
			// A realm message lost (ClientRealm's disconnect): its button reconnects and the realm comes back.
			AddScreen(GamePanelType.DisconnectPanel, p => { p.ShowDisconnectPanel(); return true; }, "ConfirmReconnect");
			Add("see the realm reconnected", () => Realm != null && IsOpen(GamePanelType.RealmMenuPanel) ? Nothing : null);
			AddScreen(GamePanelType.WarningPanel, p => p.TryShowWarningPanel(LocalizedStringID.Shop_Message_TransactionFailed));
			// Exit reverts the resolution, which reloads the realm; Confirm keeps it.
			AddScreen(GamePanelType.ConfirmResolutionPanel, p => p.TryShowConfirmResolutionPanel(), "Confirm");
			AddScreen(GamePanelType.KingsPathPanel, p => p.TryShowKingsPathPanel(0));
			AddScreen(GamePanelType.RaidersInvadersPanel, p => p.TryShowRaidersInvadersPanel(new RaiderInvaderEvent(RaiderInvaderEventType.StartsRaiding, true, Realm.ClientRealmState.HexGrid.GetCell(3, 4), "?", 10)));
			// As the rating's unlock shows it.
			AddScreen(GamePanelType.RateUsPanel, p => p.TryShowRateUsPanel(false));
			AddScreen(GamePanelType.ConfirmLowerQualityPanel, p => p.TryShowConfirmLowerQualityPanel());
			// The outposts: once the realm box's outpost has come, its Join button shows the ships to buy; Back
			// comes back to the outposts. (The flag beside the lord, which opens them too, shows only once the
			// outposts panel has asked for the outpost.)
			Add("open " + GamePanelType.VikingOutpostsPanel, () => Panels == null ? null : () => Panels.TryShowPanel(GamePanelType.VikingOutpostsPanel, new VikingOutpostsPanelInitialiser(false)));
			AddSeen(GamePanelType.VikingOutpostsPanel);
			Add("tap the outposts' Join button", () => Click("VikingOutpostsNode", "JoinButton"));
			AddSeen(GamePanelType.JoinOutpostPanel);
			AddClose(GamePanelType.JoinOutpostPanel, GamePanelType.JoinOutpostPanel, false, "Back");
			AddSeen(GamePanelType.VikingOutpostsPanel);
			AddClose(GamePanelType.VikingOutpostsPanel, GamePanelType.VikingOutpostsPanel);
			AddScreen(GamePanelType.ReturnToRealmPanel, p => p.TryShowPanel(GamePanelType.ReturnToRealmPanel));
			AddScreen(GamePanelType.OutpostCargoPanel, p => p.TryShowOutpostCargoPanel());
			AddScreen(GamePanelType.OutpostLeaderboardPanel, p => p.TryShowOutpostLeaderboardPanel(false, false));

			// The options' language buttons: each language applied (the realm reloads) and a label read.
			AddLanguageTaps();
			// The options' Back goes back to the game menu, and its Exit to the realm.
			AddClose(GamePanelType.GameOptionsPanel, GamePanelType.GameOptionsPanel, false, "Back");
			AddSeen(GamePanelType.GameMenuPanel);
			AddClose(GamePanelType.GameMenuPanel, GamePanelType.GameMenuPanel, false, "Exit");
			// The records: the heroes tab first.
			Add("tap the realm menu's records button", () => Click("RealmMenuNode", "RecordsButton"));
			AddSeen(GamePanelType.RecordsPanelGroupPanel);
			AddClose(GamePanelType.RecordsPanelGroupPanel, GamePanelType.HeroesPanel, false, "Exit");
			// The records' friends tab.
			Add("tap the realm menu's records button", () => Click("RealmMenuNode", "RecordsButton"));
			Add("tap the records' friends tab", () => IsOpen(GamePanelType.RecordsPanelGroupPanel) ? Click("Tab1", "Icon") : null);
			AddSeen(GamePanelType.FriendsSetupPanel);
			AddClose(GamePanelType.FriendsSetupPanel, GamePanelType.FriendsSetupPanel);

			Add("panels done", () => Nothing);
		}

		static GamePanelManager Panels
		{
			get
			{
				ClientRealm realm = Realm;
				return realm != null ? realm.ClientRealmState.UIManager.GamePanelManager : null;
			}
		}

		static ClientGridCell Castle
		{
			get { return (ClientGridCell)Realm.ClientRealmState.HexGrid.GetCell(NewRealm.CastleX, NewRealm.CastleY); }
		}

		static bool IsOpen(GamePanelType type)
		{
			GamePanelManager panels = Panels;
			return panels != null && panels.IsPanelVisible(type) && panels.GetPanel(type).Active;
		}

		/// <summary>The step's action once ready (it logs what is seen); after the seconds, one that logs the failure.</summary>
		Func<Action> Within(float seconds, Func<bool> ready, string seen, string failure)
		{
			return () => ready() ? () => Debug.Log("[NewUser] " + seen) : Time.realtimeSinceStartup - m_tappedAt > seconds ? () => Debug.LogError("[NewUser] " + failure) : null;
		}

		/// <summary>Opens the panel, sees it, makes the change (a Next button below the named row), and taps
		/// its close button (the named one, or the first of CloseButtons; hidden: shown only after what the
		/// stand-ins can't do, so the tap is what the button does).</summary>
		void AddScreen(GamePanelType type, Func<GamePanelManager, bool> open, string closeButton = null, bool hidden = false, string change = null)
		{
			Add("open " + type, () => Panels == null ? null : () => open(Panels));
			AddSeen(type);
			if (change != null)
				Add("change the " + change + " with its Next button", () => Click(change, "Next"));
			AddClose(type, type, hidden, closeButton);
		}

		void AddHidden(GamePanelType type)
		{
			Add("look for " + type, Within(5f, () => !IsOpen(type), type + " is closed", type + " did not close"));
		}

		/// <summary>A click on the active button of this name inside the panel.</summary>
		static Action ClickIn(GamePanelType type, string name)
		{
			GamePanelManager panels = Panels;
			return panels != null && IsOpen(type) ? TapAction(panels.GetPanel(type).Transform, new[] { name }) : null;
		}

		/// <summary>A click on the first active row of the panel's list (the named grid's children), of a
		/// name ending as given.</summary>
		static Action ClickRow(GamePanelType type, string grid, string nameEnd = "")
		{
			GamePanelManager panels = Panels;
			Transform list = panels != null && IsOpen(type) ? TransformHelpers.FindIncludingInactive(panels.GetPanel(type).Transform, grid) : null;
			if (list == null) return null;
			foreach (Transform row in list)
			{
				UIButtonClick button = row.GetComponent<UIButtonClick>();
				if (row.gameObject.activeInHierarchy && row.name.EndsWith(nameEnd) && button != null && button.OnClicked != null)
					return () => row.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
			return null;
		}

		void AddSeen(GamePanelType type)
		{
			Add("look for " + type, Within(5f, () => IsOpen(type), type + " is open", type + " did not open"));
		}


		/// <summary>A tap on the close button of the panel (its own, or the tab's that closes a group).</summary>
		void AddClose(GamePanelType type, GamePanelType closer, bool hidden = false, string closeButton = null)
		{
			Add("close " + type, () =>
			{
				GamePanelManager panels = Panels;
				Action tap = panels != null ? TapAction(panels.GetPanel(closer).Transform, closeButton != null ? new[] { closeButton } : CloseButtons, hidden) : null;
				return tap ?? Within(5f, () => false, "", type + " has no close button")();
			});
			AddHidden(type);
		}

		static Action TapAction(Transform node, string[] names, bool hidden = false)
		{
			foreach (string name in names)
				foreach (UIButtonClick button in node.GetComponentsInChildren<UIButtonClick>(hidden))
					if (button.name == name && button.OnClicked != null)
					{
						GameObject go = button.gameObject;
						return () => go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
					}
			return null;
		}


		ClientRealm m_realmBeforeReload;

		/// <summary>The options, from the game menu's Options button (the realm menu's options button opens the game
		/// menu): its Credits and Legal buttons, then English and each next language: Next, Apply (the realm reloads
		/// in it), and the language row's title read in the options again. Apply closes the options once
		/// something has changed; Back goes on to the game menu.</summary>
		void AddLanguageTaps()
		{
			AddOptionsTaps();
			AddSeen(GamePanelType.GameOptionsPanel);
			Add("tap the options' Credits button", () => Click("GameOptionsNodeMobile", "Credits"));
			AddSeen(GamePanelType.GameCreditsPanel);
			// Back shows after a touch on the screen, which the engine stand-in has none of: the tap is
			// what it does, and it goes back to the options.
			AddClose(GamePanelType.GameCreditsPanel, GamePanelType.GameCreditsPanel, true, "Back");
			Add("tap the options' Legal button", () => Click("GameOptionsNodeMobile", "EULA"));
			AddSeen(GamePanelType.TermsOfServicePanel);
			AddClose(GamePanelType.TermsOfServicePanel, GamePanelType.TermsOfServicePanel);
			for (int i = 0; i < 4; i++)
			{
				Add("read the language row's title", () => !IsOpen(GamePanelType.GameOptionsPanel) ? null : () =>
					Debug.Log("[NewUser] language " + Client.Instance.LanguageManager.Language + ": " + LanguageTitle()));
				if (i == 3) break;
				Add("tap the next language", () => Click("LanguageSetting", "Next"));
				Add("apply the options", () => { m_realmBeforeReload = Realm; return Click("GameOptionsNodeMobile", "Apply"); });
				AddHidden(GamePanelType.GameOptionsPanel);
				Add("see the realm reloaded", () => Realm != null && Realm != m_realmBeforeReload ? Nothing : null);
				AddOptionsTaps();
			}
		}

		void AddOptionsTaps()
		{
			Add("tap the realm menu's options button", OpenGameMenu);
			Add("tap the game menu's options button", () => IsOpen(GamePanelType.GameMenuPanel) ? Click("GameMenuNode", "1Options") : null);
		}

		static string LanguageTitle()
		{
			Transform title = TransformHelpers.FindIncludingInactive(Panels.GetPanel(GamePanelType.GameOptionsPanel).Transform, "LanguageSetting/Title");
			return title.GetComponent<UILabel>().text;
		}
	}
}
