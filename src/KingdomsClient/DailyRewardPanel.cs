/*
 * Shows the six-day login reward track, marks which days are already claimed and animates today's
 * reward. Setup reads ClientRealmState.LoginDailyRewards to lay out each "DayN" section: claimed
 * days get a banner slide-down, and today's unclaimed day gets a lock-breaking and glow animation.
 * Each frame, PanelFrameStepUpdate runs every banner animation first and starts the reward
 * animation only once all of them have finished. The same frame it pulses today's banner, counts
 * down a forced close and sways today's 3D model. Closing through the Confirm or Claim button also
 * removes the castle cell's pickup; the timed close does not.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
  public class DailyRewardPanel  : GamePanel
  {
    /// <summary>
    /// Timings are in seconds and banner positions are local y values; a banner sits at BannerUpPos
    /// until its animation lowers it to BannerDownPos.
    /// </summary>
    const int ForceCloseSeconds = 600;
    const int BannerUpPos = 360;
    const int BannerDownPos = -117;
    const float BannerTime = 0.5f;
    const float BannerDelay = 0.25f;
    const float BannerPulseTime = 1;
    const float BannerPulseFadeTime = 2;
    const float BannerPulseStrength = 0.5f;
    const float RewardOpenDelay = 0.5f;
    const float RewardGlowTime = 1;
    const float OverBigDelay = 0.5f;
    const float OverBigTime = 2;
    const float LockScale = 3;
    const float LockTime = 1;
    static readonly Color OverBigAmbientLow = Color.white * 0.5f;
    static readonly Color OverBigAmbientHigh = Color.white;
    /// <summary>
    /// Both arrays are indexed by the day index passed to Setup, so they cover days 0 to 5,
    /// matching the six day sections.
    /// </summary>
    static readonly LocalizedStringID[] DayRewardTitles = new LocalizedStringID[] 
    { 
      LocalizedStringID.DailyReward_Header_Resources,
      LocalizedStringID.DailyReward_Header_Honour,
      LocalizedStringID.DailyReward_Header_Gold,
      LocalizedStringID.DailyReward_Header_Resources,
      LocalizedStringID.DailyReward_Header_SilverBracelets,
      LocalizedStringID.DailyReward_Header_Gold,
    };
    static readonly LocalizedStringID[] DayRewardTexts = new LocalizedStringID[] 
    { 
      LocalizedStringID.DailyReward_RewardResources_Day1,
      LocalizedStringID.DailyReward_RewardHonour,
      LocalizedStringID.DailyReward_RewardGold,
      LocalizedStringID.DailyReward_RewardResources,
      LocalizedStringID.DailyReward_RewardSilverBracelets,
      LocalizedStringID.DailyReward_RewardGold,
    };
    /// <summary>
    /// Today's zero-based reward index, or -1 when Setup is called without a day, which leaves the
    /// reward title and text empty.
    /// </summary>
    int m_dayIndex;
    GridCell m_castleCell;
    float m_rotationTime;
    /// <summary>
    /// Holds one entry per day section, added by Setup; RotateModels reads entries 0 to 5 as each
    /// model's resting rotation.
    /// </summary>
    List<Vector3> m_initial3DSectionRotations = new List<Vector3>();
    /// <summary>
    /// Counts down from ForceCloseSeconds; when it reaches zero the panel closes itself through
    /// OnClaimConfirmClicked with a null button.
    /// </summary>
    float m_forceCloseSeconds;
    /// <summary>
    /// One animation per already-claimed day; the reward animation waits until every one of them
    /// reports it has finished.
    /// </summary>
    List<BannerAnim> m_bannerAnims = new List<BannerAnim>();
    RewardAnim m_rewardAnim;
    float m_bannerPulseFadeTime;
    /// <summary>
    /// Remembers last frame's result so the pulse fade restarts only on the frame the banners first
    /// become all down.
    /// </summary>
    bool m_previousBannersAllDown;
    /// <summary>
    /// Banner of today's day section, set by InitialiseDaySection; stays null when no day is today.
    /// </summary>
    Transform m_pulsingBanner;

    public DailyRewardPanel(PanelManager panelManager)
      : base(panelManager, GamePanelType.DailyRewardPanel, null)
    {
      InitialiseLabel("Title", LocalizedStringID.DailyReward_Title);
      InitialiseButton("Confirm", OnClaimConfirmClicked);
      InitialiseButton("Claim", OnClaimConfirmClicked, null, LocalizedStringID.DailyReward_Action_Claim);
      // Labels every consecutive "Day1", "Day2"... section until a number is missing; Setup later
      // rewrites these Name labels for the first six sections.
      int index = 1;
      for(;;)
      {
        var daySection = TransformHelpers.FindIncludingInactive(Transform, "Day" + index);
        if (daySection == null)
          break;
        var titleSection = TransformHelpers.FindIncludingInactive(daySection, "TitleSection");
        var title = TransformHelpers.FindIncludingInactive(titleSection, "Name");
        // The first section uses the "today" wording, and every later section shows its number.
        LocalizedStringID dateLocString = index > 1 ? LocalizedStringID.Shared_All_DayNumber : LocalizedStringID.Shared_All_DayNumberToday;
        title.GetComponent<UILabel>().text = string.Format(LanguageManager.GetLocalizedString(dateLocString), index);
        ++index;
      }
      Transform.FindIncludingInactive("Confirm").GetComponent<UIButtonClick>().OnClicked = OnClaimConfirmClicked;
      Setup();
    }

    public override bool UserMustClose { get { return true; } }

    /// <summary>
    /// Resets all animation state and rebuilds every section, so the panel can be set up again each
    /// time it is shown. With dayIndex -1 the reward counts as unclaimed, so the Claim button is
    /// shown.
    /// </summary>
    public void Setup(KingdomsRealm.GridCell castleCell = null, int dayIndex = -1)
    {
      m_castleCell = castleCell;
      m_dayIndex = dayIndex;
      m_rewardAnim = null;
      m_bannerAnims.Clear();
      m_bannerPulseFadeTime = 0;
      m_previousBannersAllDown = false;
      m_pulsingBanner = null;
      for (int day = 0; day < 6; day++)
        InitialiseDaySection(day, dayIndex);
      // If today's reward is already awarded, only Confirm is offered; otherwise only Claim is
      // shown.
      bool playerClaimed = dayIndex >= 0 && ClientRealmState.LoginDailyRewards[dayIndex].Awarded;
      Transform.FindIncludingInactive("Confirm").gameObject.SetActive(playerClaimed);
      Transform.FindIncludingInactive("Claim").gameObject.SetActive(!playerClaimed);

      var rewardTitleTransform = TransformHelpers.FindIncludingInactive(Transform, "RewardTitle");
      var titleTransform = TransformHelpers.FindIncludingInactive(rewardTitleTransform, "Title");
      titleTransform.GetComponent<UILabel>().text = dayIndex < 0 ? string.Empty : LanguageManager.GetLocalizedString(DayRewardTitles[dayIndex]);
      var textTransform = TransformHelpers.FindIncludingInactive(rewardTitleTransform, "Text");

      var topTextLabel = TransformHelpers.FindIncludingInactive(Transform, "TopText").GetComponent<UILabel>();
      topTextLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.DailyReward_Description_ComeBack);
      
      // For an unclaimed day the reward text gets the one-based day number, so dayIndex 3 formats
      // it with 4.
      textTransform.GetComponent<UILabel>().text = dayIndex < 0 ? string.Empty : playerClaimed ? LanguageManager.GetLocalizedString(LocalizedStringID.DailyReward_RewardClaimed) : string.Format(LanguageManager.GetLocalizedString(DayRewardTexts[dayIndex]), dayIndex + 1); 
      for (int dayPanelIndex = 0; dayPanelIndex < 6; dayPanelIndex++)
      {
        var daySection = TransformHelpers.FindIncludingInactive(Transform, "Day" + (dayPanelIndex + 1));
        // Clicking a day's container only shows a "come back" message for future days; see
        // OnRewardClicked.
        daySection.FindIncludingInactive("ResizeableContainer").GetComponent<UIButtonClick>().OnClicked = OnRewardClicked;
        var titleSection = daySection.FindIncludingInactive("TitleSection");
        var title = titleSection.FindIncludingInactive("Name");
        title.GetComponent<UILabel>().text = string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.DailyReward_Header_Day), dayPanelIndex + 1);
        var section3d = daySection.FindIncludingInactive("3DSection");
        m_initial3DSectionRotations.Add(section3d.localRotation.eulerAngles);
      }
      m_rotationTime = 0f;
      m_forceCloseSeconds = ForceCloseSeconds;
      // Small screens scale the whole panel by the display setting; other screens keep their
      // current scale.
      if (Client.IsSmallScreen)
      {
        Transform.localScale = Vector3.one * (Client.IsSmallScreen ? Client.DisplaySettings.SmallScreenSettings.DailyRewardPanelScale : 1);
      }
    }

    void OnRewardClicked(GameObject button)
    {
      // Reads the single digit after "Day" in the container's parent name, so "Day5" gives panel
      // index 4. A name with no digit there makes int.Parse throw.
      int panelIndex = int.Parse(button.transform.parent.name.Substring("Day".Length, 1)) - 1;
      var relativeDay = panelIndex - m_dayIndex;

      // Only unclaimed days after today get a message. With today at index 1, clicking index 2
      // (relativeDay 1) shows "return tomorrow", and clicking index 4 formats the multiple-days
      // message with 5.
      if (!ClientRealmState.LoginDailyRewards[panelIndex].Awarded && panelIndex > m_dayIndex)
      {
        string message = relativeDay == 1 ?
          LanguageManager.GetLocalizedString(LocalizedStringID.DailyReward_Message_ReturnTomorrow) :
          string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.DailyReward_Message_ReturnMultiple), panelIndex + 1);
        ClientRealmState.ShowMessage(message, false, 0, true);
      }
    }

    public override void PanelFrameStepUpdate(float deltaTime)
    {
      // NOTE: These hacks are to fix keeping the banner glow correct, as UI prefers to put things out of bounds for some reason!
      for (int panelIndex = 0; panelIndex < 6; panelIndex++)
      {
        var daySection = TransformHelpers.FindIncludingInactive(Transform, "Day" + (panelIndex + 1));
        var awardedPanel = daySection.FindIncludingInactive("Awarded").GetComponent<UIPanel>();
        awardedPanel.alpha = 0;
        awardedPanel.alpha = 1;
      }
      // Starts true, so with no claimed days the list is empty and the reward animation runs from
      // the first frame.
      bool bannersAllDown = true;
      for (int index = 0; index < m_bannerAnims.Count; index++)
      {
        if (!m_bannerAnims[index].Update(deltaTime))
          bannersAllDown = false;
      }
      // Reward animation time only advances once the banner slides have all completed.
      if (bannersAllDown && m_rewardAnim != null)
        m_rewardAnim.Update(deltaTime);

      UpdateBannerPulse(bannersAllDown, deltaTime);

      // Uses the frame delta, so the 600 seconds count only while this update runs.
      m_forceCloseSeconds -= deltaTime;
      if (m_forceCloseSeconds <= 0)
      {
        OnClaimConfirmClicked(null);
      }
      RotateModels(deltaTime);
    }
    /// <summary>
    /// Makes today's banner glow in repeating pulses once all banners are down, ramping the pulse
    /// strength with m_bannerPulseFadeTime.
    /// </summary>
    void UpdateBannerPulse(bool bannersAllDown, float deltaTime)
    {
      // On the transition frame the fade timer restarts at BannerPulseFadeTime (2 s) and counts
      // down to 0.
      if (bannersAllDown && !m_previousBannersAllDown)
      {
        m_bannerPulseFadeTime = BannerPulseFadeTime;
      }
      m_previousBannersAllDown = bannersAllDown;
      if (!bannersAllDown)
        return;
      if (m_pulsingBanner != null)
      {
        // As the timer falls from 2 to 0, the argument runs from -π/2 to π/2. bannerFade is
        // therefore -1 at 2 s, 0 at 1 s and 1 once the timer reaches 0, and stays there.
        float bannerFade = Mathf.Sin(Mathf.PI * 0.5f * (1 - m_bannerPulseFadeTime));
        var s = m_pulsingBanner.GetComponent<UISprite>();
        // Real time modulo BannerPulseTime gives a 0..π half sine each second. Scaled by the fade
        // and the 0.5 strength, overbright peaks at 0.5 after the fade completes.
        s.overbright = Mathf.Sin(Mathf.PI * (Time.realtimeSinceStartup % BannerPulseTime) / BannerPulseTime) * bannerFade * BannerPulseStrength;
        m_bannerPulseFadeTime = Mathf.Max(0, m_bannerPulseFadeTime - deltaTime);
      }
    }

    /// <summary>
    /// Every model is reset to its stored rotation each frame, and only today's model gets an extra
    /// yaw.
    /// </summary>
    void RotateModels(float deltaTime)
    {
      for (int panelIndex = 0; panelIndex < 6; panelIndex++)
      {
        var daySection = TransformHelpers.FindIncludingInactive(Transform, "Day" + (panelIndex + 1));
        var section3d = daySection.FindIncludingInactive("3DSection");
        var rotation = Quaternion.Euler(m_initial3DSectionRotations[panelIndex]);
        // Sin(m_rotationTime) swings the yaw back and forth between ± Rad2Deg × RotationVel
        // degrees.
        if (panelIndex == m_dayIndex)
          rotation *= Quaternion.Euler(new Vector3(0, Mathf.Sin(m_rotationTime) * Mathf.Rad2Deg * ClientRealm.CelebrationSettings.RotationVel, 0));
        section3d.localRotation = rotation;
      }
      m_rotationTime += deltaTime * ClientRealm.CelebrationSettings.RotationVel;
    }

    /// <summary>
    /// Hides the panel in every case; a real button click (non-null) also removes the pickup on the
    /// castle cell given to Setup.
    /// </summary>
    void OnClaimConfirmClicked(GameObject button)
    {
      GamePanelManager.HideCurrentPanel(false);
      if (button != null)
      {
        ClientRealmState.ClientGridCellPickups.RemovePickup(m_castleCell as ClientGridCell); 
      }
    }

    /// <summary>
    /// dayIndex selects the section to build and dayReward is today's index, so a section is
    /// "today" only when the two match.
    /// </summary>
    void InitialiseDaySection(int dayIndex, int dayReward = -1)
    {
      var daySectionTransform = TransformHelpers.FindIncludingInactive(Transform, "Day" + (dayIndex + 1));
      var awardedPanel = daySectionTransform.FindIncludingInactive("Awarded").GetComponent<UIPanel>();
      awardedPanel.gameObject.SetActive(true);
      
      // Days with no entry in LoginDailyRewards have their section hidden and are not animated.
      DailyRewards dailyReward = ClientRealmState.LoginDailyRewards.Count > dayIndex ? ClientRealmState.LoginDailyRewards[dayIndex] : null;
      if (dailyReward == null || daySectionTransform == null)
      {
        if (daySectionTransform != null)
          daySectionTransform.gameObject.SetActive(false);
        return;
      }
      daySectionTransform.gameObject.SetActive(true);
      bool isTodaysReward = dayReward == dayIndex;

      if (isTodaysReward)
        m_pulsingBanner = TransformHelpers.FindIncludingInactive(daySectionTransform, "Banner");

      #region Overlay
      var overlayPanel = TransformHelpers.FindIncludingInactive(daySectionTransform, "OverlayPanel");
      overlayPanel.gameObject.SetActive(!dailyReward.Awarded);
      var section3d = TransformHelpers.FindIncludingInactive(daySectionTransform, "3DSection");
      var renderers = section3d.GetComponentsInChildren<MeshRenderer>();
      foreach (MeshRenderer renderer in renderers)
      {
        if (renderer.material.HasProperty("_Ambient"))
          renderer.material.SetColor("_Ambient", Color.white * (dailyReward.Awarded ? 0.5f : 0.0f));
      }
      #endregion
      #region BottomBanner
      var bottomBanner = TransformHelpers.FindIncludingInactive(daySectionTransform, "Bottombanner");
      bottomBanner.gameObject.SetActive(isTodaysReward && !dailyReward.Awarded);
      TransformHelpers.FindIncludingInactive(bottomBanner, "Name").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.DailyReward_TodaysReward);
      #endregion
      #region CheckBanner
      var checkBanner = TransformHelpers.FindIncludingInactive(awardedPanel.transform, "Claimed");
      checkBanner.gameObject.SetActive(dailyReward.Awarded);
      checkBanner.GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.DailyReward_Claimed);
      #endregion
      #region Banner
      var bannerTransform = TransformHelpers.FindIncludingInactive(daySectionTransform, "Banner");
      Vector3 bannerP = bannerTransform.localPosition;
      // Every banner starts raised with no overbright, so claimed days can animate it down from
      // the same place.
      bannerP.y = BannerUpPos;
      bannerTransform.localPosition = bannerP;
      bannerTransform.GetComponent<UISprite>().overbright = 0;
      var glowTransform = TransformHelpers.FindIncludingInactive(daySectionTransform, "RE_celebration_glow");
      glowTransform.gameObject.SetActive(isTodaysReward && !dailyReward.Awarded);
      // Claimed days get a banner slide staggered by BannerDelay: day 0 starts after 0.5 s, day 1
      // after 0.75 s and so on. Today's unclaimed day instead gets the reward animation.
      if (dailyReward.Awarded)
        m_bannerAnims.Add(new BannerAnim(daySectionTransform, BannerDelay * (dayIndex + 2)));
      else if (isTodaysReward)
      {
          m_rewardAnim = new RewardAnim(daySectionTransform);
      }
      #endregion
      #region Rewards
      var rewardPanel = TransformHelpers.FindIncludingInactive(daySectionTransform, "Rewards");
      rewardPanel.GetComponent<UIWidget>().alpha = 1;
      rewardPanel.gameObject.SetActive(true); 
      // Child slots are filled in order from the day's items; slots beyond the item count are
      // hidden.
      for (int index = 0; index < rewardPanel.childCount; index++)
      {
        var child = rewardPanel.GetChild(index);

        DailyReward reward = dailyReward.Items.Count > index ? dailyReward.Items[index] : null;
        child.gameObject.SetActive(reward != null);        
        if (reward != null)
        {
          var icon = child.FindIncludingInactive("Icon").GetComponent<UISprite>();
          icon.spriteName = IconTypeInfo.GetIconSpriteName(reward.Resource);
          var quantity = child.FindIncludingInactive("Value").GetComponent<UILabel>();
          quantity.text = reward.Amount.ToString();

          // A single reward is centred by switching both the container's pivot and the item's
          // pivot to Center.
          if (dailyReward.Items.Count == 1)
          {
            rewardPanel.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Center;
            child.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Center;
          }
        }
      }
      #endregion
    }

    /// <summary>
    /// Waits Delay seconds, then lowers a day's banner over BannerTime while fading out that day's
    /// rewards.
    /// </summary>
    class BannerAnim
    {
      readonly Transform m_rewards;
      public BannerAnim(Transform daySection, float delay) { Banner = daySection.FindIncludingInactive("Banner"); Delay = delay; Time = BannerTime; m_rewards = daySection.FindIncludingInactive("Rewards"); }

      public float Delay { get; set; }
      public float Time { get; set; }
      public Transform Banner { get; set; }

      /// <returns>True if the animation has complete.</returns>
      public bool Update(float deltaTime)
      {
        // On the frame the delay runs out, deltaTime is reduced by the overshoot before the slide
        // starts. Delay 0.1 with deltaTime 0.25 leaves Delay at -0.15, so the slide uses 0.1 this
        // frame.
        if (Delay > 0)
        {
          Delay -= deltaTime;
          if (Delay >= 0)
            return false;
          deltaTime -= -Delay;
          Delay = 0;
        }
        Time = Mathf.Max(0, Time - deltaTime);
        float lerpValue = 1 - (Time / BannerTime);
        Vector3 p = Banner.localPosition;
        // Sine easing moves fast at the start and slows into BannerDownPos; at half time (lerp
        // 0.5) the ease is about 0.71 of the way.
        p.y = Mathf.Lerp(BannerUpPos, BannerDownPos, Mathf.Sin(Mathf.PI * 0.5f * lerpValue));
        Banner.localPosition = p;
        // The banner's parent panel is marked dirty so the moved sprite is redrawn.
        var panel = Banner.parent.GetComponent<UIPanel>();
        panel.SetDirty();
        // Rewards fade in step with the slide, fully hidden when the banner is down.
        m_rewards.GetComponent<UIWidget>().alpha = 1 - lerpValue;
        return lerpValue >= 1;
      }
    }
    /// <summary>
    /// Plays today's reward reveal in three timed stages: a delay, the lock breaking, then a
    /// delayed rise and fall of the models' ambient light.
    /// </summary>
    class RewardAnim
    {
      float m_lockTime;
      float m_overBigTime;
      float m_overBigDelay;
      float m_rewardGlowTime;
      float m_delay;
      readonly Transform m_lock;
      readonly Transform m_overlay;
      readonly Transform m_rewards;
      readonly Transform m_3DSection;
      readonly Dictionary<Transform, Vector3> m_renderParentScales;
      public RewardAnim(Transform daySection)
      {
        m_renderParentScales = new Dictionary<Transform, Vector3>();
        m_delay = RewardOpenDelay;
        m_lockTime = LockTime;
        m_rewardGlowTime = RewardGlowTime;
        m_overBigDelay = OverBigDelay;
        m_lock = daySection.FindIncludingInactive("Lock");
        m_overlay = daySection.FindIncludingInactive("OverlayPanel");
        m_rewards = daySection.FindIncludingInactive("Rewards");
        m_3DSection = daySection.FindIncludingInactive("3DSection");
        var renderers = new List<MeshRenderer>(m_3DSection.GetComponentsInChildren<MeshRenderer>());
        foreach (MeshRenderer r in renderers)
        {
          // Records each distinct parent of a mesh renderer once; the Update loops walk these
          // parents' renderers.
          if (!m_renderParentScales.ContainsKey(r.transform.parent))
            m_renderParentScales.Add(r.transform.parent, r.transform.parent.localScale);
        }
      }

      public void Update(float deltaTime)
      {
        // The opening delay consumes whole frames without carrying any leftover time into the lock
        // stage.
        if (m_delay > 0)
        {
          m_delay -= deltaTime;
          return;
        }
        if (m_lockTime > 0)
        {
          m_lockTime = Mathf.Max(0, m_lockTime - deltaTime);
          // The lock stage eases t from 0 to 1 over LockTime, scaling the lock from 1 to 3 times
          // its size.
          float t = Mathf.Sin(Mathf.PI * 0.5f * (1 - (m_lockTime / LockTime)));
          m_lock.localScale = Vector3.one * Mathf.Lerp(1, LockScale, t);
          Color c = Color.white;
          // Alpha falls as 1 - t², so at t 0.5 the lock and overlay are still 0.75 opaque.
          c.a = 1 - (t * t);
          m_overlay.GetComponent<UIPanel>().alpha = c.a;
          m_lock.GetComponent<UISprite>().color = c;
          // Peaks at 1 halfway through the lock stage and returns to 0 at its end. It drives both
          // the reward sprites' overbright and the models' ambient, which moves between the low
          // and high colours.
          float overbright = Mathf.Sin(Mathf.PI * (1 - (m_lockTime / LockTime)));
          var sprites = m_rewards.GetComponentsInChildren<UISprite>();
          foreach (var sprite in sprites)
          {
            sprite.overbright = overbright;
          }
          foreach (var s in m_renderParentScales)
          {
            var renderers = s.Key.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer renderer in renderers)
            {
              if (renderer.material.HasProperty("_Ambient"))
                renderer.material.SetColor("_Ambient", Color.Lerp(OverBigAmbientLow, OverBigAmbientHigh, overbright));
            }
          }
          return;
        }
        // After the lock breaks, m_overBigDelay holds back the ambient glow for 0.5 s, then arms
        // the 2 s glow timer.
        m_rewardGlowTime = Mathf.Max(0, m_rewardGlowTime - deltaTime);
        float glowLerp = 1 - (m_rewardGlowTime / RewardGlowTime);
        if (m_overBigDelay > 0)
        {
          m_overBigDelay = m_overBigDelay - deltaTime;
          if (m_overBigDelay < 0)
          {
            deltaTime -= -m_overBigDelay;
            m_overBigDelay = 0;
            m_overBigTime = OverBigTime;
          }
        }
        // The glow uses sin(π × progress), so ambient rises from low to full white at 1 s and
        // settles back to low at 2 s.
        if (m_overBigDelay <= 0)
        {
          m_overBigTime = Mathf.Max(0, m_overBigTime - deltaTime);
          glowLerp = 1 - (m_overBigTime / OverBigTime);
          foreach (var s in m_renderParentScales)
          {
            var renderers = s.Key.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer renderer in renderers)
            {
              if (renderer.material.HasProperty("_Ambient"))
                renderer.material.SetColor("_Ambient", Color.Lerp(OverBigAmbientLow, OverBigAmbientHigh, Mathf.Sin(Mathf.PI * glowLerp)));
            }
          }
        }
      }
    }

  }
}
