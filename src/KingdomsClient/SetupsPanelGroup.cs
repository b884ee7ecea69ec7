/*
 * Hosts the setup tabs listed in TabNameTypePairs (army, power, portrait, crest, masters) as one
 * panel. It has a row of tab buttons built from scene objects, plus one child panel per tab,
 * fetched from the panel manager the first time that tab is used. Setup or a tab click chooses
 * m_currentTab, and Show then shows that tab's child panel and refreshes the tab images. Each
 * state update recomputes which tabs are visible or locked from gated content and tutorial state,
 * and highlights tabs whose panels report changes. When the tab changes, the old panel stays up
 * until PanelFrameStepUpdate hides it two frame steps after Show.
 */
using UnityEngine;
using System.Collections.Generic;
using KingdomsRealm;

namespace KingdomsClient
{
    public class SetupsPanelGroup : GamePanel
    {
        // Constructors and Destructors
        public SetupsPanelGroup( GamePanelManager panelManager ) : base( panelManager, GamePanelType.SetupsPanelGroupPanel )
        {
            // Find other components
            m_headerLabel = TransformHelpers.FindIncludingInactive( Transform, "HeaderTitle" ).GetComponent<UILabel>();
            // TabPanels only keeps a back-reference here; no child panel is fetched until a tab is
            // first indexed.
            m_tabPanels = new TabPanels( this );

            // Create Tabs
            m_tabGrid = TransformHelpers.FindIncludingInactive( Transform, "TabPanel" ).GetComponent<UIGridExtended>();

            // The scene must hold children named "Tab0" to "Tab{Count-1}", each listed in
            // TabNameTypePairs with "Icon" and "Background" children, or this loop throws.
            for ( int i = 0; i < (int)SetupsPanelGroupTabType.Count; ++i )
            {
                // The loop index only picks the scene object by name. The tab type comes from
                // TabNameTypePairs, so "Tab1" is Power whatever the numeric order of the enum is.
                Transform tabTransform = TransformHelpers.FindIncludingInactive( Transform, "Tab" + i );
                Transform iconTransform = TransformHelpers.FindIncludingInactive( tabTransform, "Icon" );

                SetupsPanelGroupTabType tabType = TabNameTypePairs[ tabTransform.name ];
                // Both handlers sit on the Icon object and later read the clicked object's parent
                // name to find the tab, so Icon must be a direct child of its TabN object or the
                // lookup throws.
                iconTransform.GetComponent<UIButtonClick>().OnClicked = OnTabClicked;
                iconTransform.GetComponent<UIButtonClick>().OnClickedDisabled = OnTabClickedDisabled;
                // Dictionary.Add throws if two scene names ever map to the same tab type.
                m_tabs.Add( tabType, new TabButton
                    {
                        Type = tabType, 
                        Transform = tabTransform,
                        BackgroundSprite = TransformHelpers.FindIncludingInactive( tabTransform, "Background" ).GetComponent<UISprite>(), 
                        ButtonSprite = iconTransform.GetComponent<UISprite>()
                    }
                );
            }

            // Runs once at construction so the tabs already show the selected and deselected art
            // for the default m_currentTab before the first Show.
            SetButtonImages();
        }

        // Set header title
        // The first time is using a string ID from localisation file for translation purposes
        // The second time will display a string that's already been processed
        public void SetHeaderTitle( LocalizedStringID label )
        {
            m_headerLabel.text = LanguageManager.GetLocalizedString( label );
        }

        public void SetHeaderTitle( string text )
        {
            m_headerLabel.text = text;
        }

        /// <summary>
        /// True only while the crest tab is current and the avatar is still making its first crest
        /// choice. Any other tab, or a later crest change, lets the panel close normally.
        /// </summary>
        public override bool UserMustClose
        {
            get
            {
                // If we're setting a crest, crests are the initial crest selection
                return m_currentTab == SetupsPanelGroupTabType.Crest && ClientRealmState.AvatarSettings.InitialCrestSelection;
            }
        }

