/*
 * Defines the per-cell structure logic of the realm grid and the table that decides which setup
 * data each cell type gets. SharedStructure wraps one GridCell and the RealmState. It answers
 * whether the structure is active, which cells it may propagate into, collect from, wall off or
 * path to, and which actions it currently runs. Capability queries go from CapabilityActionCells
 * through CanBeginCollecting into the area builders, which filter cells with CanActOnCell.
 * StructureStateSetups turns a cell type into a bit mask and creates only the matching setup
 * wrappers, each reading from one StructureSetup. InitialDigCount and
 * GetPropagationCellsAndDistances share Propagator.PropagationRange, with the dig count in bits
 * 8-15 and the range in the low byte.
 */
using KingdomsRealm;
using System;
using System.Collections.Generic;
using System.IO;

namespace KingdomsRealm {
/// <summary>
/// Base for every structure placed on a cell. GridCell and RealmState are fixed by the constructor.
/// Common state is always created, but the other state fields stay null until derived code assigns
/// them, so accessors such as Propagator or Producer can return null.
/// </summary>
public abstract class SharedStructure {
    public const int MaxUpgradeRanks    = 3;
    public const int MaxWaterDistanceBonus = 5;
    public const float CellNavigationTime = 4.0f;

    public const int CathedralProgressionIndex = 999;

    /// <summary>
    /// Keeps a count in bits 8-15 of Propagator.PropagationRange, so it needs a non-null Propagator
    /// state and can only hold 0-255. The getter shifts right by 8 and keeps one byte.
    /// </summary>
    public int InitialDigCount {
        get { return (Propagator.PropagationRange >> 8) & 0xFF; }
        set {
            // Bits 8-15 are cleared before the OR, otherwise bits of the old count would mix with
            // the new one. Example: range 0x0203 set to 5 becomes 0x0503. Setting 300 (0x12C)
            // keeps only 0x2C00 after the mask, so reading it back gives 44.
            Propagator.PropagationRange &= ~0xFF00;
            Propagator.PropagationRange |= ((value << 8) & 0xFF00);
        }
    }

    /// <summary>
    /// By default a structure can be upgraded exactly when it is active; derived classes may
    /// override this.
    /// </summary>
    public virtual bool Upgradable {
        get { return Active; }
    }

    /// <summary>
    /// The branches are checked in order, and the first match decides. A harbour only needs water,
    /// a season other than winter, and no ruin, so it ignores invader locks, fire and demolition. A
    /// cattle farm with no connected path neighbours is always inactive. A raising or lowering cell
    /// is always active. Every other cell must be free of all listed hazards, and a flooded cell
    /// counts only if it is a bridge or a raider camp.
    /// </summary>
    public virtual bool Active {
        get {
            if(GridCell.CellType == GridCellType.Harbour) {
                return GridCell.HasWater && RealmState.Season != SeasonType.Winter
                    && !GridCell.IsRuined && !GridCell.IsBeingRuined;
            } else if(GridCell.CellType == GridCellType.CattleFarm && !GridCell.HasConnectedPathNeighbours) {
                return false;
            } else if(GridCell.IsRaiseLower) {
                return true;
            } else {
                return !GridCell.HasInvaderLock
                    && !GridCell.IsBeingDemolished
                    && !GridCell.IsBeingBurnt && !GridCell.IsBurnt
                    && !GridCell.IsRuined && !GridCell.IsBeingRuined
                    && (!GridCell.IsFlooded || GridCell.IsBridge || GridCell.IsRaiderCamp);
            }
        }
    }

    /// <summary>
    /// Uses the virtual Active, so any override of Active also changes propagation. Nothing
    /// propagates in winter.
    /// </summary>
    public bool CanPropagate {
        get {
            return GridCell.IsPropagator && Active
                && RealmState.Season != SeasonType.Winter;
        }
    }

    public virtual bool PropagationLimitedToSameLevel {
        get { return false; }
    }

    /// <summary>
    /// Base timings are zero and the attack and master hooks do nothing; derived structures
    /// override what they need.
    /// </summary>
    public virtual float ExtractionTime(SeasonType season, GridCellType depositType = GridCellType.None) { return 0.0f; }
    public virtual float ProspectTime(SeasonType season) { return 0.0f; }
    public virtual void OnRaidersOrInvadersStartedAttacking() {}
    public virtual void OnRaidersOrInvadersStoppedAttacking() {}

    public virtual void OnMasterUnassigned(MasterType masterType) {}
    public virtual void OnMasterAssigned(MasterType masterType) {}

