/*
 * Drives a two-tab container panel: one tab shows the current season's effects and the other is a
 * season-purchase panel. The constructor binds each "TabN" scene object to a tab type through a
 * name table and wires its icon clicks. TabPanels fetches each tab's panel from the panel manager
 * the first time it is asked for, then caches it. Clicking a tab changes m_currentTab and re-runs
 * Show, which shows the chosen panel and restarts a frame counter; PanelFrameStepUpdate uses that
 * counter to hide the previously visible tab panel two frames later. Hide resets the selection to
 * the first tab.
 */
using System;
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class SeasonsPanelGroup : GamePanel
    {
        /// <summary>
        /// Holds the scene objects of one tab: its background sprite and the icon sprite that acts
        /// as its button.
        /// </summary>
        private class TabButton
        {
            public SeasonsPanelGroupTabType Type { get; set; }

            public Transform Transform { get; set; }

            public UISprite BackgroundSprite { get; set; }

            public UISprite ButtonSprite { get; set; }

            /// <summary>
            /// Looked up from the icon sprite's GameObject on every read rather than stored.
            /// </summary>
            public UIButton Button
            {
                get { return ButtonSprite.GetComponent< UIButton >(); }
            }
        }

        /// <summary>
        /// Caches one lazily resolved panel per tab type, indexed by the enum's integer value.
        /// </summary>
        private class TabPanels
        {
            private readonly SeasonsPanelGroup m_panelGroup;
            /// <summary>
            /// The array size must cover every SeasonsPanelGroupTabType value below Count,
            /// because the enum value is used as the index.
            /// </summary>
            private readonly GamePanel[]       m_panels = new GamePanel[ 2 ];

            public TabPanels( SeasonsPanelGroup panelGroup )
            {
                m_panelGroup = panelGroup;
            }

            /// <summary>
            /// Reports only whether this tab's panel has already been fetched and never triggers
            /// the fetch, so callers use it to skip tabs that were never opened.
            /// </summary>
            public bool Contains( SeasonsPanelGroupTabType panelType )
            {
                return m_panels[ (int) panelType ] != null;
            }

            /// <summary>
            /// The first read for a mapped tab type fetches the panel from the owning group's
            /// manager and caches it; later reads return the cached panel. A type with no mapping,
            /// such as Count, leaves the slot null and returns null.
            /// </summary>
            public GamePanel this[SeasonsPanelGroupTabType tabPanelType]
            {
                get
                {
                    if ( m_panels[ (int) tabPanelType ] == null )
                    {
                        GamePanelType panelType = GamePanelType.None;
                        switch ( tabPanelType )
                        {
                            case SeasonsPanelGroupTabType.SeasonInfo:
                                panelType = GamePanelType.SeasonInfoPanel;
                                break;
                            case SeasonsPanelGroupTabType.SetSeason:
                                panelType = GamePanelType.SetSeasonPanel;
                                break;
                        }
                        if ( panelType != GamePanelType.None )
                        {
                            m_panels[ (int) tabPanelType ] = m_panelGroup.GamePanelManager.GetPanel( panelType );
                        }
                    }
                    return m_panels[ (int) tabPanelType ];
                }
            }
        }
        /// <summary>
        /// Scene object names of the tabs; the constructor builds names as "Tab" plus the index, so
        /// these must follow the enum order.
        /// </summary>
        private const string SeasonInfoGameObjectName       = "Tab0";
        private const string SetSeasonGameObjectName        = "Tab1";

        private readonly Dictionary< SeasonsPanelGroupTabType, TabButton > m_tabs = new Dictionary< SeasonsPanelGroupTabType, TabButton >();
        private SeasonsPanelGroupTabType m_currentTab;
        private readonly SeasonsPanelGroup.TabPanels m_tabPanels;
        /// <summary>
        /// Counts frames since the last Show in which the current tab panel was visible;
        /// PanelFrameStepUpdate acts when it reaches 2.
        /// </summary>
        private int m_updatePanelVisibility;
        /// <summary>
        /// Maps a tab object's name to its tab type; used at construction and again to find which
        /// tab an icon click came from, through the icon's parent name.
        /// </summary>
        private static readonly
            Dictionary< string, SeasonsPanelGroupTabType > ms_tabNameTypePairs = new Dictionary< string, SeasonsPanelGroupTabType >
            {
                { SeasonInfoGameObjectName, SeasonsPanelGroupTabType.SeasonInfo },
                { SetSeasonGameObjectName, SeasonsPanelGroupTabType.SetSeason }
            };



        private readonly UIGridExtended m_tabGrid;

        public SeasonsPanelGroup( GamePanelManager panelManager )
            : base( panelManager, GamePanelType.SeasonsPanelGroupPanel )
        {
            m_tabPanels = new TabPanels( this );
            m_tabGrid    = TransformHelpers.FindIncludingInactive( Transform, "TabPanel" ).GetComponent< UIGridExtended >();

            // Each index below Count needs a "Tab" object with "Icon" and "Background" children
            // and an entry in ms_tabNameTypePairs, otherwise the dictionary lookup throws.
            for ( int i = 0; i < ( int )SeasonsPanelGroupTabType.Count; ++i )
            {
                Transform tabTF = TransformHelpers.FindIncludingInactive( Transform, "Tab" + i );
                Transform iconTF = TransformHelpers.FindIncludingInactive( tabTF, "Icon" );
                SeasonsPanelGroupTabType tabType = ms_tabNameTypePairs[ tabTF.name ];

                // Both handlers receive the icon object; OnTabClicked reads its parent's name to
                // identify the tab.
                iconTF.GetComponent< UIButtonClick >().OnClicked = OnTabClicked;
                iconTF.GetComponent< UIButtonClick >().OnClickedDisabled = OnTabClickedDisabled;
                m_tabs.Add( tabType, new TabButton
                {
                    Type = tabType,
                    Transform = tabTF,
                    BackgroundSprite = TransformHelpers.FindIncludingInactive( tabTF, "Background" ).GetComponent<UISprite>(),
                    ButtonSprite = iconTF.GetComponent< UISprite >()
                } );
            }

            // Paints the initial selected and deselected look using m_currentTab's default value.
            SetButtonImages();
        }

        public override void PostRealmDeserialization( int ackID )
        {
          // Forwards only to the current tab's panel, and only if it was already fetched, so this
          // call cannot create a panel.
          if ( m_tabPanels.Contains( m_currentTab ) )
            {
                m_tabPanels[ m_currentTab ].PostRealmDeserialization( ackID );
            }
        }

        public override void FirstPostRealmDeserialization()
        {
            // Every tab panel fetched so far gets the first-deserialization call before the
            // group's own base handling runs.
            for ( int panelID = 0; panelID < (int)SeasonsPanelGroupTabType.Count; ++panelID )
            {
                if ( m_tabPanels.Contains( (SeasonsPanelGroupTabType)panelID ) )
                    {
                        m_tabPanels[ (SeasonsPanelGroupTabType)panelID ].FirstPostRealmDeserialization();
                    }
            }
            base.FirstPostRealmDeserialization();
        }

        public override void Show( bool fade = false )
        {
            SetButtonImages();

            // Reading the indexer fetches this tab's panel the first time the tab is shown.
            var currentPanel = m_tabPanels[ m_currentTab ];
            currentPanel.Show( fade );
            ClientRealmState.ClearPanelChanges( currentPanel.PanelType );
            // Restarts the two-frame countdown that PanelFrameStepUpdate uses to hide the tab that
            // was visible before.
            m_updatePanelVisibility = 0;

            base.Show( fade );
        }

        public override void Hide( bool fade = false )
        {
            var currentPanel = m_tabPanels[ m_currentTab ];
            currentPanel.Hide( fade );
            // The next Show always opens on the SeasonInfo tab, whichever tab was open when
            // hidden.
            m_currentTab = SeasonsPanelGroupTabType.SeasonInfo;
            base.Hide( fade );
        }

        public override void PanelFrameStepUpdate( float deltaTime )
        {
            base.PanelFrameStepUpdate( deltaTime );

            var currentPanel = m_tabPanels[ m_currentTab ];
            // Work is done only for the index whose panel is fetched, visible and current; every
            // other index is skipped. Example: after switching from SeasonInfo to SetSeason, both
            // panels are visible; on the second frame the counter reaches 2 and SeasonInfo's panel
            // is hidden. Later frames push the counter past 2, so the hiding runs once per Show.
            for ( int panelIndex = 0; panelIndex < ( int )SeasonsPanelGroupTabType.Count; ++panelIndex )
            {
                if ( !m_tabPanels.Contains( (SeasonsPanelGroupTabType) panelIndex ) || !m_tabPanels[ (SeasonsPanelGroupTabType) panelIndex ].IsVisible )
                { continue; }
                if ( m_tabPanels[ (SeasonsPanelGroupTabType) panelIndex ] != currentPanel )
                { continue; }
                if ( ++m_updatePanelVisibility != 2 )
                { continue; }
                // Hide all other tabs after two frames because showing a panel several times leads to defect when adding a sibling widget.
                for ( int hidePanelIndex = 0; hidePanelIndex < ( int )SeasonsPanelGroupTabType.Count; ++hidePanelIndex )
                {
                    if ( hidePanelIndex == panelIndex )
                    { continue; }
                    if ( !m_tabPanels.Contains( (SeasonsPanelGroupTabType)hidePanelIndex ) || !m_tabPanels[ (SeasonsPanelGroupTabType)hidePanelIndex ].IsVisible )
                    { continue; }
                    m_tabPanels[( SeasonsPanelGroupTabType )hidePanelIndex ].Hide();
                }
            }

        }

        private void UpdateTabs()
        {
            // Runs on every state update: each tab icon is activated and enabled, then the grid
            // lays the tabs out again.
            foreach( var tab in m_tabs )
            {
                UIButton button = tab.Value.Button;
                Transform buttonTF = button.transform;
                NGUITools.SetActive( buttonTF.gameObject, true );
                button.isEnabled = true;
            }
            m_tabGrid.Reposition();
        }


        /// <summary>
        /// Icon sprite for the selected tab; any other type yields an empty name.
        /// </summary>
        private static string GetIconHighlightSpriteName( SeasonsPanelGroupTabType tabType )
        {
          switch ( tabType )
              {
                  case SeasonsPanelGroupTabType.SeasonInfo:
                      return "RE_panel_tab_season";
                  case SeasonsPanelGroupTabType.SetSeason:
                      return "RE_panel_tab_season_cards";
                  default:
                      return string.Empty;
              }
        }

        /// <summary>
        /// Icon sprite for an unselected tab, the counterpart of GetIconHighlightSpriteName.
        /// </summary>
        private static string GetIconSpriteName( SeasonsPanelGroupTabType tabType )
        {
            switch ( tabType )
            {
                case SeasonsPanelGroupTabType.SeasonInfo:
                    return "RE_panel_tab_season_deselect";
                case SeasonsPanelGroupTabType.SetSeason:
                    return "RE_panel_tab_season_cards_deselect";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The current tab gets the selected background and highlighted icon, every other tab the
        /// deselected pair; the icon sprite is then marked as changed so its new name is redrawn.
        /// </summary>
        private void SetButtonImages()
        {
            foreach ( var tab in m_tabs )
            {
                if ( tab.Value.Type == m_currentTab )
                {
                    tab.Value.BackgroundSprite.spriteName = "RE_panel_tab_select";
                    tab.Value.ButtonSprite.spriteName = GetIconHighlightSpriteName( tab.Value.Type );
                }
                else
                {
                    tab.Value.BackgroundSprite.spriteName = "RE_panel_tab_deselect";
                    tab.Value.ButtonSprite.spriteName = GetIconSpriteName( tab.Value.Type );
                }
                tab.Value.ButtonSprite.MarkAsChanged();
            }
        }

        private void UpdateTabHighlighting()
        {

        }

        private void OnTabClickedDisabled( GameObject button )
        { }

        private void OnTabClicked( GameObject button )
        {
            // The clicked object is the tab's icon, so its parent carries the "TabN" name that
            // keys the table.
            var tabType = ms_tabNameTypePairs[ button.transform.parent.name ];
            // Clicking the tab that is already shown does nothing.
            if ( m_currentTab != tabType )
            {
                m_currentTab = tabType;
                // Calling Show while already visible shows the new tab's panel and restarts the
                // counter; the old panel stays up until PanelFrameStepUpdate hides it.
                Show();
                SetButtonImages();
            }      
        }

        public override bool PanelStateUpdate( float deltaTime )
        {
            // Tab buttons are reset on every state update, before the base update runs.
            UpdateTabs();

            if ( IsVisible && !ClientRealmState.TutorialActive )
            {
                UpdateTabHighlighting();
            }
            return base.PanelStateUpdate( deltaTime );
        }
    }
}
