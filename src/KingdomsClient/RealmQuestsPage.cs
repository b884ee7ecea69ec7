/*
 * Scrollable list of realm quests. BuildDisplay reuses grid children, creating extra ones from a
 * template detached at construction. It lists King's Path quests first, names each item with a
 * prefix, a three-digit index and the quest name, and maps each item to its quest set for clicks.
 * Items added after the first build get a timed pulsing highlight, and the list centres on the
 * last item. The focused item's index is stored in ClientProfile whenever the centred item changes
 * and is read back on Show.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class RealmQuestsPage : QuestsPage
    {
        // sec
        private const float HighlightTime = 5.0f;
        /// <summary>
        /// Index into the grid's OrderedItems. It is read from ClientProfile on Show, set when new
        /// items arrive, and updated when the user centres an item.
        /// </summary>
        private int m_focusIndex = 0;
        private readonly UIScrollView m_scrollView;
        private readonly GameObject m_realmQuestGrid;
        private readonly GameObject m_realmQuestTemplate;
        /// <summary>
        /// Keys are full grid item names such as "Quest_003:name"; values are the seconds of
        /// highlight left.
        /// </summary>
        private readonly Dictionary<string, float> m_highlightedItems = new Dictionary<string, float>();
        /// <summary>
        /// This is rebuilt on each BuildDisplay so that OnListItemClicked can find the quest set
        /// for a clicked item.
        /// </summary>
        private readonly Dictionary<GameObject, ActiveQuestObjectivesSet> m_realmQuestItemButtons = new Dictionary<GameObject, ActiveQuestObjectivesSet>();
        
        public RealmQuestsPage( QuestsInfoPanel questInfoPanel )
            : base( questInfoPanel )
        {            
            m_gameObject = Transform.FindIncludingInactive( "RealmQuestsPage" ).gameObject;
            m_realmQuestGrid = Transform.FindIncludingInactive( "RealmQuestGrid" ).gameObject;
            Transform containerBg = Transform.FindIncludingInactive( "Container" );
            m_scrollView = containerBg.GetComponent<UIScrollView>();

            // The readonly field has no initializer, so this branch always runs. The first grid
            // child becomes the template and is moved to the grid's parent, so it is not counted
            // or laid out as a list item.
            if( m_realmQuestTemplate == null )
            {
                m_realmQuestTemplate = m_realmQuestGrid.transform.GetChild( 0 ).gameObject;
                m_realmQuestTemplate.transform.parent = m_realmQuestGrid.transform.parent;
            }

            UICenterOnChild uiCenterOnChild = m_realmQuestGrid.GetComponent<UICenterOnChild>();
            if (uiCenterOnChild != null)
            {
                uiCenterOnChild.onCenterItemChanged = OnListCenterItemChanged;
            }

            // The template stays hidden; copies of it are activated in CreateOrUpdateListItems.
            NGUITools.SetActive( m_realmQuestTemplate, false );
        }

        public override void FrameStepUpdate()
        {
            base.FrameStepUpdate();

            Transform containerBg = Transform.FindIncludingInactive( "Container" );
            m_scrollView.RestrictWithinBounds( true, true, true );
            var panel = containerBg.GetComponent<UIPanel>();
            panel.clipping = UIDrawCall.Clipping.None;
            panel.clipping = UIDrawCall.Clipping.AlphaClip;

            UpdateHighlightedItems();
        }

        public override void Show( bool show )
        {            
            base.Show( show );
            if( show )
            {
                BuildDisplay();
            }
            // This runs after BuildDisplay and also on hide, so any focus index BuildDisplay set
            // is replaced by the stored profile value.
            m_focusIndex = ClientProfile.RealmQuestFocusIndex;            
        }

        protected override void BuildDisplay()
        {            
            // Both counts include hidden leftover children, so the added counts below grow only
            // when new children are created. Reactivated items count as zero added.
            int originalListSize = m_realmQuestGrid.transform.childCount;
            int originalKingsPathItemCount = KingsPathItemCount;

            var gridItems = CreateOrUpdateListItems();

            List<int> kingsPathQuestObjectiveSetIndices = new List<int>();
            List<int> normalQuestObjectiveSetIndices = new List<int>();
            for( int i = 0; i < ClientRealmState.ActiveRealmQuests.Count; i++ )
            {
                // A quest is treated as King's Path when its name contains "Kings_Path". Its item
                // then gets the "KingsPath_" prefix, which is what KingsPathItemCount counts.
                if (ClientRealmState.ActiveRealmQuests[i].Name.Contains( "Kings_Path" ))
                {
                    kingsPathQuestObjectiveSetIndices.Add( i );
                }                
                else
                {
                    normalQuestObjectiveSetIndices.Add( i );
                }
            }

            // listIndex runs across both loops, so King's Path items take the first slots and
            // normal quests follow. gridItems holds exactly ActiveRealmQuests.Count entries.
            int listIndex = 0;
            m_realmQuestItemButtons.Clear();
            for( int i = 0; i < kingsPathQuestObjectiveSetIndices.Count; ++i )
            {
                int questReferenceId = kingsPathQuestObjectiveSetIndices[i];
                InitialiseListItem( "KingsPath_", listIndex, gridItems[listIndex], ClientRealmState.ActiveRealmQuests[questReferenceId] );
                m_realmQuestItemButtons.Add( gridItems[listIndex].gameObject, ClientRealmState.ActiveRealmQuests[questReferenceId] );
                ++listIndex;
            }
            for( int i = 0; i < normalQuestObjectiveSetIndices.Count; ++i )
            {
                int questReferenceId = normalQuestObjectiveSetIndices[i];
                InitialiseListItem( "Quest_", listIndex, gridItems[listIndex], ClientRealmState.ActiveRealmQuests[questReferenceId] );
                m_realmQuestItemButtons.Add( gridItems[listIndex].gameObject, ClientRealmState.ActiveRealmQuests[questReferenceId] );
                ++listIndex;
            }

            // Counts are taken after renaming, so a reused item that switches kind shifts the
            // split. Example: 3 children before, 1 of them King's Path, and now 2 King's Path of 3
            // quests gives King's Path +1 and normal -1, a total of 0, so nothing is highlighted.
            int numKingsPathQuestsAdded = KingsPathItemCount - originalKingsPathItemCount;
            int numNormalQuestsAdded = m_realmQuestGrid.transform.childCount - originalListSize - numKingsPathQuestsAdded;
            // The final argument ensures new items are highlighted only when the grid already had
            // children, so the first population of the list is not highlighted.
            OnItemListUpdated( numNormalQuestsAdded, numKingsPathQuestsAdded, (originalListSize > 0) );

            // The scroll position is reset only when the vertical scrollbar is at or below the
            // top.
            if( m_scrollView.verticalScrollBar.value <= 0 )
            {
                m_scrollView.ResetPosition();
            }

            // update scroll bar after any item changes
            m_scrollView.UpdateScrollbars( true );
        }

        protected override ulong StateValue
        {
            get
            {
                if( ClientRealmState.ActiveRealmQuests == null ) return 0;

                // Uses the same bit layout as the battle page: set count from bit 48, completed
                // count from bit 32, target total from bit 16, and counter total in the low bits.
                // The totals are summed from each set's GetStateValues.
                ulong stateValue = (ulong)ClientRealmState.ActiveRealmQuests.Count << 48;
                ulong cc = 0;
                ulong ct = 0;
                ulong tt = 0;
                foreach( var set in ClientRealmState.ActiveRealmQuests )
                {
                    ulong objCompleteCount, objCounterCount, objTargetCount;
                    set.GetStateValues( out objCompleteCount, out objCounterCount, out objTargetCount );
                    cc += objCompleteCount;
                    ct += objCounterCount;
                    tt += objTargetCount;
                }
                stateValue |= cc << 32;
                stateValue |= tt << 16;
                stateValue |= ct;

                return stateValue;
            }
        }
                        
        private void OnItemListUpdated( int numNormalQuestsAdded, int numKingsPathQuestsAdded, bool highlightNewItems )
        {
            bool scrollToFocusIndex = false;

            // layout grid
            m_realmQuestGrid.GetComponent<UIGridExtended>().Reposition();

            // add new items to highlight
            if( highlightNewItems && (numNormalQuestsAdded + numKingsPathQuestsAdded) > 0 )
            {
                // Only the normal-quest count is passed, and AddHighlightItems takes that many
                // items from the end of OrderedItems. Example: 2 new normal quests highlight the
                // last two items. A zero or negative count highlights nothing.
                AddHighlightItems( numNormalQuestsAdded );                
                // Focus moves to the last child, a count that includes hidden items. Mathf.Max
                // keeps it at 0 for an empty grid.
                m_focusIndex = Mathf.Max( 0, m_realmQuestGrid.transform.childCount - 1 );
                scrollToFocusIndex = true;
            }

            // scroll to focused item or the first new one is added, if within bounds
            if( scrollToFocusIndex )
            {
                // Centring happens only if TryCenterOnItem finds an item at index 4 or beyond.
                TryCenterOnItem( m_focusIndex, false );
            }
        }

        /// <summary>
        /// Counts children whose name starts with "Kings", which only the "KingsPath_" prefix
        /// produces. Hidden children still carry their old names and are included.
        /// </summary>
        private int KingsPathItemCount
        {
            get
            {
                int count = 0;
                for( int i = 0; i < m_realmQuestGrid.transform.childCount; ++i )
                {
                    if( m_realmQuestGrid.transform.GetChild( i ).name.StartsWith( "Kings" ) )
                    {
                        ++count;
                    }
                }
                return count;
            }
        }

        private void UpdateHighlightedItems()
        {
            // clear grid item overlay
            List<Transform> gridItems = m_realmQuestGrid.GetComponent<UIGridExtended>().OrderedItems;
            foreach( Transform item in gridItems )
            {
                // Every item is first reset to no brightness, so only items still in the highlight
                // list are brightened below in this frame.
                ClientRealmState.UIManager.BrightenSpritesRecursive( item.gameObject, 0.0f );
            }

            // update items
            Dictionary<string, float> updatedItems = new Dictionary<string, float>( m_highlightedItems );
            foreach( var item in updatedItems )
            {
                m_highlightedItems[item.Key] -= Time.deltaTime;
                float remainingTime = m_highlightedItems[item.Key];
                if( remainingTime <= 0 )
                {
                    // item highlight hasn't yet been added
                    GameObject questItem = GetItemByQuestName( item.Key );
                    // An expired entry is removed only once its item is found. Until then it stays
                    // in the dictionary with its time still falling.
                    if( questItem != null )
                    {
                        m_highlightedItems.Remove( item.Key );
                        ClientRealmState.UIManager.BrightenSpritesRecursive( questItem, 0.0f );
                    }
                }
                else
                {
                    // highlight item
                    GameObject questItem = GetItemByQuestName( item.Key );
                    if( questItem != null )
                    {
                        // The brightness is sin(pi times the fractional part of the remaining
                        // time). Example: 4.5 s left gives sin(pi/2) = 1, full brightness, while
                        // 4.0 s gives 0.
                        ClientRealmState.UIManager.BrightenSpritesRecursive( questItem, Mathf.Sin( Mathf.PI * ( remainingTime % 1.0f ) ) );
                    }
                }
            }
        }

        private GameObject GetItemByQuestName( string questName )
        {
            // name is prefixed with an index to make the quest name unique
            List<Transform> gridItems = m_realmQuestGrid.GetComponent<UIGridExtended>().OrderedItems;
            foreach( var gridItem in gridItems )
            {
                // Only the text after the first ':' is compared, so "Quest_002:X" matches
                // "Quest_005:X" and an item still matches after its index changes. Every grid item
                // name must contain a ':'.
                if( gridItem.name.Split( ':' )[1]  == questName.Split( ':' )[1] )
                {
                    return gridItem.gameObject;
                }
            }

            return null;
        }

        private void AddHighlightItems( int newItemCount = 0 )
        {
            List<Transform> gridItems = m_realmQuestGrid.GetComponent<UIGridExtended>().OrderedItems;
            for( int i = 0; i < newItemCount; ++i )
            {
                // add item name ( w/ index to make unique ) to highlight list
                GameObject gridItem = gridItems[gridItems.Count - 1 - i].gameObject;
                // A name already in the list keeps its remaining time instead of being reset.
                if( !m_highlightedItems.ContainsKey( gridItem.name ) )
                {
                    m_highlightedItems.Add( gridItem.name, HighlightTime );
                }
            }
        }

        private bool TryCenterOnItem( int itemIndex, bool immediate )
        {
            UICenterOnChild uiCenterOnChild = m_realmQuestGrid.GetComponent<UICenterOnChild>();
            if( uiCenterOnChild != null )
            {
                int index = 0;
                // Direct children are enumerated, hidden ones included, so indices match the child
                // order used when setting m_focusIndex.
                foreach( Transform child in m_realmQuestGrid.transform )
                {
                    // centre on the item if it's available in list
                    if( index == itemIndex )
                    {
                        // Returns false when there is no UICenterOnChild, when the index is not
                        // found, or when it is below 4. Example: with focus index 2 the loop
                        // breaks and nothing is centred.
                        if( index >= 4 )
                        {
                            // HACK: wait until we have enough items to scroll down, so we render correctly
                            uiCenterOnChild.CenterOn( child, immediate );
                            return true;
                        }
                        break;
                    }
                    ++index;
                }
            }
            return false;
        }

        private void OnListCenterItemChanged()
        {
            // set centred item as the main quest
            GameObject centredItemObj = m_realmQuestGrid.GetComponent<UICenterOnChild>().centeredObject;
            if( centredItemObj != null )
            {
                // NOTE: need to iterate to find element, but appears Transform list is ordered correctly
                m_focusIndex = 0;
                List<Transform> gridItems = m_realmQuestGrid.GetComponent<UIGridExtended>().OrderedItems;
                for( int i = 0; i < gridItems.Count; ++i )
                {
                    if( centredItemObj == gridItems[i].gameObject )
                    {
                        m_focusIndex = i;
                        break;
                    }
                }
                ClientProfile.RealmQuestFocusIndex = m_focusIndex;
            }
        }

        private void InitialiseListItem( string namePrefix, int listIndex, Transform listItem, ActiveQuestObjectivesSet questObjectiveSet )
        {
            // NOTE: need to prefix name with index to ensure grid items update when re-ordering
            // make this a 3-digit number to allow for many items
            listItem.name = namePrefix + listIndex.ToString( "000:" ) + questObjectiveSet.Name;             

            // quest name
            string localisedInstruction = LanguageManager.GetLocalizedString( questObjectiveSet.Name );
            listItem.FindIncludingInactive( "Instruction" ).GetComponent<UILabel>().text = localisedInstruction;

            // icon
            listItem.FindIncludingInactive( "Icon" ).GetComponent<UISprite>().spriteName = IconTypeInfo.GetIconSpriteName( questObjectiveSet.IconType );

            // update icon backgrounds and number
            listItem.FindIncludingInactive( "GoldBackground" ).gameObject.SetActive( questObjectiveSet.IsKingsPathQuest );
            listItem.FindIncludingInactive( "CountBackground" ).gameObject.SetActive( !questObjectiveSet.IsKingsPathQuest );
            UILabel countLabel = listItem.FindIncludingInactive( "Count" ).GetComponent<UILabel>();
            // Only the first objective's progress is shown, so every set needs at least one
            // objective.
            countLabel.text = questObjectiveSet.Objectives[0].Counter.ToString() + "/" + questObjectiveSet.Objectives[0].TargetCount;
            // The count label shows only when TargetCount >= minCountValue. Example: target 2 is
            // shown for a normal quest, but hidden when the set has a HaveConnectedTowns
            // objective, because the minimum rises to 3. Target 1 is always hidden.
            int minCountValue = 2; // don't display target count, when < 2
            if (questObjectiveSet.HasObjective( QuestObjectiveType.HaveConnectedTowns )
                && questObjectiveSet.Objectives[0].TargetCount <= 2)
            {
                minCountValue++;    // also don't display target count of 2, for connect kings path quest
            }
            NGUITools.SetActive( countLabel.gameObject, questObjectiveSet.Objectives[0].TargetCount >= minCountValue );
        }

        private List<Transform> CreateOrUpdateListItems()
        {
            List<Transform> results = new List<Transform>();            
            int targetCount = ClientRealmState.ActiveRealmQuests.Count;

            // hide unnecessary elements
            for( int i = 0; i < m_realmQuestGrid.transform.childCount; ++i )
            {
                Transform listItem = m_realmQuestGrid.transform.GetChild( i );  // manually iterate over child elements to allow repositioning
                // Surplus children are hidden rather than destroyed so they can be reused. They
                // keep their last names.
                NGUITools.SetActive( listItem.gameObject, i < targetCount );
                if( i < targetCount )
                {
                    results.Add( listItem );
                }
            }

            // create missing elements
            for( int i = m_realmQuestGrid.transform.childCount; i < targetCount; ++i )
            {
                GameObject listItem = NGUITools.AddChild( m_realmQuestGrid, m_realmQuestTemplate );
                // The click handler is attached only when an item is created; reused items keep
                // theirs.
                listItem.GetComponent<UIButtonClick>().OnClicked = OnListItemClicked;
                NGUITools.SetActive( listItem.gameObject, true );
                results.Add( listItem.transform );
            }

            return results;
        }

        private void OnListItemClicked( GameObject button )
        {
            GamePanelManager panelManager = ClientRealmState.UIManager.GamePanelManager;
            // An open details panel is closed first. The clicked item's quest set is then found in
            // the map rebuilt by BuildDisplay.
            if( panelManager.ActivePanelType == GamePanelType.QuestDetailsPanel )
            {
                panelManager.HideCurrentPanel( false );
            }
            ClientRealmState.UIManager.GamePanelManager.TryShowQuestDetailsPanel( m_realmQuestItemButtons[button] ); 
        }
    }
}