    /// <summary>
    /// Only taverns give a chance. The town's tavern connection count is capped at 5 and then
    /// multiplied by tier + 1. A matching master effect adds that percentage of the result,
    /// truncated toward zero. Example: 7 connections at tier 1 gives 5 * 2 = 10; with a 25 effect
    /// value, 10 + (int)2.5 = 12. The out value is always set, and is 0 for non-taverns.
    /// </summary>
    public int TavernProductionGoldChancePercent(int tier, out int connectionCount) {
        if(GridCell.IsTavern) {
            connectionCount = RealmState.TownsTavernConnectionCount(GridCell.TownCastleCell);
            var percentage = Math.Min(5, connectionCount);
            percentage *= tier + 1;
            if(GridCell.AssignedMasterEffectType == MasterEffectType.IncreaseTavernGoldChance) {
                percentage += (int)(percentage * (GridCell.AssignedMasterEffectValue / 100.0f));
            }
            return percentage;
        } else {
            connectionCount = 0;
            return 0;
        }
    }

    /// <summary>
    /// Copies the in-range cells into a list and filters it in place. A cell is kept only if it is
    /// dry, not invader-locked, of clear, forest or crop type, and has no neighbouring water cell
    /// that is still locked. An empty range gives an empty list.
    /// </summary>
    public List<GridCell> GetValidDigsiteCells(int range) {
        var cells = new List<GridCell>(GridCell.GetCellsInRange(range, false).Keys);
        var i = 0;
        while(i < cells.Count) {
            var cell = cells[i];
            var valid = !cell.HasWater && !cell.HasInvaderLock
                && (cell.IsClearType || cell.IsForestType || cell.IsCropType);
            if(!valid) {
                // RemoveAt shifts the next cell into slot i, so the loop continues without
                // incrementing; i advances only when a cell is kept.
                cells.RemoveAt(i);
                continue;
            }

            // Don't allow access if any neighbouring water tile is still locked
            var invalid = false;
            foreach(var neighbour in cell.Neighbours) {
                if(neighbour.HasWater && !neighbour.IsUnlocked) {
                    invalid = true;
                    break;
                }
            }
            if(invalid) {
                cells.RemoveAt(i);
                continue;
            }

            ++i;
        }

        return cells;
    }

    public GridCell GridCell { get; private set; }
    protected RealmState RealmState { get; private set; }

    public CommonState Common { get { return m_commonState; } }
    public ExtractableState Extractable { get { return m_extractableState; } }
    public ConstructableState Constructable { get { return m_constructableState; } }
    public CollectorState Collector { get { return m_collectorState; } }
    public PropagatorState Propagator { get { return m_propagatorState; } }
    public ProducerState Producer { get { return m_producerState; } }
    public TownCastleState TownCastle { get { return m_townCastleState; } }
    public TownBuildingState TownBuilding { get { return m_townBuildingState; } }
    public PathState Path { get { return m_pathState; } }

    /// <summary>
    /// Common is the only state created here. The others are protected so derived classes can fill
    /// them when their states are initialised.
    /// </summary>
    protected readonly CommonState m_commonState = new CommonState();
    protected ExtractableState m_extractableState;
    protected CollectorState m_collectorState;
    protected ConstructableState m_constructableState;
    protected ProducerState m_producerState;
    protected PropagatorState m_propagatorState;
    protected TownCastleState m_townCastleState;
    protected TownBuildingState m_townBuildingState;
    protected PathState m_pathState;

    protected SharedStructure(RealmState realmState, GridCell gridCell) {
        RealmState = realmState;
        GridCell = gridCell;
    }

    public abstract int UpgradeSeconds(int tier);

    /// <summary>
    /// Sheep and cattle farms gather their trading, skinning, shearing and butchering actions.
    /// Every other structure gathers collecting, digging and extracting actions. Rushed actions are
    /// dropped unless includeRushed is true.
    /// </summary>
    public List<CellAction> GetCellActiveCapabilityActions(bool includeRushed = false) {
        List<CellAction> actions;
        if(GridCell.IsSheepFarm || GridCell.IsCattleFarm) {
            actions = RealmState.GetCellActionsInvolving(GridCell, CellActionType.Trading);
            actions.AddRange(RealmState.GetCellActionsInvolving(GridCell, CellActionType.Skinning));
            actions.AddRange(RealmState.GetCellActionsInvolving(GridCell, CellActionType.Shearing));
            actions.AddRange(RealmState.GetCellActionsInvolving(GridCell, CellActionType.Butchering));
        } else {
            actions = RealmState.GetCellActionsInvolving(GridCell, CellActionType.Collecting);
            actions.AddRange(RealmState.GetCellActionsInvolving(GridCell, CellActionType.Digging));
            actions.AddRange(RealmState.GetCellActionsInvolving(GridCell, CellActionType.Extracting));
        }

        if(!includeRushed) {
            // Removal happens while iterating a copy, because removing from the list being
            // enumerated would throw.
            var actionsCopy = new List<CellAction>(actions);
            foreach(var action in actionsCopy) {
                if(action.Rushed) {
                    actions.Remove(action);
                }
            }
        }

        return actions;
    }

