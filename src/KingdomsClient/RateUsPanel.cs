/*
 * Asks the player to rate the game. Both the stars and the rate button open the store page for the
 * current platform and then close the panel the same way cancel does. Cancel hides the panel and,
 * when Setup recorded that it was opened from the game options, shows the game menu again.
 */
using UnityEngine;

#pragma warning disable 0618

namespace KingdomsClient
{
	public class RateUsPanel : GamePanel
	{
		private bool m_openedFromGameOptions;

		public RateUsPanel(PanelManager panelManager)
			: base(panelManager, GamePanelType.RateUsPanel, null)
		{
			SetTitle(LocalizedStringID.RateTheGame_Title);
			InitialiseLabel("Info", LocalizedStringID.RateTheGame_Description);
			InitialiseButton("Stars", OnRateClicked);
			InitialiseButton("Rate", OnRateClicked, null, LocalizedStringID.RateTheGame_Action);
			InitialiseButton("Cancel", OnCancelClicked);
		}

		public void Setup(bool fromOptionsPanel)
		{
			m_openedFromGameOptions = fromOptionsPanel;
			// When the panel was opened from options, the cancel button uses the back-button
			// sprite, since closing it returns to the menu.
			InitialiseSprite("Cancel", fromOptionsPanel ? @"RE_menu_button_back" : @"RE_panel_cancel_button");
		}

		private void OnRateClicked(GameObject button)
		{
			if (Client.IsIos)
			{
				Application.OpenURL("https://itunes.apple.com/us/app/total-war-battles-kingdom/idYOUR_APP_STORE_ID?ls=1&mt=8");
			}
			else if (Client.IsAndroid)
			{
				Application.OpenURL("market://details?id=YOUR_ANDROID_PACKAGE_NAME");
			}
			else
			{
				Application.OpenURL("http://store.steampowered.com/app/YOUR_STEAM_APP_ID/");
			}

			// Goes through the cancel path so the return to the options menu also happens after
			// rating.
			OnCancelClicked(null);
		}

		private void OnCancelClicked(GameObject button)
		{
			GamePanelManager.HideCurrentPanel();
			if(m_openedFromGameOptions)
			{
				m_panelManager.ShowGameMenuPanel();
			}
		}
	}
}