        /// <summary>
        /// Reverse lookup over TabNameTypePairs: Crest gives "Tab3". A type with no entry, such as
        /// None, gives an empty string.
        /// </summary>
        public static string TabName( SetupsPanelGroupTabType tabType )
        {
            foreach ( KeyValuePair<string, SetupsPanelGroupTabType> pair in TabNameTypePairs )
            {
                if ( pair.Value == tabType )
                {
                    return pair.Key;
                }
            }

            return string.Empty;
        }

        // Properties
        public SetupsPanelGroupTabType CurrentTab
        {
            get { return m_currentTab; }
        }

        public bool HasVisiblePanel
        {
            get
            {
                // Contains is checked before indexing so this query never forces a child panel to
                // be created; panels never fetched count as not visible.
                for ( int i = 0; i < (int)SetupsPanelGroupTabType.Count; ++i )
                {
                    if ( m_tabPanels.Contains( (SetupsPanelGroupTabType)i ) && m_tabPanels[ (SetupsPanelGroupTabType)i ].IsVisible )
                    {
                        return true;
                    }
                }    
                
                return false;
            }
        }

        public override void PostRealmDeserialization( int ackID )
        {
            // Only a tab panel that already exists hears about the update. A current tab that was
            // never indexed is skipped rather than created here.
            if ( m_tabPanels.Contains( m_currentTab ) )
            {
                m_tabPanels[ m_currentTab ].PostRealmDeserialization( ackID );
            }
        }

        public override void FirstPostRealmDeserialization()
        {
            // Tell all the tab panels about our serialization (so that, e.g., they can cache their initial configuration)
            for ( int i = 0; i < (int)SetupsPanelGroupTabType.Count; ++i )
            {
                // The same Contains guard keeps tabs that were never opened from being created
                // just to receive this call. The base class is told only after all existing
                // children.
                if ( m_tabPanels.Contains( (SetupsPanelGroupTabType)i ) )
                {
                    m_tabPanels[ (SetupsPanelGroupTabType)i ].FirstPostRealmDeserialization();
                }
            }

            base.FirstPostRealmDeserialization();
        }

        public override void Show( bool fade = false )
        {
            // Images are refreshed first so the selected tab's art matches m_currentTab before
            // anything is drawn.
            SetButtonImages();

            // Indexing creates the child panel if this is its first use.
            GamePanel panel = m_tabPanels[ m_currentTab ];
            panel.Show( fade );
            // If we're starting the panel with a different panel showing, do not update its visibility until both panels have had their Show function called
            ClientRealmState.ClearPanelChanges( panel.PanelType );
            // Restarts the count read by PanelFrameStepUpdate. A previous tab's panel that is
            // still visible gets hidden on the second frame step from now.
            m_updatePanelVisibility = 0;

            base.Show( fade );
        }

        public override void Hide( bool fade = false )
        {
            m_tabPanels[ m_currentTab ].Hide( fade );
            base.Hide( fade );
        }

        public void ShowTabs( bool show )
        {
            // Switches every tab object on or off at once. UpdateTabVisibility, run from
            // PanelStateUpdate, sets the same objects again from m_hideTabs and each tab's own
            // rule, so this lasts only until the next state update.
            foreach ( KeyValuePair<SetupsPanelGroupTabType, TabButton> pair in m_tabs )
            {
                NGUITools.SetActive( pair.Value.Transform.gameObject, show );
            }
        }

        /// <summary>
        /// Prepares the group before it is shown: records whether tabs are hidden, switches to
        /// tabType unless it is None (None keeps the current tab), creates that tab's panel if
        /// needed and refreshes tab states. It returns the panel type of the tab that will be
        /// current.
        /// </summary>
        public GamePanelType Setup( SetupsPanelGroupTabType tabType, bool hideTabs )
        {
            m_hideTabs = hideTabs;

            if ( tabType != SetupsPanelGroupTabType.None )
            {
                m_currentTab = tabType;
            }
            GamePanel panel = m_tabPanels[ m_currentTab ];
            UpdateTabVisibility();

            return panel.PanelType;
        }

