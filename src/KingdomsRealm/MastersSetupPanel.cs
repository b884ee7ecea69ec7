/*
 * Builds and refreshes a two-column masters screen: a scrolling, sorted list of masters on the
 * left and the selected master's details on the right, with buttons to start a master's objective
 * or locate its assigned cell. The constructor turns scene objects into templates and creates one
 * row per master type plus two section headers. Show, Setup, realm deserialization and each frame
 * step call UpdateListItems. That method redraws only rows whose ListItemData snapshot changed,
 * then recomputes positions so the grid's CustomSort orders headers and rows. The selection lives
 * in m_selectedMaster and ShowMasterDetails pushes it to the details column.
 */
using System;
using System.Collections.Generic;

using KingdomsClient;

using UnityEngine;

namespace KingdomsRealm
{
    public class MastersSetupPanel : GamePanel
    {
        /// <summary>
        /// Number of rows created and size of m_lastMastersData. Rows are named after MasterType
        /// values 0 to 14, and (int)masterType indexes the snapshot array, so master values must
        /// stay in that range.
        /// </summary>
        private const int NumMasterTypes = 15;

        /// <summary>
        /// Set at the end of CreateListItems. The frame step and the deserialization handler do
        /// nothing until it is true.
        /// </summary>
        private bool m_initialised;

        private readonly UIPanel m_panel;
        private readonly UIGridExtended m_grid;
        private readonly GameObject m_listItemTemplate;
        private readonly GameObject m_sectionHeaderTemplate;
        private readonly Transform m_leftSection;
        private readonly Transform m_rightSection;
        private readonly UIButton m_startObjectiveButton;
        private readonly UIButton m_locateAssignedButton;

        /// <summary>
        /// Sort positions of the two section headers, written by SetItemListOrderAndHeaders and
        /// read by ListItemSortPos.
        /// </summary>
        private int m_section1HeaderPos;
        private int m_section2HeaderPos;
        private GameObject m_section1Header;
        private GameObject m_section2Header;
        private MasterType m_selectedMaster = MasterType.None;

        /// <summary>
        /// Sort position of each master row, rebuilt from zero by SetItemListOrderAndHeaders.
        /// ListItemSortPos indexes it directly, so every master row the grid sorts needs an entry
        /// here.
        /// </summary>
        private readonly Dictionary<MasterType, int> m_itemPositions = new Dictionary<MasterType, int>();
        /// <summary>
        /// Last snapshot applied to each row, indexed by (int)MasterType. It starts as default
        /// structs, and a row is redrawn only when its new snapshot differs from the stored one.
        /// </summary>
        private readonly ListItemData[] m_lastMastersData = new ListItemData[NumMasterTypes];