    /// <summary>
    /// Free action slots: ActiveActionsLimit minus the current unrushed actions. Rushed actions
    /// never use a slot. Example: limit 3 with two unrushed actions gives 1. The result is negative
    /// if more unrushed actions exist than the limit. Inactive cells and non-collectors return 0.
    /// This uses GridCell.Active, not this class's Active.
    /// </summary>
    public int AvailableCollectionCount {
        get {
            if(!GridCell.Active || !GridCell.IsCollector) { return 0; }

            var actions = GetCellActiveCapabilityActions(false);
            var unrushed = 0;
            foreach(var action in actions) {
                if(!action.Rushed) { ++unrushed; }
            }

            return GridCell.ActiveActionsLimit - unrushed;
        }
    }

    /// <summary>
    /// Harbours can never expand. A castle expands for itself, and any other structure expands for
    /// its owning town. The town must exist, have building slots left, and have the target within
    /// MaxCityRange for its tier.
    /// </summary>
    public virtual bool CanExpandInto(GridCell targetCell) {
        if(GridCell.IsHarbour) { return false; }

        var targetTown = GridCell.IsCastle ? GridCell : GridCell.TownCastleCell;
        return targetTown != null && targetTown.TownBuildingsRemaining > 0
            && targetCell.DistanceTo(targetTown) <= RealmState.MaxCityRange(targetTown.Tier);
    }

    /// <summary>
    /// Returns the candidate cells for spreading, each with its distance from GetCellsInRange. A
    /// candidate must be a clear, non-sand cell without grazers, dry, not burning, without active
    /// pickups, and fertile. When sameLevel is true it must also be on this cell's level.
    /// Non-propagators get an empty dictionary.
    /// </summary>
    public Dictionary<GridCell, int> GetPropagationCellsAndDistances(bool sameLevel) {
        var cellsAndDistances = new Dictionary<GridCell, int>();
        if(GridCell.IsPropagator) {
            // Only the low byte of PropagationRange is the range, because bits 8-15 hold the dig
            // count stored by InitialDigCount.
            var possibleCellsAndDistances = GridCell.GetCellsInRange(Propagator.PropagationRange & 0xFF, false);
            // With this master effect, fertility is not checked, so every clear cell that passes
            // the other filters qualifies.
            var treatWheatFarmFieldsAsFertile = GridCell.AssignedMasterEffectType == MasterEffectType.AllWheatFieldsConsideredFertile;
            foreach(var cell in possibleCellsAndDistances.Keys) {
                if(cell.HasGrazers || !cell.IsClearType || cell.IsSand) { continue; }

                if(!sameLevel || cell.Level == GridCell.Level) {
                    if(!cell.HasWater && !cell.IsBeingBurnt && !cell.HasActivePickups) {
                        if(treatWheatFarmFieldsAsFertile || cell.IsFertile) {
                            cellsAndDistances.Add(cell, possibleCellsAndDistances[cell]);
                        }
                    }
                }
            }
        }

        return cellsAndDistances;
    }

    /// <summary>
    /// Passes the stored realm state and cell to the derived InitialiseStates, which reads its own
    /// states from the reader.
    /// </summary>
    public void DeserializeStates(TextReader textReader) {
        InitialiseStates(RealmState, GridCell, textReader);
    }

    public abstract void InitialiseStates(RealmState realmState, GridCell cell, TextReader reader);

    /// <summary>
    /// Only the listed types must be demolished first. Path, and every type not listed, returns
    /// false.
    /// </summary>
    public static bool MustDemolishBeforeAction(GridCellType type) {
        switch(type) {
            case GridCellType.Base:
            case GridCellType.Farm:
            case GridCellType.WoodCutter:
            case GridCellType.Quarry:
            case GridCellType.Ruins:
            case GridCellType.Market:
            case GridCellType.Blacksmith:
            case GridCellType.Slums:
            case GridCellType.Houses:
            case GridCellType.Mansions:
            case GridCellType.SheepFarm:
            case GridCellType.CattleFarm:
            case GridCellType.Dam:
            case GridCellType.Bridge:
            case GridCellType.Harbour:
            case GridCellType.EnemyTowerBase:
            case GridCellType.EnemyTower: {
                return true;
            }
            case GridCellType.Path: {
                return false;
            }
            default: {
                return false;
            }
        }
    }

    /// <summary>
    /// Power lives only on town building state. Without it, SetPower does nothing, GetPower returns
    /// None and HasPower is false.
    /// </summary>
    public void SetPower(PowerType power) {
        if(m_townBuildingState != null) {
            m_townBuildingState.BuildingPower = power;
        }
    }

