/*
 * Shows the end-of-decade result with the top player of each of the first two hero categories.
 * Each Show builds two HeroDisplay objects that fill that hero's labels and render its crest and
 * portrait into dynamic textures. Show then writes a summary line from both player names and
 * clears the DecadeEnded flag. Hide releases those textures, and Confirm sends the end-of-decade
 * accepted order before closing.
 */
using System;
namespace KingdomsClient
{
  using UnityEngine;
  using KingdomsRealm;

  public class DecadeEndPanel : GamePanel
  {
    /// <summary>
    /// Slot i holds the display for (HeroType)i, so the first two HeroType values are the ones
    /// shown.
    /// </summary>
    private readonly HeroDisplay[] m_heroDisplays = new HeroDisplay[2];

    public DecadeEndPanel(PanelManager panelManager) : base(panelManager, GamePanelType.DecadeEndPanel, null)
    {
      SetTitle(LocalizedStringID.KingdomArchiveEntry_Title);
      InitialiseButton("Confirm", OnConfirmClicked);
    }

    public override bool UserMustClose { get { return true; } }

    /// <summary>
    /// Textures are released only when the panel was not already hidden, so repeated Hide calls do
    /// nothing further.
    /// </summary>
    public override void Hide(bool fade = false)
    {
      if (m_state != StateType.Hidden)
      {
        base.Hide(fade);

        for (int i = 0; i < m_heroDisplays.Length; i++)
        {
          var heroDisplay = m_heroDisplays[i];
          if (heroDisplay != null)
          {
            heroDisplay.Destroy();
            m_heroDisplays[i] = null;
          }
        }
      }
    }

    /// <summary>
    /// Displays are created only for empty slots, so showing again without a Hide keeps the
    /// existing textures.
    /// </summary>
    public override void Show(bool fade = false)
    {
      base.Show(fade);

      for (int i = 0; i < m_heroDisplays.Length; i++)
      {
        if (m_heroDisplays[i] == null)
          m_heroDisplays[i] = new HeroDisplay(this, (HeroType)i, m_clientRealm.DynamicTextureManager);
      }
      ShowDecadeEndMessage();

      // Cleared after the panel is displayed, recording that this decade end has been shown.
      ClientRealmState.HeroesCategoriesDetails.DecadeEnded = false;
    }

    private void OnConfirmClicked(GameObject button)
    {
      ClientRealmState.IssueEndOfDecadeAcceptedOrder();
      HideCurrentPanel();
    }

