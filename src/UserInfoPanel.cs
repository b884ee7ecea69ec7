/*
 * Drives the HUD strip with the lord's level, an animated level-progress bar, the portrait avatar,
 * an advisor button, and two flags for duel rank and a Viking outpost timer. The constructor
 * caches widgets and detaches the XP-popup template. It also creates a BarAnimator and asks
 * DynamicTextureManager for a texture, which comes back through CreateImageAvatar. Each frame,
 * PanelFrameStepUpdate toggles the advisor button and flags, then passes BarAnimator a continuous
 * progress value. BarAnimator eases toward that value, spawns XP popups when honor rises, flashes
 * on level-ups, and draws through SetProgressBar.
 */
using System;
using KingdomsClient;
using UnityEngine;

public class UserInfoPanel : GamePanel
{
	private readonly UnityEngine.Transform m_gainedXPTemplate;
	private readonly BarAnimator m_barAnimation;
	/// <summary>
	/// Full bar width read once in the constructor; SetProgressBar scales this by the fill
	/// fraction.
	/// </summary>
	private readonly int m_progressBarWidth;

	/// <summary>
	/// The initializer allocates a 140x180 texture, but UpdateAvatar assigns a new 112x144 one to
	/// this field.
	/// </summary>
	private RenderTexture m_portraitRenderedTexture = new RenderTexture(140, 180, 32);
	private readonly UIGridExtended m_flagGrid;
	private readonly UISprite m_levelProgress;
	private readonly UILabel m_levelLabel;
	private readonly UISprite m_crown;
	private readonly UISprite m_edgeGlow;
	private readonly UILabel m_flag0Label;
	private readonly UILabel m_flag1Label;
	private readonly UnityEngine.Transform m_flag0Transform;
	private readonly UnityEngine.Transform m_flag1Transform;
	/// <summary>
	/// One slot per rank pip, filled from objects named Pip0 to Pip2.
	/// </summary>
	private readonly UnityEngine.Transform[] m_rankPipTransforms = new UnityEngine.Transform[3];
	private readonly UIButton m_advisorButton;
	private readonly UITexture m_portraitTexture;



