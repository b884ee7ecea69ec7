/*
 * Runs the army setup screen: a scrolling list of every available unit, split into sections, next
 * to a 3x3 grid of army cards that the player fills by dragging or tapping. Edits go into a local
 * copy of the assigned units, m_localArmyConfig. Before a placement or swap, the move is checked
 * with MilitaryConfig.IsValidArmyConfig, and ApplyChanges pushes the copy to the realm after each
 * finished move, removal or disband. Setup must run before the per-frame PanelFrameStepUpdate,
 * because it loads the locked slots and creates the rows that the update, the drag callbacks and
 * the custom sort read. Each frame the update compares the available units with a cached snapshot
 * and rebuilds section membership when they differ. It then recolours rows, repaints cards and
 * buttons, and advances the flash, fade, ghost-move and scroll animations.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The public StartDrag, ReleaseDrag, UpdateDrag and OnHoverSlot are the entry points for drag
    /// and hover. The constructor hands this panel to each card's MilitaryUnitButton and drop item,
    /// and AddUnitToList does the same for every list row.
    /// </summary>
    public class ArmySetupPanel : GamePanel
    {
        /// <summary>
        /// Marks "no unit" for the selection, for empty drop items and in SelectedUnit's setter.
        /// Because it is negative, it fails the id &gt;= 0 checks in SetSelectedUnit and
        /// OnDropItemClicked.
        /// </summary>
        private const int UnitIDNone = -1;

        /// <summary>
        /// The integer value becomes the first character of each row's transform name in
        /// UpdateItemInList. This matches the 000, 100 and 200 prefixes of the separators, so
        /// SortUnitList recovers the section by dividing the first three characters by 100.
        /// </summary>
        private enum ListSectionType
        {
            RequiresAttention = 0,
            MilitiaUnits = 1,
            RecruitedUnits = 2,
        }

        /// <summary>
        /// The current interaction. Taps on a list row or a card set the tapping states, and
        /// StartDrag sets the dragging states. UpdateDropButtons uses the state to enable cards,
        /// and OnDropItemClicked uses it to decide whether a tap selects a unit or places one.
        /// Finished placements, ReleaseDrag and background clicks return it to Idle.
        /// </summary>
        private enum ActionType
        {
            Idle = 0,
            TappingScrollList = 1,
            TappingButtonGrid = 2,
            DraggingScrollList = 3,
            DraggingButtonGrid = 4,
        }

        /// <summary>
        /// Declaration order must match the order the constructor adds header buttons.
        /// UpdateHeaderButtons whitens the button whose index equals the cast value, e.g. Skill (3)
        /// lights the fourth button, Header3.5.
        /// </summary>
        private enum UnitListSortType
        {
            Name,
            Rank,
            Attribs,
            Skill,
            XP,
            Status
        }

        /// <summary>
        /// SortUnitList computes every column so that Decending puts larger values, or later
        /// strings, first. Ascending only negates that result.
        /// </summary>
        private enum UnitListSortMode
        {
            Ascending,
            Decending
        }

        /// <summary>
        /// Widgets of one row in the scrolling list. AddUnitToList clones them from the hidden
        /// template and stores them per unit ID in m_unitDictionary.
        /// </summary>
        private class ListItem
        {
            public Transform Transform;
            public UISprite Background;
            public UISprite UnitIcon;
            public UILabel Name;
            public UILabel Experience;
            public UILabel Stats;
            public UISprite Skill;
            public UILabel Status;
            public MilitaryUnitDragDropItem DragItem;
            public UILabel RankLabel;
        }

        /// <summary>
        /// A spare portrait that flies between two cards while PullItemsDown shifts a unit forward.
        /// Used stays true from launch until PanelFrameStepUpdate ends its move, so the pool does
        /// not hand the same ghost out twice.
        /// </summary>
        private class GhostItem
        {
            public UISprite UnitIcon;
            public float AnimationTimer;
            public Vector3 StartPosition;
            public Vector3 EndPosition;
            public bool Used;
        }

        /// <summary>
        /// Elapsed time and duration in seconds of the scroll-bar tween. ScrollTo recomputes the
        /// duration from the distance, and Setup restores these starting values.
        /// </summary>
        private float m_animatedScrollTimer = 1.0f;
        private float m_animatedScrollTimeLenght = 0.3f;

        /// <summary>
        /// The list starts sorted by stats, largest first.
        /// </summary>
        private UnitListSortType m_unitListSortType = UnitListSortType.Attribs;
        private UnitListSortMode m_unitListSortMode = UnitListSortMode.Decending;
        private readonly List<UIButton> m_headerButtons = new List<UIButton>();

        /// <summary>
        /// Cards playing the short overbright flash after a unit lands on them. SetUnitInSlot adds
        /// a card when animating, and PanelFrameStepUpdate drops it once its FlashingTimer reaches
        /// the configured length.
        /// </summary>
        private readonly List<UIArmyLayout.UnitSlot> m_highlightingSurfaces = new List<UIArmyLayout.UnitSlot>();

        /// <summary>
        /// Open state of the three list sections; a closed section hides its rows. SetSelectedUnit
        /// reopens the section of a newly selected unit, and Setup can collapse the militia
        /// section.
        /// </summary>
        private bool m_unitsListMilitiaSectionOpen = true;
        private bool m_unitsListAssignedSectionOpen = true;
        private bool m_unitsListAvailableSectionOpen = true;

        private readonly GameObject m_exitGameObject;
        /// <summary>
        /// Pulls move non-artillery units from column x + 1 toward column x, and only column-2
        /// cards carry an artillery icon.
        /// </summary>
        private readonly UIArmyLayout.UnitSlot[,] m_dropButtons = new UIArmyLayout.UnitSlot[3,3]; // [X][Y]
        /// <summary>
        /// The floating copy shown under the pointer while dragging. It is built on the panel root
        /// rather than on a card, so it is not part of m_dropButtons.
        /// </summary>
        private readonly UIArmyLayout.UnitSlot m_dragItem;
        /// <summary>
        /// Origin card of the unit being moved, read by the swap check, the row pull and the
        /// put-back paths. SetSelectedUnit and RemoveUnitfromDropButtons set both coordinates to
        /// -99, which matches no card: GetUnitInSlot finds nothing there, and a pull on row -99
        /// does nothing.
        /// </summary>
        private readonly MilitaryConfig.ArmyUnitConfig m_armySlotInTheAir = new MilitaryConfig.ArmyUnitConfig();

        /// <summary>
        /// Snapshot of GetAvailableUnits from the last rebuild. Each update compares it with the
        /// live list, entry by entry, to decide whether to rebuild.
        /// </summary>
        private readonly List<MilitaryConfig.Unit> m_unitsCache = new List<MilitaryConfig.Unit>();
        /// <summary>
        /// Units that cannot battle right now. This list overlaps the three section lists, and its
        /// rows are refreshed every frame so the healing countdown keeps running.
        /// </summary>
        private readonly List<int> m_unitsInWoundedList = new List<int>();
        /// <summary>
        /// BuildUnitsList puts each available unit in exactly one of assigned, militia or
        /// recruited, checked in that order.
        /// </summary>
        private readonly HashSet<int> m_unitsInAssignedList = new HashSet<int>();
        private readonly List<int> m_unitsInMilitiaList = new List<int>();
        private readonly List<int> m_unitsInAvailableList = new List<int>();
        /// <summary>
        /// Rows whose unit no longer exists are destroyed by BuildUnitsList.
        /// </summary>
        private readonly Dictionary<int, ListItem> m_unitDictionary = new Dictionary<int, ListItem>(); // [key: id]

        /// <summary>
        /// Maps each card transform to its slot; filled once in the constructor.
        /// </summary>
        private readonly Dictionary<Transform, UIArmyLayout.UnitSlot> m_cardDictionary = new Dictionary<Transform, UIArmyLayout.UnitSlot>();
        /// <summary>
        /// Working copy of the assigned units, read by every grid query: GetUnitInSlot,
        /// GetSlotWithUnit and IsUnitInArmy. ApplyChanges pushes it to MilitaryConfig and issues
        /// the army order. SetUnitInSlot clears the target slot before adding, so it leaves at most
        /// one entry per slot.
        /// </summary>
        private readonly List<MilitaryConfig.ArmyUnitConfig> m_localArmyConfig = new List<MilitaryConfig.ArmyUnitConfig>();
        /// <summary>
        /// Cards fading out after an animated removal. While a card is in this set,
        /// UpdateDropButtons neither repaints it nor cleans it.
        /// </summary>
        private readonly HashSet<UIArmyLayout.UnitSlot> m_clearingItems = new HashSet<UIArmyLayout.UnitSlot>();
        /// <summary>
        /// Nine ghosts, one per card, found in the constructor. m_movingItems maps each destination
        /// card to the ghost flying toward it, and UpdateDropButtons keeps that card clean until
        /// the ghost lands.
        /// </summary>
        private readonly List<GhostItem> m_movingItemsPool = new List<GhostItem>();
        private readonly Dictionary<UIArmyLayout.UnitSlot, GhostItem> m_movingItems = new Dictionary<UIArmyLayout.UnitSlot, GhostItem>();
        /// <summary>
        /// Separator rows live in the same grid as unit rows. Their 000, 100 and 200 name prefixes
        /// let SortUnitList put each one at the head of its section.
        /// </summary>
        private readonly Transform m_attentionSeparator;
        private readonly Transform m_militiaSeparator;
        private readonly Transform m_recruitedSeparator;

        private readonly Transform m_uiItemTransform;
        private readonly Transform m_uiDetailsTransform;
        private readonly Transform m_uiLocateTransform;
        private readonly Transform m_uiHealAllTransform;
        private readonly Transform m_uiHealTransform;
        private readonly UIScrollView m_uiScrollView;
        private readonly UIPanel m_uiPanel;
        private readonly Transform m_uiGridTransform;
        private readonly Transform m_uiScrollViewTransform;
        private readonly UIGridExtended m_uiGrid;
        private readonly UILabel m_healSingleValue;
        private readonly UILabel m_healAllValue;
        private readonly UISprite m_healSingleIcon;
        private readonly UISprite m_healAllIcon;

        /// <summary>
        /// Arrow on each separator: rotated -90 degrees about Z while its section is open and 90
        /// while closed.
        /// </summary>
        private readonly Transform m_attentionPip;
        private readonly Transform m_militiaPip;
        private readonly Transform m_recruitedPip;

        private readonly UIGridExtended m_buttonGrid;
        private readonly Transform m_disbandTransform;

        /// <summary>
        /// m_currentSelectedId drives row highlighting and the card logic, while m_selectedUnitID
        /// backs the SelectedUnit property. SetSelectedUnit writes the same ID to both.
        /// </summary>
        private int m_currentSelectedId;
        private int m_selectedUnitID;

        private ActionType m_actionType;
        /// <summary>
        /// The card under the pointer while a unit is being placed. While it is set and the state
        /// is not Idle, its highlight and portrait pulse with m_hoveringTimer.
        /// </summary>
        private UIArmyLayout.UnitSlot m_hoveringSurface;
        private float m_hoveringTimer;

        /// <summary>
        /// Number of grid entries removed when the drag began. If it is above zero and the drop
        /// hits no card, the unit goes back to its origin.
        /// </summary>
        private int m_deletedItemsInDropSurface;

        /// <summary>
        /// Scroll-bar value saved on exit or when opening customisation. It is re-applied on the
        /// first update after Setup.
        /// </summary>
        private float m_lastScrollValue;

        /// <summary>
        /// Unit picked up by StartDrag and cleared by ReleaseDrag.
        /// </summary>
        private MilitaryConfig.Unit m_unlockDraggedUnit;
        private readonly AdvanceConfirmationPanel m_confirmationPanel;

        /// <summary>
        /// Slots the player cannot use yet, read from ClientRealmState in Setup. IsSlotUnlocked and
        /// the validity checks iterate it, so Setup must run first.
        /// </summary>
        private IntVector2[] m_lockedSlots;
        /// <summary>
        /// Frame counter for re-applying m_lastScrollValue; the end of Setup resets it to 0.
        /// </summary>
        private int m_absoluteScrolling;
        /// <summary>
        /// Start and target of the scroll-bar tween, as scroll-bar values.
        /// </summary>
        private float m_animatedScrollNewPosition;
        private float m_animatedScrollOldPosition;
        private bool m_animatingScrollView;

        /// <summary>
        /// Set after PostRealmDeserialization re-runs Setup, so later deserializations do not
        /// rebuild again until Setup clears it.
        /// </summary>
        private bool m_reinitialised;
        private bool m_dirty;
        /// <summary>
        /// Extra rebuilds to run in a row after a change. While it is positive, each dirty update
        /// decrements it and keeps m_dirty set.
        /// </summary>
        private int m_dirtyTimes;

        /// <summary>
        /// Looks up every widget by name, wires the click handlers, and builds the nine cards and
        /// nine ghosts. The unit list stays empty until Setup.
        /// </summary>
        public ArmySetupPanel(GamePanelManager panelManager) : base(
            panelManager,
            GamePanelType.ArmySetupPanel)
        {
            m_confirmationPanel = (AdvanceConfirmationPanel)panelManager.GetPanel(GamePanelType.AdvanceConfirmationPanel);

            // Each header label is also a sort button. The order they are added to m_headerButtons
            // must follow UnitListSortType.
            var headersTransform = TransformHelpers.FindIncludingInactive(Transform, "Headers");

            var header1Text = InitialiseLabel("Header1", LocalizedStringID.ArmySetup_Header_Unit, headersTransform);
            header1Text.GetComponent<UIButtonClick>().OnClicked = OnNameHeaderClicked;
            m_headerButtons.Add(header1Text.GetComponent<UIButton>());

            var header2Text = InitialiseLabel("Header2", LocalizedStringID.ArmySetup_Header_Rank, headersTransform);
            header2Text.GetComponent<UIButtonClick>().OnClicked = OnRankHeaderClicked;
            m_headerButtons.Add(header2Text.GetComponent<UIButton>());

            var header3Text = InitialiseLabel("Header3", LocalizedStringID.ArmySetup_Header_Statistics, headersTransform);
            header3Text.GetComponent<UIButtonClick>().OnClicked = OnAttribsHeaderClicked;
            m_headerButtons.Add(header3Text.GetComponent<UIButton>());

            var header3_5Text = InitialiseLabel("Header3.5", LocalizedStringID.UnitCustomise_SubHeader_Skills, headersTransform);
            header3_5Text.GetComponent<UIButtonClick>().OnClicked = OnSkillHeaderClicked;
            m_headerButtons.Add(header3_5Text.GetComponent<UIButton>());

            var header4Text = InitialiseLabel("Header4", LocalizedStringID.ArmySetup_Header_EXP, headersTransform);
            header4Text.GetComponent<UIButtonClick>().OnClicked = OnXPHeaderClicked;
            m_headerButtons.Add(header4Text.GetComponent<UIButton>());

            var header5Text = InitialiseLabel("Header5", LocalizedStringID.ArmySetup_Header_Status, headersTransform);
            header5Text.GetComponent<UIButtonClick>().OnClicked = OnStatusHeaderClicked;
            m_headerButtons.Add(header5Text.GetComponent<UIButton>());

            // Clicking the panel background clears the selection, except during the tutorial.
            Transform bgTransform = TransformHelpers.FindIncludingInactive(Transform, "ArmySetupPanel");
            bgTransform.GetComponent<UIButtonClick>().OnClicked = (OnBackgroundClicked);

            m_exitGameObject = TransformHelpers.FindIncludingInactive(Transform, "Confirm").gameObject;
            m_exitGameObject.GetComponent<UIButtonClick>().OnClicked = (OnExitClicked);

            m_uiScrollViewTransform = TransformHelpers.FindIncludingInactive(Transform, "Container");
            m_uiPanel = m_uiScrollViewTransform.GetComponent<UIPanel>();
            m_uiScrollView = m_uiScrollViewTransform.GetComponent<UIScrollView>();

            m_uiGridTransform = TransformHelpers.FindIncludingInactive(Transform, "Grid");
            m_uiGrid = m_uiGridTransform.gameObject.GetComponent<UIGridExtended>();
            // Each Reposition orders rows with SortUnitList. The template row found next is hidden
            // and only used for cloning.
            m_uiGrid.CustomSort = SortUnitList;
            m_uiItemTransform = TransformHelpers.FindIncludingInactive(m_uiGridTransform, "Item");
            NGUITools.SetActive(m_uiItemTransform.gameObject, false);

            m_attentionSeparator = TransformHelpers.FindIncludingInactive(m_uiGridTransform, "000 AttentionSeparator");
            m_militiaSeparator = TransformHelpers.FindIncludingInactive(m_uiGridTransform, "100 BasicSeparator");
            m_recruitedSeparator = TransformHelpers.FindIncludingInactive(m_uiGridTransform, "200 RecruitedSeparator");

            m_attentionPip = TransformHelpers.FindIncludingInactive(m_attentionSeparator, "Pip");
            m_militiaPip = TransformHelpers.FindIncludingInactive(m_militiaSeparator, "Pip");
            m_recruitedPip = TransformHelpers.FindIncludingInactive(m_recruitedSeparator, "Pip");

            TransformHelpers.FindIncludingInactive(m_attentionSeparator, "Label").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Categories_RequiresAttention);
            TransformHelpers.FindIncludingInactive(m_militiaSeparator, "Label").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Categories_BasicUnits);
            TransformHelpers.FindIncludingInactive(m_recruitedSeparator, "Label").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Categories_RecruitedUnits);

            m_attentionSeparator.GetComponent<UIButtonClick>().OnClicked = (ToggleOpenSectionAttentionItems);
            m_militiaSeparator.GetComponent<UIButtonClick>().OnClicked = (ToggleOpenSectionMilitiaItems);
            m_recruitedSeparator.GetComponent<UIButtonClick>().OnClicked = (ToggleOpenSectionRecruitedItems);

            // These centre buttons act on the selected unit; UpdateButtons enables, shows and
            // repositions them every frame.
            m_buttonGrid = TransformHelpers.FindIncludingInactive(Transform, "CenterButtons").GetComponent<UIGridExtended>();
            m_uiDetailsTransform = TransformHelpers.FindIncludingInactive(m_buttonGrid.transform, "0Details");
            m_uiLocateTransform = TransformHelpers.FindIncludingInactive(m_buttonGrid.transform, "1Locate");
            m_uiHealTransform = TransformHelpers.FindIncludingInactive(m_buttonGrid.transform, "2Heal");
            m_uiHealAllTransform = TransformHelpers.FindIncludingInactive(m_buttonGrid.transform, "3HealAll");

            m_healSingleValue = TransformHelpers.FindIncludingInactive(m_uiHealTransform, "HealValue").GetComponent<UILabel>();
            m_healSingleIcon = TransformHelpers.FindIncludingInactive(m_uiHealTransform, "HealIcon").GetComponent<UISprite>();
            m_healAllValue = TransformHelpers.FindIncludingInactive(m_buttonGrid.transform, "HealAllValue").GetComponent<UILabel>();
            m_healAllIcon = TransformHelpers.FindIncludingInactive(m_buttonGrid.transform, "HealAllIcon").GetComponent<UISprite>();

            m_healSingleIcon.spriteName = IconTypeInfo.GetIconSpriteName(IconType.Gold);
            m_healAllIcon.spriteName = IconTypeInfo.GetIconSpriteName(IconType.Gold);

            InitialiseLabel("Label", LocalizedStringID.UI_Action_Customise, m_uiDetailsTransform);
            InitialiseLabel("Label", LocalizedStringID.Masters_Action_Locate, m_uiLocateTransform);
            InitialiseLabel("Label", LocalizedStringID.UI_Action_ReinforceAll, m_uiHealAllTransform);
            InitialiseLabel("Label", LocalizedStringID.UI_Action_Reinforce, m_uiHealTransform);

            m_uiDetailsTransform.GetComponent<UIButtonClick>().OnClicked = (OnUpgradeClicked);
            m_uiLocateTransform.GetComponent<UIButtonClick>().OnClicked = (OnLocateClicked);
            m_uiHealAllTransform.GetComponent<UIButtonClick>().OnClicked = (OnHealAllClicked);
            m_uiHealTransform.GetComponent<UIButtonClick>().OnClicked = (OnHealClicked);

            // Disabled buttons still report clicks here, so the player gets a message saying why
            // the action is unavailable.
            m_uiDetailsTransform.GetComponent<UIButtonClick>().OnClickedDisabled = (OnDetailsClickedWhenDisabled);
            m_uiLocateTransform.GetComponent<UIButtonClick>().OnClickedDisabled = (OnLocateClickedWhenDisabled);
            m_uiHealAllTransform.GetComponent<UIButtonClick>().OnClickedDisabled = (OnHealAllClickedWhenDisabled);
            m_uiHealTransform.GetComponent<UIButtonClick>().OnClickedDisabled = (OnHealClickedWhenDisabled);

            m_dragItem = new UIArmyLayout.UnitSlot(Transform);
            m_cardDictionary.Clear();
            m_movingItemsPool.Clear();
            // Each flat index 0..8 maps to a column and row through GetCoordinateFromIndex. The
            // card and its ghost share that index in their object names.
            for(int flatIndex = 0; flatIndex < 9; flatIndex++)
            {
                UIArmyLayout.GetCoordinateFromIndex(flatIndex, out int x, out int y);
                var unitTransform = TransformHelpers.FindIncludingInactive(Transform, "card" + flatIndex);
                // On small screens the remove button takes the configured extra scale; otherwise
                // it stays at 1.
                float removeButtonScale = Client.IsSmallScreen ? Client.DisplaySettings.SmallScreenSettings.AdditionalSetupRemoveButtonScale : 1f;
                var unitSlot = new UIArmyLayout.UnitSlot(unitTransform, flatIndex, removeButtonScale);
                // Only column-2 cards get an artillery icon. The other cards keep ArtilleryIcon
                // null, which Setup checks before toggling it.
                if (x == 2)
                {
                    unitSlot.ArtilleryIcon = TransformHelpers.FindIncludingInactive(unitTransform, "catapult").GetComponent<UISprite>();
                }
                unitTransform.GetComponent<UIButtonClick>().OnClicked = OnDropItemClicked;
                unitTransform.GetComponent<MilitaryUnitButton>().Setup(this, unitSlot);

                unitSlot.RemoveButton.GetComponent<UIButtonClick>().OnClicked = OnRemoveClicked;
                m_dropButtons[x, y] = unitSlot;
                // Cards start empty and tagged ButtonGrid, so StartDrag reads the origin
                // coordinates from the card's drop surface.
                m_dropButtons[x, y].DropItem.ArmySetupPanel = this;
                m_dropButtons[x, y].DropItem.UnitID = UnitIDNone;
                m_dropButtons[x, y].DropItem.Type = MilitaryUnitDragDropItem.ItemType.ButtonGrid;
                NGUITools.SetActive(m_dropButtons[x, y].RemoveButton.gameObject, true);
                m_cardDictionary.Add(unitTransform, unitSlot);

                // Ghosts start hidden and free.
                var ghostItem = new GhostItem
                {
                    UnitIcon = TransformHelpers.FindIncludingInactive(Transform, "ghost" + flatIndex).GetComponent<UISprite>(),
                    Used = false,
                };
                NGUITools.SetActive(ghostItem.UnitIcon.gameObject, false);
                m_movingItemsPool.Add(ghostItem);
            }
            // Clears the selection and sets the origin to -99. No section opens, because the ID is
            // negative.
            SetSelectedUnit(UnitIDNone);

            m_disbandTransform = TransformHelpers.FindIncludingInactive(Transform, "4Disband");
            TransformHelpers.FindIncludingInactive(m_disbandTransform, "Label").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.UI_Action_Disband);
            m_disbandTransform.GetComponent<UIButtonClick>().OnClicked = OnDisbandClick;
            m_disbandTransform.GetComponent<UIButtonClick>().OnClickedDisabled = OnDisbandClickedWhenDisabled;
        }

        /// <summary>
        /// Name of the first row, in dictionary enumeration order, whose unit is Swordsmen. Rows
        /// whose unit no longer exists are skipped. Returns an empty string when there is no such
        /// row or the list is not built yet.
        /// </summary>
        public string SwordsmenItemName
        {
            get
            {
                foreach (var itemPair in m_unitDictionary)
                {
                    var unit = ClientRealmState.MilitaryConfig.GetUnit(itemPair.Key);
                    if (unit != null)
                    {
                        if (unit.Type == UnitType.Swordsmen)
                        {
                            return itemPair.Value.Transform.name;
                        }
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Re-runs Setup once when the realm's military config is dirty after deserialization.
        /// Setup clears m_reinitialised, so setting it afterwards blocks further re-runs until
        /// Setup is called again from elsewhere.
        /// </summary>
        public override void PostRealmDeserialization(int ackID)
        {
            if (!m_reinitialised && ClientRealmState.MilitaryConfig.Dirty)
            {
                Setup();
                m_reinitialised = true;
                // With 2, the next three updates each rebuild the list: 2 becomes 1, 1 becomes 0,
                // then 0 clears m_dirty.
                m_dirtyTimes = 2;
            }
        }

        /// <summary>
        /// Follows the same rule as ChangeSortType with Name starting Ascending: a repeat click
        /// flips the direction, and switching to Name sorts A to Z.
        /// </summary>
        private void OnNameHeaderClicked(GameObject button)
        {
            if (m_unitListSortType == UnitListSortType.Name)
            {
                m_unitListSortMode = m_unitListSortMode == UnitListSortMode.Decending ? UnitListSortMode.Ascending : UnitListSortMode.Decending;
            }
            else
            {
                m_unitListSortType = UnitListSortType.Name;
                m_unitListSortMode = UnitListSortMode.Ascending;
            }
            m_uiGrid.Reposition();
        }

        private void OnRankHeaderClicked(GameObject button)
        {
            ChangeSortType(UnitListSortType.Rank, UnitListSortMode.Decending);
        }

        private void OnAttribsHeaderClicked(GameObject button)
        {
            ChangeSortType(UnitListSortType.Attribs, UnitListSortMode.Decending);
        }

        private void OnSkillHeaderClicked(GameObject button)
        {
            ChangeSortType(UnitListSortType.Skill, UnitListSortMode.Decending);
        }

        private void OnXPHeaderClicked(GameObject button)
        {
            ChangeSortType(UnitListSortType.XP, UnitListSortMode.Decending);
        }

        /// <summary>
        /// Status starts Ascending, so SortUnitList's "ZZ" placeholder puts artillery after most
        /// status text.
        /// </summary>
        private void OnStatusHeaderClicked(GameObject button)
        {
            ChangeSortType(UnitListSortType.Status, UnitListSortMode.Ascending);
        }

        /// <summary>
        /// Clicking the active column flips the direction, and a new column starts in startMode.
        /// Reposition then re-sorts the rows through SortUnitList.
        /// </summary>
        private void ChangeSortType(UnitListSortType newSortType, UnitListSortMode startMode)
        {
            if (m_unitListSortType == newSortType)
            {
                m_unitListSortMode = m_unitListSortMode == UnitListSortMode.Decending ? UnitListSortMode.Ascending : UnitListSortMode.Decending;
            }
            else
            {
                m_unitListSortType = newSortType;
                m_unitListSortMode = startMode;
            }
            m_uiGrid.Reposition();
        }

        /// <summary>
        /// Hides this panel and asks for confirmation, with a message for artillery or for other
        /// units. It relies on SelectedUnit being set, since UpdateButtons shows the disband button
        /// only while a non-militia unit is selected.
        /// </summary>
        private void OnDisbandClick(GameObject button)
        {
            GamePanelManager.HideCurrentPanel(false);

            var disbandMessage = LanguageManager.GetLocalizedString(UnitTypeInfo.IsArtillery(SelectedUnit.Type) ? LocalizedStringID.ArmySetup_Disband_ArtilleryMessage : LocalizedStringID.ArmySetup_Disband_UnitMessage);
            var confirmButtonString = LanguageManager.GetLocalizedString(LocalizedStringID.UI_Action_Confirm);
            var confirmPanel = new ConfirmDisbandUnitPanelInitialiser(LanguageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Disband_Title), disbandMessage, confirmButtonString, SelectedUnit.Type, SelectedUnit.RankIndex, OnDisbandConfirmed, OnDisbandCanceled);
            GamePanelManager.TryShowConfirmDisbandUnitPanel(confirmPanel);
        }

        /// <summary>
        /// Captures SelectedUnit before SetSelectedUnit(UnitIDNone) clears it. The unit leaves the
        /// grid, with its row pulled forward, and then the list. ApplyChanges pushes the smaller
        /// army before the disband order is issued. The army tab then reopens with extra rebuilds
        /// queued.
        /// </summary>
        private void OnDisbandConfirmed(GameObject button)
        {
            RemoveUnlockHighlight();
            var id = SelectedUnit;
            var slotWithUnit = GetSlotWithUnit(id.ID);
            if (slotWithUnit != null)
            {
                // Removes the unit and pulls later units in its row forward, without ghosts.
                RemoveUnitfromDropButtons(id.ID, slotWithUnit.SlotY, false);
            }
            ClearUnitEverywhere(id.ID);
            ApplyChanges();
            m_confirmationPanel.Hide(false);
            SetSelectedUnit(UnitIDNone);
            ClientRealmState.IssueDisbandUnitFromBuilding(id);
            GamePanelManager.HideCurrentPanel(false);
            GamePanelManager.TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType.Army);
            m_dirtyTimes = 2;
        }

        /// <summary>
        /// Closes the confirmation and returns to the army tab with nothing changed.
        /// </summary>
        private void OnDisbandCanceled(GameObject button)
        {
            m_confirmationPanel.Hide(false);
            GamePanelManager.HideCurrentPanel(false);
            GamePanelManager.TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType.Army);
        }

        /// <summary>
        /// Prepares the panel each time it is shown: resets animation and interaction state,
        /// reloads locked slots, recreates the rows from the realm, resets every card and lays out
        /// the list.
        /// </summary>
        public void Setup()
        {
            GamePanelManager.SetupsPanelGroup.SetHeaderTitle(LocalizedStringID.ArmySetup_Title);
            m_hoveringTimer = 0f;
            m_animatedScrollNewPosition = 0f;
            m_animatedScrollOldPosition = 0f;
            m_animatedScrollTimer = 1.0f;
            m_animatedScrollTimeLenght = 0.3f;
            m_animatingScrollView = false;
            // Setting m_dirty here makes the first update rebuild the section lists.
            m_reinitialised = false;
            m_dirty = true;

            m_lockedSlots = ClientRealmState.LockedArmySlots;

            m_actionType = ActionType.Idle;
            // Rows are created first. The update that follows fills the section lists, which the
            // militia check below reads.
            SetupInitialList();
            PanelFrameStepUpdate(0);

            // u is the row and v the column. Every card is re-enabled, and its colliders follow
            // the UI manager's disabled-button state. Locked slots show the padlock instead of the
            // frame and the artillery icon.
            for (int u = 0; u < 3; u++)
            {
                for (int v = 0; v < 3; v++)
                {
                    var unit = m_dropButtons[v, u];
                    unit.Background.color = Color.white;
                    unit.Button.isEnabled = true;
                    bool isClickable = !ClientRealmState.UIManager.IsButtonDisabled(unit.Button.gameObject);
                    unit.Collider.enabled = isClickable;
                    unit.RemoveButton.GetComponent<Collider>().enabled = isClickable;
                    bool isUnlocked = IsSlotUnlocked(v, u);
                    NGUITools.SetActive(unit.Frame.gameObject, isUnlocked);
                    NGUITools.SetActive(unit.PadLockIcon.gameObject, !isUnlocked);
                    var artilleryIcon = unit.ArtilleryIcon;
                    if (artilleryIcon != null)
                    {
                        NGUITools.SetActive(artilleryIcon.gameObject, isUnlocked);
                    }
                }
            }

            // Collapses the militia section when any available unit has a rank above 0 and the
            // recruited section has units; the loop stops at the first such unit. Nothing here
            // reopens the sections, so their open state otherwise carries over between showings.
            var unitsAvailable = ClientRealmState.MilitaryConfig.GetAvailableUnits();
            foreach (var unit in unitsAvailable)
            {
                if (unit.RankIndex > 0 && m_unitsInAvailableList.Count > 0)
                {
                    m_unitsListMilitiaSectionOpen = false;
                    break;
                }
            }
            UpdateAssignedUnitsVisibility();
            UpdateMilitiaUnitsVisibility();
            UpdateRecruitedUnitsVisibility();
            NGUITools.SetActive(m_attentionSeparator.gameObject, m_unitsInAssignedList.Count > 0);
            NGUITools.SetActive(m_recruitedSeparator.gameObject, m_unitsInAvailableList.Count > 0);

            // Buttons that depend on the selection start disabled; UpdateButtons re-enables them
            // each frame.
            m_uiDetailsTransform.GetComponent<UIButton>().isEnabled = false;
            m_uiHealAllTransform.GetComponent<UIButton>().isEnabled = false;
            m_uiHealTransform.GetComponent<UIButton>().isEnabled = false;
            m_uiDetailsTransform.GetComponent<UIButton>().isEnabled = false;
            m_uiHealAllTransform.GetComponent<UIButton>().isEnabled = false;
            m_uiHealTransform.GetComponent<UIButton>().isEnabled = false;

            NGUITools.SetActive(m_dragItem.Background.gameObject, false);

            // With smooth animation off, this layout places rows directly.
            m_uiGrid.animateSmoothly = false;
            RepositionUnitGrid();
            m_uiPanel.Update();
            m_uiScrollView.enabled = true;
            NGUITools.SetActive(m_uiScrollView.gameObject, true);
            // A second update after layout. Zeroing the counter makes the next update re-apply
            // m_lastScrollValue.
            PanelFrameStepUpdate(0);
            m_absoluteScrolling = 0;
            m_animatedScrollTimer = 1.0f;
        }

        /// <summary>
        /// Per-frame refresh: detects changes in the available units, rebuilds the list when dirty,
        /// recolours rows and updates cards and buttons. It then advances the hover pulse,
        /// placement flashes, removal fades, ghost moves and scroll tween by deltaTime.
        /// </summary>
        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            UpdateRecruitedUnitsVisibility();

            m_uiPanel.clipping = UIDrawCall.Clipping.None;
            m_uiPanel.clipping = UIDrawCall.Clipping.AlphaClip;

            // Wounded rows refresh every frame so the healing countdown stays current. Each
            // wounded unit must have a row, because the dictionary indexer throws otherwise.
            foreach (int id in m_unitsInWoundedList)
            {
                var unit = ClientRealmState.MilitaryConfig.GetUnit(id);
                if (unit != null)
                {
                    var item = m_unitDictionary[id];
                    UpdateItemInList(item, unit);
                }
            }
            var unitsAvailable = ClientRealmState.MilitaryConfig.GetAvailableUnits();

            // The list is marked dirty if the count changed, or if any pair at the same index
            // differs in ID or in wounded, disconnected or supported state. Position matters, so a
            // reordered list also counts as a change.
            if (unitsAvailable.Count != m_unitsCache.Count)
            {
                m_dirty = true;
            }
            else
            {
                for (int i = 0; i < unitsAvailable.Count; i++)
                {
                    var a = unitsAvailable[i];
                    var b = m_unitsCache[i];
                    if ((a == null) || (b == null) || a.ID != b.ID || ClientRealmState.IsUnitWounded(a.ID) != ClientRealmState.IsUnitWounded(b.ID) || a.IsDisconnected != b.IsDisconnected || ClientRealmState.IsUnitSupported(a) != ClientRealmState.IsUnitSupported(b))
                    {
                        m_dirty = true;
                        break;
                    }
                }
            }
            // A dirty update always rebuilds; m_dirtyTimes only decides whether m_dirty lasts into
            // the next frame.
            if (m_dirty)
            {
                if (m_dirtyTimes <= 0)
                {
                    m_dirty = false;
                }
                else
                {
                    m_dirtyTimes--;
                }
                BuildUnitsList();
            }
            // Set only when the selected ID has a row. Null sends UpdateDropButtons and
            // UpdateButtons down their no-selection paths.
            MilitaryConfig.Unit selectedUnit = null;
            if (m_unitDictionary.ContainsKey(m_currentSelectedId))
            {
                selectedUnit = ClientRealmState.MilitaryConfig.GetUnit(m_currentSelectedId);
            }
            // Rows for units on the grid get the used font colour, except the selected one.
            // Backgrounds come from GetListItemColor.
            foreach (var pair in m_unitDictionary)
            {
                if ((SelectedUnit != null && pair.Key == SelectedUnit.ID) || (GetSlotWithUnit(pair.Key) == null))
                {
                    pair.Value.Name.color = Color.white;
                    pair.Value.Stats.color = Color.white;
                    pair.Value.Skill.color = Color.white;
                    pair.Value.RankLabel.color = Color.white;
                    pair.Value.Status.color = Color.white;
                }
                else
                {
                    pair.Value.Name.color = ClientRealm.RealmUISettings.ArmySetupPanelListUsedFontColor;
                    pair.Value.Stats.color = ClientRealm.RealmUISettings.ArmySetupPanelListUsedFontColor;
                    pair.Value.Skill.color = ClientRealm.RealmUISettings.ArmySetupPanelListUsedFontColor;
                    pair.Value.RankLabel.color = ClientRealm.RealmUISettings.ArmySetupPanelListUsedFontColor;
                    pair.Value.Status.color = ClientRealm.RealmUISettings.ArmySetupPanelListUsedFontColor;
                }
                pair.Value.Background.color = GetListItemColor(pair.Key);
            }

            UpdateDropButtons(selectedUnit);
            UpdateButtons(selectedUnit);

            // hacks to solve ngui not scrolling to the right place or not clamping
            m_absoluteScrolling++;
            // The counter wraps at 10000. The saved scroll value is re-applied whenever the
            // counter, after incrementing, is below 2; after Setup that is the first following
            // update, at 1.
            m_absoluteScrolling = m_absoluteScrolling % 10000;
            if (m_uiScrollView.panel != null && m_absoluteScrolling < 2)
            {
                m_uiScrollView.verticalScrollBar.value = m_lastScrollValue;
                m_uiScrollView.RestrictWithinBounds(instant: true);
            }

            // animate things
            if (m_hoveringSurface != null && m_actionType != ActionType.Idle)
            {
                m_hoveringTimer += deltaTime;
                float hoveringValue = Mathf.Abs(Mathf.Sin(m_hoveringTimer * ClientRealm.RealmUISettings.ArmySetupPanelDropHighlightFrequency));

                m_hoveringSurface.Highlight.overbright = hoveringValue;
                m_hoveringSurface.UnitIcon.overbright = hoveringValue;
            }

            // Placement flash: overbright falls from 1 to 0 over the animation length, e.g. 0.5
            // halfway through. LerpAngle clamps its t, so the value stays at 0 afterwards. Cards
            // that are fading or waiting for a ghost are skipped.
            foreach (var dropSurface in m_highlightingSurfaces)
            {
                if (m_clearingItems.Contains(dropSurface))
                {
                    continue;
                }
                if (m_movingItems.ContainsKey(dropSurface))
                {
                    continue;
                }
                dropSurface.FlashingTimer += deltaTime;
                dropSurface.UnitIcon.overbright = Mathf.LerpAngle(1f, 0f, dropSurface.FlashingTimer / ClientRealm.RealmUISettings.ArmySetupPanelDropHighlightAnimationLength);
                dropSurface.RankLabel.alpha = 1f;
                // The highlight and warning icon appear only for a unit that cannot battle.
                var unitInArmy = ClientRealmState.MilitaryConfig.GetUnit(dropSurface.DropItem.UnitID);
                if (unitInArmy != null)
                {
                    bool unitCanBattle = UnitCanBattle(unitInArmy);
                    NGUITools.SetActive(dropSurface.Highlight.gameObject, !unitCanBattle);
                    NGUITools.SetActive(dropSurface.WarningIcon.gameObject, !unitCanBattle);
                    if (!unitCanBattle)
                    {
                        dropSurface.Highlight.alpha = 1f;
                        dropSurface.WarningIcon.alpha = 1f;
                    }
                }
                if (dropSurface.FlashingTimer >= ClientRealm.RealmUISettings.ArmySetupPanelDropHighlightAnimationLength)
                {
                    // Removing from the list inside foreach would throw, so the loop stops here.
                    // At most one finished flash is removed per frame; the others wait for later
                    // frames.
                    m_highlightingSurfaces.Remove(dropSurface);
                    break;
                }
            }

            foreach (var dropSurface in m_clearingItems)
            {
                // Alpha uses the timer from before this frame's increment, so the first frame
                // draws at full alpha. The card's highlight stays hidden the whole time.
                float alpha = Mathf.LerpAngle(1f, 0f, dropSurface.RemovalTimer / ClientRealm.RealmUISettings.ArmySetupPanelDropHidingAnimationLength);
                dropSurface.RemovalTimer += deltaTime;

                dropSurface.UnitIcon.alpha = alpha;
                dropSurface.WarningIcon.alpha = alpha;
                dropSurface.RankLabel.alpha = alpha;
                NGUITools.SetActive(dropSurface.Highlight.gameObject, false);
                if (dropSurface.RemovalTimer >= ClientRealm.RealmUISettings.ArmySetupPanelDropHidingAnimationLength)
                {
                    // Stops after removing from the set being iterated, as with the flashes above.
                    m_clearingItems.Remove(dropSurface);
                    break;
                }
            }

            foreach (var pair in m_movingItems)
            {
                var ghost = pair.Value;

                ghost.AnimationTimer += deltaTime;
                float time = ghost.AnimationTimer / ClientRealm.RealmUISettings.ArmySetupPanelDropMovingAnimationLength;

                // Ease-out: sin(t * pi / 2) covers about 0.71 of the distance at half time. The
                // ghost is hidden and freed on the frame its timer passes the length.
                ghost.UnitIcon.transform.position = Vector3.Lerp(ghost.StartPosition, ghost.EndPosition, Mathf.Sin((time * Mathf.PI) * 0.5f));

                if (ghost.AnimationTimer >= ClientRealm.RealmUISettings.ArmySetupPanelDropMovingAnimationLength)
                {
                    ghost.Used = false;
                    NGUITools.SetActive(ghost.UnitIcon.gameObject, false);
                    // Stops after removing from the dictionary being iterated.
                    m_movingItems.Remove(pair.Key);
                    break;
                }
            }

            if (m_animatingScrollView)
            {
                m_animatedScrollTimer += deltaTime;
                // Clamped progress with the same easing as the ghosts. An instant scroll has an
                // infinite timer, which clamps to 1 and ends on the next update; at the end the
                // bar is set exactly to the target.
                float time = m_animatedScrollTimer / m_animatedScrollTimeLenght;
                time = Mathf.Clamp(time, 0, 1.0f);
                m_uiScrollView.verticalScrollBar.value = Mathf.Lerp(m_animatedScrollOldPosition, m_animatedScrollNewPosition, Mathf.Sin((time * Mathf.PI) * 0.5f));
                if (m_animatedScrollTimer >= m_animatedScrollTimeLenght)
                {
                    m_animatingScrollView = false;
                    m_uiScrollView.verticalScrollBar.value = m_animatedScrollNewPosition;
                }
            }

            UpdateHeaderButtons();
        }

        /// <summary>
        /// Recomputes section membership from the realm's available units and the local config, and
        /// drops rows for units that no longer exist. It then updates section visibility and
        /// separators, refreshes every row's text and re-sorts the grid.
        /// </summary>
        private void BuildUnitsList()
        {
            m_unitsCache.Clear();
            m_unitsCache.AddRange(ClientRealmState.MilitaryConfig.GetAvailableUnits());
            m_unitsInWoundedList.Clear();
            m_unitsInMilitiaList.Clear();
            m_unitsInAssignedList.Clear();
            m_unitsInAvailableList.Clear();

            bool removedInvalidUnit;
            // ClearUnitEverywhere changes m_unitDictionary, so enumeration restarts after each
            // removal until a full pass removes nothing.
            do
            {
                removedInvalidUnit = false;
                foreach (var pair in m_unitDictionary)
                {
                    if (ClientRealmState.MilitaryConfig.GetUnit(pair.Key) == null)
                    {
                        ClearUnitEverywhere(pair.Key);
                        removedInvalidUnit = true;
                        break;
                    }
                }
            } while (removedInvalidUnit);

            // A unit that cannot battle goes into the wounded list and also into one section:
            // assigned if it is on the grid, otherwise militia, otherwise recruited.
            foreach (var unit in ClientRealmState.MilitaryConfig.GetAvailableUnits())
            {
                if (!UnitCanBattle(unit))
                {
                    m_unitsInWoundedList.Add(unit.ID);
                }
                if (IsUnitInArmy(unit.ID))
                {
                    m_unitsInAssignedList.Add(unit.ID);
                }
                else if (unit.IsMilitia)
                {
                    m_unitsInMilitiaList.Add(unit.ID);
                }
                else
                {
                    m_unitsInAvailableList.Add(unit.ID);
                }
            }

            UpdateAssignedUnitsVisibility();
            UpdateMilitiaUnitsVisibility();
            UpdateRecruitedUnitsVisibility();
            NGUITools.SetActive(m_attentionSeparator.gameObject, m_unitsInAssignedList.Count > 0);
            NGUITools.SetActive(m_militiaSeparator.gameObject, m_unitsInMilitiaList.Count > 0);
            NGUITools.SetActive(m_recruitedSeparator.gameObject, m_unitsInAvailableList.Count > 0);

            foreach (var pair in m_unitDictionary)
            {
                MilitaryConfig.Unit unit = ClientRealmState.MilitaryConfig.GetUnit(pair.Key);
                if (unit != null)
                {
                    UpdateItemInList(pair.Value, unit);
                }
            }
            RepositionUnitGrid();
        }

        /// <summary>
        /// Whitens the active column's header and greys the rest. Setting defaultColor too keeps
        /// the button's resting colour in step with it.
        /// </summary>
        private void UpdateHeaderButtons()
        {
            for (int i = 0; i < m_headerButtons.Count; i++)
            {
                Color targetColor = (int)m_unitListSortType == i ? Color.white : Color.gray;
                m_headerButtons[i].GetComponent<UIWidget>().color = m_headerButtons[i].defaultColor = targetColor;
            }
        }

        /// <summary>
        /// A unit can battle when it is not wounded, not disconnected and supported. This decides
        /// the wounded list, card warnings and the injured tint.
        /// </summary>
        private bool UnitCanBattle(MilitaryConfig.Unit unit)
        {
            return !ClientRealmState.IsUnitWounded(unit.ID) && !unit.IsDisconnected && ClientRealmState.IsUnitSupported(unit);
        }

        /// <summary>
        /// Begins a drag from a card or a list row. The unit comes off the grid at once, and the
        /// removal count tells ReleaseDrag whether to put it back if the drop hits no card. The
        /// source's children are hidden, and the floating copy shows the unit's portrait and rank,
        /// with rank hidden for artillery.
        /// </summary>
        public void StartDrag(int unitId, Transform itemTransform, MilitaryUnitDragDropItem.ItemType type)
        {
            SetSelectedUnit(unitId);
            m_deletedItemsInDropSurface = 0;
            switch (type)
            {
                case MilitaryUnitDragDropItem.ItemType.ButtonGrid:
                    m_actionType = ActionType.DraggingButtonGrid;
                    var savedElement = itemTransform.gameObject.GetComponent<MilitaryUnitDragDropSurface>();
                    // Records the card as the origin, then clears it without animation; the count
                    // is 1 if the card held a unit.
                    m_armySlotInTheAir.SlotX = savedElement.X;
                    m_armySlotInTheAir.SlotY = savedElement.Y;
                    m_deletedItemsInDropSurface = ClearUnitInGrid(savedElement.X, savedElement.Y, false);
                    break;
                case MilitaryUnitDragDropItem.ItemType.ScrollList:
                    m_actionType = ActionType.DraggingScrollList;
                    // From the list, the unit is removed from the grid with a fade, along with any
                    // other unit of its type whose setup is Unique. ClearUnitInDropButtons records
                    // the last card it cleared as the origin.
                    m_deletedItemsInDropSurface = ClearUnitInDropButtons(unitId, true);
                    break;
            }
            for (int i = 0; i < itemTransform.childCount; i++)
            {
                NGUITools.SetActive(itemTransform.GetChild(i).gameObject, false);
            }
            NGUITools.SetActive(m_dragItem.Background.gameObject, true);
            NGUITools.SetActive(m_dragItem.Highlight.gameObject, true);
            NGUITools.SetActive(m_dragItem.WarningIcon.gameObject, false);
            MilitaryConfig.Unit draggedUnit = ClientRealmState.MilitaryConfig.GetUnit(unitId);
            m_dragItem.SetRankText(draggedUnit.Type, draggedUnit.RankIndex);
            NGUITools.SetActive(m_dragItem.RankLabel.gameObject, !UnitTypeInfo.IsArtillery(draggedUnit.Type));
            m_unlockDraggedUnit = ClientRealmState.MilitaryConfig.GetUnit(unitId);
            m_dragItem.UnitIcon.spriteName = UnitTypeInfo.GetPortraitSpriteName(m_unlockDraggedUnit.Type, false);

            SoundEngine.TriggerUISound("realm_ui_army_drag");
        }

        /// <summary>
        /// Ends a drag. Dropping on the card that already holds this unit returns at once, and a
        /// different card goes through TryPlaceOrSwapItemsAtSlot. With no card, a unit that came
        /// off the grid returns to its origin; otherwise the drop has no effect. Afterwards the
        /// selection, state and floating copy are reset.
        /// </summary>
        public void ReleaseDrag(int unitId, MilitaryUnitDragDropSurface surface)
        {
            if (surface != null)
            {
                var unitInSlot = GetUnitInSlot(surface.X, surface.Y);
                if (unitInSlot != null && unitId == unitInSlot.ID)
                {
                    return;
                }
                TryPlaceOrSwapItemsAtSlot(unitId, surface.X, surface.Y);
            }
            else if (m_deletedItemsInDropSurface > 0)
            {
                SetUnitInSlot(unitId, m_armySlotInTheAir.SlotX, m_armySlotInTheAir.SlotY, true);
            }

            SetSelectedUnit(UnitIDNone);
            m_actionType = ActionType.Idle;
            NGUITools.SetActive(m_dragItem.Background.gameObject, false);
            m_unlockDraggedUnit = null;

            SoundEngine.TriggerUISound("realm_ui_army_drop");
        }

        /// <summary>
        /// Moves the floating copy to the pointer by dividing NGUIHelpers.MousePos by the UI root's
        /// x scale, also multiplied by the modal scale on small screens. For example, (0.4, 0.2) at
        /// scale 0.002 gives a local position of (200, 100).
        /// </summary>
        public void UpdateDrag()
        {
            if (m_dragItem != null)
            {
                var uiRoot = GameObject.Find("UIRoot/UICamera/GameUI");
                if (Client.IsSmallScreen)
                {
                    m_dragItem.Background.transform.localPosition = NGUIHelpers.MousePos / (uiRoot.transform.localScale.x * Client.DisplaySettings.SmallScreenSettings.ModalPanelsScale);
                }
                else
                {
                    m_dragItem.Background.transform.localPosition = NGUIHelpers.MousePos / (uiRoot.transform.localScale.x);
                }
            }
        }

        /// <summary>
        /// True when a non-artillery unit can raise its rank, any of the first four stat types, or
        /// any skill in its setup; artillery always gives false. It sets the upgrade colour of a
        /// row's experience text.
        /// </summary>
        private bool CanUpgradeUnit(MilitaryConfig.Unit unit)
        {
            if (!UnitTypeInfo.IsArtillery(unit.Type))
            {
                if (ClientRealmState.CanUnitUpgradeRank(unit) == BattleSystemSetup.CanUpgradeMessageType.Possible)
                {
                    return true;
                }
                for (int i = 0; i < 4; i++)
                {
                    if (m_clientRealm.BattleSystemSettings.CanUnitUpgradeStat(unit, (StatType)i) == BattleSystemSetup.CanUpgradeMessageType.Possible)
                    {
                        return true;
                    }
                }
                var setup = m_clientRealm.BattleSystemSettings.GetUnitSetup(unit.Type, unit.TierIndex);
                for (int i = 0; i < setup.Skills.Length; i++)
                {
                    if (m_clientRealm.BattleSystemSettings.CanUnitUpgradeSkill(unit, i) == BattleSystemSetup.CanUpgradeMessageType.Possible)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Central selection change: writes the ID to both selection fields and forgets the origin.
        /// For a real ID, it reopens whichever section holds the unit so its row shows, and re-lays
        /// out only when a section actually opens.
        /// </summary>
        private void SetSelectedUnit(int id)
        {
            m_currentSelectedId = id;
            m_armySlotInTheAir.SlotX = -99;
            m_armySlotInTheAir.SlotY = -99;
            SelectedUnit = id >= 0 ? ClientRealmState.MilitaryConfig.GetUnit(id) : null;
            if (id >= 0)
            {
                if (m_unitsInAssignedList.Contains(id) && !m_unitsListAssignedSectionOpen)
                {
                    m_unitsListAssignedSectionOpen = true;
                    UpdateAssignedUnitsVisibility();
                    RepositionUnitGrid();
                }
                if (m_unitsInMilitiaList.Contains(id) && !m_unitsListMilitiaSectionOpen)
                {
                    m_unitsListMilitiaSectionOpen = true;
                    UpdateMilitiaUnitsVisibility();
                    RepositionUnitGrid();
                }
                if (m_unitsInAvailableList.Contains(id) && !m_unitsListAvailableSectionOpen)
                {
                    m_unitsListAvailableSectionOpen = true;
                    UpdateRecruitedUnitsVisibility();
                    RepositionUnitGrid();
                }
            }
        }

        /// <summary>
        /// Flips the section, shows or hides its rows, re-lays out the list, and jumps instantly to
        /// the top when the section closes.
        /// </summary>
        private void ToggleOpenSectionRecruitedItems(GameObject button)
        {
            m_unitsListAvailableSectionOpen = !m_unitsListAvailableSectionOpen;
            UpdateRecruitedUnitsVisibility();
            RepositionUnitGrid();
            if (!m_unitsListAvailableSectionOpen)
            {
                // ScrollTo(0) gives (0 - 325) / 2150, about -0.151, as the scroll-bar target.
                ScrollTo(0, true);
            }
        }

        private void ToggleOpenSectionMilitiaItems(GameObject button)
        {
            m_unitsListMilitiaSectionOpen = !m_unitsListMilitiaSectionOpen;
            UpdateMilitiaUnitsVisibility();
            RepositionUnitGrid();
            if (!m_unitsListMilitiaSectionOpen)
            {
                ScrollTo(0, true);
            }
        }

        private void ToggleOpenSectionAttentionItems(GameObject button)
        {
            m_unitsListAssignedSectionOpen = !m_unitsListAssignedSectionOpen;
            UpdateAssignedUnitsVisibility();
            RepositionUnitGrid();
            if (!m_unitsListAssignedSectionOpen)
            {
                ScrollTo(0, true);
            }
        }

        /// <summary>
        /// Shows or hides every recruited row that has a list item, then turns the section's pip to
        /// match.
        /// </summary>
        private void UpdateRecruitedUnitsVisibility()
        {
            foreach (var unitID in m_unitsInAvailableList)
            {
                if (m_unitDictionary.ContainsKey(unitID))
                {
                    NGUITools.SetActive(m_unitDictionary[unitID].Transform.gameObject, m_unitsListAvailableSectionOpen);
                }
            }
            m_recruitedPip.transform.localRotation = Quaternion.AngleAxis(m_unitsListAvailableSectionOpen ? -90f : 90f, Vector3.forward);
        }

        private void UpdateMilitiaUnitsVisibility()
        {
            foreach (var unitID in m_unitsInMilitiaList)
            {
                if (m_unitDictionary.ContainsKey(unitID))
                {
                    NGUITools.SetActive(m_unitDictionary[unitID].Transform.gameObject, m_unitsListMilitiaSectionOpen);
                }
            }
            m_militiaPip.transform.localRotation = Quaternion.AngleAxis(m_unitsListMilitiaSectionOpen ? -90f : 90f, Vector3.forward);
        }

        private void UpdateAssignedUnitsVisibility()
        {
            foreach (var unitID in m_unitsInAssignedList)
            {
                if (m_unitDictionary.ContainsKey(unitID))
                {
                    NGUITools.SetActive(m_unitDictionary[unitID].Transform.gameObject, m_unitsListAssignedSectionOpen);
                }
            }
            m_attentionPip.transform.localRotation = Quaternion.AngleAxis(m_unitsListAssignedSectionOpen ? -90f : 90f, Vector3.forward);
        }

        /// <summary>
        /// Ignored while the tutorial runs.
        /// </summary>
        private void OnBackgroundClicked(GameObject button)
        {
            if (!ClientRealmState.TutorialActive)
            {
                SetSelectedUnit(UnitIDNone);
                m_actionType = ActionType.Idle;
            }
        }

        /// <summary>
        /// Refreshes all nine cards in two passes. The first paints occupied cards (portrait,
        /// injured tint, rank, warning) unless they are fading or waiting for a ghost, and cleans
        /// the other cards that are not fading. The second sets enablement and highlights, based on
        /// the selection and m_actionType.
        /// </summary>
        private void UpdateDropButtons(MilitaryConfig.Unit selectedUnit)
        {
            for (int r = 0; r < 3; r++)
            {
                for (int c = 0; c < 3; c++)
                {
                    bool isClearing = m_clearingItems.Contains(m_dropButtons[c, r]);
                    bool isMoving = m_movingItems.ContainsKey(m_dropButtons[c, r]);
                    var unitInSlot = GetUnitInSlot(c, r);
                    if (unitInSlot != null && !isClearing && !isMoving)
                    {
                        bool isUnitInjured = !UnitCanBattle(unitInSlot);
                        m_dropButtons[c, r].UnitIcon.spriteName = UnitTypeInfo.GetPortraitSpriteName(unitInSlot.Type, false);
                        m_dropButtons[c, r].UnitIcon.color = isUnitInjured ? ClientRealm.RealmUISettings.ArmySetupPanelInjuredColor : Color.white;
                        m_dropButtons[c, r].SetRankText(unitInSlot.Type, unitInSlot.RankIndex);
                        m_dropButtons[c, r].WarningIcon.alpha = isUnitInjured ? 1f : 0f;
                        NGUITools.SetActive(m_dropButtons[c, r].WarningIcon.gameObject, isUnitInjured);
                        NGUITools.SetActive(m_dropButtons[c, r].UnitIcon.gameObject, true);
                        NGUITools.SetActive(m_dropButtons[c, r].RankLabel.gameObject, !UnitTypeInfo.IsArtillery(unitInSlot.Type));
                    }
                    else
                    {
                        // A card that a ghost is flying to is cleaned as well, so only the ghost
                        // shows until it lands.
                        if (!isClearing)
                        {
                            m_dropButtons[c, r].CleanCard();
                        }
                    }
                }
            }

            // With no selection, occupied and locked cards stay clickable, and a locked card
            // explains its unlock requirements. Only occupied cards can be dragged, and not during
            // the tutorial. The remove button shows on occupied cards that are not animating.
            if (selectedUnit == null)
            {
                for (int r = 0; r < 3; r++)
                {
                    for (int c = 0; c < 3; c++)
                    {
                        var unitInSlot = GetUnitInSlot(c, r);
                        bool isLocked = !(IsSlotUnlocked(c, r));
                        bool isClickable = !ClientRealmState.UIManager.IsButtonDisabled(m_dropButtons[c, r].Button.gameObject);

                        m_dropButtons[c, r].Button.isEnabled = (unitInSlot != null || isLocked);
                        m_dropButtons[c, r].Collider.enabled = (unitInSlot != null || isLocked) && isClickable;
                        m_dropButtons[c, r].RemoveButton.GetComponent<Collider>().enabled = isClickable;
                        m_dropButtons[c, r].DropItem.enabled = unitInSlot != null && !ClientRealmState.TutorialActive;
                        m_dropButtons[c, r].DropItem.UnitID = (unitInSlot != null) ? unitInSlot.ID : UnitIDNone;
                        if (!m_clearingItems.Contains(m_dropButtons[c, r]) && !m_movingItems.ContainsKey(m_dropButtons[c, r]))
                        {
                            NGUITools.SetActive(m_dropButtons[c, r].RemoveButton.gameObject, unitInSlot != null);
                        }
                        else
                        {
                            NGUITools.SetActive(m_dropButtons[c, r].RemoveButton.gameObject, false);
                        }
                        UpdateSlotHighlight(unitInSlot, m_dropButtons[c, r]);
                    }
                }
            }
            else
            {
                for (int r = 0; r < 3; r++)
                {
                    for (int c = 0; c < 3; c++)
                    {
                        var unitInSlot = GetUnitInSlot(c, r);
                        // The selected unit's own card, or the card it was lifted from, is
                        // highlighted when not dragging; while dragging, its remove button is
                        // hidden.
                        bool isableToConsiderEmptySlot = (unitInSlot != null && unitInSlot.ID == m_currentSelectedId) || (m_armySlotInTheAir.SlotX == c && m_armySlotInTheAir.SlotY == r);
                        bool isClickable = !ClientRealmState.UIManager.IsButtonDisabled(m_dropButtons[c, r].Button.gameObject);
                        if (isableToConsiderEmptySlot)
                        {
                            if (m_actionType != ActionType.DraggingButtonGrid && m_actionType != ActionType.DraggingScrollList)
                            {
                                m_dropButtons[c, r].Highlight.color = ClientRealm.RealmUISettings.ArmySetupPanelDropHighlightColor;
                                NGUITools.SetActive(m_dropButtons[c, r].Highlight.gameObject, true);
                            }
                            else if (m_actionType == ActionType.DraggingButtonGrid || m_actionType == ActionType.DraggingScrollList)
                            {
                                NGUITools.SetActive(m_dropButtons[c, r].RemoveButton.gameObject, false);
                            }
                        }
                        else
                        {
                            UpdateSlotHighlight(unitInSlot, m_dropButtons[c, r]);
                            // For other cards, while a unit is being placed, only cards where it
                            // can be placed or swapped stay enabled and get the used highlight.
                            switch (m_actionType)
                            {
                                case ActionType.TappingScrollList:
                                case ActionType.DraggingScrollList:
                                case ActionType.DraggingButtonGrid:
                                    // If the tapped list row belongs to a unit already on the
                                    // grid, a card qualifies only when it holds that same unit.
                                    bool isAssignedUnitTapped = m_actionType == ActionType.TappingScrollList && m_unitsInAssignedList.Contains(SelectedUnit.ID);
                                    bool isAvailableToSwapOrPlace = isAssignedUnitTapped ? GetUnitInSlot(c, r) == SelectedUnit : IsSlotAvailableForAction(m_actionType, selectedUnit, c, r);
                                    if (isAvailableToSwapOrPlace)
                                    {
                                        m_dropButtons[c, r].Button.isEnabled = true;
                                        m_dropButtons[c, r].Collider.enabled = isClickable;
                                        m_dropButtons[c, r].RemoveButton.GetComponent<Collider>().enabled = isClickable;
                                        m_dropButtons[c, r].DropItem.enabled = unitInSlot != null && !ClientRealmState.TutorialActive;
                                        m_dropButtons[c, r].Highlight.color = ClientRealm.RealmUISettings.ArmySetupPanelDropUsedColor;
                                        NGUITools.SetActive(m_dropButtons[c, r].Highlight.gameObject, true);
                                    }
                                    else
                                    {
                                        m_dropButtons[c, r].Button.isEnabled = false;
                                        m_dropButtons[c, r].Collider.enabled = false;
                                        m_dropButtons[c, r].DropItem.enabled = false;
                                        NGUITools.SetActive(m_dropButtons[c, r].Highlight.gameObject, false);
                                    }
                                    break;
                                // Idle or grid tap: the same rules as with no selection, except
                                // that dragging ignores the tutorial and the remove button is left
                                // as it is.
                                case ActionType.Idle:
                                case ActionType.TappingButtonGrid:
                                    bool isLocked = !(IsSlotUnlocked(c, r));
                                    m_dropButtons[c, r].Button.isEnabled = (unitInSlot != null || isLocked);
                                    m_dropButtons[c, r].Collider.enabled = (unitInSlot != null || isLocked) && isClickable;
                                    m_dropButtons[c, r].RemoveButton.GetComponent<Collider>().enabled = isClickable;
                                    m_dropButtons[c, r].DropItem.enabled = unitInSlot != null;
                                    UpdateSlotHighlight(unitInSlot, m_dropButtons[c, r]);
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A card is a valid target when the move works either as a placement, with rows pulled
        /// forward, or as a swap with its occupant.
        /// </summary>
        private bool IsSlotAvailableForAction(ActionType actionType, MilitaryConfig.Unit unit, int x, int y)
        {
            switch (actionType)
            {
                case ActionType.TappingScrollList:
                case ActionType.DraggingScrollList:
                case ActionType.DraggingButtonGrid:
                    var canPlaceOrSwap = CanPlaceOrSwapUnitsAt(unit.ID, x, y, out bool canSwapUnits);
                    return canPlaceOrSwap || canSwapUnits;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Simulates moving unit id to (x, y) on a copy of the local config: the origin and target
        /// entries are removed and the unit is added at the target. In each row, a gap at column h
        /// - 1 is filled from column h; the row stops at an empty card, the moved unit or
        /// artillery. Returns whether that pulled layout passes IsValidArmyConfig with the locked
        /// slots. canSwap is computed only when there is an origin and the target is occupied: the
        /// occupant moves to the origin, with no pull.
        /// </summary>
        private bool CanPlaceOrSwapUnitsAt(int id, int x, int y, out bool canSwap)
        {
            canSwap = false;
            int originX = -1;
            int originY = -1;
            if (m_armySlotInTheAir != null)
            {
                originX = m_armySlotInTheAir.SlotX;
                originY = m_armySlotInTheAir.SlotY;
            }
            var unitInSlot = GetUnitInSlot(x, y);

            List<MilitaryConfig.ArmyUnitConfig> slotsAfterSwap = new List<MilitaryConfig.ArmyUnitConfig>(m_localArmyConfig);
            slotsAfterSwap.RemoveAll(config => (config.SlotX == originX && config.SlotY == originY));
            slotsAfterSwap.RemoveAll(config => (config.SlotX == x && config.SlotY == y));

            slotsAfterSwap.Add(new MilitaryConfig.ArmyUnitConfig
            {
                ID = id,
                SlotX = x,
                SlotY = y
            });

            var slotsAfterPullAll = new List<MilitaryConfig.ArmyUnitConfig>(slotsAfterSwap);

            // Example row: empty, A, artillery. At h = 1, column 0 is empty, so A moves into it.
            // At h = 2, column 1 is now empty but its neighbour is artillery, so the row stops.
            for (int v = 0; v < 3; v++)
            {
                for (int h = 1; h < 3; h++)
                {                    
                    if (GetUnitConfig(slotsAfterPullAll, h - 1, v) != null)
                    {
                        continue;
                    }
                    var config = GetUnitConfig(slotsAfterPullAll, h, v);
                    if (config == null || config.ID == id || GetUnitInSlot(h, v).IsArtillery)
                    {
                        break;
                    }
                    slotsAfterPullAll.RemoveAll(slot => (slot.SlotX == h && slot.SlotY == v));
                    slotsAfterPullAll.Add(new MilitaryConfig.ArmyUnitConfig
                    {
                        ID = config.ID,
                        SlotX = h - 1,
                        SlotY = v
                    });
                }
            }

            bool isValidFinalState = ClientRealmState.MilitaryConfig.IsValidArmyConfig(slotsAfterPullAll.ToArray(), m_lockedSlots);
            // Origin coordinates of -99 fail this test, so no swap is checked when there is no
            // origin.
            if (originX >= 0 && originY >= 0 && unitInSlot != null)
            {
                slotsAfterSwap.Add(new MilitaryConfig.ArmyUnitConfig
                {
                    ID = unitInSlot.ID,
                    SlotX = originX,
                    SlotY = originY
                });
                canSwap = ClientRealmState.MilitaryConfig.IsValidArmyConfig(slotsAfterSwap.ToArray(), m_lockedSlots);
            }
            return isValidFinalState;
        }

        /// <summary>
        /// Returns the first entry at the slot, or null.
        /// </summary>
        private MilitaryConfig.ArmyUnitConfig GetUnitConfig(IEnumerable<MilitaryConfig.ArmyUnitConfig> armyConfig, int slotX, int slotY)
        {
            foreach (var a in armyConfig)
            {
                if (a.SlotX == slotX && a.SlotY == slotY)
                {
                    return a;
                }
            }
            return null;
        }

        /// <summary>
        /// Hides the highlight in both cases; a unit that cannot battle also gets the injured tint
        /// on its portrait.
        /// </summary>
        private void UpdateSlotHighlight(MilitaryConfig.Unit unit, UIArmyLayout.UnitSlot unitSlot)
        {
            if (unit == null || UnitCanBattle(unit))
            {
                NGUITools.SetActive(unitSlot.Highlight.gameObject, false);
            }
            else
            {
                NGUITools.SetActive(unitSlot.Highlight.gameObject, false);
                unitSlot.UnitIcon.color = ClientRealm.RealmUISettings.ArmySetupPanelInjuredColor;
            }
        }

        /// <summary>
        /// Refreshes the centre buttons. Heal all depends on tutorial permission and on whether
        /// anything can be healed. Customise (not for artillery), heal and locate need a selection.
        /// Disband shows for a selected non-militia unit. Costs are in gold, with the single-heal
        /// cost 0 when nothing is selected.
        /// </summary>
        private void UpdateButtons(MilitaryConfig.Unit selectedUnit)
        {
            int singleCost = 0;
            bool buttonEnabled = TutorialEnabled(m_uiHealAllTransform);
            // heal all button
            var healSettings = ClientRealmState.ClientRealm.BattleSystemSettings.HealSettings;
            m_uiHealAllTransform.GetComponent<UIButton>().isEnabled = (buttonEnabled && ClientRealmState.CanHealAllUnits(healSettings));
            var healAllCost = ClientRealmState.GetHealAllUnitsGoldCost(healSettings);
            if (selectedUnit != null)
            {
                singleCost = ClientRealmState.GetHealSingleUnitGoldCost(healSettings, selectedUnit.ID);
                buttonEnabled = TutorialEnabled(m_uiDetailsTransform);
                m_uiDetailsTransform.GetComponent<UIButton>().isEnabled = buttonEnabled && !UnitTypeInfo.IsArtillery(selectedUnit.Type);
                buttonEnabled = TutorialEnabled(m_uiHealTransform);
                m_uiHealTransform.GetComponent<UIButton>().isEnabled = buttonEnabled && ClientRealmState.CanHealUnit(healSettings, selectedUnit);

                // Locate needs a selection that is neither militia nor disconnected, and it is
                // hidden during the tutorial.
                NGUITools.SetActive(m_uiLocateTransform.gameObject, !selectedUnit.IsMilitia && !selectedUnit.IsDisconnected && !ClientRealmState.TutorialActive);
            }
            else
            {
                m_uiHealTransform.GetComponent<UIButton>().isEnabled = false;
                m_uiDetailsTransform.GetComponent<UIButton>().isEnabled = false;
                NGUITools.SetActive(m_uiLocateTransform.gameObject, false);
            }
            NGUITools.SetActive(m_disbandTransform.gameObject, selectedUnit != null && !selectedUnit.IsMilitia);
            m_disbandTransform.GetComponent<UIButton>().isEnabled = TutorialEnabled(m_disbandTransform);

            m_buttonGrid.Reposition();
            m_healSingleValue.text = singleCost.ToString();
            m_healAllValue.text = healAllCost.ToString();
        }

        /// <summary>
        /// Linear search of the local config for the unit's ID.
        /// </summary>
        private bool IsUnitInArmy(int id)
        {
            foreach (var unitConfig in m_localArmyConfig)
            {
                if (id == unitConfig.ID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves unit id to (x, y) and pushes the result. For an occupied target during a grid
        /// drag, grid tap or list drag, the move must pass as a placement or a swap; otherwise the
        /// unit goes back to its origin. A list tap skips this check and keeps canSwap true. After
        /// a grid move the displaced unit takes the origin card, and then the origin row is pulled
        /// forward.
        /// </summary>
        private void TryPlaceOrSwapItemsAtSlot(int id, int x, int y)
        {
            var unitToRearrange = GetUnitInSlot(x, y);
            var newUnit = ClientRealmState.MilitaryConfig.GetUnit(id);
            bool canSwap = true;

            if (unitToRearrange != null)
            {
                if (m_actionType == ActionType.DraggingButtonGrid || m_actionType == ActionType.TappingButtonGrid || m_actionType == ActionType.DraggingScrollList)
                {
                    bool isSwapableOrInsertable = CanPlaceOrSwapUnitsAt(newUnit.ID, x, y, out canSwap);
                    if (!isSwapableOrInsertable && !canSwap)
                    {
                        if (m_armySlotInTheAir != null)
                        {
                            SetUnitInSlot(id, m_armySlotInTheAir.SlotX, m_armySlotInTheAir.SlotY, true);
                        }
                        return; // cannot add and update dropsurface
                    }
                }
            }

            if (unitToRearrange != null && unitToRearrange.ID == id)
            {
                return;
            }

            // Removes the unit, and any same-type unique units, from the grid. If it was on the
            // grid, m_armySlotInTheAir now points at that card, and the pull below uses it.
            ClearUnitInDropButtons(id, false);
            SetUnitInSlot(id, x, y, true);

            if (canSwap)
            {
                if (unitToRearrange != null)
                {
                    if (m_armySlotInTheAir != null)
                    {
                        if (m_actionType == ActionType.DraggingButtonGrid || m_actionType == ActionType.TappingButtonGrid)
                        {
                            SetUnitInSlot(unitToRearrange.ID, m_armySlotInTheAir.SlotX, m_armySlotInTheAir.SlotY, true);
                        }
                    }
                }
            }
            // With no origin (row -99), PullItemsDown finds no units and does nothing.
            if (m_armySlotInTheAir != null)
            {
                PullItemsDown(m_armySlotInTheAir.SlotY, animate: true);
            }
            ApplyChanges();
        }

        /// <summary>
        /// Makes one left-to-right pass over row y, moving a non-artillery unit at column x + 1
        /// into an empty column x. For example, empty, A, B becomes A, B, empty: A moves at x = 0,
        /// then B at x = 1. But empty, empty, A only becomes empty, A, empty. At x = 2, the lookup
        /// of column 3 finds nothing.
        /// </summary>
        private void PullItemsDown(int y, bool animate)
        {
            for (int x = 0; x < 3; x++)
            {
                var belowUnit = GetUnitInSlot(x + 1, y);
                var originalUnitInMiddle = GetUnitInSlot(x, y);
                if (belowUnit != null && !UnitTypeInfo.IsArtillery(belowUnit.Type) && originalUnitInMiddle == null)
                {
                    // Launches the first free ghost from the source card to the target card. It is
                    // keyed by the target, so that card stays clean until the ghost lands; if all
                    // nine ghosts are busy, the move happens without one.
                    if (animate)
                    {
                        foreach (var ghostUnit in m_movingItemsPool)
                        {
                            if (!ghostUnit.Used)
                            {
                                ghostUnit.Used = true;
                                ghostUnit.AnimationTimer = 0;
                                var fromSlot = m_dropButtons[x + 1, y];
                                var toSlot = m_dropButtons[x, y];

                                var start = fromSlot.UnitIcon.transform.parent.position;
                                ghostUnit.UnitIcon.spriteName = fromSlot.UnitIcon.spriteName;
                                ghostUnit.UnitIcon.transform.position = start;
                                ghostUnit.StartPosition = start;
                                ghostUnit.EndPosition = toSlot.UnitIcon.transform.parent.position;

                                NGUITools.SetActive(ghostUnit.UnitIcon.gameObject, true);
                                m_movingItems.Add(toSlot, ghostUnit);
                                break;
                            }
                        }
                    }
                    SetUnitInSlot(belowUnit.ID, x, y, animate);
                    ClearUnitInGrid(x + 1, y, false);
                }
            }
        }

        /// <summary>
        /// Commits the local config to MilitaryConfig and issues the army order.
        /// </summary>
        private void ApplyChanges()
        {
            ClientRealmState.MilitaryConfig.SetAssignedUnits(m_localArmyConfig);
            ClientRealmState.IssueArmyConfigOrder();
        }

        /// <summary>
        /// Selects the tapped row's unit, so the next card tap places it.
        /// </summary>
        private void OnListUnitClicked(GameObject button)
        {
            var item = button.GetComponent<MilitaryUnitDragDropItem>();
            if (item != null)
            {
                SetSelectedUnit(item.UnitID);
                m_actionType = ActionType.TappingScrollList;
            }
        }

        /// <summary>
        /// Handles a card tap. A locked card shows its unlock requirements and clears the
        /// selection. When Idle, an occupied card becomes the selection. During a grid tap, another
        /// occupied card changes the selection, while an empty card receives the selected unit.
        /// During a list tap, the selected unit is placed or swapped and the method returns without
        /// scrolling.
        /// </summary>
        private void OnDropItemClicked(GameObject button)
        {
            var surface = button.GetComponent<MilitaryUnitDragDropSurface>();

            if (!IsSlotUnlocked(surface.X, surface.Y))
            {
                GatedContentType gatedContentType = MilitaryConfig.GetGatedContentTypeForSlot(new Vector2D((Fixed32)surface.X, (Fixed32)surface.Y));
                string unlockText = m_clientRealm.ClientRealmState.ClientGatedContent.UnlockRequirementsText(gatedContentType);
                ClientRealmState.ShowMessage(unlockText);
                OnBackgroundClicked(button);
                return;
            }

            var unitInSlot = GetUnitInSlot(surface.X, surface.Y);
            float scrollTargetPosition = 0f;
            switch (m_actionType)
            {
                case ActionType.Idle:
                    if (unitInSlot != null)
                    {
                        SetSelectedUnit(surface, unitInSlot);
                        // The row's absolute local y becomes the scroll target.
                        scrollTargetPosition = Mathf.Abs(m_unitDictionary[unitInSlot.ID].Transform.localPosition.y);
                    }
                    break;
                case ActionType.TappingButtonGrid:
                    if (unitInSlot != null)
                    {
                        SetSelectedUnit(surface, unitInSlot);
                        scrollTargetPosition = Mathf.Abs(m_unitDictionary[unitInSlot.ID].Transform.localPosition.y);
                    }
                    else if (m_currentSelectedId >= 0 )
                    {
                        TryPlaceOrSwapItemsAtSlot(m_currentSelectedId, surface.X, surface.Y);
                        scrollTargetPosition = Mathf.Abs(m_unitDictionary[m_currentSelectedId].Transform.localPosition.y);
                        SetSelectedUnit(UnitIDNone);
                        m_actionType = ActionType.Idle;
                    }
                    break;
                case ActionType.TappingScrollList:
                    TryPlaceOrSwapItemsAtSlot(m_currentSelectedId, surface.X, surface.Y);
                    SetSelectedUnit(UnitIDNone);
                    m_actionType = ActionType.Idle;
                    return;
                default:
                    break;
            }
            // Scrolls only when the tapped card held a unit, no scroll tween is running, and the
            // estimated list height exceeds ListSize.
            if (unitInSlot != null && !m_animatingScrollView)
            {
                float listHeight = ListHeight();
                if (listHeight > ListSize)
                {
                    ScrollTo(scrollTargetPosition);
                }
            }
        }

        /// <summary>
        /// Estimates the list height: each open section with units adds 90 per row plus 70. For
        /// example, 3 assigned and 5 militia units open with recruited closed gives 340 + 520 =
        /// 860, over ListSize's 800, so the list scrolls.
        /// </summary>
        private float ListHeight()
        {
            float height = 0;

            if (m_unitsInAssignedList.Count > 0 && m_unitsListAssignedSectionOpen)
            {
                height = m_unitsInAssignedList.Count * 90 + 70;
            }
            if (m_unitsInMilitiaList.Count > 0 && m_unitsListMilitiaSectionOpen)
            {
                height += m_unitsInMilitiaList.Count * 90 + 70;
            }
            if (m_unitsInAvailableList.Count > 0 && m_unitsListAvailableSectionOpen)
            {
                height += m_unitsInAvailableList.Count * 90 + 70;
            }

            return height;
        }

        private const float ListSize = 800f;

        /// <summary>
        /// Turns a row position into a scroll-bar target of (|position| - 325) / 2150, capped at 1
        /// but not floored at 0, and tweens at 0.75 s per full bar. For example, position -1400
        /// gives 0.5, which takes 0.375 s from 0. An instant jump ends on the next update;
        /// otherwise moves under 0.01 are ignored.
        /// </summary>
        private void ScrollTo(float position, bool instant = false)
        {
            // calculate and apply
            float targetScrollPercentage = (Mathf.Abs(position) - 325f) / 2150f;
            m_animatedScrollNewPosition = Mathf.Min(1f, targetScrollPercentage);
            m_animatedScrollOldPosition = m_uiScrollView.verticalScrollBar.value;
            m_animatedScrollTimeLenght = Mathf.Abs(m_animatedScrollNewPosition - m_animatedScrollOldPosition) * 0.75f;
            float diff = m_animatedScrollNewPosition - m_animatedScrollOldPosition;
            if (instant)
            {
                m_animatedScrollTimer = float.PositiveInfinity;
                m_animatingScrollView = true;
            }
            else if (Mathf.Abs(diff) > 0.01f)
            {
                m_animatedScrollTimer = 0f;
                m_animatingScrollView = true;
            }
        }

        /// <summary>
        /// Selects the unit on a tapped card and switches to TappingButtonGrid, so
        /// OnDropItemClicked treats the next tap on a card as a move target.
        /// </summary>
        private void SetSelectedUnit(MilitaryUnitDragDropSurface surface, MilitaryConfig.Unit unit)
        {
            m_armySlotInTheAir.SlotX = surface.X;
            m_armySlotInTheAir.SlotY = surface.Y;
            SetSelectedUnit(unit.ID);
            m_actionType = ActionType.TappingButtonGrid;
        }

        /// <summary>
        /// Commits pending changes and saves the scroll position before handing the selected unit
        /// to the customisation panel.
        /// </summary>
        private void OnUpgradeClicked(GameObject button)
        {
            if (SelectedUnit != null)
            {
                ApplyChanges();
                m_lastScrollValue = m_uiScrollView.verticalScrollBar.value;
                RemoveUnlockHighlight();
                HideCurrentPanel();
                GamePanelManager.TryShowUnitCustomizationPanel(SelectedUnit, true);
            }
        }

        /// <summary>
        /// Does nothing without a selection; otherwise it issues the heal order for the selected
        /// unit.
        /// </summary>
        private void OnHealClicked(GameObject button)
        {
            if (SelectedUnit != null)
            {
                ClientRealmState.IssueHealUnit(SelectedUnit);
            }
        }

        private void OnHealAllClicked(GameObject button)
        {
            ClientRealmState.IssueHealAllUnits();
        }

        /// <summary>
        /// The remove button's parent is the card. Its unit is removed with a fade, the row is
        /// pulled forward with ghosts, and the result is pushed.
        /// </summary>
        private void OnRemoveClicked(GameObject button)
        {
            var item = button.transform.parent.GetComponent<MilitaryUnitDragDropItem>();
            var unitDropSurface = button.transform.parent.GetComponent<MilitaryUnitDragDropSurface>();
            RemoveUnitfromDropButtons(item.UnitID, unitDropSurface.Y, true);
            ApplyChanges();
        }

        /// <summary>
        /// Clears the unit from the grid, pulls row y forward, then resets the origin, the
        /// selection and the state to Idle.
        /// </summary>
        private void RemoveUnitfromDropButtons(int id, int y, bool animate)
        {
            ClearUnitInDropButtons(id, animate);
            PullItemsDown(y, animate);
            m_armySlotInTheAir.SlotX = -99;
            m_armySlotInTheAir.SlotY = -99;
            SetSelectedUnit(UnitIDNone);
            m_actionType = ActionType.Idle;
        }

        /// <summary>
        /// Saves the scroll position for the next Setup before closing.
        /// </summary>
        private void OnExitClicked(GameObject button)
        {
            m_lastScrollValue = m_uiScrollView.verticalScrollBar.value;
            RemoveUnlockHighlight();
            GamePanelManager.HideCurrentPanel(false);
        }

        /// <summary>
        /// Explains a disabled heal button: no wounded units at all, the selected unit is not
        /// wounded, there is too little gold, or nothing is selected. A wounded unit that can be
        /// afforded gets no message.
        /// </summary>
        private void OnHealClickedWhenDisabled(GameObject button)
        {
            if (!ClientRealmState.HasWoundedUnits())
            {
                ClientRealmState.ShowMessage(LocalizedStringID.ArmySetup_Message_NoHealUnits);
            }
            else if (SelectedUnit != null)
            {
                if (!ClientRealmState.IsUnitWounded(SelectedUnit.ID))
                {
                    ClientRealmState.ShowMessage(LocalizedStringID.ArmySetup_Message_NoHealUnit);
                    return;
                }
                var singleCost = ClientRealmState.GetHealSingleUnitGoldCost(ClientRealmState.ClientRealm.BattleSystemSettings.HealSettings, SelectedUnit.ID);
                if (ClientRealmState.GetResourceAmount(ResourceType.Gold) < singleCost)
                {
                    ShowInsufficientResourcesMessage(button, singleCost, false);
                }
            }
            else
            {
                ClientRealmState.ShowMessage(LocalizedStringID.ArmySetup_Message_NoUnitSelected);
            }
        }

        /// <summary>
        /// Shows a message when there are no wounded units or too little gold for the total;
        /// otherwise none.
        /// </summary>
        private void OnHealAllClickedWhenDisabled(GameObject button)
        {
            if (!ClientRealmState.HasWoundedUnits())
            {
                ClientRealmState.ShowMessage(LocalizedStringID.ArmySetup_Message_NoHealUnits);
            }
            else
            {
                var totalCost = ClientRealmState.GetHealAllUnitsGoldCost(ClientRealmState.ClientRealm.BattleSystemSettings.HealSettings);
                if (ClientRealmState.GetResourceAmount(ResourceType.Gold) < totalCost)
                {
                    ShowInsufficientResourcesMessage(button, totalCost, false);
                }
            }
        }


        /// <summary>
        /// Any selected unit gets the basic-unit message; with no selection, the no-selection
        /// message is shown.
        /// </summary>
        private void OnDisbandClickedWhenDisabled(GameObject button)
        {
            if (SelectedUnit != null)
            {
                ClientRealmState.ShowMessage(LocalizedStringID.ArmySetup_Message_DisbandBasic);
            }
            else
            {
                ClientRealmState.ShowMessage(LocalizedStringID.ArmySetup_Message_NoUnitSelected);
            }
        }

        /// <summary>
        /// Shows messages only for militia and artillery; other selected units get none.
        /// </summary>
        private void OnDetailsClickedWhenDisabled(GameObject button)
        {
            if (SelectedUnit != null)
            {
                if (SelectedUnit.IsMilitia)
                {
                    ClientRealmState.ShowMessage(LocalizedStringID.ArmySetup_Message_CustomiseBasic);
                }
                else if (UnitTypeInfo.IsArtillery(SelectedUnit.Type))
                {
                    ClientRealmState.ShowMessage(LocalizedStringID.ArmySetup_Message_CustomiseArtillery);
                }
            }
            else
            {
                ClientRealmState.ShowMessage(LocalizedStringID.ArmySetup_Message_NoUnitSelected);
            }
        }

        /// <summary>
        /// Closes the panel and selects the map cell at the selected unit's grid coordinates. If
        /// that selection change succeeds, it pans the camera there. It reads SelectedUnit without
        /// a null check.
        /// </summary>
        private void OnLocateClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel(false);
            var targetCell = (ClientGridCell)ClientRealmState.ClientHexGrid.GetCell(SelectedUnit.GridCellX, SelectedUnit.GridCellY);
            if (ClientRealmState.TryChangeSelection(new CellSelection(targetCell, ClientRealmState)))
            {
                ClientRealmState.TryPanCamera(targetCell.Position, 0.5f, -1.0f);
            }
        }

        private void OnLocateClickedWhenDisabled(GameObject button)
        {
            ClientRealmState.ShowMessage(LocalizedStringID.ArmySetup_Message_NoBuilding);
        }

        /// <summary>
        /// Clones the template row under the grid and sets it up as a list drag source for this
        /// unit. Dragging is enabled only on desktop outside the tutorial. An existing row for the
        /// same ID is destroyed and replaced, so each ID keeps one row.
        /// </summary>
        private void AddUnitToList(int unitID)
        {
            var listItemTransform = NGUITools.AddChild(m_uiGridTransform.gameObject, m_uiItemTransform.gameObject).transform;

            ListItem listItem = new ListItem
            {
                Transform = listItemTransform,
                DragItem = listItemTransform.GetComponent<MilitaryUnitDragDropItem>(),
                Name = TransformHelpers.FindIncludingInactive(listItemTransform, "NameLabel").GetComponent<UILabel>(),
                UnitIcon = TransformHelpers.FindIncludingInactive(listItemTransform, "Unit").GetComponent<UISprite>(),
                Background = TransformHelpers.FindIncludingInactive(listItemTransform, "Color").GetComponent<UISprite>(),

                Experience = TransformHelpers.FindIncludingInactive(listItemTransform, "ExperienceLabel").GetComponent<UILabel>(),
                Stats = TransformHelpers.FindIncludingInactive(listItemTransform, "Stats").GetComponent<UILabel>(),
                Skill = TransformHelpers.FindIncludingInactive(listItemTransform, "Skill").GetComponent<UISprite>(),
                Status = TransformHelpers.FindIncludingInactive(listItemTransform, "StatusLabel").GetComponent<UILabel>(),
                RankLabel = TransformHelpers.FindIncludingInactive(listItemTransform, "RankLabel").GetComponent<UILabel>(),
                
            };

            listItem.DragItem.enabled = (Client.IsDesktop && !ClientRealmState.TutorialActive);
            if (m_unitDictionary.ContainsKey(unitID))
            {
                NGUITools.Destroy(m_unitDictionary[unitID].Transform.gameObject);
                m_unitDictionary.Remove(unitID);
            }
            m_unitDictionary.Add(unitID, listItem);
            NGUITools.SetActive(listItemTransform.gameObject, true);
            listItemTransform.GetComponent<UIButtonClick>().OnClicked = OnListUnitClicked;
            listItem.DragItem.ArmySetupPanel = this;
            listItem.DragItem.UnitID = unitID;
            listItem.DragItem.Type = MilitaryUnitDragDropItem.ItemType.ScrollList;
        }

        /// <summary>
        /// Renames the row so SortUnitList can read its section, then fills its texts. For example,
        /// unit 7 on the grid becomes "007 Swordsmen" and militia unit 12 becomes "112 Swordsmen".
        /// With three-digit IDs, the three-character prefix still starts with the section digit
        /// ("1123" reads as 112, section 1).
        /// </summary>
        private void UpdateItemInList(ListItem item, MilitaryConfig.Unit unit)
        {
            if (IsUnitInArmy(unit.ID))
            {
                item.Transform.name = ((int)ListSectionType.RequiresAttention) + unit.ID.ToString("D2") + " " + unit.Type;
            }
            else if (unit.IsMilitia)
            {
                item.Transform.name = ((int)ListSectionType.MilitiaUnits) + unit.ID.ToString("D2") + " " + unit.Type;
            }
            else
            {
                item.Transform.name = ((int)ListSectionType.RecruitedUnits) + unit.ID.ToString("D2") + " " + unit.Type;
            }

            item.UnitIcon.spriteName = UnitTypeInfo.GetSmallPortraitSpriteName(unit.Type);
            item.Name.text = ClientRealmState.GetUnitNameString(unit.Type);
            // Zero experience shows as "~". The text is red at or above the cap, uses the upgrade
            // colour when CanUpgradeUnit holds, and is white otherwise.
            item.Experience.text = unit.Experience != 0 ? unit.Experience.ToString() : "~";
            item.Experience.color = unit.Experience >= m_clientRealm.BattleSystemSettings.ExperienceCap ? Color.red : (CanUpgradeUnit(unit) ? ClientRealm.RealmUISettings.UnitCustomizationUpgradeAvalableColor : Color.white);

            item.Stats.text = ClientRealmState.GetUnitStatsString(unit);

            item.Skill.spriteName = SkillTypeInfo.RealmSpriteName(unit.GetActiveSkillType(ClientRealmState.BattleSystemSettings), true);
            // Artillery rows hide stats, skill, experience and rank.
            bool isArtillery = UnitTypeInfo.IsArtillery(unit.Type);
            NGUITools.SetActive(item.Stats.gameObject, !isArtillery);
            NGUITools.SetActive(item.Skill.gameObject, !isArtillery);
            NGUITools.SetActive(item.Experience.gameObject, !isArtillery);
            NGUITools.SetActive(item.RankLabel.gameObject, !isArtillery);

            // Wounded units show their remaining healing time, and the timer lookup expects an
            // entry for the unit.
            if (ClientRealmState.IsUnitWounded(unit.ID))
            {
                var timer = ClientRealmState.UnitsHealingTimers[unit.ID];
                item.Status.text = UIManager.FormatTimePartial(timer.Seconds, TimeHelpers.TimeFormat.Dynamic);
            }
            else
            {
                item.Status.text = ClientRealmState.GetUnitStatusString(unit, false).ToUpper();
            }

            item.RankLabel.text = isArtillery ? string.Empty : ClientRealmState.GetUnitRankString(unit);
        }

        /// <summary>
        /// The selected row is checked first; after that, units on the grid get the used colour and
        /// the rest get the unused colour.
        /// </summary>
        private Color GetListItemColor(int id)
        {
            if (id == m_currentSelectedId)
            {
                return ClientRealm.RealmUISettings.ArmySetupPanelListHighlightColor;
            }

            return GetSlotWithUnit(id) != null ? ClientRealm.RealmUISettings.ArmySetupPanelListUsedColor : ClientRealm.RealmUISettings.ArmySetupPanelListUnusedColor;
        }

        /// <summary>
        /// Removes the unit, plus any other grid unit of the same type whose setup is Unique, and
        /// returns how many entries were removed. Each cleared card overwrites m_armySlotInTheAir,
        /// so when several are cleared, the last in row-by-row scan order wins. An unknown unit
        /// returns 0.
        /// </summary>
        private int ClearUnitInDropButtons(int unitId, bool animate)
        {
            var unitInArmy = ClientRealmState.MilitaryConfig.GetUnit(unitId);
            if (unitInArmy != null)
            {
                int deletedItems = 0;
                for (int r = 0; r < 3; r++)
                {
                    for (int c = 0; c < 3; c++)
                    {
                        var unitInSlot = GetUnitInSlot(c, r);
                        if (unitInSlot != null)
                        {
                            var setup = m_clientRealm.BattleSystemSettings.GetUnitSetup(unitInSlot.Type, unitInSlot.TierIndex);
                            if (unitInSlot.ID == unitId || (unitInArmy.Type == unitInSlot.Type && setup.Unique))
                            {
                                m_armySlotInTheAir.SlotX = m_dropButtons[c, r].DropSurface.X;
                                m_armySlotInTheAir.SlotY = m_dropButtons[c, r].DropSurface.Y;
                                deletedItems += ClearUnitInGrid(m_dropButtons[c, r].DropSurface.X, m_dropButtons[c, r].DropSurface.Y, animate);
                            }
                        }
                    }
                }
                return deletedItems;
            }
            return 0;
        }

        /// <summary>
        /// While a unit is being placed, tracks the card under the pointer for the pulse. Entering
        /// a column-2 card is ignored for a non-artillery unit when column 1 of that row is empty,
        /// unless the unit came from that column-1 card; the previous hover then stays. Leaving a
        /// card clears the hover.
        /// </summary>
        public void OnHoverSlot(MilitaryUnitButton militaryUnitButton, UIArmyLayout.UnitSlot unitSlot, bool isOver)
        {
            if (m_actionType != ActionType.Idle && SelectedUnit != null)
            {
                bool isSelectedUnitOrigin = (m_armySlotInTheAir != null && m_armySlotInTheAir.SlotY == unitSlot.DropSurface.Y && (m_armySlotInTheAir.SlotX + 1) == unitSlot.DropSurface.X);
                if (isOver && !isSelectedUnitOrigin && unitSlot.DropSurface.X == 2 && SelectedUnit != null && !SelectedUnit.IsArtillery && GetUnitInSlot(unitSlot.DropSurface.X - 1, unitSlot.DropSurface.Y) == null)
                {
                    return;
                }
                m_hoveringTimer = 0f;
                unitSlot.Highlight.overbright = 0f;
                unitSlot.UnitIcon.overbright = 0f;

                m_hoveringSurface = isOver ? unitSlot : null;
            }
        }

        /// <summary>
        /// True unless the slot is listed in m_lockedSlots.
        /// </summary>
        private bool IsSlotUnlocked(int slotX, int slotY)
        {
            foreach (var slot in m_lockedSlots)
            {
                if (slot.X == slotX && slot.Y == slotY)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Returns the unit of the first local entry at the slot, looked up by ID; null for an
        /// empty slot.
        /// </summary>
        private MilitaryConfig.Unit GetUnitInSlot(int slotX, int slotY)
        {
            foreach (var slot in m_localArmyConfig)
            {
                if (slot.SlotX == slotX && slot.SlotY == slotY)
                {
                    return ClientRealmState.MilitaryConfig.GetUnit(slot.ID);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first local entry for the unit, or null when the unit is not on the grid.
        /// </summary>
        private MilitaryConfig.ArmyUnitConfig GetSlotWithUnit(int id)
        {
            foreach (var unitConfig in m_localArmyConfig)
            {
                if (unitConfig.ID == id)
                {
                    return unitConfig;
                }
            }
            return null;
        }

        /// <summary>
        /// Destroys the old rows, creates one row per available unit, and copies the realm's
        /// assigned units into the local config.
        /// </summary>
        private void SetupInitialList()
        {
            ClearLists();

            var availableUnits = ClientRealmState.MilitaryConfig.GetAvailableUnits();
            foreach (var unit in availableUnits)
            {
                AddUnitToList(unit.ID);
            }

            m_localArmyConfig.AddRange(ClientRealmState.MilitaryConfig.GetAssignedUnits());
        }

        /// <summary>
        /// Places a unit, replacing any occupant without animation. The entry is added even for an
        /// unknown unit. For a known unit, the card's drop item takes its ID, the flash starts (or
        /// is cancelled when not animating), and the list is rebuilt at once so section membership
        /// follows.
        /// </summary>
        private void SetUnitInSlot(int unitID, int slotX, int slotY, bool animate)
        {
            m_dirty = true;
            ClearUnitInGrid(slotX, slotY, false);
            m_localArmyConfig.Add(new MilitaryConfig.ArmyUnitConfig
            {
                ID = unitID,
                SlotX = slotX,
                SlotY = slotY
            });
            var unit = ClientRealmState.MilitaryConfig.GetUnit(unitID);
            if (unit != null)
            {
                var dropSlot = m_dropButtons[slotX, slotY];
                m_dropButtons[slotX, slotY].DropItem.UnitID = unitID;
                if (animate)
                {
                    dropSlot.FlashingTimer = 0;
                    m_highlightingSurfaces.Add(dropSlot);
                }
                else
                {
                    m_highlightingSurfaces.Remove(dropSlot);
                }
                BuildUnitsList();
            }
        }

        /// <summary>
        /// Removes every local entry at the slot and returns the count, which callers read as "the
        /// card held a unit". An animated removal fades the card over later frames; otherwise its
        /// icons are hidden at once.
        /// </summary>
        private int ClearUnitInGrid(int slotX, int slotY, bool animate)
        {
            var itemsRemoved = m_localArmyConfig.RemoveAll(config => (config.SlotX == slotX && config.SlotY == slotY));
            if (itemsRemoved > 0)
            {
                m_dirty = true;
                if (animate)
                {
                    var dropItem = m_dropButtons[slotX, slotY];
                    dropItem.RemovalTimer = 0;
                    m_clearingItems.Add(dropItem);
                }
                else
                {
                    m_dropButtons[slotX, slotY].UnitIcon.alpha = 0f;
                    m_dropButtons[slotX, slotY].WarningIcon.alpha = 0f;
                    m_dropButtons[slotX, slotY].RankLabel.alpha = 0f;
                    NGUITools.SetActive(m_dropButtons[slotX, slotY].Highlight.gameObject, false);
                }
            }
            return itemsRemoved;
        }

        /// <summary>
        /// Destroys the unit's row, removes it from the assigned and recruited lists and the local
        /// config, re-lays out, scrolls to the top and marks the list dirty.
        /// </summary>
        private void ClearUnitEverywhere(int id)
        {
            if (m_unitDictionary.ContainsKey(id) && m_unitDictionary[id].Transform != null)
            {
                Object.Destroy(m_unitDictionary[id].Transform.gameObject);
                m_unitDictionary.Remove(id);
            }
            m_unitsInAssignedList.Remove(id);
            m_unitsInAvailableList.Remove(id);
            m_localArmyConfig.RemoveAll(item => item.ID == id);
            RepositionUnitGrid();
            ScrollTo(0);
            m_dirty = true;
        }


        /// <summary>
        /// Re-sorts the rows, then updates the scroll bars and position for the new content size.
        /// </summary>
        private void RepositionUnitGrid()
        {
            m_uiGrid.Reposition();
            m_uiScrollView.UpdateScrollbars(true);
            m_uiScrollView.UpdatePosition();
        }

        /// <summary>
        /// Resets the local config, section lists and cache, and destroys every row.
        /// </summary>
        private void ClearLists()
        {
            m_localArmyConfig.Clear();
            m_unitsInAssignedList.Clear();
            m_unitsInMilitiaList.Clear();
            m_unitsInAvailableList.Clear();
            m_unitsCache.Clear();
            foreach (var unitPair in m_unitDictionary)
            {
                NGUITools.Destroy(unitPair.Value.Transform.gameObject);
            }
            m_unitDictionary.Clear();
        }

        /// <summary>
        /// Stores only an ID and looks the unit up on each read, so it returns the realm's current
        /// unit object. Assigning null stores UnitIDNone.
        /// </summary>
        private MilitaryConfig.Unit SelectedUnit
        {
            get { return ClientRealmState.MilitaryConfig.GetUnit(m_selectedUnitID); }
            set { m_selectedUnitID = value == null ? UnitIDNone : value.ID; }
        }

        /// <summary>
        /// Comparator for the grid. It compares sections first, from the name prefix: "105
        /// Swordsmen" and "000 AttentionSeparator" give 1 and 0. Within a section, separators come
        /// first and two separators are equal. Rows are compared by the active column, larger
        /// first, and the result is negated for Ascending. Rows without a known unit compare equal.
        /// </summary>
        private int SortUnitList(Transform transform1, Transform transform2)
        {
            int sectionIndex1 = int.Parse(transform1.name.Substring(0, 3)) / 100;
            int sectionIndex2 = int.Parse(transform2.name.Substring(0, 3)) / 100;

            if (sectionIndex1 < sectionIndex2)
            {
                return -1;
            }
            if (sectionIndex1 > sectionIndex2)
            {
                return 1;
            }

            bool isSeparatorLabel1 = transform1.name.EndsWith("Separator");
            bool isSeparatorLabel2 = transform2.name.EndsWith("Separator");
            if (isSeparatorLabel1 && !isSeparatorLabel2)
            {
                return -1;
            }
            if (!isSeparatorLabel1 && isSeparatorLabel2)
            {
                return 1;
            }

            if (isSeparatorLabel1 && isSeparatorLabel2)
            {
                return 0;
            }
            ListItem item1 = null;
            MilitaryConfig.Unit unit1 = null;
            ListItem item2 = null;
            MilitaryConfig.Unit unit2 = null;
            foreach (var pair in m_unitDictionary)
            {
                if (pair.Value.Transform == transform1)
                {
                    item1 = pair.Value;
                    unit1 = ClientRealmState.MilitaryConfig.GetUnit(pair.Key);
                }
                else if (pair.Value.Transform == transform2)
                {
                    item2 = pair.Value;
                    unit2 = ClientRealmState.MilitaryConfig.GetUnit(pair.Key);
                }
                if (item1 != null && item2 != null)
                {
                    break;
                }
            }

            int delta = 0;

            if (item1 != null && unit1 != null && item2 != null && unit2 != null)
            {
                switch (m_unitListSortType)
                {
                    case UnitListSortType.Name:
                        // The arguments are swapped, so Decending runs Z to A and Ascending, the
                        // starting mode for names, runs A to Z.
                        delta = string.Compare(TransformHelpers.FindIncludingInactive(transform2, "NameLabel").GetComponent<UILabel>().text, TransformHelpers.FindIncludingInactive(transform1, "NameLabel").GetComponent<UILabel>().text, System.StringComparison.OrdinalIgnoreCase);
                        break;
                    case UnitListSortType.Rank:
                        // Artillery counts as rank -1, so it falls below every real rank.
                        int r1 = unit1.IsArtillery ? -1 : unit1.RankIndex;
                        int r2 = unit2.IsArtillery ? -1 : unit2.RankIndex;
                        delta = r2 > r1 ? 1 : (r2 < r1 ? -1 : 0);
                        break;
                    case UnitListSortType.Attribs:
                        int unitAttr1 = ClientRealmState.GetUnitStatsValue(unit1);
                        int unitAttr2 = ClientRealmState.GetUnitStatsValue(unit2);
                        delta = unitAttr2 > unitAttr1 ? 1 : (unitAttr2 < unitAttr1 ? -1 : 0);
                        break;
                    case UnitListSortType.Skill:
                        int unitSkillrank1 = unit1.IsArtillery ? -1 : unit1.GetActiveSkillRank(ClientRealmState.BattleSystemSettings);
                        int unitSkillrank2 = unit2.IsArtillery ? -1 : unit2.GetActiveSkillRank(ClientRealmState.BattleSystemSettings);
                        // Ties cascade through skill rank, then skill value, then units with a
                        // skill before units without one, then the skill type's name. Artillery
                        // counts as rank -1, so in Decending order it follows units that have a
                        // rank.
                        if (unitSkillrank1 != unitSkillrank2)
                        {
                            delta = unitSkillrank2 > unitSkillrank1 ? 1 : -1;
                        }
                        else
                        {
                            int unitSkillValue1 = unit1.IsArtillery ? -1 : unit1.GetActiveSkillValue(ClientRealmState.BattleSystemSettings);
                            int unitSkillValue2 = unit2.IsArtillery ? -1 : unit2.GetActiveSkillValue(ClientRealmState.BattleSystemSettings);
                            if (unitSkillValue1 != unitSkillValue2)
                            {
                                delta = unitSkillValue2 > unitSkillValue1 ? 1 : -1;
                            }
                            else
                            {
                                var s1 = unit1.GetActiveSkillType(ClientRealmState.BattleSystemSettings);
                                var s2 = unit2.GetActiveSkillType(ClientRealmState.BattleSystemSettings);
                                if (s2 != SkillType.None && s1 == SkillType.None)
                                {
                                    delta = 1;
                                }
                                else if (s1 != SkillType.None && s2 == SkillType.None)
                                {
                                    delta = -1;
                                }
                                else
                                {
                                    string st1 = unit1.IsArtillery ? "ZZ" : s1.ToString();
                                    string st2 = unit2.IsArtillery ? "ZZ" : s2.ToString();
                                    delta = string.Compare(st2, st1, System.StringComparison.OrdinalIgnoreCase);
                                }
                            }
                        }
                        break;
                    case UnitListSortType.XP:
                        // Artillery counts as -1 experience and so sorts below every other unit in
                        // Decending order.
                        int xp1 = unit1.IsArtillery ? -1 : unit1.Experience;
                        int xp2 = unit2.IsArtillery ? -1 : unit2.Experience;
                        delta = xp2 > xp1 ? 1 : (xp2 < xp1 ? -1 : 0);
                        break;
                    case UnitListSortType.Status:
                        // artillery units are sent to the end of the list
                        string st1S = unit1.IsArtillery ? "ZZ" : (string.IsNullOrEmpty(item1.Status.text) ? "Z" : item1.Status.text);
                        string st2S = unit2.IsArtillery ? "ZZ" : (string.IsNullOrEmpty(item2.Status.text) ? "Z" : item2.Status.text);
                        // An empty status becomes "Z". Comparing the second text to the first
                        // means Decending runs Z to A; Status starts Ascending, A to Z.
                        delta = string.Compare(st2S, st1S, System.StringComparison.OrdinalIgnoreCase);
                        break;
                    default:
                        break;
                }
            }

            // Flips every column comparison. Results returned earlier for sections and separators
            // are not flipped, so sections keep their order either way.
            if (m_unitListSortMode == UnitListSortMode.Ascending)
            {
                delta = -delta;
            }

            return delta;
        }
    }
}