        public MastersSetupPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.MastersSetupPanel, null)
        {
            m_leftSection = Transform.FindIncludingInactive("LeftSection");
            m_rightSection = Transform.FindIncludingInactive("RightSection");

            m_grid = m_leftSection.FindIncludingInactive("Grid").GetComponent<UIGridExtended>();
            m_panel = m_grid.transform.parent.GetComponent<UIPanel>();

            Transform.FindIncludingInactive("Header1").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Header_Title);
            Transform.FindIncludingInactive("Header2").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Header_Effect);
            Transform.FindIncludingInactive("Header3").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Header_Status);

            Transform.FindIncludingInactive("Confirm").GetComponent<UIButtonClick>().OnClicked = OnExitClicked;

            m_locateAssignedButton = Transform.FindIncludingInactive("Locate").GetComponent<UIButton>();
            m_locateAssignedButton.GetLabel("Label").text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Action_Locate);
            m_locateAssignedButton.GetComponent<UIButtonClick>().OnClicked = OnLocateAssignedClicked;
            m_locateAssignedButton.GetComponent<UIButtonClick>().OnClickedDisabled = OnLocateAssignedClickedDisabled;

            m_startObjectiveButton = Transform.FindIncludingInactive("StartObjective").GetComponent<UIButton>();
            m_startObjectiveButton.GetLabel("Label").text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Action_FulfilDemand);
            m_startObjectiveButton.GetComponent<UIButtonClick>().OnClicked = OnStartObjectiveClicked;
            m_startObjectiveButton.GetComponent<UIButtonClick>().OnClickedDisabled = OnStartObjectiveClickedDisabled;

            // The scene row is deactivated before cloning so the template is inactive. The
            // original is destroyed immediately so the grid holds only the rows CreateListItems
            // adds.
            GameObject listItem = Transform.FindIncludingInactive("Item").gameObject;
            listItem.SetActive(false);
            m_listItemTemplate = GameObject.Instantiate(listItem);
            UnityEngine.Object.DestroyImmediate(listItem);

            GameObject sectionHeader = Transform.FindIncludingInactive("SectionHeader").gameObject;
            sectionHeader.SetActive(false);
            m_sectionHeaderTemplate = GameObject.Instantiate(sectionHeader);
            UnityEngine.Object.DestroyImmediate(sectionHeader);

            CreateListItems();
        }

        public override void Show(bool fade = false)
        {
            base.Show(fade);

            UpdateListItems();
            // Redraws details for the remembered selection. ShowMasterDetails returns at once
            // while nothing is selected.
            ShowMasterDetails(m_selectedMaster);
        }

        public void Setup()
        {
            GamePanelManager.SetupsPanelGroup.SetHeaderTitle(LocalizedStringID.Masters_Title);

            UpdateListItems();
            ShowMasterDetails(m_selectedMaster);
        }

        public override void PostRealmDeserialization(int ackID)
        {
            if (m_initialised)
            {
                UpdateListItems();
                ShowMasterDetails(m_selectedMaster);
            }
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            if (!m_initialised)
            {
                return;
            }

            GridCell assignedCell = ClientRealmState.MastersAssignedCell(m_selectedMaster);

            MasterType inProgressMaster = ClientRealmState.ActiveMasterObjective != null ? ClientRealmState.ActiveMasterObjective.MasterType : MasterType.None;
            // IsMasterAvailable(…, false) serves as the "assigned" test here. Start needs it
            // false, while Locate needs it true and a known cell.
            bool assigned = ClientRealmState.IsMasterAvailable(m_selectedMaster, false);
            bool onCooldown = ClientRealmState.IsMasterOnCooldown(m_selectedMaster);

            // Start is allowed only for a master off cooldown, not available, and not the one
            // whose objective is running. For example, with master A's objective active, selecting
            // A disables Start, and clicking it reports that A is already being fulfilled.
            m_startObjectiveButton.isEnabled = !onCooldown && !assigned && m_selectedMaster != inProgressMaster;
            m_locateAssignedButton.isEnabled = assigned && assignedCell != null;

            // Re-clip the panel to update the panel clipping planes.
            m_panel.clipping = UIDrawCall.Clipping.None;
            m_panel.clipping = UIDrawCall.Clipping.AlphaClip;

            // UpdateListItems may already select the first master row. If nothing is selected
            // after it, the first key of AssignableMasters is chosen.
            UpdateListItems();

            if (m_selectedMaster == MasterType.None)
            {
                SelectMaster(ClientRealmState.AssignableMasters.Keys.First());
            }
        }

        private void UpdateListItems()
        {
            // Installs SortItems as the grid's comparer before any reposition below.
            m_grid.CustomSort = SortItems;

            int numUpdated = 0;

            foreach (Transform listItem in m_grid.transform)
            {
                // Section headers map to None and are skipped, so only master rows get snapshots.
                MasterType masterType = ListItemMasterType(listItem);

                if (masterType == MasterType.None)
                {
                    continue;
                }

                ListItemData newData = new ListItemData(masterType, m_selectedMaster, ClientRealmState);

                // Rows on cooldown are redrawn every call so their countdown text keeps changing,
                // because == ignores CooldownTimer. Other rows are redrawn only when a flag
                // differs from the cached snapshot.
                if (newData.IsOnCooldown || newData != m_lastMastersData[(int)masterType])
                {
                    UpdateListItem(listItem, masterType, newData);

                    m_lastMastersData[(int)masterType] = newData;

                    ++numUpdated;
                }
            }

            if (numUpdated > 0)
            {
                // A redrawn row may move between sections, so positions and header visibility are
                // recomputed before repositioning.
                SetItemListOrderAndHeaders();

                UIScrollView scrollView = m_grid.transform.parent.GetComponent<UIScrollView>();

                // The scroll position is reset only while the vertical bar value is at or below
                // zero; other offsets are left as they are.
                if (scrollView.verticalScrollBar.value <= 0.0f)
                {
                    m_grid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
                }

                m_grid.Reposition();
                m_panel.Update();
            }

            // Index 1 skips position 0, which SetItemListOrderAndHeaders always gives to whichever
            // section header is visible first.
            if (m_selectedMaster == MasterType.None && m_grid.OrderedItems.Count > 1)
            {
                SelectMaster(ListItemMasterType(m_grid.OrderedItems[1]));
            }
        }

        private MasterType ListItemMasterType(Transform listItem)
        {
            // CreateListItems names rows after MasterType values and headers start with "Section".
            // Any other name makes Enum.Parse throw ArgumentException.
            return ((listItem.name.StartsWith("Section") ? MasterType.None : (MasterType)Enum.Parse(typeof(MasterType), listItem.name)));
        }

        private void UpdateListItem(Transform listItem, MasterType masterType, ListItemData masterData)
        {
            // The row is hidden first and shown again only at the end, so a locked master's row
            // stays hidden.
            NGUITools.SetActive(listItem.gameObject, false);

            if (!masterData.IsUnlocked)
            {
                return;
            }

            GameObject inProgressIcon = listItem.FindIncludingInactive("InProgressIcon").gameObject;
            NGUITools.SetActive(inProgressIcon, masterData.InProgress);

            GameObject fulfilledIcon = listItem.FindIncludingInactive("AssignedIcon").gameObject;
            NGUITools.SetActive(fulfilledIcon, masterData.IsAssigned);

            UILabel statusLabel = listItem.FindIncludingInactive("Status").GetComponent<UILabel>();

            // Status precedence is cooldown, then the None string when neither available nor in
            // progress, then in progress, assigned, and available. For example, an available
            // master whose objective is running reads In Progress; an available, unassigned, idle
            // one reads Available.
            LocalizedStringID statusStringID = masterData.IsOnCooldown ? LocalizedStringID.Masters_Status_OnCooldown :
                                               (!masterData.IsAvailable && !masterData.InProgress) ? LocalizedStringID.None :
                                                masterData.InProgress ? LocalizedStringID.Masters_Status_InProgress : masterData.IsAssigned ? LocalizedStringID.Masters_Status_Assigned : LocalizedStringID.Masters_Status_Available;

            string statusString = LanguageManager.GetLocalizedString(statusStringID);

            if (masterData.IsOnCooldown)
            {
                // Cooldown rows add the remaining time on a second line, which is why they are
                // redrawn every update.
                statusString += "\n" + UIManager.FormatTimePartial(masterData.CooldownTimer.Seconds, TimeHelpers.TimeFormat.Dynamic);
            }

            statusLabel.text = statusString;

            BattleSystemSetup.MasterDetails masterDetails = ClientRealmState.ClientRealm.BattleSystemSettings.GetMasterDetailsByType(masterType);

            UILabel effectsLabel = listItem.FindIncludingInactive("Effects").GetComponent<UILabel>();
            effectsLabel.text = MasterHelpers.GetEffectsDescription(masterDetails, LanguageManager);

            SetListItemColours(listItem, statusLabel, masterData.IsAvailable, masterData.IsAssigned, masterData.InProgress);

            NGUITools.SetActive(listItem.gameObject, true);
        }

        private void SetListItemColours(Transform listItem, UILabel statusLabel, bool isAvailable, bool isAssigned, bool inProgress)
        {
            bool selectedItem = IsSelectedItem(listItem);

            // The selected row always uses the highlight colour. Otherwise assigned outranks in
            // progress, which outranks available, and unfulfilled is the fallback.
            Color colour = ClientRealm.RealmUISettings.ArmySetupPanelListHighlightColor;

            if (!selectedItem)
            {
                colour = isAssigned ? ClientRealm.RealmUISettings.MastersListItemAssigned :
                         inProgress ? ClientRealm.RealmUISettings.MastersListItemFulfilling :
                         isAvailable ? ClientRealm.RealmUISettings.MastersListItemFulfilledButUnassigned : ClientRealm.RealmUISettings.MastersListItemUnfulfilled;
            }

            listItem.FindIncludingInactive("Color").GetComponent<UISprite>().color = colour;

            Color fontColour = Color.white;

            // Only unselected rows that are neither assigned nor in progress get the used font
            // colour. All other rows stay white.
            if (!selectedItem && !isAssigned && !inProgress)
            {
                fontColour = ClientRealm.RealmUISettings.ArmySetupPanelListUsedFontColor;
            }

            UILabel nameLabel = listItem.FindIncludingInactive("Name").GetComponent<UILabel>();
            nameLabel.color = fontColour;

            UILabel effectsLabel = listItem.FindIncludingInactive("Effects").GetComponent<UILabel>();
            effectsLabel.color = fontColour;

            statusLabel.color = fontColour;

            // Unselected, unassigned rows get their image RGB scaled to 0.25. Alpha is then reset
            // to 1, because multiplying a Color by a float also scales alpha.
            Color imageColour = Color.white * ((selectedItem || isAssigned) ? 1.0f : 0.25f);
            imageColour.a = 1.0f;

            UISprite image = listItem.FindIncludingInactive("Image").GetComponent<UISprite>();
            image.color = imageColour;
        }

        private void CreateListItems()
        {
            // Repeats the constructor's lookup, so these are the same objects as m_grid and
            // m_panel.
            UIGridExtended grid = m_leftSection.FindIncludingInactive("Grid").GetComponent<UIGridExtended>();
            UIPanel panel = grid.transform.parent.GetComponent<UIPanel>();

            m_section1Header = NGUITools.AddChild(grid.gameObject, m_sectionHeaderTemplate);
            m_section1Header.name = "Section1Header";
            m_section1Header.transform.FindIncludingInactive("Label").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Header_DemandsFulfilled);

            m_section2Header = NGUITools.AddChild(grid.gameObject, m_sectionHeaderTemplate);
            m_section2Header.name = "Section2Header";
            m_section2Header.transform.FindIncludingInactive("Label").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Header_HaveDemands);

            // Each row is named with its enum name so ListItemMasterType can parse it back. Clicks
            // on a row route to SelectMaster.
            for (int i = 0; i < NumMasterTypes; ++i)
            {
                GameObject listItem = NGUITools.AddChild(grid.gameObject, m_listItemTemplate);
                listItem.name = ((MasterType)i).ToString();

                listItem.GetComponent<UIWidget>().isDraggable = true;
                listItem.GetComponent<UIButtonClick>().OnClicked = OnListItemClicked;

                UISprite image = listItem.transform.FindIncludingInactive("Image").GetComponent<UISprite>();
                image.spriteName = MasterHelpers.GetImageSpriteName((MasterType)i);

                UILabel nameLabel = listItem.transform.FindIncludingInactive("Name").GetComponent<UILabel>();
                nameLabel.text = MasterHelpers.GetMasterTitleString((MasterType)i, LanguageManager);
            }

            // Sets the first positions and header visibility from the current realm state before
            // the grid is laid out.
            SetItemListOrderAndHeaders();

            grid.Reposition();
            panel.Update();

            m_initialised = true;
        }

        private void OnLocateAssignedClicked(GameObject button)
        {
            // The explicit cast throws InvalidCastException if the cell is another GridCell type.
            // A null result passes through the cast and is handled below.
            ClientGridCell masterCell = (ClientGridCell)ClientRealmState.MastersAssignedCell(m_selectedMaster);

            if (masterCell != null)
            {
                // The panel is hidden before the selection changes and the camera pans to the
                // master's cell.
                GamePanelManager.HideCurrentPanel();

                ClientRealmState.TryChangeSelection(new CellSelection(masterCell, ClientRealmState));
                ClientRealmState.TryPanCamera(masterCell.Position, 1.0f, 0.5f, null);
            }
        }

        private void OnLocateAssignedClickedDisabled(GameObject button)
        {
            ClientRealmState.ShowMessage(LocalizedStringID.Master_Message_CantLocate, false, 0.0f, true);
        }

        private void OnStartObjectiveClicked(GameObject button)
        {
            // Refreshes rows and details at once rather than waiting for the next frame step or
            // realm update.
            ClientRealmState.IssueStartMasterObjectiveOrder(m_selectedMaster);

            UpdateListItems();
            ShowMasterDetails(m_selectedMaster);
        }

        private void OnStartObjectiveClickedDisabled(GameObject button)
        {
            // A running objective for the selected master gets its own message. Every other reason
            // Start is disabled, such as cooldown or availability, is reported as demands
            // fulfilled.
            if (ClientRealmState.ActiveMasterObjective != null && ClientRealmState.ActiveMasterObjective.MasterType == m_selectedMaster)
            {
                ClientRealmState.ShowMessage(LocalizedStringID.Master_Message_AlreadyFulfilling, false, 0.0f, true);
            }
            else
            {
                ClientRealmState.ShowMessage(LocalizedStringID.Master_Message_DemandsFulfilled, false, 0.0f, true);
            }
        }

        private void OnListItemClicked(GameObject listItem)
        {
            SelectMaster(ListItemMasterType(listItem.transform));
        }

        private void SelectMaster(MasterType masterType)
        {
            m_selectedMaster = masterType;
            ShowMasterDetails(masterType);
        }

        private bool IsSelectedItem(Transform listItem)
        {
            bool selected = m_selectedMaster == ListItemMasterType(listItem);

            return selected;
        }

        private void ShowMasterDetails(MasterType masterType)
        {
            if (masterType == MasterType.None)
            {
                return;
            }

            // Also records the selection, so Show, Setup and realm refreshes redisplay the same
            // master.
            m_selectedMaster = masterType;

            BattleSystemSetup.MasterDetails masterDetails = ClientRealmState.ClientRealm.BattleSystemSettings.GetMasterDetailsByType(masterType);

            bool isAvailable = ClientRealmState.AssignableMasters.ContainsKey(masterType);
            bool isAssigned = ClientRealmState.AssignedMasters.ContainsKey(masterType);

            UILabel titleLabel = m_rightSection.FindIncludingInactive("NameLabel").GetComponent<UILabel>();
            titleLabel.text = MasterHelpers.GetMasterNameString(masterType, LanguageManager);

            UISprite image = m_rightSection.FindIncludingInactive("Image").GetComponent<UISprite>();
            image.spriteName = MasterHelpers.GetImageSpriteName(masterType);

            UILabel flavourLabel = m_rightSection.FindIncludingInactive("Flavour").GetComponent<UILabel>();
            flavourLabel.text = MasterHelpers.GetMasterFlavourText(masterDetails.MasterType, LanguageManager);

            UILabel demandsTitleLabel = m_rightSection.FindIncludingInactive("DemandsTitle").GetComponent<UILabel>();
            UILabel demandsDescLabel = m_rightSection.FindIncludingInactive("DemandsDesc").GetComponent<UILabel>();

            // A master that is neither assignable nor assigned lists its demands. Otherwise the
            // column lists the buildings the master applies to.
            if (!isAvailable && !isAssigned)
            {
                demandsTitleLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Header_Demands);
                demandsDescLabel.text = MasterHelpers.GetDemandsDescription(masterDetails, LanguageManager);
            }
            else
            {
                demandsTitleLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Header_TargetBuildings);
                demandsDescLabel.text = MasterHelpers.GetApplicableBuildingsDescription(masterDetails, LanguageManager);
            }
        }

        private int SortItems(Transform listItem1, Transform listItem2)
        {
            int pos1 = ListItemSortPos(listItem1);
            int pos2 = ListItemSortPos(listItem2);

            int diff = pos1 - pos2;

            // Reduces the difference to -1, 0 or 1. For example, positions 2 and 5 give -1, so the
            // lower position sorts first.
            return (diff > 0) ? 1 : ((diff == 0) ? 0 : -1);
        }

        private int ListItemSortPos(Transform listItem)
        {
            // Headers are matched by reference first. Passed to the dictionary, a header would map
            // to None, which has no entry.
            int itemPos = (listItem == m_section1Header.transform) ? m_section1HeaderPos :
                          (listItem == m_section2Header.transform) ? m_section2HeaderPos : m_itemPositions[ListItemMasterType(listItem)];

            return itemPos;
        }

        private void OnExitClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
        }

        private bool SetItemListOrderAndHeaders()
        {
            bool changed = false;

            int pos = 0;
            m_itemPositions.Clear();

            // Section 1 appears when any master is assignable. It lists assigned masters first,
            // then the remaining assignable ones, with ContainsKey preventing a second entry.
            bool section1IsVisible = ClientRealmState.AssignableMasters.Count > 0;
            changed = changed || m_section1Header.GetActive() != section1IsVisible;

            m_section1Header.SetActive(section1IsVisible);

            if (section1IsVisible)
            {
                // Positions run on from 0 across both sections. For example, 2 assigned masters
                // plus 1 other assignable one give header 1 position 0, rows 1 to 3, and header 2
                // position 4.
                m_section1HeaderPos = pos++;

                foreach (KeyValuePair<MasterType, AssignedMasterDetails> mastersData in ClientRealmState.AssignedMasters)
                {
                    m_itemPositions.Add(mastersData.Key, pos++);
                }

                foreach (MasterType masterType in ClientRealmState.AssignableMasters.Keys)
                {
                    if (!m_itemPositions.ContainsKey(masterType))
                    {
                        m_itemPositions.Add(masterType, pos++);
                    }
                }
            }

            List<MasterType> unassignableMasters = ClientRealmState.UnlockedMasters;
            // Section 2 appears when some masters are unlocked and fewer than all NumMasterTypes
            // are assignable.
            bool section2IsVisible = unassignableMasters.Count > 0 && ClientRealmState.AssignableMasters.Count < NumMasterTypes;
            changed = changed || m_section2Header.GetActive() != section2IsVisible;

            m_section2Header.SetActive(section2IsVisible);

            if (section2IsVisible)
            {
                m_section2HeaderPos = pos++;

                // The master of a running, incomplete objective is placed first in section 2.
                if (ClientRealmState.ActiveMasterObjective != null && !ClientRealmState.ActiveMasterObjective.IsComplete)
                {
                    m_itemPositions.Add(ClientRealmState.ActiveMasterObjective.MasterType, pos++);
                }

                // Unlocked masters that already have a position are skipped, so each master gets
                // one slot.
                foreach (MasterType masterType in unassignableMasters)
                {
                    if (!m_itemPositions.ContainsKey(masterType))
                    {
                        m_itemPositions.Add(masterType, pos++);
                    }
                }
            }

            return changed;
        }

        /// <summary>
        /// Snapshot of one row's display state. It is compared with the previous snapshot to decide
        /// whether the row needs redrawing.
        /// </summary>
        private struct ListItemData
        {
            public ListItemData(MasterType masterType, MasterType selectedMaster, ClientRealmState clientRealmState)
                : this()
            {
                Selected = masterType == selectedMaster;
                MasterType = masterType;

                MasterType inProgressMaster = clientRealmState.ActiveMasterObjective != null ? clientRealmState.ActiveMasterObjective.MasterType : MasterType.None;

                InProgress = masterType == inProgressMaster && clientRealmState.ActiveMasterObjective != null && !clientRealmState.ActiveMasterObjective.IsComplete;
                IsUnlocked = clientRealmState.GatedContent.IsUnlocked(masterType);
                IsAvailable = clientRealmState.IsMasterAvailable(masterType, false);
                IsAssigned = clientRealmState.IsMasterAssigned(masterType);

                IsOnCooldown = clientRealmState.IsMasterOnCooldown(masterType);
                // The timer is read from AssignableMasters only when the master is on cooldown;
                // otherwise it is null.
                CooldownTimer = IsOnCooldown ? clientRealmState.AssignableMasters[masterType].EventTimer : null;
            }

            public bool Selected { get; private set; }
            public MasterType MasterType { get; private set; }
            public bool IsUnlocked { get; private set; }
            public bool InProgress { get; private set; }
            public bool IsOnCooldown { get; private set; }
            public bool IsAvailable { get; private set; }
            public bool IsAssigned { get; private set; }

            public EventTimer CooldownTimer { get; private set; }

            /// <summary>
            /// Equality ignores CooldownTimer, so a ticking timer alone never counts as a change.
            /// </summary>
            public static bool operator ==(ListItemData lhs, ListItemData rhs)
            {
                return (lhs.Selected == rhs.Selected &&
                        lhs.MasterType == rhs.MasterType &&
                        lhs.IsUnlocked == rhs.IsUnlocked &&
                        lhs.InProgress == rhs.InProgress &&
                        lhs.IsOnCooldown == rhs.IsOnCooldown &&
                        lhs.IsAvailable == rhs.IsAvailable &&
                        lhs.IsAssigned == rhs.IsAssigned);
            }

            public static bool operator !=(ListItemData lhs, ListItemData rhs)
            {
                return !(lhs == rhs);
            }
        }
    }
}