	public UserInfoPanel(PanelManager panelManager)
		:base(panelManager, GamePanelType.UserInfoPanel, null)
	{
		{
			var clientDebugLevelSetter = TransformHelpers.FindIncludingInactive(Transform, "LevelDisc").GetComponent<UIInput>();
			UnityEngine.Object.Destroy(clientDebugLevelSetter);

			var clientDebug = TransformHelpers.FindIncludingInactive(Transform, "LevelDisc").GetComponent<ClientDebugLevelSet>();
			UnityEngine.Object.Destroy(clientDebug);
		}

		var buttonClick = TransformHelpers.FindIncludingInactive(Transform, "AvatarBorder").GetComponent<UIButtonClick>();
		buttonClick.OnClicked = OnAvatarClicked;
		m_portraitTexture = TransformHelpers.FindIncludingInactive(Transform, "PortraitTexture").GetComponent<UITexture>();

		buttonClick = TransformHelpers.FindIncludingInactive(Transform, "Advisors").GetComponent<UIButtonClick>();
		buttonClick.OnClicked = OnAdvisorClicked;
		// The Icon button shares OnAdvisorClicked with the Advisors object, so either one opens
		// the advisors panel.
		m_advisorButton = TransformHelpers.FindIncludingInactive(Transform, "Icon").GetComponent<UIButton>();
		m_advisorButton.GetComponent<UIButtonClick>().OnClicked = OnAdvisorClicked;

		m_flagGrid = TransformHelpers.FindIncludingInactive(Transform, "FlagGrid").GetComponent<UIGridExtended>();

		m_flag0Transform = TransformHelpers.FindIncludingInactive(Transform, "Flag0");
		m_flag1Transform = TransformHelpers.FindIncludingInactive(Transform, "Flag1");
		for (int pipIndex = 0; pipIndex < 3; ++pipIndex)
		{
			m_rankPipTransforms[pipIndex] = TransformHelpers.FindIncludingInactive(Transform, "Pip" + pipIndex);
		}
		m_flag0Label = TransformHelpers.FindIncludingInactive(Transform, "Flag0Label").GetComponent<UILabel>();
		m_flag1Label = TransformHelpers.FindIncludingInactive(Transform, "Flag1Label").GetComponent<UILabel>();
		buttonClick = TransformHelpers.FindIncludingInactive(Transform, "Flag0").GetComponent<UIButtonClick>();
		buttonClick.OnClicked = OnFlag0Clicked;
		buttonClick = TransformHelpers.FindIncludingInactive(Transform, "Flag1").GetComponent<UIButtonClick>();
		buttonClick.OnClicked = OnFlag1Clicked;

		// The panel and both flags start hidden; PanelFrameStepUpdate decides flag visibility
		// every frame.
		NGUITools.SetActive(Transform.gameObject, false);
		NGUITools.SetActive(m_flag0Transform.gameObject, false);
		NGUITools.SetActive(m_flag1Transform.gameObject, false);

		m_levelLabel = TransformHelpers.FindIncludingInactive(Transform, "Level").GetComponent<UILabel>();
		m_levelLabel.text = ClientRealmState.LordLevel.ToString();
		m_crown = TransformHelpers.FindIncludingInactive(Transform, "Crown").GetComponent<UISprite>();
		m_levelProgress = TransformHelpers.FindIncludingInactive(Transform, "HonorLevel").GetComponent<UISprite>();
		m_progressBarWidth = m_levelProgress.width;
		m_edgeGlow = TransformHelpers.FindIncludingInactive(Transform, "EdgeGlow").GetComponent<UISprite>();

		// Prepare gainedXp anim. 
		m_gainedXPTemplate = TransformHelpers.FindIncludingInactive(Transform, "GainedXP").transform;
		// Detached from the panel so it is never shown itself; CreateXPGainAnim clones it and
		// places each clone under the child named UserInfoPanel.
		m_gainedXPTemplate.parent = null;

		// BarAnimator reads honor and level in its constructor, so its first frame starts from the
		// current values without animating.
		m_barAnimation = new BarAnimator(this);

		var currentClientRealm = Client.Instance.ActiveComponent as ClientRealm;

		currentClientRealm.DynamicTextureManager.CreateTexture(CreateImageAvatar);
	}
	public override void PanelFrameStepUpdate(float deltaTime)
	{
		base.PanelFrameStepUpdate(deltaTime);

		// The advisor button stays visible while it is highlighted, even when there is no active
		// advisor.
		NGUITools.SetActive(m_advisorButton.gameObject, (ClientRealmState.HasActiveAdvisor || ClientRealmState.UIManager.IsWidgetHighlighted(m_advisorButton.gameObject)));

		// UpdateRank also switches Flag0 on; the next SetActive call applies the same
		// Dueling-unlock condition.
		if (ClientRealmState.PVPRank != null && ClientRealmState.GatedContent.IsUnlocked(GatedContentType.Dueling)) 
		{
			UpdateRank(ClientRealmState.PVPRank);
		} 
		// The outpost flag needs details to exist, an available outpost and more than zero seconds
		// left.
		bool isVikingOutpostAvailable = ClientRealmState.VikingOutpostDetails != null && ClientRealmState.VikingOutpostDetails.HasOutpostAvailable && ClientRealmState.VikingOutpostDetails.RemainingSeconds > 0;
		NGUITools.SetActive(m_flag0Transform.gameObject, ClientRealmState.GatedContent.IsUnlocked(GatedContentType.Dueling));
		NGUITools.SetActive(m_flag1Transform.gameObject, isVikingOutpostAvailable);
		if (isVikingOutpostAvailable)
		{
			// Spaces become line breaks so each part of the formatted time sits on its own line.
			m_flag1Label.text = UIManager.FormatTimePartial(ClientRealmState.VikingOutpostDetails.RemainingSeconds, TimeHelpers.TimeFormat.Dynamic).Replace(" ", "\n");
		}

		// Combines whole and partial levels, e.g. level 5 at 0.25 progress gives 4.25: the integer
		// part counts completed levels and the fraction is the bar fill.
		m_barAnimation.FrameStepUpdate( ClientRealmState.LordLevel - 1 + ClientRealmState.LordDetails.LevelProgress);
		m_flagGrid.Reposition();
	}

