/*
 * Drives the duel matchmaking screen: the player's army and portrait, a search/abort toggle, and
 * an animated reveal once an opponent is found. Setup resets the animation state and picks the
 * initial look from whether a search is already running. PanelFrameStepUpdate then refreshes the
 * player's army stands, spins and fades the search icon, and runs the sword-then-glow sequence. It
 * also steps the nested OpponentEntryAnimation, then either counts down or shows connection
 * quality and sends pings. OnMatchmakingEnded switches the look. On success, SetSuccessPanelLook
 * creates the entry animation and opponent portrait, which turns the centre section into the
 * countdown. The shared ClientRealmState flags HasActiveOpponentSearch and HasPendingDuel decide
 * which look and animations run.
 */
using System;

using KingdomsRealm;
using UnityEngine;


namespace KingdomsClient
{
	public class DuelBattlePanel : GamePanel
	{
		private static readonly string[] BannerPipNames = { "RE_large_pip_bronze", "RE_large_pip_silver", "RE_large_pip_gold" };

		public override bool UserMustClose { get { return true; } }
		
		/// <summary>
		/// Times are in seconds. SwordsEnterDelay also serves as OpponentEntryAnimation's
		/// BackDelay, so the army reveal lasts 5 - 1 - 3.5 = 0.5 s, and changing the delay changes
		/// that length.
		/// </summary>
		private const float SearchIconRotationTime  = 2.00f;
		private const float SearchFadeTime          = 0.25f;
		private const float CenterHaloMaxScale      = 4.00f;
		private const float CenterHaloRotation      = 20.0f;
		private const float SwordsEnterDelay        = 3.50f;
		private const float SwordsEnterTime         = 0.66f;
		private const float CenterGlowTime          = 0.66f;
		private const float PingUpdateTime          = 1.00f;
		private const float CountDownGhostTime      = 0.33f;
		private const float CountDownGhostMaxScale  = 3.00f;

		/// <summary>
		/// Timers that count down to zero: the countdown ghost fade, the wait before the swords
		/// enter, the halo pulse and the sword flight.
		/// </summary>
		private float m_countDownGhostTime;
		private float m_swordsEnterDelay;
		private float m_centerGlowTime;
		private float m_swordsAnimTime;

		/// <summary>
		/// Non-null only after a successful match. Its presence switches UpdateCenterSection from
		/// the connection display to the countdown.
		/// </summary>
		private OpponentEntryAnimation m_opponentEntryAnimation;

		/// <summary>
		/// m_swordsComplete latches true once the swords arrive, after which only the glow branch
		/// runs. m_returnToBattlegrounds picks the cancel sprite and decides whether cancel reopens
		/// the battle type panel.
		/// </summary>
		private bool m_swordsComplete;
		private bool m_returnToBattlegrounds;

		/// <summary>
		/// These textures are released in OnDestroy. SetSuccessPanelLook replaces the opponent
		/// texture with a newly created one.
		/// </summary>
		private RenderTexture m_playerPortraitTexture = new RenderTexture(140, 180, 32);
		private RenderTexture m_opponentPortraitTexture = new RenderTexture(140, 180, 32);

		private readonly UILabel m_opponentNameLabel;

		private readonly UIButton m_cancelButton;
		private readonly Transform m_opponentDetailsTransform;
		private readonly UIButton m_searchAbortButton;
		private readonly UILabel m_searchButtonLabel;
		private readonly UILabel m_topMessageLabel;

		private readonly UILabel m_countDownLabel;
		private readonly UILabel m_countDownGhost;
		private readonly Transform m_connectionSection;
		
		private readonly Transform m_shield;
		private readonly Transform m_leftSword;
		/// <summary>
		/// Layout positions captured at construction are the end points of the sword flight in
		/// UpdateSwords.
		/// </summary>
		private readonly Vector3    m_leftSwordPos;
		private readonly Transform m_rightSword;
		private readonly Vector3    m_rightSwordPos;
		private readonly Transform m_haloGlow;
		private readonly Transform m_haloGlow2;
		private readonly Transform m_searchIcon;

