/*
 * Drives contextual advice whenever the tutorial is not active. Pending events wait in a
 * dictionary keyed by event type until one accepts a game action or the per-frame null poll; that
 * event then becomes the single active event. ExecuteNextCommandSet runs one page of commands at a
 * time. It moves on once a waiting command is released by an advisor dismissal, an accepted
 * lower-quality prompt or a finished camera pan. Highlights added by commands are tracked on the
 * active event and cleared between pages. A force-closed advisor panel parks its event so that
 * page can be replayed later.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientContextualAdvisor
    {
        /// <summary>
        /// Holds at most one event per type, because AddEvent ignores duplicates; an event is
        /// removed from here when it becomes active.
        /// </summary>
        private readonly Dictionary<ContextualAdvisorEventType, ClientContextualAdvisorEvent> m_pendingAdviceEvents = new Dictionary<ContextualAdvisorEventType, ClientContextualAdvisorEvent>();
        private ClientContextualAdvisorEvent m_activeEvent;
        /// <summary>
        /// A force-closed event. While it is set, HandleGameAction starts no new events, and
        /// FrameStepUpdate resumes it once no event is active and no modal panel is open.
        /// </summary>
        private ClientContextualAdvisorEvent m_forceClosedEvent;
        /// <summary>
        /// The highlight command run most recently; RemoveHighlights reads its RemoveHighlights
        /// flag to decide whether widgets are switched off.
        /// </summary>
        private ContextualAdvisorCommandHighlightItems m_lastHighlightCommand;
        private readonly ClientRealmState m_clientRealmState;

        private const string ShownAdvisorForSeasons = "ShownAdvisorForSeasons";
        private const string ShownAdvisorForTracking = "ShownAdvisorForTracking";
        private const string ShownAdvisorForNeighbourBonuses = "ShownAdvisorForNeighbourBonuses";
        private const string ShownAdvisorForTrainingPeasants = "ShownAdvisorForTrainingPeasants";

        /// <summary>
        /// Queues each of the four one-time events whose preference key is unset. LowerQuality is
        /// queued on every construction, whatever the preferences hold.
        /// </summary>
        public ClientContextualAdvisor(ClientRealmState realmState)
        {
            m_clientRealmState = realmState;
            if (PlayerPrefs.HasKey(ShownAdvisorForSeasons) == false)
            {
                AddEvent(ContextualAdvisorEventType.SeasonPanelClosed);
            }

            if (PlayerPrefs.HasKey(ShownAdvisorForTracking) == false)
            {
                AddEvent(ContextualAdvisorEventType.TrackingAvailable);
            }

            if (PlayerPrefs.HasKey(ShownAdvisorForNeighbourBonuses) == false)
            {
                AddEvent(ContextualAdvisorEventType.TownBuildingConstruct);
            }
            if (PlayerPrefs.HasKey(ShownAdvisorForTrainingPeasants) == false)
            {
                AddEvent(ContextualAdvisorEventType.TrainPeasants);
            }
            AddEvent(ContextualAdvisorEventType.LowerQuality);
        }

        /// <summary>
        /// Set by the pan command when a pan could not be started. The next FrameStepUpdate
        /// consumes it and treats the pan as finished, which releases the waiting page.
        /// </summary>
        public bool ConsiderPanComplete { private get; set; }

        public bool HasActiveEvent { get { return m_activeEvent != null; } }

        /// <summary>
        /// True once the neighbour-bonus advice is not showing and is either no longer pending or
        /// already recorded in preferences. It is false while that event is active, or pending
        /// without its key.
        /// </summary>
        public bool HasShownNeighbourBonusAdvice
        {
            get { return m_activeEvent is TownBuildingNeighbourBonusesEvent == false && (m_pendingAdviceEvents.ContainsKey(ContextualAdvisorEventType.TownBuildingConstruct) == false || PlayerPrefs.HasKey(ShownAdvisorForNeighbourBonuses)); }
        }

        /// <summary>
        /// Drops the active event without clearing its highlights or running any of its remaining
        /// pages.
        /// </summary>
        public void OnLowerQualityDeclined()
        {
            m_activeEvent = null;
        }

        public void OnLowerQualityAccepted()
        {
            TryAdvance();
        }

        public void OnCameraPanComplete()
        {
            TryAdvance();
        }

        /// <summary>
        /// A dismissal releases the page that ShowAdvisor left waiting.
        /// </summary>
        public void OnAdvisorDismissed()
        {
            // If we are in tutorial mode we are already hooked into advisor events
            if (!m_clientRealmState.TutorialActive)
            {
                TryAdvance();
            }
        }

        /// <summary>
        /// Ends the current advice entirely. The event is not returned to the pending set, so it
        /// will not start again unless it is queued again.
        /// </summary>
        public void TerminateAdvice()
        {
            if (m_clientRealmState.TutorialActive)
            {
                return;
            }
            if (m_activeEvent != null)
            {
                RemoveHighlights();
                m_activeEvent = null;

                // If we are showing an advisor, then hide it
                if (m_clientRealmState.UIManager.GamePanelManager.ActivePanelType == GamePanelType.AdvisorPanel)
                {
                    m_clientRealmState.UIManager.GamePanelManager.HideCurrentPanel();
                }
            }
            m_forceClosedEvent = null;
        }

        /// <summary>
        /// Matches by GameObject, not by path, so any path mapped to the same object counts.
        /// </summary>
        public bool IsHighlighting(GameObject item)
        {
            return m_activeEvent != null && m_activeEvent.HighlightedItems.ContainsValue(item);
        }

        /// <summary>
        /// Only the advisor and confirm-lower-quality panels matter; closing any other panel type
        /// leaves the advice untouched.
        /// </summary>
        public void OnPanelForceClosed(GamePanelType panelType)
        {
            if (panelType != GamePanelType.AdvisorPanel && panelType != GamePanelType.ConfirmLowerQualityPanel)
            {
                return;
            }

            if (m_activeEvent != null)
            {
                RemoveHighlights();

                if (m_activeEvent.AdvisorEventType == ContextualAdvisorEventType.LowerQuality)
                {
                    // If player has dismissed the lower quality helper for any reason show it again next time they launch a panel.
                    m_activeEvent = null;
                    // Re-queueing creates a new LowerQualityEvent that starts at page 0. This
                    // happens only while QualityIndex is above 0, the value the lower-quality
                    // command decrements.
                    if (Client.Instance.OptionsSettings.QualityIndex > 0)
                    {
                        AddEvent(ContextualAdvisorEventType.LowerQuality);
                    }
                }
                else
                {
                    // Clearing the flag lets ExecuteNextCommandSet move on. The event stays active
                    // and is also kept in m_forceClosedEvent for the resume path in
                    // FrameStepUpdate.
                    m_activeEvent.IsProcessingCommand = false;
                    m_forceClosedEvent = m_activeEvent;
                }
            }
        }

        /// <summary>
        /// Per-frame driver. It consumes a pending pan completion, resumes a force-closed event or
        /// starts a pending one, runs the next page if allowed, then switches off highlights whose
        /// UI items have gone. It does nothing while the tutorial is active.
        /// </summary>
        public void FrameStepUpdate()
        {
            if (m_clientRealmState.TutorialActive)
            {
                return;
            }
            if (ConsiderPanComplete)
            {
                ConsiderPanComplete = false;
                OnCameraPanComplete();
            }

            if (m_activeEvent == null)
            {
                // Handle advice that was interrupted
                if (m_forceClosedEvent != null && !m_clientRealmState.UIManager.GamePanelManager.HasActiveModalPanel)
                {
                    m_activeEvent = m_forceClosedEvent;
                    RemoveHighlights();
                    // Example: once page 2 has been shown the index is 3; stepping back to 2
                    // replays page 2, so its closed message appears again.
                    m_activeEvent.AdviceCommandsIndex--;  // Undo executing the last ContextualAdvisorCommandShowAdvisor
                    m_forceClosedEvent = null;
                }

                // Keep a look out for any of the pending events
                else
                {
                    foreach (KeyValuePair<ContextualAdvisorEventType, ClientContextualAdvisorEvent> eventEntry in m_pendingAdviceEvents)
                    {
                        // Polls with a null action, so only events that can decide without an
                        // action start here. Events that cast the action get null and decline.
                        if (eventEntry.Value.HandleGameAction(null, m_clientRealmState))
                        {
                            // Start this event
                            m_activeEvent = eventEntry.Value;
                            // Removing an entry inside foreach works only because the loop breaks
                            // at once; continuing the loop would make the enumerator throw.
                            m_pendingAdviceEvents.Remove(eventEntry.Key);
                            break;
                        }
                    }
                }
            }

            ExecuteNextCommandSet();

            UpdateHighlights();
        }

        /// <summary>
        /// Reads a count word followed by that many event-type names, and queues each one that is
        /// not already pending or active. A bad count or an unknown name makes int.Parse or
        /// Enum.Parse throw. Types with no case in AddEvent are ignored.
        /// </summary>
        public void Deserialize(TextReader reader)
        {
            int count = int.Parse(ParsingHelpers.ReadWord(reader));
            for (int index = 0; index < count; ++index)
            {
                var eventType = (ContextualAdvisorEventType) Enum.Parse(typeof(ContextualAdvisorEventType), ParsingHelpers.ReadWord(reader));
                if (m_pendingAdviceEvents.ContainsKey(eventType))
                {
                    continue;
                }

                if (m_activeEvent != null && eventType == m_activeEvent.AdvisorEventType)
                {
                    continue;
                }

                AddEvent(eventType);
            }
        }

        /// <summary>
        /// Offers the action to pending events only when nothing is active or parked. The first
        /// event that returns Handled becomes active and leaves the pending set.
        /// </summary>
        public void HandleGameAction(ClientGameAction gameAction)
        {
            if (m_clientRealmState.TutorialActive)
            {
                return;
            }
            if (m_activeEvent == null && m_forceClosedEvent == null)
            {
                foreach(KeyValuePair<ContextualAdvisorEventType, ClientContextualAdvisorEvent> eventEntry in m_pendingAdviceEvents)
                {
                    if (eventEntry.Value.HandleGameAction(gameAction, m_clientRealmState))
                    {
                        // Start this event
                        m_activeEvent = eventEntry.Value;
                        m_pendingAdviceEvents.Remove(eventEntry.Key);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Ignores types that are already pending or have no case below. Each new event starts at
        /// page 0 with no command in progress.
        /// </summary>
        private void AddEvent(ContextualAdvisorEventType eventType)
        {
            if (m_pendingAdviceEvents.ContainsKey(eventType))
            {
                return;
            }

            ClientContextualAdvisorEvent contextualEvent;

            switch(eventType)
            {
                case ContextualAdvisorEventType.CraftingUnlocked:
                    contextualEvent = new CraftingUnlockedEvent();
                    break;
                case ContextualAdvisorEventType.InitialAdvisorExpired:
                    contextualEvent = new InitialAdvisorExpiredEvent();
                    break;
                case ContextualAdvisorEventType.SeasonPanelClosed:
                    contextualEvent = new SeasonPanelClosedEvent();
                    break;
                case ContextualAdvisorEventType.DuelsUnlocked:
                    contextualEvent = new DuelingUnlockedEvent();
                    break;
                case ContextualAdvisorEventType.TrackingAvailable:
                    contextualEvent = new TrackingAvailableEvent();
                    break;
                case ContextualAdvisorEventType.TownBuildingConstruct:
                    contextualEvent = new TownBuildingNeighbourBonusesEvent();
                    break;
                case ContextualAdvisorEventType.TrainPeasants:
                    contextualEvent = new TrainPeasantsEvent();
                    break;
                case ContextualAdvisorEventType.ConquerRegions:
                    contextualEvent = new NoRegionsOpenedByLevel4Event();
                    break;
                case ContextualAdvisorEventType.Pledges:
                    contextualEvent = new ChurchUpgradedToTier3Event();
                    break;
                case ContextualAdvisorEventType.Friends:
                    contextualEvent = new Level16FriendsEvent();
                    break;
                case ContextualAdvisorEventType.MultiPartBattleQuests:
                    contextualEvent = new MultiPartBattleQuestsEvent();
                    break;
                case ContextualAdvisorEventType.CollectAll:
                    contextualEvent = new CollectAllEvent();
                    break;
                case ContextualAdvisorEventType.TownWallBuilt:
                    contextualEvent = new TownWallBuiltEvent();
                    break;
                case ContextualAdvisorEventType.BuildingFlooded:
                    contextualEvent = new BuildingFloodedEvent();
                    break;
                case ContextualAdvisorEventType.LowerQuality:
                    contextualEvent = new LowerQualityEvent();
                    break;
                default:
                    return;
            }
            contextualEvent.AdvisorEventType = eventType;
            m_pendingAdviceEvents.Add(eventType, contextualEvent);
        }

        /// <summary>
        /// Runs the current page's commands and advances the index. If no command asked to wait, it
        /// recurses straight into the next page in the same frame; once the index passes the last
        /// page, the event ends. Example: a pan-then-message advice runs page 0, where the pan
        /// waits. After the pan completes it runs page 1, where the message waits. After dismissal
        /// it finds index 2 equal to the page count and clears the active event.
        /// </summary>
        private void ExecuteNextCommandSet()
        {
            if (m_activeEvent != null && m_activeEvent.IsProcessingCommand == false)
            {
                // Pages run only while no panel is open, or the open panel is the advisor or
                // confirm-lower-quality panel. Any other panel holds the advice without losing its
                // place.
                if (m_clientRealmState.UIManager.GamePanelManager.ActivePanel == null || m_clientRealmState.UIManager.GamePanelManager.ActivePanel.PanelType == GamePanelType.ConfirmLowerQualityPanel || m_clientRealmState.UIManager.GamePanelManager.ActivePanel.PanelType == GamePanelType.AdvisorPanel)
                {
                    if (m_activeEvent.PageCommands.Count > m_activeEvent.AdviceCommandsIndex)
                    {
                        ContextualAdvisorCommand[] commands = m_activeEvent.PageCommands[m_activeEvent.AdviceCommandsIndex];
                        bool executeNext = false;

                        foreach (var command in commands)
                        {
                            // Every command in the page runs even after one has asked to wait; any
                            // true result stops the chaining.
                            if (command.Execute(m_clientRealmState, m_activeEvent) == true)
                            {
                                executeNext = true;
                            }
                            if (command is ContextualAdvisorCommandHighlightItems)
                            {
                                m_lastHighlightCommand = command as ContextualAdvisorCommandHighlightItems;
                            }
                        }

                        m_activeEvent.AdviceCommandsIndex++;

                        if (executeNext == false)
                        {
                            ExecuteNextCommandSet();
                        }
                    }
                    else
                    {
                        // Reached when the index is past the last page: the event is finished and
                        // is not queued again.
                        m_activeEvent = null;
                    }
                }
            }

        }

        /// <summary>
        /// Releases a waiting page by clearing the processing flag and the highlight map before
        /// running the next page, so each page starts with an empty map.
        /// </summary>
        private void TryAdvance()
        {
            if (m_activeEvent != null)
            {
                m_activeEvent.IsProcessingCommand = false;
                RemoveHighlights();
            }

           ExecuteNextCommandSet();
        }

        /// <summary>
        /// Switches off the highlight on any item whose path no longer resolves in the UI; the
        /// item's entry stays in the map.
        /// </summary>
        private void UpdateHighlights()
        {
            if (m_activeEvent != null)
            {
                foreach (var highlight in m_activeEvent.HighlightedItems)
                {
                    Transform parent;
                    string truncatedPath;
                    Transform transform = m_clientRealmState.UIManager.FindTransformInHierarchicalPosition(highlight.Key, out parent, out truncatedPath);
                    bool foundItem = (transform != null);
                    if (foundItem == false)
                    {
                        m_clientRealmState.UIManager.HighlightWidget(highlight.Value, false);
                    }
                }
            }
        }

        /// <summary>
        /// Un-highlights widgets only when the last highlight command allows it, which the
        /// bonus-button command does not. The highlight map is cleared in every case.
        /// </summary>
        private void RemoveHighlights()
        {
            if (m_activeEvent == null)
            {
                return;
            }

            // Some highlights need to stay on once the advisor event has finished.  anything set to remove highlights should be removed
            if (m_lastHighlightCommand != null && m_lastHighlightCommand.RemoveHighlights)
            {
                foreach (var highlight in m_activeEvent.HighlightedItems)
                {
                    m_clientRealmState.UIManager.HighlightWidget(highlight.Value, false);
                }
                m_lastHighlightCommand = null;
            }

            m_activeEvent.HighlightedItems.Clear();
        }
    }
}