    public PowerType GetPower() {
        return m_townBuildingState != null
            ? m_townBuildingState.BuildingPower : PowerType.None;
    }

    /// <summary>
    /// Production needs an active, fully staffed, connected-town structure whose Producer rank is
    /// below MaxRank. It must also not be upgrading, ruined, under construction, flooded, holding
    /// pickups or being demolished. Because of short-circuiting, Producer is read only after Active
    /// and the upgrade check pass. The upgrade out value is ignored.
    /// </summary>
    public virtual bool CanProduce {
        get {
            bool isBeingUpgraded;
            return Active
                && !GridCell.IsBeingUpgraded(out isBeingUpgraded)
                && Producer.Rank < Producer.MaxRank
                && !GridCell.IsRuined && !GridCell.IsBeingConstructed
                && GridCell.IsFullyStaffed
                && !GridCell.IsFlooded && !GridCell.HasActivePickups
                && !GridCell.IsBeingDemolished && GridCell.IsConnectedTown;
        }
    }

    public bool HasPower {
        get {
            return m_townBuildingState != null && m_townBuildingState.BuildingPower != PowerType.None;
        }
    }

    /// <summary>
    /// Returns every cell within CollectionRange with its distance. When collectableOnly is true it
    /// keeps only cells CanActOnCell accepts for the grazer action.
    /// </summary>
    public Dictionary<GridCell, int> GetCapabilityAreaCells(bool collectableOnly, GrazerActionType grazerActionType = GrazerActionType.None) {
        Dictionary<GridCell, int> possibleCellsAndDistances = GridCell.GetCellsInRange(GridCell.CollectionRange, false);
        if(collectableOnly) {
            // The keys are copied first so the dictionary is not changed while its key collection
            // is enumerated.
            List<GridCell> possibleCells = new List<GridCell>(possibleCellsAndDistances.Keys);
            foreach(var cell in possibleCells) {
                if(!CanActOnCell(cell, grazerActionType)) { possibleCellsAndDistances.Remove(cell); }
            }
        }
        return possibleCellsAndDistances;
    }

    /// <summary>
    /// Quarry version of the area: when filtering, a cell must also be an extractable type, and no
    /// grazer action is passed to CanActOnCell.
    /// </summary>
    public Dictionary<GridCell, int> GetQuarrysCapabilityAreaCells(bool collectableOnly) {
        // Get area
        Dictionary<GridCell, int> possibleCellsAndDistances = GridCell.GetCellsInRange(GridCell.CollectionRange, false);
        if(collectableOnly) {
            List<GridCell> possibleCells = new List<GridCell>(possibleCellsAndDistances.Keys);
            foreach(var cell in possibleCells) {
                if(!cell.IsExtractableType || !CanActOnCell(cell)) { possibleCellsAndDistances.Remove(cell); }
            }
        }
        return possibleCellsAndDistances;
    }

    /// <summary>
    /// Distances are dropped. A cell qualifies if it allows tracking, is not being tracked, and
    /// this prey has not already tracked it.
    /// </summary>
    public HashSet<GridCell> GetTrackingAreaCells(SharedHuntingPrey prey) {
        HashSet<GridCell> validCells = new HashSet<GridCell>();
        var possibleCellsAndDistances = GridCell.GetCellsInRange(GridCell.TrackingDistance, false);
        foreach(var cell in possibleCellsAndDistances.Keys) {
            if(cell.CanTrackHere && !cell.IsBeingTracked && !prey.HasTrackedCell(cell)) {
                validCells.Add(cell);
            }
        }
        return validCells;
    }

    /// <summary>
    /// An unrushed request is refused once the unrushed actions reach ActiveActionsLimit, while a
    /// rushed request ignores the limit. The remaining area must still contain a free target.
    /// Example: limit 2, one unrushed action on cell A, and area {A, B}: A is removed, B remains,
    /// and the result is true.
    /// </summary>
    public bool CanBeginCollecting(bool rushed, GrazerActionType grazerCollectionType = GrazerActionType.None) {
        // Ensure valid
        if(!GridCell.Active || !GridCell.IsCollector) { return false; }
        // Get existing collector actions
        List<CellAction> actions = GetCellActiveCapabilityActions(false);
        // Count non-rushed actions
        int unrushedCount = 0;
        foreach(var action in actions) {
            if(!action.Rushed) { ++unrushedCount; }
        }
        if(!rushed && unrushedCount >= GridCell.ActiveActionsLimit) {
            return false;
        }
        // Get area
        Dictionary<GridCell, int> possibleCellsAndDistances = GridCell.IsQuarry
            ? GetQuarrysCapabilityAreaCells(true) : GetCapabilityAreaCells(true, grazerCollectionType);
        // If any cells match the existing collector actions, remove from query
        foreach(var action in actions) {
            if(possibleCellsAndDistances.ContainsKey(action.TargetCell)) {
                possibleCellsAndDistances.Remove(action.TargetCell);
            }
        }
        // If rushed, delete all cells that will be mined
        List<GridCell> possibleCells = new List<GridCell>(possibleCellsAndDistances.Keys);
        if(rushed) {
            foreach(var cell in possibleCells) {
                if(cell.IsExtractableType) {
                    possibleCellsAndDistances.Remove(cell);
                }
            }
        }
        // Return result
        if(possibleCellsAndDistances.Count == 0) { return false; }
        return rushed || unrushedCount < GridCell.ActiveActionsLimit;
    }