        private void UpdateTabVisibility()
        {
            // Recomputes every tab on each call. Army and Power are always visible and unlocked;
            // Portrait can be hidden, and Crest and Masters can be locked. A locked tab stays
            // visible with its Lock child shown and its button disabled, so clicks reach the
            // OnClickedDisabled handler instead of OnTabClicked.
            foreach ( KeyValuePair<SetupsPanelGroupTabType, TabButton> pair in m_tabs )
            {
                bool isLocked = false;
                bool isVisible = true;
                switch ( pair.Value.Type )
                {
                    case ( SetupsPanelGroupTabType.Portrait ):
                        // Portraits are fully visible if we're not in the tutorial or if we're setting subsequent portraits
                        isVisible = ClientRealmState.UnlockContent || !ClientRealmState.TutorialActive || !ClientRealmState.AvatarSettings.InitialPortraitSelection;
                        break;

                    case ( SetupsPanelGroupTabType.Crest ):
                        isLocked = !ClientRealmState.GatedContent.IsUnlocked( GatedContentType.CrestSetup );
                        break;

                    case ( SetupsPanelGroupTabType.Masters ):
                        // Masters are locked unless at least one master is unlocked
                        bool isMasterUnlocked = false;
                        // Stops at the first unlocked master. If MasterType.Count were zero the
                        // loop would not run and the tab would stay locked.
                        for ( int i = 0; !isMasterUnlocked && i < (int)MasterType.Count; ++i )
                        {
                            isMasterUnlocked = ClientRealmState.GatedContent.IsUnlocked( (MasterType)i );
                        }
                        isLocked = !isMasterUnlocked;
                        break;
                }
                    
                // m_hideTabs overrides the visibility rule: when it is set, every tab object is
                // deactivated.
                NGUITools.SetActive( pair.Value.Transform.gameObject, !m_hideTabs && isVisible );
                // Every tab object needs a Lock child, which is looked up again on each call.
                NGUITools.SetActive( TransformHelpers.FindIncludingInactive( pair.Value.Transform, "Lock" ).gameObject, isLocked );
                pair.Value.Button.isEnabled = !isLocked;
            }
            // Re-lays out the grid after tabs may have been switched on or off.
            m_tabGrid.Reposition();
        }

        public override void PanelFrameStepUpdate( float deltaTime )
        {
            base.PanelFrameStepUpdate( deltaTime );

            // Indexing may create the current tab's panel here.
            GamePanel panel = m_tabPanels[ m_currentTab ];
            for ( int i = 0; i < (int)SetupsPanelGroupTabType.Count; ++i )
            {
                // Only the current tab's panel can match, so the counter rises by one per frame
                // step while that panel is visible.
                if ( m_tabPanels.Contains( (SetupsPanelGroupTabType)i ) && m_tabPanels[ (SetupsPanelGroupTabType)i ].IsVisible && m_tabPanels[ (SetupsPanelGroupTabType)i ] == panel )
                {
                    // Worked case: clicking from Army to Crest calls Show, which sets the count to
                    // 0 while the Army panel is still up. The next frame step makes it 1, and the
                    // one after makes it 2 and hides Army. Later steps go past 2 and hide nothing
                    // until Show resets the count.
                    if ( ++m_updatePanelVisibility == 2 )
                    {
                        for ( int j = 0; j < (int)SetupsPanelGroupTabType.Count; ++j )
                        {
                            if ( j != i && m_tabPanels.Contains( (SetupsPanelGroupTabType)j ) && m_tabPanels[ (SetupsPanelGroupTabType)j ].IsVisible )
                            {
                                m_tabPanels[ (SetupsPanelGroupTabType)j ].Hide();
                            }
                        }
                    }
                }
            }
        }

        public void SetupArmySetupPanel()
        {
            ArmySetupPanel.Setup();
        }

