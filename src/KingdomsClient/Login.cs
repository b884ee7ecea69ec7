/*
 * Runs the pre-game login screen of a Unity client built on NGUI. Initialise picks a quality
 * level, running an additive benchmark scene on some Android devices, and wires the buttons on the
 * start, login, message box and option panels. Login requests go through a LoginClient that
 * FrameStepUpdate polls every frame and hands to ParseLoginClientResult. Server replies walk a
 * chain in ProcessServerMessage: session and service address, then a realm address request, then a
 * crest request, then a success flag that makes the loading panel appear before moving to the
 * realm or intro. Panel visibility follows m_panelHistory, whose last entry is the current panel,
 * while legal documents fetched per realm id must all be accepted before login completes.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;
using System;
using KingdomsClient;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Overrides Initialise, FrameStepUpdate and ProcessServerMessage of ClientComponent; the base
    /// FrameStepUpdate is called partway through this class's own update, before the steps that are
    /// skipped during benchmarking.
    /// </summary>
    public class Login : ClientComponent 
	{
		#region Constants
	
		public const string ClusterName = null;
		/// <summary>
		/// Built by concatenating three parts; Initialise copies it into
		/// ClientSettings.LoginBoxAddress through the LoginBoxAddress property.
		/// </summary>
		public readonly string LoginAddress = "account-121" + ".login-portal" + ".example";
		/// <summary>
		/// Placeholder put in the password field when a remembered password exists;
		/// GetPasswordFromLabel treats exactly this text, or an empty field, as a request to use
		/// m_savedPassword instead.
		/// </summary>
		private const string FakePasswordString = "**********";
		/// <summary>
		/// Android devices whose stored benchmark result is under this value rerun the benchmark at
		/// start-up and are reported as low-fps by IsSupportedDevice. For example, a stored value
		/// of 5 reruns it; a stored value of 7 does not.
		/// </summary>
		private const float BenchmarkFPSLowerLimit = 7.0f;
		
		#endregion

		/// <summary>
		/// Values pushed onto m_panelHistory. None stands for "no panel shown"; it is pushed while
		/// a login request is pending, which lets the login progress indicator appear.
		/// </summary>
		private enum PanelType
		{
			None,
			StartGame,
			Login,
			Menu,
			Options,
			Credits,
			ConfirmChanges,
			TermsOfService,
			VerifyEmail,
			Error,
			StartGameQuery,
			LoginQuery,
			AcceptConditions
			
		}

		
		/// <summary>
		/// Its text is written to the Version label in Initialise; when no asset is assigned the
		/// label is left as it is.
		/// </summary>
		public TextAsset BuildNumberFile;

		#region Fields

        /// <summary>
        /// Set before this scene loads. Initialise shows it once as an error over the start panel,
        /// clears the saved session so no automatic refresh runs, and then nulls it.
        /// </summary>
        public static string InitialMessageToShow;

		private GameObject m_settingsButtonNode;

		private LoginPanelManager m_loginPanelManger;
		
		/// <summary>
		/// True while the benchmark scene runs; during that time FrameStepUpdate returns right
		/// after the base update, so server messages, legal documents and login completion wait.
		/// </summary>
		private bool m_runBenchmark;
		/// <summary>
		/// Loaded from the profile at start, replaced by the measured value when the benchmark
		/// finishes, and sent in unsupported-device reports.
		/// </summary>
		private int m_benchmarkFPS;

		private LoginProgressIndicator m_loginProgress;

		private GameObject m_scaledPanelsGroup;
		private GameObject m_foregroundGroup;

		private GameObject m_welcomeBoxPanel;
		private GameObject m_startGamePanel;
		private GameObject m_loginPanel;
		private GameObject m_messageBoxPanel;

        private GameObject m_internetAvailabilityObject;
        private UILabel m_internetAvailabilityLabelObject;

		private GameMenuPanel m_menuPanel;
		private GameOptionsPanel m_optionsPanel;
		private TermsOfServicePanel m_termsOfServicePanel;
		private ConfirmResolutionPanel m_confirmChangesPanel;
		private GameCreditsPanel m_creditsPanel;
		private AcceptConditionsPanel m_acceptConditionsPanel;
		private VerifyEmailPanel m_verifyEmailPanel;

		private UILabel m_userNameLabel;
		private UILabel m_passwordLabel;
		private UIInput m_passwordInput;
		/// <summary>
		/// Remembered password read from the profile; it stands in for the placeholder text when
		/// credentials are sent or saved.
		/// </summary>
		private string m_savedPassword;
		private UIToggle m_savePasswordToggle;
		/// <summary>
		/// Panel stack whose last entry is the current panel. TryShowPanel truncates the list when
		/// a type is shown again, so through that method each type appears at most once.
		/// </summary>
		private readonly List<PanelType> m_panelHistory = new List<PanelType>();

		/// <summary>
		/// Set when the crest reply arrives; together with CanProceedToLogin it lets
		/// FrameStepUpdate start the loading panel and leave the scene.
		/// </summary>
		private bool m_loginSuccess;
		private UILabel m_messageBoxLabel;

		private LanguageManager m_languageManager;
		
		private Transform m_unscaledPanelsGroup;
		private CrestConfig m_crestConfig;
		/// <summary>
		/// Records whether Return went down while the login panel was active, so the release only
		/// submits when both the press and the release happened on that panel.
		/// </summary>
		private bool m_returnKeyDownInLoginPanel;
		/// <summary>
		/// True when a trial user name is stored; it chooses ContinueTrial over StartTrial and
		/// picks the wording of the start button and its tooltip.
		/// </summary>
		private bool m_continueGame;
		private UIRoot m_uiRoot;
		private PaymentAndAppID m_paymentPlatform;
		/// <summary>
		/// Filled from the REALMID reply; it is the key used to fetch and accept the legal
		/// documents.
		/// </summary>
		private string m_guid;
		private TnCClient m_tncClient;
		private LoginClient m_loginClient;
		/// <summary>
		/// Documents the user still has to accept. Null or empty means login may proceed; otherwise
		/// FrameStepUpdate shows the accept panel.
		/// </summary>
		private List<LegalDocument> m_userSpecificLegalDocuments;

        /// <summary>
        /// Queue for the message box. TryShowNextMessageBoxMessage takes the last entry, so the
        /// newest waiting message is shown first.
        /// </summary>
        private readonly List<MessageBoxDetails> m_pendingMessages = new List<MessageBoxDetails>();

        /// <summary>
        /// Localized id shown in the connectivity label; the label is refreshed from it every
        /// frame.
        /// </summary>
        private LocalizedStringID m_connectivityStatus;

        public delegate void OnEmailResendResponse();

        /// <summary>
        /// Immutable header and text pair held in the message queue until shown.
        /// </summary>
        private class MessageBoxDetails
        {
            public MessageBoxDetails(string header, string text)
            {
                Header = header;
                Text = text;
            }

            public string Header { get; private set; }
            public string Text { get; private set; }
        }

        /// <summary>
        /// Set by ResendEmailVerification, invoked when the resend succeeds, and cleared after any
        /// result of that operation.
        /// </summary>
        private OnEmailResendResponse m_onEmailResendResponse;

        public bool IsMessageBoxVisible
        {
            get { return NGUIHelpers.GetActive(m_messageBoxPanel); }
        }
		#endregion
		#region Properties
        private static string ServerClusterName
        {
            get
            {
                return null;
            }
        }

        private string LoginBoxAddress
        {
            get
            {
                return LoginAddress;
            }
        }
		/// <summary>
		/// Counts only the menu, options and terms-of-service panels; each must have been created
		/// and be active. Credits and confirm panels are not included.
		/// </summary>
		public bool AreOptionsPanelsVisible
		{
			get { return (m_menuPanel != null && m_menuPanel.Active) 
						|| (m_optionsPanel != null && m_optionsPanel.Active)
						|| (m_termsOfServicePanel != null && m_termsOfServicePanel.Active)
				; }
		}
		#endregion
		#region Methods
		#region Panel Methods

		/// <summary>
		/// Pops the current panel and then drops any trailing None entries, so going back never
		/// lands on the blank pending-login state. Example: [StartGame, None, Error] becomes
		/// [StartGame], and StartGame is shown when openPrevious is true.
		/// </summary>
		public void HideCurrentPanel(bool openPrevious = true)
		{
			// List.Remove deletes the first equal entry, which is the last one as long as each
			// type appears once.
			m_panelHistory.Remove(m_panelHistory.Last());
			
			while (m_panelHistory.Count > 0 && m_panelHistory.Last() == PanelType.None)
			{
				// Remove returns false only when nothing matched; breaking then keeps the loop
				// from spinning on a list it cannot shrink.
				if (!m_panelHistory.Remove(m_panelHistory.Last()))
				{
					break;
				}
			}

			if (openPrevious)
			{
				ShowPanel();
			}
		}

		/// <summary>
		/// The panel is fetched from the manager once and cached; Setup runs on every call so the
		/// panel reflects current settings before it is pushed.
		/// </summary>
		public void ShowGameOptionsPanel()
		{
			if (m_optionsPanel == null)
			{
				m_optionsPanel = (GameOptionsPanel) m_loginPanelManger.GetPanel(GamePanelType.GameOptionsPanel);
			}

			m_optionsPanel.Setup();

			TryShowPanel(PanelType.Options);
		}

		/// <summary>
		/// Same lazy fetch as the options panel; the selection list and preselected index are
		/// passed to Setup before the panel is pushed.
		/// </summary>
		public void ShowTermsOfServicePanel(List<TermsOfServicePanel.TermsOfServiceSelectionType> type, int preseletedIndex)
		{
			if(m_termsOfServicePanel == null)
			{
				m_termsOfServicePanel = (TermsOfServicePanel)m_loginPanelManger.GetPanel(GamePanelType.TermsOfServicePanel);
			}

			m_termsOfServicePanel.Setup(type, preseletedIndex);

			TryShowPanel(PanelType.TermsOfService);
		}

		/// <summary>
		/// No Setup is needed here; ShowPanel calls Show or Hide on the credits panel depending on
		/// whether Credits is current.
		/// </summary>
		public void ShowCreditsPanel()
		{
			if (m_creditsPanel == null)
			{
				m_creditsPanel = (GameCreditsPanel) m_loginPanelManger.GetPanel(GamePanelType.GameCreditsPanel);
			}

      
			TryShowPanel(PanelType.Credits);
		}

		/// <summary>
		/// Reuses the settings-button handler with no button object.
		/// </summary>
		public void ShowGameMenuPanel()
		{
			OnMenuButtonClicked(null);
		}

		/// <summary>
		/// Sends one acceptance per pending document under m_guid and then refetches the list. When
		/// the refetch comes back empty, CanProceedToLogin turns true and FrameStepUpdate can
		/// complete a login whose crest has already arrived.
		/// </summary>
		public void OnAcceptTermsAndConditions()
		{
			m_acceptConditionsPanel.Hide(false);
			if (m_userSpecificLegalDocuments != null)
			{
				foreach (var legalDocument in m_userSpecificLegalDocuments)
				{
					m_tncClient.AcceptLegalDocument(m_guid, legalDocument);
				}
				
			}
			FetchLatestLegalDocumentsForUser();
		}

		public void OnExitTermsAndConditions()
		{
		}
		#endregion

        #region Override Methods

        /// <summary>
        /// Order matters: quality and benchmark state come first because they decide whether the
        /// foreground is visible, the panel manager must exist before the panels built with it, and
        /// the message box label must be found before SetErrorText can run for
        /// InitialMessageToShow.
        /// </summary>
        protected override void Initialise()
        {
            m_languageManager = Client.Instance.LanguageManager;

            var quality = Client.ClientSettings.Quality;
            m_benchmarkFPS = ClientProfile.BenchmarkFPS;
			// The benchmark runs only on Android and only when the quality was never chosen
			// (Default) or the stored FPS is below the lower limit.
			m_runBenchmark = Client.IsAndroid && ((quality == QualityType.Default) || (m_benchmarkFPS < Login.BenchmarkFPSLowerLimit));

			if (m_runBenchmark)
			{
                // only devices with >1 gig of memory can safely run benchmark (devices with 1gig+ are of better quality)
                if (Client.IsOneGigOrLowerAndroidDevice )
                {
                    // Skips the benchmark and stores a fixed result: 30 FPS in the profile, the
                    // lowest Android quality, and 1 as the metrics value instead of a measured
                    // one.
                    m_benchmarkFPS = 30;
                    Client.Instance.SetQuality(QualityType.Android3Low);
                    ClientProfile.BenchmarkFPS = m_benchmarkFPS;
                    Client.MetricsBenchmarkFPS = 1;
                    m_runBenchmark = false;
                }
                else
                {
                    // Loads the benchmark scene on top of this one; FrameStepUpdate polls its
                    // camera each frame until the run reports done.
                    Application.LoadLevelAdditive("Benchmark");
                }

			}
			else
			{
				Client.Instance.SetQuality(quality);
			}

			m_foregroundGroup = TransformHelpers.FindIncludingInactive(UIRoot, "Foreground").gameObject;
            m_scaledPanelsGroup = TransformHelpers.FindIncludingInactive(UIRoot, "ScaledPanels").gameObject;

			// While benchmarking, the foreground is hidden and the welcome box shows the
			// benchmarking text; FrameStepUpdate reverses both once the result is in.
			NGUITools.SetActive(m_foregroundGroup, !m_runBenchmark);


            m_welcomeBoxPanel = TransformHelpers.FindIncludingInactive(UIRoot, "WelcomeBoxNode").gameObject;
			NGUITools.SetActive(m_welcomeBoxPanel, m_runBenchmark);
			if (m_runBenchmark)
			{
				TransformHelpers.FindIncludingInactive(UIRoot, "WelcomeTextLabel").GetComponent<UILabel>().text = m_languageManager.GetLocalizedString(LocalizedStringID.Benchmarking_In_Progress);
			}

            Initialise(null);

            TWASID = null;

            WebRequest.DisconnectAll();

			Client.ClientSettings.LoginBoxAddress = LoginBoxAddress;

			// Both clients are created once per scene start; m_loginClient is polled every frame
			// in FrameStepUpdate.
			m_tncClient = TnCClient.Create();
		    m_loginClient = LoginClient.Create();

            m_unscaledPanelsGroup = TransformHelpers.FindIncludingInactive(UIRoot, "UnscaledPanels");

            m_uiRoot = UIRoot.GetComponent<UIRoot>();

            m_startGamePanel = TransformHelpers.FindIncludingInactive(UIRoot, "StartGameNode").gameObject;

            if (Client.IsSmallScreen)
            {
                m_startGamePanel.transform.localScale = Vector3.one * Client.DisplaySettings.SmallScreenSettings.LoginStartScreenScale;
            }

            TransformHelpers.FindIncludingInactive(m_startGamePanel.transform, "StartGameButton").GetComponent<UIButtonClick>().OnClicked = OnStartGameStartButtonClicked;
            TransformHelpers.FindIncludingInactive(m_startGamePanel.transform, "LoginButton").GetComponent<UIButtonClick>().OnClicked = OnStartGameLoginButtonClicked;

            m_loginProgress = TransformHelpers.FindIncludingInactive(m_uiRoot.transform, "LoginProgress").GetComponent<LoginProgressIndicator>();

            m_settingsButtonNode = TransformHelpers.FindIncludingInactive(m_uiRoot.transform, "SettingsButtonNode").gameObject;

            TransformHelpers.FindIncludingInactive(m_settingsButtonNode.transform, "Options").GetComponent<UIButtonClick>().OnClicked = OnMenuButtonClicked;

            // Must be created before the three panels below, which take it in their constructors,
            // and before any lazy GetPanel call.
            m_loginPanelManger = new LoginPanelManager(this, m_languageManager);

			m_confirmChangesPanel = new ConfirmResolutionPanel(m_loginPanelManger);
			m_verifyEmailPanel = new VerifyEmailPanel(m_loginPanelManger);
			m_acceptConditionsPanel = new AcceptConditionsPanel(m_loginPanelManger);
			
			var existingTrialName = ClientProfile.TrialUserLordName;
			// The returning trial player's lord name is shown only when both it and the trial user
			// name are stored; otherwise the new-player text is used.
			if ( existingTrialName != string.Empty && ClientProfile.TrialUserName != string.Empty )
			{
				SetLabelText(m_startGamePanel, "StartGameTitleLabel", existingTrialName);
			}
			else
			{
				SetPanelLabelText(m_startGamePanel, "StartGameTitleLabel", LocalizedStringID.MainMenu_NewPlayer);
			}			
			SetPanelLabelText(m_startGamePanel, "LoginTitleLabel", LocalizedStringID.MainMenu_RegisteredPlayer);
			SetPanelLabelText(m_startGamePanel, "LoginButtonLabel", LocalizedStringID.MainMenu_Login);

			// Picks the phone or normal login layout and deactivates the other, so only one login
			// node can ever be active.
			var suffix = Client.IsSmallScreen ? "_phone" : string.Empty;
			var notSuffix = Client.IsSmallScreen ? string.Empty : "_phone";
			m_loginPanel = TransformHelpers.FindIncludingInactive(UIRoot, "LoginNode" + suffix).gameObject;
			var garbage = TransformHelpers.FindIncludingInactive(UIRoot, "LoginNode" + notSuffix).gameObject;
			garbage.SetActive(false);

			TransformHelpers.FindIncludingInactive(m_loginPanel.transform, "LoginButton").GetComponent<UIButtonClick>().OnClicked = OnLoginLoginButtonClicked;
			TransformHelpers.FindIncludingInactive(m_loginPanel.transform, "BackButton").GetComponent<UIButtonClick>().OnClicked = OnLoginBackButtonClicked;

			m_userNameLabel = TransformHelpers.FindIncludingInactive(m_loginPanel.transform, "UserNameInput").GetComponent<UILabel>();
			m_passwordLabel = TransformHelpers.FindIncludingInactive(m_loginPanel.transform, "PasswordInput").GetComponent<UILabel>();
			m_savePasswordToggle = TransformHelpers.FindIncludingInactive(m_loginPanel.transform, "RememberPasswordCheckBox").GetComponent<UIToggle>();
			m_passwordInput = TransformHelpers.FindIncludingInactive(m_loginPanel.transform, "PasswordInput").GetComponent<UIInput>();

			SetPanelLabelText(m_loginPanel, "UserNameTitleLabel", LocalizedStringID.MainMenu_Email);
			SetPanelLabelText(m_loginPanel, "PasswordTitleLabel", LocalizedStringID.MainMenu_Password);
			SetPanelLabelText(m_loginPanel, "RememberPasswordLabel", LocalizedStringID.MainMenu_RememberPassword);
			SetPanelLabelText(m_loginPanel, "LoginLabel", LocalizedStringID.MainMenu_Login);

			// NGUI's [u] markup underlines the text so the label reads as a link.
			TransformHelpers.FindIncludingInactive(m_loginPanel.transform, "ForgotPasswordButton").GetComponent<UILabel>().text =
				"[u]" + m_languageManager.GetLocalizedString(LocalizedStringID.MainMenu_ForgotPassword) + "[/u]";
			TransformHelpers.FindIncludingInactive(m_loginPanel.transform, "ForgotPasswordButton").GetComponent<UIButtonClick>().OnClicked = OnForgotPasswordButtonClicked;

			// With remember-me set, the field shows only the placeholder while the real password
			// stays in m_savedPassword; without it, the field starts empty and no saved password
			// is used.
			if (ClientProfile.RememberMe)
			{
				m_savedPassword = ClientProfile.Password;
				m_passwordInput.value = FakePasswordString;
			}
			else
			{
				m_savedPassword = null;
				m_passwordLabel.text = string.Empty;
			}

			m_savePasswordToggle.value = ClientProfile.RememberMe;
			var userNameInput = TransformHelpers.FindIncludingInactive(m_loginPanel.transform, "UserNameInput").GetComponent<UIInput>();
			userNameInput.value = ClientProfile.RegisteredUserName;

			m_messageBoxPanel = TransformHelpers.FindIncludingInactive(UIRoot, "MessageBoxNode").gameObject;
			TransformHelpers.FindIncludingInactive(m_messageBoxPanel.transform, "OKButton").GetComponent<UIButtonClick>().OnClicked = OnMessageBoxOKButtonClicked;
			m_messageBoxLabel = TransformHelpers.FindIncludingInactive(m_messageBoxPanel.transform, "MessageLabel").GetComponent<UILabel>();

			SetPanelLabelText(m_messageBoxPanel, "OKLabel", LocalizedStringID.MainMenu_ConnectionErrorOK);

			// Without a build number asset, the Version label keeps whatever text it had in the
			// scene.
			if (BuildNumberFile != null)
			{
				var versionObject = TransformHelpers.FindIncludingInactive(UIRoot, "Version").gameObject;
                var buildString = BuildNumberFile.text;
				if (ServerClusterName != null)
				{
				    buildString += ", using " + ServerClusterName + " cluster" ;
				}
				versionObject.GetComponent<UILabel>().text = buildString;
			}

            // The label starts at "checking connection" and is then refreshed every frame from
            // m_connectivityStatus.
            m_internetAvailabilityObject = TransformHelpers.FindIncludingInactive(UIRoot, "InternetAvailability").gameObject;
            if (m_internetAvailabilityObject != null)
            {
                m_internetAvailabilityLabelObject = m_internetAvailabilityObject.GetComponent<UILabel>();
                m_connectivityStatus = LocalizedStringID.Connection_Status_CheckingConnection;
                SetInternetConnectionStatusLabel();

                CheckForInternetConnection();
            }

            // The start panel is pushed before Error so that pressing OK pops back to it. Example:
            // history [StartGame, Error] has two entries, so OK calls HideCurrentPanel and leaves
            // [StartGame].
            if (InitialMessageToShow != null)
            {
                ClientProfile.LastSession = string.Empty;

                SetErrorText(InitialMessageToShow);

                InitialMessageToShow = null;

                TryShowPanel(StartPanelType);
                TryShowPanel(PanelType.Error);
            }
            else
            {
				// Without a saved session the start panel appears. With one, the blank None state
				// shows the progress indicator while the session is refreshed; if the refresh
				// fails, ParseLoginClientResult clears the session and shows the start panel.
				if(string.IsNullOrEmpty(ClientProfile.LastSession))
				{
					TryShowPanel(StartPanelType);
				}
				else
				{
					TryShowPanel(PanelType.None);

					m_loginClient.RefreshSession(ClientProfile.LastSession);			
				}

            }

			// The resolution confirmation is shown once, and the flag is cleared so a later return
			// to this scene does not show it again.
			if (Client.ResolutionConfirmRequired)
			{
				ShowConfirmChangesPanel();

				Client.ResolutionConfirmRequired = false;
			}

			InitialiseQueryButtons();

            // A loading panel left over from the previous scene is hidden at once.
            if (ms_loadingPanel != null)
            {
                ms_loadingPanel.Hide(0.0f);
            }


            m_paymentPlatform = null;

            // Audio page login menu music

            SoundEngine.Initialise();
            SoundEngine.LoadGlobalBanks();
            SoundEngine.SetListener(UIRoot.gameObject, SoundEngine.CameraType.None);
            SoundEngine.PlayMainMenuMusic();

            if (Client.IsSmallScreen)
            {
                m_scaledPanelsGroup.transform.localScale = Vector3.one * Client.DisplaySettings.SmallScreenSettings.ModalPanelsScale;
                m_settingsButtonNode.transform.localScale = Vector3.one * Client.DisplaySettings.SmallScreenSettings.AdditionalGameMenuScale;
            }
        }

        protected override void ApplicationQuit()
        {
        }

        /// <summary>
        /// Per-frame order: benchmark poll, login client poll, status label, panel updates,
        /// payment, keys, remember toggle, UI scaling, base update; the remaining steps run only
        /// when no benchmark is active.
        /// </summary>
        protected override void FrameStepUpdate(float deltaRealtime, float addedTime)
        {
            if (m_runBenchmark)
            {
                var benchmarkCamera = GameObject.Find("Benchmark Camera");
                if (benchmarkCamera != null)
                {
                    var benchmark = benchmarkCamera.GetComponent<Benchmark>();
                    // When the benchmark finishes, its quality and FPS are applied and stored in
                    // both the profile and the metrics, and the normal UI is restored.
                    if (benchmark.IsDone)
                    {
                        Client.Instance.SetQuality(benchmark.QualityType);

                        m_benchmarkFPS = benchmark.FramesPerSecond;
						ClientProfile.BenchmarkFPS = m_benchmarkFPS;
						Client.MetricsBenchmarkFPS = m_benchmarkFPS;
						Debug.Log("Benchmark FPS = " + m_benchmarkFPS);
						m_runBenchmark = false;

						NGUITools.SetActive(m_welcomeBoxPanel, false);
						NGUITools.SetActive(m_foregroundGroup, true);
                    }
                }
            }

            if (m_loginClient != null)
            {
                // Update returns null until a request finishes; each finished request is handled
                // once.
                var clientResult = m_loginClient.Update();
                if (clientResult != null)
                {
                    ParseLoginClientResult(clientResult);
                }
            }

            SetInternetConnectionStatusLabel();

            UpdatePanels(deltaRealtime);

            if (m_paymentPlatform != null)
            {
                m_paymentPlatform.Update();
            }

            // Escape goes from Login back to StartGame and from StartGame to the menu.
            // AcceptConditions ignores it so the terms cannot be dismissed, and any other current
            // panel, None included, returns to StartGame.
            if (Input.GetKeyDown(KeyCode.Escape) && m_panelHistory.Count > 0)
            {
                var currentPanelType = m_panelHistory.Last();

                if (currentPanelType == PanelType.Login)
                {
                    TryShowPanel(PanelType.StartGame);
                }
                else if (currentPanelType == PanelType.StartGame)
                {
                    ShowGameMenuPanel();
                }
                else if (currentPanelType != PanelType.AcceptConditions)
                {
                    TryShowPanel(PanelType.StartGame);
                }
            }
			
			if (Input.GetKeyDown(KeyCode.Return))
			{
				m_returnKeyDownInLoginPanel = m_loginPanel.activeSelf;
			}
			
			// Submitting on key release, after a press recorded on the login panel, keeps a Return
			// pressed elsewhere from triggering a login.
			if (Input.GetKeyUp(KeyCode.Return))
			{
				if( m_returnKeyDownInLoginPanel && m_loginPanel.activeSelf)
				{
					OnLoginLoginButtonClicked(null);
				}
			}

			if (m_loginPanel.activeSelf && m_savePasswordToggle.value != ClientProfile.RememberMe && m_savePasswordToggle.value == false)
			{
				// no password saving? Then clear old one immediately out of preferences to prevent security threat.
				ClientProfile.ClearRememberedUserAccount();
			}

			// Counter-scales the unscaled group against NGUI's root scaling. Example: screen
			// height 1536 with activeHeight 768 gives heightScale 2 and localScale 0.5.
			var heightScale = Screen.height/(float)m_uiRoot.activeHeight;
			m_unscaledPanelsGroup.localScale = Vector3.one / heightScale;

            // The base update runs even while benchmarking; only the steps after the early return
            // are held back.
            base.FrameStepUpdate(deltaRealtime, addedTime);

            if (m_runBenchmark)
            {
                return;
            }

            // Server messages are handled by the ProcessServerMessage override, and errors are
            // routed to OnIncomingErrorMessage.
            ProcessServerMessages(OnIncomingErrorMessage);

            if (ms_loadingPanel != null)
            {
                ms_loadingPanel.FramestepUpdate(deltaRealtime);
            }
	        // Once a realm id is known and documents remain, the accept panel is set up with their
	        // types and shown directly. AcceptConditions is pushed unless it or ConfirmChanges is
	        // already in the history.
	        if( !string.IsNullOrEmpty(m_guid) && !CanProceedToLogin && !m_acceptConditionsPanel.Active )
	        {
				List<TermsOfServicePanel.TermsOfServiceSelectionType>  termsNeedingAcceptance = new List<TermsOfServicePanel.TermsOfServiceSelectionType>();
				if (m_userSpecificLegalDocuments != null)
				{
					foreach (var legalDocument in m_userSpecificLegalDocuments)
					{
						termsNeedingAcceptance.Add(legalDocument.Type);
					}
				}

				m_acceptConditionsPanel.Setup(false, termsNeedingAcceptance);
				m_acceptConditionsPanel.Show(false);
	             if( !m_panelHistory.Contains(PanelType.AcceptConditions) && !m_panelHistory.Contains(PanelType.ConfirmChanges) )
	             {
	                m_panelHistory.Add(PanelType.AcceptConditions);
	             }
	        }
            // Both the crest reply and an empty document list are required. A hidden loading panel
            // is first given crest textures and shown; on later frames, once it is fully visible
            // (or when there is no loading panel), the client goes to the realm or, for users who
            // have not seen the intro, to the intro. Frames in between do nothing.
            if (m_loginSuccess && CanProceedToLogin)
            {
                if (ms_loadingPanel == null || ms_loadingPanel.IsFullyVisible)
                {
                    if (ClientProfile.GetHasSeenIntro(Client.Instance.UserName))
                    {
                        Client.Instance.GotoRealm(null);
                    }
                    else
                    {
                        Client.Instance.GotoIntro();
                    }
                }
                else if (ms_loadingPanel.IsHidden)
                {
                    if (m_crestConfig == null)
                    {
                        // Used when the server sent no CREST line.
                        m_crestConfig = DefaultCrestConfig;
                    }
                    Client.Instance.CreateClientCrestTexture(m_crestConfig);
                    ms_loadingPanel.BannerIcon = Client.Instance.ClientCrestBannerTexture;
                    ms_loadingPanel.RoundShieldIcon = Client.Instance.ClientCrestRoundShieldTexture;
                    ms_loadingPanel.KiteShieldIcon = Client.Instance.ClientCrestKiteShieldTexture;
                    ms_loadingPanel.Show(KingdomsClient.LoadingPanel.IconType.Banner, true);
                }
            }

            // The progress indicator fades in only when the loading panel is hidden and no panel
            // is current, meaning the history is empty or its last entry is None.
            var showLoginProgress = ms_loadingPanel.IsHidden && (m_panelHistory.Count == 0 || m_panelHistory.Last() == PanelType.None);
            m_loginProgress.TargetAlpha = showLoginProgress ? 1 : 0;

			// Consumes the flag so the login scene is reloaded once.
			if(ReloadScene)
			{
				ReloadScene = false;
				Client.Instance.GotoLogin();
			}
        }

        /// <summary>
        /// Parses newline-separated KEY=VALUE lines. The first unknown key stops parsing for the
        /// rest of the message. The flags then pick one next step in priority order. Example:
        /// "SESSION=a" plus "SERVICE_BOX=b" requests the realm address; a later reply with
        /// REALM_BOX requests the crest; a CREST reply sets m_loginSuccess.
        /// </summary>
        protected override bool ProcessServerMessage(string message)
        {
            bool gotSessionID = false;
            bool gotRealmServerAddress = false;
            bool gotCrest = false;
            bool gotServiceServerAddress = false;

            var stringReader = new StringReader(message);
            
            while (true)
            {
                var messageLine = stringReader.ReadLine();
                if (messageLine == null)
                {
                    break;
                }

                // Values are taken from parts[1], so anything after a second '=' is dropped except
                // for SAVE_TRIAL_USERNAME, which rejoins it.
                string[] parts = messageLine.Split('=');
                if (parts.Length == 0)
                {
                    continue;
                }

                string command = parts[0];

                // The session becomes current, is stored as the Normal alternative session, and is
                // saved as LastSession so the next start can refresh it.
                if (command == "SESSION")
                {
                    Client.ClientSettings.SessionID = parts[1];
                    if (!AlternativeSessions.ContainsKey("Normal"))
                    {
                        AlternativeSessions.Add("Normal", parts[1]);
                    }
                    else
                    {
                        AlternativeSessions["Normal"] = parts[1];
                    }
                    ClientProfile.LastSession = Client.ClientSettings.SessionID;

                    gotSessionID = true;
                }
                else if (command.EndsWith("_SESSION")) // Must appear after SESSION due to overlap of types
                {
                    // Strips the 8-character "_SESSION" suffix and maps MAIN to the Normal slot.
                    // Example: "CHAT_SESSION" is stored under "CHAT".
                    var servicename = command.Substring(0,command.Length-8);
                    if (servicename == "MAIN")
                    {
                        servicename = "Normal";
                    }
                    if (!AlternativeSessions.ContainsKey(servicename))
                    {
                        AlternativeSessions.Add(servicename, parts[1]);
                    }
                    else
                    {
                        AlternativeSessions[servicename] = parts[1];
                    }
                }
                else if (command == "SERVICE_BOX")
                {
                    Client.ClientSettings.ServiceBoxAddress = parts[1];
                    gotServiceServerAddress = true;
                }
                else if (command == "REALM_BOX")
                {
                    Client.ClientSettings.RealmBoxAddress = parts[1];
                    gotRealmServerAddress = true;
                }
                else if (command == "SAVE_TRIAL_USERNAME")
                {
                    // Puts back the '=' characters that Split removed. Example:
                    // "SAVE_TRIAL_USERNAME=ab=c" splits into "ab" and "c", which rejoin as "ab=c".
                    var saveTrialName = parts[1];
                    for (int i = 2; i < parts.Length; i++)
                    {
                        saveTrialName = saveTrialName + "=" + parts[i];
                    }

                    ClientProfile.TrialUserName = saveTrialName;
                }
                else if (command == "CREST")
                {
                    m_crestConfig = CrestConfig.Deserialize(parts[1]);
                    gotCrest = true;
                }
				else if (command == "GUID")
				{
                    TWASID = parts[1].Trim();
				}
                else if (command == "REALMID")
                {
                    // Also fetches this user's outstanding legal documents through SetRealmID.
                    SetRealmID(parts[1].Trim());
                }
                else
                {
                    // Unknown message type.
                    break;
                }
            }

            stringReader.Dispose();
            
            // Only one step fires per message. A reply carrying both session and realm data
            // advances only to the realm address request.
            if (gotSessionID && gotServiceServerAddress)
            {
                RequestRealmServerAddress();
            }
            else if (gotRealmServerAddress)
            {
                RequestCrest();
            }
            else if (gotCrest)
            {
                m_loginSuccess = true;
            }
            return false;
        }

        /// <summary>
        /// Stores the callback after sending the request; a second call before the reply arrives
        /// replaces the earlier callback.
        /// </summary>
        public void ResendEmailVerification(string email, OnEmailResendResponse onEmailResendResponse)
        {
            m_loginClient.ResendActivationEmail(email);
            m_onEmailResendResponse = onEmailResendResponse;
        }

        #endregion
        #region Message Handling
        /// <summary>
        /// On success, a Login result is validated as the second step, a resend shows a
        /// confirmation and runs the callback, and every other operation's return value goes
        /// through ProcessServerMessage. Login settings are saved after each success. Failures are
        /// handled as described below.
        /// </summary>
        private void ParseLoginClientResult(LoginClient.LoginCallResult result)
        {
            if (result.Result == LoginClient.ReturnCode.Success)
            {
                switch (result.LastOperation)
                {
                    case LoginClient.OperationType.Login:
                        m_loginClient.Validate(result.ReturnValue, string.Empty);
                        break;

                    case LoginClient.OperationType.ResendActivationEmail:
                        ShowMessageBox(m_languageManager.GetLocalizedString(LocalizedStringID.MainMenu_Email), m_languageManager.GetLocalizedString(LocalizedStringID.Registration_Text_Congratulations));
                        if (m_onEmailResendResponse != null)
                        {
                            m_onEmailResendResponse();
                        }
                        break;

                    default:
                        ProcessServerMessage(result.ReturnValue);
                        break;
                }

                SaveLoginConfig();
            }
            else
            {
                // A failed automatic session refresh drops the saved session and falls back to the
                // normal start panel.
                if (result.LastOperation == LoginClient.OperationType.RefreshSession)
                {
                    ClientProfile.LastSession = string.Empty;

                    TryShowPanel(StartPanelType);
                }

                // A disabled account opens the verify-email panel with the entered user name;
                // every other failure shows the localized error messages.
                if (result.IsUserDisabled)
                {
					m_verifyEmailPanel.Setup(this, m_userNameLabel.text  );
                    TryShowPanel(PanelType.VerifyEmail);
                }
                else
                {
                    OnIncomingErrorMessages(result.GetErrorMessages());
                }
            }

            // Cleared after success or failure so a stale callback never fires on a later resend.
            if (result.LastOperation == LoginClient.OperationType.ResendActivationEmail)
            {
                m_onEmailResendResponse = null;
            }
        }
        private void OnStartGameQueryClicked(GameObject button)
        {
            TryShowPanel(PanelType.StartGameQuery);
        }

        private void OnLoginQueryClicked(GameObject button)
        {
            TryShowPanel(PanelType.LoginQuery);
        }

        /// <summary>
        /// Searches under this component's own transform, not under UIRoot.
        /// </summary>
        private void InitialiseQueryButtons()
        {
            TransformHelpers.FindIncludingInactive(transform, "StartGameQuery").GetComponent<UIButtonClick>().OnClicked = OnStartGameQueryClicked;
            TransformHelpers.FindIncludingInactive(transform, "LoginQuery").GetComponent<UIButtonClick>().OnClicked = OnLoginQueryClicked;
        }

		private void ShowConfirmChangesPanel()
		{
			m_confirmChangesPanel.Setup();

			TryShowPanel(PanelType.ConfirmChanges);
		}
        /// <summary>
        /// Trial users, and users whose last action was the start button, get StartGame; others get
        /// the Login panel. The button handlers set both inputs.
        /// </summary>
        private static PanelType StartPanelType
        {
            get { return Client.IsTrialUser || !ClientProfile.StartPanelIsLogin ? PanelType.StartGame : PanelType.Login; }
        }

        /// <summary>
        /// Replaces the pending list with the server's current one; CanProceedToLogin reads it
        /// every frame.
        /// </summary>
        private void FetchLatestLegalDocumentsForUser()
        {
            m_userSpecificLegalDocuments = m_tncClient.GetLatestTnCForUser(m_guid);
        }
		#endregion
        #region OnGuiMethods
        /// <summary>
        /// The menu panel is fetched once and then set up again on each open, just like the options
        /// panel.
        /// </summary>
        private void OnMenuButtonClicked(GameObject button)
        {
            if (m_menuPanel == null)
            {
                m_menuPanel = (GameMenuPanel) m_loginPanelManger.GetPanel(GamePanelType.GameMenuPanel);
            }

            m_menuPanel.Setup(false, false);

            TryShowPanel(PanelType.Menu);
        }
        
		/// <summary>
		/// Opens the password-reset page in the system browser.
		/// </summary>
		private void OnForgotPasswordButtonClicked(GameObject button)
		{
			Application.OpenURL("http://account.game-portal.example/auth/forgot-password");
		}
        
		private void SetLabelText(GameObject panel, string labelObjectName, string labelValue)
        {
            var label = TransformHelpers.FindIncludingInactive(panel.transform, labelObjectName).GetComponent<UILabel>();
            label.text = labelValue;
        }

        private void SetPanelLabelText(GameObject startGamePanel, string labelObjectName, LocalizedStringID localizedStringID)
        {
            SetLabelText(startGamePanel, labelObjectName, m_languageManager.GetLocalizedString(localizedStringID));
        }

        /// <summary>
        /// Recomputes m_continueGame from the stored trial name and relabels the start button to
        /// match; ShowPanel calls it each time StartGame becomes current.
        /// </summary>
        private void SetTrialMode()
        {
            m_continueGame = ClientProfile.TrialUserName != string.Empty;

            SetPanelLabelText(m_startGamePanel, "StartGameButtonLabel", m_continueGame ? LocalizedStringID.MainMenu_ContinueTrial : LocalizedStringID.MainMenu_PlayTrial);
        }

        /// <summary>
        /// True when no document list has been fetched yet or the fetched list is empty.
        /// </summary>
        private bool CanProceedToLogin
	    {
            
			get{ return (m_userSpecificLegalDocuments == null) || (m_userSpecificLegalDocuments.Count == 0); }
	    }
		/// <summary>
		/// The manager updates every frame, but each panel updates only while active. The accept
		/// panel's background is hidden while the terms-of-service panel sits on top of it, and the
		/// settings button shows only on the start or login panel when no terms are awaiting
		/// acceptance.
		/// </summary>
		private void UpdatePanels(float deltaRealtime)
        {
			if (m_loginPanelManger != null)
			{
				m_loginPanelManger.FrameStepUpdate(deltaRealtime);
			}

            if (m_optionsPanel != null && m_optionsPanel.Active)
            {
                m_optionsPanel.PanelStateUpdate(deltaRealtime);
                m_optionsPanel.PanelFrameStepUpdate(deltaRealtime);
            }
            if (m_creditsPanel !=null && m_creditsPanel.Active)
            {
                m_creditsPanel.PanelFrameStepUpdate(deltaRealtime);
            }

		    bool isAcceptActive = m_acceptConditionsPanel.Active;
			if (isAcceptActive)
			{
				m_acceptConditionsPanel.PanelFrameStepUpdate(deltaRealtime);
			}

			if (m_confirmChangesPanel.Active)
			{
				m_confirmChangesPanel.PanelFrameStepUpdate(deltaRealtime);
			}

			var acceptPanelBackground = TransformHelpers.FindIncludingInactive(m_acceptConditionsPanel.Transform, "Background");
            NGUITools.SetActive(acceptPanelBackground.gameObject, m_termsOfServicePanel == null || !m_termsOfServicePanel.Active);

            if (m_termsOfServicePanel != null && m_termsOfServicePanel.Active)
            {
                m_termsOfServicePanel.PanelStateUpdate(deltaRealtime);
                m_termsOfServicePanel.PanelFrameStepUpdate(deltaRealtime);
            }


            NGUITools.SetActive(m_settingsButtonNode, !isAcceptActive && (m_startGamePanel.activeSelf || m_loginPanel.activeSelf));
        }

        /// <summary>
        /// Builds a fresh default crest setup on every read.
        /// </summary>
        private CrestConfig DefaultCrestConfig
		{
			get { return CrestConfig.CreateDefaultSetup(); }
		}
        /// <summary>
        /// Unsupported devices get an error instead of the login panel.
        /// </summary>
        private void OnStartGameLoginButtonClicked(GameObject button)
		{
			if (!IsSupportedDevice())
			{
				ShowNotSupportedMessage();
				return;
			}

            TryShowPanel(PanelType.Login);
		}

        private void ShowNotSupportedMessage()
		{
			var notSupported = m_languageManager.GetLocalizedString(LocalizedStringID.Device_Not_Supported);
			SetErrorText(notSupported);
			TryShowPanel(PanelType.Error);
		}

		/// <summary>
		/// Sends a GET request carrying the URL-encoded device info, shop type, benchmark FPS and
		/// reason, with a 2-second timeout. The response is closed, and the error callback does
		/// nothing, so a failed report has no effect on the screen.
		/// </summary>
		private void ReportNotSupportedDevice(string reason)
		{
			string fullDeviceInfo = ClientFullDeviceInfo;
			string shopType = Client.ShopType.ToString();
			string fps = m_benchmarkFPS.ToString();
			
			string metricsAddress = "http://metricsproxy.example/metricsproxy/excluded/" + HttpHelpers.UrlEncode(fullDeviceInfo) + "/" + shopType + "/" + fps + "/" + reason;
			System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(metricsAddress);
			request.Timeout = 2000;
			request.Accept = "application/xml,application/xhtml+xml,text/html;text/plain;application/json";
			request.UserAgent = "Kingdoms Client"; 
			TWASHelpers.WithHttpResponseDo(request, response =>
			                                        {
			                                        	response.Close(); 
			}, ex =>
			                                        {
			});
			
		}

		/// <summary>
		/// Non-Android devices always pass. On Android, only devices below one gig are rejected;
		/// low FPS is reported but still allowed. Example: 5 FPS on a 2 GB device sends
		/// "android_low_fps" and returns true.
		/// </summary>
		private bool IsSupportedDevice()
		{
			bool isSupported = true ;
            if (Client.IsAndroid)
            {
                isSupported = ! Client.IsLowerThanOneGigAndroidDevice ;

                if (m_benchmarkFPS < Login.BenchmarkFPSLowerLimit)
                {
                    ReportNotSupportedDevice("android_low_fps");
                }

		        if ( Client.IsLowerThanOneGigAndroidDevice )
	            { 
	                ReportNotSupportedDevice("android_low_memory");
	            }
            }
			
			return isSupported;
		}

        private void OnLoginBackButtonClicked(GameObject button)
		{
			TryShowPanel(PanelType.StartGame);
		}

        /// <summary>
        /// Marks Login as the next start panel and clears trial mode. Pushing None hides every
        /// panel and shows the progress indicator until ParseLoginClientResult reacts.
        /// </summary>
        private void OnLoginLoginButtonClicked(GameObject button)
		{
			ClientProfile.StartPanelIsLogin = true;

			Client.IsTrialUser = false;

			var userName = m_userNameLabel.text;
			var password = GetPasswordFromLabel();

			var accountDetails = new AccountDetails(userName, password, false);

			m_loginClient.Login(accountDetails, false);
			TryShowPanel(PanelType.None);
		}

		/// <summary>
		/// Resets m_loginSuccess so a stale crest reply cannot finish this attempt, then continues
		/// the stored trial or starts a new one.
		/// </summary>
		private void OnStartGameStartButtonClicked(GameObject button)
		{
			if (!IsSupportedDevice())
			{
				ShowNotSupportedMessage();
				return;
			}

            ClientProfile.StartPanelIsLogin = false;

			Client.IsTrialUser = true;

			m_loginSuccess = false;
			TryShowPanel(PanelType.None);

			if (m_continueGame)
			{
				m_loginClient.ContinueTrial(ClientProfile.TrialUserName);
			}
			else
			{
				m_loginClient.StartTrial();
			}
		    // Returns at once, because None is already the current panel.
		    TryShowPanel(PanelType.None);
		}

        /// <summary>
        /// Queued messages are shown before any navigation. With one entry or none in the history
        /// there is nothing to go back to, so the Login panel is shown.
        /// </summary>
        private void OnMessageBoxOKButtonClicked(GameObject button)
		{
			if (TryShowNextMessageBoxMessage()) return;	// show next message box message if there is one in the queue

            if (m_panelHistory.Count <= 1)
            {
                TryShowPanel(PanelType.Login);
            }
            else
            {
                HideCurrentPanel();
            }
		}

        /// <summary>
        /// The message may be the name of a LocalizedStringID member. Enum.Parse throws for any
        /// other text, and the catch then shows it verbatim. Example: "USERNAME_TOO_LONG" is parsed
        /// and localized.
        /// </summary>
        private void OnIncomingErrorMessage(string message)
        {
            try
            {
                LocalizedStringID localizedStringID = (LocalizedStringID)Enum.Parse(typeof(LocalizedStringID), message);
                SetErrorText(m_languageManager.GetLocalizedString(localizedStringID));
            }
            catch
            {
                SetErrorText(message);
            }

            TryShowPanel(PanelType.Error);
        }

        /// <summary>
        /// Trial-related codes also wipe the stored trial data and reset the title and start button
        /// to the new-player wording; all messages are joined with CRLF into one error text.
        /// </summary>
        private void OnIncomingErrorMessages(LocalizedStringID[] messages)
        {
            var messageStrings = new string[messages.Length];

            int i = 0;
            foreach (LocalizedStringID localizedStringID in messages)
            {
                switch (localizedStringID)
                {
                    case LocalizedStringID.Login_Message_Resp_INVALID_TRIAL:
                    case LocalizedStringID.Login_Message_Resp_MALFORMED_TRIAL:
                    case LocalizedStringID.Login_Message_Resp_MISSING_TRIAL:
                    case LocalizedStringID.Login_Message_Resp_DEPRECATED_ACCOUNT:
                        ClientProfile.ClearTrialData();
                        SetPanelLabelText(m_startGamePanel, "StartGameTitleLabel", LocalizedStringID.MainMenu_NewPlayer);
                        SetTrialMode();
                        break;
                }

                messageStrings[i] = m_languageManager.GetLocalizedString(localizedStringID);
                i++;
            }

            SetErrorText(string.Join("\r\n", messageStrings));

            TryShowPanel(PanelType.Error);
        }

		/// <summary>
		/// Only these exact strings are replaced with localized text; every other message is shown
		/// as it is. The result is stored in the label that ShowPanel reads for the Error panel.
		/// </summary>
		private void SetErrorText(string message)
		{
			string displayStr;
			switch (message)
			{
				case "Unknown Error\n\n(USERNAME_TOO_LONG)":
					displayStr = m_languageManager.GetLocalizedString(LocalizedStringID.USERNAME_TOO_LONG);
					break;

				case "Unknown Error\n\n(ANON_DENIED)":
					displayStr = m_languageManager.GetLocalizedString(LocalizedStringID.Login_Message_UnknownError);
					break;

				case "Unknown Error\n\n(PASSWORD_TOO_LONG)":
					displayStr = m_languageManager.GetLocalizedString(LocalizedStringID.Login_Message_UnknownError);
					break;

				case "Unknown Error\n\n(SESSION_TOO_LONG)":
					displayStr = m_languageManager.GetLocalizedString(LocalizedStringID.Login_Message_UnknownError);
					break; 
				default:
					displayStr = message;
					break;
			}

			m_messageBoxLabel.text = displayStr;
		}
        #endregion
        #region Panel Methods
        /// <summary>
        /// Does nothing when the type is already current. When the type sits lower in the history,
        /// it and everything above it are cut before it is pushed again. Example: [StartGame,
        /// Login, Error] with StartGame becomes [StartGame].
        /// </summary>
        private void TryShowPanel(PanelType type)
		{
			if (m_panelHistory.Last() == type)
			{
				return;
			}

            if (m_panelHistory.Contains(type))
            {
                var index = m_panelHistory.IndexOf(type);
                m_panelHistory.RemoveRange(index, m_panelHistory.Count - index);
            }

            m_panelHistory.Add(type);

			ShowPanel();
		}

		/// <summary>
		/// An empty history falls back to StartPanelType. Each panel is switched on or off against
		/// the current type, and both active state and alpha are set so hidden panels do not show.
		/// The accept panel is not handled here.
		/// </summary>
		private void ShowPanel()
		{
			var panelType = m_panelHistory.Count > 0 ? m_panelHistory.Last() : StartPanelType;

			if (panelType == PanelType.StartGame)
			{
				SetTrialMode();
			}

			NGUIHelpers.SetActive(m_startGamePanel, panelType == PanelType.StartGame);
			NGUIHelpers.SetActive(m_loginPanel, panelType == PanelType.Login);

			if (panelType == PanelType.Error)
			{
                // Queues the text that SetErrorText put in the label under the connection-error
                // header.
                ShowMessageBox(m_languageManager.GetLocalizedString(LocalizedStringID.MainMenu_ConnectionError), m_messageBoxLabel.text);
			}
			else if (panelType == PanelType.StartGameQuery)
			{
				var header = m_languageManager.GetLocalizedString(m_continueGame ? LocalizedStringID.MainMenu_Tooltip_Header_Continue_Trial : LocalizedStringID.MainMenu_Tooltip_Header_Start_Trial);
				var description = m_languageManager.GetLocalizedString(m_continueGame ? LocalizedStringID.MainMenu_Tooltip_Description_Start_Progress : LocalizedStringID.MainMenu_Tooltip_Description_Start_NoProgress);

				ShowMessageBox(header, description);
			}
			else if (panelType == PanelType.LoginQuery)
			{
				var description = m_languageManager.GetLocalizedString(LocalizedStringID.MainMenu_Tooltip_Description_LogIn_Progress)
					+ "\n\n"
					+ m_languageManager.GetLocalizedString(LocalizedStringID.MainMenu_Tooltip_Description_LogIn_NoProgress);

				ShowMessageBox(m_languageManager.GetLocalizedString(LocalizedStringID.MainMenu_Tooltip_Header_LogIn), description);
			}
            else
            {
                // Hides the box but leaves any queued messages waiting for the next
                // ShowMessageBox.
                HideMessageBox();
            }

			NGUIHelpers.SetActive(m_confirmChangesPanel.Transform.gameObject, panelType == PanelType.ConfirmChanges);
			m_confirmChangesPanel.Transform.GetComponent<UIWidget>().alpha = (panelType == PanelType.ConfirmChanges) ? 1.0f : 0.0f;

            if (m_menuPanel != null)
            {
                NGUIHelpers.SetActive(m_menuPanel.Transform.gameObject, panelType == PanelType.Menu);
                m_menuPanel.Transform.GetComponent<UIWidget>().alpha = (panelType == PanelType.Menu) ? 1.0f : 0.0f;
            }

			if (m_optionsPanel != null)
			{
				NGUIHelpers.SetActive(m_optionsPanel.Transform.gameObject, panelType == PanelType.Options);
				m_optionsPanel.Transform.GetComponent<UIWidget>().alpha = (panelType == PanelType.Options) ? 1.0f : 0.0f;
			}

			if (m_creditsPanel != null)
			{
        		if (panelType == PanelType.Credits)
        		{
        			m_creditsPanel.Show(false);
        		}
        		else
        		{
        			m_creditsPanel.Hide(false);
        		}
			}
			if (m_termsOfServicePanel != null)
			{
				NGUIHelpers.SetActive(m_termsOfServicePanel.Transform.gameObject, panelType == PanelType.TermsOfService);
				m_termsOfServicePanel.Transform.GetComponent<UIWidget>().alpha = (panelType == PanelType.TermsOfService) ? 1.0f : 0.0f;
			}

			NGUIHelpers.SetActive(m_verifyEmailPanel.Transform.gameObject, panelType == PanelType.VerifyEmail);
			m_verifyEmailPanel.Transform.GetComponent<UIWidget>().alpha = (panelType == PanelType.VerifyEmail) ? 1.0f : 0.0f;
		}

		/// <summary>
		/// Queues the message and shows it right away only if the box is hidden; otherwise it waits
		/// until OK is pressed on the current one.
		/// </summary>
		public void ShowMessageBox(string header, string text)
		{
            m_pendingMessages.Add(new MessageBoxDetails(header, text));
            if ( !NGUIHelpers.GetActive(m_messageBoxPanel) )
            {
            
                TryShowNextMessageBoxMessage();
            }
		}

	    /// <summary>
	    /// Hides the start and login panels so they do not sit under the box, shows the newest
	    /// queued message, and removes it from the queue. Returns false when the queue is empty.
	    /// </summary>
	    private bool TryShowNextMessageBoxMessage()
	    {
            if (m_pendingMessages.Count > 0)
            {
                // otherwise it will interfere with messagebox
                if ( NGUITools.GetActive(m_loginPanel) )
                {
                     NGUITools.SetActive(m_loginPanel,false);
                }
                if (NGUITools.GetActive(m_startGamePanel))
                {
                    NGUITools.SetActive(m_startGamePanel, false);
                }

                var message = m_pendingMessages.Last();

                SetLabelText(m_messageBoxPanel, "HeaderTitle", message.Header);
                SetLabelText(m_messageBoxPanel, "MessageLabel", message.Text);

                NGUIHelpers.SetActive(m_messageBoxPanel, true);

                m_pendingMessages.Remove(message);

                return true;
            }

            return false;
	    }
		#endregion
		#region Internet Connectivity Methods
        private void CheckForInternetConnection()
        {
        }

        private void SetInternetConnectionStatusLabel()
        {
            // Missing until Initialise finds the label, so the frame update skips the update until
            // then.
            if (m_internetAvailabilityLabelObject == null)
            {
                return;
            }

            m_internetAvailabilityLabelObject.text = m_languageManager.GetLocalizedString(m_connectivityStatus);
        }
		#endregion
		private void HideMessageBox()
		{
			NGUIHelpers.SetActive(m_messageBoxPanel, false);
		}

		/// <summary>
		/// Sends the current session to the realm box; the CREST line of the reply sets
		/// m_loginSuccess in ProcessServerMessage.
		/// </summary>
		private void RequestCrest()
		{
			SendHTTPMessage(Client.ClientSettings.RealmBoxAddress, "/?send.c&order=getcrestsetup&session="+Client.ClientSettings.SessionID);
		}

		/// <summary>
		/// The reply's REALM_BOX line leads on to RequestCrest.
		/// </summary>
		private void RequestRealmServerAddress()
		{
            m_loginClient.GetRealmServerAddress(Client.ClientSettings.SessionID);
		}

		private void SaveLoginConfig()
		{
			bool savePassword = m_savePasswordToggle.value;

			// remove every occurrence of '|', otherwise it will mess up loading next time, since '|' is used for separating properties of the saved account details
			string username = m_userNameLabel.text.Replace("|","");
			// The password is written only when remember is ticked; otherwise an empty string
			// replaces any stored one.
			string password = savePassword ? GetPasswordFromLabel() : string.Empty;

			ClientProfile.SetLoginData(username, password, savePassword);
		}

		/// <summary>
		/// An empty field or the placeholder yields m_savedPassword, which is null when nothing was
		/// remembered. Typed passwords lose every '|', so "ab|c" is sent and saved as "abc".
		/// </summary>
		private string GetPasswordFromLabel()
		{
			if (m_passwordInput.value == string.Empty || m_passwordInput.value == FakePasswordString)
			{
				return m_savedPassword;
			}

			var pass = m_passwordInput.value.Replace("|", "");
			return pass;
		}

		/// <summary>
		/// The realm id doubles as the user id for legal documents, so the list is refreshed
		/// whenever a new one arrives.
		/// </summary>
		private void SetRealmID(string realmID)
		{
            m_guid = realmID;
            FetchLatestLegalDocumentsForUser();
        }
		
		#endregion
	}
}