		private readonly UITexture      m_playerPortrait;
		private readonly UITexture      m_opponentPortrait;
		private readonly Texture        m_defaultOpponentTexture;
		/// <summary>
		/// Nine player army stands, indexed by grid position 0–8, refreshed every frame from the
		/// player's military config.
		/// </summary>
		private readonly UIArmyLayout.UnitStand[] m_unitStands = new UIArmyLayout.UnitStand[9];
		//////////////////////////////////////////////////////////////////////////////////////////////
		//
		// GamePanel Interface
		//
		//////////////////////////////////////////////////////////////////////////////////////////////
		public DuelBattlePanel(PanelManager panelManager)
			: base(panelManager, GamePanelType.DuelBattlePanel)
		{
			SetTitle(LocalizedStringID.Raid_Title);
			
			InitialiseLabel("PlayerArmyTitle"   ,LocalizedStringID.Duel_Battle_Panel_Your_Army);
			InitialiseLabel("OpposingArmyTitle" ,LocalizedStringID.Duel_Battle_Panel_Enemy_Army);
			m_topMessageLabel    = GetLabel("TopMessage");
			m_opponentDetailsTransform =  Transform.FindIncludingInactive("Opponent");
			m_opponentNameLabel  = GetLabel("OpponentName");
			m_cancelButton   = InitialiseButton("Cancel", OnCancelClicked     );
			m_searchAbortButton = InitialiseButton("Search", OnSearchAbortButtonClicked, OnSearchAbortButtonClickedDisabled);
			m_searchButtonLabel = GetLabel("Label", m_searchAbortButton.transform);
			m_connectionSection = InitialiseLabel("Connection", LocalizedStringID.Connection_Status_CheckingConnection).transform;

			m_countDownLabel = Transform.FindIncludingInactive("CountDown").GetComponent<UILabel>();
			// The ghost is a copy of the countdown label, parented to it. It shows an enlarging,
			// fading echo each time the number changes.
			m_countDownGhost = NGUITools.AddChild(m_countDownLabel.gameObject, m_countDownLabel.gameObject).GetComponent<UILabel>();

			m_playerPortrait = Transform.FindIncludingInactive("PlayerPortrait").GetComponent<UITexture>();
			m_opponentPortrait = Transform.FindIncludingInactive("OpponentPortrait").GetComponent<UITexture>();
			
			for (int gridPosition = 0; gridPosition < 9; ++gridPosition)
			{
				UIButton unitButton = InitialiseButton("PlayerCard" + gridPosition, null);

				m_unitStands[gridPosition] = new UIArmyLayout.UnitStand
				{
					Button     = unitButton,
					UnitIcon   = GetSprite("icon",      unitButton.transform),
					Highlight  = GetSprite("highlight", unitButton.transform)
				};
			}
			
			m_searchIcon = Transform.FindIncludingInactive("SearchIcon");
			m_searchIcon.gameObject.SetActive(true);
			// The search icon stays active but fully transparent; PanelFrameStepUpdate fades it in
			// and out rather than toggling it.
			m_searchIcon.GetComponent<UISprite>().alpha = 0.00f;
			
			m_shield = Transform.FindIncludingInactive("Shield");
			m_haloGlow = Transform.FindIncludingInactive("Glow");
			// Second halo cloned under the first; during the glow it rotates the opposite way.
			m_haloGlow2 = NGUITools.AddChild(m_haloGlow.gameObject, m_haloGlow.gameObject).transform;
			
			m_leftSword = Transform.FindIncludingInactive("LeftSword");
			m_leftSwordPos = m_leftSword.localPosition;
			// The sword's position is recorded before it is hidden, because UpdateSwords moves it
			// away from this spot during the flight.
			m_leftSword.gameObject.SetActive(false);
			
			m_rightSword = Transform.FindIncludingInactive("RightSword");
			m_rightSwordPos = m_rightSword.localPosition;
			m_rightSword.gameObject.SetActive(false);

			// Kept so that Setup can restore the placeholder after a previous opponent's portrait.
			m_defaultOpponentTexture = m_opponentPortrait.GetComponent<UITexture>().mainTexture;
		}

