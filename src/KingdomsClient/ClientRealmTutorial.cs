/*
 * Runs the client half of a scripted tutorial. Initialise parses a section index and a
 * TutorialSection from the reader. When the absolute command index changes, it queues the command
 * at StartIndex + CommandIndex in TutorialCommandSequence.Commands as pending. FrameStepUpdate
 * runs that command once no wait is active. A command that leaves a wait flag, wait cell or
 * callback set becomes the waiting command, and any other command that runs issues a tutorial
 * advance order straight away. UI and input handlers clear those wait fields, and the next
 * FrameStepUpdate then issues the deferred advance, while selection and button queries restrict
 * input to what the current step expects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using KingdomsComponent;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Handles the Kingdoms interactive tutorial on the realm. When it is finished, it messages the server to tell it to end the tutorial.
    /// </summary>
    public class ClientRealmTutorial : SharedRealmTutorial
    {
        /// <summary>
        /// Pairs a command with its section index and its section-relative command index, so
        /// Initialise can spot a re-sent state that matches the command already pending or waiting.
        /// </summary>
        private class ClientTutorialCommandDetails
        {
            public ClientTutorialCommandDetails(TutorialCommand command, int sectionIndex, int commandIndex)
            {
                Command = command;
                SectionIndex = sectionIndex;
                CommandIndex = commandIndex;
            }

            public TutorialCommandType Type {
                get { return Command.Type; }
            }

            public TutorialCommand Command { get; private set; }
            public int SectionIndex { get; private set; }
            public int CommandIndex { get; private set; }
        }

        /// <summary>
        /// A non-null callback field of one of these types means that wait is active: IsWaiting
        /// stays true until the callback clears its own field.
        /// </summary>
        private delegate void WaitButtonEventCompleteCallback(UIButton button);
        private delegate void WaitIconEventCompleteCallback(GridCell cell, string typeName);
        private delegate void WaitPickupEventCompleteCallback(GridCell cell);

        /// <summary>
        /// Time.time when the latest icon, pickup, button or advisor wait began. It is static and
        /// exposed through HighlightTimeStart.
        /// </summary>
        private static float ms_highlightTimeStart = 0.0f;

        /// <summary>
        /// Highlight icons currently shown on cells, at most one per cell. TryHighlightTargetCell
        /// adds them, and they are removed from UIManager before leaving the dictionary.
        /// </summary>
        private readonly Dictionary<GridCell, AnimatedIcon> m_highlights = new Dictionary<GridCell, AnimatedIcon>();
        /// <summary>
        /// Tab reported by SetupsPanelGroupStartPanel. It is set by ShowAvatarPanel and
        /// SetNextArmyPanelPage commands.
        /// </summary>
        private SetupsPanelGroupTabType m_setupsPanelGroupPanelTab;
        /// <summary>
        /// Cell whose select or hold wait just finished. UpdateHighlights removes its icon on a
        /// later frame and then resets this to null.
        /// </summary>
        private GridCell m_previousHighlightedCell;
        private GridCell m_highlightedIconsCell;
        private WaitButtonEventCompleteCallback m_onWaitHighlightedButtonClicked;
        private WaitIconEventCompleteCallback m_onWaitObjectiveIconSelected;
        private WaitPickupEventCompleteCallback m_onWaitHighlightedPickupTaken;
        private string m_highlightedIconsType;
        private string m_highlightedButtonName;

        /// <summary>
        /// Seconds left from a WaitSpecifiedTime command. FrameStepUpdate counts it down each
        /// frame, and IsWaiting is true while it is above zero.
        /// </summary>
        private float m_nextCommandDelay = 0;

        /// <summary>
        /// When false, FrameStepUpdate removes every cell highlight each frame instead of updating
        /// them.
        /// </summary>
        private bool m_showHighlightedCell;
        /// <summary>
        /// True from ShowAdvisorStory until OnAdvicePanelDismissed. WaitAdvisorDismissed copies it
        /// into m_waitAdvicePanelStory, so that wait only counts while a story panel is up.
        /// </summary>
        private bool m_advicePanelStoryShown = false;
        /// <summary>
        /// Finger-down events on the held-wait cell. The WaitCellHeld command resets it to zero.
        /// </summary>
        private int m_fingerDownCount;

        // we have to track these all separately because if we wait for a command complete, then subsequent commands won't be processed and cancellations will never be sent down.
        private bool m_waitCameraPan;
        private bool m_waitAdvicePanelStory;
        private bool m_waitingBattleResults;
        private bool m_waitingAccountPanel;
        private bool m_waitingAvatarSetup;
        private GridCell m_waitSelectedCell;
        private GridCell m_waitHeldCell;
        private GridCell m_waitHighlightedPickupCell;

        /// <summary>
        /// Command queued by Initialise and not yet run. It gets exactly one attempt in
        /// FrameStepUpdate.
        /// </summary>
        private ClientTutorialCommandDetails m_pendingCommand;
        /// <summary>
        /// Command that ran and left a wait active. When the wait ends, FrameStepUpdate clears this
        /// and issues the advance order.
        /// </summary>
        private ClientTutorialCommandDetails m_waitingCommand;

        public ClientRealmTutorial(ClientRealmState realmState)
            : base(realmState)
        {}

        public bool IsWaitingFingerHeld {
            get { return m_waitHeldCell != null; }
        }

        /// <summary>
        /// A state whose section and command match the pending or waiting command is treated as
        /// already in progress and changes nothing. Otherwise the new section replaces the current
        /// one and, if needed, a new pending command is queued. Returns End once the section points
        /// past the command list, otherwise Continue.
        /// </summary>
        public override TutorialState Initialise(TextReader reader)
        {
            // A zero-length current section counts as the initial state, which forces the parsed
            // command to be queued even if its index looks unchanged.
            bool initial = m_section.Length == 0;

            // Absolute index of the current command, taken before m_section is replaced so it can
            // be compared with the new one. Example: StartIndex 10 and CommandIndex 3 give 13.
            int commandIndex = m_section.StartIndex + m_section.CommandIndex;

            int sectionIndex = int.Parse(ParsingHelpers.ReadWord(reader));
            var section = new TutorialSection();
            section.Initialise(reader);

            var processing = m_pendingCommand ?? m_waitingCommand;
            // This comparison uses the section-relative CommandIndex, the same value stored in
            // ClientTutorialCommandDetails.
            if (processing != null && processing.SectionIndex == sectionIndex && processing.CommandIndex == section.CommandIndex) {
                Debug.Log("** TutorialState SKIPPED initialize due to matching states");
                return TutorialState.Continue;
            }

            // Moving to a later section drops the old section's world waits and most UI waits. A
            // same or earlier section index keeps them.
            if (sectionIndex > m_sectionIndex) {
                m_waitSelectedCell = null;
                m_waitHeldCell = null;
                m_onWaitHighlightedPickupTaken = null;
                m_onWaitObjectiveIconSelected = null;
                m_onWaitHighlightedButtonClicked = null;
                m_waitCameraPan = m_waitingAccountPanel = m_waitingAvatarSetup = m_waitingBattleResults = false;
            }

            m_sectionIndex = sectionIndex;
            m_section = section;

            // An index at or past the end of the sequence means there are no more commands to run.
            if(m_section.StartIndex + m_section.CommandIndex >= TutorialCommandSequence.Commands.Length) {
                return TutorialState.End;
            }

            var newCommandIndex = m_section.StartIndex + m_section.CommandIndex;
            // Only a changed absolute index queues a command, so a repeated state for the same
            // step does not run that step twice.
            if (initial || newCommandIndex != commandIndex) {
                m_pendingCommand = new ClientTutorialCommandDetails(
                    TutorialCommandSequence.Commands[newCommandIndex], m_sectionIndex, m_section.CommandIndex);
            }

            return TutorialState.Continue;
        }

        public bool IsWaitingForWorldSelection {
            get { return m_waitSelectedCell != null || m_waitHeldCell != null || m_onWaitObjectiveIconSelected != null || m_onWaitHighlightedPickupTaken != null; }
        }

        /// <summary>
        /// World waits take priority, so this is true only when no world wait is active.
        /// </summary>
        public bool IsWaitingForUISelection {
            get { return !IsWaitingForWorldSelection && (m_waitingAccountPanel || m_waitingAvatarSetup || m_waitingBattleResults || m_onWaitHighlightedButtonClicked != null); }
        }

        public SetupsPanelGroupTabType SetupsPanelGroupStartPanel {
            get { return m_setupsPanelGroupPanelTab; }
        }

        public GridCell HighlightedIconsCell {
            get { return m_highlightedIconsCell; }
        }

        public static float HighlightTimeStart {
            get { return ms_highlightTimeStart; }
        }

        /// <summary>
        /// Picks the focus in this order: the selection wait cell, the held wait cell, the pickup
        /// wait cell, then the realm's current selection.
        /// </summary>
        public GridCell FocusCell
        {
            get
            {
                return m_waitSelectedCell ?? m_waitHeldCell ?? m_waitHighlightedPickupCell ?? ClientRealmState.SelectedCell;
            }
        }

        public bool IsBeginning {
            get { return m_section != null && m_section.StartIndex == 0; }
        }

        /// <summary>
        /// Returns the position of the first PanCameraToCell target that resolves to a
        /// ClientGridCell, with y replaced by that pan's zoom. Returns Vector3.zero if there is
        /// none.
        /// </summary>
        public Vector3 FirstCameraPosition {
            get {
                foreach (var command in TutorialCommandSequence.Commands) {
                    var camera = command as PanCameraToCell;
                    if (camera != null) {
                        var cell = m_realmState.HexGrid.GetCell(camera.TargetCellX, camera.TargetCellY) as ClientGridCell;
                        if (cell != null) {
                            var pos = cell.Position;
                            pos.y = camera.Zoom;
                            return pos;
                        }
                    }
                }
                return Vector3.zero;
            }
        }

        /// <summary>
        /// A highlighted widget is always enabled. Otherwise only buttons under the listed setup,
        /// registration, menu and options nodes, the realm menu's OptionsButton, ConfirmReconnect
        /// and AdvisorPanelFocus stay usable.
        /// </summary>
        public bool IsButtonEnabled(GameObject button)
        {
            return ClientRealmState.UIManager.IsWidgetHighlighted(button) ||
                       ((button.transform.HasParent("PortraitSetupNode") ||
                        button.transform.HasParent("NameSetupNode") ||
                        button.transform.HasParent("AcceptConditionsNode") ||
                        button.transform.HasParent("RegistrationNode") ||
                        button.transform.HasParent("TermsOfServiceNode") ||
                        button.transform.HasParent("GameMenuNode") ||
                        button.transform.HasParent("GameOptionsNode") ||
                        button.transform.HasParent("GameOptionsNodeMobile") ||
                        button.transform.HasParent("ConfirmResolutionNode") ||
                        (button.transform.HasParent("RealmMenuNode") && button.name == "OptionsButton") ||
                        (button.name == "ConfirmReconnect") ||
                        (button.name == "AdvisorPanelFocus")));
        }

        /// <summary>
        /// Clearing the flag ends the account panel wait, so the next FrameStepUpdate can issue the
        /// advance.
        /// </summary>
        public void OnRegistrationPanelClosed()
        {
            m_waitingAccountPanel = false;
        }

        public void OnAvatarNameAccepted()
        {
            m_waitingAvatarSetup = false;
        }

        /// <summary>
        /// Only a selection of the exact cell being waited on completes the wait; any other
        /// selection is ignored here.
        /// </summary>
        public void OnItemSelected(SelectionItem item)
        {
            if (m_waitSelectedCell != null && item.Cell == m_waitSelectedCell) {
                OnWaitCellSelected();
            }
        }

        /// <summary>
        /// Counts finger-downs on the held-wait cell. The fifth and each later one reports the hold
        /// as complete. Example: four taps do nothing, and the fifth calls CellHeldCompleted.
        /// </summary>
        public void OnFingerDownOnCell(ClientGridCell cell)
        {
            if (m_waitHeldCell != null && cell == m_waitHeldCell) {
                m_fingerDownCount += 1;
                if (m_fingerDownCount >= 5) {
                    ClientRealmState.CellHeldCompleted(cell);
                }
            }
        }

        public void OnCellHeld(GridCell cell)
        {
            if (m_waitHeldCell != null && m_waitHeldCell == cell) {
                OnWaitCellHeld();
            }
        }

        /// <summary>
        /// Acts only for the pickup cell being waited on: it removes that highlight, runs the
        /// callback, then forgets the cell.
        /// </summary>
        public void OnPickupCollected(GridCell cell)
        {
            if (cell == m_waitHighlightedPickupCell) {
                ClientRealmState.UIManager.HighlightPickup((ClientGridCell)m_waitHighlightedPickupCell, false);

                if (m_onWaitHighlightedPickupTaken != null) {
                    m_onWaitHighlightedPickupTaken(cell);
                }

                m_waitHighlightedPickupCell = null;
            }
        }

        /// <summary>
        /// Compares the last path segment of m_highlightedButtonName with the clicked button's
        /// name, dropping a two-character prefix when the second character is an underscore.
        /// Example: highlighted "RealmMenuPanel/Battles" and a button named "x_Battles" both give
        /// "Battles".
        /// </summary>
        public void OnButtonClicked(UIButton button)
        {
            if (button != null && ClientRealmState.UIManager.IsWidgetHighlighted(button.gameObject) && m_onWaitHighlightedButtonClicked != null) {
                var buttonNameHierarchy = m_highlightedButtonName.Split('/');
                var buttonName = button.name[1] == '_' ? button.name.Substring(2, button.name.Length - 2) : button.name;
                if (buttonNameHierarchy[buttonNameHierarchy.Length - 1] == buttonName) {
                    m_onWaitHighlightedButtonClicked(button);
                }
            }
        }

        /// <summary>
        /// Returns true when an icon wait consumed the click. The callback itself decides whether
        /// the cell or type matches.
        /// </summary>
        public bool OnGridCellIconClicked(GridCell cell, string typeName)
        {
            if (m_onWaitObjectiveIconSelected != null) {
                m_onWaitObjectiveIconSelected(cell, typeName);
                return true;
            }
            return false;
        }

        public void OnCelebrationPanelDismissed()
        {
            SoundEngine.StopAdvice();
        }

        /// <summary>
        /// Clearing both story flags ends a WaitAdvisorDismissed wait that depends on the story
        /// panel.
        /// </summary>
        public void OnAdvicePanelDismissed()
        {
            m_advicePanelStoryShown = m_waitAdvicePanelStory = false;
            SoundEngine.StopAdvice();
        }

        /// <summary>
        /// With the tutorial disabled, any cell may be selected; during a camera pan, none.
        /// Otherwise only the cell the active wait targets is allowed, and the result is false when
        /// no world wait is active.
        /// </summary>
        public bool IsSelectionAllowed(GridCell cell)
        {
            if (!Enabled) {
                return true;
            }

            if (m_waitCameraPan)
            {
                return false;
            }

            if (m_waitSelectedCell != null) {
                return cell == m_waitSelectedCell;
            }
            
            if (m_onWaitObjectiveIconSelected != null)
            {
                // Without a specific icon cell, any cell that has an action icon is selectable.
                return m_highlightedIconsCell != null
                    ? (cell == m_highlightedIconsCell)
                    : ClientRealmState.CellHasActionIcon(cell);
            }

            if (m_onWaitHighlightedPickupTaken != null) {
                return cell == m_waitHighlightedPickupCell;
            }

            return false;
        }

        /// <summary>
        /// Called each frame: it counts down the delay, runs or completes commands, keeps the
        /// pickup highlight visible and syncs the cell highlights.
        /// </summary>
        public void FrameStepUpdate()
        {
            // Clamped at zero so a long frame cannot leave a negative delay.
            m_nextCommandDelay = Mathf.Max(0.0f, m_nextCommandDelay - Time.deltaTime);

            // A pending command runs only when nothing is waiting, so commands execute one at a
            // time.
            if (m_pendingCommand != null && !IsWaiting)
            {
                // False for server-side commands, which therefore neither wait nor advance from
                // the client.
                bool success = TryProcessPendingCommand();
                if (success) {
                    // A command that started a wait becomes the waiting command, and its advance
                    // is deferred until the wait clears.
                    if (IsWaiting) {
                        m_waitingCommand = m_pendingCommand;
                    } else  {
                        ClientRealmState.IssueTutorialAdvanceOrder();
                    }
                }
                // Cleared even when the command returned false, so no command is retried.
                m_pendingCommand = null;
            }
            else if (m_waitingCommand != null && !IsWaiting)
            {
                m_waitingCommand = null;
                ClientRealmState.IssueTutorialAdvanceOrder();
            }

            // Re-applies the pickup highlight whenever the UI has none, preferring the pickup wait
            // cell over the icon cell.
            GridCell pickupCell = m_waitHighlightedPickupCell ?? m_highlightedIconsCell;
            if(pickupCell != null && ClientRealmState.UIManager.HighlightedPickupCell == null) {
                ClientRealmState.UIManager.HighlightPickup((ClientGridCell) pickupCell, true);
            }

            if (m_showHighlightedCell) {
                UpdateHighlights();
            }
            else {
                RemoveAllTargetCellHighlights();
            }
        }

        /// <summary>
        /// The battle results wait ends as soon as results exist, even though its flag stays set.
        /// The story wait needs both of its flags, so dismissing the panel ends it.
        /// </summary>
        private bool IsWaiting
        {
            get
            {
                return m_nextCommandDelay > 0.0f ||
                       m_waitHeldCell != null ||
                       (m_waitingBattleResults && ClientRealmState.BattleResults == null) ||
                       m_waitingAvatarSetup || m_waitingAccountPanel ||
                       m_waitSelectedCell != null ||
                       m_onWaitObjectiveIconSelected != null ||
                       m_onWaitHighlightedButtonClicked != null ||
                       m_onWaitHighlightedPickupTaken != null ||
                       m_waitCameraPan ||
                       (m_waitAdvicePanelStory && m_advicePanelStoryShown);
            }
        }

        /// <summary>
        /// Keeps at most one target highlight: the selection or held wait cell, drawn in hold style
        /// for held waits. Every other entry in m_highlights is removed.
        /// </summary>
        private void UpdateHighlights()
        {
            var focusHit = new List<GridCell>();

            GridCell newFocus = m_waitSelectedCell ?? m_waitHeldCell;
            if (newFocus != null) {
                focusHit.Add(newFocus);
                TryHighlightTargetCell(newFocus, m_waitHeldCell != null);
            }
            else {
                if (m_previousHighlightedCell != null) {
                    focusHit.Remove(m_previousHighlightedCell);
                    TryRemoveTargetCellHighlight(m_previousHighlightedCell);
                    m_previousHighlightedCell = null;
                }
            }

            // Iterates over a copy, because TryRemoveTargetCellHighlight removes entries from
            // m_highlights and changing a dictionary while enumerating it throws.
            var highlights = new Dictionary<GridCell, AnimatedIcon>(m_highlights);
            foreach (var kvp in highlights) {
                if (!focusHit.Contains(kvp.Key)) {
                    TryRemoveTargetCellHighlight(kvp.Key);
                }
            }
        }

        /// <summary>
        /// Does nothing for a cell that already has an icon, so calling it every frame adds the
        /// icon only once.
        /// </summary>
        private void TryHighlightTargetCell(GridCell cell, bool holdRequired)
        {
            if (!m_highlights.ContainsKey(cell)) {
                var icon = holdRequired
                    ? (AnimatedIcon3D) new TutorialHighlightHoldCell((ClientGridCell) cell)
                    : new TutorialHighlightSelectCell((ClientGridCell) cell);

                m_highlights.Add(cell, icon);
                ClientRealmState.UIManager.ShowAnimatedIcon(icon);
            }
        }

        private void TryRemoveTargetCellHighlight(GridCell cell)
        {
            if (m_highlights.ContainsKey(cell)) {
                ClientRealmState.UIManager.RemoveAnimatedIcon(m_highlights[cell]);
                m_highlights.Remove(cell);
            }
        }

        /// <summary>
        /// Removes every icon from the UI before clearing the dictionary, so no icon is left on
        /// screen untracked.
        /// </summary>
        private void RemoveAllTargetCellHighlights()
        {
            foreach (var highlight in m_highlights) {
                ClientRealmState.UIManager.RemoveAnimatedIcon(highlight.Value);
            }
            m_highlights.Clear();
        }

        /// <summary>
        /// Applies the client effect of the pending command and returns true. Returns false for
        /// server-handled commands or when nothing is pending. Any wait it sets is what
        /// FrameStepUpdate checks afterwards, and unknown types throw ArgumentOutOfRangeException.
        /// </summary>
        private bool TryProcessPendingCommand()
        {
            var cmd = m_pendingCommand;
            if (cmd == null) {
                return false;
            }

            var languageManager = ClientRealmState.UIManager.LanguageManager;

            var command = cmd.Command;
            switch (cmd.Type)
            {
                case TutorialCommandType.RestorePoint:
                case TutorialCommandType.SendMetrics:
                case TutorialCommandType.SpawnBanditCamp:
                case TutorialCommandType.PrepBlacksmith:
                case TutorialCommandType.SetDigsiteLocation:
                case TutorialCommandType.DropWaterAfterSeconds:
                case TutorialCommandType.WaitConstructionOf:
                case TutorialCommandType.WaitCollectionOf:
                case TutorialCommandType.HighlightCell:
                case TutorialCommandType.ShowObjectives:
                case TutorialCommandType.ShowLastCompletedObjectives:
                case TutorialCommandType.AdvanceHonorLevel:
                case TutorialCommandType.SetPlayerResource:
                case TutorialCommandType.StartKingsPath:
                case TutorialCommandType.StartHonorLevelQuests:
                case TutorialCommandType.AwardAdvisor:
                    return false; //these commands are server side.
                // -- COMPLETE
                case TutorialCommandType.TutorialComplete:
                    // Hides the advisor panel for each AdvisorPanelMode value from 0 through 4.
                    for (int i = 0; i < 5; i++) {
                        ClientRealmState.UIManager.GamePanelManager.HideAdvisor((AdvisorPanelMode)i);
                    }
                    ClientRealmState.UIManager.TryHighlightButton("RealmMenuPanel/Battles", true);
                    ClientRealmState.IssueClientTutorialCompleteOrder();
                    break;
                // -- SETUP PORTRAIT
                case TutorialCommandType.ShowAvatarPanel:
                    m_setupsPanelGroupPanelTab = SetupsPanelGroupTabType.Portrait;
                    ClientRealmState.UIManager.GamePanelManager.TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType.Portrait, null);
                    break;
                // -- ARMY MANAGEMENT
                case TutorialCommandType.SetNextArmyPanelPage:
                    m_setupsPanelGroupPanelTab = ((SetNextArmyPanelPage)command).PageTab;
                    break;
                // -- WAIT FOR PORTRAIT SETUP
                case TutorialCommandType.WaitAvatarSetup:
                    m_waitingAvatarSetup = true;
                    break;
                // -- WAIT FOR BATTLE RESULTS
                case TutorialCommandType.WaitBattleResults:
                    m_waitingBattleResults = true;
                    break;
                // -- SHOW BATTLE RESULTS
                case TutorialCommandType.ShowBattleResults:
                    if (ClientRealmState.BattleResults != null) {
                        // Uses the realm's battle results when present. Either branch sets
                        // m_advicePanelStoryShown through ShowAdvisorStory.
                        ShowAdvisorStory(ClientRealmState.BattleResults.PlayerWon
                            ? "Realm_Advisor_BattleWon"
                            : "Realm_Advisor_BattleLost", false);
                    }
                    else {
                        // Without results, the story is chosen from the type of the fixed cell
                        // (17, 10): a BanditCamp gives the lost story, and anything else gives the
                        // won story.
                        var cell = ClientRealmState.HexGrid.GetCell(17, 10);
                        ShowAdvisorStory(cell.CellType == GridCellType.BanditCamp
                            ? "Realm_Advisor_BattleLost"
                            : "Realm_Advisor_BattleWon", false);
                    }
                    break;
                // -- NON SELECTION SETTINGS
                case TutorialCommandType.WaitSpecifiedTime:
                    // The delay keeps IsWaiting true, so this step waits for the countdown before
                    // advancing.
                    m_nextCommandDelay = ((WaitSpecifiedTime)command).Seconds;
                    break;
                case TutorialCommandType.ClearSelection:
                    ClientRealmState.ClearSelection();
                    break;
                case TutorialCommandType.HighlightPickup:
                    ClientRealmState.UIManager.HighlightPickup(((HighlightPickup)command).X, ((HighlightPickup)command).Y, ((HighlightPickup)command).Highlight);
                    break;
                case TutorialCommandType.HighlightButton:
                    ClientRealmState.UIManager.TryHighlightButton(((HighlightButton)command).Name, ((HighlightButton)command).Highlight);
                    break;
                case TutorialCommandType.HighlightQuestPanel:
                    ClientRealmState.UIManager.HighlightQuestPanel(((HighlightQuestPanel)command).Highlight);
                    break;
                case TutorialCommandType.HighlightWorkerPanel:
                    ClientRealmState.UIManager.HighlightWorkerPanel(((HighlightWorkerPanel)command).Highlight);
                    break;
                case TutorialCommandType.HighlightAdvisorIcon:
                    ClientRealmState.UIManager.HighlightAdvisorIcon(((HighlightAdvisorIcon) command).Highlight);
                    break;
                case TutorialCommandType.WaitHighlightedIconSelected:
                    // Records the start time and resolves the optional target cell; null means
                    // matching by type only. Installing the callback keeps IsWaiting true until a
                    // matching icon is clicked.
                    ms_highlightTimeStart = Time.time;
                    m_highlightedIconsType = ((WaitHighlightedIconSelected)command).Name;
                    m_highlightedIconsCell = ((WaitHighlightedIconSelected) command).CellSpecified
                                                 ? m_realmState.HexGrid.GetCell(((WaitHighlightedIconSelected) command).X,
                                                                                ((WaitHighlightedIconSelected) command).Y)
                                                 : null;
                    ClientRealmState.UIManager.TryHighlightCellIconsOfType(m_highlightedIconsCell, m_highlightedIconsType, true);
                    m_onWaitObjectiveIconSelected = OnWaitHighlightedIconSelected;
                    ShowAdvisorInstruction(((WaitHighlightedIconSelected)command).AdvisorText);
                    break;
                case TutorialCommandType.WaitHighlightedSetupsPanelGroupTabSelected: {
                    var tabType = ((WaitHighlightedArmyTabSelected) command).TabType;
                    var advisorText = ((WaitHighlightedArmyTabSelected)command).AdvisorText;
                    // If the requested tab is already open, neither a highlight nor a wait is set,
                    // so the step advances at once.
                    if (ClientRealmState.UIManager.GamePanelManager.CurrentSetupsPanelGroupTab != tabType) {
                        TryHighlightButton(

                            "SetupsPanelGroupNode/TabPanel/" + SetupsPanelGroup.TabName(tabType) + "/Icon",
                            advisorText);
                    }
                    break;
                }
                case TutorialCommandType.WaitHighlightedButtonSelected: {
                    var buttonName = ((WaitHighlightedButtonSelected)command).ButtonName;
                    var advisorText = ((WaitHighlightedButtonSelected)command).AdvisorText;
                    TryHighlightButton(buttonName, advisorText);
                    break;
                }
                case TutorialCommandType.WaitHighlightedArmyPanelSwordsmenSelected: {
                    var swordsmenButtonName = ClientRealmState.UIManager.GamePanelManager.ArmySetupPanelSwordsmenItemName;
                    // With no swordsmen item name available, the step completes without a wait.
                    if (!string.IsNullOrEmpty(swordsmenButtonName)) {
                        var advisorText = ((WaitHighlightedArmyPanelSwordsmenSelected)command).AdvisorText;
                        TryHighlightButton("ArmySetupPanel/" + swordsmenButtonName, advisorText);
                    }
                }
                    break;
                // -- REALM SELECTION COMMANDS
                case TutorialCommandType.ForceSelectCell:
                {
                    var cell = (ClientGridCell)m_realmState.HexGrid.GetCell(((ForceSelectCell) command).X, ((ForceSelectCell) command).Y);
                    ClientRealmState.TryChangeSelection(new CellSelection(cell, ClientRealmState));
                    break;
                }
                // Skips the wait if the target is already selected, though m_showHighlightedCell
                // is still turned on.
                case TutorialCommandType.WaitCellSelected:
                    m_showHighlightedCell = true;
                    int x1 = ((WaitCellSelected) command).X;
                    int y1 = ((WaitCellSelected) command).Y;
                    GridCell selectedCell = m_realmState.HexGrid.GetCell(x1, y1);
                    if (ClientRealmState.SelectedCell != selectedCell) {
                        m_showHighlightedCell = true;
                        m_waitSelectedCell = selectedCell;
                        string advisorText = ((WaitCellSelected) command).AdvisorText;
                        ShowAdvisorInstruction(advisorText);
                    }
                    break;
                // Unlike a cell selection wait, a held wait is always installed, and the
                // finger-down count restarts at zero.
                case TutorialCommandType.WaitCellHeld:
                    m_showHighlightedCell = true;
                    int x2 = ((WaitCellHeld) command).X;
                    int y2 = ((WaitCellHeld) command).Y;
                    GridCell cellHeld = m_realmState.HexGrid.GetCell(x2, y2);
                    m_showHighlightedCell = true;
                    m_waitHeldCell = cellHeld;
                    m_fingerDownCount = 0;
                    string advisorText2 = ((WaitCellHeld) command).AdvisorText;
                    ShowAdvisorInstruction(advisorText2);
                    break;
                // Both the pickup cell and the callback must be set: OnPickupCollected matches on
                // the cell and then runs the callback, which ends the wait.
                case TutorialCommandType.WaitHighlightedPickupTaken:
                    ms_highlightTimeStart = Time.time;
                    int x3 = ((WaitHighlightedPickupTaken) command).X;
                    int y3 = ((WaitHighlightedPickupTaken) command).Y;
                    string advisorText3 = ((WaitHighlightedPickupTaken) command).AdvisorText;
                    ClientRealmState.UIManager.HighlightPickup(x3, y3, true);
                    m_waitHighlightedPickupCell = m_realmState.HexGrid.GetCell(x3, y3);
                    m_onWaitHighlightedPickupTaken = OnWaitHighlightedPickupTaken;
                    ShowAdvisorInstruction(advisorText3);
                    break;
                case TutorialCommandType.ShowHighlights:
                    m_showHighlightedCell = ((ShowHighlights)command).Show;
                    break;
                // --  REALM CAMERA
                case TutorialCommandType.LockCameraInput:
                    {
                        bool lockCamera = ((LockCameraInput)command).Lock;
                        ClientRealmState.LockCameraInput(lockCamera);
                        break;
                    }
                case TutorialCommandType.MoveCameraToCell:
                    {
                        // Jumps the camera without setting any wait, so FrameStepUpdate advances
                        // right after.
                        int targetCellX = ((MoveCameraToCell)command).TargetCellX;
                        int targetCellY = ((MoveCameraToCell)command).TargetCellY;
                        Vector3 position = ((ClientGridCell) ClientRealmState.ClientHexGrid.GetCell(targetCellX, targetCellY)).Position;
                        ClientRealmState.MoveCamera(position);
                        break;
                    }
                case TutorialCommandType.PanCameraToCell:
                    {
                        // StartCameraPan sets m_waitCameraPan, which blocks selection and later
                        // commands until the pan completes.
                        int targetCellX = ((PanCameraToCell)command).TargetCellX;
                        int targetCellY = ((PanCameraToCell)command).TargetCellY;
                        float zoom = ((PanCameraToCell)command).Zoom;
                        float time = ((PanCameraToCell)command).PanTime;
                        StartCameraPan(targetCellX, targetCellY, zoom, time);
                        break;
                    }
                // -- ADVISOR
                case TutorialCommandType.WaitAdvisorDismissed:
                {
                    var waitAdvisorDismissed = (WaitAdvisorDismissed) command;
                    // For a registration-only prompt when the player is already registered,
                    // nothing is set and the step advances without waiting.
                    if (!waitAdvisorDismissed.ForRegistration || !ClientRealm.IsRegistered) {
                        ms_highlightTimeStart = Time.time;

                        bool useProxyButton = !string.IsNullOrEmpty(waitAdvisorDismissed.ProxyButtonName);
                        var buttonName = useProxyButton ? waitAdvisorDismissed.ProxyButtonName : "AdvisorPanel/Confirm";

                        // The story part of this wait only applies if a story panel is currently
                        // shown.
                        m_waitAdvicePanelStory = m_advicePanelStoryShown;
                        // The button wait is installed only if the highlight succeeded. A proxy
                        // button's callback also dismisses the advice panel.
                        if (ClientRealmState.UIManager.TryHighlightButton(buttonName, true)) {
                            m_highlightedButtonName = buttonName;
                            m_onWaitHighlightedButtonClicked = useProxyButton
                                ? (WaitButtonEventCompleteCallback) OnAdvisorProxyButtonSelected
                                : OnWaitHighlightedButtonSelected;
                        }
                    }
                }
                    break;
                case TutorialCommandType.ShowAdvisorStory:
                    var showAdvisor = (ShowAdvisorStoryPanel) command;
                    // Registration-mode stories are skipped for players who are already
                    // registered.
                    if (showAdvisor.AdvisorMode != AdvisorPanelMode.Registration || !ClientRealm.IsRegistered) {
                        ShowAdvisorStory(showAdvisor.TextID, showAdvisor.HideDismiss);
                    }
                    break;
                case TutorialCommandType.ShowAdvisorInstruction:
                    var showInstruction = (ShowAdvisor) command;
                    bool show = showInstruction.Show;
                    var messageID = showInstruction.MessageID;
                    if (show && !string.IsNullOrEmpty(messageID)) {
                        // IDs starting with "<" are used as literal text, and others are
                        // localized. A false Show or an empty ID hides the instruction panel.
                        var str = messageID.StartsWith("<") ? messageID : languageManager.GetLocalizedString(messageID);
                        ClientRealmState.ShowAdvisor(str, AdvisorPanelMode.Instruction);
                    }
                    else {
                        ClientRealmState.HideAdvisor(AdvisorPanelMode.Instruction);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException(cmd.Type.ToString());
            }

            return true;
        }

        /// <summary>
        /// If the named button is already the active tab, the wait completes at once through
        /// OnWaitHighlightedButtonSelected(null). Otherwise the button is highlighted and its name
        /// is recorded for OnButtonClicked to match.
        /// </summary>
        private void TryHighlightButton(string buttonName, string advisorText)
        {
            if (!ClientRealmState.UIManager.IsActiveTabButton(buttonName)) {
                ClientRealmState.UIManager.TryHighlightButton(buttonName, true);
                ms_highlightTimeStart = Time.time;
                m_highlightedButtonName = buttonName;
                m_onWaitHighlightedButtonClicked = OnWaitHighlightedButtonSelected;
                ShowAdvisorInstruction(advisorText);

            } else {
                OnWaitHighlightedButtonSelected(null);
            }
        }

        /// <summary>
        /// If TryPanCamera refuses, the camera jumps and completion runs straight away, so
        /// m_waitCameraPan is already false on return.
        /// </summary>
        private void StartCameraPan(int x, int y, float zoom, float time)
        {
            m_waitCameraPan = true;

            var pos = ((ClientGridCell) ClientRealmState.ClientHexGrid.GetCell(x, y)).Position;
            if (!ClientRealmState.TryPanCamera(pos, time, zoom, OnCameraPanComplete))
            {
                ClientRealmState.MoveCamera(pos);
                OnCameraPanComplete();
            }
        }

        /// <summary>
        /// A null or empty textID still opens the story panel with empty text. Localized text stops
        /// advice audio first, while literal "&lt;" text does not.
        /// </summary>
        private void ShowAdvisorStory(string textID, bool hideDismiss)
        {
            string str = string.Empty;
            if (!string.IsNullOrEmpty(textID)) {
                if (textID.StartsWith("<")) {
                    str = textID;
                }
                else {
                    var languageManager = ClientRealmState.UIManager.LanguageManager;
                    str = languageManager.GetLocalizedString(textID);
                    SoundEngine.StopAdvice();
                }
            }
            ClientRealmState.UIManager.GamePanelManager.TryShowTutorialAdvisor(AdvisorPanelMode.Story, str, hideDismiss, false, null);
            m_advicePanelStoryShown = true;
        }

        /// <summary>
        /// A null or empty ID shows nothing, and the current instruction panel is left as it was.
        /// </summary>
        private void ShowAdvisorInstruction(string messageID)
        {
            if (string.IsNullOrEmpty(messageID)) {
                return;
            }
            string str;
            if (messageID.StartsWith("<")) {
                str = messageID;
            }
            else {
                var languageManager = ClientRealmState.UIManager.LanguageManager;
                str = languageManager.GetLocalizedString(messageID);
                SoundEngine.StopAdvice();
            }
            ClientRealmState.ShowAdvisor(str, AdvisorPanelMode.Instruction);
        }

        /// <summary>
        /// Clearing the flag ends the pan wait, and the camera position is saved once the pan
        /// completes.
        /// </summary>
        private void OnCameraPanComplete()
        {
            m_waitCameraPan = false;
            ClientRealmState.SaveRealmCamera();
        }

        private ClientRealmState ClientRealmState
        {
            get { return (ClientRealmState) m_realmState; }
        }

        /// <summary>
        /// Unhighlights the proxy button and dismisses the advice panel, which clears the story
        /// flags through OnAdvicePanelDismissed if the UI reports it. Clearing the callback ends
        /// the button wait.
        /// </summary>
        private void OnAdvisorProxyButtonSelected(UIButton button)
        {
            ClientRealmState.UIManager.TryHighlightButton(m_highlightedButtonName, false);
            ClientRealmState.UIManager.DismissAdvicePanel();
            m_onWaitHighlightedButtonClicked = null;
        }

        /// <summary>
        /// A null button is passed when the wait completes without a click. In that case only the
        /// callback is cleared.
        /// </summary>
        private void OnWaitHighlightedButtonSelected(UIButton button)
        {
            if (button != null && ClientRealmState.UIManager.IsWidgetHighlighted(button.gameObject)) {
                ClientRealmState.UIManager.TryHighlightButton(m_highlightedButtonName, false);
            }
            m_onWaitHighlightedButtonClicked = null;
        }

        private void OnWaitHighlightedIconSelected(GridCell cell, string typeName)
        {
            // A click on a non-matching cell or type leaves the callback in place, so the wait
            // continues.
            if (cell == m_highlightedIconsCell || (!string.IsNullOrEmpty(m_highlightedIconsType) && m_highlightedIconsType == typeName)) {
                ClientRealmState.UIManager.TryHighlightCellIconsOfType(m_highlightedIconsCell, m_highlightedIconsType, false);
                m_highlightedIconsCell = null;
                m_highlightedIconsType = null;
                m_onWaitObjectiveIconSelected = null;
            }
        }

        private void OnWaitHighlightedPickupTaken(GridCell cell)
        {
            m_onWaitHighlightedPickupTaken = null;
        }

        /// <summary>
        /// Storing the finished cell lets UpdateHighlights remove its icon. With
        /// m_showHighlightedCell off, FrameStepUpdate removes all highlights.
        /// </summary>
        private void OnWaitCellSelected()
        {
            m_previousHighlightedCell = m_waitSelectedCell;
            m_waitSelectedCell = null;
            m_showHighlightedCell = false;
        }

        /// <summary>
        /// Clears the hold wait the same way as a selection wait, which also turns
        /// IsWaitingFingerHeld false.
        /// </summary>
        private void OnWaitCellHeld()
        {
            m_previousHighlightedCell = m_waitHeldCell;
            m_waitHeldCell = null;
            m_showHighlightedCell = false;
        }
    }
}