        /// <summary>
        /// Re-showing while visible brings up the portrait panel at once. The current tab is set
        /// before Show, so Show shows the portrait panel and selects its tab.
        /// </summary>
        public void SetupPortraitSetupPanel()
        {
            PortraitSetupPanel.Setup( ClientRealm.AvatarPortraitConfig );

            if ( IsVisible )
            {
                m_currentTab = SetupsPanelGroupTabType.Portrait;
                Show();
            }
        }

        public void SetupCrestSetupPanel()
        {
            CrestSetupPanel.Setup( ClientRealm.AvatarCrestConfig );
        }

        /// <summary>
        /// Without a grid cell, or for a cell that is not a church or whose structure has no town
        /// building, the power panel is set up with PowerType.None. OnTabClicked always takes that
        /// path.
        /// </summary>
        public void SetupPowerSetupPanel( GridCell gridCell = null )
        {
            // Get the structure type
            PowerType powerType = PowerType.None;
            if ( gridCell != null && gridCell.IsChurch )
            {
                SharedStructure structure = gridCell.Structure;
                if ( structure.TownBuilding != null )
                {
                    powerType = structure.GetPower();
                }
            }
            PowerSetupPanel.Setup( powerType );
        }

        public string ArmySetupPanelSwordsmenItemName
        {
            get
            {
                // Empty when the army panel is not active. Reading this also creates that panel if
                // it was never fetched.
                return ( ArmySetupPanel.Active ) ? ArmySetupPanel.SwordsmenItemName : string.Empty;
            }
        }

        // Private types and members
        private class TabButton
        {
            /// <summary>
            /// Holds one scene tab and its sprites. Button is looked up on the icon sprite at each
            /// read, and Active is the tab object's own active flag as set by UpdateTabVisibility
            /// or ShowTabs.
            /// </summary>
            public SetupsPanelGroupTabType Type { get; set; }
            public Transform Transform { get; set; }
            public UISprite BackgroundSprite { get; set; }
            public UISprite ButtonSprite { get; set; }
            public UIButton Button { get { return ButtonSprite.GetComponent<UIButton>(); } }
            public bool Active { get { return Transform.gameObject.activeSelf; } }
        }

        /// <summary>
        /// These typed accessors index m_tabPanels, so each one creates its panel on first use. The
        /// cast throws if the manager returns a panel of another class for that type.
        /// </summary>
        private ArmySetupPanel ArmySetupPanel
        {
            get
            {
                return (ArmySetupPanel)m_tabPanels[ SetupsPanelGroupTabType.Army ];
            }
        }

        private PortraitSetupPanel PortraitSetupPanel
        {
            get
            {
                return (PortraitSetupPanel)m_tabPanels[ SetupsPanelGroupTabType.Portrait ];
            }
        }

        private PowerSetupPanel PowerSetupPanel
        {
            get
            {
                return (PowerSetupPanel)m_tabPanels[ SetupsPanelGroupTabType.Power ];
            }
        }

        private CrestSetupPanel CrestSetupPanel
        {
            get
            {
                return (CrestSetupPanel)m_tabPanels[ SetupsPanelGroupTabType.Crest ];
            }
        }

        private MastersSetupPanel MastersSetupPanel
        {
            get
            {
                return (MastersSetupPanel)m_tabPanels[ SetupsPanelGroupTabType.Masters ];
            }
        }

        // Sprite assignment
        private static string GetIconHighlightSpriteName( SetupsPanelGroupTabType tabType )
        {
            // Portrait art depends on the avatar's gender: Male gets the plain sprite and every
            // other value gets the _female one. Tab types not listed, such as None, give an empty
            // name.
            switch ( tabType )
            {
                case ( SetupsPanelGroupTabType.Army ):
                    return "RE_panel_tab_army_setup_select";

                case ( SetupsPanelGroupTabType.Portrait ):
                    return ( ClientRealm.AvatarPortraitConfig.Gender == GenderType.Male ) ? "RE_panel_tab_portrait_select" : "RE_panel_tab_portrait_select_female";

                case ( SetupsPanelGroupTabType.Crest ):
                    return "RE_panel_tab_coat_of_arms_select";

                case ( SetupsPanelGroupTabType.Power ):
                    return "RE_panel_tab_battle_orders_select";

                case ( SetupsPanelGroupTabType.Masters ):
                    return "RE_panel_tab_master_setup";
            }

            return string.Empty;
        }

