/*
 * Shows the realm's heroes in a panel that switches between four sections held in an array indexed
 * by HeroesSectionType. Show asks the realm state to update heroes and starts on the updating
 * section, which spins an icon each frame until hero details are available and then switches to
 * the leaders section. The leaders section builds one display per hero type with rendered portrait
 * and crest textures, and each display's details button opens a leaderboard section whose Back
 * button returns to the leaders. Hide tells every section the panel closed, so textures and list
 * rows are freed and rebuilt on the next Show.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class HeroesPanel : GamePanel
    {
        /// <summary>
        /// Values index m_sections and pick the title in ShowSection; Count must stay last because
        /// it sizes that array.
        /// </summary>
        private enum HeroesSectionType
        {
            Updating,
            Leaders,
            SaintProtector,
            GreatestDuelist,
            Count
        }

        /// <summary>
        /// Starts at the default value Updating, so the first ShowSection call hides the updating
        /// section, which the constructor has already hidden.
        /// </summary>
        private HeroesSectionType m_currentSection;

        private readonly Transform m_exitButton;
        /// <summary>
        /// One slot per section type; the constructor fills every slot, which the loops and
        /// indexing over this array rely on since they call into each element.
        /// </summary>
        private readonly HeroesPanelSection[] m_sections = new HeroesPanelSection[(int)HeroesSectionType.Count];

        public HeroesPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.HeroesPanel, null)
        {
            m_exitButton = Transform.FindIncludingInactive("Exit");
            m_exitButton.GetComponent<UIButtonClick>().OnClicked = OnExitClicked;

            var timeLeftTitle = Transform.FindIncludingInactive("TimeLeft").FindIncludingInactive("Title");
            timeLeftTitle.GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Heroes_Header_TimeRemaining);

            m_sections[(int)HeroesSectionType.Updating] = new UpdatingSection(this);
            m_sections[(int)HeroesSectionType.Leaders] = new MainSection(this);
            m_sections[(int)HeroesSectionType.SaintProtector] = new SaintProtectorSection(this);
            m_sections[(int)HeroesSectionType.GreatestDuelist] = new GreatestDuelistSection(this);
            foreach (var section in m_sections)
                section.Hide();
        }

        /// <summary>
        /// The state check means hiding an already hidden panel does not call OnHeroesPanelClosed
        /// again, so textures and list rows are released once per close.
        /// </summary>
        public override void Hide(bool fade = false)
        {
            if (m_state != StateType.Hidden)
            {
                base.Hide(fade);

                foreach(var section in m_sections)
                    section.OnHeroesPanelClosed();
            }
        }

        public override void Show(bool fade = false)
        {
            base.Show(fade);

            // Requests fresh hero data; the updating section polls HeroesDetailsAvailable each
            // frame to learn when it has arrived.
            ClientRealmState.UpdateHeroes(0);

            // Every opening starts on the updating section even when details were loaded before;
            // in that case its next Update moves straight on to the leaders.
            ShowSection (HeroesSectionType.Updating);
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            // Only the current section is updated, which is what drives the updating section's
            // spinner and switch and the detail sections' grid repositioning.
            m_sections[(int) m_currentSection].Update();
        }

        private void ShowSection(HeroesSectionType section)
        {
            // Hides the previous section before the new one is shown, so only the newly selected
            // section is left visible.
            m_sections[(int)m_currentSection].Hide();
            m_currentSection = section;
            m_sections[(int)m_currentSection].Show();

            // Stays None for any value not handled below, such as Count.
            var titleID = LocalizedStringID.None;
            switch (section)
            {
                case HeroesSectionType.Updating:
                    titleID = LocalizedStringID.Updating_Realm;
                    break;

                case HeroesSectionType.Leaders:
                    titleID = LocalizedStringID.Heroes_Title;
                    break;

                case HeroesSectionType.SaintProtector:
                    titleID = LocalizedStringID.SaintProtector_Title;
                    break;

                case HeroesSectionType.GreatestDuelist:
                    titleID = LocalizedStringID.GreatestDuelist_Title;
                    break;
            }
            SetTitle(titleID);

            // The exit button appears only on the leaders section; the detail sections leave
            // through their Back buttons and the updating section has no exit of its own.
            m_exitButton.gameObject.SetActive(section == HeroesSectionType.Leaders);
        }

        private void OnExitClicked(GameObject button)
        {
            HideCurrentPanel();
        }

        #region Heroes Sections

        /// <summary>
        /// Placeholder shown while hero data loads; it hands over to the leaders section by itself.
        /// </summary>
        private class UpdatingSection : HeroesPanelSection
        {
            private readonly Transform m_waitingIcon;

            public UpdatingSection(HeroesPanel heroesPanel)
                : base(heroesPanel, "UpdatingSection")
            {
                m_waitingIcon = Transform.FindIncludingInactive("WaitingIcon");
            }

            public override void Show()
            {
                NGUITools.SetActive(m_transform.gameObject, true);
            }

            public override void Hide()
            {
                NGUITools.SetActive(m_transform.gameObject, false);
            }

            public override void Update()
            {
                // Turns the icon once every 4 seconds of real time, unaffected by time scale: at 5
                // s, 5 % 4 = 1 and 1 / 4 * 360 = 90, so the z angle is 270, and the angle falls
                // toward 0 as each cycle runs.
                m_waitingIcon.transform.localRotation = new Quaternion {eulerAngles = new Vector3(0, 0, 360 - Time.realtimeSinceStartup % 4.0f / 4.0f * 360) };
                // Once details are available, ShowSection hides this section and shows the
                // leaders, so from the next frame MainSection is the one updated.
                if (HeroesPanel.ClientRealmState.HeroesDetailsAvailable)
                    HeroesPanel.ShowSection (HeroesSectionType.Leaders);
            }
        }

        /// <summary>
        /// Leaders view: one HeroDisplay per hero type plus the time left, with displays kept
        /// across section changes until the panel closes.
        /// </summary>
        private class MainSection : HeroesPanelSection
        {
            /// <summary>
            /// Fills one hero's card, found as a child named after its HeroType, from the
            /// category's top hero, and owns that card's two rendered textures until Destroy.
            /// </summary>
            private class HeroDisplay
            {
                private DynamicTexture m_portraitTexture;
                private DynamicTexture m_crestTexture;

                private readonly Transform m_transform;
                private readonly HeroesPanelSection m_panelSection;
                private readonly HeroCategoryDetails m_heroCategoryDetails;
                private readonly DynamicTextureManager m_textureManager;

                public HeroDisplay(HeroesPanelSection panelSection, HeroType heroType, DynamicTextureManager textureManager)
                {
                    m_panelSection = panelSection;
                    m_transform = panelSection.Transform.FindIncludingInactive(heroType.ToString());
                    m_heroCategoryDetails = panelSection.GetHeroCategoryDetails(heroType);
                    m_textureManager = textureManager;

                    var lang = panelSection.LanguageManager;
                    var isSaintProtector = heroType == HeroType.SaintProtector;
                    var topHero = m_heroCategoryDetails.TopHeroDetails;

                    // Name is being drawn using fonts that can't handle lowercase characters.  
                    // so ensure that the name we render is in uppercase.
                    PlayerName = topHero.Name.ToUpper();

                    // Setup Titles text.
                    m_transform.FindIncludingInactive("TitleName").GetComponent<UILabel>().text = lang.GetLocalizedString(isSaintProtector ? LocalizedStringID.Heroes_Header_SaintProtector : LocalizedStringID.Heroes_Header_GreatestDuelist);

                    // Setup Description text in details area
                    var detailsTransform = m_transform.FindIncludingInactive("Details");
                    detailsTransform.FindIncludingInactive("Name").GetComponent<UILabel>().text = PlayerName;
                    detailsTransform.FindIncludingInactive("ActionDesc").GetComponent<UILabel>().text = lang.GetLocalizedString("Heroes_Header_" + heroType);
                    // Saint protectors show pledges made from ActionCount; any other type shows
                    // duels won, formatted with ActionCount and PvPRank.
                    var score = isSaintProtector
                        ? string.Format(lang.GetLocalizedString(LocalizedStringID.Heroes_Header_PledgesMade), topHero.ActionCount)
                        : string.Format(lang.GetLocalizedString(LocalizedStringID.Heroes_Header_DuelsWon), topHero.ActionCount, topHero.PvPRank);

                    detailsTransform.FindIncludingInactive("ActionDesc").GetComponent<UILabel>().text = score;

                    var detailsButton = m_transform.FindIncludingInactive("DetailsButton");
                    detailsButton.FindIncludingInactive("Label").GetComponent<UILabel>().text = lang.GetLocalizedString(LocalizedStringID.Heroes_Action_Details);

                    detailsButton.GetComponent<UIButtonClick>().OnClicked = OnDetailsClicked;

                    // The texture manager receives the creation callbacks; each callback sizes a
                    // render texture to its UITexture, assigns it as mainTexture and renders into
                    // it.
                    m_crestTexture = m_textureManager.CreateTexture (CreateCrestImage);
                    m_portraitTexture = m_textureManager.CreateTexture (CreatePortraitImage);
                }

                public string PlayerName {get; private set;}

                /// <summary>
                /// Detaches each texture from its UITexture before handing it back to the manager,
                /// so the widget is not left pointing at a destroyed texture; fields are nulled so
                /// a second call does nothing.
                /// </summary>
                public void Destroy()
                {
                    if (m_portraitTexture != null)
                    {
                        var uiTexture = m_transform.FindIncludingInactive("PortraitImage").GetComponent<UITexture>();
                        uiTexture.mainTexture = null;
                        m_textureManager.DestroyTexture(m_portraitTexture);
                        m_portraitTexture = null;
                    }

                    if (m_crestTexture != null)
                    {
                        var uiTexture = m_transform.FindIncludingInactive("CrestImage").GetComponent<UITexture>();
                        uiTexture.mainTexture = null;
                        m_textureManager.DestroyTexture(m_crestTexture);
                        m_crestTexture = null;
                    }
                }

                private void OnDetailsClicked(GameObject button)
                {
                    // Any hero type other than SaintProtector opens the greatest duelist
                    // leaderboard.
                    var sectionType = m_heroCategoryDetails.HeroType == HeroType.SaintProtector ? HeroesSectionType.SaintProtector : HeroesSectionType.GreatestDuelist;
                    m_panelSection.HeroesPanel.ShowSection(sectionType);
                }

                private RenderTexture CreatePortraitImage()
                {
                    var texture = m_transform.FindIncludingInactive("PortraitImage").GetComponent<UITexture>();
                    // Sized from the widget's width and height so the rendered image fits the area
                    // it is shown in.
                    var image = PortraitGenerator.CreateRenderTexture(texture.width, texture.height, false);
                    texture.mainTexture = image;

                    var portraitAttributes = m_heroCategoryDetails.TopHeroDetails.PortraitAttributes;
                    PortraitGenerator.RenderPortrait(portraitAttributes, image);

                    return image;
                }

                private RenderTexture CreateCrestImage()
                {
                    var texture = m_transform.FindIncludingInactive("CrestImage").GetComponent<UITexture>();
                    var image = CrestGenerator.CreateRenderTexture(texture.width, texture.height, false);
                    texture.mainTexture = image;

                    var crestAttributes = m_heroCategoryDetails.TopHeroDetails.CrestAttributes;
                    CrestGenerator.RenderCrest(CrestPreviewType.RoundShield, crestAttributes, image, true);
                    return image;
                }
            }

            private readonly UILabel m_timeLabel;
            /// <summary>
            /// Slot i holds the display for (HeroType)i, so the first two HeroType values decide
            /// which heroes appear.
            /// </summary>
            private readonly HeroDisplay[] m_heroDisplays = new HeroDisplay[2];

            public MainSection(HeroesPanel heroesPanel)
                : base(heroesPanel, "MainSection")
            {
                m_timeLabel = Transform.FindIncludingInactive("Time").GetComponent<UILabel>();
            }

            /// <summary>
            /// Frees both displays' textures and empties the slots, so the next Show builds them
            /// again from the data fetched on reopening.
            /// </summary>
            public override void OnHeroesPanelClosed()
            {
                for (int i = 0; i < m_heroDisplays.Length; i++)
                {
                    if (m_heroDisplays[i] != null)
                    {
                        m_heroDisplays[i].Destroy();
                        m_heroDisplays[i] = null;
                    }
                }
            }

            public override void Show ()
            {
                NGUITools.SetActive(m_transform.gameObject, true);

                // Only empty slots get a new display, so returning from a detail section reuses
                // the existing cards and textures.
                for (int i = 0; i < m_heroDisplays.Length; i++)
                {
                    if (m_heroDisplays[i] != null)
                        continue;

                    m_heroDisplays[i] = new HeroDisplay(this, (HeroType)i, HeroesPanel.m_clientRealm.DynamicTextureManager);
                }

                ShowRemainingTime();
            }

            public override void Hide ()
            {
                NGUITools.SetActive(m_transform.gameObject, false);
            }

            private void ShowRemainingTime()
            {
                var hoursLeft = HeroesPanel.ClientRealmState.GetRemainingHoursInDecade();
                var daysLeft = HeroesPanel.ClientRealmState.GetRemainingHoursInDecade() /24;
                // With an integral hour count, 50 hours gives daysLeft 2 and 50 % 24 = 2 hours in
                // the days format; 20 hours gives daysLeft 0 and falls back to the hours-only
                // format showing 20.
                m_timeLabel.text = daysLeft > 0 
                    ? string.Format (LanguageManager.GetLocalizedString (LocalizedStringID.Heroes_TimeRemaining_With_Days), daysLeft, hoursLeft % 24) 
                    : string.Format (LanguageManager.GetLocalizedString (LocalizedStringID.Heroes_TimeRemaining_Only_Hours), hoursLeft);
                Transform.FindIncludingInactive("TimeLeft").gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Leaderboard of pledges made, one row per saint protector hero, plus the player's own and
        /// record pledge counts.
        /// </summary>
        private class SaintProtectorSection : HeroesPanelDetailsSection
        {
            public SaintProtectorSection(HeroesPanel heroesPanel)
                : base(heroesPanel, "SaintProtectorSection")
            {
                Transform.FindIncludingInactive("YourPledgesTitle").GetComponent<UILabel>().text = HeroesPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Leaderboard_Header_YourPledges);

                Transform.FindIncludingInactive("MostPledgesTitle").GetComponent<UILabel>().text = HeroesPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Leaderboard_Header_MostPledges);

                Transform.FindIncludingInactive("Header1").GetComponent<UILabel>().text = HeroesPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Leaderboard_Header_Position);
                Transform.FindIncludingInactive("Header2").GetComponent<UILabel>().text = HeroesPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Leaderboard_Header_LordName);
                Transform.FindIncludingInactive("Header3").GetComponent<UILabel>().text = HeroesPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Leaderboard_Header_Pledges);
                Transform.FindIncludingInactive("Header4").GetComponent<UILabel>().text = HeroesPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Leaderboard_Header_Prize);
                Transform.FindIncludingInactive("InfoText").GetComponent<UILabel>().text = HeroesPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Leaderboard_Description_Prize);


                var backButton = m_transform.FindIncludingInactive("Back");
                backButton.GetComponent<UIButtonClick>().OnClicked = OnBackClicked;
            }

            public override void Show()
            {
                // Rows are built only while the list is empty; the inherited OnHeroesPanelClosed
                // clears it, so the list is rebuilt once per opening. This Show does not call the
                // base Show, so the grid is repositioned by the base Update because CreateListItem
                // marks the list dirty.
                if (m_listItems.Count == 0)
                {
                    var heroCategory = GetHeroCategoryDetails(HeroType.SaintProtector);
                    for (int i = 0; i < heroCategory.HeroesDetails.Count; ++i)
                    {
                        var listItem = CreateListItem();
                        InitialiseListItem(listItem, i, heroCategory.HeroesDetails[i]);
                    }
                }

                // initialise additional labels
                Transform.FindIncludingInactive("YourPledges").GetComponent<UILabel>().text = HeroesPanel.ClientRealmState.PledgeCount.ToString();
                // These counts are rewritten on every Show, unlike the rows.
                Transform.FindIncludingInactive("MostPledges").GetComponent<UILabel>().text = HeroesPanel.ClientRealmState.MostPledgesMadeEver.ToString();

                NGUITools.SetActive(m_transform.gameObject, true);
            }

            public override void Hide()
            {
                NGUITools.SetActive(m_transform.gameObject, false);
            }

            protected override void InitialiseListItem(GameObject item, int itemIndex, HeroDetails details)
            {
                // Position is one-based: row index 0 is shown as 1.
                item.transform.FindIncludingInactive("Pos").GetComponent<UILabel>().text = (itemIndex + 1).ToString();
                item.transform.FindIncludingInactive("Name").GetComponent<UILabel>().text = details.Name;
                item.transform.FindIncludingInactive("Pledges").GetComponent<UILabel>().text = details.ActionCount.ToString();
                // The prize is looked up by the zero-based index, so the first row gets the reward
                // for position 0.
                var goldReward = HeroesPanel.ClientRealmState.BattleSystemSettings.HOTDPositionGoldReward(itemIndex);
                item.transform.FindIncludingInactive("Prize").GetComponent<UILabel>().text = goldReward + " <Gold>";

                // The template was deactivated in the constructor, so rows cloned from it are
                // switched on here after their labels are filled.
                NGUITools.SetActive(item, true);
            }

            private void OnBackClicked(GameObject button)
            {
                HeroesPanel.ShowSection(HeroesSectionType.Leaders);
            }
        }

        /// <summary>
        /// Leaderboard of duels won and rank, one row per greatest duelist hero, plus the player's
        /// current and all-time best scores.
        /// </summary>
        private class GreatestDuelistSection : HeroesPanelDetailsSection
        {
            public GreatestDuelistSection(HeroesPanel heroesPanel)
                : base(heroesPanel, "GreatestDuelistSection")
            {
                Transform.FindIncludingInactive("CurrentTitle").GetComponent<UILabel>().text = HeroesPanel.LanguageManager.GetLocalizedString(LocalizedStringID.GreatestDuelist_Header_CurrentPerformance);

                Transform.FindIncludingInactive("BestTitle").GetComponent<UILabel>().text = HeroesPanel.LanguageManager.GetLocalizedString(LocalizedStringID.GreatestDuelist_Header_BestPerformance);

                Transform.FindIncludingInactive("Header1").GetComponent<UILabel>().text = HeroesPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Leaderboard_Header_Position);
                Transform.FindIncludingInactive("Header2").GetComponent<UILabel>().text = HeroesPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Leaderboard_Header_LordName);
                Transform.FindIncludingInactive("Header3").GetComponent<UILabel>().text = HeroesPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Leaderboard_Header_Rank);
                Transform.FindIncludingInactive("Header4").GetComponent<UILabel>().text = HeroesPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Leaderboard_Header_Won);
                Transform.FindIncludingInactive("Header5").GetComponent<UILabel>().text = HeroesPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Leaderboard_Header_Prize);
                Transform.FindIncludingInactive("InfoText").GetComponent<UILabel>().text = HeroesPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Leaderboard_Description_Prize);

                var backButton = m_transform.FindIncludingInactive("Back");
                backButton.GetComponent<UIButtonClick>().OnClicked = OnBackClicked;
            }

            /// <summary>
            /// Destroys every row and empties the list so the next Show rebuilds it.
            /// </summary>
            public override void OnHeroesPanelClosed()
            {
                foreach (var item in m_listItems)
                {
                    GameObject.Destroy(item);
                }
                m_listItems.Clear();
            }

            public override void Show()
            {
                if (m_listItems.Count == 0)
                {
                    var heroCategory = GetHeroCategoryDetails(HeroType.GreatestDuelist);
                    for (int i = 0; i < heroCategory.HeroesDetails.Count; ++i)
                    {
                        var listItem = CreateListItem();
                        InitialiseListItem(listItem, i, heroCategory.HeroesDetails[i]);
                    }

                    // The best-score labels are filled only when the rows are rebuilt, so they
                    // refresh once per opening of the panel rather than on every Show.
                    Transform.FindIncludingInactive("CurrentBest").GetComponent<UILabel>().text = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Heroes_Header_DuelsWon), HeroesPanel.ClientRealmState.BattleStatsTracker.CurrentBestHeroesScore, HeroesPanel.ClientRealmState.BattleStatsTracker.CurrentBestHeroesRank);
                    Transform.FindIncludingInactive("AllTimeBest").GetComponent<UILabel>().text = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Heroes_Header_DuelsWon), HeroesPanel.ClientRealmState.BattleStatsTracker.AllTimeBestHeroesScore, HeroesPanel.ClientRealmState.BattleStatsTracker.AllTimeBestHeroesRank);
                }

                NGUITools.SetActive(m_transform.gameObject, true);
            }

            public override void Hide()
            {
                NGUITools.SetActive(m_transform.gameObject, false);
            }

            protected override void InitialiseListItem(GameObject item, int itemIndex, HeroDetails details)
            {
                item.transform.FindIncludingInactive("Pos").GetComponent<UILabel>().text = (itemIndex + 1).ToString();
                item.transform.FindIncludingInactive("Name").GetComponent<UILabel>().text = details.Name;
                item.transform.FindIncludingInactive("Won").GetComponent<UILabel>().text = details.ActionCount.ToString();
                item.transform.FindIncludingInactive("Rank").GetComponent<UILabel>().text = details.PvPRank.ToString();
                var goldReward = HeroesPanel.ClientRealmState.BattleSystemSettings.HOTDPositionGoldReward(itemIndex);
                item.transform.FindIncludingInactive("Prize").GetComponent<UILabel>().text = goldReward + " <Gold>";

                NGUITools.SetActive(item, true);
            }

            private void OnBackClicked(GameObject button)
            {
                HeroesPanel.ShowSection(HeroesSectionType.Leaders);
            }
        }

        /// <summary>
        /// Base for the panel's sections: binds each to the child transform named by sectionName
        /// and gives access to the owning panel, its language manager and hero data.
        /// </summary>
        protected abstract class HeroesPanelSection
        {
            protected readonly Transform m_transform;

            protected HeroesPanelSection(HeroesPanel heroesPanel, string sectionName)
            {
                HeroesPanel = heroesPanel;
                m_transform = heroesPanel.Transform.FindIncludingInactive(sectionName);
            }
            public abstract void Show();
            public abstract void Hide();
            /// <summary>
            /// Called from HeroesPanel.Hide on every section; the default does nothing.
            /// </summary>
            public virtual void OnHeroesPanelClosed() {}

            public Transform Transform
            {
                get { return m_transform; }
            }

            public HeroesPanel HeroesPanel {get;private set;}

            public HeroCategoryDetails GetHeroCategoryDetails(HeroType heroType)
            {
                return HeroesPanel.ClientRealmState.GetHeroCategoryDetails(heroType);
            }

            public LanguageManager LanguageManager { get { return HeroesPanel.LanguageManager; } }
            /// <summary>
            /// Called each frame only while this section is current.
            /// </summary>
            public virtual void Update() { }
        }

        /// <summary>
        /// Section that lists heroes as rows cloned from an Item template into a Grid,
        /// repositioning the grid after rows are added.
        /// </summary>
        protected abstract class HeroesPanelDetailsSection : HeroesPanelSection
        {
            protected readonly List<GameObject> m_listItems = new List<GameObject>();

            /// <summary>
            /// Set when a row is added and cleared after the next Update repositions the grid, so
            /// several rows added in one frame cost one reposition.
            /// </summary>
            private bool m_listDirty;

            private readonly UIGridExtended m_itemGrid;
            private readonly GameObject m_listItemTemplate;

            protected HeroesPanelDetailsSection(HeroesPanel heroesPanel, string sectionName)
                : base(heroesPanel, sectionName)
            {
                m_itemGrid = m_transform.FindIncludingInactive("Grid").GetComponent<UIGridExtended>();
                m_listItemTemplate = m_transform.FindIncludingInactive("Item").gameObject;
                // The template stays hidden so it never shows as a row of its own; clones are
                // switched on in InitialiseListItem.
                NGUITools.SetActive(m_listItemTemplate.gameObject, false);
            }

            public override void Show()
            {
                // Both concrete sections override Show without calling this, so for them
                // repositioning comes only from Update.
                m_itemGrid.Reposition();
            }

            public override void Update()
            {
                if (m_listDirty)
                {
                    m_itemGrid.Reposition();
                    m_listDirty = false;
                }
            }

            /// <summary>
            /// Destroys every cloned row; the template is not in m_listItems, so it survives for
            /// the next rebuild.
            /// </summary>
            public override void OnHeroesPanelClosed()
            {
                foreach (var item in m_listItems)
                {
                    GameObject.Destroy(item);
                }
                m_listItems.Clear();
            }

            protected GameObject CreateListItem()
            {
                // Instantiates the template as a child of the grid and tracks it so
                // OnHeroesPanelClosed can destroy it later.
                var newItem = NGUITools.AddChild(m_itemGrid.gameObject, m_listItemTemplate);
                m_listItems.Add(newItem);

                m_listDirty = true;

                return newItem;
            }

            /// <summary>
            /// Fills a cloned row from one hero's details; itemIndex is the zero-based position in
            /// the category's list.
            /// </summary>
            protected abstract void InitialiseListItem(GameObject item, int itemIndex, HeroDetails details);
        }
        #endregion
    }
}
