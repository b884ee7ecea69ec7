/*
 * Lets the player assign up to three powers from a grid of available powers (left) to three slots
 * (right), either by dragging or by clicking a grid item and then a slot. Two selection fields
 * drive the view: m_leftSelection is a power picked from the grid, m_rightSelection one picked in
 * a slot, and GetSelectedPower prefers the left one when filling the info title, rank rows and
 * building button. Setup rebuilds the grid, loads the slots from MilitaryConfig's assigned powers
 * and renders once. Slot changes go through UpdateLocalPowers and ApplyChanges, which rewrite the
 * assigned powers and, unless told not to, issue a power config order. PanelFrameStepUpdate
 * repaints every item each frame, including tutorial collider gating, drop flashes and the hover
 * pulse.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class PowerSetupPanel : GamePanel
    {
        /// <summary>
        /// Visual handles for one grid item or slot plus its drag item. LockSprite is set only for
        /// grid items in SetupPowers, so slot items leave it null. FlashTimer counts seconds since
        /// a drop, for the fading overbright.
        /// </summary>
        public class UIPowerItem
        {
            public UnityEngine.Transform Transform;

            public UISprite HightlightSprite;

            public UISprite IconSprite;

            public UISprite LockSprite;

            public UIButton RemoveButton;

            public PowerDragDropItem Item;

            public float FlashTimer;
        }

        /// <summary>
        /// Labels for one rank row; m_rankLines holds one per rank, indexed 0 to 2 for ranks 1 to
        /// 3.
        /// </summary>
        private class RankLine
        {
            public UILabel RankLabel;

            public UILabel DescriptionLabel;
        }

        /// <summary>
        /// Rebuilt by UpdateLocalPowers from the non-empty slots in slot order, each with its
        /// current rank.
        /// </summary>
        private readonly List<MilitaryConfig.PowerConfig> m_localPowers = new List<MilitaryConfig.PowerConfig>();

        /// <summary>
        /// Copy of m_localPowers taken at the end of Setup, after the slots are loaded.
        /// </summary>
        private readonly List<MilitaryConfig.PowerConfig> m_initialLocalPowers = new List<MilitaryConfig.PowerConfig>();

        /// <summary>
        /// Maps every grid item and every slot item to its UIPowerItem. SetupPowers clears and
        /// refills it, and drop and click handlers index it directly, so an unregistered item would
        /// throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<PowerDragDropItem, UIPowerItem> m_iconDictionary = new Dictionary<PowerDragDropItem, UIPowerItem>();

        /// <summary>
        /// Grid items, rebuilt on each Setup.
        /// </summary>
        private readonly List<UIPowerItem> m_leftItems = new List<UIPowerItem>();

        /// <summary>
        /// The three slot items, created once in the constructor and reused across Setups.
        /// </summary>
        private readonly List<UIPowerItem> m_rightItems = new List<UIPowerItem>();

        private readonly RankLine[] m_rankLines = new RankLine[3];

        /// <summary>
        /// Items still fading after a drop; the frame update removes them once their timer reaches
        /// the animation length.
        /// </summary>
        private readonly List<UIPowerItem> m_flashingIcons = new List<UIPowerItem>();

        private readonly UIGridExtended m_leftGrid;

        private readonly Transform m_leftItemTemplate;

        private readonly UILabel m_title;

        private readonly UILabel m_powerDescriptionLabel;

        /// <summary>
        /// Power picked from the grid, or None.
        /// </summary>
        private PowerType m_leftSelection;

        private readonly Transform m_buildingTransform;

        /// <summary>
        /// Power picked in a slot, or a locked grid power shown for information; None when nothing
        /// is picked.
        /// </summary>
        private PowerType m_rightSelection;

        /// <summary>
        /// Item being dragged, set on drag start and destroyed by ClearSelection.
        /// </summary>
        private PowerDragDropItem m_draggedItem;

        /// <summary>
        /// Left selection at the last unlock-highlight refresh. Setup sets it to PowerType.Count,
        /// which SetupPowers never puts on a grid item, so the next flagged frame refreshes the
        /// highlights.
        /// </summary>
        private PowerType m_previousLeftSelection;

        /// <summary>
        /// Set when grid highlights are refreshed so the slot highlights follow in the same frame.
        /// </summary>
        private bool m_updateRightHighlight;

        private readonly Transform m_rankSection;

        /// <summary>
        /// Drives the sine pulse on the slot under the dragged item.
        /// </summary>
        private float m_hoveringTimer;

        /// <summary>
        /// Slot under the dragged item, or null when none is hovered.
        /// </summary>
        private UIPowerItem m_hoveringItem;

        /// <summary>
        /// Finds child objects by name, wires click handlers and clones the slot template three
        /// times. Each slot's panel draws one depth above this panel, and the template is hidden
        /// afterwards so only the clones show.
        /// </summary>
        public PowerSetupPanel(PanelManager panelManager) : base(panelManager, GamePanelType.PowerSetupPanel)
        {
            Transform.FindIncludingInactive("PowerSetupPanel").GetComponent<UIButtonClick>().OnClicked = OnBackgroundClicked;
            Transform leftPanel = Transform.FindIncludingInactive("1LeftPanel");
            m_leftGrid = leftPanel.FindIncludingInactive("Grid").GetComponent<UIGridExtended>();
            m_leftItemTemplate = leftPanel.FindIncludingInactive("Item");
            leftPanel.FindIncludingInactive("LeftHeaderLabel").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.OrderSetup_AvailableOrders);
            Transform rightPanel = Transform.FindIncludingInactive("2RightPanel");
            Transform infoSection = Transform.FindIncludingInactive("InfoSection");
            m_title = infoSection.FindIncludingInactive("InfoTitleLabel").GetComponent<UILabel>();
            m_powerDescriptionLabel = infoSection.FindIncludingInactive("InfoDescriptionLabel").GetComponent<UILabel>();
            rightPanel.FindIncludingInactive("RightTitleLabel").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.OrderSetup_SelectedOrders);
            Transform rightGrid = rightPanel.FindIncludingInactive("Grid");
            Transform rightItemTemplate = rightPanel.FindIncludingInactive("Item");
            rightPanel.FindIncludingInactive("RankTitleLabel").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.AdvInfoPanel_Header_Rank);
            m_rankSection = rightPanel.FindIncludingInactive("RankSection");
            // Index i names the slot and also selects the matching
            // RankStarsLabel/RankDescriptionLabel pair.
            for (int i = 0; i < 3; i++)
            {
                UIPowerItem rightItem = new UIPowerItem();
                rightItem.Transform = NGUITools.AddChild(rightGrid.gameObject, rightItemTemplate.gameObject).transform;
                rightItem.Transform.name = "Item" + i;
                // One depth above the panel so slot contents render over the panel background.
                rightItem.Transform.GetComponent<UIPanel>().depth = Transform.GetComponent<UIPanel>().depth + 1;
                NGUITools.SetActive(rightItem.Transform.gameObject, state: true);
                rightItem.Item = rightItem.Transform.GetComponent<PowerDragDropItem>();
                // Slots start empty with no sprite; Setup fills them.
                rightItem.Item.Type = PowerType.None;
                rightItem.Item.PowerSetupPanel = this;
                rightItem.Item.Left = false;
                rightItem.IconSprite = rightItem.Transform.FindIncludingInactive("Icon").GetComponent<UISprite>();
                rightItem.IconSprite.spriteName = string.Empty;
                rightItem.HightlightSprite = rightItem.Transform.FindIncludingInactive("Highlight").GetComponent<UISprite>();
                // Small screens scale the remove button by a display setting; others keep scale 1.
                float removeButtonScale = Client.IsSmallScreen ? Client.DisplaySettings.SmallScreenSettings.AdditionalSetupRemoveButtonScale : 1f;
                rightItem.Transform.FindIncludingInactive("Remove").localScale = Vector3.one * removeButtonScale;
                rightItem.RemoveButton = rightItem.Transform.FindIncludingInactive("Remove").GetComponent<UIButton>();
                rightItem.RemoveButton.GetComponent<UIButtonClick>().OnClicked = OnRemovePowerClicked;
                rightItem.Transform.GetComponent<UIButtonClick>().OnClicked = OnIconItemClicked;
                rightItem.Transform.GetComponent<PowerButton>().Setup(this, rightItem);
                m_rightItems.Add(rightItem);
                m_rankLines[i] = new RankLine
                {
                    RankLabel = rightPanel.FindIncludingInactive("RankStarsLabel" + i).GetComponent<UILabel>(),
                    DescriptionLabel = rightPanel.FindIncludingInactive("RankDescriptionLabel" + i).GetComponent<UILabel>()
                };
            }
            // Hidden after cloning so the template itself never shows as a fourth slot.
            NGUITools.SetActive(rightItemTemplate.gameObject, state: false);
            Transform.FindIncludingInactive("Confirm").GetComponent<UIButtonClick>().OnClicked = OnExitClicked;
            m_buildingTransform = Transform.FindIncludingInactive("0Building");
            m_buildingTransform.FindIncludingInactive("Label").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.OrderSetup_Action_ShowChurch);
            m_buildingTransform.GetComponent<UIButtonClick>().OnClicked = OnBuildingClicked;
            // Clicks on the disabled building button go here so the player learns why it is
            // disabled.
            m_buildingTransform.GetComponent<UIButtonClick>().OnClickedDisabled = OnBuildingClickedWhenDisabled;
        }

        /// <summary>
        /// Starts a drag: records the item, lifts it above everything (panel depth 999, sprites 512
        /// to 514), shows the icon plainly without highlight or remove button, and makes its power
        /// the left selection so the info section describes it while dragging.
        /// </summary>
        public void OnLeftItemDragStart(PowerDragDropItem item)
        {
            if (!(item != null))
            {
                return;
            }
            m_draggedItem = item;
            UISprite component = item.transform.FindIncludingInactive("Icon").GetComponent<UISprite>();
            UISprite component2 = item.transform.FindIncludingInactive("Highlight").GetComponent<UISprite>();
            UISprite component3 = item.GetComponent<UISprite>();
            component.depth = 512;
            item.GetComponent<UIPanel>().depth = 999;
            component2.depth = 513;
            component3.depth = 514;
            component.color = Color.white;
            NGUITools.SetActive(component2.gameObject, state: false);
            // Only items that have a Remove child hide it; items without one skip this.
            Transform transform = item.transform.FindIncludingInactive("Remove");
            if (transform != null)
            {
                NGUITools.SetActive(transform.gameObject, state: false);
            }
            m_leftSelection = item.Type;
            // Only an item registered in m_iconDictionary gets its registered icon reset; other
            // items skip this.
            if (m_iconDictionary.ContainsKey(item))
            {
                UIPowerItem uIPowerItem = m_iconDictionary[item];
                uIPowerItem.IconSprite.color = Color.white;
                NGUITools.SetActive(uIPowerItem.HightlightSprite.gameObject, state: false);
            }
            SoundEngine.TriggerUISound("realm_ui_power_drag");
        }

        /// <summary>
        /// Moves the dragged item to the mouse. Dividing by the GameUI root's x scale converts the
        /// mouse position into the root's local units, assuming uniform scale: mouse (400, 200)
        /// with scale 0.5 gives local (800, 400).
        /// </summary>
        public static void OnLeftItemDragMove(PowerDragDropItem powerDragDropItem)
        {
            if (!(powerDragDropItem != null))
            {
                return;
            }
            GameObject gameObject = GameObject.Find("UIRoot/UICamera/GameUI");
            Vector3 mousePos = NGUIHelpers.MousePos;
            Vector3 localScale = gameObject.transform.localScale;
            powerDragDropItem.transform.localPosition = mousePos / localScale.x;
        }

        /// <summary>
        /// Handles a drop. The start item's depth is restored first in every case. The drop changes
        /// slots only when it lands on a slot holding a different power and the power is unlocked;
        /// otherwise selection and dragged item stay as they were.
        /// </summary>
        public void OnLeftItemDragRelease(PowerType type, PowerDragDropItem startItem, PowerDragDropItem endItem)
        {
            startItem.GetComponent<UIPanel>().depth = Transform.GetComponent<UIPanel>().depth + 1;
            if (!endItem.Left && endItem.Type != type && ClientRealmState.MilitaryConfig.IsPowerUnlocked(type))
            {
                // Destroys the dragged object and resets both selections; the dropped power then
                // becomes the right selection so the info section keeps showing it.
                ClearSelection();
                m_rightSelection = type;
                // Slot-to-occupied-slot swap: the source slot, found by type, takes the target's
                // old power. With slots [A,B,None], dragging A from slot 0 onto slot 1 makes slot
                // 0 B and then slot 1 A, giving [B,A,None].
                if (!startItem.Left && endItem.Type != PowerType.None)
                {
                    foreach (UIPowerItem rightItem in m_rightItems)
                    {
                        if (rightItem.Item.Type == type)
                        {
                            rightItem.Item.Type = endItem.Type;
                            rightItem.FlashTimer = 0f;
                            m_flashingIcons.Add(rightItem);
                            break;
                        }
                    }
                }
                // Removes the power from any other slot so it appears once. Dragging A from the
                // grid onto slot 2 with [A,B,None] clears slot 0 and gives [None,B,A]. After a
                // swap the source slot no longer holds it, so it is untouched.
                ClearAllIconItemsOfPowerType(type);
                endItem.Type = type;
                // The target must be a registered slot; all three are registered in SetupPowers.
                UIPowerItem uIPowerItem = m_iconDictionary[endItem];
                uIPowerItem.FlashTimer = 0f;
                m_flashingIcons.Add(uIPowerItem);
                SoundEngine.TriggerUISound("realm_ui_power_drop");
                // Writes the slots back and issues the config order.
                UpdateLocalPowers();
            }
        }

        /// <summary>
        /// Only while dragging: resets the pulse and clears overbright on the slot entered or left.
        /// Leaving sets m_hoveringItem to null, which stops the pulse in the frame update.
        /// </summary>
        public void OnHoverSlot(UIPowerItem powerItem, bool isOver)
        {
            if (!(m_draggedItem == null))
            {
                m_hoveringTimer = 0f;
                powerItem.HightlightSprite.overbright = 0f;
                powerItem.IconSprite.overbright = 0f;
                m_hoveringItem = (isOver ? powerItem : null);
            }
        }

        /// <summary>
        /// Prepares the panel for display. The order matters: the grid must be rebuilt before the
        /// lock loop walks m_leftItems, and slots are emptied before assigned powers are copied in
        /// by index.
        /// </summary>
        public void Setup(PowerType preselectedPower)
        {
            GamePanelManager.SetupsPanelGroup.SetHeaderTitle(LocalizedStringID.OrderSetup_Title);
            SetupPowers();
            ClearSelection();
            foreach (UIPowerItem leftItem in m_leftItems)
            {
                if (ClientRealmState.MilitaryConfig.IsPowerUnlocked(leftItem.Item.Type))
                {
                    NGUITools.SetActive(leftItem.LockSprite.gameObject, state: false);
                    // Unlocked items can be dragged only outside the tutorial.
                    leftItem.Item.enabled = !ClientRealmState.TutorialActive;
                    leftItem.IconSprite.color = Color.white;
                }
                else
                {
                    LockItem(leftItem);
                }
            }
            foreach (UIPowerItem rightItem in m_rightItems)
            {
                rightItem.Item.Type = PowerType.None;
                rightItem.Item.enabled = !ClientRealmState.TutorialActive;
            }
            // Assigned powers fill slots by position; entries beyond three are ignored, and a
            // missing or None entry leaves its slot empty.
            for (int i = 0; i < 3; i++)
            {
                if (ClientRealmState.MilitaryConfig.GetAssignedPowers().Count > i)
                {
                    PowerType type = ClientRealmState.MilitaryConfig.GetAssignedPowerAtIndex(i).Type;
                    if (type != PowerType.None)
                    {
                        m_rightItems[i].Item.Type = type;
                    }
                }
            }
            // Normalises MilitaryConfig to the slot contents without sending an order.
            UpdateLocalPowers(sendToServer: false);
            m_initialLocalPowers.Clear();
            m_initialLocalPowers.AddRange(m_localPowers);
            // Set after ClearSelection so the preselected power survives as the grid pick.
            m_leftSelection = preselectedPower;
            // Renders once with zero delta so the panel is correct before its first regular frame.
            PanelFrameStepUpdate(0f);
            // Set after that render so the next flagged frame refreshes the unlock highlights.
            m_previousLeftSelection = PowerType.Count;
            m_updateRightHighlight = false;
        }

        /// <summary>
        /// Repaints everything from the selection fields and slot contents each frame, then
        /// advances the flash and hover animations.
        /// </summary>
        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);
            CorrectDraggedItemParenting();
            PowerType selectedPower = GetSelectedPower();
            bool panelChanged = ClientRealmState.HasPanelChanged(GamePanelType.PowerSetupPanel);
            // Unlock highlights refresh only while the panel has a pending change flag and the
            // grid pick has changed. Grid items pulse when nothing is picked and all slots are
            // empty, prompting a first pick.
            if (panelChanged && m_previousLeftSelection != m_leftSelection)
            {
                foreach (UIPowerItem leftItem in m_leftItems)
                {
                    if (ClientRealmState.MilitaryConfig.IsPowerUnlocked(leftItem.Item.Type))
                    {
                        HighlightUnlock(leftItem.Transform.gameObject, m_leftSelection == PowerType.None && IsAllRightSlotsEmpty());
                        // Set only when at least one grid power is unlocked; otherwise the slot
                        // highlights are not refreshed.
                        m_updateRightHighlight = true;
                    }
                }
                m_previousLeftSelection = m_leftSelection;
            }
            if (m_updateRightHighlight && panelChanged)
            {
                foreach (UIPowerItem rightItem in m_rightItems)
                {
                    // Slots are highlighted when a grid power is picked and all slots are empty,
                    // pointing at where to place it.
                    HighlightUnlock(rightItem.Transform.gameObject, m_leftSelection != PowerType.None && IsAllRightSlotsEmpty());
                }
                m_updateRightHighlight = false;
            }
            foreach (UIPowerItem leftItem in m_leftItems)
            {
                // In the tutorial, colliders follow the UIManager's disabled-button list;
                // otherwise every grid item is clickable.
                if (ClientRealmState.TutorialActive)
                {
                    bool enabled = !ClientRealmState.UIManager.IsButtonDisabled(leftItem.Transform.gameObject);
                    leftItem.Transform.GetComponent<Collider>().enabled = enabled;
                }
                else
                {
                    leftItem.Transform.GetComponent<Collider>().enabled = true;
                }
                if (ClientRealmState.MilitaryConfig.IsPowerUnlocked(leftItem.Item.Type))
                {
                    // Powers already in a slot are dimmed to 0.6 grey, except the current grid
                    // pick.
                    leftItem.IconSprite.color = (IsPowerBeingUsed(leftItem.Item.Type) && leftItem.Item.Type != m_leftSelection) ? new Color(0.6f, 0.6f, 0.6f, 1f) : Color.white;
                    NGUITools.SetActive(leftItem.HightlightSprite.gameObject, leftItem.Item.Type == m_leftSelection);
                }
                else
                {
                    LockItem(leftItem);
                }
            }
            foreach (UIPowerItem rightItem in m_rightItems)
            {
                if (ClientRealmState.TutorialActive)
                {
                    bool enabled = !ClientRealmState.UIManager.IsButtonDisabled(rightItem.Transform.gameObject);
                    rightItem.Transform.GetComponent<Collider>().enabled = enabled;
                    rightItem.RemoveButton.GetComponent<Collider>().enabled = enabled;
                }
                else
                {
                    // An empty slot accepts clicks only while a grid power is picked, so clicking
                    // it assigns that power; the remove button works only on filled slots.
                    rightItem.Transform.GetComponent<Collider>().enabled = (rightItem.Item.Type != PowerType.None || m_leftSelection != PowerType.None);
                    rightItem.RemoveButton.GetComponent<Collider>().enabled = (rightItem.Item.Type != PowerType.None);
                }
                if (rightItem.Item.Type != PowerType.None && ClientRealmState.MilitaryConfig.IsPowerUnlocked(rightItem.Item.Type))
                {
                    PowerType powerType = PowerType.None;
                    // The slot whose power is being dragged hides its icon and remove button, so
                    // the power looks lifted out of it.
                    if (m_draggedItem != null)
                    {
                        powerType = m_draggedItem.Type;
                    }
                    rightItem.IconSprite.spriteName = PowerTypeInfo.GetRealmPowerSpriteName(rightItem.Item.Type);
                    rightItem.IconSprite.color = Color.white;
                    NGUITools.SetActive(rightItem.IconSprite.gameObject, powerType != rightItem.Item.Type);
                    NGUITools.SetActive(rightItem.RemoveButton.gameObject, powerType != rightItem.Item.Type);
                    NGUITools.SetActive(rightItem.HightlightSprite.gameObject, rightItem.Item.Type == m_rightSelection);
                }
                else
                {
                    NGUITools.SetActive(rightItem.IconSprite.gameObject, state: false);
                    NGUITools.SetActive(rightItem.RemoveButton.gameObject, state: false);
                    NGUITools.SetActive(rightItem.HightlightSprite.gameObject, state: false);
                }
                // While dragging or with a grid pick, every slot's highlight shows whenever any
                // power is selected. This overrides the per-slot highlight above to mark all slots
                // as targets.
                if (m_draggedItem != null || m_leftSelection != PowerType.None)
                {
                    NGUITools.SetActive(rightItem.HightlightSprite.gameObject, selectedPower != PowerType.None);
                }
            }
            if (selectedPower != PowerType.None)
            {
                // Ranks are 1-based and GetRankString takes a 0-based index, so rank 2 is passed
                // as 1.
                int powerRank = ClientRealmState.MilitaryConfig.GetPowerRank(selectedPower);
                m_title.text = KingdomsClient.GamePanelManager.GetPowerName(selectedPower) + " " + UIManager.GetRankString(powerRank - 1);
                m_powerDescriptionLabel.text = KingdomsClient.GamePanelManager.GetPowerDescriptionText(selectedPower);
                NGUITools.SetActive(m_title.parent.gameObject, state: true);
            }
            else
            {
                m_title.text = LanguageManager.GetLocalizedString(LocalizedStringID.OrderSetup_SelectOrder);
                m_powerDescriptionLabel.text = string.Empty;
            }
            // Enabled only when the tutorial allows it and an unlocked power is selected;
            // otherwise clicks go to OnBuildingClickedWhenDisabled.
            bool tutorialAllowsBuilding = TutorialEnabled(m_buildingTransform);
            m_buildingTransform.GetComponent<UIButton>().isEnabled = (tutorialAllowsBuilding && selectedPower != PowerType.None && ClientRealmState.MilitaryConfig.IsPowerUnlocked(selectedPower));
            UpdateRankSection();
            // Overbright fades from 1 to 0 over the animation length; LerpAngle clamps its
            // fraction, so with a length of 0.5 s a timer of 0.25 gives 0.5. Removing inside
            // foreach requires the break, since continuing would throw, so at most one icon
            // finishes per frame and the rest finish on later frames.
            foreach (UIPowerItem flashingIcon in m_flashingIcons)
            {
                flashingIcon.FlashTimer += deltaTime;
                flashingIcon.IconSprite.overbright = Mathf.LerpAngle(1f, 0f, flashingIcon.FlashTimer / ClientRealm.RealmUISettings.ArmySetupPanelDropHighlightAnimationLength);
                if (flashingIcon.FlashTimer >= ClientRealm.RealmUISettings.ArmySetupPanelDropHighlightAnimationLength)
                {
                    m_flashingIcons.Remove(flashingIcon);
                    break;
                }
            }
            // The pulse runs only while an item is dragged over a slot.
            if (m_hoveringItem == null || !(m_draggedItem != null))
            {
                return;
            }
            m_hoveringTimer += deltaTime;
            // |sin| keeps overbright between 0 and 1; with frequency pi it peaks once per second.
            float overbright = Mathf.Abs(Mathf.Sin(m_hoveringTimer * ClientRealm.RealmUISettings.ArmySetupPanelDropHighlightFrequency));
            m_hoveringItem.HightlightSprite.overbright = overbright;
            m_hoveringItem.IconSprite.overbright = overbright;
        }

        /// <summary>
        /// Rebuilds the grid: destroys previous clones (collected first so removals don't disturb
        /// the child loop), creates one item per configured power, and re-registers the slots
        /// because the dictionary was cleared.
        /// </summary>
        private void SetupPowers()
        {
            m_leftItems.Clear();
            m_iconDictionary.Clear();
            List<Transform> oldItems = new List<Transform>();
            for (int i = 0; i < m_leftGrid.transform.childCount; i++)
            {
                Transform child = m_leftGrid.transform.GetChild(i);
                if (!(child == m_leftItemTemplate))
                {
                    oldItems.Add(child);
                }
            }
            foreach (Transform item in oldItems)
            {
                NGUITools.Destroy(item.gameObject);
            }
            for (int j = 0; j < 3; j++)
            {
                for (int k = 0; k < 3; k++)
                {
                    // Each power's setting index and item name come from different orders. At j=0,
                    // k=1 setting 3 becomes "Item7"; at j=2, k=0 setting 2 becomes "Item0".
                    int settingsIndex = 3 * k + j;
                    int nameIndex = k + 3 * (2 - j);
                    PowerType powerType = m_clientRealm.BattleSystemSettings.GetPowerType(settingsIndex);
                    // Entries holding None or Count get no grid item.
                    if (powerType == PowerType.None || powerType == PowerType.Count)
                    {
                        continue;
                    }
                    UIPowerItem leftItem = new UIPowerItem();
                    leftItem.Transform = NGUITools.AddChild(m_leftGrid.gameObject, m_leftItemTemplate.gameObject).transform;
                    leftItem.Transform.name = "Item" + nameIndex;
                    NGUITools.SetActive(leftItem.Transform.gameObject, state: true);
                    leftItem.Item = leftItem.Transform.GetComponent<PowerDragDropItem>();
                    leftItem.Item.Type = powerType;
                    leftItem.Item.PowerSetupPanel = this;
                    leftItem.Item.Left = true;
                    leftItem.IconSprite = leftItem.Transform.FindIncludingInactive("Icon").GetComponent<UISprite>();
                    leftItem.IconSprite.spriteName = PowerTypeInfo.GetRealmPowerSpriteName(powerType);
                    leftItem.HightlightSprite = leftItem.Transform.FindIncludingInactive("Highlight").GetComponent<UISprite>();
                    leftItem.LockSprite = leftItem.Transform.FindIncludingInactive("Lock").GetComponent<UISprite>();
                    leftItem.Transform.GetComponent<UIButtonClick>().OnClicked = OnLeftItemClicked;
                    m_leftItems.Add(leftItem);
                    m_iconDictionary.Add(leftItem.Item, leftItem);
                }
            }
            foreach (UIPowerItem rightItem in m_rightItems)
            {
                m_iconDictionary.Add(rightItem.Item, rightItem);
            }
            // Lays out the newly added children.
            m_leftGrid.Reposition();
        }

        /// <summary>
        /// Shows the rank rows only when a power is selected. The row for the current rank (row
        /// rank−1) is white and the others grey, so rank 0 leaves every row grey. Each row's
        /// localized text is a format string filled with that rank's number.
        /// </summary>
        private void UpdateRankSection()
        {
            PowerType selectedPower = GetSelectedPower();
            NGUITools.SetActive(m_rankSection.gameObject, selectedPower != PowerType.None);
            if (selectedPower != PowerType.None)
            {
                int powerRank = ClientRealmState.MilitaryConfig.GetPowerRank(selectedPower);
                for (int i = 0; i < 3; i++)
                {
                    m_rankLines[i].RankLabel.color = ((i == powerRank - 1) ? Color.white : Color.grey);
                    m_rankLines[i].DescriptionLabel.color = ((i == powerRank - 1) ? Color.white : Color.grey);
                    BattleSystemSetup battleSystemSettings = ClientRealmState.BattleSystemSettings;
                    int power;
                    // The number depends on the power: refresh duration for Overwhelm, active
                    // duration for ShieldWall and Swarm, and the power value otherwise, each for
                    // rank i+1.
                    switch (selectedPower)
                    {
                        case PowerType.Overwhelm:
                            power = battleSystemSettings.GetPowerRefreshDuration(selectedPower, i + 1);
                            break;
                        case PowerType.ShieldWall:
                        case PowerType.Swarm:
                            power = battleSystemSettings.GetPowerActiveDuration(selectedPower, i + 1);
                            break;
                        default:
                            power = battleSystemSettings.GetPowerValue(selectedPower, i + 1);
                            break;
                    }
                    m_rankLines[i].DescriptionLabel.text = string.Format(GetPowerDescription(selectedPower, i), power);
                }
            }
        }

        /// <summary>
        /// True only when all three slots hold None.
        /// </summary>
        private bool IsAllRightSlotsEmpty()
        {
            foreach (UIPowerItem rightItem in m_rightItems)
            {
                if (rightItem.Item.Type != PowerType.None)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Marks a grid item unavailable: lock shown, highlight hidden, dragging off, and icon
        /// darkened to 0.2 grey. It uses LockSprite, which only grid items have.
        /// </summary>
        private void LockItem(UIPowerItem uiPowerItem)
        {
            NGUITools.SetActive(uiPowerItem.LockSprite.gameObject, state: true);
            NGUITools.SetActive(uiPowerItem.HightlightSprite.gameObject, state: false);
            uiPowerItem.Item.enabled = false;
            uiPowerItem.IconSprite.color = new Color(0.2f, 0.2f, 0.2f, 1f);
        }

        /// <summary>
        /// The grid pick wins; with no grid pick and slot power B selected, the result is B.
        /// </summary>
        private PowerType GetSelectedPower()
        {
            return (m_leftSelection == PowerType.None) ? m_rightSelection : m_leftSelection;
        }

        /// <summary>
        /// Closes the panel, then selects the map cell holding the selected power and pans the
        /// camera to it with a 0.5 argument. The camera pans only when a cell is found and the
        /// selection change succeeds.
        /// </summary>
        private void OnBuildingClicked(GameObject button)
        {
            if (GetSelectedPower() != PowerType.None)
            {
                GamePanelManager.HideCurrentPanel();
                ClientGridCell clientGridCell = (ClientGridCell)ClientRealmState.GetCellWithPower(GetSelectedPower());
                if (clientGridCell != null && ClientRealmState.TryChangeSelection(new CellSelection(clientGridCell, ClientRealmState)))
                {
                    ClientRealmState.TryPanCamera(clientGridCell.Position, 0.5f);
                }
            }
        }

        /// <summary>
        /// Explains a disabled click. The locked check runs first, then the nothing-selected check;
        /// in any other case, such as a tutorial block, no message is shown.
        /// </summary>
        private void OnBuildingClickedWhenDisabled(GameObject button)
        {
            if (!ClientRealmState.MilitaryConfig.IsPowerUnlocked(GetSelectedPower()))
            {
                string localizedString = LanguageManager.GetLocalizedString(LocalizedStringID.ChurchLocation_Message_NoChurch);
                ClientRealmState.ShowMessage(localizedString, false);
            }
            else if (GetSelectedPower() == PowerType.None)
            {
                string localizedString2 = LanguageManager.GetLocalizedString(LocalizedStringID.OrderSetup_Message_ShowChurch);
                ClientRealmState.ShowMessage(localizedString2, false);
            }
        }

        /// <summary>
        /// Resets both selections and destroys the dragged object, if any.
        /// </summary>
        private void ClearSelection()
        {
            m_leftSelection = PowerType.None;
            m_rightSelection = PowerType.None;
            if (!(m_draggedItem == null))
            {
                NGUITools.Destroy(m_draggedItem.gameObject);
                m_draggedItem = null;
            }
        }

        /// <summary>
        /// An unlocked power becomes the grid pick, playing its own sound only when the pick
        /// changes. The first such click while a panel change is flagged clears the highlight and
        /// flag. A locked power is shown as the slot selection only so its info appears, along with
        /// a message and the locked sound.
        /// </summary>
        private void OnLeftItemClicked(GameObject button)
        {
            PowerDragDropItem component = button.GetComponent<PowerDragDropItem>();
            if (!(component != null))
            {
                return;
            }
            if (ClientRealmState.MilitaryConfig.IsPowerUnlocked(component.Type))
            {
                if (m_leftSelection != component.Type)
                {
                    SoundEngine.TriggerUISound("realm_ui_power_" + component.Type.ToString().ToLower());
                }
                m_leftSelection = component.Type;
                m_rightSelection = PowerType.None;
                if (ClientRealmState.HasPanelChanged(GamePanelType.PowerSetupPanel))
                {
                    RemoveUnlockHighlight();
                    ClientRealmState.ClearPanelChanges(GamePanelType.PowerSetupPanel);
                }
            }
            else
            {
                m_leftSelection = PowerType.None;
                m_rightSelection = component.Type;
                ClientRealmState.ShowMessage(LocalizedStringID.OrderSetup_Message_BuildChurch);
                SoundEngine.TriggerUISound("realm_ui_power_locked");
            }
        }

        /// <summary>
        /// With an unlocked grid pick, the clicked slot receives it: other slots holding it are
        /// cleared, the slot's old power is overwritten, the selection moves to the slot, and the
        /// config is sent. Without one, the click just selects the slot's power.
        /// </summary>
        private void OnIconItemClicked(GameObject button)
        {
            PowerDragDropItem component = button.GetComponent<PowerDragDropItem>();
            if (component != null)
            {
                if (m_leftSelection != PowerType.None && ClientRealmState.MilitaryConfig.IsPowerUnlocked(m_leftSelection))
                {
                    ClearAllIconItemsOfPowerType(m_leftSelection);
                    component.Type = m_leftSelection;
                    m_rightSelection = m_leftSelection;
                    m_leftSelection = PowerType.None;
                    UIPowerItem uIPowerItem = m_iconDictionary[component];
                    uIPowerItem.FlashTimer = 0f;
                    m_flashingIcons.Add(uIPowerItem);
                    UpdateLocalPowers();
                    RemoveUnlockHighlight();
                    SoundEngine.TriggerUISound("realm_ui_power_drop");
                }
                else
                {
                    if (m_rightSelection != component.Type)
                    {
                        SoundEngine.TriggerUISound("realm_ui_power_" + component.Type.ToString().ToLower());
                    }

                    m_rightSelection = component.Type;
                    m_leftSelection = PowerType.None;
                }
            }
        }

        /// <summary>
        /// Rebuilds m_localPowers from the filled slots, then writes all slots to MilitaryConfig
        /// through ApplyChanges.
        /// </summary>
        private void UpdateLocalPowers(bool sendToServer = true)
        {
            m_localPowers.Clear();
            foreach (UIPowerItem rightItem in m_rightItems)
            {
                if (rightItem.Item.Type != PowerType.None)
                {
                    MilitaryConfig.PowerConfig item = new MilitaryConfig.PowerConfig
                    {
                        Type = rightItem.Item.Type,
                        Rank = ClientRealmState.MilitaryConfig.GetPowerRank(rightItem.Item.Type)
                    };
                    m_localPowers.Add(item);
                }
            }
            ApplyChanges(sendToServer);
        }

        private void OnExitClicked(GameObject button)
        {
            RemoveUnlockHighlight();
            GamePanelManager.HideCurrentPanel();
        }

        /// <summary>
        /// Keeps the selection during the tutorial so clicks outside items don't undo tutorial
        /// steps.
        /// </summary>
        private void OnBackgroundClicked(GameObject button)
        {
            if (!ClientRealmState.TutorialActive)
            {
                ClearSelection();
            }
        }

        /// <summary>
        /// Replaces the assigned powers with all three slots in order, empty ones included as None,
        /// so positions match what Setup reads back by index. The order is sent only after the
        /// config is rewritten.
        /// </summary>
        private void ApplyChanges(bool sendToServer = true)
        {
            if (sendToServer)
            {
                RemoveUnlockHighlight();
                ClientRealmState.ClearPanelChanges(GamePanelType.PowerSetupPanel);
            }
            ClientRealmState.MilitaryConfig.ClearAssignedPowers();
            foreach (UIPowerItem rightItem in m_rightItems)
            {
                MilitaryConfig.PowerConfig powerConfig = new MilitaryConfig.PowerConfig
                {
                    Type = rightItem.Item.Type,
                    Rank = ClientRealmState.MilitaryConfig.GetPowerRank(rightItem.Item.Type)
                };
                ClientRealmState.MilitaryConfig.AddPowerToAssignedPowers(powerConfig);
            }
            if (sendToServer)
            {
                ClientRealmState.IssuePowerConfigOrder();
            }
        }

        /// <summary>
        /// The remove button sits under its slot, so the parent's drag item gives the power to
        /// clear. Every slot with that type is emptied, the config is written locally and the
        /// selection cleared. The final ApplyChanges sends the order whether or not the parent had
        /// a drag item.
        /// </summary>
        private void OnRemovePowerClicked(GameObject button)
        {
            PowerDragDropItem component = button.transform.parent.GetComponent<PowerDragDropItem>();
            if (component != null)
            {
                foreach (UIPowerItem rightItem in m_rightItems)
                {
                    if (rightItem.Item.Type == component.Type)
                    {
                        rightItem.Item.Type = PowerType.None;
                        SoundEngine.TriggerUISound("realm_ui_power_clear");
                    }
                }
                UpdateLocalPowers(sendToServer: false);
                ClearSelection();
            }
            ApplyChanges();
        }

        /// <summary>
        /// True when any slot holds the power.
        /// </summary>
        private bool IsPowerBeingUsed(PowerType powerType)
        {
            foreach (UIPowerItem rightItem in m_rightItems)
            {
                if (rightItem.Item.Type == powerType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps the dragged item parented to the panel root, so the local position set during drag
        /// movement is relative to the panel. It is reparented when detached or under any other
        /// parent.
        /// </summary>
        private void CorrectDraggedItemParenting()
        {
            if (!(m_draggedItem != null))
            {
                return;
            }
            Transform component = m_draggedItem.GetComponent<Transform>();
            if (component.parent != null)
            {
                if (Transform != null && component.parent != Transform)
                {
                    component.parent = Transform;
                }
            }
            else
            {
                component.parent = Transform;
            }
        }

        /// <summary>
        /// Index is the 0-based rank row; the result is used as a format string with one argument.
        /// </summary>
        private string GetPowerDescription(PowerType power, int index)
        {
            LocalizedStringID powerRankDescriptionLocalizedStringID = PowerTypeInfo.GetPowerRankDescriptionLocalizedStringID(power, index);
            return LanguageManager.GetLocalizedString(powerRankDescriptionLocalizedStringID);
        }

        /// <summary>
        /// Empties every slot holding the type, so the power can then be placed in exactly one
        /// slot.
        /// </summary>
        private void ClearAllIconItemsOfPowerType(PowerType type)
        {
            foreach (UIPowerItem rightItem in m_rightItems)
            {
                if (rightItem.Item.Type == type)
                {
                    rightItem.Item.Type = PowerType.None;
                }
            }
        }
    }
}