		/// <summary>
		/// Clears each UITexture's reference before destroying its render texture, then nulls the
		/// field so a repeated call does nothing.
		/// </summary>
		private void OnDestroy()
		{
			if (m_playerPortraitTexture != null)
			{
				m_playerPortrait.mainTexture = null;
				PortraitGenerator.Destroy(m_playerPortraitTexture);
				m_playerPortraitTexture = null;
			}
			if (m_opponentPortraitTexture != null)
			{
				m_opponentPortrait.mainTexture = null;
				PortraitGenerator.Destroy(m_opponentPortraitTexture);
				m_opponentPortraitTexture = null;
			}
		}

		/// <summary>
		/// HasActiveOpponentSearch is cleared first for both outcomes. Success builds the opponent
		/// reveal and hides the realm menu; failure returns to the ready look with a failure
		/// message.
		/// </summary>
		public void OnMatchmakingEnded(bool success, string opponentName, PortraitConfig opponentPortraitConfig, MilitaryConfig opponentMilitaryConfig)
		{
			ClientRealmState.HasActiveOpponentSearch = false;

			if (success)
			{
				SetSuccessPanelLook(opponentName, opponentPortraitConfig, opponentMilitaryConfig);
				ClientRealmState.UIManager.GamePanelManager.RealmMenuPanel.Hide();
			}
			else
			{
				SetReadyPanelLook();
				ClientRealmState.ShowMessage(LocalizedStringID.Raid_Searching_Failed);
			}
		}

		/// <summary>
		/// Resets the sword delay and drops any earlier entry animation, so a reopened panel shows
		/// neither countdown nor swords until a new match.
		/// </summary>
		public void Setup(bool returnToBattlegrounds)
		{
			m_swordsEnterDelay = SwordsEnterDelay;
			m_opponentEntryAnimation = null;

			// Hides every enemy card icon left from a previous opponent; the entry animation
			// reveals them again.
			for (int gridPosition = 0; gridPosition < 9; ++gridPosition)
			{
				UIButton enemyButton = InitialiseButton("EnemyCard" + gridPosition, null);
				UISprite enemyUnitIcon = GetSprite("icon", enemyButton.transform);
				enemyUnitIcon.gameObject.SetActive(false);
			}
			
			m_swordsComplete = false;
			m_returnToBattlegrounds = returnToBattlegrounds;
			m_cancelButton.GetComponent<UISprite>().spriteName = m_returnToBattlegrounds ? "RE_menu_button_back" : "RE_panel_cancel_button";
			
			NGUITools.SetActive(m_opponentDetailsTransform.gameObject, false);

			// A search still running from before keeps the searching look, so reopening the panel
			// mid-search offers abort.
			if (ClientRealmState.HasActiveOpponentSearch)
			{
				SetSearchingPanelLook();
			}
			else
			{
				SetReadyPanelLook();
			}

			// The player portrait is rendered through the dynamic texture manager's callback, and
			// UpdateAvatar creates its own texture for it.
			ClientRealmState.ClientRealm.DynamicTextureManager.CreateTexture(
				() => UpdateAvatar(m_playerPortrait, m_playerPortraitTexture, ClientRealm.AvatarPortraitConfig));

			InitialiseLabel("PlayerName", ClientRealmState.AvatarSettings.Name);
			m_opponentPortrait.mainTexture = m_defaultOpponentTexture;	
		}