        private static string GetIconSpriteName( SetupsPanelGroupTabType tabType )
        {
            // Deselected counterpart of GetIconHighlightSpriteName, with the same gender rule for
            // Portrait.
            switch ( tabType )
            {
                case ( SetupsPanelGroupTabType.Army ):
                    return "RE_panel_tab_army_setup_deselect";

                case ( SetupsPanelGroupTabType.Portrait ):
                    return ( ClientRealm.AvatarPortraitConfig.Gender == GenderType.Male ) ? "RE_panel_tab_portrait_deselect" : "RE_panel_tab_portrait_deselect_female";

                case ( SetupsPanelGroupTabType.Crest ):
                    return "RE_panel_tab_coat_of_arms_deselect";

                case ( SetupsPanelGroupTabType.Power ):
                    return "RE_panel_tab_battle_orders_deselect";

                case ( SetupsPanelGroupTabType.Masters ):
                    return "RE_panel_tab_master_setup_deselect";
            }

            return string.Empty;
        }

        private void SetButtonImages()
        {
            // The tab matching m_currentTab gets the select background and highlight icon, and
            // every other tab gets the deselect pair. If no tab button matches m_currentTab, all
            // tabs show as deselected.
            foreach ( KeyValuePair<SetupsPanelGroupTabType, TabButton> pair in m_tabs )
            {
                if ( pair.Value.Type == m_currentTab )
                {
                    // Currently selected?
                    pair.Value.BackgroundSprite.spriteName = "RE_panel_tab_select";
                    pair.Value.ButtonSprite.spriteName = GetIconHighlightSpriteName( pair.Value.Type );
                }
                else
                {
                    pair.Value.BackgroundSprite.spriteName = "RE_panel_tab_deselect";
                    pair.Value.ButtonSprite.spriteName = GetIconSpriteName( pair.Value.Type );
                }

                // Mark us as changed so that graphics are updated
                pair.Value.ButtonSprite.MarkAsChanged();
            }
        }

        private void UpdateTabHighlighting()
        {
            // Checks the Power, Masters, Crest and Portrait panels in turn; Army is never
            // highlighted. A change recorded while that tab's object is inactive is cleared rather
            // than kept, so a tab that becomes visible later is not highlighted for something that
            // happened while it was hidden.
            bool isChanged = ClientRealmState.HasPanelChanged( GamePanelType.PowerSetupPanel );
            if ( isChanged && !m_tabs[SetupsPanelGroupTabType.Power].Active )
            {
                // Clear any changes that happened whilst inactive
                ClientRealmState.ClearPanelChanges( GamePanelType.PowerSetupPanel );
                isChanged = false;
            }
            // isChanged is passed either way, so this call also turns the highlight off once the
            // change is cleared.
            m_uiManager.HighlightWidget( m_tabs[ SetupsPanelGroupTabType.Power ].ButtonSprite.gameObject, isChanged, -1, 0.0f, 1.0f );

            isChanged = ClientRealmState.HasPanelChanged( GamePanelType.MastersSetupPanel );
            if( isChanged && !m_tabs[ SetupsPanelGroupTabType.Masters ].Active )
            {
                // Clear any changes that happened whilst inactive
                ClientRealmState.ClearPanelChanges( GamePanelType.MastersSetupPanel );
                isChanged = false;
            }
            m_uiManager.HighlightWidget( m_tabs[ SetupsPanelGroupTabType.Masters ].ButtonSprite.gameObject, isChanged, -1, 0.0f, 1.0f );

            isChanged = ClientRealmState.HasPanelChanged( GamePanelType.CrestSetupPanel );
            if ( isChanged && !m_tabs[ SetupsPanelGroupTabType.Crest ].Active )
            {
                // Clear any changes that happened whilst inactive
                ClientRealmState.ClearPanelChanges( GamePanelType.CrestSetupPanel );
                isChanged = false;
            }
            m_uiManager.HighlightWidget( m_tabs[ SetupsPanelGroupTabType.Crest ].ButtonSprite.gameObject, isChanged, -1, 0.0f, 1.0f );

            isChanged = ClientRealmState.HasPanelChanged( GamePanelType.PortraitSetupPanel );
            if ( isChanged && !m_tabs[ SetupsPanelGroupTabType.Portrait ].Active )
            {
                // Clear any changes that happened whilst inactive
                ClientRealmState.ClearPanelChanges( GamePanelType.PortraitSetupPanel );
                isChanged = false;
            }
            m_uiManager.HighlightWidget( m_tabs[ SetupsPanelGroupTabType.Portrait ].ButtonSprite.gameObject, isChanged, -1, 0.0f, 1.0f );
        }

