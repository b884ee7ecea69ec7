// The tapper's "loginmenu" flow (--new-user loginmenu): a new player, on the login's start panel (no tap on Start),
// opens the settings button's menu and its options: the credits and the legal documents opened and closed; the music
// slider moved and applied (the sound engine's volume and the profile's read), moved again and left with Back; the
// next language applied (the login reloads in it: the start panel's labels read) and the previous one back; then the
// menu's exit game button, which quits. It decides nothing for the game.
using System;
using KingdomsClient;
using UnityEngine;

namespace KingdomsPlayer
{
	public partial class NewUser
	{
		Login m_loginBeforeReload;

		void AddLoginMenuTaps()
		{
			// The welcome box is up while the device is benchmarked; the settings button shows with the start panel.
			Add("read the start panel", () => IsShown("WelcomeBoxNode") || !IsShown("StartGameNode") ? null : (Action)LogStartPanel);
			AddSettingsTaps();

			// The credits' Back shows after a touch on the screen, which the engine stand-in has none of: the tap is
			// what it does, and it goes back to the options.
			Add("tap the options' Credits button", () => Click("GameOptionsNodeMobile", "Credits"));
			AddShown("GameCreditsNode");
			Add("tap the credits' Back button", () => TapAction(LoginPanelNode("GameCreditsNode"), new[] { "Back" }, true));
			AddShown("GameOptionsNodeMobile", "GameCreditsNode");
			Add("tap the options' Legal button", () => Click("GameOptionsNodeMobile", "EULA"));
			AddShown("TermsOfServiceNode");
			Add("read the legal document", () => (Action)(() => Debug.Log("[NewUser] legal document: " + LoginLabel("TermsOfServiceNode/HeaderTitle") + ": " + LegalText())));
			Add("tap the legal documents' Back button", () => Click("TermsOfServiceNode", "Back"));
			AddShown("GameOptionsNodeMobile", "TermsOfServiceNode");

			// The music slider moved and applied: the options close to the menu.
			Add("move the music slider to 25%", () => MoveSlider("MusicVolumeSlider", 0.25f));
			Add("apply the options", () => Click("GameOptionsNodeMobile", "Apply"));
			AddShown("GameMenuNode", "GameOptionsNodeMobile");
			Add("read the music volume", () => LogMusicVolume);
			// Moved again, and Back: the options close to the menu, the change not applied.
			Add("tap the menu's options button", () => Click("GameMenuNode", "1Options"));
			AddShown("GameOptionsNodeMobile");
			Add("move the music slider to 75%", () => MoveSlider("MusicVolumeSlider", 0.75f));
			Add("read the music volume", () => LogMusicVolume);
			Add("tap the options' Back button", () => Click("GameOptionsNodeMobile", "Back"));
			AddShown("GameMenuNode", "GameOptionsNodeMobile");
			Add("read the music volume", () => LogMusicVolume);
			Add("tap the menu's Exit button", () => Click("GameMenuNode", "Exit"));
			AddShown("StartGameNode", "GameMenuNode");

			// The next language, then the previous one: each applied reloads the login in it.
			AddLanguageApplied("Next");
			AddLanguageApplied("Previous");

			AddSettingsTaps(false);
			Add("tap the menu's exit game button", () => Click("GameMenuNode", "6ExitGame"));
		}

		/// <summary>The settings button, then (unless not asked) the menu's options button.</summary>
		void AddSettingsTaps(bool options = true)
		{
			Add("tap the settings button", () => IsShown("WelcomeBoxNode") ? null : Click("SettingsButtonNode", "Options"));
			AddShown("GameMenuNode", "StartGameNode");
			if (!options) return;
			Add("tap the menu's options button", () => Click("GameMenuNode", "1Options"));
			AddShown("GameOptionsNodeMobile", "GameMenuNode");
		}

		/// <summary>The options' language button (Next or Previous) and Apply; the login reloaded, its start panel read.</summary>
		void AddLanguageApplied(string button)
		{
			AddSettingsTaps();
			Add("tap the language's " + button + " button", () => Click("LanguageSetting", button));
			Add("apply the options", () => { m_loginBeforeReload = FindObjectOfType<Login>(); return Click("GameOptionsNodeMobile", "Apply"); });
			Add("see the login reloaded", () =>
			{
				Login login = FindObjectOfType<Login>();
				return login != null && login != m_loginBeforeReload && IsShown("StartGameNode") && !IsShown("WelcomeBoxNode") ? Nothing : null;
			});
			Add("read the start panel", () => LogStartPanel);
		}

		/// <summary>Seen once the node is shown (and the other node, if given, hidden); after 5 seconds, the failure logged.</summary>
		void AddShown(string node, string hidden = null)
		{
			Add("look for " + node, Within(5f, () => IsShown(node) && (hidden == null || !IsShown(hidden)), node + " is shown", node + " did not show"));
		}

		static Transform LoginPanelNode(string name)
		{
			return TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, name);
		}

		static string LoginLabel(string path)
		{
			return LoginPanelNode(path).GetComponent<UILabel>().text;
		}

		/// <summary>The legal document's text as its rows show it (the rows below the grid's template row, 0Content).</summary>
		static string LegalText()
		{
			string text = "";
			foreach (Transform row in LoginPanelNode("TermsOfServiceNode/Grid"))
			{
				string line = row.name != "0Content" ? row.GetComponent<UILabel>().text : "";
				if (line.Length > 0) text += (text.Length > 0 ? " " : "") + line;
			}
			return text;
		}

		/// <summary>The slider dragged to the value, as a finger leaves it (NGUI sets the value, which calls its change event).</summary>
		static Action MoveSlider(string name, float value)
		{
			return IsShown(name) ? () => LoginPanelNode(name).GetComponent<UISlider>().value = value : null;
		}

		static void LogStartPanel()
		{
			Debug.Log("[NewUser] start panel in " + Client.Instance.LanguageManager.Language + ": " + LoginLabel("StartGameTitleLabel") + " | " + LoginLabel("LoginTitleLabel") + " | " + LoginLabel("LoginButtonLabel"));
		}

		static void LogMusicVolume()
		{
			float engine;
			AkSoundEngine.RTPCValues.TryGetValue("global_music_volume", out engine);
			Debug.Log("[NewUser] music volume: sound engine " + engine + ", profile " + ClientProfile.MusicVolumePercent);
		}
	}
}
