/*
 * Shows the viking outpost panel, driven by details that ClientRealmState fetches. Show clears the
 * cached details and requests a refresh. Each frame step reads the latest details: while there are
 * none it shows a spinning waiting section, and when they first arrive Setup runs once to fill the
 * sections and build the crest and portrait textures. Labels and buttons are refreshed every
 * frame. Once the next outpost's time is up, details are re-requested once per interval. Hide
 * frees the textures.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class VikingOutpostsPanel : GamePanel
	{
		//
		// Statics
		//

		private const float FlashJoinTime = 0.8f;

		/// <summary>
		/// Together with FlashJoinTime, these are passed to HighlightWidget when a disabled button
		/// flashes the join button.
		/// </summary>
		private const float FlashJoinCycleTime = 0.2f;

		/// <summary>
		/// Seconds between refresh requests once the next outpost's countdown has run out.
		/// </summary>
		private const float NextOutpostPollInterval = 1f;

		//
		// Members
		//

		public bool                   ReturnToBattlesPanel { get; set; }

		/// <summary>
		/// Counts down by frame time; starting at 0, the first request is sent on the first frame
		/// after the countdown runs out.
		/// </summary>
		private float                 m_nextOutpostPollSeconds;

		/// <summary>
		/// Crest and portrait textures are created in SetupPreviousWinnerSection and destroyed in
		/// Hide.
		/// </summary>
		private DynamicTexture        m_crestTexture;

		private DynamicTexture        m_portraitTexture;

		/// <summary>
		/// The details seen on the last frame step; null means none have arrived yet.
		/// </summary>
		private VikingOutpostDetails  m_vikingOutpostDetails;


		// NGUI
		private readonly UIButton     m_exitOrBackButton;

		private readonly UILabel      m_objectiveLabel;

		private readonly UILabel      m_nextTimerLabel;

		private readonly UILabel      m_nextMessage;

		private readonly Transform    m_waitingIcon;

		private readonly GameObject   m_mainSection;

		private readonly GameObject   m_updatingSection;

		private readonly Transform    m_previousWinnerSection;

		private readonly Transform    m_outpostSection;

		private readonly Transform    m_nextOutpostSection;

		private readonly UIButton     m_joinButton;

		private readonly UIButton     m_gotoOutpostButton;

		private readonly UIButton     m_currentDetailsButton;

		private readonly UIButton     m_previousDetailsButton;


		//
		// Constructor
		//

		public VikingOutpostsPanel(GamePanelManager panelManager) : base(panelManager, GamePanelType.VikingOutpostsPanel)
		{
			SetTitle(LocalizedStringID.Outpost_Title);

			m_mainSection = TransformHelpers.FindIncludingInactive(Transform, "MainSection").gameObject;
			m_updatingSection = TransformHelpers.FindIncludingInactive(Transform, "UpdatingSection").gameObject;
			m_objectiveLabel = TransformHelpers.FindIncludingInactive(Transform, "ObjectiveBase/Text").GetComponent<UILabel>();
			m_nextTimerLabel = TransformHelpers.FindIncludingInactive(Transform, "Timer").GetComponent<UILabel>();
			m_waitingIcon    = TransformHelpers.FindIncludingInactive(m_updatingSection.transform, "WaitingIcon");

			// Outpost Sections
			m_outpostSection     = TransformHelpers.FindIncludingInactive(Transform, "OutpostSection");
			m_nextOutpostSection = TransformHelpers.FindIncludingInactive(Transform, "NextOutpostSection");
			m_previousWinnerSection = TransformHelpers.FindIncludingInactive(Transform, "PreviousWinnerSection");
			// Labels whose paths repeat across sections, such as "TitleBase/Title" and
			// "DetailsButton/Label", are searched within a given section. Unscoped paths are
			// searched from the panel root.
			InitialiseLabel("TitleBase/Title", this.LanguageManager.GetLocalizedString(LocalizedStringID.Outpost_Header_Pathfinder), m_previousWinnerSection);
			InitialiseLabel("DetailsButton/Label", this.LanguageManager.GetLocalizedString(LocalizedStringID.Heroes_Action_Details), m_previousWinnerSection);
			InitialiseLabel("TitleBase/Title", this.LanguageManager.GetLocalizedString(LocalizedStringID.Outpost_Header_CurrentOutpost), m_outpostSection);
			InitialiseLabel("ObjectiveBase/Title", this.LanguageManager.GetLocalizedString(LocalizedStringID.Kings_Path_Header_Objective));
			InitialiseLabel("GoToOutpostButton/Label", this.LanguageManager.GetLocalizedString(LocalizedStringID.Outpost_Action_GoToOutpost));
			InitialiseLabel("DetailsButton/Label", this.LanguageManager.GetLocalizedString(LocalizedStringID.Heroes_Action_Details), m_outpostSection);
			InitialiseLabel("TitleBase/Title", this.LanguageManager.GetLocalizedString(LocalizedStringID.Outpost_Header_NextOutpost), m_nextOutpostSection);
			InitialiseLabel("JoinButton/Label", this.LanguageManager.GetLocalizedString(LocalizedStringID.Outpost_Action_Join), m_nextOutpostSection);
			m_nextMessage = InitialiseLabel("MapFrame/Text", this.LanguageManager.GetLocalizedString(LocalizedStringID.Outpost_Description_NextOutpostTime), m_nextOutpostSection);

			// Header
			m_exitOrBackButton = ((MonoBehaviour) InitialiseButton("ExitOrBack", OnExitOrBackClicked)).GetComponent<UIButton>();

			m_joinButton = InitialiseButton("JoinButton", OnJoinClicked);
			// Buttons that can be disabled also get their matching ...Disabled method, which
			// explains to the player why the action is unavailable.
			m_gotoOutpostButton = InitialiseButton("GoToOutpostButton", OnGotoOutpostClicked, OnGotoOutpostClickedDisabled);
			m_currentDetailsButton = InitialiseButton("OutpostSection/DetailsButton", OnCurrentDetailsClicked, OnCurrentDetailsClickedDisabled);
			m_previousDetailsButton = InitialiseButton("PreviousWinnerSection/DetailsButton", OnPreviousDetailsClicked, OnPreviousDetailsClickedDisabled);
		}

		//
		// Methods
		//

		public override void Show(bool fade = false)
		{
			base.Show(fade);
			// Clearing the cache makes the next frame step treat any details as new, so Setup runs
			// again for this showing.
			m_vikingOutpostDetails = null;
			ClientRealmState.UpdateVikingOutpost(0);
		}

		public override void Hide(bool fade = false)
		{
			base.Hide(fade);
			if (m_portraitTexture != null)
			{
				// The widget's texture reference is cleared before the texture is destroyed, so it
				// never points at a freed texture.
				UITexture previousWinnerInner = TransformHelpers.FindIncludingInactive(Transform, "PortraitImage").GetComponent<UITexture>();
				previousWinnerInner.mainTexture = null;
				m_clientRealm.DynamicTextureManager.DestroyTexture(m_portraitTexture);
				m_portraitTexture = null;
			}

			if (m_crestTexture != null)
			{
				UITexture crestIconTexture = TransformHelpers.FindIncludingInactive(Transform, "CrestImage").GetComponent<UITexture>();
				crestIconTexture.mainTexture = null;
				m_clientRealm.DynamicTextureManager.DestroyTexture(m_crestTexture);
				m_crestTexture = null;
			}
		}

		public override void PanelFrameStepUpdate(float deltaTime)
		{
			// Whether details existed before this frame; comparing it with the new value finds the
			// frame they first appear.
			bool owlApiResult = m_vikingOutpostDetails != null;

			// Get outpost details
			m_vikingOutpostDetails = ClientRealmState.VikingOutpostDetails;

			// Enable sections
			bool owlApiResultNow = m_vikingOutpostDetails != null;
			m_mainSection.SetActive(owlApiResultNow);
			m_updatingSection.SetActive(!owlApiResultNow);

			if (!owlApiResultNow)
			{
				// One full turn every 4 seconds of real time, unaffected by time scale; at 5 s, 5
				// % 4 = 1, giving 0.25 of a turn, or 90 degrees.
				float spinSlice = Time.realtimeSinceStartup % 4.0f / 4.0f;
				m_waitingIcon.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, spinSlice * 360.0f));
			}
			else if (!owlApiResult)
			{
				// Runs only when details go from null to present, not on every frame.
				Setup();
			}

			UpdateSectionLabels();
			UpdateSectionButtons();

			// Update VO details if outpost finished
			if (owlApiResultNow && m_vikingOutpostDetails.NextRemainingSeconds <= 0)
			{
				m_nextOutpostPollSeconds -= deltaTime;

				if (m_nextOutpostPollSeconds <= 0)
				{
					m_nextOutpostPollSeconds = NextOutpostPollInterval;
					ClientRealmState.UpdateVikingOutpost(0);
				}
			}
		}

		private void UpdateSectionButtons()
		{
			bool detailsAvailable = m_vikingOutpostDetails != null;
			// The join button is hidden, not just disabled, once a ticket is held. The
			// disabled-click handlers check whether it is visible to pick their message.
			m_joinButton.gameObject.SetActive(detailsAvailable && !m_vikingOutpostDetails.HasTicket);
			m_gotoOutpostButton.isEnabled = detailsAvailable && m_vikingOutpostDetails.HasOutpostAvailable;
			m_currentDetailsButton.isEnabled = detailsAvailable && m_vikingOutpostDetails.HasOutpostAvailable;
			m_previousDetailsButton.isEnabled = detailsAvailable && m_vikingOutpostDetails.PreviousOutpostResults != null;
		}

		private void UpdateSectionLabels()
		{
			if (m_vikingOutpostDetails != null)
			{
				// A remaining time of exactly zero counts as expired or not running.
				bool outpostHasTimeRemaining = m_vikingOutpostDetails.RemainingSeconds > 0;
				bool outpostHasNextRemaining = m_vikingOutpostDetails.NextRemainingSeconds > 0;

				// Objective
				if (m_vikingOutpostDetails.HasOutpostAvailable)
				{
					if (outpostHasTimeRemaining)
					{
						m_objectiveLabel.text = string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.Outpost_Description_MakeShipment_Active),
							UIManager.FormatTimePartial(m_vikingOutpostDetails.RemainingSeconds, TimeHelpers.TimeFormat.Dynamic));
					}
					else
					{
						m_objectiveLabel.text = this.LanguageManager.GetLocalizedString(LocalizedStringID.Outpost_Description_Outpost_Expired);
					}
				}
				else
				{
					m_objectiveLabel.text = this.LanguageManager.GetLocalizedString(LocalizedStringID.Outpost_Description_MakeShipment);
				}
			

				// Next
				if (m_vikingOutpostDetails.HasTicket)
				{
					m_nextMessage.text = this.LanguageManager.GetLocalizedString(outpostHasNextRemaining ? LocalizedStringID.Outpost_Description_TryAgain : LocalizedStringID.Outpost_Description_StartingSoon);
					m_nextTimerLabel.text = outpostHasNextRemaining ? UIManager.FormatTimePartial(m_vikingOutpostDetails.NextRemainingSeconds, TimeHelpers.TimeFormat.Dynamic) : string.Empty;
				}
				else
				{
					m_nextMessage.text = this.LanguageManager.GetLocalizedString(LocalizedStringID.Outpost_Description_BuyTicket);
					m_nextTimerLabel.text = string.Empty;
				}
			}
			else
			{
				// With no details, all three labels are blanked while the updating section is
				// shown.
				m_nextTimerLabel.text = m_nextMessage.text = m_objectiveLabel.text = string.Empty;
			}
		}

		private void Setup()
		{
			// ReturnToBattlesPanel is read here, so it must be set before details arrive for the
			// matching exit sprite to appear.
			m_exitOrBackButton.GetComponent<UISprite>().spriteName = ReturnToBattlesPanel ? "RE_menu_button_back" : "RE_panel_cancel_button";
			
			SetupOutpostSection();
			SetupNextOutpostSection();
			SetupPreviousWinnerSection();
		}

		private void OnJoinClicked(GameObject button)
		{
			GamePanelManager.HideCurrentPanel();
			GamePanelManager.TryShowJoinOutpostPanel();
		}

		private void OnGotoOutpostClicked(GameObject button)
		{
			GamePanelManager.HideCurrentPanel();
			ClientRealmState.IssueVisitOutpostOrder();
		}

		private void OnGotoOutpostClickedDisabled(GameObject button)
		{
			// If the join button is visible, the player hasn't joined, so a message is shown and
			// the button flashes. Otherwise, when details exist, the time until the next outpost
			// is shown.
			if (NGUITools.GetActive(m_joinButton.gameObject))
			{
				ClientRealmState.ShowMessage(LocalizedStringID.VikingOutposts_NotJoined);
				GamePanelManager.UIManager.HighlightWidget(m_joinButton.gameObject, true, FlashJoinTime, Time.time, FlashJoinCycleTime);
			}
			else if (ClientRealmState.VikingOutpostDetails != null)
			{
				ClientRealmState.ShowMessage(string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.VikingOutposts_InProgress), UIManager.FormatTimePartial(ClientRealmState.VikingOutpostDetails.NextRemainingSeconds, TimeHelpers.TimeFormat.Dynamic)));
			}
		}
		private void OnExitOrBackClicked(GameObject button)
		{
			GamePanelManager.HideCurrentPanel();
			// When opened from the battles panel, closing goes back to the battle type panel
			// instead of just closing.
			if (ReturnToBattlesPanel)
			{
				GamePanelManager.TryShowBattleTypePanel();
			}
		}

		private void OnCurrentDetailsClicked(GameObject button)
		{
			GamePanelManager.HideCurrentPanel();
			GamePanelManager.TryShowOutpostLeaderboardPanel(false, true);
		}

		private void OnCurrentDetailsClickedDisabled(GameObject button)
		{
			if (NGUITools.GetActive(m_joinButton.gameObject))
			{
				ClientRealmState.ShowMessage(LocalizedStringID.VikingOutposts_NotJoined);
				GamePanelManager.UIManager.HighlightWidget(m_joinButton.gameObject, true, FlashJoinTime, Time.time, FlashJoinCycleTime);
			}
			else if (ClientRealmState.VikingOutpostDetails != null)
			{
				ClientRealmState.ShowMessage(string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.VikingOutposts_InProgress), UIManager.FormatTimePartial(ClientRealmState.VikingOutpostDetails.NextRemainingSeconds, TimeHelpers.TimeFormat.Dynamic)));
			}
		}

		private void OnPreviousDetailsClicked(GameObject button)
		{
			GamePanelManager.HideCurrentPanel();
			// Same as the current-details handler except for the first argument, true here.
			GamePanelManager.TryShowOutpostLeaderboardPanel(true, true);
		}

		private void OnPreviousDetailsClickedDisabled(GameObject button)
		{
			ClientRealmState.ShowMessage(LocalizedStringID.VikingOutposts_NoPrevious);
		}


		// UI

		private void SetupPreviousWinnerSection()
		{
			// With no previous results, the section shows a placeholder name, an empty score, a
			// disabled details button and the empty portrait image.
			bool previousDetailsAvailable = m_vikingOutpostDetails.PreviousOutpostResults != null;

			// Name
			UILabel headerTitle = TransformHelpers.FindIncludingInactive(m_previousWinnerSection, "Details/Name").GetComponent<UILabel>();
			headerTitle.text = previousDetailsAvailable ? m_vikingOutpostDetails.PreviousOutpostResults.TopOutpostDetails.Name : this.LanguageManager.GetLocalizedString(LocalizedStringID.Portrait_None);

			// Actions
			UILabel playerActions = TransformHelpers.FindIncludingInactive(m_previousWinnerSection, "Details/ActionDesc").GetComponent<UILabel>();
			playerActions.text = previousDetailsAvailable ? string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.Outpost_Description_Score), m_vikingOutpostDetails.PreviousOutpostResults.TopOutpostDetails.ActionCount) : string.Empty;

			// Details
			UIButton headerPanel = TransformHelpers.FindIncludingInactive(m_previousWinnerSection, "DetailsButton").GetComponent<UIButton>();
			headerPanel.isEnabled = previousDetailsAvailable;

			// Portrait
			TransformHelpers.FindIncludingInactive(m_previousWinnerSection, "PortraitImage").gameObject.SetActive(previousDetailsAvailable);
			TransformHelpers.FindIncludingInactive(m_previousWinnerSection, "EmptyPortraitImage").gameObject.SetActive(!previousDetailsAvailable);
		

			// Crest and portrait textures
			m_crestTexture = m_clientRealm.DynamicTextureManager.CreateTexture(CreateCrestImage);
			if (previousDetailsAvailable)
			{
				m_portraitTexture = m_clientRealm.DynamicTextureManager.CreateTexture(CreatePortraitImage);
			}
		}

		private void SetupOutpostSection()
		{
			// Outpost buttons
			UIButton goToOutpostButton = TransformHelpers.FindIncludingInactive(m_outpostSection, "GoToOutpostButton").GetComponent<UIButton>();
			// In the outpost section, holding a ticket is what enables these buttons at setup
			// time.
			goToOutpostButton.isEnabled = m_vikingOutpostDetails.HasTicket;
			UIButton currentDetailsButton = TransformHelpers.FindIncludingInactive(m_outpostSection, "DetailsButton").GetComponent<UIButton>();
			currentDetailsButton.isEnabled = m_vikingOutpostDetails.HasTicket;
		}

		private void SetupNextOutpostSection()
		{
			// Join button
			UIButton joinButton = TransformHelpers.FindIncludingInactive(m_nextOutpostSection, "JoinButton").GetComponent<UIButton>();
			joinButton.isEnabled = !m_vikingOutpostDetails.HasTicket;
		}

		// Textures

		private RenderTexture CreatePortraitImage()
		{
			// Get texture to draw into
			UITexture previousWinnerInner = TransformHelpers.FindIncludingInactive(m_previousWinnerSection, "PortraitImage").GetComponent<UITexture>();
			// The render texture is sized to the widget and assigned before drawing, so the widget
			// shows whatever gets rendered into it.
			RenderTexture renderTexture = PortraitGenerator.CreateRenderTexture(previousWinnerInner.width, previousWinnerInner.height);
			previousWinnerInner.mainTexture = renderTexture;

			// Get attributes to draw with
			int[] portraitAttributes = m_vikingOutpostDetails.PreviousOutpostResults.TopOutpostDetails.PortraitAttributes;
			PortraitGenerator.RenderPortrait(portraitAttributes, renderTexture);

			return renderTexture;
		}

		private RenderTexture CreateCrestImage()
		{
			// Get texture to draw into
			UITexture crestIconTexture = TransformHelpers.FindIncludingInactive(m_previousWinnerSection, "CrestImage").GetComponent<UITexture>();
			RenderTexture renderTexture = CrestGenerator.CreateRenderTexture(crestIconTexture.width, crestIconTexture.height);
			crestIconTexture.mainTexture = renderTexture;

			// Get attributes to draw with
			int[] crestAttributes = (m_vikingOutpostDetails.PreviousOutpostResults != null) ? m_vikingOutpostDetails.PreviousOutpostResults.TopOutpostDetails.CrestAttributes : CrestConfig.CreateBlackSetup().AttributeValues;
			CrestGenerator.RenderCrest(CrestPreviewType.RoundShield, crestAttributes, renderTexture);

			return renderTexture;
		}
	}
}