        private void SetupMastersSetupPanel()
        {
            MastersSetupPanel.Setup();
        }

        // A disabled button can't play a sound, so we need another method for this - we use it to tell users that crests or masters are locked
        private void OnTabClickedDisabled( GameObject button )
        {
            // The clicked Icon's parent is the TabN object, whose name keys TabNameTypePairs. Only
            // Crest and Masters show unlock requirements; other disabled tabs ignore the click.
            // The Masters text comes from GatedContentType.Masters, while the lock itself comes
            // from the per-master check in UpdateTabVisibility.
            SetupsPanelGroupTabType tabType = TabNameTypePairs[ button.transform.parent.name ];
            switch ( tabType )
            {
                case ( SetupsPanelGroupTabType.Crest ):
                    ClientRealmState.ShowMessage( ClientRealmState.ClientGatedContent.UnlockRequirementsText( GatedContentType.CrestSetup ) );
                    break;

                case ( SetupsPanelGroupTabType.Masters ):
                    ClientRealmState.ShowMessage( ClientRealmState.ClientGatedContent.UnlockRequirementsText( GatedContentType.Masters ) );
                    break;
            }
        }

        // Event methods
        private void OnTabClicked( GameObject button )
        {
            // Clicking the tab that is already current does nothing.
            SetupsPanelGroupTabType tabType = TabNameTypePairs[ button.transform.parent.name ];
            if ( m_currentTab != tabType )
            {
                // m_currentTab changes before the panel's setup runs, so when the group is
                // visible, SetupPortraitSetupPanel's own Show already targets the portrait tab.
                m_currentTab = tabType;

                switch ( tabType )
                {
                    case ( SetupsPanelGroupTabType.Army ):
                        SetupArmySetupPanel();
                        break;

                    case ( SetupsPanelGroupTabType.Portrait ):
                        SetupPortraitSetupPanel();
                        break;

                    case ( SetupsPanelGroupTabType.Crest ):
                        SetupCrestSetupPanel();
                        break;

                    case ( SetupsPanelGroupTabType.Power ):
                        SetupPowerSetupPanel();
                        break;

                    case ( SetupsPanelGroupTabType.Masters ):
                        SetupMastersSetupPanel();
                        break;
                }

                // Shows the new tab's panel while the old one stays up until PanelFrameStepUpdate
                // hides it two frame steps later.
                Show( false );
                SetButtonImages();
            }
        }

        public override bool PanelStateUpdate( float deltaTime )
        {
            // Tab visibility and locks are recomputed on every state update, hidden or not, so
            // unlocks made elsewhere appear without reopening the panel.
            UpdateTabVisibility();

            // Highlighting is skipped during the tutorial and while the group is hidden.
            if ( IsVisible && !ClientRealmState.TutorialActive )
            {
                UpdateTabHighlighting();
            }
            return base.PanelStateUpdate( deltaTime );
        }

        /// <summary>
        /// Set by Setup; while it is true, UpdateTabVisibility deactivates every tab.
        /// </summary>
        private bool m_hideTabs;