		public override void PanelFrameStepUpdate(float deltaTime)
		{
			base.PanelFrameStepUpdate(deltaTime);
			
			// Search is allowed only when the army may fight and no duel is pending. During a
			// search the icon shows a cross, because the same button then aborts.
			m_searchAbortButton.isEnabled = ClientRealmState.ArmyCanGoToBattle && !ClientRealmState.HasPendingDuel();
			m_searchAbortButton.transform.FindIncludingInactive("Icon").GetComponent<UISprite>().spriteName = ClientRealmState.HasActiveOpponentSearch ? "RE_icon_cross" : "RE_icon_prospect";

			UIArmyLayout.UpdateArmyStands(ClientRealmState, Transform, m_unitStands, ClientRealmState.MilitaryConfig);
	
			// Spin speed scales with the icon's x scale. At scale 1 and a 0.02 s frame the icon
			// turns 0.02/2*360 = 3.6 degrees, one full turn per 2 s.
			float halfRotationTime = deltaTime / SearchIconRotationTime;
			
			m_searchIcon.localRotation = Quaternion.Euler(m_searchIcon.localRotation.eulerAngles + Vector3.forward * m_searchIcon.localScale.x * halfRotationTime * 360.0f);
			float searchIconAlpha = m_searchIcon.GetComponent<UISprite>().alpha;
			// Alpha moves toward 1 during a search and toward 0 otherwise, taking 0.25 s for a
			// full fade, clamped to 0..1.
			searchIconAlpha = Mathf.Clamp01(searchIconAlpha + (ClientRealmState.HasActiveOpponentSearch ? deltaTime / SearchFadeTime : -deltaTime / SearchFadeTime));
			m_searchIcon.GetComponent<UISprite>().alpha = searchIconAlpha;
			
			// Halos are shown only after the swords have arrived.
			m_haloGlow .gameObject.SetActive(m_swordsComplete);
			m_haloGlow2.gameObject.SetActive(m_swordsComplete);
			
			// UpdateSwords runs every frame until it reports arrival. After that only the glow
			// branch runs, since nothing here resets m_swordsComplete.
			if (!m_swordsComplete)
			{
				m_swordsComplete = UpdateSwords(deltaTime);
			}
			else
			{
				// m_centerGlowTime counts from 0.66 s to 0, so normalisedGlowTime goes from 0 to
				// 1. The sine rises to 1 at 0.33 s and falls back to 0. At that peak the halo
				// scale is 1 + 4 = 5, and the rotation goes from 0 to 20 degrees over the pulse.
				// Once the timer rests at 0 the glow stays at zero intensity.
				float normalisedGlowTime      = 1f - m_centerGlowTime / CenterGlowTime;
				float normalisedGlowTimeSqrt  = Mathf.Sin(Mathf.PI * normalisedGlowTime);

				float glowIntensity = normalisedGlowTimeSqrt;
				
				m_rightSword.GetComponent<UISprite>().overbright = 
					m_leftSword.GetComponent<UISprite>().overbright = 
					m_shield.GetComponent<UISprite>().overbright = glowIntensity;

				m_haloGlow.localScale = Vector3.one + Vector3.one * normalisedGlowTimeSqrt * CenterHaloMaxScale;
				var rotation = normalisedGlowTime * CenterHaloRotation;
				m_haloGlow.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, rotation));

