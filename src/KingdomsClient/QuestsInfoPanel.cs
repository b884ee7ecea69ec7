/*
 * Game panel with three quest tabs (realm, battle and master), each backed by a QuestsPage. Every
 * frame while the panel is active, it shows or hides each tab to match ClientRealmState, reselects
 * a tab when one disappears, highlights tabs with unseen changes, and then lets the active page
 * refresh itself. SetActiveTabPage is the one place that swaps tab sprites, shows one page, hides
 * the others and records ActivePage.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class QuestsInfoPanel : GamePanel
    {
        private readonly UIGridExtended m_tabGrid;
        /// <summary>
        /// m_tabs and m_tabPages are parallel arrays indexed by (int)QuestPageType. ShowVisibleTabs
        /// casts loop indices back to QuestPageType, so Realm, Battle and Master must map to 0, 1
        /// and 2 in that order.
        /// </summary>
        private readonly GameObject[] m_tabs = new GameObject[ 3 ];
        private readonly QuestsPage[] m_tabPages = new QuestsPage[ 3 ];

        public QuestsInfoPanel( GamePanelManager panelManager )
            : base( panelManager, GamePanelType.QuestsInfoPanel, null )
        {
            m_tabGrid = Transform.FindIncludingInactive( "Tabs" ).GetComponent<UIGridExtended>();

            // initialise pages            
            m_tabPages[(int)QuestPageType.Realm] = new RealmQuestsPage( this );
            m_tabPages[(int)QuestPageType.Battle] = new BattleQuestsPage( this );
            m_tabPages[(int)QuestPageType.Master] = new MasterQuestsPage( this );                        

            // setup tabs
            m_tabs[(int)QuestPageType.Realm] = Transform.FindIncludingInactive( "RealmQuestsTab" ).gameObject;
            m_tabs[(int)QuestPageType.Realm].GetComponent<UIButtonClick>().OnClicked = OnRealmTabClicked;
            // This local is reused for the battle and master tab icons below. Each icon starts
            // with its unpressed sprite.
            UISprite m_realmQuestsTabIconSprite = m_tabs[(int)QuestPageType.Realm].transform.FindIncludingInactive( "Foreground" ).GetComponent<UISprite>();
            m_realmQuestsTabIconSprite.spriteName = TabIconSpriteName( QuestPageType.Realm, false );

            m_tabs[(int)QuestPageType.Battle] = Transform.FindIncludingInactive( "BattleQuestsTab" ).gameObject;
            m_tabs[(int)QuestPageType.Battle].GetComponent<UIButtonClick>().OnClicked = OnBattleTabClicked;
            m_realmQuestsTabIconSprite = m_tabs[(int)QuestPageType.Battle].transform.FindIncludingInactive( "Foreground" ).GetComponent<UISprite>();
            m_realmQuestsTabIconSprite.spriteName = TabIconSpriteName( QuestPageType.Battle, false );

            m_tabs[(int)QuestPageType.Master] = Transform.FindIncludingInactive( "MasterQuestsTab" ).gameObject;
            m_tabs[(int)QuestPageType.Master].GetComponent<UIButtonClick>().OnClicked = OnMasterTabClicked;
            m_realmQuestsTabIconSprite = m_tabs[(int)QuestPageType.Master].transform.FindIncludingInactive( "Foreground" ).GetComponent<UISprite>();
            m_realmQuestsTabIconSprite.spriteName = TabIconSpriteName( QuestPageType.Master, false );
            
            // None bypasses the equality check in SetActiveTabPage and is never used as an index,
            // so all pages start hidden and ActivePage starts null.
            SetActiveTabPage( QuestPageType.None );
        }

        public override void Show( bool fade = false )
        {
            base.Show( fade );

            // if no active tab is chosen, choose one
            if( ActivePage == null )
            {
                // A default tab is chosen only when none is open. If no quests exist, None is
                // chosen and everything stays hidden.
                SetActiveTabPage( GetFirstValidTab() );
            }
        }

        public override void PanelFrameStepUpdate( float deltaTime )
        {
            // While the panel object is inactive, tab visibility, highlights and page refreshes
            // are all skipped.
            if( !NGUITools.GetActive( GameObject ) ) return;

            base.PanelFrameStepUpdate( deltaTime );

            // display visible tabs            
            ShowVisibleTabs();

            // update active page
            if( ActivePage != null )
            {
                ActivePage.FrameStepUpdate();
            }
        }

        public void OnMasterQuestButtonClicked( GameObject button )
        {
            if( ClientRealmState.UIManager.IsWidgetHighlighted( button ) )
            {
                ClientRealmState.UIManager.HighlightWidget( button, false );
            }
            ClientRealmState.UIManager.GamePanelManager.ShowMastersSetupPanel();
        }

        public void OnBattleQuestButtonClicked( GameObject button )
        {
            if( ClientRealmState.UIManager.IsWidgetHighlighted( button ) )
            {
                // The highlight is cleared only when a contextual advisor exists and is not itself
                // highlighting this button. When there is no advisor, the highlight stays.
                if( ClientRealmState.ContextualAdvisor != null && !ClientRealmState.ContextualAdvisor.IsHighlighting( button ) )
                {
                    ClientRealmState.UIManager.HighlightWidget( button, false );
                }
            }
            ClientRealmState.UIManager.GamePanelManager.ShowQuestBattlePanel( false );
        }

        private void ShowVisibleTabs()
        {
            // display allowable tabs
            bool[] visibilities = new bool[] {
            ClientRealmState.ActiveRealmQuests.Count > 0,
            ClientRealmState.ActiveBattleQuest != null,
            ClientRealmState.ActiveMasterObjective != null };                       
            // This acts only when visibility changes, so SetActive and reselection run once per
            // transition rather than every frame.
            for( int i = 0; i < m_tabs.Length; ++i )
            {
                bool show = visibilities[i];
                bool shown = NGUITools.GetActive( m_tabs[i] );
                if( show != shown )
                {
                    NGUITools.SetActive( m_tabs[i], show );

                    // SetActiveTabPage ignores a request for the page that is already open, so
                    // this has no effect when the first valid tab is the current one.
                    if( !show )
                    {
                        // if a tab page was selected, but was just hidden, switch to an active tab
                        SetActiveTabPage( GetFirstValidTab() );
                    }
                }
            }

            // highlight newly changed tabs
            for( int i = 0; i < m_tabs.Length; ++i )
            {
                // Only tabs that are not open are highlighted. Changes are cleared for every tab
                // on every call, including the open one, so a change on the open tab never causes
                // a highlight later.
                bool highlight = ActivePage != m_tabPages[i] && ClientRealmState.HasQuestPageChanged( (QuestPageType)i );
                if (highlight)
                {
                    ClientRealmState.UIManager.HighlightWidget( m_tabs[i], true );
                }
                ClientRealmState.ClearQuestPageChanges( (QuestPageType)i );
            }

            // The grid is repositioned every frame so that hidden tabs leave no gap.
            m_tabGrid.Reposition();            
        }

        private QuestPageType GetFirstValidTab()
        {
            // Priority order is Realm, then Battle, then Master. None is returned when no quest of
            // any kind is active.
            if( ClientRealmState.ActiveRealmQuests != null && ClientRealmState.ActiveRealmQuests.Count > 0 ) return QuestPageType.Realm;
            if( ClientRealmState.ActiveBattleQuest != null ) return QuestPageType.Battle;
            if( ClientRealmState.ActiveMasterObjective != null ) return QuestPageType.Master;            
            return QuestPageType.None;
        }

        private void OnRealmTabClicked( GameObject button ) { OnTabClicked( button, QuestPageType.Realm ); }
        private void OnBattleTabClicked( GameObject button ) { OnTabClicked( button, QuestPageType.Battle ); }
        private void OnMasterTabClicked( GameObject button ) { OnTabClicked( button, QuestPageType.Master ); }

        private void OnTabClicked( GameObject button, QuestPageType tab )
        {
            if( ClientRealmState.UIManager.IsWidgetHighlighted( button ) )
            {
                ClientRealmState.UIManager.HighlightWidget( button, false );
            }
            SetActiveTabPage( tab );
        }

        public void SetActiveTabPage( QuestPageType page )
        {
            // A request for the already open page is skipped, which avoids a rebuild, because a
            // page's Show(true) calls BuildDisplay.
            if( page == QuestPageType.None || ActivePage != m_tabPages[(int)page] )
            {                
                for( int i = 0; i < m_tabs.Length; ++i )
                {
                    bool active = i == (int)page;
                    UISprite tab = m_tabs[i].GetComponent<UISprite>();
                    UIWidget tabWidget = tab.GetComponent<UIWidget>();
                    // The selected tab is drawn at depth 3, above the unselected tabs at depth 2.
                    tabWidget.depth = active ? 3 : 2;
                    tab.spriteName = active ? "RE_quest_button_pressed" : "RE_quest_button_click";

                    UISprite tabIconSprite = tab.transform.FindIncludingInactive( "Foreground" ).GetComponent<UISprite>();
                    tabIconSprite.spriteName = TabIconSpriteName( (QuestPageType)i, active );

                    // show / hide tab contents
                    m_tabPages[i].Show( active );
                }
                ActivePage = page != QuestPageType.None ? m_tabPages[(int)page] : null;
            }
        }

        private string TabIconSpriteName( QuestPageType tab, bool active )
        {
            switch( tab )
            {
                case QuestPageType.Realm:
                    return active ? "RE_quest_icon_diplomacy_pressed" : "RE_quest_icon_diplomacy_click";

                case QuestPageType.Battle:
                    return active ? "RE_quest_icon_battle_pressed" : "RE_quest_icon_battle_click";

                case QuestPageType.Master:
                    return active ? "RE_quest_icon_realm_pressed" : "RE_quest_icon_realm_click";
            }
            return null;
        }

        /// <summary>
        /// Null means no tab is selected. Show uses that state to pick a default tab.
        /// </summary>
        private QuestsPage ActivePage { get; set; }
    }
}