        /// <summary>
        /// The selected tab; it is changed only by Setup, OnTabClicked and SetupPortraitSetupPanel.
        /// </summary>
        private SetupsPanelGroupTabType m_currentTab;

        // When we change panels, we normally want to show them simultaneously, but to hide them immediately
        // Having them all at the same depth means that they both appear in the same batch by NGUI
        // The first call to show will wait for the next call to show before hiding other panels
        private int m_updatePanelVisibility;

        // Wrapper to hold information about our panels and to create them on demand
        private class TabPanels
        {
            /// <summary>
            /// Caches one child panel per tab type in an array indexed by the enum's integer value.
            /// </summary>
            public TabPanels( SetupsPanelGroup panelGroup )
            {
                m_panelGroup = panelGroup;
            }

            /// <summary>
            /// Reports whether a slot is filled without fetching anything, so callers can skip tabs
            /// that were never opened.
            /// </summary>
            public bool Contains( SetupsPanelGroupTabType panelType )
            {
                return !( m_panels[ (int)panelType ] == null );
            }

            public GamePanel this[ SetupsPanelGroupTabType tabPanelType ]
            {
                get
                {
                    // Have we been created?
                    if ( m_panels[ (int)tabPanelType ] == null )
                    {
                        // On first access the tab type is mapped to its panel type and fetched
                        // from the group's panel manager. The result is cached, so later reads
                        // return the same instance.
                        GamePanelType panelType = GamePanelType.None;
                        switch ( tabPanelType )
                        {
                            case ( SetupsPanelGroupTabType.Army ):
                                panelType = GamePanelType.ArmySetupPanel;
                                break;

                            case ( SetupsPanelGroupTabType.Portrait ):
                                panelType = GamePanelType.PortraitSetupPanel;
                                break;

                            case ( SetupsPanelGroupTabType.Crest ):
                                panelType = GamePanelType.CrestSetupPanel;
                                break;

                            case ( SetupsPanelGroupTabType.Power ):
                                panelType = GamePanelType.PowerSetupPanel;
                                break;

                            case ( SetupsPanelGroupTabType.Masters ):
                                panelType = GamePanelType.MastersSetupPanel;
                                break;
                        }

                        // A tab type with no mapping leaves the slot null, so the indexer returns
                        // null and tries the lookup again on every later read.
                        if ( panelType != GamePanelType.None )
                        {
                            m_panels[ (int)tabPanelType ] = m_panelGroup.GamePanelManager.GetPanel( panelType );
                        }
                    }

                    return m_panels[ (int)tabPanelType ];
                }
            }

            private readonly SetupsPanelGroup m_panelGroup;
            /// <summary>
            /// Sized by SetupsPanelGroupTabType.Count; a tab value at or above Count would index
            /// past its end.
            /// </summary>
            private readonly GamePanel[] m_panels = new GamePanel[ (int)SetupsPanelGroupTabType.Count ];
        }

        // Widgets
        private readonly UIGridExtended m_tabGrid;
        /// <summary>
        /// Filled once in the constructor and keyed by tab type.
        /// </summary>
        private readonly Dictionary<SetupsPanelGroupTabType, TabButton> m_tabs = new Dictionary<SetupsPanelGroupTabType, TabButton>();
        private readonly TabPanels m_tabPanels;
        private readonly UILabel m_headerLabel;

        /// <summary>
        /// Maps scene object names to tab types. The constructor, both click handlers and TabName
        /// all depend on it.
        /// </summary>
        private static readonly Dictionary<string,SetupsPanelGroupTabType> TabNameTypePairs = new Dictionary<string, SetupsPanelGroupTabType>
        {
            { "Tab0", SetupsPanelGroupTabType.Army },
            { "Tab1", SetupsPanelGroupTabType.Power },
            { "Tab2", SetupsPanelGroupTabType.Portrait },
            { "Tab3", SetupsPanelGroupTabType.Crest },
            { "Tab4", SetupsPanelGroupTabType.Masters },
        };
    }
}