				m_haloGlow2.localScale    = Vector3.one * CenterGlowTime;
				m_haloGlow2.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, -rotation));

				m_haloGlow.GetComponent<UITexture>().color = Color.white * 0.75f;
				m_haloGlow2.GetComponent<UITexture>().color = Color.white * 0.25f;

				m_haloGlow.GetComponent<UITexture>().overbright = m_haloGlow2.GetComponent<UITexture>().overbright = glowIntensity;

				m_centerGlowTime = Mathf.Max(0.0f, m_centerGlowTime - deltaTime);
			}

			// Steps the enemy army reveal while an opponent is shown.
			if (m_opponentEntryAnimation != null)
			{
				m_opponentEntryAnimation.FrameStepUpdate(deltaTime);
			}

			UpdateCenterSection(deltaTime);
		}

		private void UpdateCenterSection(float deltaTime)
		{
			// The countdown shows the whole seconds of DuelDisplayTimeout plus one, capped at 5.
			// For example, a timeout of 2.7 gives (int)2.7 + 1 = 3.
			int secondsRemaining = Mathf.Min((int)ClientComponent.DuelDisplayTimeout + 1, 5);
			
			m_countDownLabel.gameObject.SetActive(m_opponentEntryAnimation != null && secondsRemaining > 0);
			m_connectionSection.gameObject.SetActive(m_opponentEntryAnimation == null);
			
			if (m_opponentEntryAnimation != null)
			{
				string previousCountDownText = m_countDownLabel.text;
				m_countDownLabel.text = secondsRemaining.ToString();
				
				// Each time the number changes, the ghost copies it and restarts its 0.33 s timer.
				if (previousCountDownText != m_countDownLabel.text)
				{
					m_countDownGhost.text = m_countDownLabel.text;
					m_countDownGhostTime = CountDownGhostTime;
				}

				m_countDownGhostTime = Mathf.Max(0.0f, m_countDownGhostTime - deltaTime);
				m_countDownGhost.gameObject.SetActive(m_countDownGhostTime > 0.0f);
				
				if (m_countDownGhostTime > 0.0f)
				{
					// Over 0.33 s the ghost grows from the label's scale to 3 above it, while
					// alpha falls as 1 - sin(t*pi/2). Halfway through, alpha is about 0.29 and the
					// scale is the label's plus 1.5.
					float normalisedCountDownTime = 1.0f - m_countDownGhostTime / CountDownGhostTime;
					m_countDownGhost.transform.localScale = m_countDownLabel.transform.localScale + Vector3.one * CountDownGhostMaxScale * normalisedCountDownTime;
					m_countDownGhost.alpha = 1.0f - Mathf.Sin(normalisedCountDownTime * 0.5f * Mathf.PI);
				}
			}
			else
			{
				// The average ping in ms picks the pip colour: up to 150 uses the first colour, up
				// to 400 the second, and anything above that the third.
				int milliseconds = (int) (ClientRealmState.ClientRealm.AveragePingTime * 1000.0f);
				Color[] connectionPipColors = ClientRealm.RealmUISettings.ConnectionPipColors;
				Color   innerColor = milliseconds <= 150 ? connectionPipColors[0] : milliseconds <= 400 ? connectionPipColors[1] : connectionPipColors[2];

				Transform pipPanel = m_connectionSection.GetChild(0);
				int pipCount = pipPanel.childCount;
				int innerPipCount = pipCount;
				// Each 50 ms above 50 removes one lit pip, but at least one stays lit. For
				// example, 180 ms with 5 pips goes 180, 130, 80, 30, leaving 2 lit.
				for (;milliseconds > 50 && innerPipCount > 1; --innerPipCount, milliseconds -= 50) {}

				int pipIndex = 0;
				for (; pipIndex < innerPipCount; ++pipIndex)
				{
					pipPanel.GetChild(pipIndex).GetComponent<UISprite>().color = innerColor;
				}
				
				// The remaining pips are drawn in faint white.
				innerColor = Color.white;
				innerColor.a = 0.25f;
				for (; pipIndex < pipCount; ++pipIndex)
				{
					pipPanel.GetChild(pipIndex).GetComponent<UISprite>().color = innerColor;
				}

				// The current time is taken as seconds since the Unix epoch. A ping is sent
				// whenever at least PingUpdateTime (1 s) has passed since LastPingSendTime.
				double currentTime = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
				if (currentTime - ClientRealmState.ClientRealm.LastPingSendTime >= PingUpdateTime)
				{
					ClientRealmState.ClientRealm.SendServerPing();
				}
			}
		}

		/// <summary>
		/// The 3.5 s delay counts down only while a duel is pending, and the swords stay hidden
		/// until it runs out. Returns true once the flight has finished.
		/// </summary>
		private bool UpdateSwords(float deltaTime)
		{
			bool hasPendingDuel = ClientRealmState.HasPendingDuel();
			if (hasPendingDuel && m_swordsEnterDelay > 0.0f)
			{
				m_swordsEnterDelay = Mathf.Max(0.0f, m_swordsEnterDelay - deltaTime);
			}

			bool swordsEnterDelayComplete = hasPendingDuel && m_swordsEnterDelay <= 0.0f;
			
			m_leftSword .gameObject.SetActive(swordsEnterDelayComplete);
			m_rightSword.gameObject.SetActive(swordsEnterDelayComplete);

			if (!swordsEnterDelayComplete)
			{
				return false;
			}

			// m_swordsAnimTime is set to SwordsEnterTime in SetSuccessPanelLook and counts down
			// here.
			m_swordsAnimTime = Mathf.Max(0.0f, m_swordsAnimTime - Time.deltaTime);

			float normalisedTime  = 1f - (m_swordsAnimTime / SwordsEnterTime);
			
			// Raising to the 8th power keeps the swords near their start for most of the 0.66 s,
			// then snaps them in at the end. At half time the progress is only 0.5^8 ≈ 0.004.
			float acceleratedTime = Mathf.Pow(normalisedTime, 8.0f);

			float panelHeight = Transform.GetComponent<UIPanel>().height;
			
			// With h as the panel height, the left sword starts at (-h/2, h/2) and the right at
			// (h/2, h/2). Both fly to their recorded layout positions.
			var leftSwordPos  = new Vector3(Mathf.Lerp(-panelHeight * 0.5f, m_leftSwordPos.x , acceleratedTime), Mathf.Lerp( panelHeight * 0.5f, m_leftSwordPos.y , acceleratedTime));
			var rightSwordPos = new Vector3(Mathf.Lerp( panelHeight * 0.5f, m_rightSwordPos.x, acceleratedTime), Mathf.Lerp( panelHeight * 0.5f, m_rightSwordPos.y, acceleratedTime));

			m_leftSword .localPosition = leftSwordPos;
			m_rightSword.localPosition = rightSwordPos;
			// Alpha reaches 1 once the eased progress hits 0.25, at about 84% of the flight
			// (0.25^(1/8) ≈ 0.84).
			m_leftSword .GetComponent<UISprite>().alpha = Mathf.Clamp01(acceleratedTime * 4.0f);
			m_rightSword.GetComponent<UISprite>().alpha = Mathf.Clamp01(acceleratedTime * 4.0f);

			// Resetting the glow timer on every flight frame holds it full until arrival, so the
			// pulse in PanelFrameStepUpdate starts from 0.66 s.
			m_centerGlowTime = CenterGlowTime;

			if (acceleratedTime >= 1.0f)
			{
				m_centerGlowTime = CenterGlowTime;
			}

			return acceleratedTime >= 1.0f;
		}

		/// <summary>
		/// The incoming renderTexture argument is replaced rather than drawn into; the method
		/// returns the texture it creates.
		/// </summary>
		private RenderTexture UpdateAvatar(UITexture uiTexture, RenderTexture renderTexture, PortraitConfig portraitConfig)
		{
			// render the avatar to a new texture and assign it to the UITexture
			renderTexture = PortraitGenerator.CreateRenderTexture(112, 144, false);
			PortraitGenerator.RenderPortrait(portraitConfig.AttributeValues, renderTexture);
			uiTexture.mainTexture = renderTexture;
			
			return renderTexture;
		}

		//////////////////////////////////////////////////////////////////////////////////////////////
		//
		// Helpers
		//
		//////////////////////////////////////////////////////////////////////////////////////////////
		private void SetPanelLook(LocalizedStringID messageStringID, LocalizedStringID searchButtonStringID, bool showReadyIcon, bool showSearchAbortButton, bool showCancelButton)
		{
			// Both texts come from localised ids. Only the cancel and search buttons are shown or
			// hidden here.
			m_topMessageLabel.text     = LanguageManager.GetLocalizedString(messageStringID);
			m_searchButtonLabel.text   = LanguageManager.GetLocalizedString(searchButtonStringID);
			
			NGUITools.SetActive(m_cancelButton.gameObject, showCancelButton);
			NGUITools.SetActive(m_searchAbortButton.gameObject, showSearchAbortButton);
		}
		
		private void SetReadyPanelLook()
		{
			SetPanelLook(LocalizedStringID.Raid_ReadyToSearch, LocalizedStringID.Raid_SearchButton_Search, true, true, true);
			// Clears any previous opponent's name.
			m_opponentNameLabel.text = null;
		}
		
		private void SetSearchingPanelLook()
		{
			SetPanelLook(LocalizedStringID.Raid_Searching, LocalizedStringID.Raid_SearchButton_Abort, false, true, true);
		}
		
		private void SetSuccessPanelLook(string opponentName, PortraitConfig opponentPortraitConfig, MilitaryConfig opponentMilitaryConfig)
		{
			// Creating the animation also builds the enemy stands and switches the centre section
			// to the countdown. The sword timer starts now, but the swords still wait for a
			// pending duel and the enter delay.
			m_opponentEntryAnimation = new OpponentEntryAnimation(this, opponentPortraitConfig, opponentMilitaryConfig);
			m_swordsAnimTime = SwordsEnterTime;

			// Both buttons are hidden, so once matched the player can neither cancel nor search
			// again.
			SetPanelLook(LocalizedStringID.Raid_Searching_Success, LocalizedStringID.Raid_SearchButton_Search, showReadyIcon:false, showSearchAbortButton: false, showCancelButton: false);

			// The new opponent texture is stored in the field so that OnDestroy releases it.
			m_opponentPortraitTexture = PortraitGenerator.CreateRenderTexture(140, 180, false);
			m_opponentPortrait.mainTexture = m_opponentPortraitTexture;

			PortraitGenerator.RenderPortrait(opponentPortraitConfig.AttributeValues, m_opponentPortraitTexture);

			// A null or empty name is shown as "?".
			m_opponentNameLabel.text = string.IsNullOrEmpty(opponentName) ? "?" : opponentName;
			NGUITools.SetActive(m_opponentDetailsTransform.gameObject, true);
		}

		//////////////////////////////////////////////////////////////////////////////////////////////
		//
		// UI Callbacks
		//
		//////////////////////////////////////////////////////////////////////////////////////////////
		private void OnSearchAbortButtonClicked(GameObject button)
		{
			// The single button toggles. During a search it clears the flag, sends a cancel order
			// and returns to the ready look. Otherwise it starts matchmaking with -1 and shows the
			// searching look.
			if (ClientRealmState.HasActiveOpponentSearch)
			{
				ClientRealmState.HasActiveOpponentSearch = false;
				ClientRealmState.IssueOrderDuelRequestCancel();
				SetReadyPanelLook();
			}
			else
			{
				ClientRealmState.StartMatchmaking(-1);
				SetSearchingPanelLook();
			}
		}

		private void OnSearchAbortButtonClickedDisabled(GameObject button)
		{
			ClientRealmState.ShowCannotGoToBattleMessage();
		}

		private void OnCancelClicked(GameObject button)
		{
			GamePanelManager.HideCurrentPanel();
			// Cancel goes back to the battle type panel only when the panel was set up with
			// returnToBattlegrounds; otherwise it just closes.
			if (m_returnToBattlegrounds)
			{
				GamePanelManager.TryShowBattleTypePanel();
			}
		}
		
		/// <summary>
		/// Reveals the opponent's army one unit at a time after a 1 s wait, sliding each icon in
		/// from the right.
		/// </summary>
		private class OpponentEntryAnimation
		{
			private float m_frontDelay;
			private float m_animTime;
			
			private readonly MilitaryConfig m_militaryConfig;
			private readonly DuelBattlePanel m_panel;
			private readonly Vector3[] m_unitStandPositions = new Vector3[9];

			private readonly UIArmyLayout.UnitStand[] m_unitStands = new UIArmyLayout.UnitStand[9];

			/// <summary>
			/// 5 - 1 - 3.5 = 0.5 s for revealing the whole army.
			/// </summary>
			float AnimTime
			{
				get { return 5.0f - FrontDelay - BackDelay; }
			}

			float FrontDelay
			{
				get { return 1.0f; }
			}

			float BackDelay
			{
				get { return SwordsEnterDelay; }
			}

			/// <summary>
			/// Builds its own stands over the enemy cards and lays them out from the opponent's
			/// config. It then hides every icon with alpha 0 and records each position as the end
			/// point of its slide.
			/// </summary>
			public OpponentEntryAnimation(DuelBattlePanel panel, PortraitConfig portraitConfig, MilitaryConfig militaryConfig)
			{
				m_panel = panel;
				m_militaryConfig = militaryConfig;

				for (int unitGridPosition = 0; unitGridPosition < 9; ++unitGridPosition)
				{
					UIButton unitButton = m_panel.InitialiseButton("EnemyCard" + unitGridPosition, null);

					m_unitStands[unitGridPosition] = new UIArmyLayout.UnitStand
					{
						Button = unitButton,
						UnitIcon = m_panel.GetSprite("icon", unitButton.transform),
						Highlight = m_panel.GetSprite("highlight", unitButton.transform),
					};
				}

				UIArmyLayout.UpdateArmyStands(panel.ClientRealmState, panel.Transform, m_unitStands, militaryConfig);

				for (int unitGridPosition = 0; unitGridPosition < 9; ++unitGridPosition)
				{
					m_unitStands[unitGridPosition].UnitIcon.alpha = 0.0f;
					m_unitStandPositions[unitGridPosition] = m_unitStands[unitGridPosition].UnitIcon.transform.localPosition;
				}

				m_animTime = AnimTime;
				m_frontDelay = FrontDelay;
			}

			/// <summary>
			/// Nothing is drawn while the front delay remains. After it, each of n units gets
			/// AnimTime/n. With 4 units that is 0.125 s each: at 0.3 s elapsed, two are shown and
			/// the fourth stays hidden. The third sits at alpha sin(0.05/0.125*pi/2) ≈ 0.59, about
			/// 400*(1-0.59) ≈ 165 units right of its place.
			/// </summary>
			public bool FrameStepUpdate(float deltaTime)
			{
				if (m_frontDelay <= 0.0f)
				{
					var armyUnits = m_militaryConfig.GetAssignedUnits();
					float singleUnitIconAnimTime = AnimTime / armyUnits.Count;

					// Despite its name, normalisedAnimTime is the elapsed time in seconds, not a
					// 0–1 fraction.
					float normalisedAnimTime = AnimTime - m_animTime;
					int visibleUnitCount = (int)(normalisedAnimTime / singleUnitIconAnimTime);

					int unitIndex = 0;
					for (; unitIndex < visibleUnitCount; ++unitIndex)
					{
						UIArmyLayout.UnitStand unitStand = GetUnitStandFromIndex(unitIndex);
						unitStand.UnitIcon.alpha = 1.0f;
						unitStand.UnitIcon.transform.localPosition = m_unitStandPositions[unitIndex];
					}

					if (unitIndex < armyUnits.Count)
					{
						float remainderTime = normalisedAnimTime % singleUnitIconAnimTime;
						float normalisedAnimTimeSqrt = Mathf.Sin(remainderTime / singleUnitIconAnimTime * Mathf.PI * 0.5f);

						UIArmyLayout.UnitStand unitStand = GetUnitStandFromIndex(unitIndex);
						unitStand.UnitIcon.alpha = normalisedAnimTimeSqrt;
						unitStand.UnitIcon.transform.localPosition = m_unitStandPositions[unitIndex] + Vector3.right * 400.0f * (1.0f - normalisedAnimTimeSqrt);

						++unitIndex;
					}

					for (; unitIndex < armyUnits.Count; ++unitIndex)
					{
						UIArmyLayout.UnitStand unitStand = GetUnitStandFromIndex(unitIndex);
						unitStand.UnitIcon.alpha = 0.0f;
					}
				}

				// Drawing checks m_frontDelay before this frame's reduction, so units start
				// appearing the frame after the delay ends. Time left over from the front delay
				// carries into m_animTime, and true is returned once both timers reach zero.
				if (ReduceTimer(ref m_frontDelay, ref deltaTime) <= 0.0f)
				{
					return ReduceTimer(ref m_animTime, ref deltaTime) <= 0.0f;
				}

				return false;
			}

			/// <summary>
			/// Returns the unitIndex-th stand whose icon object is active. For example, with stands
			/// 0, 2 and 5 active, index 1 gives stand 2. Returns null when fewer stands are active.
			/// </summary>
			private UIArmyLayout.UnitStand GetUnitStandFromIndex(int unitIndex)
			{
				int visibleUnitIndex = 0;
				for (int standIndex = 0; standIndex < m_unitStands.Length; ++standIndex)
				{
					if (!m_unitStands[standIndex].UnitIcon.gameObject.activeSelf)
					{
						continue;
					}

					if (visibleUnitIndex >= unitIndex)
					{
						return m_unitStands[standIndex];
					}

					++visibleUnitIndex;
				}

				return null;
			}

			/// <summary>
			/// On overshoot, the timer is clamped to 0 and the excess is written back into
			/// deltaTime: a timer of 0.1 with delta 0.3 leaves the timer at 0 and the delta at 0.2.
			/// If the timer is already 0, deltaTime is left whole.
			/// </summary>
			private float ReduceTimer(ref float timer, ref float deltaTime)
			{
				if (deltaTime > 0.0f && timer > 0.0f)
				{
					timer -= deltaTime;

					if (timer < 0.0f)
					{
						deltaTime = -timer;
						timer = 0.0f;
					}
				}

				return timer;
			}
		}
	}
}
