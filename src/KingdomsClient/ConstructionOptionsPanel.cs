/*
 * Drives the building menu for a selected grid cell. Four tab pages of build actions share a pool
 * of eight cloned buttons, which SetPage relabels and shows or hides, and PanelFrameStepUpdate
 * refreshes each visible slot's enabled state and padlock every frame. Clicking a slot runs its
 * action's TryPerform. Path and bridge actions lead into extension states where neighbouring cells
 * get arrow icons; clicking one opens the construction popup, and confirming the popup issues the
 * construct order and returns to the main state. The constructor must build the pool and pages,
 * then snapshot every page, and only then select the city tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using KingdomsClient;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ConstructionOptionsPanel : SelectionOptionsPanel
    {
        /// <summary>
        /// Caches the components of one pooled button so per-frame updates avoid repeated child
        /// lookups.
        /// </summary>
        class ButtonItem
        {
            public Transform Transform { get; set; }

            public UISprite Icon { get; set; }

            public Transform PadLock { get; set; }

            public UIButton Button { get; set; }

            public UILabel Label { get; set; }
        }

        /// <summary>
        /// Upper bound on actions per page, since a page can show only as many actions as there are
        /// pooled slots; the largest page below has seven.
        /// </summary>
        const int MaxReusableButtonCount = 8;

        /// <summary>
        /// Indexed in the order the constructor creates pages: 0 city, 1 rural, 2 military, 3
        /// construction. Within a page, action i is shown in pooled slot i, which is how
        /// OnButtonClicked maps a clicked button back to its action.
        /// </summary>
        static readonly ButtonAction[][] PageButtonActions = 
        {
            new ButtonAction[]
            {
                new ConstructionButtonAction("Keep", GridCellType.Base, LocalizedStringID.Keep_Name),
                new ConstructionButtonAction("Tavern", GridCellType.Tavern, LocalizedStringID.Tavern_Name),
                new ConstructionButtonAction("Market", GridCellType.Market, LocalizedStringID.Market_Name),
                new ConstructionButtonAction("Blacksmith", GridCellType.Blacksmith, LocalizedStringID.Blacksmith_Name),
                new ConstructionButtonAction("Slum", GridCellType.Slums, LocalizedStringID.Slum_Name),
                new ConstructionButtonAction("House", GridCellType.Houses, LocalizedStringID.House_Name),
                new ConstructionButtonAction("Mansion", GridCellType.Mansions, LocalizedStringID.Mansion_Name),
            },
            new ButtonAction[]
            {
                new ConstructionButtonAction("Farm", GridCellType.Farm, LocalizedStringID.Farm_Name),
                new ConstructionButtonAction("WoodCuttersHut", GridCellType.WoodCutter, LocalizedStringID.Wood_Cutter_Name),
                new ConstructionButtonAction("Quarry", GridCellType.Quarry, LocalizedStringID.Quarry_Name),
                new ConstructionButtonAction("SheepFarm", GridCellType.SheepFarm, LocalizedStringID.Sheep_Farm_Name),
                new ConstructionButtonAction("CattleFarm", GridCellType.CattleFarm, LocalizedStringID.Cattle_Farm_Name),
                new ConstructionButtonAction("Harbour", GridCellType.Harbour, LocalizedStringID.Fishing_Boat_Name),
            },
            new ButtonAction[]
            {
                new ConstructionButtonAction("Barracks", GridCellType.Barracks, LocalizedStringID.Barracks_Name),
                new ConstructionButtonAction("ArcheryRange", GridCellType.ArcheryRange, LocalizedStringID.Archery_Range_Name),
                new ConstructionButtonAction("Stables", GridCellType.Stables, LocalizedStringID.Stables_Name),
                new ConstructionButtonAction("KnightsQuarters", GridCellType.KnightsQuarters, LocalizedStringID.Knights_Quarters_Name),
                new ConstructionButtonAction("Workshop", GridCellType.Workshop, LocalizedStringID.Workshop_Name),
                new ConstructionButtonAction("Church", GridCellType.Church, LocalizedStringID.Church_Name),
                new ConstructionButtonAction("VikingBarracks", GridCellType.VikingBarracks, LocalizedStringID.VikingBarracks_Name),
            },
            new ButtonAction[]
            {
                new PathExtensionButtonAction("Path", GridCellType.Path, LocalizedStringID.Path_Name),
                new BridgeConstructionButtonAction("Bridge", GridCellType.Bridge, LocalizedStringID.Bridge_Name),
                new ConstructionButtonAction("Dam", GridCellType.Dam, LocalizedStringID.Dam_Name),
                new ConstructionButtonAction("RaiseTerrain", GridCellType.Raising, LocalizedStringID.Raise_Terrain_Name),
                new ConstructionButtonAction("LowerTerrain", GridCellType.Lowering, LocalizedStringID.Lower_Terrain_Name),
            },
        };

        /// <summary>
        /// Set in SetupAndShow from whether the panel was visible. While true, PanelFrameStepUpdate
        /// gives buttons a zero colour tween duration, so their enabled colours snap rather than
        /// fade.
        /// </summary>
        bool m_instantButtonColourChange = false;
        /// <summary>
        /// These flags let the hide branches of the arrow highlight methods remove icons only after
        /// a show actually placed some.
        /// </summary>
        bool m_showingPathArrows = false;
        bool m_showingBridgeArrows = false;

        ConstructionMenuPanelPage m_currentPage = null;

        /// <summary>
        /// When non-null, ToggleUnlockHighlights highlights these cell types' buttons once and then
        /// drops the list.
        /// </summary>
        List<GridCellType> m_unlockHighlights;
        /// <summary>
        /// Tween duration read from the template button; it is restored whenever instant colour
        /// change is off.
        /// </summary>
        readonly float m_buttonColourChangeTime;
        readonly List<ConstructionMenuPanelPage> m_pages = new List<ConstructionMenuPanelPage>();
        readonly ButtonItem[] m_reusableButtonSet = new ButtonItem[MaxReusableButtonCount];
        /// <summary>
        /// Holds one input-free copy of the panel per page, stored in page type order so
        /// ShowSnapshot can index it by the type's integer value.
        /// </summary>
        readonly List<GameObject> m_pageSnapshots = new List<GameObject>();

        public ConstructionOptionsPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.ConstructionOptionsPanel)
        {
            // Debug is removed at once, so nothing below finds or clones it. DebugEditTab goes
            // through a deferred Destroy, so the snapshot copies strip their own copy of it.
            var debugPanelTransform = TransformHelpers.FindIncludingInactive(Transform, "Debug");
            if(debugPanelTransform != null)
            {
                NGUITools.DestroyImmediate(debugPanelTransform.gameObject);
            }

            var debugEditTabPanelTransform = TransformHelpers.FindIncludingInactive(Transform, "DebugEditTab");
            if (debugEditTabPanelTransform != null)
            {
                UnityEngine.Object.Destroy(debugEditTabPanelTransform.gameObject);
            }

            m_buttonGrid = TransformHelpers.FindIncludingInactive(Transform, "Buttons").GetComponent<UIGridExtended>();

            // The single "Button" child is only a template: its tween duration is captured, then
            // it is hidden and cloned into the pool.
            var buttonTransform = TransformHelpers.FindIncludingInactive(Transform, "Button");
            m_buttonColourChangeTime = buttonTransform.GetComponent<UIButton>().duration;
            NGUITools.SetActive(buttonTransform.gameObject, false);

            for (var i = 0; i < MaxReusableButtonCount; ++i)
            {
                var buttonItem = NGUITools.AddChild(m_buttonGrid.gameObject, buttonTransform.gameObject).transform;

                // Each clone drops its EnemyTower child.
                var enemyTowerTransform = TransformHelpers.FindIncludingInactive(buttonItem, "EnemyTower");
                if (enemyTowerTransform != null)
                    NGUITools.Destroy(enemyTowerTransform.gameObject);

                // Placeholder name. SetPage renames each active slot to its action's cell type
                // string, the same string that button highlighting and FindButtonsPageType match
                // on.
                buttonItem.name = i + "Button (unused)";
                
                var buttonClick = buttonItem.GetComponent<UIButtonClick>();
                buttonClick.OnClicked = OnButtonClicked;
                // Clicks on disabled buttons also reach OnButtonClicked, which checks
                // IsButtonDisabled itself before acting.
                buttonClick.OnClickedDisabled = OnButtonClicked;

                var button = new ButtonItem
                {
                    Transform = buttonItem,
                    Button = buttonItem.GetComponent<UIButton>(),
                    Label = TransformHelpers.FindIncludingInactive(buttonItem, "Label").GetComponent<UILabel>(),
                    Icon = TransformHelpers.FindIncludingInactive(buttonItem, "Icon").GetComponent<UISprite>(),
                    PadLock = TransformHelpers.FindIncludingInactive(buttonItem, "Lock"),
                };

                // Slots start hidden; SetPage activates as many as the selected page has actions.
                NGUITools.SetActive(buttonItem.gameObject, false);

                m_reusableButtonSet[i] = button;
            }

            m_buttonGrid.Reposition();

            m_pages.Add(new ConstructionMenuPanelPage(this, ConstructionPanelPageType.CityTab, LocalizedStringID.Group_Title_City, PageButtonActions[0]));
            m_pages.Add(new ConstructionMenuPanelPage(this, ConstructionPanelPageType.RuralTab, LocalizedStringID.Group_Title_Rural, PageButtonActions[1]));
            m_pages.Add(new ConstructionMenuPanelPage(this, ConstructionPanelPageType.MilitaryTab, LocalizedStringID.Group_Title_Military, PageButtonActions[2]));

            // This runs before the construction page is added, so the last page in the list is the
            // military one. In Outpost mode its tab is hidden while the page itself stays in
            // m_pages.
            if(ClientRealmState.RealmMode == RealmModeType.Outpost)
            {
                m_pages[m_pages.Count - 1].TabButton.gameObject.SetActive(false);
            }

            m_pages.Add(new ConstructionMenuPanelPage(this, ConstructionPanelPageType.ConstructionTab, LocalizedStringID.Group_Title_Construction, PageButtonActions[3]));

            foreach (var page in m_pages)
            {
                page.TabButton.GetComponent<UIButtonClick>().OnClicked = OnTabButtonClicked;
            }

            NGUIHelpers.SetActive(buttonTransform.gameObject, false);
            NGUIHelpers.SetActive(GameObject, false);

            // Snapshotting switches through the pages, so the real starting page is set only
            // afterwards.
            SnapshotConstructionPages();
            SetPage(ConstructionPanelPageType.CityTab);
            Transform.GetComponentInChildren<UIGridExtended>().Reposition();
        }

        public override bool ShowCellHeights
        {
            // True only while the construction tab, named "3ConstructionTab", is active.
            get { return GetActiveTabName().EndsWith("ConstructionTab"); }
        }

        public override bool CanHandle(GridCell cell)
        {
            // Evaluated with GridCellType.None and 0, so it asks whether any construction is
            // possible on the cell rather than a specific building.
            var res = PlayerActionEvaluator.EvaluateConstructionAction(ClientRealmState, cell, GridCellType.None, 0);
            return res.Capable;
        }

        public override void SetupAndShow(ClientGridCell cell)
        {
            // Opening on a new cell, or from hidden, drops any path or bridge extension state and
            // closes the popup; reselecting the shown cell keeps both.
            if(!IsVisible || m_selectedCell != cell)
            {
                // reset when switching cells
                PanelState = PanelState.Main;
                var popupPanel = GamePanelManager.ConstructionPopupPanel;
                popupPanel.Hide();
            }
            Show(false);
            
            // this will handle setting all the values
            m_selectedCell = cell;           
            CellType = m_selectedCell.CellType;
            HasWater = m_selectedCell.HasWater;
            IsConnected = m_selectedCell.HasConnectedPathNeighbours;
            IsBreakableIce = m_selectedCell.IsBreakableIce;

            // Stored so the next PanelFrameStepUpdate snaps button colours instead of tweening
            // them.
            m_instantButtonColourChange = !IsVisible;

            // Clears the current page's button highlights and applies any pending unlock
            // highlights.
            ToggleUnlockHighlights();
        }

        public override void Hide(bool fade = false)
        {
            // Button highlights are cleared before the base class hides the panel.
            ToggleUnlockHighlights();

            base.Hide(fade);
        }

        public void HideSnapshots()
        {
            foreach(var snapshot in m_pageSnapshots)
            {
                NGUITools.SetActive(snapshot, false);
            }
        }

        public GameObject ShowSnapshot(ConstructionPanelPageType pageType)
        {
            // Hide resets the live panel's button colours before a static copy is shown in its
            // place.
            Hide();// reset colours on active page

            HideSnapshots();
            

            // This works because SnapshotConstructionPages adds copies in order 0, 1, 2 and so on,
            // each cast to a page type, so the type's integer value is the list index.
            var snapshot = m_pageSnapshots[(int)pageType];
            NGUITools.SetActive(snapshot, true);
            // Alpha is forced to 1 so the copy is fully visible whatever alpha it was stored with.
            snapshot.GetComponent<UIWidget>().alpha = 1f;

            return snapshot;
        }

        

        public bool IsActivePageTab(string buttonName)
        {
            // Compares against tab object names such as "0CityTab" rather than page types.
            return m_currentPage != null 
                && m_currentPage.TabButton.name == buttonName;
        }

        public ConstructionPanelPageType FindButtonsPageType(string buttonName)
        {
            foreach (var page in m_pages)
            {
                foreach (var action in page.ButtonActions)
                {
                    // Actions are matched by cell type name; for example, "Quarry" finds the rural
                    // page. The first page holding the name wins, and None means no page has it.
                    if (action.CellType.ToString() == buttonName)
                    {
                        // ok we're in
                        return page.PageType;
                    }
                }
            }
            return ConstructionPanelPageType.None;
        }

        /// <summary>
        /// Runs the same search as FindButtonsPageType, but switches to the matching page and
        /// reports whether one was found.
        /// </summary>
        public bool TryShowButtonsPage(string buttonName)
        {
            foreach(var page in m_pages)
            {
                foreach (var action in page.ButtonActions)
                {
                    if(action.CellType.ToString() == buttonName)
                    {
                        // ok we're in
                        SetPage(page);

                        return true;
                    }
                }
            }
            return false;
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            foreach (var buttonloop in m_pages)
            {
                // Tab enabled states are refreshed every frame from the UI manager's disabled
                // list.
                buttonloop.TabButton.isEnabled = !m_uiManager.IsButtonDisabled(buttonloop.TabButton.gameObject);
            }
            if (GamePanelManager.ConstructionPopupPanel.IsVisible)
            {

                // While a path or bridge direction is being picked, the popup is repositioned
                // every frame.
                if (this.PanelState == PanelState.PathExtension || this.PanelState == PanelState.BridgeExtension)
                {
                    GamePanelManager.ConstructionPopupPanel.SetPosition();
                }
            }
            if (m_currentPage != null)
            {
                for (var i = 0; i < m_currentPage.ButtonActions.Length; ++i)
                {
                    // Slots beyond the page's action count are inactive and skipped, and the loop
                    // bound keeps i inside the current page's action array.
                    if (!NGUITools.GetActive(m_reusableButtonSet[i].Transform.gameObject))
                        continue;

                    m_reusableButtonSet[i].Button.duration = m_instantButtonColourChange ? 0f : m_buttonColourChangeTime;

                    // A slot is enabled only when the UI manager has not disabled it and the
                    // action reports it can be performed in the current realm state.
                    m_reusableButtonSet[i].Button.isEnabled = !m_uiManager.IsButtonDisabled(m_reusableButtonSet[i].Button.gameObject)
                        && m_currentPage.ButtonActions[i].CanPerform(ClientRealmState);

                    // The padlock shows whenever the action's cell type is not yet unlocked,
                    // independent of the enabled state.
                    NGUITools.SetActive(m_reusableButtonSet[i].PadLock.gameObject, !(ClientRealmState.GatedContent.IsUnlocked(m_currentPage.ButtonActions[i].CellType)));
                }
            }
        }

        public void BuildPathDirectly(ClientGridCell connectionCell)
        {
            // Opens the same path popup that clicking a highlighted neighbour opens in
            // PathExtension state, with connectionCell as the target.
            m_secondaryCell = connectionCell;
            var cpp = GamePanelManager.ConstructionPopupPanel;
            cpp.Show(m_selectedCell, m_selectedCell, GridCellType.Path, OnPathPopUpClicked, true, m_selectedCell.DirectionTo(m_secondaryCell, false), ClientRealmState.CurrentSelection.Cell, null);
        }

        public override bool OnGridCellClicked(ClientGridCell cell, GameObject button)
        {
            // Selecting a different cell cancels any pending instruction to ignore the next
            // finger-up.
            if(m_selectedCell != cell)
            {
                ClientRealmState.DismissNextFingerUp = false;
            }
           
            // ask the panel that owns this panel to check to see if the grid selection should change.
            var dismissConstructionPanel = false;
            switch (PanelState)
            {
                case PanelState.PathExtension:
                    // m_activeActionCells holds the neighbours that received arrows, so only those
                    // cells count as a chosen direction.
                    if (m_activeActionCells.Contains(cell))
                    {
                        // re-evaluate the popup position.
                        m_secondaryCell = cell;
                        var cpp = GamePanelManager.ConstructionPopupPanel;
                        cpp.Show(m_selectedCell, m_selectedCell, GridCellType.Path, OnPathPopUpClicked, true, m_selectedCell.DirectionTo(m_secondaryCell, false), ClientRealmState.CurrentSelection.Cell, null);
                        SoundEngine.TriggerUISound("realm_ui_action_build_road");
                        ShowPathArrowHighlights(false);
                        // Arrows are removed once a direction is chosen, and returning true tells
                        // the caller to dismiss the panel.
                        dismissConstructionPanel = true;
                    }
                    else if (ClientRealmState.TutorialActive == false)
                    {
                        SetState(PanelState.Main);
                        ShowActionCells(false, IconType.None, null);
                    }
                    break;

                case PanelState.BridgeExtension:
                    if (m_activeActionCells.Contains(cell))
                    {
                        // re-evaluate the popup position.
                        m_secondaryCell = cell;
                        var cpp = GamePanelManager.ConstructionPopupPanel;
                        cpp.Show(m_selectedCell, m_selectedCell, GridCellType.Bridge, OnBridgePopUpClicked, true, m_selectedCell.DirectionTo(m_secondaryCell, false), ClientRealmState.CurrentSelection.Cell, null);
                        SoundEngine.TriggerUISound("realm_ui_action_build_road");
                        ShowBridgeArrowHighlights(false);
                        dismissConstructionPanel = true;
                    }
                    else if (ClientRealmState.TutorialActive == false)
                    {
                        SetState(PanelState.Main);
                        ShowActionCells(false, IconType.None, null);
                    }
                    break;
            }

            // False for every state other than path or bridge extension, and whenever no
            // highlighted cell was clicked.
            return dismissConstructionPanel;
        }

        public string GetActiveTabName()
        {
            if (m_currentPage != null && m_currentPage.TabButton != null && m_currentPage.TabButton.name != null)
            {
                return m_currentPage.TabButton.name;
            }
            else
            {
                return null;
            }
        }

        public override void SetState(PanelState newState)
        {
            // Returning to Main removes both kinds of direction arrows before the base class
            // switches state.
            if (newState == PanelState.Main)
            {
                ShowPathArrowHighlights(false);
                ShowBridgeArrowHighlights(false);
            }
            base.SetState(newState);
        }

        public void ShowPathArrowHighlights(bool show)
        {
            if (m_selectedCell != null && show)
            {
                // Directions index the selected cell's Neighbours, and null neighbours are
                // skipped. The flag is set only if at least one arrow was placed.
                var highlightedCellDirections = m_selectedCell.CalculatePossiblePathConnectionDirections(false);
                m_activeActionCells.Clear();

                foreach (var direction in highlightedCellDirections)
                {
                    var neighbourCell = m_selectedCell.Neighbours[direction] as ClientGridCell;

                    if (neighbourCell == null)
                        continue;


                    ClientRealmState.ShowArrowIcon(m_selectedCell, neighbourCell, "pathArrow");

                    m_activeActionCells.Add(neighbourCell);
                    m_showingPathArrows = true;
                }

                // The icon type is set even when no arrow was placed.
                m_actionCellsIconType = IconType.ConnectPath;
            }
            else
            {
                // Removal walks m_activeActionCells, the same list the bridge highlights use, and
                // runs only when path arrows were shown.
                if (m_showingPathArrows)
                {
                    foreach (ClientGridCell cell in m_activeActionCells)
                    {
                        ClientRealmState.UIManager.TryRemoveGridCellIcon(cell, "pathArrow");
                    }
                    m_activeActionCells.Clear();
                    m_showingPathArrows = false;
                    m_actionCellsIconType = IconType.None;
                }
            }
        }

        public void ShowBridgeArrowHighlights(bool show)
        {
            if (m_selectedCell != null && show)
            {
                // Works like ShowPathArrowHighlights but uses bridge directions, the "bridgeArrow"
                // icon and IconType.ConnectBridge.
                var highlightedCellDirections = m_selectedCell.CalculatePossibleBridgeDirections();
                m_activeActionCells.Clear();

                foreach (var direction in highlightedCellDirections)
                {
                    var neighbourCell = m_selectedCell.Neighbours[direction] as ClientGridCell;

                    if(neighbourCell == null)
                        continue;

                    ClientRealmState.ShowArrowIcon(m_selectedCell, neighbourCell, "bridgeArrow");
                    m_activeActionCells.Add(neighbourCell);
                    m_showingBridgeArrows = true;
                }

                m_actionCellsIconType = IconType.ConnectBridge;
            }
            else
            {
                if (m_showingBridgeArrows)
                {
                    foreach (ClientGridCell cell in m_activeActionCells)
                    {
                        ClientRealmState.UIManager.TryRemoveGridCellIcon(cell, "bridgeArrow");
                    }
                    m_activeActionCells.Clear();
                    m_showingBridgeArrows = false;
                    m_actionCellsIconType = IconType.None;
                }
            }
        }

        private void SnapshotConstructionPages()
        {
            m_pageSnapshots.Clear();

            // Copies from an earlier run live in a "Snapshots" sibling, which is destroyed before
            // a fresh set is built.
            var snapshotsObj = GameObject.transform.parent.Find("Snapshots");
            if (snapshotsObj != null)
            {
                UnityEngine.Object.Destroy(snapshotsObj.gameObject);
            }

            var snapshots = new GameObject("Snapshots");
            // Each pass selects page type i and clones the whole panel, so the copy freezes that
            // page's tabs and buttons. For a type with no page, SetPage leaves the previous page
            // shown.
            for (int i = 0; i < 5; ++i)
            {
                var type = (ConstructionPanelPageType)i;
                SetPage(type);
                var snapshot = NGUITools.AddChild(snapshots, GameObject);

                // Colliders and click handlers are disabled across every copy made so far, so
                // snapshots never take input.
                var colliders = snapshots.GetComponentsInChildren<BoxCollider>(true);
                foreach (var col in colliders)
                {
                    col.enabled = false;
                }
                var buttonClicks = snapshots.GetComponentsInChildren<UIButtonClick>(true);
                foreach (var click in buttonClicks)
                {
                    click.enabled = false;
                }

                // Debug objects are stripped from each copy with DestroyImmediate so none appear
                // in the snapshot.
                var debugPanelTransform = TransformHelpers.FindIncludingInactive(snapshot.transform, "Debug");
                if (debugPanelTransform != null)
                {
                    NGUITools.DestroyImmediate(debugPanelTransform.gameObject);
                }

                var debugEditTabPanelTransform = TransformHelpers.FindIncludingInactive(snapshot.transform, "DebugEditTab");
                if (debugEditTabPanelTransform != null)
                {
                    NGUITools.DestroyImmediate(debugEditTabPanelTransform.gameObject);
                }

                m_pageSnapshots.Add(snapshot);

                snapshot.name = type + " Snapshot";
                NGUITools.SetActive(snapshot, false);
            }

            // The root is moved to the UI base layer and parented next to the live panel.
            GameObjectHelpers.SetLayerRecursively(snapshots, UIManager.UIBaseLayer);
            NGUITools.AddExistingChild(GameObject.transform.parent.gameObject, snapshots);
        }

        private void OnPathPopUpClicked(int cellType)
        {
            // Builds a one-bit direction mask; for example, direction 2 gives 1 << 2 = 0b100. If
            // the selected cell is already a path, its explicit connections are kept: 0b100 |
            // 0b001 = 0b101.
            var newMask = (byte)(1 << (ClientRealmState.CurrentSelection.Cell.DirectionTo(m_secondaryCell, false)));
            if (ClientRealmState.CurrentSelection.Cell.IsPath)
            {
                newMask |= ClientRealmState.CurrentSelection.Cell.Structure.Path.ExplicitConnectionMask;
            }
            ClientRealmState.IssueConstructStartOrder(GridCellType.Path, newMask, null);
            SetState(PanelState.Main);
            ClientRealmState.DismissNextFingerUp = true; // must be done after the set state has fired as it over writes it.                     
        }

        private void OnBridgePopUpClicked(int cellType)
        {
            // Unlike the path handler, the bridge order passes the direction value itself rather
            // than a bit mask.
            ClientRealmState.IssueConstructStartOrder(GridCellType.Bridge, ClientRealmState.CurrentSelection.Cell.DirectionTo(m_secondaryCell, false), null);
            SetState(PanelState.Main);
            ClientRealmState.DismissNextFingerUp = true; // must be done after the set state has fired as it over writes it.                     
        }


        private void OnTabButtonClicked(GameObject button)
        {
            foreach (var page in m_pages)
            {
                if (button == page.TabButton.gameObject)
                {
                    // Clicking the already selected tab changes nothing.
                    if (page != m_currentPage)
                    {
                        SetPage(page);
                        ToggleUnlockHighlights();
                    }
                    break;
                }
            }
        }

        void SetPage(ConstructionPanelPageType pageType)
        {
            foreach (var page in m_pages)
            {
                // The first page with the requested type is selected; a type with no page leaves
                // the current page as it was.
                if (page.PageType == pageType)
                {
                    SetPage(page);
                    break;
                }
            }
        }

        void SetPage(ConstructionMenuPanelPage newPage)
        {
            m_currentPage = newPage;

            foreach (var page in m_pages)
                page.Show(page == m_currentPage);

            for (var i = 0; i < m_reusableButtonSet.Length; ++i)
            {
                var button = m_reusableButtonSet[i];
                // Slot i shows action i; for example, the rural page with six actions fills slots
                // 0 to 5 and hides 6 and 7.
                if (i < m_currentPage.ButtonActions.Length)
                {
                    NGUIHelpers.SetActive(button.Transform.gameObject, true);

                    var action = m_currentPage.ButtonActions[i];

                    button.Transform.gameObject.name = action.CellType.ToString();

                    // Icon, padlock and label are set only for ConstructionButtonAction and its
                    // subclasses; other actions keep whatever the slot last showed.
                    if (action is ConstructionButtonAction)
                    {
                        button.Icon.spriteName = ConstructionButtonAction.SpriteName(action.CellType);

                        NGUITools.SetActive(button.PadLock.gameObject, ClientRealmState != null && !ClientRealmState.GatedContent.IsUnlocked(action.CellType));
                        // A literal ButtonTextString overrides the localized text ID.
                        button.Label.text = action.ButtonTextString != null ? action.ButtonTextString : LanguageManager.GetLocalizedString(action.ButtonTextID);
                        button.Label.color = Color.black;
                    }
                }
                else
                {
                    NGUIHelpers.SetActive(button.Transform.gameObject, false);
                }
            }

            m_buttonGrid.Reposition();
            // Runs one update at once so enabled states and padlocks match the new page before the
            // next frame.
            PanelFrameStepUpdate(0f);
        }

        private void ToggleUnlockHighlights()
        {
            // Highlights are left alone while the tutorial is active.
            if (ClientRealmState.TutorialActive)
            {
                return;
            }

            if (m_currentPage != null)
            {
                foreach (var action in m_currentPage.ButtonActions)
                {
                    // Clears the highlight on every button of the current page, looked up by cell
                    // type name.
                    m_uiManager.TryHighlightButton(action.CellType.ToString(), false);
                }
            }

            if (m_unlockHighlights != null)
            {
                foreach (var unlock in m_unlockHighlights)
                {
                    m_uiManager.TryHighlightButton(unlock.ToString(), true);
                }
                // Cleared after use so each pending unlock is highlighted only once.
                m_unlockHighlights = null;
            }
        }

        void OnButtonClicked(GameObject button)
        {            
            if (!m_uiManager.IsButtonDisabled(button))
            {
                // Any shown action cells are cleared before the new action runs.
                ShowActionCells(false, IconType.None, null);
                var buttonIndex = GetButtonIndex(button);
                // The slot index equals the action index on the current page, since SetPage fills
                // slots in action order.
                m_currentPage.ButtonActions[buttonIndex].TryPerform(this, button, ClientRealmState);
            }
        }

        int GetButtonIndex(GameObject button)
        {
            for (var i = 0; i < m_reusableButtonSet.Length; ++i)
            {
                if (m_reusableButtonSet[i].Transform.gameObject == button)
                    return i;
            }
            // Returns -1 when the object is not one of the pooled slots.
            return -1;
        }
    }
}