    /// <summary>
    /// The shared hazards are checked first. The rest depends on this structure's own cell type,
    /// and any type without a case accepts nothing.
    /// </summary>
    private bool CanActOnCell(GridCell cell, GrazerActionType grazerCollectionType = GrazerActionType.None) {
        // First prune common disqualifiers
        if(cell.IsBeingTracked || cell.HasActivePickups || cell.IsBeingCleared || cell.HasWater || cell.IsBeingBurnt || cell.IsBurnt
            || cell.HasInvaderLock) {
            return false;
        }
        // Validate cell of this capability
        switch(GridCell.CellType) {
            case GridCellType.Farm: {
                return cell.IsCropType && cell.IsCollectable && !cell.IsBeingCollected && !cell.IsBeingDecayed && !cell.HasGrazers;
            }
            // A deposit only has to be free of extraction. Any other cell must be lowerable and
            // not already raising or lowering, being dug or being extracted.
            case GridCellType.Quarry: {
                if(cell.IsDeposit) {
                    return !cell.IsBeingExtracted;
                } else {
                    return cell.CanLower()
                        && !cell.IsRaiseLower
                        && !cell.IsBeingDug
                        && !cell.IsBeingExtracted;
                }
            }
            case GridCellType.WoodCutter: {
                return cell.IsForestType && cell.IsCollectable && !cell.IsBeingCollected;
            }
            // Freezing sheep can only be butchered. Cattle have no freezing check.
            case GridCellType.SheepFarm: {
                return cell.HasSheep && cell.Mobile.CanBeProcessed(grazerCollectionType)
                    && (!cell.Mobile.IsFreezing || grazerCollectionType == GrazerActionType.Butcher)
                    && !cell.Mobile.IsBeingProcessed;
            }
            case GridCellType.CattleFarm: {
                return cell.HasCattle && cell.Mobile.CanBeProcessed(grazerCollectionType)
                    && !cell.Mobile.IsBeingProcessed;
            }
            default: {
                return false;
            }
        }
    }

    /// <summary>
    /// Shear, butcher, skin and trade map to grazer actions, and any other capability maps to None.
    /// Grazer capabilities and harvest, fell, mine and dig are gated by CanBeginCollecting; only
    /// RushedHarvest and RushedFell count as rushed. Wall and path capabilities skip that check.
    /// Tracking needs prey that is not yet discovered. Anything else gives an empty set.
    /// </summary>
    public HashSet<GridCell> CapabilityActionCells(StructureCapability capability) {
        var grazerActionType = capability == StructureCapability.ShearSheep ? GrazerActionType.Shear
            : capability == StructureCapability.ButcherSheep ? GrazerActionType.Butcher
            : capability == StructureCapability.SkinCattle ? GrazerActionType.Skin
            : capability == StructureCapability.TradeCattle ? GrazerActionType.Trade
            : GrazerActionType.None;

        if(grazerActionType != GrazerActionType.None
            || capability == StructureCapability.Harvest || capability == StructureCapability.RushedHarvest
            || capability == StructureCapability.Fell || capability == StructureCapability.RushedFell
            || capability == StructureCapability.Mine || capability == StructureCapability.Dig) {
            var rushed = capability == StructureCapability.RushedHarvest || capability == StructureCapability.RushedFell;
            return CanBeginCollecting(rushed, grazerActionType)
                ? FindCapabilityActionCells(grazerActionType) : new HashSet<GridCell>();
        }

        if(capability == StructureCapability.ModifyWalls
            || capability == StructureCapability.BuildWall || capability == StructureCapability.DestroyWall) {
            return FindWallActionCells(capability);
        }

        if(capability == StructureCapability.ConnectPath) {
            return FindPathActionCells();
        }

        if(capability == StructureCapability.Track && RealmState.HuntingPrey != null && !RealmState.HuntingPrey.IsDiscovered) {
            return GetTrackingAreaCells(RealmState.HuntingPrey);
        }

        return new HashSet<GridCell>();
    }