	private void CreateXPGainAnim(int amount)
	{
		var newXp = GameObject.Instantiate(m_gainedXPTemplate.gameObject);
		newXp.transform.parent = TransformHelpers.FindIncludingInactive(Transform, "UserInfoPanel");
		newXp.AddComponent<XPGainAnim>().Play(amount);
	}

	private void UpdateRank(PVPRank pvpRank)
	{
		NGUITools.SetActive(m_flag0Transform.gameObject, true);

		for (int pipIndex = 0; pipIndex < 3; ++pipIndex)
		{
			// A MedalIndex of 1 lights pips 0 and 1 and darkens pip 2.
			bool pipShouldBeBright = pipIndex <= pvpRank.MedalIndex;
			
			UISprite sprite = m_rankPipTransforms[pipIndex].GetComponent<UISprite>();

			string spriteName = sprite.spriteName;



			// ensure pip is the correct brightness to represent the pvp rank
			if( spriteName.EndsWith("_dark") == pipShouldBeBright )
			{
				if (spriteName.EndsWith("_dark")) 
				{
					// Cuts the name at the first "_dark", e.g. "pip_dark" becomes "pip".
					spriteName = spriteName.Substring(0, spriteName.IndexOf("_dark", StringComparison.Ordinal));
				}
				else
				{
					spriteName += "_dark";
				}
			}
			sprite.spriteName = spriteName;
		}

		m_flag0Label.text = pvpRank.Rank.ToString();
	}

	public void UpdateAvatar (PortraitConfig portraitConfig)
	{
		// Each call allocates a fresh render texture and replaces the field before rendering into
		// it.
		m_portraitRenderedTexture = PortraitGenerator.CreateRenderTexture(112, 144, false);
		PortraitGenerator.RenderPortrait(portraitConfig.AttributeValues, m_portraitRenderedTexture);
		m_portraitTexture.mainTexture = m_portraitRenderedTexture;
	}

	private RenderTexture CreateImageAvatar()
	{
		UpdateAvatar(ClientRealm.AvatarPortraitConfig);
		
		return m_portraitRenderedTexture;
	}

