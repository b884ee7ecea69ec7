/*
 * Holds a realm's shared player state and works out game rules from it. The state covers resource
 * amounts with per-type limits, the sets of constructed castles, markets and cattle farms,
 * assigned masters, unit healing timers and timed cell actions. Subclasses supply all
 * configuration through the abstract members, and the query methods combine it with the grid and
 * the military setup to answer affordability, upgrade, exchange, healing and battle questions.
 * Cell actions live in two maps, chosen by CellAction.IsPassive: one holds a single action per
 * cell with a chain of child actions, the other a list per cell. Text readers rebuild that state
 * from whitespace-separated words, and the client serializers compare the live actions with
 * snapshots of what was last sent, so only changed or finished cells go out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace KingdomsRealm
{
    /// <summary>
    /// Subclasses must supply the settings behind every abstract member; the constructor links the
    /// given grid back to the new instance before any subclass constructor body runs.
    /// </summary>
    public abstract class RealmState
    {
        /// <summary>
        /// Outpost mode replaces the common-resource cap with the outpost setting and also caps
        /// crafting material; see GetResourceLimit and CommonResourceLimit.
        /// </summary>
        public abstract RealmModeType RealmMode
        {
            get;
        }
        public abstract int CompletedBattleQuestsCount
        {
            get;
        }
        public abstract float GameTime
        {
            get;
        }
        /// <summary>
        /// The counting properties here scan this grid cell by cell, and it turns saved coordinates
        /// back into cells.
        /// </summary>
        public abstract HexGrid HexGrid
        {
            get;
        }
        /// <summary>
        /// Source of the honor thresholds, gold costs, master details, advisor percentages and
        /// reward tables used throughout.
        /// </summary>
        public abstract BattleSystemSetup BattleSystemSettings
        {
            get;
        }
        public abstract SharedHuntingPrey HuntingPrey
        {
            get;
        }
        public abstract int MinCitySpacing
        {
            get;
        }
        /// <summary>
        /// Used as the build limit for markets in GetCellTypeLimit.
        /// </summary>
        public abstract int MaxCityMarkets
        {
            get;
        }
        public const int StarterPackSilverAmount = 350;
        public const AdvisorDurationType StarterPackAdvisorDuration = AdvisorDurationType.Week2;

        public abstract BattleSystemSetup.QuestSetup[] BattleQuestsSetup { get; }
        /// <summary>
        /// Each table in this setup is indexed by (int)SeasonType and holds percentages, which the
        /// seasonal methods divide by 100.
        /// </summary>
        public abstract BattleSystemSetup.SeasonModifiersSetup SeasonModifiersSetup { get; }

        public abstract SystemManagerSetup GetSystemManagerSetup(SystemManagerType managerType);
        public abstract StructureSetup GetStructureSetup(GridCellType cellType);
        public abstract MobileSetup GetMobileSetup(MobileType mobileType);
        public abstract int MaxCityRange(int tier);
        public abstract int MaxCitySize(int tier);
        public abstract int MaxCityWalls(int tier);
        public abstract int MaxCityWorkers(int tier);
        public abstract BattleSystemSetup.MissionSetup GetMissionSetup(string missionName);
        public abstract bool CellHasCollectablePickups(GridCell cell);
        public abstract ResourceType CollectablePickupsType(GridCell cell);
        public abstract bool IsWaterSource(GridCell cell);
        public abstract bool IsTemporaryWaterSource(GridCell cell);
        public abstract int GetSpeedupCost(int remainingSeconds);
        public abstract ConstructionCost GetConstructionCost(GridCellType cellType);
        public abstract ConstructionCost GetConstructionCost(MobileType cellType);
        public abstract ConstructionCost GetUpgradeCost(GridCellType cellType, int tier);
        public abstract float GetDemolishTimeFactor(bool ruined);
        /// <summary>
        /// Returns a percentage, not a fraction; the vendor methods divide it by 100, while
        /// MarketExchangeFullSkilledWorkersBonusPercent sums the raw percentages.
        /// </summary>
        public abstract int FullSkilledWorkersBonusPercent(GridCellType cellType);
        public abstract int GetGoldCost(GoldCostType costType);
        public abstract BattleSystemSetup.MasterDetails MasterTypeDetails(MasterType type);
        public abstract bool CellHasHuntingPrey(GridCell cell);

        /// <summary>
        /// Percentage tables indexed by active market count. The non-gold table is read with an
        /// index bounded by the gold table's length, so it needs at least as many entries.
        /// </summary>
        protected abstract int[] MarketCountExchangeRates { get; }
        protected abstract int[] MarketCountGoldExchangeRates { get; }

        /// <summary>
        /// Holds one top-level action per cell, which counts as the active one; further actions
        /// hang off it through ChildAction, and the ActiveOrInactive lookups report them as
        /// inactive.
        /// </summary>
        protected readonly Dictionary<GridCell, CellAction> m_exclusiveCellActions;
        /// <summary>
        /// Passive action types are stored here as a list per cell. A cell may keep an empty list,
        /// which the client serializer reports as finished without removing the entry.
        /// </summary>
        protected readonly Dictionary<GridCell, List<CellAction>> m_nonExclusiveCellActions;
        /// <summary>
        /// Snapshots of what was last sent to the client for each cell. They are rewritten only
        /// when a change is sent, so each comparison is against the last sent state rather than
        /// against the previous call.
        /// </summary>
        protected readonly Dictionary<GridCell, CellActionSerializationHistory> m_lastExclusiveCellActions;
        protected readonly Dictionary<GridCell, NonExclusiveCellActionSerializationHistory> m_lastNonExclusiveCellActions;

        /// <summary>
        /// Keyed by master type; the details of an assigned master carry the coordinates of the
        /// cell it sits on, which MastersAssignedCell reads.
        /// </summary>
        public readonly Dictionary<MasterType, AssignableMasterDetails> AssignableMasters;
        public readonly Dictionary<MasterType, AssignedMasterDetails> AssignedMasters;
        public readonly HashSet<MasterType> LastCompletedMasters;

        /// <summary>
        /// Keyed by unit ID. An entry is what makes a unit count as wounded; nothing here checks
        /// the timer value itself.
        /// </summary>
        public readonly Dictionary<int, EventTimer> UnitsHealingTimers;

        /// <summary>
        /// HasActiveAdvisor tests this timer for null. An active advisor raises demolish refunds
        /// and lowers enemy tower tributes.
        /// </summary>
        protected EventTimer m_advisorTimer;
        /// <summary>
        /// Together with m_activeMarkets this feeds AvailableCattleCount: each active market allows
        /// one head of cattle, minus those already bought or being bought.
        /// </summary>
        protected int m_cattleBought;
        protected int m_activeMarkets;
        protected AvatarSettings m_avatarSettings;
        protected GatedContent m_gatedContent;
        protected BattleStatsTracker m_battleStatsTracker;
        protected EventTimer m_seasonTimer;

        /// <summary>
        /// Raw honor points; GetLordLevelFromHonor derives the lord level from them. The LordLevel
        /// setter rewrites both this and m_lastLordHonorLevel.
        /// </summary>
        protected int m_lordHonor;
        protected int m_lastLordHonorLevel;

        protected SharedRealmTutorial m_tutorial;
        protected RegionGrid m_regionGrid;
        protected CraftingManager m_craftingManager;
        protected VikingOutpostDetails m_vikingOutpostDetails;
        protected HeroesCategoriesDetails m_heroesCategoriesDetails;
        protected FriendsDetails m_friendsDetails;

        /// <summary>
        /// Indexed by (int)ResourceType, with one slot for each type below ResourceType.Count.
        /// </summary>
        protected readonly int[] m_playerResources;

        /// <summary>
        /// The DeserializeConstructed methods rebuild these sets from saved coordinates and clear
        /// each set first.
        /// </summary>
        protected readonly HashSet<GridCell> m_constructedCastles;
        protected readonly HashSet<GridCell> m_constructedMarkets;
        protected readonly HashSet<GridCell> m_constructedCattleFarms;

        /// <summary>
        /// For each castle, the castles connected to it. A list may contain the castle itself,
        /// which TownsTavernConnectionCount skips.
        /// </summary>
        protected readonly Dictionary<GridCell, List<GridCell>> m_castleConnectionLists;
        protected readonly HashSet<GridCell> m_fishingHuts;

        /// <summary>
        /// Only AddPlayerResource adds to this set, when an addition reaches a resource's limit;
        /// nothing in this class removes entries.
        /// </summary>
        protected readonly HashSet<ResourceType> m_cappedResources;

        public const int Region1RenownDuelRank = 18;
        public const string Region4RenownQuestName = "QT50";
        public const int Region5RenownMasterCount = 7;
        public const int Region6RenownDuelRank = 12;

        //--- Exchange constants

        public const int CommonResourceMultiplier = 10;
        /// <summary>
        /// Also the weight given to a skilled worker's remaining lifetime when
        /// GetBestCraftingBlacksmith ranks blacksmiths.
        /// </summary>
        public const int WorkerToSkilledWorkerExchangeRate = 10;
        public const ResourceType RaiderInvaderTributeResource = ResourceType.Food;

        //--- Mastery constants

        private const int MaxTavernConnections = 5;

        /// <summary>
        /// Cap for silver, stone, wood and food outside outpost mode.
        /// </summary>
        private const int NormalRealmCommonResourceLimit = 100000;

        /// <summary>
        /// All collections are created here and, being readonly, are never replaced, so subclasses
        /// clear and refill them instead. The grid must not be null, because the last step sets its
        /// RealmState to this instance.
        /// </summary>
        protected RealmState(HexGrid hexGrid)
        {
            AssignableMasters = new Dictionary<MasterType, AssignableMasterDetails>();
            AssignedMasters = new Dictionary<MasterType, AssignedMasterDetails>();
            LastCompletedMasters = new HashSet<MasterType>();
            UnitsHealingTimers = new Dictionary<int, EventTimer>();
            m_playerResources = new int[(int)ResourceType.Count];
            m_constructedCastles = new HashSet<GridCell>();
            m_constructedMarkets = new HashSet<GridCell>();
            m_constructedCattleFarms = new HashSet<GridCell>();
            m_castleConnectionLists = new Dictionary<GridCell, List<GridCell>>();
            m_fishingHuts = new HashSet<GridCell>();
            m_cappedResources = new HashSet<ResourceType>();
            m_exclusiveCellActions = new Dictionary<GridCell, CellAction>();
            m_nonExclusiveCellActions = new Dictionary<GridCell, List<CellAction>>();
            m_lastExclusiveCellActions = new Dictionary<GridCell, CellActionSerializationHistory>();
            m_lastNonExclusiveCellActions = new Dictionary<GridCell, NonExclusiveCellActionSerializationHistory>();
            hexGrid.RealmState = this;
        }

        //--- Cell action virtuals

        public virtual void OnCellActionStarted(CellAction cellAction) { }
        /// <summary>
        /// The base hooks do nothing, and OnCellActionComplete returns true, so a subclass that
        /// does not override them accepts every completion.
        /// </summary>
        public virtual void OnCellActionCancelled(CellAction cellAction, bool cancellingAll) { }
        public virtual bool OnCellActionComplete(CellAction cellAction, bool forced) { return true; }
        public virtual void PauseCellActions(GridCell cell, CellActionType actionType) { }
        public virtual void UnpauseCellActions(GridCell cell, CellActionType actionType) { }

        //--- Cell action retrievers

        public CellAction GetCellAction(GridCell cell, CellActionType actionType)
        {
            // Passive types are looked up in the per-cell lists and others in the exclusive map.
            // The exclusive lookup only matches the top-level action, not its children.
            if (CellAction.IsPassive(actionType))
            {
                return GetNonExclusiveCellAction(cell, actionType);
            }
            else
            {
                return GetExclusiveCellAction(cell, actionType);
            }
        }
        /// <summary>
        /// Passive actions have no inactive state, so isActive is true on this branch even when
        /// nothing is found and null is returned.
        /// </summary>
        public CellAction GetCellActionActiveOrInactive(GridCell cell, CellActionType actionType, out bool isActive)
        {
            if (CellAction.IsPassive(actionType))
            {
                isActive = true;
                return GetNonExclusiveCellAction(cell, actionType);
            }
            else
            {
                return GetExclusiveCellActionActiveOrInactive(cell, actionType, out isActive);
            }
        }

        /// <summary>
        /// CellActionType.None works as a wildcard and returns whatever action occupies the cell. A
        /// specific type must match the top-level action, since child actions are not searched.
        /// </summary>
        public CellAction GetExclusiveCellAction(GridCell cell, CellActionType actionType = CellActionType.None)
        {
            if (m_exclusiveCellActions.ContainsKey(cell))
            {
                return actionType == CellActionType.None || m_exclusiveCellActions[cell].CellActionType == actionType
                    ? m_exclusiveCellActions[cell]
                    : null;
            }
            return null;
        }

        /// <summary>
        /// isActive starts true at the top of the chain and turns false at the first step down, so
        /// only a match on the top-level action reports active. For a cell holding A with child B,
        /// asking for B returns B with isActive false; if nothing matches, the result is null and
        /// isActive is false.
        /// </summary>
        public CellAction GetExclusiveCellActionActiveOrInactive(GridCell cell, CellActionType actionType, out bool isActive)
        {
            isActive = false;
            if (m_exclusiveCellActions.ContainsKey(cell))
            {
                isActive = true;
                CellAction action = m_exclusiveCellActions[cell];
                while (action != null)
                {
                    if (action.CellActionType == actionType)
                    {
                        return action;
                    }
                    action = action.ChildAction;
                    isActive = false;
                }
            }
            return null;
        }

        /// <summary>
        /// The loop keeps going after a match, so when a list holds several actions of the same
        /// type, the last one wins.
        /// </summary>
        public CellAction GetNonExclusiveCellAction(GridCell cell, CellActionType actionType)
        {
            if (m_nonExclusiveCellActions.ContainsKey(cell))
            {
                CellAction action = null;
                foreach (var listAction in m_nonExclusiveCellActions[cell])
                {
                    if (listAction.CellActionType == actionType)
                    {
                        action = listAction;
                    }
                }
                return action;
            }
            return null;
        }

        /// <summary>
        /// Passive types return the timer of the last matching list entry; other types walk the
        /// child chain and return the first match. The result is null when the cell has no action
        /// of that type.
        /// </summary>
        public EventTimer GetCellActionTimer(GridCell cell, CellActionType actionType)
        {
            if (CellAction.IsPassive(actionType))
            {
                List<CellAction> actions = m_nonExclusiveCellActions.ContainsKey(cell) ? m_nonExclusiveCellActions[cell] : null;
                if (actions != null)
                {
                    CellAction action = null;
                    foreach (var listAction in actions)
                    {
                        if (listAction.CellActionType == actionType)
                        {
                            action = listAction;
                        }
                    }
                    return action != null ? action.EventTimer : null;
                }
            }
            else
            {
                for (CellAction action = m_exclusiveCellActions.ContainsKey(cell) ? m_exclusiveCellActions[cell] : null; action != null; action = action.ChildAction)
                {
                    if (action.CellActionType == actionType)
                    {
                        return action.EventTimer;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a new list every time, empty when the cell has no entry; None returns every
        /// passive action on the cell.
        /// </summary>
        public List<CellAction> GetNonExclusiveCellActions(GridCell cell, CellActionType actionType = CellActionType.None)
        {
            List<CellAction> actions = new List<CellAction>();

            if (m_nonExclusiveCellActions.ContainsKey(cell))
            {
                List<CellAction> listActions = m_nonExclusiveCellActions[cell];
                foreach (var action in listActions)
                {
                    if (actionType == CellActionType.None || action.CellActionType == actionType)
                    {
                        actions.Add(action);
                    }
                }
            }

            return actions;
        }

        /// <summary>
        /// A null cell means a search across every cell, with the map chosen by passivity; for
        /// exclusive actions only top-level entries are seen. For a given cell, the top-level
        /// exclusive action is checked first whatever the type, then the cell's passive list. The
        /// result is a new list each time.
        /// </summary>
        public List<CellAction> GetCellActions(GridCell cell, CellActionType actionType)
        {
            if (cell == null)
            {
                List<CellAction> actions = new List<CellAction>();
                if (CellAction.IsPassive(actionType))
                {
                    foreach (var listActions in m_nonExclusiveCellActions.Values)
                    {
                        foreach (var action in listActions)
                        {
                            if (action.CellActionType == actionType)
                            {
                                actions.Add(action);
                            }
                        }
                    }
                }
                else
                {
                    foreach (var action in m_exclusiveCellActions.Values)
                    {
                        if (action.CellActionType == actionType)
                        {
                            actions.Add(action);
                        }
                    }
                }
                return actions;
            }
            else
            {
                if (m_exclusiveCellActions.ContainsKey(cell) && m_exclusiveCellActions[cell].CellActionType == actionType)
                {
                    List<CellAction> actions = new List<CellAction>();
                    actions.Add(m_exclusiveCellActions[cell]);
                    return actions;
                }
                else
                {
                    return GetNonExclusiveCellActions(cell, actionType);
                }
            }
        }

        /// <summary>
        /// The cell-type filter looks at the action's TargetCell, not at the map key.
        /// </summary>
        public List<CellAction> GetExclusiveCellActionsOfType(CellActionType actionType, GridCellType cellType = GridCellType.None)
        {
            List<CellAction> actions = new List<CellAction>();
            foreach (var pair in m_exclusiveCellActions)
            {
                if (pair.Value.CellActionType == actionType)
                {
                    if (cellType == GridCellType.None || pair.Value.TargetCell.CellType == cellType)
                    {
                        actions.Add(pair.Value);
                    }
                }
            }
            return actions;
        }

        public bool IsCellInvolvedInAction(GridCell cell, CellActionType actionType)
        {
            return GetCellActionsInvolving(cell, actionType).Count > 0;
        }

        /// <summary>
        /// An action can involve cells other than the one it is stored under, so every stored
        /// action is asked through InvolvesCell. None searches both maps; a passive type searches
        /// only the lists, and any other type only the top-level exclusive actions, ignoring child
        /// chains.
        /// </summary>
        public List<CellAction> GetCellActionsInvolving(GridCell cell, CellActionType actionType = CellActionType.None)
        {
            List<CellAction> actions = new List<CellAction>();
            bool actionPassive = actionType != CellActionType.None && CellAction.IsPassive(actionType);
            if (actionType == CellActionType.None || !actionPassive)
            {
                foreach (var pair in m_exclusiveCellActions)
                {
                    if (actionType == CellActionType.None || pair.Value.CellActionType == actionType)
                    {
                        if (pair.Value.InvolvesCell(cell))
                        {
                            actions.Add(pair.Value);
                        }
                    }
                }
            }
            if (actionType == CellActionType.None || actionPassive)
            {
                foreach (var pair in m_nonExclusiveCellActions)
                {
                    foreach (var action in pair.Value)
                    {
                        if (actionType == CellActionType.None || action.CellActionType == actionType)
                        {
                            if (action.InvolvesCell(cell))
                            {
                                actions.Add(action);
                            }
                        }
                    }
                }
            }
            return actions;
        }

        /// <summary>
        /// With a null cell, every action of the type is counted. With a cell, passive counting
        /// looks only in that cell's own list and still requires InvolvesCell. Exclusive counting
        /// scans every cell's top-level action, so it includes actions stored under other cells
        /// that involve this one.
        /// </summary>
        public int CellActionCount(GridCell cell, CellActionType actionType)
        {
            int count = 0;
            if (CellAction.IsPassive(actionType))
            {
                if (cell == null)
                {
                    foreach (var pair in m_nonExclusiveCellActions)
                    {
                        foreach (var action in pair.Value)
                        {
                            if (action.CellActionType == actionType)
                            {
                                ++count;
                            }
                        }
                    }
                }
                else
                {
                    if (m_nonExclusiveCellActions.ContainsKey(cell))
                    {
                        foreach (var action in m_nonExclusiveCellActions[cell])
                        {
                            if (action.CellActionType == actionType && action.InvolvesCell(cell))
                            {
                                ++count;
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (var pair in m_exclusiveCellActions)
                {
                    if (pair.Value.CellActionType == actionType)
                    {
                        if (cell == null || pair.Value.InvolvesCell(cell))
                        {
                            ++count;
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Works like CellHasActiveAction, but for exclusive types it also matches actions further
        /// down the child chain.
        /// </summary>
        public bool CellHasActionActiveOrInactive(GridCell cell, CellActionType actionType = CellActionType.None)
        {
            return actionType == CellActionType.None
                ? CellHasNonExclusiveAction(cell) || CellHasExclusiveActionActiveOrInactive(cell)
                : CellAction.IsPassive(actionType)
                    ? CellHasNonExclusiveAction(cell, actionType)
                    : CellHasExclusiveActionActiveOrInactive(cell, actionType);
        }
        public bool CellHasActiveAction(GridCell cell, CellActionType actionType = CellActionType.None)
        {
            return actionType == CellActionType.None
                ? CellHasNonExclusiveAction(cell) || CellHasExclusiveActiveAction(cell)
                : CellAction.IsPassive(actionType)
                    ? CellHasNonExclusiveAction(cell, actionType)
                    : CellHasExclusiveActiveAction(cell, actionType);
        }
        /// <summary>
        /// Only the top-level action is compared, so a matching child action gives false here.
        /// </summary>
        public bool CellHasExclusiveActiveAction(GridCell cell, CellActionType actionType = CellActionType.None)
        {
            if (m_exclusiveCellActions.ContainsKey(cell))
            {
                return actionType == CellActionType.None || m_exclusiveCellActions[cell].CellActionType == actionType;
            }
            return false;
        }

        public bool CellHasExclusiveActionActiveOrInactive(GridCell cell, CellActionType actionType = CellActionType.None)
        {
            if (m_exclusiveCellActions.ContainsKey(cell))
            {
                if (actionType == CellActionType.None)
                {
                    return true;
                }
                else
                {
                    for (CellAction action = m_exclusiveCellActions[cell]; action != null; action = action.ChildAction)
                    {
                        if (action.CellActionType == actionType)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// For None the key alone is enough, so a cell with an empty list still counts as having an
        /// action.
        /// </summary>
        bool CellHasNonExclusiveAction(GridCell cell, CellActionType actionType = CellActionType.None)
        {
            if (m_nonExclusiveCellActions.ContainsKey(cell))
            {
                if (actionType == CellActionType.None)
                {
                    return true;
                }
                else
                {
                    foreach (var action in m_nonExclusiveCellActions[cell])
                    {
                        if (action.CellActionType == actionType)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reports only the top-level exclusive action; a cell without one yields 0 progress, 0
        /// time remaining and type None.
        /// </summary>
        public float CellActionProgress(GridCell cell, out CellActionType cellActionType, out float timeRemaining)
        {
            if (m_exclusiveCellActions.ContainsKey(cell))
            {
                CellAction action = m_exclusiveCellActions[cell];
                if (action != null)
                {
                    timeRemaining = action.TimeRemaining;
                    cellActionType = action.CellActionType;
                    return action.Progress;
                }
            }
            timeRemaining = 0;
            cellActionType = CellActionType.None;
            return 0f;
        }

        //--- Resource generation
        public int GetResourceLimit(ResourceType resource)
        {
            // Example: in a normal realm wood gets 100000 and gold gets int.MaxValue; in outpost
            // mode crafting material joins the common resources under the outpost cap.
            int limit = IsCommonResource(resource) ? CommonResourceLimit : int.MaxValue;
            if (RealmMode == RealmModeType.Outpost && resource == ResourceType.CraftingMaterial)
            {
                limit = CommonResourceLimit;
            }
            return limit;
        }

        /// <summary>
        /// Non-positive amounts are ignored, so this method only adds. The stored sum is clamped
        /// between 0 and the limit, and reaching the limit exactly also counts as capped. Example:
        /// wood at 99990 with a 100000 limit plus 20 stores 100000 and adds wood to
        /// m_cappedResources.
        /// </summary>
        public virtual void AddPlayerResource(ResourceType resourceType, int value)
        {
            if (value <= 0)
            {
                return;
            }

            int currentAmount = m_playerResources[(int)resourceType];
            int limit = GetResourceLimit(resourceType);
            bool cap = currentAmount + value >= limit;
            m_playerResources[(int)resourceType] = Math.Min(limit, Math.Max(0, currentAmount + value));
            if ((value > 0) && cap)
            {
                m_cappedResources.Add(resourceType);
            }
        }

        //--- Fundamental properties

        public CraftingManager CraftingManager { get { return m_craftingManager; } }

        public bool WaterSourcesBlocked { get; protected set; }

        public RegionGrid RegionGrid { get { return m_regionGrid; } }

        public MasterObjectiveDetails ActiveMasterObjective { get; protected set; }
        public GridCell PledgingChurchCell { get; protected set; }
        public GridCell PreviousDecadePledgingCell { get; set; }
        public int PledgeCount { get; protected set; }
        public int MostPledgesMadeEver { get; protected set; }

        public HashSet<GridCell> FishingHuts { get { return m_fishingHuts; } }

        public virtual bool UnlockContent { get { return false; } }

        public PVPRank PVPRank { get; protected set; }

        public int LordHonor { get { return m_lordHonor; } }
        public bool HasActiveAdvisor { get { return m_advisorTimer != null; } }
        public SharedRealmTutorial Tutorial { get { return m_tutorial; } }
        /// <summary>
        /// False when there is no tutorial object at all.
        /// </summary>
        public bool TutorialActive { get { return m_tutorial != null && m_tutorial.Enabled; } }
        public GatedContent GatedContent { get { return m_gatedContent; } }
        public BattleStatsTracker BattleStatsTracker { get { return m_battleStatsTracker; } }
        public AvatarSettings AvatarSettings { get { return m_avatarSettings; } }
        public SeasonType Season { get; set; }
        public MilitaryConfig MilitaryConfig { get; protected set; }
        /// <summary>
        /// Recomputed on every read from the current gated content.
        /// </summary>
        public IntVector2[] LockedArmySlots
        {
            get { return MilitaryConfig.GetLockedArmySlots(GatedContent); }
        }
        public bool BattleInProgress { get; set; }

        public HashSet<GridCell> CattleFarmCells { get { return m_constructedCattleFarms; } }
        public HashSet<GridCell> CastleCells { get { return m_constructedCastles; } }
        public HashSet<GridCell> MarketCells { get { return m_constructedMarkets; } }

        /// <summary>
        /// Reading converts the stored honor to a level; writing goes the other way by storing the
        /// honor threshold of the requested level.
        /// </summary>
        public int LordLevel
        {
            get { return GetLordLevelFromHonor(m_lordHonor); }
            set
            {
                // Level n maps to entry n-1 of HonorLevelRewards, clamped to the table length, and
                // zero or negative levels store 0 honor. Example: setting 3 stores
                // HonorLevelRewards[2].RequiredHonor, which reads back as level 3 when the next
                // threshold is higher.
                int index = Math.Min(BattleSystemSettings.HonorLevelRewards.Length, value) - 1;
                m_lordHonor = index >= 0 ? BattleSystemSettings.HonorLevelRewards[index].RequiredHonor : 0;
                // The last recorded level is set to the level that the new honor actually reads
                // as.
                m_lastLordHonorLevel = LordLevel;
            }
        }

        public int ArmyRank { get { return MilitaryConfig.GetArmyRank(BattleSystemSettings); } }

        public int ActiveMarketCount { get { return m_activeMarkets; } }

        //--- calculated state information

        public int AvailableCattleCount
        {
            get
            {
                // Example: 3 active markets, 1 head already bought and 1 BuyingCattle action
                // running leave 1 available; the result never drops below 0. This uses the
                // m_activeMarkets field, not the ActiveMarkets list.
                int cattleInTransit = m_cattleBought + GetExclusiveCellActionsOfType(CellActionType.BuyingCattle).Count;
                return Math.Max(0, m_activeMarkets - cattleInTransit);
            }
        }

        public GridCell ActiveCraftingCell { get { return m_craftingManager != null ? m_craftingManager.ActiveCraftingCell : null; } }

        public bool IsMasterOnCooldown(MasterType masterType)
        {
            return AssignableMasters.ContainsKey(masterType) && AssignableMasters[masterType].OnCooldown;
        }

        /// <summary>
        /// Floored at 1, so a zero or negative configured gold cost still yields a rate of 1.
        /// </summary>
        public int GoldToCommonResourceExchangeRate
        {
            get { return Math.Max(1, BattleSystemSettings.GoldCosts[(int)GoldCostType.GoldconvertiontoSC]); }
        }
        public int EnemyTowerCount
        {
            get
            {
                List<GridCell> towers = HexGrid.GetAllCellsOfType(GridCellType.EnemyTower);
                towers.AddRange(HexGrid.GetAllCellsOfType(GridCellType.EnemyTowerBase));
                return towers.Count;
            }
        }
        /// <summary>
        /// Sums walls over every grid cell for which IsCastle holds, not just the cells in
        /// m_constructedCastles.
        /// </summary>
        public int TotalTownWallCount
        {
            get
            {
                int wallCount = 0;
                foreach (var gridCell in HexGrid.Cells)
                {
                    if (gridCell.IsCastle)
                    {
                        wallCount += gridCell.TotalTownWallsCount;
                    }
                }
                return wallCount;
            }
        }

        /// <summary>
        /// Counts every non-ruined market on the grid, staffed or not. ActiveMarkets instead starts
        /// from m_constructedMarkets and also needs an active, fully staffed structure.
        /// </summary>
        public int MarketCount
        {
            get
            {
                int marketCount = 0;
                foreach (var gridCell in HexGrid.Cells)
                {
                    if (gridCell.IsMarket && !gridCell.IsRuined)
                    {
                        marketCount++;
                    }
                }
                return marketCount;
            }
        }

        public List<GridCell> ActiveMarkets
        {
            get
            {
                List<GridCell> markets = new List<GridCell>();
                foreach (var gridCell in m_constructedMarkets)
                {
                    if (gridCell.IsMarket && gridCell.Structure.Active && !gridCell.IsRuined && gridCell.IsFullyStaffed)
                    {
                        markets.Add(gridCell);
                    }
                }
                return markets;
            }
        }

        public bool ArmyCanGoToBattle
        {
            get { return GetArmyCannotGotoBattleProblem() == LocalizedStringID.None; }
        }

        /// <summary>
        /// Adds one entry per assigned master whose effect is global, so two masters with the same
        /// effect give a duplicate entry. IsMasterEffectGlobal throws for effect types it does not
        /// list.
        /// </summary>
        public List<MasterEffectType> ActiveGlobalMasterEffects
        {
            get
            {
                List<MasterEffectType> result = new List<MasterEffectType>();
                foreach (var pair in AssignedMasters)
                {
                    MasterType masterType = pair.Key;
                    BattleSystemSetup.MasterDetails details = BattleSystemSettings.GetMasterDetailsByType(masterType);
                    if (IsMasterEffectGlobal(details.EffectType))
                    {
                        result.Add(details.EffectType);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Only unlocked, non-base town cells are checked. One counts when
        /// NeighboursBonus.Calculate returns a non-zero value and reports at least one neighbour
        /// bonus.
        /// </summary>
        public int TownBuildingsWithNeighbourBonusesCount
        {
            get
            {
                int townBuildings = 0;
                foreach (var gridCell in HexGrid.Cells)
                {
                    if (gridCell.IsUnlocked && gridCell.IsNonBaseTown)
                    {
                        int neighbourBonuses;
                        var pos = NeighboursBonus.Calculate(gridCell, out neighbourBonuses);
                        if (pos != 0 && neighbourBonuses > 0)
                        {
                            ++townBuildings;
                        }
                    }
                }
                return townBuildings;
            }
        }

        ////---- Honor system

        public bool HasRequiredRenownToOpenNextRegion
        {
            get
            {
                // GatedContentType.Count stands for "no further region" and makes this false.
                GatedContentType requiredContentType = RequiredRenownToOpenNextRegion;
                return requiredContentType != GatedContentType.Count && m_gatedContent.IsUnlocked(requiredContentType);
            }
        }

        /// <summary>
        /// One open region needs Region2Renown, two need Region3Renown, and so on up to five; any
        /// other count, including 0 and 6 or more, returns Count.
        /// </summary>
        public GatedContentType RequiredRenownToOpenNextRegion
        {
            get
            {
                switch (RegionGrid.OpenCount)
                {
                    case 1:
                        return GatedContentType.Region2Renown;
                    case 2:
                        return GatedContentType.Region3Renown;
                    case 3:
                        return GatedContentType.Region4Renown;
                    case 4:
                        return GatedContentType.Region5Renown;
                    case 5:
                        return GatedContentType.Region6Renown;
                }
                return GatedContentType.Count;
            }
        }

        /// <summary>
        /// The refund is half of the base cost plus one upgrade cost per tier below the current
        /// one. An IncreasedBuildingRank master lowers the counted tier by one, not below 0.
        /// Example: base 100 wood and a tier 2 building with upgrades of 50 each total 200; with no
        /// advisor the refund is 100, and a 20% economic advisor makes it 200 × 0.7 = 140. A cell
        /// type without a construction cost refunds an empty cost.
        /// </summary>
        public ConstructionCost GetDemolishRefund(GridCell cell)
        {
            float advisorBonusModifier = HasActiveAdvisor ? BattleSystemSettings.AdvisorEffectPercentages[(int)AdvisorEffectType.Economic] / 100f : 0f;
            ConstructionCost cost = GetConstructionCost(cell.CellType);
            if (cost != null)
            {
                int tier = cell.Tier;
                if (cell.AssignedMasterEffectType == MasterEffectType.IncreasedBuildingRank)
                {
                    tier = Math.Max(0, tier - 1);
                }
                for (int i = 0; i < tier; i++)
                {
                    ConstructionCost upgradeCost = GetUpgradeCost(cell.CellType, i);
                    if (upgradeCost != null)
                    {
                        cost += upgradeCost;
                    }
                }
            }
            return cost != null ? cost * (0.5f + advisorBonusModifier) : new ConstructionCost();
        }

        /// <summary>
        /// Only military units have restrictions; every other item type is always craftable.
        /// </summary>
        public bool CanCraftItem(CraftingItemType itemType, UnitType unitType = UnitType.None)
        {
            if (itemType == CraftingItemType.MilitaryUnit)
            {
                return IsCraftableMilitaryUnit(unitType) && !MilitaryUnitLimitReached(unitType);
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Candidates are finished, active, fully staffed blacksmiths in the towns of constructed
        /// castles. If any candidate has a military worker, the others are dropped.
        /// </summary>
        public GridCell GetBestCraftingBlacksmith()
        {
            List<GridCell> candidates = new List<GridCell>();
            foreach (GridCell castle in m_constructedCastles)
            {
                List<GridCell> blacksmiths = castle.FindCastlesTownBuildingCells(true);
                foreach (GridCell blacksmith in blacksmiths)
                {
                    if (blacksmith.IsBlacksmith && !blacksmith.IsBeingConstructed && blacksmith.Active && blacksmith.IsFullyStaffed)
                    {
                        candidates.Add(blacksmith);
                    }
                }
            }

            bool anyBlacksmithWithMilitaryWorker = false;
            foreach (var cell in candidates)
            {
                if (cell.MilitaryWorkerCount > 0)
                {
                    anyBlacksmithWithMilitaryWorker = true;
                    break;
                }
            }
            if (anyBlacksmithWithMilitaryWorker)
            {
                //remove any without military workers
                GridCell[] cellArray = candidates.ToArray();
                foreach (var cell in cellArray)
                {
                    if (cell.MilitaryWorkerCount == 0)
                    {
                        candidates.Remove(cell);
                    }
                }
            }

            float lifetimeFactor;
            GridCell bestBlacksmith = null;
            float largestLifetime = float.MinValue;
            foreach (GridCell blacksmith in candidates)
            {
                List<CellAction> actions = GetCellActions(blacksmith, CellActionType.WorkerLifetime);
                actions.AddRange(GetCellActions(blacksmith, CellActionType.SkilledWorkerLifetime));
                // Each military worker counts as 1,000,000 seconds, so one more military worker
                // outweighs up to 1,000,000 seconds of remaining worker time.
                float totalLifetime = blacksmith.MilitaryWorkerCount * (1000f * 1000f);
                foreach (CellAction action in actions)
                {
                    // Example: among blacksmiths without military workers, one with a worker 500
                    // seconds from expiry and a skilled worker 100 seconds from expiry scores 500
                    // + 100 × 10 = 1500 and beats one with a single worker at 1200. Ties keep the
                    // earlier candidate, and no candidates gives null.
                    lifetimeFactor = action.CellActionType == CellActionType.SkilledWorkerLifetime ? RealmState.WorkerToSkilledWorkerExchangeRate : 1;
                    totalLifetime += action.TimeRemaining * lifetimeFactor;
                }
                if (totalLifetime > largestLifetime)
                {
                    largestLifetime = totalLifetime;
                    bestBlacksmith = blacksmith;
                }
            }
            return bestBlacksmith;
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure is returned; LocalizedStringID.None
        /// means the duel can be requested. The friend's lord level is derived from their honor
        /// using this realm's thresholds.
        /// </summary>
        public LocalizedStringID GetFriendlyDuelRequestProblem(FriendDetails friend = null)
        {
            if (!GatedContent.IsUnlocked(GatedContentType.Dueling))
            {
                return LocalizedStringID.Unlock_Requirement_Honour;
            }
            if (friend == null)
            {
                return LocalizedStringID.Friends_Message_SelectFriend;
            }
            int requiredLordLevel;
            GatedContent.UnlockRequirementsInfo(GatedContentType.Dueling, out requiredLordLevel);
            if (GetLordLevelFromHonor(friend.Honour) < requiredLordLevel)
            {
                return LocalizedStringID.FriendlyDuel_Message_LockedDuels;
            }
            if (friend.Status == FriendStatus.InBattle)
            {
                return LocalizedStringID.FriendlyDuel_Message_InBattle;
            }
            if (friend.Status == FriendStatus.InOutpost)
            {
                return LocalizedStringID.FriendlyDuel_Message_InOutpost;
            }
            if (friend.Status == FriendStatus.RequestSource)
            {
                return LocalizedStringID.FriendlyDuel_Message_RequestTarget;
            }
            if (friend.Status == FriendStatus.RequestTarget)
            {
                return LocalizedStringID.FriendlyDuel_Message_RequestSource;
            }
            // Any status other than InRealm that was not caught above is reported as offline.
            if (friend.Status != FriendStatus.InRealm)
            {
                return LocalizedStringID.FriendlyDuel_Message_Offline;
            }
            if (!ArmyCanGoToBattle)
            {
                return GetArmyCannotGotoBattleProblem();
            }
            return LocalizedStringID.None;
        }

        /// <summary>
        /// Walks the honor levels from the lowest, skipping levels with no content rewards. It
        /// returns the 1-based level of the first one whose rewards include a master able to occupy
        /// the structure type, with that master in the out parameter. When no level qualifies, it
        /// returns 0 and MasterType.None.
        /// </summary>
        public int HonorLevelForStructuresFirstMaster(GridCellType structureType, out MasterType firstMasterType)
        {
            firstMasterType = MasterType.None;
            var honorLevels = BattleSystemSettings.HonorLevelRewards;
            for (int i = 0; i < honorLevels.Length; ++i)
            {
                if (honorLevels[i].ContentRewards == null)
                {
                    continue;
                }
                foreach (GatedContentType contentType in honorLevels[i].ContentRewards)
                {
                    MasterType rewardMaster = KingdomsRealm.GatedContent.ContentToMasterType(contentType);
                    if (rewardMaster != MasterType.None)
                    {
                        BattleSystemSetup.MasterDetails rewardDetails = BattleSystemSettings.GetMasterDetailsByType(rewardMaster);
                        if (rewardDetails.CanOccupyBuilding(structureType))
                        {
                            firstMasterType = rewardMaster;
                            return i + 1;
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Null and non-path cells give 0.
        /// </summary>
        public int PathExtensionsCount(GridCell path)
        {
            return path != null && path.IsPathType ? path.CalculatePossiblePathConnectionDirections().Count : 0;
        }

        public VikingOutpostDetails VikingOutpostDetails
        {
            get { return m_vikingOutpostDetails; }
        }

        public HeroCategoryDetails GetHeroCategoryDetails(HeroType heroType)
        {
            return m_heroesCategoriesDetails.GetHeroCategoryDetails(heroType);
        }

        public int GetRemainingHoursInDecade()
        {
            return m_heroesCategoriesDetails.RemainingHoursInDecade;
        }

        /// <summary>
        /// The base class formats nothing and returns null.
        /// </summary>
        public virtual string FormatPlayerActionError(PlayerActionEvaluator actionEvaluator, LocalizedStringID label, params object[] data)
        {
            return null;
        }

        /// <summary>
        /// Walls are read from the town's castle; cells not connected to a town give 0.
        /// </summary>
        public int TownCastlesRemainingWallCount(GridCell cell)
        {
            if (!cell.IsConnectedTown)
            {
                return 0;
            }
            return cell.TownCastleCell.TownWallsRemaining;
        }

        public bool IsCommonResource(ResourceType resource)
        {
            return resource == ResourceType.Silver ||
                resource == ResourceType.Stone ||
                resource == ResourceType.Wood ||
                resource == ResourceType.Food;
        }

        /// <summary>
        /// Counts thresholds from the start of the table and stops at the first one not reached.
        /// Example: thresholds 0, 100 and 300 with 150 honor give level 2; honor below the first
        /// threshold gives 0.
        /// </summary>
        public int GetLordLevelFromHonor(int honor)
        {
            int level = 0;
            BattleSystemSetup.HonorLevelReward[] levels = BattleSystemSettings.HonorLevelRewards;
            while (level < levels.Length && honor >= levels[level].RequiredHonor)
            {
                level++;
            }
            return level;
        }

        public GridCell MastersAssignedCell(MasterType masterType)
        {
            if (AssignedMasters.ContainsKey(masterType))
            {
                AssignedMasterDetails details = AssignedMasters[masterType];
                return HexGrid.GetCell(details.CellX, details.CellY);
            }
            return null;
        }

        /// <summary>
        /// Only pairs of bridges can be misaligned. A pair is misaligned when either bridge's path
        /// direction matches neither the direction from A to B nor the direction from B to A.
        /// </summary>
        public bool AreCellsMisalignedBridges(GridCell cellA, GridCell cellB)
        {
            if (cellA != null && cellB != null && cellA.IsBridge && cellB.IsBridge)
            {
                if (cellA.PathDirection != cellA.DirectionTo(cellB) &&
                    cellA.PathDirection != cellB.DirectionTo(cellA))
                {
                    return true;
                }
                if (cellB.PathDirection != cellB.DirectionTo(cellA) &&
                    cellB.PathDirection != cellA.DirectionTo(cellB))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A castle missing from the connection lists gives 0. Counting only starts when this
        /// castle's own town has an unlocked, unruined tavern that is producing or being upgraded.
        /// Then each such tavern in every other connected castle's town adds one, up to
        /// MaxTavernConnections.
        /// </summary>
        public int TownsTavernConnectionCount(GridCell townCastle)
        {
            int result = 0;
            if (townCastle != null && m_castleConnectionLists.ContainsKey(townCastle))
            {
                bool canProduce = false;
                List<GridCell> townBuildings = townCastle.FindCastlesTownBuildingCells(false);
                foreach (var building in townBuildings)
                {
                    if (building.LockType == GridCellLockingType.Unlocked && building.IsTavern && !building.IsRuined)
                    {
                        bool isUpgrading;
                        // The return value of IsBeingUpgraded decides; the out flag is discarded.
                        if (building.IsBeingUpgraded(out isUpgrading) || building.IsProducing)
                        {
                            canProduce = true;
                            break;
                        }
                    }
                }
                if (canProduce)
                {
                    List<GridCell> connections = m_castleConnectionLists[townCastle];
                    foreach (var connectedCastle in connections)
                    {
                        if (connectedCastle != townCastle)
                        {
                            townBuildings = connectedCastle.FindCastlesTownBuildingCells(false);
                            foreach (var building in townBuildings)
                            {
                                if (building.LockType == GridCellLockingType.Unlocked && building.IsTavern && !building.IsRuined)
                                {
                                    bool isUpgrading;
                                    if (building.IsBeingUpgraded(out isUpgrading) || building.IsProducing)
                                    {
                                        ++result;
                                        if (result >= MaxTavernConnections)
                                        {
                                            return result;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Checks go in order: maximum rank, experience, location, building tier, then minimum stat
        /// upgrades.
        /// </summary>
        public BattleSystemSetup.CanUpgradeMessageType CanUnitUpgradeRank(MilitaryConfig.Unit unit)
        {
            if (unit.RankIndex >= 2) //Already maxed out
            {
                return BattleSystemSetup.CanUpgradeMessageType.MaxedOut;
            }
            if (unit.Experience < BattleSystemSettings.GetUpgradeRankExperienceCost(unit.RankIndex))
            {
                return BattleSystemSetup.CanUpgradeMessageType.InsufficientExperience;
            }
            GridCell assignedCell = HexGrid.GetCell(unit.GridCellX, unit.GridCellY);
            // A unit with no cell is in transit, which only militia may be, and for them the best
            // constructed castle tier stands in for the building tier. Example: a rank 0 militia
            // with a tier 1 castle may upgrade if its stat minimum is met; with only tier 0
            // castles, or none, it needs a building level-up.
            if (assignedCell == null) //Cell Null = in transit
            {
                if (!unit.IsMilitia) //Only militia can be in transit
                {
                    return BattleSystemSetup.CanUpgradeMessageType.Detached;
                }
                int highestTierCastle = 0;
                foreach (GridCell castle in CastleCells)
                {
                    if (castle.Tier > highestTierCastle)
                    {
                        highestTierCastle = castle.Tier;
                    }
                }
                if (unit.RankIndex < highestTierCastle)
                {
                    if (BattleSystemSetup.MinimumStatBeforeUpgradingRank(unit) > 0)
                    {
                        return BattleSystemSetup.CanUpgradeMessageType.NeedToReachMinimumStatUpgrades;
                    }
                    return BattleSystemSetup.CanUpgradeMessageType.Possible;
                }
                return BattleSystemSetup.CanUpgradeMessageType.NeedToLevelUpBuilding;
            }
            int structureTier = HexGrid.GetCell(unit.GridCellX, unit.GridCellY).Tier;
            // The tier of the unit's building must exceed its current rank index, so a rank 1 unit
            // needs a tier 2 building.
            if (unit.RankIndex >= structureTier)
            {
                return BattleSystemSetup.CanUpgradeMessageType.NeedToLevelUpBuilding;
            }
            int minStatUpgrades = BattleSystemSetup.MinimumStatBeforeUpgradingRank(unit);
            if (minStatUpgrades > 0)
            {
                return BattleSystemSetup.CanUpgradeMessageType.NeedToReachMinimumStatUpgrades;
            }
            return BattleSystemSetup.CanUpgradeMessageType.Possible;
        }

        /// <summary>
        /// Returns the first match in grid order, or null.
        /// </summary>
        public GridCell GetCellWithPower(PowerType power)
        {
            foreach (GridCell gridCell in HexGrid.Cells)
            {
                if (gridCell.Structure != null && gridCell.Structure.HasPower && gridCell.Structure.GetPower() == power)
                {
                    return gridCell;
                }
            }
            return null;
        }

        /// <summary>
        /// Disconnected units are unsupported and units in transit always supported. Stationed
        /// units need a building tier at least equal to their rank index, while CanUnitUpgradeRank
        /// needs the tier strictly above it.
        /// </summary>
        public bool IsUnitSupported(MilitaryConfig.Unit unit)
        {
            if (unit.IsDisconnected)
            {
                return false;
            }
            GridCell cell = HexGrid.GetCell(unit.GridCellX, unit.GridCellY);
            if (cell == null)
            {
                return true;
            }
            return cell.Tier >= unit.RankIndex;
        }

        /// <summary>
        /// Builds a GoldCostType member name from the attribute and a 1-based two-digit index, e.g.
        /// Emblem at index 4 gives CR_Crest_05; the three colour attributes share the Colour_
        /// names. Negative indexes, unknown attributes and names with no matching member all cost
        /// 0.
        /// </summary>
        public int GetCrestAttributeUnlockCost(CrestAttributeType attribute, int index, out GatedContentType requiredContent)
        {
            requiredContent = GatedContentType.Count;
            if (index < 0)
            {
                return 0;
            }
            string costEnumStr = "CR_";
            switch (attribute)
            {
                case CrestAttributeType.Background:
                    costEnumStr += "Charge_";
                    break;
                case CrestAttributeType.PrimaryColour:
                    costEnumStr += "Colour_";
                    break;
                case CrestAttributeType.SecondaryColour:
                    costEnumStr += "Colour_";
                    break;
                case CrestAttributeType.Emblem:
                    costEnumStr += "Crest_";
                    break;
                case CrestAttributeType.EmblemColour:
                    costEnumStr += "Colour_";
                    break;
                case CrestAttributeType.Layout:
                    costEnumStr += "Position_";
                    break;
                default:
                    return 0;
            }
            costEnumStr += (index + 1).ToString("00");
            try
            {
                GoldCostType costType = (GoldCostType)Enum.Parse(typeof(GoldCostType), costEnumStr);
                int cost = GetGoldCost(costType);
                // A cost of exactly 77 is not returned as gold. The price then depends on gated
                // content: 0 when the linked content is unlocked, and -1 when it is locked or has
                // no content type. requiredContent is only set on this path.
                if (cost == 77)
                {
                    requiredContent = KingdomsRealm.GatedContent.GoldCostToContentType(costType);
                    return requiredContent != GatedContentType.Count && GatedContent.IsUnlocked(requiredContent) ? 0 : -1;
                }
                return cost;
            }
            catch (Exception)
            {
                //If we don't have a cost don't throw, but don't sell either
                return 0;
            }
        }

        /// <summary>
        /// Uses the same scheme as the crest costs with a Portrait_ prefix. Except for backgrounds,
        /// the gender name follows the category: a male Face at index 2 gives
        /// Portrait_Face_Male_03, and any non-male helmet uses Hat_. Unlike the crest version, an
        /// unknown attribute returns -1.
        /// </summary>
        public int GetPortraitAttributeUnlockCost(GenderType gender, PortraitAttributeType attribute, int index, out GatedContentType requiredContent)
        {
            requiredContent = GatedContentType.Count;
            if (index < 0)
            {
                return 0;
            }
            string costEnumStr = "Portrait_";
            switch (attribute)
            {
                case PortraitAttributeType.Gender:
                    // Base items, always no gold cost
                    return 0;
                case PortraitAttributeType.Background:
                    costEnumStr += "Background_";
                    break;
                case PortraitAttributeType.Clothes:
                    costEnumStr += "Clothes_";
                    break;
                case PortraitAttributeType.Face:
                    costEnumStr += "Face_";
                    break;
                case PortraitAttributeType.FacialHair:
                    costEnumStr += "FacialHair_";
                    break;
                case PortraitAttributeType.HairStyle:
                    costEnumStr += "Hair_";
                    break;
                case PortraitAttributeType.Helmet:
                    costEnumStr += gender == GenderType.Male ? "Helmet_" : "Hat_";
                    break;
                case PortraitAttributeType.HairColour:
                    costEnumStr += "HairColour_";
                    break;
                default:
                    return -1;
            }
            if (attribute != PortraitAttributeType.Background)
            {
                costEnumStr += gender + "_";
            }
            costEnumStr += (index + 1).ToString("00");
            try
            {
                GoldCostType costType = (GoldCostType)Enum.Parse(typeof(GoldCostType), costEnumStr);
                int cost = GetGoldCost(costType);
                if (cost == 77)
                {
                    requiredContent = KingdomsRealm.GatedContent.GoldCostToContentType(costType);
                    return requiredContent != GatedContentType.Count && GatedContent.IsUnlocked(requiredContent) ? 0 : -1;
                }
                return cost;
            }
            catch (Exception)
            {
                //If we don't have a cost don't throw, but don't sell either
                return 0;
            }
        }

        /// <summary>
        /// A premium unit is one whose rank 0 setup has a purchase cost above 0; a craftable unit
        /// is premium and not a Viking unit.
        /// </summary>
        public bool IsPremiumMilitaryUnit(UnitType unitType)
        {
            return MilitaryUnitGoldCost(unitType) > 0;
        }

        public bool IsCraftableMilitaryUnit(UnitType unitType)
        {
            return IsPremiumMilitaryUnit(unitType) && !UnitTypeInfo.IsVikings(unitType);
        }

        public int MilitaryUnitGoldCost(UnitType unitType)
        {
            return BattleSystemSettings.GetUnitSetup(unitType, 0).PurchaseCost;
        }

        /// <summary>
        /// Only units marked unique have a limit: owning one, or crafting one, reaches it.
        /// </summary>
        public bool MilitaryUnitLimitReached(UnitType unitType)
        {
            if (BattleSystemSettings.GetUnitSetup(unitType, 0).Unique)
            {
                return
                    MilitaryConfig.HasUnit(unitType) ||
                    (m_craftingManager != null && m_craftingManager.IsCraftingUnit(unitType));
            }
            return false;
        }

        //--- Vendors

        public float TownVendorFullSkilledWorkersBonus(GridCellType vendorType)
        {
            // Converts the configured percentage to a fraction without checking staffing.
            return FullSkilledWorkersBonusPercent(vendorType) / 100f;
        }

        /// <summary>
        /// The full bonus applies only when skilled plus military workers cover every required
        /// slot, ordinary and skilled. Example: a vendor needing 2 workers and 1 skilled worker,
        /// with 2 skilled and 1 military assigned, has 3 of 3 and gets the bonus. Non-vendors get
        /// 0.
        /// </summary>
        public float TownVendorFullSkilledWorkersBonus(GridCell vendor)
        {
            if (!vendor.IsTownVendor)
            {
                return 0f;
            }
            int workersAssigned = vendor.SkilledWorkersAssigned + vendor.MilitaryWorkerCount;
            return workersAssigned >= vendor.WorkersRequired + vendor.SkilledWorkersRequired ? FullSkilledWorkersBonusPercent(vendor.CellType) / 100f : 0;
        }

        /// <summary>
        /// Adds the bonus percentage of each market whose skilled and military workers fill every
        /// required slot, then rounds up. With no list, the active markets are used.
        /// </summary>
        public int MarketExchangeFullSkilledWorkersBonusPercent(List<GridCell> markets = null)
        {
            if (markets == null)
            {
                markets = ActiveMarkets;
            }
            float bonus = 0;
            foreach (GridCell market in markets)
            {
                int workersAssigned = market.SkilledWorkersAssigned + market.MilitaryWorkerCount;
                if (workersAssigned >= market.WorkersRequired + market.SkilledWorkersRequired)
                {
                    bonus += FullSkilledWorkersBonusPercent(market.CellType);
                }
            }
            return (int)Math.Ceiling(bonus);
        }

        public int GlobalMarketsSkilledWorkerCount(List<GridCell> markets = null)
        {
            if (markets == null)
            {
                markets = ActiveMarkets;
            }
            int skilledWorkers = 0;
            foreach (GridCell market in markets)
            {
                if (market.IsMarket) //To check if it's a full market
                {
                    skilledWorkers += market.SkilledWorkersAssigned + market.MilitaryWorkerCount;
                }
            }
            return skilledWorkers;
        }

        //--- Raising cells

        public bool CanRaiseCell(int x, int y)
        {
            // The coordinates index the grid array directly, so they must lie inside it.
            return HexGrid.Cells[x, y].CanRaise();
        }

        //--- Tutorial simulation

        public virtual void TutorialAddWater() { }

        //--- Wider game rules

        public int CalculateResourceExchangeAmount(List<GridCell> markets, ResourceType sourceResource, int amount, bool useBonus)
        {
            // The product is truncated. Example: 250 at a ratio of 0.85 gives 212, not 212.5.
            return (int)(amount * CalculateResourceExchangeRatio(markets, sourceResource, useBonus));
        }

        public float CalculateResourceExchangeRatio(List<GridCell> markets, ResourceType sourceResource, bool useBonus)
        {
            return MarketCountExchangeRatePercentage(markets, sourceResource, useBonus) / 100f;
        }

        /// <summary>
        /// The table index is the active market count minus 1, capped to the last entry of the gold
        /// table. With no active markets the index is 0. The skilled-worker bonus is added as
        /// whole percentage points. The count always comes from ActiveMarkets, while the bonus uses
        /// the list passed in.
        /// </summary>
        public int MarketCountExchangeRatePercentage(List<GridCell> markets, ResourceType currency, bool useBonuses)
        {
            int marketCount = ActiveMarkets.Count;
            bool gold = currency == ResourceType.Gold;
            // Example: with 3 active markets and a gold table of 50, 60, 70, 80, index 2 gives 70
            // percent, and a 5 point bonus makes it 75.
            int index = Math.Max(0, Math.Min(MarketCountGoldExchangeRates.Length - 1, marketCount - 1));
            int exchangeRate = gold ? MarketCountGoldExchangeRates[index] : MarketCountExchangeRates[index];
            if (useBonuses)
            {
                exchangeRate += MarketExchangeFullSkilledWorkersBonusPercent(markets);
            }
            return exchangeRate;
        }

        /// <summary>
        /// Ruined cells never count; locked cells count only when includeLocked is set.
        /// </summary>
        public int GetCellTypeCount(GridCellType type, bool includeLocked = false)
        {
            int count = 0;
            foreach (var gridCell in HexGrid.Cells)
            {
                if (gridCell.CellType == type && !gridCell.IsRuined)
                {
                    if (includeLocked || gridCell.LockType == GridCellLockingType.Unlocked)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Only churches, markets and knights' quarters have a base limit. Other types start at
        /// int.MaxValue, and a master bonus added to them leaves them at int.MaxValue.
        /// </summary>
        public int GetCellTypeLimit(GridCellType cellType)
        {
            // Held as long so that adding a master bonus to int.MaxValue cannot wrap before the
            // final Math.Min brings it back into int range.
            long limit = int.MaxValue;
            switch (cellType)
            {
                case GridCellType.Church:
                    // The church limit equals the number of power types in the military config;
                    // knights' quarters are fixed at 3.
                    limit = MilitaryConfig.PowerTypeCount();
                    break;
                case GridCellType.Market:
                    limit = MaxCityMarkets;
                    break;
                case GridCellType.KnightsQuarters:
                    limit = 3;
                    break;
            }
            foreach (KeyValuePair<MasterType, AssignedMasterDetails> pair in AssignedMasters)
            {
                MasterType masterType = pair.Key;
                BattleSystemSetup.MasterDetails details = BattleSystemSettings.GetMasterDetailsByType(masterType);
                switch (details.EffectType)
                {
                    case MasterEffectType.IncreaseQuarryLimit:
                        if (cellType == GridCellType.Quarry)
                        {
                            limit += details.EffectValue;
                        }
                        break;
                    case MasterEffectType.IncreaseFarmLimit:
                        if (cellType == GridCellType.Farm)
                        {
                            limit += details.EffectValue;
                        }
                        break;
                    case MasterEffectType.IncreaseWoodcutterLimit:
                        if (cellType == GridCellType.WoodCutter)
                        {
                            limit += details.EffectValue;
                        }
                        break;
                }
            }
            return (int)Math.Min(int.MaxValue, limit);
        }

        /// <summary>
        /// The starting cell itself is skipped.
        /// </summary>
        public bool AnyCastleInRange(GridCell from, int range)
        {
            foreach (GridCell cell in m_constructedCastles)
            {
                if (cell != from && from.DistanceTo(cell) <= range)
                {
                    return true;
                }
            }
            return false;
        }

        public int GetResourceAmount(ResourceType resourceType)
        {
            return m_playerResources[(int)resourceType];
        }

        /// <summary>
        /// A null cell, a non-upgradable type or a zero upgrade cost all count as not upgradable.
        /// </summary>
        public bool CanUpgrade(GridCell cell)
        {
            if (cell == null || !cell.IsUpgradableType)
            {
                return false;
            }
            ConstructionCost cost = GetUpgradeCost(cell.CellType, cell.Tier);
            return !cost.IsZero && CanAfford(cost);
        }

        public bool HasUpgradeCost(GridCell cell)
        {
            ConstructionCost cost = UpgradeCost(cell);
            return cost != null && !cost.IsZero;
        }

        public ConstructionCost UpgradeCost(GridCell cell)
        {
            if (cell == null)
            {
                return null;
            }
            return GetUpgradeCost(cell.CellType, cell.Tier);
        }

        /// <summary>
        /// Needs the cell's own placement rules and enough resources for the target type's
        /// construction cost.
        /// </summary>
        public bool CanConstruct(GridCell cell, GridCellType cellType, int direction = 0)
        {
            return cell != null && cell.CanChangeToByPlayer(cellType, direction) && CanAfford(cellType);
        }

        /// <summary>
        /// Only sheep are checked explicitly; any other mobile type is treated as cattle for the
        /// pasture search, and cattle also need AvailableCattleCount above 0. The via cell must be
        /// an active farm of the matching kind, and ValidPastureCells must return at least one cell
        /// from its neighbours.
        /// </summary>
        public bool CanConstructVia(GridCell viaCell, MobileType mobileType)
        {
            GrazerType creatureType = mobileType == MobileType.Sheep ? GrazerType.Sheep : GrazerType.Cattle;
            if (creatureType == GrazerType.Cattle &&
                    AvailableCattleCount <= 0)
            {
                return false;
            }
            if (viaCell.HasStructure && viaCell.Structure.Active)
            {
                if (mobileType == MobileType.Cattle && viaCell.IsCattleFarm ||
                    mobileType == MobileType.Sheep && viaCell.IsSheepFarm)
                {
                    List<GridCell> pastureCells = SharedMobile.ValidPastureCells(creatureType, viaCell, new HashSet<GridCell>(viaCell.Neighbours));
                    return pastureCells.Count > 0;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the six listed resources are reported; gold and any other type read as 0 here,
        /// unlike GetResourceAmount.
        /// </summary>
        public int ResourceQuantity(ResourceType resource)
        {
            if (resource == ResourceType.Silver || resource == ResourceType.Food ||
                resource == ResourceType.Stone || resource == ResourceType.Wood ||
                resource == ResourceType.CraftingMaterial || resource == ResourceType.SilverBracelets)
            {
                return m_playerResources[(int)resource];
            }
            return 0;
        }

        /// <summary>
        /// Reads the raw array for any type, gold included.
        /// </summary>
        public bool HasResourceQuantity(ResourceType resource, int amount)
        {
            return m_playerResources[(int)resource] >= amount;
        }

        //--- Healing

        public bool HasGoldToHealAllUnits(BattleSystemSetup.HealSetup healSettings)
        {
            int goldCost = GetHealAllUnitsGoldCost(healSettings);
            return GetResourceAmount(ResourceType.Gold) >= goldCost;
        }

        public bool HasGoldToHealAssignedUnits(BattleSystemSetup.HealSetup healSettings)
        {
            int goldCost = GetHealAssignedUnitsGoldCost(healSettings);
            return GetResourceAmount(ResourceType.Gold) >= goldCost;
        }

        public bool HasGoldToHealUnit(BattleSystemSetup.HealSetup healSettings, MilitaryConfig.Unit unit)
        {
            int goldCost = GetHealSingleUnitGoldCost(healSettings, unit.ID);
            return GetResourceAmount(ResourceType.Gold) >= goldCost;
        }

        public bool HasWoundedAssignedUnits()
        {
            foreach (var assignedUnit in MilitaryConfig.GetAssignedUnits())
            {
                if (IsUnitWounded(assignedUnit.ID))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Scans every available unit, not only the assigned army checked by
        /// HasWoundedAssignedUnits.
        /// </summary>
        public bool HasWoundedUnits()
        {
            foreach (var unit in MilitaryConfig.GetAvailableUnits())
            {
                if (IsUnitWounded(unit.ID))
                {
                    return true;
                }
            }
            return false;
        }

        public bool CanHealAllUnits(BattleSystemSetup.HealSetup healSettings)
        {
            return HasWoundedUnits() && HasGoldToHealAllUnits(healSettings);
        }

        public bool CanHealAssignedUnits(BattleSystemSetup.HealSetup healSettings)
        {
            return HasWoundedAssignedUnits() && HasGoldToHealAssignedUnits(healSettings);
        }

        public bool CanHealUnit(BattleSystemSetup.HealSetup healSettings, MilitaryConfig.Unit unit)
        {
            return unit != null && IsUnitWounded(unit.ID) && HasGoldToHealUnit(healSettings, unit);
        }

        /// <summary>
        /// Presence of the ID among the healing timer keys is the only test.
        /// </summary>
        public bool IsUnitWounded(int unitID)
        {
            foreach (int woundedID in UnitsHealingTimers.Keys)
            {
                if (woundedID == unitID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Heal prices are stored in thousandths of gold: rank 0 militia use MilitiaCostValue, and
        /// every other unit uses the recruited table entry for its rank. A positive total under 1
        /// is raised to 1, then rounded with Math.Round's default banker's rounding. Example: two
        /// militia at 300 give 0.6, charged as 1; three recruits at 700 give 2.1, charged as 2.
        /// </summary>
        public int GetHealAssignedUnitsGoldCost(BattleSystemSetup.HealSetup healSettings)
        {
            float goldCost = 0;
            foreach (var assignedUnit in MilitaryConfig.GetAssignedUnits())
            {
                var unit = MilitaryConfig.GetUnit(assignedUnit.ID);
                if (IsUnitWounded(unit.ID))
                {
                    if (unit.IsMilitia && unit.RankIndex == 0)
                    {
                        goldCost += healSettings.MilitiaCostValue / 1000f;
                    }
                    else
                    {
                        goldCost += healSettings.RecruitedUnitCostValue[unit.RankIndex] / 1000f;
                    }
                }
            }
            if (goldCost > 0 && goldCost < 1)
            {
                goldCost = 1; //Units do still go to the doctor
            }
            return (int)Math.Round(goldCost);
        }

        /// <summary>
        /// Uses the same pricing as GetHealAssignedUnitsGoldCost, but over every available unit
        /// rather than only assigned ones.
        /// </summary>
        public int GetHealAllUnitsGoldCost(BattleSystemSetup.HealSetup healSettings)
        {
            float goldCost = 0;
            foreach (var assignedUnit in MilitaryConfig.GetAvailableUnits())
            {
                var unit = MilitaryConfig.GetUnit(assignedUnit.ID);
                if (IsUnitWounded(unit.ID))
                {
                    if (unit.IsMilitia && unit.RankIndex == 0)
                    {
                        goldCost += healSettings.MilitiaCostValue / 1000f;
                    }
                    else
                    {
                        goldCost += healSettings.RecruitedUnitCostValue[unit.RankIndex] / 1000f;
                    }
                }
            }
            if (goldCost > 0 && goldCost < 1)
            {
                goldCost = 1; //Units do still go to the doctor
            }
            return (int)Math.Round(goldCost);
        }

        /// <summary>
        /// A flat price per wounded unit, not the per-rank table used by the group prices.
        /// </summary>
        public int GetHealSingleUnitGoldCost(BattleSystemSetup.HealSetup healSettings, int unitID)
        {
            return IsUnitWounded(unitID) ? healSettings.HealCostForSingleUnit : 0;
        }

        /// <summary>
        /// Returns the first available unit whose stored coordinates match the cell, or null.
        /// </summary>
        public MilitaryConfig.Unit GetUnitInCell(GridCell cell)
        {
            List<MilitaryConfig.Unit> units = MilitaryConfig.GetAvailableUnits();
            foreach (var unit in units)
            {
                if (cell.X == unit.GridCellX && cell.Y == unit.GridCellY)
                {
                    return unit;
                }
            }
            return null;
        }

        //--- Seasonal changes
        public float SeasonalExtractionTimeModifier(SeasonType season, GridCellType cellType)
        {
            // Only quarries vary with the season, and the table percentage becomes a factor, e.g.
            // 120 gives 1.2. Other types return 1.
            switch (cellType)
            {
                case GridCellType.Quarry:
                    return SeasonModifiersSetup.QuarryCollectionTimeModifiers[(int)season] / 100f;
            }
            return 1f;
        }

        public float SeasonalProductionTimeModifier(GridCellType cellType)
        {
            return SeasonalProductionTimeModifier(cellType, Season);
        }
        /// <summary>
        /// Crops, the three tree kinds, grass, taverns and blacksmiths each read their own seasonal
        /// table; any other type gets 1.
        /// </summary>
        public float SeasonalProductionTimeModifier(GridCellType cellType, SeasonType season)
        {
            switch (cellType)
            {
                case GridCellType.Crop:
                    return SeasonModifiersSetup.CropGrowthTimeModifiers[(int)season] / 100f;
                case GridCellType.PineForest:
                case GridCellType.DecidForest:
                case GridCellType.Tree:
                    return SeasonModifiersSetup.TreeGrowthTimeModifiers[(int)season] / 100f;
                case GridCellType.Grass:
                    return SeasonModifiersSetup.GrassGrowthTimeModifiers[(int)season] / 100f;
                case GridCellType.Tavern:
                    return SeasonModifiersSetup.TavernProductionTimeModifiers[(int)season] / 100f;
                case GridCellType.Blacksmith:
                    return SeasonModifiersSetup.BlacksmithProductionTimeModifiers[(int)season] / 100f;
            }
            return 1f;
        }

        /// <summary>
        /// Only butchering depends on the season; skinning, shearing, trading and unknown actions
        /// give 1.
        /// </summary>
        public float SeasonalGrazerActionRewardModifier(GrazerActionType actionType)
        {
            switch (actionType)
            {
                case GrazerActionType.Butcher:
                    return SeasonModifiersSetup.ButcherCattleModifiers[(int)Season] / 100f;
                case GrazerActionType.Skin:
                case GrazerActionType.Shear:
                case GrazerActionType.Trade:
                    return 1f;
            }
            return 1f;
        }

        /// <summary>
        /// Writes the raw value with no clamping and no update of m_cappedResources, unlike
        /// AddPlayerResource.
        /// </summary>
        public virtual void SetPlayerResource(ResourceType resourceType, int value)
        {
            m_playerResources[(int)resourceType] = value;
        }

        public bool CanAfford(GridCellType cellType)
        {
            return CanAfford(GetConstructionCost(cellType));
        }

        /// <summary>
        /// A null cost is free. Any negative amount makes the cost unaffordable, which also stops
        /// TryDeductPlayerResources from adding resources through a negative cost.
        /// </summary>
        public bool CanAfford(ConstructionCost cost)
        {
            if (cost == null)
            {
                return true;
            }
            for (int i = 0; i < (int)ResourceType.Count; ++i)
            {
                int amountRequired = cost.Amount((ResourceType)i);
                if (amountRequired < 0 || m_playerResources[i] < amountRequired)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The amount goes in the first slot of a seven-amount cost, with the other six zero.
        /// </summary>
        public virtual bool TryDeductPlayerGold(int cost)
        {
            return TryDeductPlayerResources(new ConstructionCost(cost, 0, 0, 0, 0, 0, 0));
        }

        /// <summary>
        /// A negative gold amount is logged first; if the log call returns, the CanAfford check
        /// then refuses the cost, so nothing is deducted. Every resource type is deducted in one
        /// pass after the check.
        /// </summary>
        public virtual bool TryDeductPlayerResources(ConstructionCost cost)
        {
            if (cost.Amount(ResourceType.Gold) < 0)
            {
                DebugHelpers.LogFatal("PLAYER TRIED TO CHEAT AND SPEND " + cost.Amount(ResourceType.Gold) + " GOLD");
            }
            if (!CanAfford(cost))
            {
                return false;
            }
            for (int i = 0; i < (int)ResourceType.Count; ++i)
            {
                m_playerResources[i] -= cost.Amount((ResourceType)i);
            }
            return true;
        }

        /// <summary>
        /// Friendly battles give null. A mission name other than null or PVP is looked up as a
        /// mission, and an unknown mission gives null.
        /// </summary>
        public BattleReward GetBattleReward(
            DifficultyType difficulty, bool rewardBonus, string missionName,
            bool friendlyBattle, BattleSystemSetup battleSystemSettings
        )
        {
            BattleReward result = null;
            if (!friendlyBattle)
            {
                bool missionBattle = missionName != null && missionName != "PVP";
                ResourceType reward1 = ResourceType.Silver;
                int amount1 = battleSystemSettings.GetSilverReward(ArmyRank, difficulty);
                ResourceType reward2 = ResourceType.Count;
                int amount2 = 0;

                // Silver missions double the silver. Gold missions pay a tenth of the silver
                // figure in gold, truncated. Missions with another resource keep the silver and
                // add that resource at the same amount.
                if (missionBattle)
                {
                    BattleSystemSetup.MissionSetup missionSetup = battleSystemSettings.GetMission(missionName);
                    if (missionSetup == null)
                    {
                        return null;
                    }
                    else if (missionSetup.ResourceReward == ResourceType.Silver)
                    {
                        amount1 *= 2;
                    }
                    else if (missionSetup.ResourceReward == ResourceType.Gold)
                    {
                        reward1 = ResourceType.Gold;
                        reward2 = ResourceType.Count;
                        amount1 /= 10;
                    }
                    else
                    {
                        reward2 = missionSetup.ResourceReward;
                        amount2 = amount1;
                    }
                }
                else
                {
                    // PVP silver is read by 1-based rank from this realm's BattleSystemSettings,
                    // not from the settings passed in.
                    amount1 = BattleSystemSettings.PVPSilverRewards[(PVPRank.Rank - 1)];
                }

                if (amount1 > 0 && rewardBonus)
                {
                    // The bonus applies to the first reward only and rounds half up. Example: 7
                    // gold becomes 9.1 + 0.5, stored as 9.
                    amount1 = (int)(amount1 * 1.3f + 0.5f);
                }
                result = new BattleReward()
                {
                    Type1 = reward1,
                    Amount1 = amount1,
                    Type2 = reward2,
                    Amount2 = amount2,
                };
            }
            return result;
        }

        public bool CanAfford(MobileType mobileType)
        {
            return CanAfford(GetConstructionCost(mobileType));
        }

        /// <summary>
        /// Starts with four spaces and appends each positive amount with a tag, with two spaces
        /// between entries. Example: 5 gold and 20 wood give "    5 &lt;Gold&gt;   20 &lt;Wood&gt;
        /// ", and a zero cost gives just the four spaces. Silver bracelets are not shown.
        /// </summary>
        public static string CreateCostString(ConstructionCost cost)
        {
            string constructionCostString = "    ";
            string comma = string.Empty;
            if (cost.Gold > 0)
            {
                constructionCostString += comma + cost.Gold + " <Gold> ";
                comma = "  ";
            }
            if (cost.Silver > 0)
            {
                constructionCostString += comma + cost.Silver + " <Silver> ";
                comma = "  ";
            }
            if (cost.Food > 0)
            {
                constructionCostString += comma + cost.Food + " <Food> ";
                comma = "  ";
            }
            if (cost.Stone > 0)
            {
                constructionCostString += comma + cost.Stone + " <Stone> ";
                comma = "  ";
            }
            if (cost.Wood > 0)
            {
                constructionCostString += comma + cost.Wood + " <Wood> ";
                comma = "  ";
            }
            if (cost.CraftingMaterial > 0)
            {
                constructionCostString += comma + cost.CraftingMaterial + " <Craft> ";
            }
            return constructionCostString;
        }

        /// <summary>
        /// Sums the growth time of every grass rank and truncates the total.
        /// </summary>
        public int TotalGrassRegrowthSeconds(GridCell cell)
        {
            float totalGrowthSeconds = 0;
            for (int rank = 0; rank < GetSystemManagerSetup(SystemManagerType.Grass).NumGrassRanks; rank++)
            {
                totalGrowthSeconds += GrassRankGrowthTime(cell, rank);
            }
            return (int)totalGrowthSeconds;
        }

        /// <summary>
        /// Stumps use their structure's decay time and ignore the season. Other cells scale rank 0
        /// by FirstGrassRankGrowthScalar, apply the seasonal factor and truncate. Example: 600
        /// seconds per rank, a scalar of 0.5 and a factor of 1.2 give 360 seconds for rank 0 and
        /// 720 for later ranks.
        /// </summary>
        public float GrassRankGrowthTime(GridCell cell, int grassLevel)
        {
            float productionTimeModifier = SeasonalProductionTimeModifier(GridCellType.Grass);
            float grassGrowthTime;
            if (cell.IsStumpsType)
            {
                grassGrowthTime = GetStructureSetup(cell.CellType).DecaySeconds; // Stumps technically count as "decay" for the next stage.
            }
            else
            {
                SystemManagerSetup grassSetup = GetSystemManagerSetup(SystemManagerType.Grass);
                float grassRankGrowthTimeSec = grassLevel == 0
                    ? grassSetup.GrassRankGrowthSeconds * grassSetup.FirstGrassRankGrowthScalar
                    : grassSetup.GrassRankGrowthSeconds;
                grassGrowthTime = (int)(grassRankGrowthTimeSec * productionTimeModifier);
            }
            // With a positive seasonal factor the time is at least 1 second; a zero or negative
            // factor leaves it as computed.
            return productionTimeModifier > 0 ? Math.Max(1, grassGrowthTime) : grassGrowthTime;
        }

        /// <summary>
        /// Only unlocked, unruined churches at or above minTier count.
        /// </summary>
        public int TotalChurchCount(int minTier = 0)
        {
            int count = 0;
            foreach (var gridCell in HexGrid.Cells)
            {
                if (gridCell.LockType == GridCellLockingType.Unlocked && !gridCell.IsRuined && gridCell.CellType == GridCellType.Church && gridCell.Tier >= minTier)
                {
                    count++;
                }
            }
            return count;
        }

        public float SeasonalConstructionOrUpgradeTimeModifier()
        {
            return SeasonModifiersSetup.ConstructionTimeModifiers[(int)Season] / 100f;
        }

        /// <summary>
        /// The tribute is looked up by region progress. A political advisor cuts it by its
        /// percentage, e.g. 20 percent multiplies the cost by 0.8.
        /// </summary>
        public ConstructionCost GetEnemyTowerTributeCost()
        {
            ConstructionCost cost = GetStructureSetup(GridCellType.EnemyTower).GetTributeCost(RegionGrid.ProgressIndex);
            float advisorBonusModifier = HasActiveAdvisor ? 1 - BattleSystemSettings.GetAdvisorEffectPercent(AdvisorEffectType.Political) / 100f : 1;
            return cost * advisorBonusModifier;
        }

        /// <summary>
        /// The keys are the enum member names, one for each type below Count.
        /// </summary>
        public Dictionary<string, int> GetPlayerResources()
        {
            Dictionary<string, int> resourceDictionary = new Dictionary<string, int>();
            for (int i = 0; i < (int)ResourceType.Count; ++i)
            {
                ResourceType res = (ResourceType)i;
                resourceDictionary.Add(res.ToString(), m_playerResources[i]);
            }
            return resourceDictionary;
        }

        /// <summary>
        /// Counts unlocked, unruined, finished constructable cells, leaving out bridges, dams and
        /// paths.
        /// </summary>
        protected int TotalConstructedMajorBuildingCount
        {
            get
            {
                int count = 0;
                foreach (var gridCell in HexGrid.Cells)
                {
                    if (gridCell.LockType == GridCellLockingType.Unlocked && !gridCell.IsRuined && !gridCell.IsBridge && !gridCell.IsDam && !gridCell.IsPath && gridCell.IsConstructable && !gridCell.IsBeingConstructed)
                    {
                        ++count;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// Units the military config cannot find are skipped rather than counted.
        /// </summary>
        protected bool IsAnyAssignedUnitUnsupported
        {
            get
            {
                foreach (var assignedUnit in MilitaryConfig.GetAssignedUnits())
                {
                    MilitaryConfig.Unit unit = MilitaryConfig.GetUnit(assignedUnit.ID);
                    if (unit != null && !IsUnitSupported(unit))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Unskilled units are reported before the gold check, so no price is checked for them.
        /// </summary>
        public CanResetUnitSkillMessageType CanResetUnitSkills(MilitaryConfig.Unit unit)
        {
            if (unit.GetActiveSkillType(BattleSystemSettings) == SkillType.None)
            {
                return CanResetUnitSkillMessageType.Unskilled;
            }
            int goldCost = BattleSystemSettings.GetGoldCost(GoldCostType.UnitSkillReset);
            ConstructionCost costs = new ConstructionCost(ResourceType.Gold, goldCost);
            return CanAfford(costs) ? CanResetUnitSkillMessageType.Possible : CanResetUnitSkillMessageType.InsufficientGold;
        }

        protected bool IsArmyWounded()
        {
            foreach (var assignedUnit in MilitaryConfig.GetAssignedUnits())
            {
                if (IsUnitWounded(assignedUnit.ID))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns how far the honor lies between the current level's threshold and the next one,
        /// and 0 at the top level. Example: thresholds 0, 100 and 300 with 150 honor give (150 -
        /// 100) / (300 - 100) = 0.25.
        /// </summary>
        protected float GetLordLevelProgress(int honor)
        {
            int level = GetLordLevelFromHonor(honor);
            BattleSystemSetup.HonorLevelReward[] levels = BattleSystemSettings.HonorLevelRewards;
            if (level > levels.Length - 1)
            {
                return 0f;
            }
            return (float)(honor - levels[level - 1].RequiredHonor) / (levels[level].RequiredHonor - levels[level - 1].RequiredHonor);
        }

        /// <summary>
        /// Every blocking state is checked first, then the type-specific conditions, then that the
        /// next upgrade has a non-zero cost the player can pay.
        /// </summary>
        protected bool IsStructureInUpgradableState(GridCell cell)
        {
            bool isUpgrading;
            if (cell != null &&
                cell.IsUpgradableType &&
                !cell.IsFlooded &&
                !cell.IsBurnt &&
                !cell.IsBeingBurnt &&
                !cell.IsRuined &&
                !cell.IsBeingRuined &&
                !cell.IsBeingConstructed &&
                !cell.IsBeingDemolished &&
                !cell.IsBeingUpgraded(out isUpgrading) &&
                UpgradeConditionsMet(cell))
            {
                ConstructionCost cost = GetUpgradeCost(cell.CellType, cell.Tier);
                return cost != null && !cost.IsZero && CanAfford(cost);
            }
            return false;
        }

        /// <summary>
        /// Castle bases need enough walls and connections, producers can always upgrade, and town
        /// buildings stay below their castle's tier; any other type cannot upgrade.
        /// </summary>
        private static bool UpgradeConditionsMet(GridCell gridCell)
        {
            switch (gridCell.CellType)
            {
                case GridCellType.Base:
                    // Integer division means each full 10 walls count as one. Example: a tier 1
                    // base needs at least 20 walls and 3 connected castles; 19 walls give 1 and
                    // fail.
                    bool wallsMet = (gridCell.TotalTownWallsCount / 10) >= gridCell.Tier + 1;
                    if (!wallsMet)
                    {
                        return false;
                    }
                    // Our connected castle must be > tier 1, so we can count castles here + 2
                    bool connectionsMet = gridCell.CastleConnectionCountForTier >= gridCell.Tier + 2;
                    return connectionsMet;
                case GridCellType.Farm:
                case GridCellType.WoodCutter:
                case GridCellType.Quarry:
                case GridCellType.SheepFarm:
                case GridCellType.CattleFarm:
                case GridCellType.VikingBarracks:
                    return true;
                // All of these are town buildings.
                case GridCellType.Tavern:
                case GridCellType.Church:
                case GridCellType.Blacksmith:
                case GridCellType.Barracks:
                case GridCellType.ArcheryRange:
                case GridCellType.Stables:
                case GridCellType.KnightsQuarters:
                case GridCellType.Workshop:
                case GridCellType.Harbour:
                    // A town building needs a castle and can only rise to one below that castle's
                    // tier.
                    return gridCell.TownCastleCell != null && gridCell.TownCastleCell.Tier > gridCell.Tier;
            }
            return false;
        }

        /// <summary>
        /// Checks run in a fixed order and the first problem found is returned; None means the army
        /// may fight.
        /// </summary>
        protected LocalizedStringID GetArmyCannotGotoBattleProblem()
        {
            if (MilitaryConfig.GetAssignedSoldierUnitsCount() < BattleSystemSetup.MinimumSoldierUnitCountForBattle)
            {
                return LocalizedStringID.ArmySetup_Message_EmptyArmy;
            }
            if (MilitaryConfig.IsArtilleryAssignedOnly())
            {
                return LocalizedStringID.ArmySetup_Message_ArtilleryOnlyArmy;
            }
            if (MilitaryConfig.IsAnyAssignedUnitDisconnected())
            {
                return LocalizedStringID.ArmySetup_Message_DisconnectedUnits;
            }
            if (IsArmyWounded())
            {
                return LocalizedStringID.ArmySetup_Message_WoundedUnits;
            }
            if (IsAnyAssignedUnitUnsupported)
            {
                return LocalizedStringID.ArmySetup_Message_UnsupportedArmy;
            }
            if (BattleInProgress)
            {
                return LocalizedStringID.Battle_Message_ArmyOccupied;
            }
            return LocalizedStringID.None;
        }

        /// <summary>
        /// Each amount goes through AddPlayerResource, so caps apply and zero or negative amounts
        /// are skipped.
        /// </summary>
        protected void AddResources(ConstructionCost cost)
        {
            AddPlayerResource(ResourceType.Gold, cost.Gold);
            AddPlayerResource(ResourceType.Silver, cost.Silver);
            AddPlayerResource(ResourceType.Food, cost.Food);
            AddPlayerResource(ResourceType.Stone, cost.Stone);
            AddPlayerResource(ResourceType.Wood, cost.Wood);
            AddPlayerResource(ResourceType.CraftingMaterial, cost.CraftingMaterial);
            AddPlayerResource(ResourceType.SilverBracelets, cost.SilverBracelet);
        }

        protected MasterEffectType MasterEffectForMasterType(MasterType masterType)
        {
            return masterType == MasterType.None ? MasterEffectType.None : MasterTypeDetails(masterType).EffectType;
        }

        /// <summary>
        /// Effect types not listed here throw, so a new MasterEffectType must be added to one of
        /// the groups before ActiveGlobalMasterEffects meets it.
        /// </summary>
        protected bool IsMasterEffectGlobal(MasterEffectType effectType)
        {
            switch (effectType)
            {
                // Global
                case MasterEffectType.IncreasedReinforcePower:
                case MasterEffectType.IncreaseQuarryLimit:
                case MasterEffectType.IncreaseFarmLimit:
                case MasterEffectType.IncreaseWoodcutterLimit:
                case MasterEffectType.SilverChanceWhenFishing:
                case MasterEffectType.IncreasedFoodFromDeer:
                    return true;

                // Non-Global
                case MasterEffectType.IncreasedBuildingRank:
                case MasterEffectType.PowerCooldownReduction:
                case MasterEffectType.SuperiorPowerCooldownReduction:
                case MasterEffectType.IncreasedCollectionBasedOnProximity:
                case MasterEffectType.AdditionalMilitaryWorkers:
                case MasterEffectType.IncreasedFindRocksChance:
                case MasterEffectType.IncreasedFoodFromFishing:
                case MasterEffectType.RemoveHousingHeightRestrictionsInProximity:
                case MasterEffectType.ChanceToGatherSilverInsteadOfWood:
                case MasterEffectType.ConnectedHarboursAlsoConnectCities:
                case MasterEffectType.SkilledWorkerChanceInAdjacentHousing:
                case MasterEffectType.SaxonMercsToPictWarriors:
                case MasterEffectType.DoubleGoldForAdjacentTaverns:
                case MasterEffectType.NewRecruitsStartWithXP:
                case MasterEffectType.LifeExtendedForAdjacentWorkers:
                case MasterEffectType.FasterGatheringWithin5Hexes:
                case MasterEffectType.ChurchProximityHealCostReduction:
                case MasterEffectType.GoldPercentageGiftedToFriends:
                case MasterEffectType.FarmsCropConsideredAtWater:
                case MasterEffectType.HonourGainForFastAnimalTracking:
                case MasterEffectType.BonusCraftingMaterials:
                case MasterEffectType.GoldFindChanceWhenFishing:
                case MasterEffectType.GamblingReset:
                case MasterEffectType.AdjacentWorkersLiveLonger:
                case MasterEffectType.IncreaseTavernGoldChance:
                case MasterEffectType.IncreaseUnitXPFromBattles:
                case MasterEffectType.IncreaseAdjacentProducerOutput:
                case MasterEffectType.IncreasedCoalSilverGoldChance:
                case MasterEffectType.AllWheatFieldsConsideredFertile:
                case MasterEffectType.IncreasedGrazerFarmRange:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException("IsMasterEffectGlobal " + effectType + " not recognised!");
            }
        }

        /// <summary>
        /// The input is a group count, then for each group an action count followed by that many
        /// records. A RepairBarricades record is skipped by discarding the rest of its line, and a
        /// None record carries only coordinates and removes the cell's whole list. The CellAction
        /// constructor reads all other records.
        /// </summary>
        protected virtual void InitialiseNonExclusiveCellActions(TextReader reader, bool serverData = false)
        {
            int nonExclusiveCount = int.Parse(ParsingHelpers.ReadWord(reader));
            for (int i = 0; i < nonExclusiveCount; ++i)
            {
                int cellActionCount = int.Parse(ParsingHelpers.ReadWord(reader));
                bool clearedCellActions = false;
                for (int a = 0; a < cellActionCount; ++a)
                {
                    string cellActionString = ParsingHelpers.ReadWord(reader);
                    if (cellActionString == "RepairBarricades")
                    {
                        reader.ReadLine();
                        continue;
                    }
                    CellActionType actionType = (CellActionType)Enum.Parse(typeof(CellActionType), cellActionString);
                    if (actionType == CellActionType.None)
                    {
                        int clearActionX = int.Parse(ParsingHelpers.ReadWord(reader));
                        int clearActionY = int.Parse(ParsingHelpers.ReadWord(reader));
                        GridCell clearCell = HexGrid.GetCell(clearActionX, clearActionY);
                        m_nonExclusiveCellActions.Remove(clearCell);
                        OnCellActionsChanged(clearCell);
                    }
                    else
                    {
                        CellAction action = CreateCellAction(actionType, reader, serverData);
                        // When the group's first action is also its first record, it replaces any
                        // existing list for its target cell, so each group stands for a cell's
                        // full list; later actions in the group append. If an earlier record in
                        // the group was skipped, the existing list is kept and appended to.
                        if (!clearedCellActions)
                        {
                            if (!m_nonExclusiveCellActions.ContainsKey(action.TargetCell))
                            {
                                m_nonExclusiveCellActions.Add(action.TargetCell, new List<CellAction>());
                            }
                            else if (a == 0)
                            {
                                m_nonExclusiveCellActions[action.TargetCell] = new List<CellAction>();
                            }
                            clearedCellActions = true;
                        }
                        m_nonExclusiveCellActions[action.TargetCell].Add(action);
                        OnCellActionsChanged(action.TargetCell);
                    }
                }
            }
        }

        /// <summary>
        /// The input is a count followed by records. A None record with coordinates removes the
        /// cell's action, and any other record replaces whatever action the cell held. Both
        /// exclusive serializers write this format.
        /// </summary>
        protected virtual void InitialiseExclusiveCellActions(TextReader reader, bool serverData = false)
        {
            int exclusiveCount = int.Parse(ParsingHelpers.ReadWord(reader));
            for (int i = 0; i < exclusiveCount; ++i)
            {
                CellActionType actionType = (CellActionType)Enum.Parse(typeof(CellActionType), ParsingHelpers.ReadWord(reader));
                if (actionType == CellActionType.None)
                {
                    int clearActionX = int.Parse(ParsingHelpers.ReadWord(reader));
                    int clearActionY = int.Parse(ParsingHelpers.ReadWord(reader));
                    GridCell clearCell = HexGrid.GetCell(clearActionX, clearActionY);
                    m_exclusiveCellActions.Remove(clearCell);
                    OnCellActionsChanged(clearCell);
                }
                else
                {
                    CellAction action = CreateCellAction(actionType, reader, serverData);
                    if (!m_exclusiveCellActions.ContainsKey(action.TargetCell))
                    {
                        m_exclusiveCellActions.Add(action.TargetCell, action);
                    }
                    else
                    {
                        m_exclusiveCellActions[action.TargetCell] = action;
                    }
                    OnCellActionsChanged(action.TargetCell);
                }
            }
        }

        /// <summary>
        /// Called after every add, replace or removal made while reading actions; the base does
        /// nothing.
        /// </summary>
        protected virtual void OnCellActionsChanged(GridCell cell)
        {
        }

        /// <summary>
        /// The old timers are dropped first; a repeated unit ID in the input makes Dictionary.Add
        /// throw.
        /// </summary>
        protected virtual void InitialiseUnitsHealingTimers(TextReader reader)
        {
            UnitsHealingTimers.Clear();
            int healingCount = int.Parse(ParsingHelpers.ReadWord(reader));
            for (int i = 0; i < healingCount; ++i)
            {
                int unitId = int.Parse(ParsingHelpers.ReadWord(reader));
                EventTimer timer = EventTimer.Initialise(reader);
                UnitsHealingTimers.Add(unitId, timer);
            }
        }

        /// <summary>
        /// Writes every action in full with no diffing, each line prefixed; the count line ends
        /// with a space.
        /// </summary>
        protected void SerializeServerExclusiveCellActions(TextWriter writer, string prefix)
        {
            writer.WriteLine(prefix + m_exclusiveCellActions.Count + " ");
            foreach (CellAction value in m_exclusiveCellActions.Values)
            {
                writer.WriteLine(prefix + value.Serialize(true));
            }
        }

        /// <summary>
        /// Cells whose action has gone since the last call lose their snapshot and are sent as a
        /// None record with coordinates.
        /// </summary>
        protected string SerializeClientExclusiveCellActions(bool readableMessages)
        {
            List<CellAction> dirtyExclusiveActions = new List<CellAction>();
            List<GridCell> cellsThatHaveFinished = new List<GridCell>();
            foreach (var lastAction in m_lastExclusiveCellActions)
            {
                if (!m_exclusiveCellActions.ContainsKey(lastAction.Key))
                {
                    cellsThatHaveFinished.Add(lastAction.Key);
                }
            }
            foreach (GridCell cell in cellsThatHaveFinished)
            {
                m_lastExclusiveCellActions.Remove(cell);
            }
            foreach (var currentAction in m_exclusiveCellActions)
            {
                // A cell never sent before is snapshotted and sent whole.
                if (!m_lastExclusiveCellActions.ContainsKey(currentAction.Key))
                {
                    m_lastExclusiveCellActions.Add(currentAction.Key, new CellActionSerializationHistory(currentAction.Value));
                    dirtyExclusiveActions.Add(currentAction.Value);
                    continue;
                }
                CellActionSerializationHistory currentActionHistory = new CellActionSerializationHistory(currentAction.Value);
                CellActionSerializationHistory lastActionHistory = m_lastExclusiveCellActions[currentAction.Key];
                // A cell is resent when any timer in its chain is flagged dirty, the paused state
                // changed, the elapsed time went backwards, or the text without timers changed.
                // Unchanged cells keep their old snapshot, so later calls still compare against
                // what was last sent.
                bool dirty = currentActionHistory.DirtyForClient ||
                    lastActionHistory.Paused != currentActionHistory.Paused ||
                    lastActionHistory.SecondsPassed > currentActionHistory.SecondsPassed ||
                    // Or the text has changed
                    lastActionHistory.Text != currentActionHistory.Text;
                if (dirty)
                {
                    currentActionHistory.DirtyForClient = false;
                    m_lastExclusiveCellActions[currentAction.Key] = currentActionHistory;
                    dirtyExclusiveActions.Add(currentAction.Value);
                }
            }

            // The output is the total record count, then the changed actions, then the None
            // records; null means there is nothing to send.
            int total = dirtyExclusiveActions.Count + cellsThatHaveFinished.Count;
            if (total == 0)
            {
                return null;
            }

            StringBuilder messageBuilder = new StringBuilder();
            messageBuilder.AppendLine(total.ToString());
            foreach (CellAction cellAction in dirtyExclusiveActions)
            {
                messageBuilder.AppendLine(cellAction.Serialize(readableMessages));
            }
            foreach (GridCell cell in cellsThatHaveFinished)
            {
                messageBuilder.AppendLine(CellActionType.None + " " + cell.X + " " + cell.Y);
            }
            return messageBuilder.ToString();
        }

        /// <summary>
        /// Writes a full dump: the cell count, then for each cell its action count and each action.
        /// </summary>
        protected void SerializeServerNonExclusiveCellActions(TextWriter writer, string prefix)
        {
            writer.WriteLine(prefix + m_nonExclusiveCellActions.Count);
            foreach (List<CellAction> value in m_nonExclusiveCellActions.Values)
            {
                writer.WriteLine(prefix + value.Count);
                foreach (CellAction item in value)
                {
                    writer.WriteLine(prefix + item.Serialize(true));
                }
            }
        }

        /// <summary>
        /// Finished cells are those dropped from the map and those whose list is now empty; their
        /// snapshots are removed.
        /// </summary>
        protected string SerializeClientNonExclusiveCellActions(bool readableMessages)
        {
            List<List<CellAction>> dirtyNonExclusiveActions = new List<List<CellAction>>();
            List<GridCell> cellsThatHaveFinished = new List<GridCell>();
            foreach (var lastAction in m_lastNonExclusiveCellActions)
            {
                if (!m_nonExclusiveCellActions.ContainsKey(lastAction.Key))
                {
                    cellsThatHaveFinished.Add(lastAction.Key);
                }
            }
            foreach (var currentAction in m_nonExclusiveCellActions)
            {
                if (currentAction.Value.Count == 0)
                {
                    cellsThatHaveFinished.Add(currentAction.Key);
                }
            }
            foreach (GridCell cell in cellsThatHaveFinished)
            {
                m_lastNonExclusiveCellActions.Remove(cell);
            }
            foreach (var currentAction in m_nonExclusiveCellActions)
            {
                if (currentAction.Value.Count == 0)
                {
                    // Handled above, since we don't want to clear it yet, just tell the client to clear it
                    continue;
                }

                List<CellActionSerializationHistory> actionList = new List<CellActionSerializationHistory>();
                foreach (CellAction action in currentAction.Value)
                {
                    CellActionSerializationHistory a = new CellActionSerializationHistory(action);
                    actionList.Add(a);
                }
                var currentActionCollectionHistory = new NonExclusiveCellActionSerializationHistory(actionList);

                // See if the collections have changed
                if (!m_lastNonExclusiveCellActions.ContainsKey(currentAction.Key))
                {
                    m_lastNonExclusiveCellActions.Add(currentAction.Key, currentActionCollectionHistory);
                    dirtyNonExclusiveActions.Add(currentAction.Value);
                    continue;
                }
                NonExclusiveCellActionSerializationHistory lastActionHistory = m_lastNonExclusiveCellActions[currentAction.Key];

                // Lists are compared as a whole. A change in count or combined text, or any entry
                // that is dirty, changed pause state or went backwards in time, resends the full
                // list.
                bool dirty = lastActionHistory.Actions.Count != actionList.Count ||
                    currentActionCollectionHistory.Text != lastActionHistory.Text;

                if (!dirty)
                {
                    for (int i = 0; i < actionList.Count; i++)
                    {
                        // These are part of a collected set, so any of these changing means we need to update the whole shebang
                        // Check for any difference in the actions, or if they're running ahead of schedule
                        if (actionList[i].DirtyForClient ||
                            lastActionHistory.Actions[i].Paused != actionList[i].Paused ||
                            lastActionHistory.Actions[i].SecondsPassed > actionList[i].SecondsPassed)
                        {
                            dirty = true;
                            break;
                        }
                    }
                }

                if (dirty)
                {
                    foreach (var item in actionList)
                    {
                        // Once the entire set has been sent to the client, we turn off all dirty flags,
                        // so skipping sending the whole set doesn't toggle this flag "on".
                        item.DirtyForClient = false;
                    }
                    m_lastNonExclusiveCellActions[currentAction.Key] = currentActionCollectionHistory;
                    dirtyNonExclusiveActions.Add(currentAction.Value);
                }
            }

            int total = dirtyNonExclusiveActions.Count + cellsThatHaveFinished.Count;
            if (total == 0)
            {
                return null;
            }

            StringBuilder messageBuilder = new StringBuilder();
            messageBuilder.AppendLine(total.ToString());
            // Each cleared cell is written as a one-record group, so
            // InitialiseNonExclusiveCellActions reads it with the same loop as a real list.
            foreach (GridCell cell in cellsThatHaveFinished)
            {
                // 1 is a flag to check client side that there's no other dirty lists
                messageBuilder.AppendLine("1 " + CellActionType.None + " " + cell.X + " " + cell.Y);
            }
            foreach (List<CellAction> cellActions in dirtyNonExclusiveActions)
            {
                messageBuilder.AppendLine(cellActions.Count.ToString());
                foreach (CellAction cellAction in cellActions)
                {
                    messageBuilder.AppendLine(cellAction.Serialize(readableMessages));
                }
            }
            return messageBuilder.ToString();
        }

        /// <summary>
        /// A snapshot of one action chain, taken when constructed. Text, SecondsPassed and Paused
        /// are fixed at that moment, while DirtyForClient reads and writes the live timers.
        /// </summary>
        protected class CellActionSerializationHistory
        {
            private readonly CellAction m_action;

            public CellActionSerializationHistory(CellAction action)
            {
                m_action = action;
                Text = action.SerializeWithoutTimer();
                SecondsPassed = action.EventTimer.SecondsPassed;
                Recurring = action.TimerType == TimerType.Recurring;
                Paused = action.IsPaused;
            }

            public string Text { get; private set; }
            public float SecondsPassed { get; private set; }
            public bool Recurring { get; private set; }
            public bool Paused { get; private set; }
            public bool DirtyForClient
            {
                get
                {
                    for (CellAction action = m_action; action != null; action = action.ChildAction)
                    {
                        if (action.EventTimer.DirtyForClient)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                set
                {
                    // Setting true flags only the top-level timer; clearing resets every timer
                    // down the chain, which matches the getter reading the whole chain.
                    if (value)
                    {
                        m_action.EventTimer.DirtyForClient = true;
                    }
                    else
                    {
                        for (CellAction action = m_action; action != null; action = action.ChildAction)
                        {
                            action.EventTimer.DirtyForClient = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Text is the entry count followed by every entry's text, e.g. two entries with texts A
        /// and B give "2AB".
        /// </summary>
        protected class NonExclusiveCellActionSerializationHistory
        {
            public NonExclusiveCellActionSerializationHistory(List<CellActionSerializationHistory> actions)
            {
                Actions = actions;
                Text = actions.Count.ToString();
                foreach (CellActionSerializationHistory action in actions)
                {
                    Text += action.Text;
                }
            }
            public string Text { get; private set; }
            public List<CellActionSerializationHistory> Actions { get; private set; }
        }

        private CellAction CreateCellAction(CellActionType cellActionType, TextReader reader, bool serverData = false)
        {
            return new CellAction(this, cellActionType, reader, serverData);
        }

        /// <summary>
        /// Outposts use the configured outpost cap; other modes use NormalRealmCommonResourceLimit.
        /// </summary>
        private int CommonResourceLimit
        {
            get
            {
                return RealmMode == RealmModeType.Outpost ? BattleSystemSettings.OutpostSettings.ResourceCap : NormalRealmCommonResourceLimit;
            }
        }

        /// <summary>
        /// Produces the type name, the amount and a trailing space, e.g. "Wood 250 ".
        /// </summary>
        private string SerializeResource(ResourceType resourceType)
        {
            int resourceIndex = (int)resourceType;
             return resourceType + " " + m_playerResources[resourceIndex] + " ";
        }

        /// <summary>
        /// Gold is written last and only on request; DeserializeResources must be called with the
        /// same flag.
        /// </summary>
        protected string SerializeResources(bool includeGold)
        {
            string resourceString = string.Empty;
            resourceString += SerializeResource(ResourceType.Food);
            resourceString += SerializeResource(ResourceType.Stone);
            resourceString += SerializeResource(ResourceType.Silver);
            resourceString += SerializeResource(ResourceType.Wood);
            resourceString += SerializeResource(ResourceType.CraftingMaterial);
            resourceString += SerializeResource(ResourceType.SilverBracelets);
            if (includeGold)
            {
                resourceString += SerializeResource(ResourceType.Gold);
            }
            return resourceString;
        }

        /// <summary>
        /// Reads 6 pairs, or 7 with gold. Each pair names its type, so the order of pairs does not
        /// matter, but the count must match how the data was written.
        /// </summary>
        protected void DeserializeResources(TextReader reader, bool includeGold)
        {
            int i = 0;
            while (i < (includeGold ? 7 : 6))
            {
                ResourceType resourceType = (ResourceType)Enum.Parse(typeof(ResourceType), ParsingHelpers.ReadWord(reader));
                int resourceIndex = (int)resourceType;
                m_playerResources[resourceIndex] = int.Parse(ParsingHelpers.ReadWord(reader));
                ++i;
            }
        }

        protected string SerializeAvatarSettings(bool serverSave)
        {
            return m_avatarSettings.Serialize(serverSave);
        }

        protected void DeserializeAvatarSettings(TextReader reader)
        {
            m_avatarSettings = new AvatarSettings(this, reader);
        }

        /// <summary>
        /// A missing church is written as -1 -1; reading passes the coordinates back through
        /// HexGrid.GetCell.
        /// </summary>
        protected string SerializePledging()
        {
            int churchCellX = PledgingChurchCell != null ? PledgingChurchCell.X : -1;
            int churchCellY = PledgingChurchCell != null ? PledgingChurchCell.Y : -1;
            return churchCellX + " " + churchCellY + " " + PledgeCount;
        }

        protected void DeserializePledging(TextReader reader)
        {
            int churchCellX = int.Parse(ParsingHelpers.ReadWord(reader));
            int churchCellY = int.Parse(ParsingHelpers.ReadWord(reader));
            PledgeCount = int.Parse(ParsingHelpers.ReadWord(reader));
            PledgingChurchCell = HexGrid.GetCell(churchCellX, churchCellY);
        }

        protected string SerializePreviousDecadePledging()
        {
            int churchCellX = PreviousDecadePledgingCell != null ? PreviousDecadePledgingCell.X : -1;
            int churchCellY = PreviousDecadePledgingCell != null ? PreviousDecadePledgingCell.Y : -1;
            return churchCellX + " " + churchCellY;
        }

        protected void DeserializePreviousDecadePledging(TextReader reader)
        {
            int churchCellX = int.Parse(ParsingHelpers.ReadWord(reader));
            int churchCellY = int.Parse(ParsingHelpers.ReadWord(reader));
            PreviousDecadePledgingCell = HexGrid.GetCell(churchCellX, churchCellY);
        }

        protected virtual void DeserializeBattleStatsTracker(TextReader reader)
        {
            m_battleStatsTracker = new BattleStatsTracker(reader);
        }

        /// <summary>
        /// Writes the count, then each unit ID followed by its serialized timer, the format
        /// InitialiseUnitsHealingTimers reads.
        /// </summary>
        protected string SerializeUnitsHealingTimers(bool serverSave)
        {
            string serializedHealingTimers = UnitsHealingTimers.Count + " ";
            foreach (var pair in UnitsHealingTimers)
            {
                serializedHealingTimers += pair.Key + " " + EventTimer.Serialize(pair.Value, serverSave);
            }
            return serializedHealingTimers;
        }

        /// <summary>
        /// Clears the set, then reads a count and that many coordinate pairs; the market and cattle
        /// farm readers below work the same way.
        /// </summary>
        protected void DeserializeConstructedCastles(TextReader reader)
        {
            m_constructedCastles.Clear();
            int castleCount = int.Parse(ParsingHelpers.ReadWord(reader));
            for (int i = 0; i < castleCount; ++i)
            {
                int x = int.Parse(ParsingHelpers.ReadWord(reader));
                int y = int.Parse(ParsingHelpers.ReadWord(reader));
                m_constructedCastles.Add(HexGrid.GetCell(x, y));
            }
        }

        protected void DeserializeConstructedMarkets(TextReader reader)
        {
            m_constructedMarkets.Clear();
            int marketCount = int.Parse(ParsingHelpers.ReadWord(reader));
            for (int i = 0; i < marketCount; ++i)
            {
                int x = int.Parse(ParsingHelpers.ReadWord(reader));
                int y = int.Parse(ParsingHelpers.ReadWord(reader));
                m_constructedMarkets.Add(HexGrid.GetCell(x, y));
            }
        }

        protected void DeserializeConstructedCattleFarms(TextReader reader)
        {
            m_constructedCattleFarms.Clear();
            int cattleFarmCount = int.Parse(ParsingHelpers.ReadWord(reader));
            for (int i = 0; i < cattleFarmCount; ++i)
            {
                int x = int.Parse(ParsingHelpers.ReadWord(reader));
                int y = int.Parse(ParsingHelpers.ReadWord(reader));
                m_constructedCattleFarms.Add(HexGrid.GetCell(x, y));
            }
        }

        /// <summary>
        /// Each military building type maps to a fixed list of unit types; any other cell type
        /// gives an empty list.
        /// </summary>
        protected List<UnitType> GetAvailableMilitaryUnitsOfCell(int cellX, int cellY)
        {
            List<UnitType> unitTypes = new List<UnitType>();
            GridCell cell = HexGrid.GetCell(cellX, cellY);
            switch (cell.CellType)
            {
                case GridCellType.Barracks:
                    unitTypes.Add(UnitType.Swordsmen);
                    unitTypes.Add(UnitType.Macemen);
                    unitTypes.Add(UnitType.Axemen);
                    unitTypes.Add(UnitType.Spearmen);
                    break;
                case GridCellType.VikingBarracks:
                    unitTypes.Add(UnitType.VikingHunters);
                    unitTypes.Add(UnitType.VikingArchers);
                    unitTypes.Add(UnitType.VikingAxemen);
                    unitTypes.Add(UnitType.VikingLords);
                    unitTypes.Add(UnitType.VikingSwordsmen);
                    break;
                case GridCellType.KnightsQuarters:
                    unitTypes.Add(UnitType.LongswordKnights);
                    unitTypes.Add(UnitType.GreatswordKnights);
                    unitTypes.Add(UnitType.GreataxeKnights);
                    break;
                case GridCellType.Stables:
                    unitTypes.Add(UnitType.LightCavalry);
                    unitTypes.Add(UnitType.MediumCavalry);
                    unitTypes.Add(UnitType.KnightsCavalry);
                    break;
                case GridCellType.ArcheryRange:
                    unitTypes.Add(UnitType.LongbowArchers);
                    unitTypes.Add(UnitType.CompositeBowArchers);
                    unitTypes.Add(UnitType.Crossbowmen);
                    unitTypes.Add(UnitType.JavelinThrowers);
                    break;
                case GridCellType.Workshop:
                    unitTypes.Add(UnitType.Ballista);
                    unitTypes.Add(UnitType.Mangonel);
                    unitTypes.Add(UnitType.Trebuchet);
                    break;
            }
            return unitTypes;
        }
    }
}