    /// <summary>
    /// Keeps the cells of the full area that also appear in the filtered area and are not
    /// invader-locked. Quarries take the filtered set from the quarry rule.
    /// </summary>
    private HashSet<GridCell> FindCapabilityActionCells(GrazerActionType grazerActionType) {
        var cells = new HashSet<GridCell>();
        var possibleCellsAndDistances = GetCapabilityAreaCells(false, grazerActionType);
        var validCellsAndDistances = GridCell.IsQuarry
            ? GetQuarrysCapabilityAreaCells(true)
            : GetCapabilityAreaCells(true, grazerActionType);
        foreach(var kvp in possibleCellsAndDistances) {
            var cell = kvp.Key;
            if(!cell.HasInvaderLock && validCellsAndDistances.ContainsKey(kvp.Key)) {
                cells.Add(cell);
            }
        }

        return cells;
    }

    /// <summary>
    /// Checks the six neighbour directions, indexed the same way as CanBuildTownWall and
    /// HasTownWall. ModifyWalls accepts directions where a wall can be built or already exists.
    /// BuildWall accepts only buildable ones, and DestroyWall only existing walls. Null neighbours
    /// are skipped.
    /// </summary>
    public HashSet<GridCell> FindWallActionCells(StructureCapability capability) {
        var cells = new HashSet<GridCell>();

        for(var i = 0; i < 6; ++i) {
            var neighbour = GridCell.NeighboursIncludingHardLocked[i];
            if(neighbour != null && (((capability == StructureCapability.ModifyWalls || capability == StructureCapability.BuildWall) && GridCell.CanBuildTownWall(i))
                || ((capability == StructureCapability.ModifyWalls || capability == StructureCapability.DestroyWall) && GridCell.HasTownWall(i)))) {
                cells.Add(neighbour);
            }
        }

        return cells;
    }

    /// <summary>
    /// Each possible path connection direction is used as an index into Neighbours. Null neighbours
    /// are skipped, and the set removes duplicates.
    /// </summary>
    HashSet<GridCell> FindPathActionCells() {
        var cells = new HashSet<GridCell>();
        var directions = GridCell.CalculatePossiblePathConnectionDirections(false);
        foreach(var i in directions) {
            var neighbour = GridCell.Neighbours[i];
            if(neighbour != null) {
                cells.Add(neighbour);
            }
        }

        return cells;
    }
}

/// <summary>
/// Chooses which setup wrappers a cell type gets. Each flag is a distinct power of two, so ORed
/// flags can be tested one at a time. Example: Quarry is 1|4|8|32 = 45, which creates the Common,
/// Collector, Constructable and Producer setups. Types without a case get Common only, and setups
/// whose flag is missing stay null.
/// </summary>
public class StructureStateSetups {
    private enum StateTypes {
        Common = 1,
        Extractable = 2,
        Collector = 4,
        Constructable = 8,
        Propagator = 16,
        Producer = 32,
        TownCastle = 64,
        TownBuilding = 128,
    }