    private void ShowDecadeEndMessage()
    {
      // PlayerName is upper-cased, so names that differ only in case count as the same player and
      // use the single-player wording.
      string startTense = (m_heroDisplays[0].PlayerName == m_heroDisplays[1].PlayerName) ? string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.KingdomArchiveEntry_Description_OnePlayer), m_heroDisplays[0].PlayerName) : string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.KingdomArchiveEntry_Description), m_heroDisplays[0].PlayerName, m_heroDisplays[1].PlayerName);
      var resultLabel = Transform.FindIncludingInactive("Result").GetComponent<UILabel>();
      resultLabel.text = startTense;
    }

    /// <summary>
    /// Fills one hero's section, named after its HeroType, and owns the crest and portrait textures
    /// it creates through the texture manager.
    /// </summary>
    private class HeroDisplay
    {
      private DynamicTexture m_portraitTexture;
      private DynamicTexture m_crestTexture;

      private readonly Transform m_transform;
      private readonly HeroCategoryDetails m_heroCategoryDetails;
      private readonly DynamicTextureManager m_textureManager;

      public HeroDisplay(GamePanel parentPanel, HeroType heroType, DynamicTextureManager textureManager)
      {
        // The panel child must be named exactly as the enum value, for example "SaintProtector".
        m_transform = parentPanel.Transform.FindIncludingInactive(heroType.ToString());
        m_heroCategoryDetails = parentPanel.ClientRealmState.GetHeroCategoryDetails(heroType);
        m_textureManager = textureManager;

        var languageManager = parentPanel.LanguageManager;

        bool isPledgeHero = heroType == HeroType.SaintProtector;
        var heroDetails = m_heroCategoryDetails.TopHeroDetails;

        var titleNameLabel = m_transform.FindIncludingInactive("TitleName").GetComponent<UILabel>();
        titleNameLabel.text = languageManager.GetLocalizedString(isPledgeHero ? LocalizedStringID.Heroes_Title_PlayerNameSaint : LocalizedStringID.Heroes_Title_PlayerNameChallenger);

        var details = m_transform.FindIncludingInactive("Details");

        PlayerName = heroDetails.Name.ToUpper();
        var playerNameLabel = details.FindIncludingInactive("Name").GetComponent<UILabel>();
        playerNameLabel.text = PlayerName;

        var descLabel = details.FindIncludingInactive("ActionDesc").GetComponent<UILabel>();
        descLabel.text = languageManager.GetLocalizedString("Heroes_Header_" + heroType);

        // Saint Protector shows pledges made; any other hero shows duels won with the PvP rank.
        // This text replaces the header just written to the same ActionDesc label.
        var actionDesc = isPledgeHero ? string.Format(languageManager.GetLocalizedString(LocalizedStringID.Heroes_Header_PledgesMade), heroDetails.ActionCount) : string.Format(languageManager.GetLocalizedString(LocalizedStringID.Heroes_Header_DuelsWon), heroDetails.ActionCount, heroDetails.PvPRank);
        var actionLabel = details.FindIncludingInactive("ActionDesc").GetComponent<UILabel>();
        actionLabel.text = actionDesc;

        // The texture manager receives the render callbacks below, which create each texture and
        // attach it to its UITexture.
        m_crestTexture = m_textureManager.CreateTexture(CreateCrestImage);
        m_portraitTexture = m_textureManager.CreateTexture(CreatePortraitImage);
      }

      public string PlayerName { get; private set; }

      /// <summary>
      /// Detaches each texture from its UITexture before destroying it, and nulls the field so a
      /// second call skips it.
      /// </summary>
      public void Destroy()
      {
        if (m_portraitTexture != null)
        {
          var portraitTexture = m_transform.FindIncludingInactive("PortraitImage").GetComponent<UITexture>();
          portraitTexture.mainTexture = null;
          m_textureManager.DestroyTexture(m_portraitTexture);
          m_portraitTexture = null;
        }

        if (m_crestTexture != null)
        {
          var crest = m_transform.FindIncludingInactive("CrestImage").GetComponent<UITexture>();
          crest.mainTexture = null;
          m_textureManager.DestroyTexture(m_crestTexture);
          m_crestTexture = null;
        }
      }

      /// <summary>
      /// Sizes the render texture to the UITexture widget and renders the top hero's portrait
      /// attributes into it.
      /// </summary>
      private RenderTexture CreatePortraitImage()
      {
        var portraitTexture = m_transform.FindIncludingInactive("PortraitImage").GetComponent<UITexture>();
        RenderTexture newTexture = PortraitGenerator.CreateRenderTexture(portraitTexture.width, portraitTexture.height);
        portraitTexture.mainTexture = newTexture;

        int[] portraitAttributes = m_heroCategoryDetails.TopHeroDetails.PortraitAttributes;
        PortraitGenerator.RenderPortrait(portraitAttributes, newTexture);
        return newTexture;
      }

      private RenderTexture CreateCrestImage()
      {
        var crestTexture = m_transform.FindIncludingInactive("CrestImage").GetComponent<UITexture>();
        RenderTexture newTexture = CrestGenerator.CreateRenderTexture(crestTexture.width, crestTexture.height);
        crestTexture.mainTexture = newTexture;

        int[] crestAttributes = m_heroCategoryDetails.TopHeroDetails.CrestAttributes;
        CrestGenerator.RenderCrest(CrestPreviewType.RoundShield, crestAttributes, newTexture);
        return newTexture;
      }
    }
  }
}
