/*
 * Builds the in-game menu panel and controls which of its buttons are shown. The constructor wires
 * each named child button to a click handler and a localized caption, collects the buttons that
 * hide during the tutorial, and finds the grid that holds them. Setup should run before the panel
 * is shown. It sets visibility from the tutorial state, the caller's flags, the platform and
 * unlocked content, then sizes the background sprite to the number of active grid children. The
 * click handlers open external pages, switch to another panel, or hide panels before logging out
 * or quitting.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
	public class GameMenuPanel : GamePanel
	{
        private readonly UIButton m_logoutButton;
        private readonly Transform m_rateUsButton;
        private readonly UIButton m_registerButton;
        private readonly UIButton m_exitButton;
        private readonly UIGridExtended m_grid;
        /// <summary>
        /// Buttons that Setup hides while the realm's tutorial is active; they are switched
        /// together in one pass.
        /// </summary>
        private readonly List<UIButton> m_nonTutorialButtons = new List<UIButton>();

		public GameMenuPanel(PanelManager panelManager) : base(panelManager, GamePanelType.GameMenuPanel)
		{
			SetTitle(LocalizedStringID.GameMenu_Title);
			
            m_registerButton = InitialiseButton("0Register", OnRegisterClicked, null, LocalizedStringID.GameMenu_Action_Register);
			m_nonTutorialButtons.Add(m_registerButton);

			m_nonTutorialButtons.Add(InitialiseButton("1Options", OnOptionsClicked, null, LocalizedStringID.GameMenu_Action_Options));

			m_nonTutorialButtons.Add(InitialiseButton("2Forums", OnForumsClicked, null, LocalizedStringID.GameMenu_Action_Forums));

            m_nonTutorialButtons.Add(InitialiseButton("3Help", OnHelpClicked, null, LocalizedStringID.GameMenu_Action_Help));

            // The rate button may not exist in the layout, so it is only looked up here. It is
            // wired and added to the tutorial list only when found, and every later use checks it
            // for null.
            m_rateUsButton = TransformHelpers.FindIncludingInactive(Transform, "4RateUs");

            if (m_rateUsButton != null)
            {
                m_nonTutorialButtons.Add(InitialiseButton("4RateUs", OnRateClicked, null, LocalizedStringID.GameMenu_Action_RateTheGame));
            }

			// Log out and exit are not in the tutorial list, so the tutorial pass in Setup never
			// hides them; only their own flags do.
			m_logoutButton = InitialiseButton("5LogOut", OnLogOutClicked, null, LocalizedStringID.GameMenu_Action_LogOut);

            m_exitButton = (InitialiseButton("6ExitGame", OnExitGameClicked, null, LocalizedStringID.GameMenu_Action_ExitGame));

			// The social links and the close button are wired but not stored, because Setup never
			// changes their visibility.
			InitialiseButton("Facebook", OnFacebookClicked);
			InitialiseButton("Twitter", OnTwitterClicked);
			InitialiseButton("Youtube", OnYouTubeClicked);
            InitialiseButton("Exit", OnExitClicked);

            m_grid = TransformHelpers.FindIncludingInactive(Transform, "Buttons").GetComponent<UIGridExtended>();
        }

        /// <summary>
        /// The per-button calls run after the tutorial pass and overwrite it, so register and rate
        /// can reappear while the tutorial is active. The active-child count must come after all of
        /// them.
        /// </summary>
        public void Setup(bool showRegisterButton, bool showLogoutButton)
        {
			foreach(var button in m_nonTutorialButtons)
			{
				// With no realm state, these buttons are shown.
				button.gameObject.SetActive(ClientRealmState == null || !ClientRealmState.TutorialActive);
			}
			
			NGUITools.SetActive(m_registerButton.gameObject, showRegisterButton);
			NGUITools.SetActive(m_logoutButton.gameObject, showLogoutButton);
			// The exit-game button is hidden on iOS.
			NGUITools.SetActive(m_exitButton.gameObject, !Client.IsIos);

            if (m_rateUsButton != null)
            {
                NGUITools.SetActive(m_rateUsButton.gameObject, ClientRealmState != null && ClientRealmState.GatedContent.IsUnlocked(GatedContentType.RateUs));
            }

            // On small screens the grid is scaled and the row height fixed before the count below,
            // because both feed the height formula.
            if (Client.IsSmallScreen)
            {
                m_grid.transform.localScale = Vector3.one * Client.DisplaySettings.SmallScreenSettings.AdditionalGameMenuScale;
                m_grid.cellHeight = 75f;
            }

            // Only children whose own active flag is set are counted.
            int activeChildren = 0;

            foreach (Transform child in m_grid.transform)
            {
                if (child.gameObject.activeSelf)
                    activeChildren++;
            }

            UISprite slider = TransformHelpers.FindIncludingInactive(Transform, "GameMenuPanel").GetComponent<UISprite>();
            int oldheight = slider.height;

            // The height is a fixed margin, plus two rows, plus one scaled row per active button.
            // For example, with cellHeight 75, scale 1 and five active buttons: 45 + 150 + 375 =
            // 570.
            slider.height = 45 + (int)m_grid.cellHeight * 2 + (int)(m_grid.cellHeight * activeChildren * m_grid.transform.localScale.x);

            Vector3 sliderPos = slider.transform.localPosition;
            sliderPos.y -= (oldheight - slider.height) * 0.5f;

            // Lays the grid out again after the visibility and scale changes above.
            m_grid.Reposition();  
        }

        /// <summary>
        /// Each of these static handlers opens an external page through Application.OpenURL and
        /// ignores the button argument.
        /// </summary>
        private static void OnForumsClicked(GameObject button)
		{
			Application.OpenURL("http://forums.game.example/forumdisplay.php/208-Example-Forum");
		}

        private static void OnHelpClicked(GameObject button)
        {
            Application.OpenURL("https://support.game.example/hc/categories/200307381");
        }

		private static void OnYouTubeClicked(GameObject button)
		{
			Application.OpenURL("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID");
		}

		private static void OnTwitterClicked(GameObject button)
		{
			Application.OpenURL("https://twitter.com/examplegame");
		}

		private static void OnFacebookClicked(GameObject button)
		{
			Application.OpenURL("https://www.facebook.com/examplegame");
		}

		/// <summary>
		/// Hides this panel, then asks the game panel manager to show the rate panel. Nothing
		/// happens when GamePanelManager is null.
		/// </summary>
		private void OnRateClicked(GameObject button)
		{
            if (GamePanelManager != null)
            {
                GamePanelManager.HideCurrentPanel(false);
                GamePanelManager.TryShowRateUsPanel(true);
            }
		}

		private void OnOptionsClicked(GameObject button)
		{
			m_panelManager.ShowGameOptionsPanel();
		}

		/// <summary>
		/// Same pattern as rating, leading to the registration panel instead.
		/// </summary>
		private void OnRegisterClicked(GameObject button)
		{
            if (GamePanelManager != null)
            {
			    GamePanelManager.HideCurrentPanel(false);
                GamePanelManager.TryShowRegistrationPanel();
            }
		}

        private void OnExitClicked(GameObject button)
        {
            m_panelManager.HideCurrentPanel(false);
        }

		/// <summary>
		/// The realm camera is saved only when realm state exists. All panels are hidden before the
		/// logout flag is raised on the realm.
		/// </summary>
		private void OnLogOutClicked(GameObject button)
		{
            if (ClientRealmState != null)
            {
                ClientRealmState.SaveRealmCamera();
            }
			m_panelManager.HideAllPanels();
			m_clientRealm.Logout = true;
		}

        /// <summary>
        /// Saves the camera and hides panels the same way as logout, then quits the application.
        /// </summary>
        private void OnExitGameClicked(GameObject button)
        {
            if (ClientRealmState != null)
            {
                ClientRealmState.SaveRealmCamera();
            }
            m_panelManager.HideAllPanels();
            Application.Quit();
        }

	}
}