    public StructureStateSetups(GridCellType cellType, StructureSetup setup) {
        int state = (int)StateTypes.Common;
        switch(cellType) {
            case GridCellType.Tomb:
            case GridCellType.StoneDeposit:
            case GridCellType.CoalDeposit:
            case GridCellType.SilverDeposit:
            case GridCellType.GoldDeposit:
            case GridCellType.Fish:
            case GridCellType.EnemyTowerBase:
            case GridCellType.EnemyTower:
            case GridCellType.NaturalFood:
            case GridCellType.NaturalWood:
            case GridCellType.NaturalStone:
            case GridCellType.NaturalSilver:
            case GridCellType.HuntingBears:
            case GridCellType.HuntingBoars:
            case GridCellType.HuntingWolves: {
                state = (int)StateTypes.Common|(int)StateTypes.Extractable;
            } break;
            case GridCellType.Path:
            case GridCellType.Dam:
            case GridCellType.Bridge: {
                state = (int)StateTypes.Common|(int)StateTypes.Constructable;
            } break;
            case GridCellType.Harbour: {
                state = (int)StateTypes.Common|(int)StateTypes.Collector|(int)StateTypes.Constructable
                    |(int)StateTypes.TownBuilding;
            } break;
            case GridCellType.Base: {
                state = (int)StateTypes.Common|(int)StateTypes.Collector|(int)StateTypes.Constructable
                    |(int)StateTypes.TownCastle;
            } break;
            case GridCellType.Slums:
            case GridCellType.Houses:
            case GridCellType.Mansions: {
                state = (int)StateTypes.Common|(int)StateTypes.Constructable|(int)StateTypes.TownBuilding;
            } break;
            case GridCellType.Tavern:
            case GridCellType.Market:
            case GridCellType.Blacksmith: {
                state = (int)StateTypes.Common|(int)StateTypes.Constructable
                    |(int)StateTypes.Producer|(int)StateTypes.TownBuilding;
            } break;
            case GridCellType.Farm:
            case GridCellType.SheepFarm:
            case GridCellType.CattleFarm: {
                state = (int)StateTypes.Common|(int)StateTypes.Collector|(int)StateTypes.Constructable|(int)StateTypes.Propagator;
            } break;
            case GridCellType.Crop:
            case GridCellType.Raising:
            case GridCellType.Lowering: {
                state = (int)StateTypes.Common|(int)StateTypes.Producer;
            } break;
            case GridCellType.Digsite:
            case GridCellType.PineForest:
            case GridCellType.DecidForest: {
                state = (int)StateTypes.Common|(int)StateTypes.Propagator|(int)StateTypes.Producer;
            } break;
            case GridCellType.Quarry: {
                state = (int)StateTypes.Common|(int)StateTypes.Collector|(int)StateTypes.Constructable|(int)StateTypes.Producer;
            } break;
            case GridCellType.WoodCutter: {
                state = (int)StateTypes.Common|(int)StateTypes.Collector|(int)StateTypes.Constructable|(int)StateTypes.Propagator;
            } break;
            case GridCellType.VikingBarracks: {
                state = (int)StateTypes.Common|(int)StateTypes.Constructable;
            } break;
            case GridCellType.Church:
            case GridCellType.Barracks:
            case GridCellType.ArcheryRange:
            case GridCellType.Stables:
            case GridCellType.KnightsQuarters:
            case GridCellType.Workshop: {
                state = (int)StateTypes.Common|(int)StateTypes.Constructable|(int)StateTypes.TownBuilding;
            } break;
        }

        // Every cell type gets a common setup.
        CommonSetup = new CommonSetup(setup);
        if((state & (int)StateTypes.Extractable) != 0) {
            ExtractableSetup = new ExtractableSetup(setup);
        }
        if((state & (int)StateTypes.Collector) != 0) {
            CollectorSetup = new CollectorSetup(setup);
        }
        if((state & (int)StateTypes.Constructable) != 0) {
            ConstructableSetup = new ConstructableSetup(setup);
        }
        if((state & (int)StateTypes.Propagator) != 0) {
            PropagatorSetup = new PropagatorSetup(setup);
        }
        if((state & (int)StateTypes.Producer) != 0) {
            ProducerSetup = new ProducerSetup(setup);
        }
        if((state & (int)StateTypes.TownCastle) != 0) {
            TownCastleSetup = new TownCastleSetup(setup);
        }
        if((state & (int)StateTypes.TownBuilding) != 0) {
            TownBuildingSetup = new TownBuildingSetup(setup);
        }
    }

    public CommonSetup CommonSetup { get; private set; }
    public ExtractableSetup ExtractableSetup { get; private set; }
    public CollectorSetup CollectorSetup { get; private set; }
    public ConstructableSetup ConstructableSetup { get; private set; }
    public PropagatorSetup PropagatorSetup { get; private set; }
    public ProducerSetup ProducerSetup { get; private set; }
    public TownCastleSetup TownCastleSetup { get; private set; }
    public TownBuildingSetup TownBuildingSetup { get; private set; }
}

/// <summary>
/// Forwards collection range, grazer and resource from the StructureSetup given at construction;
/// this type stores no values of its own.
/// </summary>
public class CollectorSetup {
    public CollectorSetup(StructureSetup designersSettings) {
        m_designersSetup = designersSettings;
    }

    public int CollectionRange {
        get { return m_designersSetup.CollectionRange; }
    }

    public GrazerType CollectedGrazer {
        get { return m_designersSetup.CollectedGrazer; }
    }

    public ResourceType CollectedResourceType {
        get { return m_designersSetup.CollectedResource; }
    }

    private StructureSetup m_designersSetup;
}

/// <summary>
/// Gives clearing and fire timing and chance values, read from the StructureSetup on each access.
/// </summary>
public class CommonSetup {
    public CommonSetup(StructureSetup designersSettings) {
        m_designersSetup = designersSettings;
    }

    public int ClearTimeSeconds {
        get { return m_designersSetup.ClearTimeSeconds; }
    }

    public int FirePropagationChance {
        get { return m_designersSetup.FirePropagationChance; }
    }

    public float FireDurationSeconds {
        get { return m_designersSetup.FireDurationSeconds; }
    }

    public float FireDouseSeconds {
        get { return m_designersSetup.FireDouseSeconds; }
    }

    public float FirePropagationSeconds {
        get { return m_designersSetup.FirePropagationSeconds; }
    }

    private StructureSetup m_designersSetup;
}

/// <summary>
/// ConstructionTime reads ConstructionSeconds. UpgradeDetails passes the current tier to
/// NextUpgradeDetails.
/// </summary>
public class ConstructableSetup {
    public ConstructableSetup(StructureSetup designersSettings) {
        m_designersSetup = designersSettings;
    }