	private void OnAvatarClicked(GameObject button)
	{
		// The portrait picker stays closed during the tutorial and while the initial portrait
		// selection is pending.
		if (!ClientRealmState.TutorialActive && !ClientRealmState.AvatarSettings.InitialPortraitSelection)
		{
			ClientRealmState.UIManager.GamePanelManager.TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType.Portrait, null);
		}
	}

	private void OnAdvisorClicked(GameObject button)
	{
		if (!ClientRealmState.TutorialActive)
		{
			ClientRealmState.UIManager.GamePanelManager.TryShowCourtAdvisorsPanel();
		}

		// Clears the highlight on the path "parent/Icon" on every click, including during the
		// tutorial.
		ClientRealmState.UIManager.TryHighlightButton(m_advisorButton.transform.parent.name + "/" + m_advisorButton.name, false);
	}

	private void OnFlag0Clicked(GameObject button)
	{
		if (!ClientRealmState.TutorialActive)
		{
			ClientRealmState.UIManager.GamePanelManager.TryShowDuelBattlePanel(false);
		}
	}

	private void OnFlag1Clicked(GameObject button)
	{
		// This checks availability only; the flag's visibility also requires remaining seconds
		// above zero.
		if(ClientRealmState.VikingOutpostDetails != null && ClientRealmState.VikingOutpostDetails.HasOutpostAvailable)
		{
			GamePanelManager.TryShowPanel(GamePanelType.VikingOutpostsPanel, new VikingOutpostsPanelInitialiser(false));
		}
	}

	private void SetProgressBar(float progress, float barOverbright, float crownAndEdgeOverbright)
	{
		// Fill in pixels, e.g. width 200 at progress 0.25 gives 50; below 2 pixels the bar is
		// hidden.
		var v = (int)(m_progressBarWidth * progress);
		m_levelProgress.width = v;

		m_levelProgress.overbright = barOverbright;
		// Crown overbright, glow alpha and glow overbright share one value, and the glow is hidden
		// when it is zero.
		m_crown.overbright = m_edgeGlow.alpha = m_edgeGlow.overbright = crownAndEdgeOverbright;
		m_edgeGlow.gameObject.SetActive(m_edgeGlow.alpha > 0f);
		m_levelProgress.gameObject.SetActive(v >= 2);
	}

	private class BarAnimator
	{
		/// <summary>
		/// Honor at the last popup; gains are measured against it.
		/// </summary>
		private int m_lastHonorValue;


		/// <summary>
		/// The current animation leg runs from m_startProgress to m_targetProgress, and m_progress
		/// is the displayed point on it.
		/// </summary>
		private float m_startProgress;
		private float m_progress;
		private float m_targetProgress;

		/// <summary>
		/// Time left in the level-up flash, counting down from 1 to 0 over about one second.
		/// </summary>
		private float m_levelOverbright;

		private readonly UserInfoPanel m_userInfoPanel;

		public BarAnimator(UserInfoPanel userInfoPanel)
		{
			m_userInfoPanel = userInfoPanel;
			m_lastHonorValue = userInfoPanel.ClientRealmState.LordDetails.Honor;
			m_startProgress = m_progress = m_targetProgress = userInfoPanel.ClientRealmState.LordLevel - 1 + userInfoPanel.ClientRealmState.LordDetails.LevelProgress;
		}

		public void FrameStepUpdate(float targetProgress)
		{
			var currentHonorValue = m_userInfoPanel.ClientRealmState.LordDetails.Honor;
			var gainedHonor = currentHonorValue - m_lastHonorValue;
			// Only rises spawn a popup. A drop leaves the stored value unchanged, so a later gain
			// is counted from the earlier, higher value.
			if (gainedHonor > 0)
			{
				m_userInfoPanel.CreateXPGainAnim(gainedHonor);
				m_lastHonorValue = currentHonorValue;
			}

			// During the flash, the bar is held full and progress is paused. sin(pi*t) rises from
			// 0 at t=1 to its peak at t=0.5 and falls back to 0.
			if (m_levelOverbright > 0f)
			{
				m_levelOverbright = Mathf.Max(0f, m_levelOverbright - Time.deltaTime);
				float sinusoidalFlash = Mathf.Sin(Mathf.PI * m_levelOverbright);
				m_userInfoPanel.SetProgressBar(1f, sinusoidalFlash, sinusoidalFlash );
			
			}
			else
			{
				// Any change to the target starts a new leg from the current position.
				if (m_targetProgress < targetProgress || m_targetProgress > targetProgress)
				{
					// We got new progress value from server
					m_startProgress = m_progress;
					m_targetProgress = targetProgress;
				}

				// The step is proportional to the leg's total length, so a rising leg takes about
				// one second whatever its size. For example, 4.25 to 4.75 moves 0.5 per second;
				// Min stops it at the target.
				var progressPerFrame = (m_targetProgress - m_startProgress) * Time.deltaTime;
				var preLevelProgress = (int)m_progress;
				m_progress = Mathf.Min(m_targetProgress, m_progress + progressPerFrame);
				var postLevelProgress = (int)m_progress;

				// Crossing a whole level, e.g. 4.9 to 5.05, changes 4 to 5; the label then shows 6
				// and the flash starts.
				if (preLevelProgress != postLevelProgress)
				{
					m_userInfoPanel.m_levelLabel.text = (postLevelProgress + 1).ToString();
					m_levelOverbright = 1f; // trigger level label flash
				}

				bool isNoAnimation = m_targetProgress - m_startProgress <= 0f;
				// The bar brightness follows sin(pi * fraction of the leg done), peaking halfway.
				float sinusoidalFlash = isNoAnimation ? 0 : Mathf.Sin(Mathf.PI * (m_progress - m_startProgress) / (m_targetProgress - m_startProgress ));
				
				// Shows only the fraction, so exactly 5.0 draws an empty bar.
				m_userInfoPanel.SetProgressBar(m_progress % 1f, sinusoidalFlash, 0f);

				if (m_progress >= m_targetProgress)
				{
					// Animation reached the peace, start from here next time
					m_startProgress = m_targetProgress;
				}
			}
		}
	}

}