    public int ConstructionTime {
        get { return m_designersSetup.ConstructionSeconds; }
    }

    public int ConstructionAccelerationCost {
        get { return m_designersSetup.ConstructionAccelerationCost; }
    }

    public int DemolishAccelerationCost {
        get { return m_designersSetup.DemolishAccelerationCost; }
    }

    public UpgradeDetails UpgradeDetails(int currentTier) {
        return m_designersSetup.NextUpgradeDetails(currentTier);
    }

    private StructureSetup m_designersSetup;

}

/// <summary>
/// Holds three percentage chances, each 5 unless read from text. The reader constructor takes three
/// words in the order gold, silver, coal, and Serialize writes them in that order, each followed by
/// a space, so the two round-trip. int.Parse throws if a word is not an integer.
/// </summary>
[System.Serializable]
public class DigsiteSetup {
    public int GoldChancePercent = 5;
    public int SilverChancePercent = 5;
    public int CoalChancePercent = 5;

    public DigsiteSetup() { }

    public DigsiteSetup(TextReader reader) {
        GoldChancePercent = int.Parse(ParsingHelpers.ReadWord(reader));
        SilverChancePercent = int.Parse(ParsingHelpers.ReadWord(reader));
        CoalChancePercent = int.Parse(ParsingHelpers.ReadWord(reader));
    }

    public void Serialize(TextWriter writer) {
        writer.Write(GoldChancePercent + " " + SilverChancePercent + " " + CoalChancePercent + " ");
    }
}

/// <summary>
/// Forwards extraction values. ExtractionAccelerationCost reads CollectionAccelerationCost, the
/// same setting that ProducerSetup.CollectionAccelerationCost returns.
/// </summary>
public class ExtractableSetup {
    public ExtractableSetup(StructureSetup designersSettings) {
        m_designersSetup = designersSettings;
    }

    public ResourceType ExtractableResource {
        get { return m_designersSetup.ExtractableResource; }
    }

    public int ExtractableResourceValueMin {
        get { return m_designersSetup.ExtractionValueMin; }
    }

    public int ExtractableResourceValueMax {
        get { return m_designersSetup.ExtractionValueMax; }
    }

    public int ExtractionSeconds {
        get { return m_designersSetup.ExtractionSeconds; }
    }

    public int ExtractionAccelerationCost {
        get { return m_designersSetup.CollectionAccelerationCost; }
    }

    public int TierExtractionValue(int extractorsTier) {
        return m_designersSetup.TierExtractionValue(extractorsTier);
    }

    private StructureSetup m_designersSetup;
}

/// <summary>
/// Forwards production timings and values. CollectSingleSeconds reads CollectSeconds.
/// </summary>
public class ProducerSetup {
    public ProducerSetup(StructureSetup designersSettings) {
        m_designersSetup = designersSettings;
    }

    public ResourceType ProducedResource {
        get { return m_designersSetup.ProducedResource; }
    }

    public int DecaySeconds {
        get { return m_designersSetup.DecaySeconds; }
    }

    public int CollectSingleSeconds {
        get { return m_designersSetup.CollectSeconds; }
    }

    public int CollectionAccelerationCost {
        get { return m_designersSetup.CollectionAccelerationCost; }
    }

    public int RushedCollectionSeconds {
        get { return m_designersSetup.RushedCollectionSeconds; }
    }

    public int TierCollectionValue(int collectorsTier, bool rushed) {
        return m_designersSetup.TierCollectionValue(collectorsTier, rushed);
    }

    /// <summary>
    /// Never below 1: a MaxProductionRank of 0 or less gives 1.
    /// </summary>
    public int MaximumRank {
        get { return Math.Max(1, m_designersSetup.MaxProductionRank); }
    }

    public int RankAdvanceSeconds(GridCellType cellType, int distanceToWater) {
        return m_designersSetup.RankAdvanceSeconds(cellType, distanceToWater);
    }

    private StructureSetup m_designersSetup;
}

/// <summary>
/// Unlike the other wrappers, this one exposes the raw StructureSetup as well as forwarding range,
/// propagation time and depot dump frequency.
/// </summary>
public class PropagatorSetup {
    public PropagatorSetup(StructureSetup designersSettings) {
        RawDesignersSettings = designersSettings;
    }

    public StructureSetup RawDesignersSettings { get; private set; }

    public int PropagationRange {
        get { return RawDesignersSettings.PropagationRange; }
    }

    public int PropagationSeconds {
        get { return RawDesignersSettings.PropagationSeconds; }
    }

    public int DepotDumpFrequency {
        get { return RawDesignersSettings.DepotDumpFrequency; }
    }
}

}
