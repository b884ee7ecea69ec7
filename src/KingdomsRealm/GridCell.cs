/*
 * Models one tile of a hex map and answers almost every gameplay question about it: terrain level,
 * water depth, lock state, and what its structure or grazing mobile is doing. Cells are addressed
 * by X and Y in offset rows. The six neighbours are found by adding parity-dependent deltas and
 * are cached in two arrays, one that skips hard-locked cells and one that keeps them. Most
 * activity flags ask RealmState (reached through HexGrid) for cell actions, while structural data
 * lives in the Structure components. Breadth-first searches over the neighbour arrays find the
 * nearest cells, paths and areas in range. NeighboursIncludingHardLocked is null until
 * SetNeighboursIncludingHardLocked runs, and UpdateLock reads it, so that method must run first.
 */
using System;
using System.Linq;

using System.Collections.Generic;

namespace KingdomsRealm {
  /// <summary>
  /// Nearly every non-trivial member dereferences HexGrid.RealmState, Structure or Mobile, so these
  /// must be set before the corresponding queries run; most structure accessors check IsCastle,
  /// IsConstructable or similar first for that reason.
  /// </summary>
  public abstract class GridCell {
    /// <summary>
    /// Direction deltas indexed 0 to 5. The X delta depends on row parity, so odd and even rows can
    /// share one direction numbering. For example, from (4,2), an even row, direction 1 adds
    /// (+1,+1) to reach (5,3); from (4,3), an odd row, direction 1 adds (0,+1) to reach (4,4). The
    /// loops in this class only index 0 to 5.
    /// </summary>
    private static readonly int[] EvenIncrementsX = { 1, 1, 0, -1, 0, 1, 0 };
    private static readonly int[] OddIncrementsX = { 1, 0, -1, -1, -1, 0, 0 };
    private static readonly int[] IncrementsY = { 0, 1, 1, 0, -1, -1, 0 };

    /// <summary>
    /// Used by DistanceToCell: returning false for a cell keeps the search from stepping into it or
    /// expanding past it.
    /// </summary>
    public delegate bool DistanceToCellCanVisitCallback(GridCell toCell);

    /// <summary>
    /// Terrain level at which towns, castles and complete enemy towers can join a bridge in
    /// CalculatePossibleBridgeDirections.
    /// </summary>
    public const int PathLevel = 2;
    /// <summary>
    /// Number of water units in one terrain level. GlobalWaterLevel multiplies Level by this value,
    /// so water in neighbouring cells at different levels can be compared on one scale.
    /// </summary>
    public const int LevelWaterCount = 5;
    public const int SeaWaterCount = 3;
    /// <summary>
    /// Derived thresholds with LevelWaterCount at 5: bridge 5 + 2 = 7, harbour 6, town wall 3 + 1 =
    /// 4, castle wall 5 + 3 + 1 = 9, dam 5 - 1 = 4. Integer division makes LevelWaterCount / 2
    /// equal 2.
    /// </summary>
    public const int DestroyBridgeWaterCount = LevelWaterCount + LevelWaterCount / 2;
    public const int DestroyHarbourWaterCount = LevelWaterCount + 1;
    public const int DestroyStructureWaterCount = 3;
    public const int DestroyTownWallWaterCount = DestroyStructureWaterCount + 1;
    public const int DestroyCastleWallWaterCount = LevelWaterCount + DestroyStructureWaterCount + 1;
    public const int DestroyDamWaterCount = LevelWaterCount - 1;
    /// <summary>
    /// IsIrrigated treats a WaterDistance up to this value as irrigated. IsAdjacentToWaterfall
    /// treats a global water level gap larger than this as a waterfall.
    /// </summary>
    public const int MaxPropagationWaterDistance = 2;
    /// <summary>
    /// Upper bound on LocalWaterLevel for IsBreakableIce: ice this deep or shallower can be
    /// cleared.
    /// </summary>
    public const int MaxIceChipWaterLevels = 5;

    /// <summary>
    /// Raw water units on this cell. This class only reads it, so subclasses own its updates.
    /// HasWater, IsDeepWater, LocalWaterLevel and GlobalWaterLevel are all derived from it.
    /// </summary>
    protected int m_waterCount;
    protected const string IsWettedSymbol = "F";
    protected const string IsDrySymbol = "I";

    /// <summary>
    /// Backing store for GrassLevel, which sets Dirty only when the value actually changes.
    /// </summary>
    private int m_grassLevel = 0;

    /// <summary>
    /// Neighbours starts as an empty container, but NeighboursIncludingHardLocked stays null until
    /// SetNeighboursIncludingHardLocked is called, so members that enumerate it must not run before
    /// that.
    /// </summary>
    protected GridCell(int x, int y, HexGrid hexGrid, Region region) {
      X = x;
      Y = y;
      HexGrid = hexGrid;
      Region = region;
      Neighbours = new GridCellNeighbours();
    }

    public bool Is(int x, int y) {
      return X == x && Y == y;
    }

    /// <summary>
    /// Every action query in this class goes through this property, so HexGrid must be non-null and
    /// carry the realm state.
    /// </summary>
    private RealmState RealmState {
      get {
        return HexGrid.RealmState;
      }
    }

    public GridCellNeighbours Neighbours { get; private set; }
    /// <summary>
    /// Indexed by direction 0 to 5 like Neighbours, but it also keeps hard-locked cells such as
    /// sea. Searches that must reach the sea or the map edge use it.
    /// </summary>
    public GridCellNeighbours NeighboursIncludingHardLocked { get; private set; }

    /// <summary>
    /// The base getter always returns false and the setter ignores the value, so all the Dirty =
    /// true assignments in this class take effect only if a subclass overrides the property.
    /// </summary>
    public virtual bool Dirty { get { return false; } set { } }

    public GridCellType CellType { get; protected set; }
    public int X { get; private set; }
    public int Y { get; private set; }
    /// <summary>
    /// Packs X into the high 16 bits and Y into the low 16. For example, (3,5) gives 0x30005, which
    /// is 196613.
    /// </summary>
    public uint Key { get { return (uint)((X << 16) | (Y << 0)); } }
    /// <summary>
    /// Packs Y above bit 8 and X in the low byte. For example, (3,5) gives 0x0503, which is 1283.
    /// </summary>
    public uint ShortKey { get { return (uint)((Y << 8) | (X << 0)); } }
    public virtual int Level { get; set; }

    public HexGrid HexGrid { get; private set; }
    public Region Region { get; private set; }
    /// <summary>
    /// Distinct per cell position and cell type. For example, on a 10 by 10 grid, cell (3,4) with
    /// type value 2 gives 3 + 40 + 200 = 243, so changing the type shifts the seed by a whole
    /// grid's worth.
    /// </summary>
    public int RandomSeed { get { return X + Y * HexGrid.CellCountX + HexGrid.CellCountX * HexGrid.CellCountY * (int)CellType; } }
    public SharedStructure Structure { get; set; }
    public SharedMobile Mobile { get; protected set; }

    public int WaterCount { get { return m_waterCount; } }

    public int LocalWaterLevel { get { return WaterCount; } }
    /// <summary>
    /// Absolute water surface on a shared scale. For example, Level 2 with 3 water units gives 2 *
    /// 5 + 3 = 13, while Level 1 with 8 units also gives 13.
    /// </summary>
    public int GlobalWaterLevel { get { return Level * LevelWaterCount + WaterCount; } }
    /// <summary>
    /// Set from outside this class. IsIrrigated compares it against MaxPropagationWaterDistance.
    /// </summary>
    public int WaterDistance { get; set; }

    public GridCellLockingType LockType { get; private set; }

    public bool HasGrazers { get { return Mobile != null && Mobile.Grazer != null; } }
    public bool HasSheep { get { return HasGrazers && Mobile.Grazer.GrazerType == GrazerType.Sheep; } }
    public bool HasCattle { get { return HasGrazers && Mobile.Grazer.GrazerType == GrazerType.Cattle; } }
    /// <summary>
    /// Non-zero while the cell is raided or invaded. IsBeingInvaded passes its low 32 bits to
    /// HexGrid.GetCell as a key to find the invading camp.
    /// </summary>
    public ulong Invader { get; set; }
    /// <summary>
    /// Looks up the hunting setup's tracking distance for this cell's own Tier.
    /// GetTierTrackingDistance below does the same for any tier.
    /// </summary>
    public int TrackingDistance {
      get {
        return RealmState.GetSystemManagerSetup(SystemManagerType.Hunting).TierTrackingDistance(Tier);
      }
    }
    public bool IsWetted { get; set; }
    /// <summary>
    /// True only for dry Barren or Riverbed cells that carry the IsWetted flag.
    /// </summary>
    public bool IsWetLand { 
      get { 
        return WaterCount == 0 && IsWetted && (CellType == GridCellType.Barren || CellType == GridCellType.Riverbed); 
      } 
    }
    public int GetTierTrackingDistance(int tier) {
      return RealmState.GetSystemManagerSetup(SystemManagerType.Hunting).TierTrackingDistance(tier);
    }
    /// <summary>
    /// Checks neighbours, including hard-locked ones, for being sea or touching sea, so a water
    /// cell up to two steps from the sea counts as a sea edge. Dry cells always return false.
    /// </summary>
    public bool IsSeaEdge {
      get {
        if(HasWater) {
          foreach(var cell in NeighboursIncludingHardLocked) {
            if(cell.IsSea || cell.HasNeigbouringType(GridCellType.Sea, true)) {
              return true;
            }
          }
        }
        return false;
      }
    }

    /// <summary>
    /// Assigning the current value again does nothing, which avoids marking the cell dirty for a
    /// no-op.
    /// </summary>
    public int GrassLevel {
      get { return m_grassLevel; }
      set {
        if (m_grassLevel != value) {
          m_grassLevel = value;
          Dirty = true;
        }
      }
    }
    
    /// <summary>
    /// A cell with a mobile defers entirely to the mobile's cost. Otherwise the cost is nonzero
    /// only when one of the listed timed actions is running, and it is converted from the exclusive
    /// action's remaining time. Natural resources and hunted cells cost nothing.
    /// </summary>
    public int SpeedupCost {
      get {
        if(Mobile != null) {
          return Mobile.SpeedupCost;
        }
        bool forFree;
        if(!IsNaturalResource && !IsBeingHunted && (
                  (IsCastle && IsBeingConstructed) ||
                  IsBeingDemolished || 
                  (IsBeingUpgraded(out forFree) && forFree) || 
                  IsBeingCollected ||
                  (IsBeingExtracted && !IsGoldDeposit) ||
                  IsBeingDug ||
                  IsBeingRaised ||
                  IsBeingLowered ||
                  IsCreatingWorker ||
                  IsBeingTracked ||
                  (IsTown && IsProducing) ||
                  (IsQuarry && IsProspecting) ||
                  (IsDigsite && IsBeingCleared))) {
          // CellActionType.None is passed to get whichever exclusive action occupies the cell. If
          // none is found, the cost falls through to 0.
          CellAction cellAction = RealmState.GetExclusiveCellAction(this, CellActionType.None);
          if(cellAction != null) {
            // During the tutorial the cost is at least 1, so even a nearly finished action shows a
            // nonzero price. Otherwise a result of 0 is allowed.
            int minimumSpeedupCost = RealmState.TutorialActive ? 1 : 0;
            return Math.Max(minimumSpeedupCost, RealmState.GetSpeedupCost((int)cellAction.TimeRemaining));
          }
        }
        return 0;
      }
    }

    /// <summary>
    /// Tries master type values 0 through 14 in turn and succeeds as soon as any of them lists this
    /// cell's type among its legal buildings.
    /// </summary>
    public bool CanHaveMasterAssigned {
      get {
        for(int typeIndex = 0; typeIndex < 15; ++typeIndex) {
          GridCellType[] legalBuildings = RealmState.MasterTypeDetails((MasterType)typeIndex).LegalBuildings;
          foreach(GridCellType legalBuildingType in legalBuildings) {
            if(legalBuildingType == CellType) {
              return true;
            }
          }
        }
        return false;
      }
    }

    public bool HasUnlockedNeighbour {
      get {
        foreach(GridCell neighbour in Neighbours) {
          if(neighbour.IsUnlocked) {
            return true;
          }
        }
        return false;
      }
    }

    /// <summary>
    /// Only non-base town buildings can have walls. Each direction without a castle neighbour
    /// allows one wall, and an empty or hard-locked slot counts too. For example, one castle
    /// neighbour gives 6 - 1 = 5.
    /// </summary>
    protected int MaximumTownWallCount {
      get {
        if(!IsNonBaseTown) {
          return 0;
        }
        int count = 0;
        for(int i = 0; i < 6; ++i) {
          if(Neighbours[i] == null || !Neighbours[i].IsCastle) {
            ++count;
          }
        }
        return count;
      }
    }

    /// <summary>
    /// Counts every direction, including hard-locked neighbours, where HexGrid reports a wall
    /// between this cell and the neighbour.
    /// </summary>
    public int TownWallCount { 
      get { 
        int townCellWallCount = 0;
        foreach(var neighbour in NeighboursIncludingHardLocked) {
          if(HasTownWall(neighbour)) {
            ++townCellWallCount;
          }
        }
        return townCellWallCount;
      } 
    }

    /// <summary>
    /// Returns false rather than throwing when there is no realm state. IsTemporaryWaterSource
    /// below does the same.
    /// </summary>
    public bool IsWaterSource {
      get {
        return RealmState != null && RealmState.IsWaterSource(this);
      }
    }

    public bool IsTemporaryWaterSource {
      get {
        return RealmState != null && RealmState.IsTemporaryWaterSource(this);
      }
    }

    /// <summary>
    /// Reads -1 for non-tower cells. The setter writes through Structure without a type check, so
    /// it needs a structure.
    /// </summary>
    public int EnemyTowerIndex {
      get {
        return IsEnemyTower ? Structure.Common.TowerIndex : -1;
      }
      set {
        Structure.Common.TowerIndex = value;
      }
    }

    /// <summary>
    /// Returns null when the raise or lower is allowed. Otherwise it returns the cells in the way:
    /// this cell when it is already at the level limit, plus each neighbour whose level forbids the
    /// move.
    /// </summary>
    public HashSet<GridCell> GetRaiseLowerBlockingCells(bool raise) {
      if(raise ? CanRaise() : CanLower()) {
        return null;
      }
      else {
        HashSet<GridCell> blockingCells = new HashSet<GridCell>();
        // Raising is blocked at HexGrid.MaxCellLevel and lowering is blocked at level 0; this cell
        // itself is reported as the blocker in those cases.
        if(( raise && Level >= HexGrid.MaxCellLevel) || (!raise && Level <= 0)) {
          blockingCells.Add(this);
        }
        foreach(var neighbour in Neighbours) {
          // When raising, a neighbour lower than this cell blocks unless this cell is currently
          // being lowered. When lowering, a higher neighbour blocks unless this cell is currently
          // being raised.
          if((raise && neighbour.Level < Level && (!IsBeingLowered || !raise) || (!raise && neighbour.Level > Level && (!IsBeingRaised || raise)))) {
            blockingCells.Add(neighbour);
          }
        }
        return blockingCells;
      }
    }

    /// <summary>
    /// Repeatedly searches for the nearest harbour reachable over water at a similar level. Each
    /// unusable harbour (no free boats, under construction or inactive) is excluded and the search
    /// runs again. The loop ends because every pass either returns a harbour or grows the exclusion
    /// set.
    /// </summary>
    public GridCell ClosestHarbourExtractor(bool withAvailableBoatsOnly = true, HashSet<GridCell> excludedHarbours = null) {
      // When the caller passes excludedHarbours, that same set is used and the rejected harbours
      // are added to it, so the caller sees them afterwards.
      var excludedHarbourCells = excludedHarbours ?? new HashSet<GridCell>();
      GridCell harbour;
      do {
        // Water paths only, and each step must stay within one global water level of this cell, so
        // a boat can only reach harbours on roughly the same water surface.
        harbour = FindClosestCellType(GridCellType.Harbour, excludedHarbourCells, true, true);
        if(harbour != null) {
          if((withAvailableBoatsOnly && harbour.AvailableBoats <= 0)
            || harbour.IsBeingConstructed || !harbour.Active) {
            excludedHarbourCells.Add(harbour);
          }
          else {
            return harbour;
          }
        }
      } while(harbour != null);
      return null;
    }

    /// <summary>
    /// Requires a Structure with a Path component. PathDirection becomes the last direction added.
    /// The bit for the direction is set, for example direction 3 ORs in 0b1000.
    /// </summary>
    public void AddPathConnection(int direction) {
      PathDirection = direction;
      Structure.Path.ExplicitConnectionMask |= (byte)(1 << direction);
      Dirty = true;
    }

    /// <summary>
    /// Clears the direction's bit only on path or bridge cells that still have connections. For
    /// example, a mask of 0b1010 with direction 1 removed becomes 0b1000. Dirty is set either way.
    /// </summary>
    public void RemovePathConnection(int direction) {
      if(IsPathType && PathConnectionCount > 0) {
        Structure.Path.ExplicitConnectionMask &= (byte)~(1 << direction);
      }
      Dirty = true;
    }

    /// <summary>
    /// Effective height that water must exceed to cross toward this neighbour. A town wall makes
    /// the higher of the two cells count. Dams, castles and walls add one level. For example,
    /// levels 1 and 2 with a wall between them give 2 + 1 = 3.
    /// </summary>
    public int WaterBlockerCorrectedLevel(GridCell neighbour) {
      int maxLevel = Level;
      bool townWall = HasTownWall(neighbour);
      if(townWall) {
        maxLevel = Math.Max(Level, neighbour.Level);
      }
      var correctedLevel = maxLevel + ((IsActiveDam || IsCastle || townWall) ? 1 : 0);
      return correctedLevel;
    }

    /// <summary>
    /// Two wet cells overlap when their water columns, measured on the GlobalWaterLevel scale,
    /// intersect. A town wall between them always separates them.
    /// </summary>
    public bool HasWaterOverlapWith(GridCell neighbour) {
      if(!HasWater || !neighbour.HasWater || HasTownWall(neighbour)) {
        return false;
      }
      var minLevel = Level * LevelWaterCount;
      var maxWaterLevel = GlobalWaterLevel;
      var otherMinLevel = neighbour.Level * LevelWaterCount;
      var otherMaxWaterLevel = neighbour.GlobalWaterLevel;
      // For example, a cell at Level 1 with 3 units spans 5 to 8, and a neighbour at Level 0 with
      // 6 units spans 0 to 6. Since 8 > 0 and 5 < 6, they overlap.
      var overlaps = maxWaterLevel > otherMinLevel && minLevel < otherMaxWaterLevel;
      return overlaps;
    }

    /// <summary>
    /// Set includeHardlocked to find types such as sea, which the lock rules in UpdateLock make
    /// hard-locked and therefore absent from Neighbours.
    /// </summary>
    public bool HasNeigbouringType(GridCellType type, bool includeHardlocked = false) {
      var neighbours = includeHardlocked ? NeighboursIncludingHardLocked : Neighbours;
      foreach(var neighbour in neighbours) {
        if(neighbour.CellType == type) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Breadth-first search outward in rings from this cell. It returns the first matching cell, so
    /// the result is nearest by step count, with ties decided by ring order and direction order. It
    /// returns null when nothing reachable matches.
    /// </summary>
    public GridCell FindClosestCellType(GridCellType cellType, HashSet<GridCell> excluding = null, bool pathRequiresWater = false, bool sameWaterLevel = false) {
      var searchHistory = new HashSet<GridCell>() { this };
      var searchFrom = new List<GridCell>() { this };
      var searchNext = new List<GridCell>();

      do {
        foreach(var from in searchFrom) {
          // Sea cells are hard-locked, so a sea search must walk the array that still contains
          // them.
          var neighbours = cellType == GridCellType.Sea ? from.NeighboursIncludingHardLocked : from.Neighbours;
          foreach(var neighbour in neighbours) {
            // Because && binds tighter than ||, this skips dry cells and intact dams only; a
            // ruined dam can still be crossed.
            if(pathRequiresWater && (!neighbour.HasWater || neighbour.IsDam && !neighbour.IsRuined)) {
              continue;
            }
            // The level comparison is always against this starting cell, not the previous step, so
            // the water surface cannot drift by more than 1 over the whole route.
            if(sameWaterLevel && Math.Abs(neighbour.GlobalWaterLevel - GlobalWaterLevel) > 1) {
              continue;
            }
            // The filters run before this check, so a rejected cell is never recorded and may be
            // tested again from another direction with the same outcome.
            if(searchHistory.Contains(neighbour)) {
              continue;
            }
            // An excluded cell of the wanted type is still recorded and expanded, so the search
            // can pass through it to farther matches.
            if(neighbour.CellType == cellType && (excluding == null || !excluding.Contains(neighbour))) {
              return neighbour;
            }
            searchHistory.Add(neighbour);
            searchNext.Add(neighbour);
          }
        }
        searchFrom.Clear();
        searchFrom.AddRange(searchNext);
        searchNext.Clear();
      } while(searchFrom.Count > 0);
      return null;
    }

    /// <summary>
    /// Breadth-first search for the nearest cell with water, reporting the ring number as the
    /// distance. It returns this cell with distance 0 when the cell is itself wet.
    /// </summary>
    public GridCell FindClosestWater(out int distance) {
      distance = 0;
      if(WaterCount > 0) {
        return this;
      }
      var searchHistory = new HashSet<GridCell>() { this };
      var searchFrom = new List<GridCell>() { this };
      var searchNext = new List<GridCell>();

      do {
        // The ring counter is incremented before the ring is scanned, so a wet direct neighbour is
        // reported at distance 1.
        distance++;
        foreach(var from in searchFrom) {
          foreach(var neighbour in from.Neighbours) {
            if(neighbour == null || searchHistory.Contains(neighbour)) {
              continue;
            }
            if(neighbour.WaterCount > 0) {
              return neighbour;
            }
            searchHistory.Add(neighbour);
            searchNext.Add(neighbour);
          }
        }
        searchFrom.Clear();
        searchFrom.AddRange(searchNext);
        searchNext.Clear();
      } while(searchFrom.Count > 0);
      // When no wet cell is reachable, the distance becomes int.MaxValue and the result is null.
      distance = int.MaxValue;
      return null;
    }

    /// <summary>
    /// Counts neighbours whose explicit path mask points back at this cell; this cell's own mask is
    /// not consulted. With activePathsOnly, only connected path or bridge neighbours count.
    /// </summary>
    public int CountExplicitlyConnectedNeighbouringPaths(bool activePathsOnly = false) {
      int count = 0;
      foreach(var neighbour in Neighbours) {
        if(activePathsOnly && !neighbour.IsActivePathType) {
          continue;
        }
        // The neighbour looks this cell up in its own filtered Neighbours, so the result is -1
        // when this cell is hard-locked and that neighbour is skipped.
        int neighbourIndex = neighbour.DirectionTo(this, false);
        if(neighbourIndex >= 0) {
          // The loop variable d is never used; the loop stops at the first match, so each
          // matching neighbour adds 1 to the count.
          for(int d = 0; d < 6; ++d) {
            if(neighbour.HasExplicitConnection(neighbourIndex)) {
              count++;
              break;
            }
          }
        }
      }
      return count;
    }

    /// <summary>
    /// A negative direction, or an empty slot in the hard-locked-inclusive array, means no wall.
    /// </summary>
    public bool HasTownWall(int direction) {
      if(direction < 0) {
        return false;
      }
      var neighbour = NeighboursIncludingHardLocked[direction];
      if(neighbour == null) {
        return false;
      }
      var hasTownWall = HasTownWall(neighbour);
      return hasTownWall;
    }

    /// <summary>
    /// Wall state is kept on HexGrid per cell pair rather than on either cell.
    /// </summary>
    public bool HasTownWall(GridCell neighbour) {
      var hasTownWall = HexGrid.HasTownWall(this, neighbour);
      return hasTownWall;
    }

    /// <summary>
    /// Returns the first direction index holding that cell, or -1 if it is not adjacent in the
    /// chosen array. By default hard-locked cells are not found.
    /// </summary>
    public int DirectionTo(GridCell neighbour, bool includeHardCells = false) {
      for(int i = 0; i < 6; ++i) {
        if((includeHardCells ? NeighboursIncludingHardLocked[i] : Neighbours[i]) == neighbour) {
          return i;
        }
      }
      return -1;
    }

    public int DirectionFrom(GridCell neighbour) {
      return HexDirection.Opposite(DirectionTo(neighbour));
    }

    /// <summary>
    /// A wall may go in a direction only when this is a connected, non-base town building whose
    /// castle still has walls left, and the neighbour exists, is not a castle and has no wall yet.
    /// </summary>
    public bool CanBuildTownWall(int direction) {
      if(direction < 0) {
        return false;
      }
      // IsConnectedTown is tested before TownCastleCell is dereferenced, so the short-circuit
      // keeps the castle lookup from running on an unconnected building.
      if(!IsTown || !IsConnectedTown || !CanHaveTownWalls || TownCastleCell.TownWallsRemaining <= 0) {
        return false;
      }
      var neighbour = NeighboursIncludingHardLocked[direction];
      if(neighbour == null || !IsNonBaseTown || neighbour.IsCastle) {
        return false;
      }
      var canBuild = !HasTownWall(neighbour);
      return canBuild;
    }

    /// <summary>
    /// Changing a cell to its current type is refused, except for paths, which are re-placed to add
    /// connections. All other rules are left to PlayerActionEvaluator.
    /// </summary>
    public bool CanChangeToByPlayer(GridCellType changeType, int direction = 0) {
      if(!IsPath && CellType == changeType) {
        return false;
      }
      var evaluatorResult = PlayerActionEvaluator.EvaluateConstructionAction(RealmState, this, changeType, direction);
      return evaluatorResult.CanPerform;
    }

    /// <summary>
    /// A path can be started on a clear cell or extended from an existing path only when at least
    /// one neighbour direction qualifies.
    /// </summary>
    public bool CanPlaceOrExtendPath() {
      return (IsClearType || IsPath) && CalculatePossiblePathConnectionDirections().Count > 0;
    }

    public bool CanConnectBridge() {
      return CalculatePossibleBridgeDirections().Count > 0;
    }

    /// <summary>
    /// Collects each neighbour direction that would form a valid new link. Each neighbour can
    /// qualify through any of four rules, and is added at most once.
    /// </summary>
    public List<int> CalculatePossiblePathConnectionDirections(bool includeFlooded = false) {
      var neighbourDirections = new List<int>();
      foreach(var neighbour in Neighbours) {
        int neighbourIndex = DirectionTo(neighbour);
        // A new connection needs a usable town neighbour: finished, not invaded, not harbour or
        // ruined, and dry unless includeFlooded. This cell must not already link that way.
        bool isNewConnection = 
          neighbour.IsTown && !neighbour.IsBeingConstructed && !neighbour.HasInvaderLock && 
          (includeFlooded || !neighbour.IsFlooded) && !neighbour.IsHarbour && 
          !neighbour.IsRuined && !HasExplicitConnection(neighbourIndex);

        // Two path cells can be joined while at least one side lacks its half of the link.
        bool isPathExtension = IsPath && neighbour.IsPath && (!neighbour.HasExplicitConnection(HexDirection.Opposite(neighbourIndex)) || !HasExplicitConnection(neighbourIndex));
        bool isConstruction = !IsPath && neighbour.IsPath;
        // A bridge accepts extension only along its own axis (its PathDirection or the opposite)
        // and only while the link is incomplete on one side.
        bool isBridgeExtension = neighbour.IsBridge && (neighbour.PathDirection == neighbourIndex || neighbour.PathDirection == HexDirection.Opposite(neighbourIndex)) && (!neighbour.HasExplicitConnection(HexDirection.Opposite(neighbourIndex)) || !HasExplicitConnection(neighbourIndex));
        if(isNewConnection || isPathExtension || isConstruction || isBridgeExtension) {
          neighbourDirections.Add(DirectionTo(neighbour));
        }
      }
      return neighbourDirections;
    }

    /// <summary>
    /// Lists directions a bridge on this cell could run toward. Towns and castles must sit at
    /// PathLevel, and a bridge neighbour must be aligned with this cell.
    /// </summary>
    public List<int> CalculatePossibleBridgeDirections() {
      var neighbourDirections = new List<int>();
      foreach(var neighbour in Neighbours) {
        // Because && binds tighter than ||, any path neighbour qualifies outright, while a bridge
        // neighbour qualifies only when its direction lines up.
        if((neighbour.IsTown && !neighbour.IsHarbour && !neighbour.IsRuined && neighbour.Level == PathLevel) 
            || (neighbour.IsCastle && neighbour.Level == PathLevel) 
            || (neighbour.IsPath || neighbour.IsBridge  && (neighbour.PathDirection == DirectionTo(neighbour) || neighbour.PathDirection == neighbour.DirectionTo(this)))) {
          neighbourDirections.Add(DirectionTo(neighbour));
        }
      }
      // At most one complete enemy tower is added, and only when the opposite direction is already
      // listed, so the tower lies in line with an existing approach.
      foreach(var neighbour in Neighbours) {
        if(neighbour.Level == PathLevel && neighbour.IsCompleteEnemyTower && neighbourDirections.Contains(HexDirection.Opposite(DirectionTo(neighbour)))) {
          neighbourDirections.Add(DirectionTo(neighbour));
          break;
        }
      }
      return neighbourDirections;
    }

    /// <summary>
    /// Hex distance on offset rows, computed by shifting X by half the row to get axial-style
    /// coordinates. For example, (0,0) to (2,2) gives dy = 2 and dx = 3, both non-negative, so the
    /// distance is 3, which matches a three-step walk.
    /// </summary>
    public int DistanceTo(GridCell targetCell) {
      var dy = targetCell.Y - Y;
      // Integer division by 2 applies the row offset. For example, from (1,1) to (0,2), dx = (0 +
      // 1) - (1 + 0) = 0 and dy = 1, so the distance is 1, matching the odd-row direction 2
      // neighbour.
      var dx = (targetCell.X + targetCell.Y / 2) - (X + Y / 2);
      if(dy >= 0 && dx >= 0 || dy < 0 && dx < 0) {
        return Math.Max(Math.Abs(dy), Math.Abs(dx));
      }
      // When the two offsets have opposite signs, no diagonal step covers both at once, so they
      // add. For example, dy = 1 and dx = -1 gives 2.
      return Math.Abs(dy) + Math.Abs(dx);
    }

    /// <summary>
    /// No bounds or neighbour checks are made here; CanLower and CanRaise hold those rules, so
    /// callers check them first.
    /// </summary>
    public void Lower() {
      --Level;
      Dirty = true;
    }

    public void Raise() {
      ++Level;
      Dirty = true;
    }

    /// <summary>
    /// True when some neighbour is a castle or connected town at this height or higher that is not
    /// a harbour, ruined or burnt.
    /// </summary>
    public bool HasHarbourSupportNeighbour {
      get {
        foreach(var neighbour in Neighbours) {
          if(neighbour.CanSupportHarbour(this)) {
            return true;
          }
        }
        return false;
      }
    }

    /// <summary>
    /// Finished, unruined connected town neighbours, excluding harbours.
    /// </summary>
    public List<GridCell> GetTownNeighboursThatCanPathBackToCastle() {
      var townNeighbours = new List<GridCell>();
      foreach(var neighbour in Neighbours) {
        if(neighbour.IsConnectedTown && !neighbour.IsBeingConstructed && !neighbour.IsRuined) {
          if(neighbour.IsHarbour) {
            continue;
          }
          townNeighbours.Add(neighbour);
        }
      }
      return townNeighbours;
    }

    /// <summary>
    /// Returns the first finished town neighbour whose structure reports it can grow into this
    /// cell, or null.
    /// </summary>
    public GridCell FindExpandableTownNeighbour() {
      foreach(var neighbour in Neighbours) {
        if(neighbour.IsTown) {
          var structure = neighbour.Structure;
          if(structure != null && !neighbour.IsBeingConstructed && structure.CanExpandInto(this)) {
            return neighbour;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Backed by the castle component. It reads 0 and ignores writes on non-castle cells. The tier
    /// count below behaves the same way.
    /// </summary>
    public int CastleConnectionCountTotal {
      get { return IsCastle ? Structure.TownCastle.ConnectionCountTotal : 0; }
      set {
        if(IsCastle) {
          Structure.TownCastle.ConnectionCountTotal = value;
          Dirty = true;
        }
      }
    }
    public int CastleConnectionCountForTier {
      get { return IsCastle ? Structure.TownCastle.ConnectionCountForTier : 0; }
      set {
        if(IsCastle) {
          Structure.TownCastle.ConnectionCountForTier = value;
          Dirty = true;
        }
      }
    }

    /// <summary>
    /// A wet cell is next to a waterfall when a higher wet neighbour's surface differs by more than
    /// 2 units. For example, this cell at Level 0 with 2 units (global 2) and a neighbour at Level
    /// 1 with 1 unit (global 6) differ by 4, so the result is true.
    /// </summary>
    public bool IsAdjacentToWaterfall {
      get {
        if(HasWater) {
          foreach(var neighbour in Neighbours) {
            if(neighbour.Level > Level && neighbour.HasWater) {
              if(Math.Abs(neighbour.GlobalWaterLevel - GlobalWaterLevel) > MaxPropagationWaterDistance) {
                return true;
              }
            }
          }
        }
        return false;
      }
    }

    public bool HasExpandableTownNeighbour {
      get {
        return FindExpandableTownNeighbour() != null;
      }
    }

    /// <summary>
    /// Fills every direction that has a cell on the grid, whatever its lock. Must run before
    /// UpdateLock, which enumerates this array.
    /// </summary>
    public void SetNeighboursIncludingHardLocked() {
      NeighboursIncludingHardLocked = new GridCellNeighbours();
      for(int direction = 0; direction < 6; ++direction) {
        int neighbourX = X;
        int neighbourY = Y;
        GetNeighbourPosition(direction, ref neighbourX, ref neighbourY);
        var neighbour = HexGrid.GetCell(neighbourX, neighbourY);
        if(neighbour != null) {
          NeighboursIncludingHardLocked[direction] = neighbour;
        }
      }
    }

    /// <summary>
    /// Same scan as above, but hard-locked cells are left out. It depends on neighbours' lock
    /// types, so it has to be rerun when a neighbour becomes or stops being hard-locked, which
    /// UpdateLock does.
    /// </summary>
    public void SetNeighbours() {
      Neighbours = new GridCellNeighbours();
      for(int direction = 0; direction < 6; ++direction) {
        int neighbourX = X;
        int neighbourY = Y;
        GetNeighbourPosition(direction, ref neighbourX, ref neighbourY);
        var neighbour = HexGrid.GetCell(neighbourX, neighbourY);
        // Map-edge gaps and hard-locked cells both leave the slot null.
        if(neighbour != null && neighbour.LockType != GridCellLockingType.HardLocked) {
          Neighbours[direction] = neighbour;
        }
      }
    }

    public override string ToString() {
      return X + ", " + Y + " " + Level + " " + CellType;
    }

    /// <summary>
    /// Ring-by-ring flood fill that maps each cell within range to its step distance, excluding
    /// this cell. For example, range 2 gives the six neighbours at 1 and up to twelve cells at 2.
    /// Any range of 1 or less still returns the first ring.
    /// </summary>
    public Dictionary<GridCell, int> GetCellsInRange(int range, bool includeLocked = false) {
      var visited = new Dictionary<GridCell, int> { { this, 0 } };
      var cells = new List<GridCell>(includeLocked ? NeighboursIncludingHardLocked : Neighbours);
      int cellIndex = 0;
      // Null slots are removed from the copied ring so later code can dereference every entry.
      while(cellIndex < cells.Count) {
        if(cells[cellIndex] == null) {
          cells.RemoveAt(cellIndex);
          continue;
        }
        visited.Add(cells[cellIndex], 1);
        ++cellIndex;
      }
      // Each pass expands the previous ring. A cell reached from two parents appears twice in
      // newCells, but it is recorded only once below, and expanding a duplicate adds nothing new.
      for(int rangeIndex = 1; rangeIndex < range; ++rangeIndex) {
        var newCells = new List<GridCell>();
        foreach(var cell in cells) {
          var neighbours = new List<GridCell>(includeLocked ? cell.NeighboursIncludingHardLocked : cell.Neighbours);
          for(int i = 0; i < neighbours.Count;) {
            if(neighbours[i] == null || visited.ContainsKey(neighbours[i])) {
              neighbours.RemoveAt(i);
            }
            else {
              ++i;
            }
          }
          newCells.AddRange(neighbours);
        }
        foreach(var cell in newCells) {
          if(!visited.ContainsKey(cell)) {
            visited.Add(cell, rangeIndex + 1);
          }
        }
        cells = newCells;
      }
      // The origin was seeded at distance 0 only to stop it being re-added, and is dropped from
      // the result.
      visited.Remove(this);
      return visited;
    }

    /// <summary>
    /// Like GetCellsInRange, but it walks hard-locked cells and stops at wet cells from the second
    /// ring on.
    /// </summary>
    public Dictionary<GridCell, int> GetDryCellsInRange(int range) {
      var visited = new Dictionary<GridCell, int> { { this, 0 } };
      // The first ring is taken unfiltered, so a wet neighbour appears at distance 1 and is still
      // expanded from.
      var cells = new List<GridCell>(NeighboursIncludingHardLocked);
      int cellIndex = 0;
      while(cellIndex < cells.Count) {
        if(cells[cellIndex] == null) {
          cells.RemoveAt(cellIndex);
          continue;
        }
        visited.Add(cells[cellIndex], 1);
        ++cellIndex;
      }
      for(int rangeIndex = 1; rangeIndex < range; ++rangeIndex) {
        var newCells = new List<GridCell>();
        foreach(var cell in cells) {
          var neighbours = new List<GridCell>(cell.NeighboursIncludingHardLocked);
          for(int i = 0; i < neighbours.Count;) {
            // Beyond the first ring, wet cells are neither recorded nor expanded.
            if(neighbours[i] == null || neighbours[i].HasWater || visited.ContainsKey(neighbours[i])) {
              neighbours.RemoveAt(i);
            }
            else {
              ++i;
            }
          }
          newCells.AddRange(neighbours);
        }
        foreach(var cell in newCells) {
          if(!visited.ContainsKey(cell)) {
            visited.Add(cell, rangeIndex + 1);
          }
        }
        cells = newCells;
      }
      visited.Remove(this);
      return visited;
    }

    /// <summary>
    /// Convenience overload for a single type.
    /// </summary>
    public Dictionary<GridCell, int> GetCellTypesInRange(int range, GridCellType cellType) {
      return GetCellTypesInRange(range, new List<GridCellType> { cellType });
    }

    /// <summary>
    /// Walks every cell in range first and filters by type only at the end, so cells of other types
    /// still carry the search outward. An empty type list keeps everything.
    /// </summary>
    private Dictionary<GridCell, int> GetCellTypesInRange(int range, List<GridCellType> cellTypes) {
      var visited = new Dictionary<GridCell, int> { { this, 0 } };
      var cells = new List<GridCell>(Neighbours);
      int cellIndex = 0;
      while(cellIndex < cells.Count) {
        if(cells[cellIndex] == null) {
          cells.RemoveAt(cellIndex);
          continue;
        }
        visited.Add(cells[cellIndex], 1);
        ++cellIndex;
      }
      for(int rangeIndex = 1; rangeIndex < range; ++rangeIndex) {
        var newCells = new List<GridCell>();
        foreach(var cell in cells) {
          var neighbours = new List<GridCell>(cell.Neighbours);
          for(int i = 0; i < neighbours.Count;) {
            if(neighbours[i] == null || visited.ContainsKey(neighbours[i])) {
              neighbours.RemoveAt(i);
            }
            else {
              ++i;
            }
          }
          newCells.AddRange(neighbours);
        }
        foreach(var cell in newCells) {
          if(!visited.ContainsKey(cell)) {
            visited.Add(cell, rangeIndex + 1);
          }
        }
        cells = newCells;
      }
      visited.Remove(this);
      if(cellTypes.Count > 0) {
        var cellsToRemove = new List<GridCell>(visited.Keys);
        foreach(var cell in cellsToRemove) {
          if(!cellTypes.Contains(cell.CellType)) {
            visited.Remove(cell);
          }
        }
      }
      return visited;
    }

    /// <summary>
    /// Depth-first search, capped at maxDistance, for the fewest steps to targetCell. It returns
    /// 9999 when the target is null or not reached, for example when it is farther away or shut off
    /// by the callback.
    /// </summary>
    public int DistanceToCell(GridCell targetCell, int maxDistance, DistanceToCellCanVisitCallback callback = null) {
      if(targetCell == null) {
        return 9999;
      }
      var visited = new Dictionary<GridCell, int>();
      DistanceToCellRecurse(targetCell, maxDistance, callback, visited, 0);
      var distance = visited.ContainsKey(targetCell) ? visited[targetCell] : 9999;
      return distance;
    }

    /// <summary>
    /// True when a non-path, unruined town is within maxDistance steps, counting both ends. This
    /// cell counts at distance 0 if it is such a town.
    /// </summary>
    public bool DistanceToTownCellCloserThan(int maxDistance) {
      var visited = new Dictionary<GridCell, int>();
      var validCells = new List<GridCell>();
      DistanceToTownRecurse(maxDistance, visited, validCells, 0);
      return validCells.Count > 0;
    }

    /// <summary>
    /// Breadth-first search from this cell that records each cell's parent. It returns the route
    /// target-first, ending with this cell, or null if unreachable. Asking for this cell itself
    /// returns null, since it is already in the history.
    /// </summary>
    public List<GridCell> GeneratePathFrom(GridCell targetCell, bool overWater, bool sameWaterLevel) {
      var searchHistory = new Dictionary<GridCell, GridCell> { { this, null } };
      var searchFrom = new List<GridCell>() { this };
      var searchNext = new List<GridCell>();

      do {
        foreach(var from in searchFrom) {
          foreach(var neighbour in from.Neighbours) {
            if(overWater && neighbour.WaterCount == 0) {
              continue;
            }
            var cell = neighbour;
            if(cell == null || searchHistory.ContainsKey(cell)) {
              continue;
            }
            if(sameWaterLevel && Math.Abs(cell.GlobalWaterLevel - GlobalWaterLevel) > 1) {
              continue;
            }
            // The first parent recorded for a cell wins, which is what makes the rebuilt route a
            // shortest one.
            searchHistory.Add(cell, from);
            searchNext.Add(cell);

            // The target is checked after it is recorded, so GeneratePathFromSet can already walk
            // back from it.
            if(cell == targetCell) {
              return GeneratePathFromSet(targetCell, searchHistory);
            }
          }
        }
        searchFrom.Clear();
        searchFrom.AddRange(searchNext);
        searchNext.Clear();
      } while(searchFrom.Count > 0);
      return null;
    }

    /// <summary>
    /// Recomputes the lock type in priority order: a manual lock, then sea or over-height cells,
    /// then water sources, then region and border rules.
    /// </summary>
    public void UpdateLock() {
      var oldLockType = LockType;
      // Any manual lock set on HexGrid overrides everything else.
      if(HexGrid.ManualLockType(this) != GridCellLockingType.None) {
        LockType = HexGrid.ManualLockType(this);
      }
      else if(IsSea || Level > HexGrid.MaxCellLevel) {
        LockType = GridCellLockingType.HardLocked;
      }
      else if(IsWaterSource) {
        LockType = IsTemporaryWaterSource ? GridCellLockingType.SoftLocked : GridCellLockingType.HardLocked;
      }
      else {
        LockType = GetLockTypeConsideringRegionCorners(this);
        // The first two rows are hard-locked. An otherwise unlocked cell in row 2 is softened to
        // soft-locked, giving a one-row buffer.
        if(Y < 2) {
          LockType = GridCellLockingType.HardLocked;
        }
        else if(Y == 2 && LockType == GridCellLockingType.Unlocked) {
          LockType = GridCellLockingType.SoftLocked;
        }
      }
      // Neighbours' filtered lists include or drop this cell depending on whether it is
      // hard-locked, so they are rebuilt only when that status flips.
      if(LockType != oldLockType) {
        if(LockType == GridCellLockingType.HardLocked || oldLockType == GridCellLockingType.HardLocked) {
          foreach(var neigbour in NeighboursIncludingHardLocked) {
            neigbour.SetNeighbours();
          }
        }
        Dirty = true;
      }
    }

    /// <summary>
    /// Adds the offset for the given direction in place. Row parity is read before Y changes, which
    /// is why the X update comes first.
    /// </summary>
    private static void GetNeighbourPosition(int direction, ref int cellX, ref int cellY) {
      cellX += cellY % 2 == 0 ? EvenIncrementsX[direction] : OddIncrementsX[direction];
      cellY += IncrementsY[direction];
    }

    /// <summary>
    /// Records the best distance seen per cell and revisits a cell only when reached more cheaply.
    /// This makes the stored distances shortest within the cap, at the cost of re-expanding
    /// improved cells.
    /// </summary>
    private void DistanceToCellRecurse(GridCell targetCell, int maxDistance, DistanceToCellCanVisitCallback callback, Dictionary<GridCell, int> visitedCells, int distance) {
      if(!visitedCells.ContainsKey(this)) {
        visitedCells.Add(this, distance);
      }
      else {
        // Equal or worse arrivals stop here; a strictly shorter one overwrites the record and
        // expands again.
        if(distance >= visitedCells[this]) {
          return;
        }
        visitedCells[this] = distance;
      }
      // The target is recorded but not expanded, so paths never route through it.
      if(this == targetCell) {
        return;
      }
      ++distance;
      if(distance > maxDistance) {
        return;
      }
      // The walk uses the filtered array when the target is unlocked and the full array otherwise,
      // so a locked target can still be reached through hard-locked cells.
      var neighbours = targetCell.IsUnlocked ? Neighbours : NeighboursIncludingHardLocked;
      foreach(var neighbour in neighbours) {
        if(callback == null || callback(neighbour)) {
          neighbour.DistanceToCellRecurse(targetCell, maxDistance, callback, visitedCells, distance);
        }
      }
    }

    /// <summary>
    /// Same relaxation scheme as DistanceToCellRecurse. Each town reached is added to validCells
    /// and not expanded further.
    /// </summary>
    private void DistanceToTownRecurse(int maxDistance, Dictionary<GridCell, int> visitedCells, List<GridCell> validCells, int distance) {
      if(!visitedCells.ContainsKey(this)) {
        visitedCells.Add(this, distance);
      }
      else {
        if(distance >= visitedCells[this]) {
          return;
        }
        visitedCells[this] = distance;
      }
      // A town may be added more than once if it is reached again by a shorter route. Callers only
      // test whether the list is empty.
      if(IsTown && !IsPathType && !IsRuined) {
        validCells.Add(this);
        return;
      }
      ++distance;
      if(distance > maxDistance) {
        return;
      }
      foreach(var neighbour in Neighbours) {
        neighbour.DistanceToTownRecurse(maxDistance, visitedCells, validCells, distance);
      }
    }

    /// <summary>
    /// Walks from this cell in one direction for as long as the next cell is a bridge (optionally
    /// finished only), counting steps that are explicitly linked from either side. An unlinked
    /// bridge cell is still walked through but not counted.
    /// </summary>
    private int CountBridgeSegments(int direction, bool constructedOnly = false) {
      int count = 0;
      var from = this;
      do {
        var neighbour = from.Neighbours[direction];
        if(neighbour != null && neighbour.IsBridge && (!constructedOnly || !neighbour.IsBeingConstructed)) {
          var to = neighbour;
          if(from.HasExplicitConnection(direction) || to.HasExplicitConnection(HexDirection.Opposite(direction))) {
            ++count;
          }
          from = to;
        }
        else {
          from = null;
        }
      } while(from != null);
      return count;
    }

    /// <summary>
    /// Counts set bits 0 to 5 of the explicit mask. It is 0 on non-path cells, because
    /// HasPathConnection checks the type.
    /// </summary>
    private int PathConnectionCount {
      get {
        int num = 0;
        for(int i = 0; i < 6; ++i) {
          if(HasPathConnection(i)) {
            ++num;
          }
        }
        return num;
      }
    }

    /// <summary>
    /// Cells on the outer rim or in a closed region are hard-locked, and so is any cell with a
    /// neighbour in a closed region, which leaves a hard-locked border inside open regions.
    /// </summary>
    private GridCellLockingType GetLockTypeConsideringRegionCorners(GridCell cell) {
      if(!cell.Region.IsOpen || cell.X <= 0 || cell.Y <= 0 || cell.X >= HexGrid.CellCountX - 1 || cell.Y >= HexGrid.CellCountY - 1) {
        return GridCellLockingType.HardLocked;
      }
      foreach(var neighbour in cell.NeighboursIncludingHardLocked) {
        if(!neighbour.Region.IsOpen) {
          return GridCellLockingType.HardLocked;
        }
      }
      return GridCellLockingType.Unlocked;
    }

    /// <summary>
    /// Follows parent links from the target until the origin's null parent, so the list runs target
    /// to origin.
    /// </summary>
    private static List<GridCell> GeneratePathFromSet(GridCell targetCell, Dictionary<GridCell, GridCell> searchHistory) {
      var from = targetCell;
      var path = new List<GridCell>();
      do {
        path.Add(from);
        from = searchHistory[from];
      } while(from != null);
      return path;
    }

    /// <summary>
    /// Base time is ProductionTime hours in seconds, cut by a percentage per skilled and military
    /// worker. For example, 2 hours is 7200 s; 3 workers at 10 percent each cut 30 percent, giving
    /// 5040 s.
    /// </summary>
    public int CraftingSeconds {
      get {
        var duration = RealmState.BattleSystemSettings.CraftingSettings.ProductionTime * 60 * 60;
        var reduction = (SkilledWorkersAssigned + MilitaryWorkerCount) * RealmState.BattleSystemSettings.CraftingSettings.CraftsmanSpeedup / 100f;
        var actualDurationInSeconds = (int)(duration - duration * (reduction));
        return actualDurationInSeconds;
      }
    }

    public bool IsBuyingGrazer {
      get {
        return IsBuyingSheep || IsBuyingCattle;
      }
    }

    public bool IsBuyingSheep {
      get {
        return RealmState.CellHasActiveAction(this, CellActionType.BuyingSheep);
      }
    }

    public bool IsBuyingCattle {
      get {
        return RealmState.CellHasActiveAction(this, CellActionType.BuyingCattle);
      }
    }

    /// <summary>
    /// Finds an upgrade action whether or not it is active; active reports which one. SpeedupCost
    /// uses it to charge only active upgrades.
    /// </summary>
    public bool IsBeingUpgraded(out bool active) {
      return RealmState.GetCellActionActiveOrInactive(this, CellActionType.Upgrading, out active) != null;
    }

    public bool CanBeginBurning {
      get {
        return !IsBeingBurnt && IsFlammable && !HasWater;
      }
    }

    public bool IsPropagator {
      get {
        return HasStructure && Structure.Propagator != null;
      }
    }

    public bool CanPropagate {
      get {
        return IsPropagator && Structure.CanPropagate;
      }
    }

    public bool IsPropagating {
      get {
        return RealmState.CellHasActiveAction(this, CellActionType.Propagate);
      }
    }

    public bool IsPausedProducer {
      get {
        var productionAction = RealmState.GetCellAction(this, CellActionType.Producing);
        return productionAction != null && productionAction.EventTimer.IsPaused;
      }
    }

    public bool IsFillingDam {
      get {
        return IsDam && RealmState.CellHasActiveAction(this, CellActionType.FillDam);
      }
    }

    public bool CanCattleFarmStartSkinning {
      get {
        var isCollectingCattle = Structure.Collector.CollectedGrazer == GrazerType.Cattle;
        var isCollectable = Structure.CanBeginCollecting(false, GrazerActionType.Skin);
        return isCollectingCattle && isCollectable;
      }
    }

    public bool CanCattleFarmStartTrading {
      get {
        var isCollectingCattle = Structure.Collector.CollectedGrazer == GrazerType.Cattle;
        var isCollectable = Structure.CanBeginCollecting(false, GrazerActionType.Trade);
        return isCollectingCattle && isCollectable;
      }
    }

    public bool CanCattleFarmStartBuyingCattle {
      get {
        var isCollectingCattle = Structure.Collector.CollectedGrazer == GrazerType.Cattle;
        var isCollectable = Structure.CanBeginCollecting(false, GrazerActionType.Trade);
        return isCollectingCattle && isCollectable;
      }
    }

    public bool CanSheepFarmStartButchering {
      get {
        var isCollectingSheep = Structure.Collector.CollectedGrazer == GrazerType.Sheep;
        var isCollectable = Structure.CanBeginCollecting(false, GrazerActionType.Butcher);
        return isCollectingSheep && isCollectable;
      }
    }

    public bool CanSheepFarmStartShearing {
      get {
        var isCollectingSheep = Structure.Collector.CollectedGrazer == GrazerType.Sheep;
        var isCollectable = Structure.CanBeginCollecting(false, GrazerActionType.Shear);
        return isCollectingSheep && isCollectable;
      }
    }

    public bool IsProducing {
      get {
        return RealmState.CellHasActiveAction(this, CellActionType.Producing);
      }
    }

    public bool IsCrafting {
      get {
        return RealmState.CellHasActiveAction(this, CellActionType.Crafting);
      }
    }

    public bool IsPledging {
      get {
        return RealmState.CellHasActiveAction(this, CellActionType.Pledging);
      }
    }

    /// <summary>
    /// Returns the decay action's progress, or 0 when no decay action exists in either state.
    /// </summary>
    public float DecayNormal {
      get {
        bool isRuination;
        CellAction decayAction = IsBeingDecayed ? RealmState.GetCellActionActiveOrInactive(this, CellActionType.Decay, out isRuination) : null;
        return decayAction != null ? decayAction.Progress : 0f;
      }
    }

    public bool IsBeingDecayed {
      get {
        return RealmState.CellHasActionActiveOrInactive(this, CellActionType.Decay);
      }
    }

    /// <summary>
    /// Raising is detected through the construction action's target cell type, not through this
    /// cell's own type.
    /// </summary>
    public bool IsBeingRaised {
      get {
        var constructionAction = RealmState.GetCellAction(this, CellActionType.Construct);
        return constructionAction != null && constructionAction.TargetCell.CellType == GridCellType.Raising;
      }
    }

    /// <summary>
    /// Either a dig in progress or a construction on a cell that is already the Lowering type.
    /// </summary>
    public bool IsBeingLowered {
      get {
        var diggingAction = RealmState.GetCellAction(this, CellActionType.Digging);
        var constructionAction = RealmState.GetCellAction(this, CellActionType.Construct);
        return diggingAction != null || (constructionAction != null && CellType == GridCellType.Lowering);
      }
    }

    public bool IsBeingRushed {
      get {
        var action = RealmState.GetCellAction(this, CellActionType.Collecting);
        return action != null && action.Rushed;
      }
    }

    public bool IsBeingTracked {
      get {
        return RealmState.CellHasActiveAction(this, CellActionType.Tracking);
      }
    }

    /// <summary>
    /// Only forest cells with no active action of any kind can host tracking.
    /// </summary>
    public bool CanTrackHere {
      get {
        return (CellType == GridCellType.DecidForest || CellType == GridCellType.PineForest) && !RealmState.CellHasActiveAction(this, CellActionType.None);
      }
    }

    public bool IsTracking {
      get {
        return RealmState.IsCellInvolvedInAction(this, CellActionType.Tracking);
      }
    }


    /// <summary>
    /// The cell whose collect action involves this one, or null. ExtractorCell below does the same
    /// for extraction.
    /// </summary>
    public GridCell CollectorCell {
      get {
        var action = RealmState.GetCellAction(this, CellActionType.Collecting);
        return action != null ? action.SourceCell : null;
      }
    }

    public GridCell ExtractorCell {
      get {
        var action = RealmState.GetCellAction(this, CellActionType.Extracting);
        return action != null ? action.SourceCell : null;
      }
    }

    public bool IsBeingNavigatedTo {
      get {
        return RealmState.CellHasActiveAction(this, CellActionType.Navigating);
      }
    }

    public bool IsBeingCollected {
      get {
        return RealmState.CellHasActiveAction(this, CellActionType.Collecting);
      }
    }

    /// <summary>
    /// Rushed extraction does not count as fishing.
    /// </summary>
    public bool IsBeingFished {
      get {
        var action = RealmState.GetCellAction(this, CellActionType.Extracting);
        return IsFish && action != null && !action.Rushed;
      }
    }

    public bool IsBeingDug {
      get {
        return RealmState.CellHasActiveAction(this, CellActionType.Digging);
      }
    }

    public bool IsBeingExtracted {
      get {
        return RealmState.CellHasActiveAction(this, CellActionType.Extracting);
      }
    }

    public bool IsProspecting {
      get {
        return RealmState.CellHasActiveAction(this, CellActionType.Prospecting);
      }
    }

    public bool IsBeingHunted {
      get {
        return IsHuntingPreyType && IsBeingExtracted;
      }
    }

    /// <summary>
    /// Grazer clearing and ice breaking both count as clearing.
    /// </summary>
    public bool IsBeingCleared {
      get {
        return RealmState.CellHasActiveAction(this, CellActionType.Clearing) || RealmState.CellHasActiveAction(this, CellActionType.ClearingGrazers) || RealmState.CellHasActiveAction(this, CellActionType.BreakingIce);
      }
    }

    public bool IsBeingCursed {
      get {
        return IsCastle && RealmState.CellHasActiveAction(this, CellActionType.BeingCursed);
      }
    }

    /// <summary>
    /// Returns the curse with the lowest progress, which is the one that started last, or null for
    /// non-castles and uncursed castles.
    /// </summary>
    public CellAction MostRecentCurseAction {
      get {
        CellAction earliestAction = null;
        if(IsCastle) {
          var actions = RealmState.GetCellActions(this, CellActionType.BeingCursed);
          foreach(var cursedAction in actions) {
            if(earliestAction == null || cursedAction.Progress < earliestAction.Progress) {
              earliestAction = cursedAction;
            }
          }
        }
        return earliestAction;
      }
    }

    public bool IsBeingBreakingIce {
      get {
        return RealmState.CellHasActiveAction(this, CellActionType.BreakingIce);
      }
    }

    public bool IsDamBeingFilled {
      get {
        return RealmState.CellHasActiveAction(this, CellActionType.FillDam);
      }
    }

    public bool IsCreatingWorker {
      get {
        return RealmState.CellHasActiveAction(this, CellActionType.CreatingWorker);
      }
    }

    /// <summary>
    /// Only constructables below tier 2 whose upgrade cost exists and is not zero can be upgraded.
    /// </summary>
    public bool IsUpgradableType {
      get {
        if(IsConstructable && Structure.Constructable.Tier < 2) {
          var constructionCost = RealmState.UpgradeCost(this);
          return constructionCost != null && !constructionCost.IsZero;
        }
        return false;
      }
    }

    public bool IsConstructable {
      get { return Structure != null && Structure.Constructable != null; }
    }

    public bool IsBeingConstructed {
      get {
        return RealmState.CellHasActiveAction(this, CellActionType.Construct);
      }
    }

    /// <summary>
    /// Wet cells count as flooded unless their type normally sits in water: fish, dam, Viking
    /// outpost, bridge or harbour.
    /// </summary>
    public bool IsFlooded {
      get {
        return HasWater && !IsFish && !IsDam && !IsVikingOutpost && !IsBridge && !IsHarbour;
      }
    }

    public bool IsBeingDemolished {
      get {
        return RealmState.CellHasActiveAction(this, CellActionType.Demolish);
      }
    }

    public bool IsBeingDoused {
      get {
        return RealmState.CellHasActiveAction(this, CellActionType.Douse);
      }
    }

    public bool CanTrackPrey {
      get {
        return IsFarm || IsWoodCutter || IsSheepFarm || IsCattleFarm;
      }
    }

    /// <summary>
    /// Compares walls already built around this building with the count of non-castle directions.
    /// CanDestroyATownWall needs at least one.
    /// </summary>
    public bool CanBuildATownWall {
      get {
        return CanHaveTownWalls && TownWallCount < MaximumTownWallCount;
      }
    }

    public bool CanDestroyATownWall {
      get {
        return CanHaveTownWalls && TownWallCount > 0;
      }
    }

    public bool CanHaveTownWalls {
      get {
        return IsNonBaseTown && Structure.TownBuilding.CanHaveTownWalls;
      }
    }

    public bool IsProcessedGrazer {
      get {
        return IsBeingSheared || IsBeingButchered || IsBeingSkinned || IsBeingTraded;
      }
    }

    public bool IsBeingSheared {
      get {
        return HasGrazers && RealmState.CellHasActiveAction(this, CellActionType.Shearing);
      }
    }

    public bool IsBeingButchered {
      get {
        return HasGrazers && RealmState.CellHasActiveAction(this, CellActionType.Butchering);
      }
    }

    public bool IsBeingSkinned {
      get {
        return HasGrazers && RealmState.CellHasActiveAction(this, CellActionType.Skinning);
      }
    }

    public bool IsBeingTraded {
      get {
        return HasGrazers && RealmState.CellHasActiveAction(this, CellActionType.Trading);
      }
    }

    /// <summary>
    /// Either the cell's own wet flag or nearby water or an irrigation master makes it fertile.
    /// </summary>
    public bool IsFertile {
      get { return IsWetted || IsIrrigated; }
    }

    /// <summary>
    /// Nothing is irrigated in winter. Otherwise a cell is irrigated within 2 steps of water, or
    /// inside the area of an assigned irrigation master.
    /// </summary>
    public bool IsIrrigated {
      get { 
        if(RealmState.Season == SeasonType.Winter) {
          return false;
        }
        bool isIrrigated = WaterDistance <= MaxPropagationWaterDistance;
        // The master's cell is looked up by its stored coordinates and is expected to have a
        // structure, whose capability area is queried.
        if(!isIrrigated && RealmState.AssignedMasters.ContainsKey(MasterType.IrrigationMaster)) {
          var masterDetails = RealmState.AssignedMasters[MasterType.IrrigationMaster];
          var cell = HexGrid.GetCell(masterDetails.CellX, masterDetails.CellY);
          var map = cell.Structure.GetCapabilityAreaCells(false);
          isIrrigated = map.ContainsKey(this);
        }
        return isIrrigated; 
      }
    }

    /// <summary>
    /// New forest needs fertile, dry, non-sand ground that is clear or cropped, with no grazers and
    /// no uncollected pickups.
    /// </summary>
    public bool CanStartForest {
      get {
        return IsFertile && !HasGrazers && !HasWater && !IsSand && 
          (IsClearType || IsCropType) && !HasActivePickups;
      }
    }

    public bool HasMobile {
      get { return Mobile != null; }
    }

    public bool HasActivePickups { 
      get { return RealmState.CellHasCollectablePickups(this); }
    }

    public ResourceType PickupsResourceType {
      get { return RealmState.CollectablePickupsType(this); }
    }

    /// <summary>
    /// Only vendors (blacksmith, market, tavern) that need workers at their tier require
    /// populating. MilitaryWorkerCount is 0 for everything else.
    /// </summary>
    public bool RequiresPopulating {
      get { 
        return IsTownVendor && (WorkersRequired > 0 || SkilledWorkersRequired > 0); 
      }
    }

    public int TownBuildingsRemaining {
      get { return IsCastle ? (MaxTownBuildings - TownBuildingCount) : 0; }
    }

    public int TownWallsRemaining {
      get {
        return IsCastle ? (MaxTownWalls - Structure.TownCastle.TownWallCount) : 0;
      }
    }

    public int TotalTownWallsCount {
      get { return IsCastle ? Structure.TownCastle.TownWallCount : 0; }
    }

    public bool IsTreeType { get { return CellType == GridCellType.DecidForest || CellType == GridCellType.PineForest; } }

    /// <summary>
    /// A natural resource can spawn only on dry tree, grass or barren cells with no pickups, mobile
    /// or invader lock.
    /// </summary>
    public bool IsFreeForNaturalResource {
      get {
        return !HasActivePickups && !HasWater && (IsTreeType || IsGrass || CellType == GridCellType.Barren) && !HasMobile && !HasInvaderLock;
      }
    }

    /// <summary>
    /// The setter only writes the connected flag on path or bridge cells with a structure; the
    /// getter reads it back through IsConnectedPathType.
    /// </summary>
    public bool IsActivePathType {
      get {
        return HasStructure && IsPathType && IsConnectedPathType;
      }
      set {
        if(HasStructure && IsPathType) {
          Structure.Path.Connected = value;
        }
      }
    }

    public bool CanDemolish { get { return IsConstructable && !IsBeingConstructed && !IsClearable && !IsBeingDemolished; } }
    public bool IsProducer { get { return Structure != null && Structure.Producer != null; } }
    public bool IsCollector { get { return Structure != null && Structure.Collector != null; } }
    public bool CanBecomeIdle { get { return IsCollector; } }
    public bool IsUnlocked { get { return LockType == GridCellLockingType.Unlocked; } }
    public int ProductionRank { get { return Structure != null && Structure.Producer != null ? (int)Structure.Producer.Rank : 0; } }
    public int MaxProductionRank { get { return Structure != null && Structure.Producer != null ? (int)Structure.Producer.MaxRank : 0; } }
    public bool IsExtractable { get { return IsExtractableType && Active && !HasActivePickups; } }
    /// <summary>
    /// Collectable only when production rank has reached its maximum and the structure is active
    /// with no pickups waiting.
    /// </summary>
    public bool IsCollectable { get { return Structure != null && Structure.Producer != null && Structure.Producer.Rank >= Structure.Producer.MaxRank && Active && !HasActivePickups; } }
    public bool IsCastle { get { return Structure != null && Structure.TownCastle != null; } }
    public bool IsGrass { get { return CellType == GridCellType.Grass; } }

    /// <summary>
    /// Water freezes in winter unless it is connected to the sea, and IsConnectedToSea requires
    /// Level 0.
    /// </summary>
    public bool IsIce { get { return RealmState.Season == SeasonType.Winter && LocalWaterLevel > 0 && !IsConnectedToSea; } }
    public bool IsBreakableIce { get { return LocalWaterLevel <= MaxIceChipWaterLevels && IsIce; } }
    public bool IsFrozenStructure { get { return IsIce && HasStructure && !IsHiddenFish && !IsFishingHut; } }

    public bool IsClearType { get { return GridCellTypeInfo.IsClearType(CellType); } }
    public bool IsTomb { get { return CellType == GridCellType.Tomb; } }
    public bool IsTavern { get { return CellType == GridCellType.Tavern; } }
    public bool IsChurch { get { return CellType == GridCellType.Church; } }
    public bool IsWorkshop { get { return CellType == GridCellType.Workshop; } }
    public bool IsWatchtower { get { return CellType == GridCellType.EnemyTower || CellType == GridCellType.EnemyTowerBase; } }
    /// <summary>
    /// Covers tombs, deposits, fish, natural resources and hunting prey. The getters below that
    /// read Structure.Extractable rely on this check.
    /// </summary>
    public bool IsExtractableType { get { return IsTomb || IsDeposit || IsFish || IsNaturalResource || IsGoldDeposit || IsHuntingPreyType; } }
    public bool IsFlammable { get { return false; } }
    public bool IsRuinableType { get { return IsNonBaseTown; } }

    /// <summary>
    /// Writes are ignored on non-extractable cells, as with the other structure-backed setters
    /// here.
    /// </summary>
    public int ExtractableCount {
      get { return IsExtractableType ? Structure.Extractable.ExtractableResourceValue : 0; }
      set {
        if(IsExtractableType) {
          Structure.Extractable.ExtractableResourceValue = value;
          Dirty = true;
        }
      }
    }
    /// <summary>
    /// The flag is stored on the collector component. Demolition hides it without clearing it.
    /// </summary>
    public bool ShowIdle {
      get { return HasStructure && !IsBeingDemolished && IsCollector && Structure.Collector.ShowIdle; }
      set {
        if(HasStructure && IsCollector && Structure.Collector.ShowIdle != value) {
          Structure.Collector.ShowIdle = value;
          Dirty = true;
        }
      }
    }

    /// <summary>
    /// A collector counts as idle when it is not busy and could start some job: collecting,
    /// rushing, farm processing, buying grazers or tracking. A propagator that still has cells to
    /// spread into is never idle.
    /// </summary>
    public bool IsIdle {
      get {
        // A structure is only considered here if it is not a propagator, cannot propagate, or has
        // no propagation targets left.
        if(HasStructure && (!IsPropagator || !CanPropagate || Structure.GetPropagationCellsAndDistances(Structure.PropagationLimitedToSameLevel).Count == 0)) {
          bool forFree;
          if(IsCollector && !IsBeingConstructed && !IsBeingDemolished && !IsBeingUpgraded(out forFree) && !IsProspecting && !IsTracking && ActiveCollections.Count <= 0 && ActiveExtractions.Count <= 0) {
            return Structure.CanBeginCollecting(false, GrazerActionType.None) || Structure.CanBeginCollecting(true, GrazerActionType.None) || CanCattleFarmStartTrading || CanCattleFarmStartSkinning || CanSheepFarmStartShearing || CanSheepFarmStartButchering || CanBeginBuyingGrazer || PlayerActionEvaluator.EvaluateStructureAction(RealmState, this, StructureCapability.Track, false).CanPerform;
          }
        }
        return false;
      }
    }

    /// <summary>
    /// Buying needs a sheep or cattle farm with free pasture next to it, no exclusive action
    /// running, a construction route, enough resources and, for cattle, available stock.
    /// </summary>
    public bool CanBeginBuyingGrazer {
      get {
        if(!IsCattleFarm && !IsSheepFarm) {
          return false;
        }
        var mobileType = IsCattleFarm ? MobileType.Cattle : MobileType.Sheep;
        var grazerType = mobileType == MobileType.Cattle ? GrazerType.Cattle : GrazerType.Sheep;
        // Only direct neighbours are offered as pasture candidates.
        var cells = SharedMobile.ValidPastureCells(grazerType, this, new HashSet<GridCell>(Neighbours));
        if(cells.Count == 0 || RealmState.CellHasExclusiveActiveAction(this, CellActionType.None)) {
          return false;
        }
        if(!RealmState.CanConstructVia(this, mobileType)) {
          return false;
        }
        var cost = RealmState.GetConstructionCost(mobileType);
        if(!RealmState.CanAfford(cost)) {
          return false;
        }
        if(mobileType == MobileType.Cattle && RealmState.AvailableCattleCount <= 0) {
          return false;
        }
        return true;
      }
    }
    /// <summary>
    /// Only constructables can be ruined, and the setter ignores others. A ruined structure is no
    /// longer a town (see IsTown).
    /// </summary>
    public bool IsRuined { get { return IsConstructable && Structure.Constructable.IsRuined; }
      set {
        if(IsConstructable) {
          Structure.Constructable.IsRuined = value;
        }
      }
    }

    /// <summary>
    /// For structures other than complete enemy towers, the EnemyTowerInspected flag is read as
    /// burnt. On complete enemy towers this property reads false.
    /// </summary>
    public bool IsBurnt {
      get { return Structure != null && !IsCompleteEnemyTower && Structure.Common.EnemyTowerInspected; }
      set {
        if(Structure != null) {
          Structure.Common.EnemyTowerInspected = value;
        }
      }
    }
    public bool HasWater { get { return WaterCount != 0; } }
    /// <summary>
    /// More than five water units, that is over one level's worth.
    /// </summary>
    public bool IsDeepWater { get { return WaterCount > 5; } }
    public bool HasPower { get { return IsChurch && Structure != null && Structure.GetPower() != PowerType.None; } }
    public bool IsEnemyTower { get { return IsCompleteEnemyTower || IsIncompleteEnemyTower; } }
    public bool IsCompleteEnemyTower { get { return CellType == GridCellType.EnemyTower; } }
    public bool IsIncompleteEnemyTower { get { return CellType == GridCellType.EnemyTowerBase; } }
    public bool IsVikingOutpost { get { return CellType == GridCellType.VikingOutpost; } }
    public bool IsVikingBarracks { get { return CellType == GridCellType.VikingBarracks; } }
    public bool IsBanditCamp { get { return CellType == GridCellType.BanditCamp; } }
    public bool IsInvaderCamp { get { return CellType == GridCellType.InvaderCamp; } }
    public bool IsRaiderCamp { get { return CellType == GridCellType.RaiderCamp; } }

    public int RaiderInvaderID {
      get {
        return HasStructure && (IsInvaderCamp || IsRaiderCamp) ? Structure.Common.RaiderInvaderID : -1;
      }
    }

    /// <summary>
    /// Camps carry an Invader value without being locked by it; every other cell with a non-zero
    /// Invader is locked.
    /// </summary>
    public bool HasInvaderLock { get { return CellType != GridCellType.InvaderCamp && CellType != GridCellType.RaiderCamp && Invader != 0; } }

    public bool IsWoodCutter { get { return CellType == GridCellType.WoodCutter; } }
    public bool IsMarket { get { return CellType == GridCellType.Market; } }
    public bool IsBlacksmith { get { return CellType == GridCellType.Blacksmith; } }
    public bool IsTownThatCanPathToCastle { get { return !IsHarbour && IsTown; } }
    /// <summary>
    /// A castle or town building that is not ruined. IsNonBaseTown below ignores ruin and excludes
    /// castles.
    /// </summary>
    public bool IsTown { get {
        return !IsRuined && Structure != null && (Structure.TownBuilding != null || Structure.TownCastle != null);
      }
    }
    public bool IsNonBaseTown { get { return Structure != null && Structure.TownBuilding != null; } }
    public bool IsCropType { get { return CellType == GridCellType.Crop; } }
    public bool IsFish { get { return CellType == GridCellType.Fish; } }

    /// <summary>
    /// Fish are hidden in winter unless a fishing hut covers them.
    /// </summary>
    public bool IsHiddenFish {
      get { 
        return CellType == GridCellType.Fish && RealmState.Season == SeasonType.Winter && !IsFishingHut; 
      }
    }

    public bool IsFishingHut {
      get {
        return CellType == GridCellType.Fish && RealmState.FishingHuts.Contains(this);
      }
    }

    public bool IsNaturalResource { get { return GridCellTypeInfo.IsNaturalResource(CellType); } }
    public bool IsNaturalFood { get { return CellType == GridCellType.NaturalFood; } }
    public bool IsNaturalWood { get { return CellType == GridCellType.NaturalWood; } }
    public bool IsNaturalStone { get { return CellType == GridCellType.NaturalStone; } }
    public bool IsNaturalSilver { get { return CellType == GridCellType.NaturalSilver; } }
    public bool IsHuntingPreyType {
      get {
        return CellType == GridCellType.HuntingBears || CellType == GridCellType.HuntingBoars || CellType == GridCellType.HuntingWolves;
      }
    }
    public bool IsRaise { get { return CellType == GridCellType.Raising; } }
    public bool IsRaiseLower { get { return CellType == GridCellType.Raising || CellType == GridCellType.Lowering; } }

    public bool IsTownVendor { get { return CellType == GridCellType.Blacksmith || CellType == GridCellType.Market || CellType == GridCellType.Tavern; } }
    public bool IsTownResidence { get { return CellType == GridCellType.Slums || CellType == GridCellType.Houses || CellType == GridCellType.Mansions; } }

    public bool IsQuarry {
      get { return CellType == GridCellType.Quarry; }
    }

    public bool IsDigsite { get { return CellType == GridCellType.Digsite; } }
    public bool IsDryHarbour { get { return IsHarbour && !HasWater; } }
    public bool IsFrozenHarbour { get { return IsHarbour && HasWater && RealmState.Season == SeasonType.Winter; } }
    public bool IsStumpsType { get { return CellType == GridCellType.DecidStumps || CellType == GridCellType.PineStumps; } }
    public bool IsForestType { get { return CellType == GridCellType.PineForest || CellType == GridCellType.DecidForest; } }
    public bool IsDeposit { get { return CellType == GridCellType.StoneDeposit || CellType == GridCellType.CoalDeposit || CellType == GridCellType.SilverDeposit || CellType == GridCellType.GoldDeposit; } }
    public bool IsStoneDeposit { get { return CellType == GridCellType.StoneDeposit; } }
    public bool IsGoldDeposit { get { return CellType == GridCellType.GoldDeposit; } }
    public bool IsSilverDeposit { get { return CellType == GridCellType.SilverDeposit; } }
    public bool IsCoalDeposit { get { return CellType == GridCellType.CoalDeposit; } }
    public bool IsDam { get { return CellType == GridCellType.Dam; } }
    public bool IsActiveDam { get { return IsDam && !IsBeingConstructed && !IsRuined; } }
    public bool IsPath { get { return CellType == GridCellType.Path; } }
    public bool IsPathType { get { return CellType == GridCellType.Path || CellType == GridCellType.Bridge; } }
    public bool IsPathConnected { get { return Structure != null && Structure.Path != null && Structure.Path.Connected; } }
    public bool IsBridge { get { return Structure != null && Structure.Path != null && CellType == GridCellType.Bridge; } }
    public bool IsFarm { get { return CellType == GridCellType.Farm; } }
    public bool IsArcheryRange { get { return CellType == GridCellType.ArcheryRange; } }
    public bool IsSheepFarm { get { return CellType == GridCellType.SheepFarm; } }
    public bool IsCattleFarm { get { return CellType == GridCellType.CattleFarm; } }
    public bool IsHarbour { get { return CellType == GridCellType.Harbour; } }
    /// <summary>
    /// Needs a wet, intact harbour that is not being ruined.
    /// </summary>
    public bool CanConnectTownsOverWater { get { return IsHarbour && HasWater && !IsRuined && !IsBeingRuined; } }

    public bool IsSand { get { return CellType == GridCellType.Sand; } }
    public bool IsSea { get { return CellType == GridCellType.Sea; } }

    /// <summary>
    /// ResourceType.Count serves as the no-resource value in these getters when the component is
    /// absent.
    /// </summary>
    public ResourceType ProducedResource {
      get { return IsProducer ? Structure.Producer.ProducedResource : ResourceType.Count; }
    }

    public ResourceType CollectedResource {
      get { return IsCollector ? Structure.Collector.CollectedResource : ResourceType.Count; }
    }

    public ResourceType ExtractableResource {
      get { return IsExtractableType ? Structure.Extractable.ExtractableResource : ResourceType.Count; }
    }

    public int ExtractableResourceValue {
      get { return IsExtractableType ? Structure.Extractable.ExtractableResourceValue : 0; }
    }

    public int MaxExtractableResourceValue {
      get { return IsExtractableType ? Structure.Extractable.MaxExtractableResourceValue : 0; }
    }

    public bool IsMilitaryBuilding { get { return GridCellTypeInfo.IsMilitaryBuilding(CellType); } }
    public bool IsMilitaryTownBuilding { get { return GridCellTypeInfo.IsMilitaryTownBuilding(CellType); } }

    /// <summary>
    /// The quarry's coordinates are stored in PropagationRange: X in bits 24 to 31 and Y in bits 16
    /// to 23. For example, quarry (7,12) is stored as 0x070C0000 plus the low 16 bits. Null is
    /// returned when the stored cell is gone or is no longer a quarry.
    /// </summary>
    public GridCell DigsitesQuarry {
      get {
        if(IsDigsite) {
          var quarryX = (Structure.Propagator.PropagationRange >> 24) & 0xff;
          var quarryY = (Structure.Propagator.PropagationRange >> 16) & 0xff;
          var possibleQuarry = RealmState.HexGrid.GetCell(quarryX, quarryY);
          return possibleQuarry != null && possibleQuarry.IsQuarry ? possibleQuarry : null;
        }
        return null;
      }
      set {
        if(IsDigsite) {
          // The low 16 bits are kept and the coordinate bytes are rewritten. Y is masked to one
          // byte before it is ORed in.
          Structure.Propagator.PropagationRange &= 0xffff;
          Structure.Propagator.PropagationRange |= value.X << 24;
          Structure.Propagator.PropagationRange |= (value.Y << 16) & 0xff0000;
        }
      }
    }

    /// <summary>
    /// The order of checks matters: water always prevents grass, stumps always allow it even when
    /// wetted, and otherwise wetted cells are excluded before the type test.
    /// </summary>
    public bool CanGrowGrass {
      get {
        if(HasWater) {
          return false;
        }
        if(CellType == GridCellType.PineStumps || CellType == GridCellType.DecidStumps) {
          return true;
        }
        if(IsWetted) {
          return false;
        }
        return IsBeingConstructed || CellType == GridCellType.Grass || CellType == GridCellType.Riverbed || CellType == GridCellType.Barren;
      }
    }

    public int Tier {
      get {
        return IsConstructable ? Structure.Constructable.Tier : 0;
      }
      set {
        if(IsConstructable) {
          Structure.Constructable.Tier = value;
          Dirty = true;
        }
      }
    }

    /// <summary>
    /// Military workers stand in for any role, so only the combined totals are compared.
    /// </summary>
    public bool IsFullySkilled { get { return SkilledWorkerCount + MilitaryWorkerCount >= SkilledWorkersRequired + WorkersRequired; } }

    /// <summary>
    /// Military workers come from a neighbour bonus but are capped by the number of military town
    /// buildings next door. For example, a bonus of 2 with 3 military neighbours gives 2.
    /// </summary>
    public int MilitaryWorkerCount {
      get {
        if(!RequiresPopulating) {
          return 0;
        }
        int bonusValue = 0;
        var bonusType = NeighboursBonus.Calculate(this, out bonusValue);
        int bonusCount = bonusType == NeighboursBonusType.MilitaryWorkerBonus ? bonusValue : 0;
        int militaryNeighbourCount = 0;
        foreach(var neighbour in Neighbours) {
          if(neighbour.IsMilitaryTownBuilding) {
            ++militaryNeighbourCount;
          }
        }
        return Math.Min(bonusCount, militaryNeighbourCount);
      }
    }

    /// <summary>
    /// The getter works for any constructable, but writes are stored only on churches.
    /// </summary>
    public int PledgeCount {
      get {
        return IsConstructable ? Structure.Constructable.PledgeCount : 0;
      }
      set {
        if(IsChurch) {
          Structure.Constructable.PledgeCount = value;
          Dirty = true;
        }
      }
    }

    /// <summary>
    /// Skilled slots still open are reserved before unskilled ones are offered. For example, 2
    /// skilled and 3 unskilled required with 1 skilled and 2 unskilled assigned gives 5 - 3 - 1 =
    /// 1, so one unskilled worker can still join.
    /// </summary>
    public bool CanAssignWorker {
      get {
        var maxWorkers = SkilledWorkersRequired + WorkersRequired;
        var actualAssigned = SkilledWorkersAssigned + WorkersAssigned;
        var actualSkilledNeeded = Math.Max(0, SkilledWorkersRequired - SkilledWorkersAssigned);
        var actualNeeded = maxWorkers - actualAssigned - actualSkilledNeeded;
        var canAssign = actualNeeded > 0;
        return canAssign;
      }
    }

    /// <summary>
    /// Skilled workers may fill any open slot, so only the total is checked.
    /// </summary>
    public bool CanAssignSkilledWorker {
      get {
        var maxWorkers = SkilledWorkersRequired + WorkersRequired;
        var actualAssigned = SkilledWorkersAssigned + WorkersAssigned;
        return maxWorkers > actualAssigned;
      }
    }

    /// <summary>
    /// Vendors need 5 workers in total at every tier; the skilled share comes from the per-tier
    /// table. For example, a table entry of 2 at this tier gives 2 skilled and 3 unskilled.
    /// </summary>
    public int WorkersRequired { get { return IsTownVendor ? (5 - Structure.TownBuilding.SkilledWorkersRequired[Tier]) : 0; } }
    public int SkilledWorkersRequired { get { return IsTownVendor ? Structure.TownBuilding.SkilledWorkersRequired[Tier] : 0; } }

    public int WorkerCount { get { return WorkerLifetimes.Count; } }
    public int SkilledWorkerCount { get { return SkilledWorkerLifetimes.Count; } }

    public bool EnemyTowerInspected {
      set {
        if(CellType == GridCellType.EnemyTower) {
          Structure.Common.EnemyTowerInspected = value;
        }
      }
    }

    /// <summary>
    /// Castles use themselves and town buildings use their castle; anything else gets 0.
    /// </summary>
    public int TownTavernConnectionCount {
      get {
        var townCastleCell = IsCastle ? this : (IsNonBaseTown ? TownCastleCell : null);
        return townCastleCell != null ? RealmState.TownsTavernConnectionCount(townCastleCell) : 0;
      }
    }

    /// <summary>
    /// Like HasExplicitConnection below but without the negative-direction guard.
    /// </summary>
    public bool HasPathConnection(int direction) { return IsPathType && Structure != null && Structure.Path != null && (Structure.Path.ExplicitConnectionMask & (1 << direction)) != 0; }

    /// <summary>
    /// True when some neighbour is a connected path or bridge whose explicit mask points back at
    /// this path, bridge or enemy tower.
    /// </summary>
    public bool IsPathOrEnemyTowerConnectedToCastle {
      get {
        if(IsPathType || IsEnemyTower) {
          foreach(var neighbour in Neighbours) {
            int oppositeDirection = neighbour.DirectionTo(this);
            if(neighbour.HasStructure && neighbour.IsPathType && neighbour.HasExplicitConnection(oppositeDirection) && neighbour.IsConnectedPathType) {
              return true;
            }
          }
        }
        return false;
      }
    }

    /// <summary>
    /// This cell plus the linked, finished bridge segments in both directions along PathDirection.
    /// For example, two linked cells ahead and one behind give 4.
    /// </summary>
    public int BridgeLength { get { return IsBridge ? 1 + CountBridgeSegments(PathDirection, true) + CountBridgeSegments(HexDirection.Opposite(PathDirection), true) : 0; } }

    /// <summary>
    /// Prey needs an unlocked, dry forest cell whose neighbours are all unlocked, which keeps it
    /// away from locked borders.
    /// </summary>
    public bool CanSupportHuntingPrey {
      get {
        if(IsUnlocked && IsForestType && !IsFlooded) {
          bool hasLockedOrHardlockedNeighbour = false;
          foreach(var neighbour in Neighbours) {
            if(neighbour.LockType != GridCellLockingType.Unlocked) {
              hasLockedOrHardlockedNeighbour = true;
              break;
            }
          }
          return !hasLockedOrHardlockedNeighbour;
        }
        return false;
      }
    }

    public bool HasHuntingPrey {
      get { return RealmState.CellHasHuntingPrey(this); }
    }
    public int CityRange { get { return IsCastle ? RealmState.MaxCityRange(Tier) : 0; } }
    public bool IsCursing { get { return RealmState.GetCellAction(this, CellActionType.Cursing) != null; } }

    /// <summary>
    /// The collector's base range, raised by the master's effect value when an assigned master
    /// increases grazer farm range.
    /// </summary>
    public int CollectionRange {
      get {
        if(!IsCollector) {
          return 0;
        }
        var collectionRange = Structure.Collector.CollectionRange;
        if(AssignedMasterEffectType == MasterEffectType.IncreasedGrazerFarmRange) {
          collectionRange += (int)AssignedMasterEffectValue;
        }
        return collectionRange;
      }
    }

    public PowerType ActivePower() {
      int rank;
      return ActivePower(out rank);
    }

    /// <summary>
    /// Only churches have a power, and its rank comes from the military config. Other cells give
    /// None and rank 0.
    /// </summary>
    public PowerType ActivePower(out int rank) {
      if(IsChurch) {
        var power = Structure.GetPower();
        rank = RealmState.MilitaryConfig.GetPowerRank(power);
        return power;
      }
      rank = 0;
      return PowerType.None;
    }

    /// <summary>
    /// Finds the unit whose stored grid position matches this cell, or null.
    /// </summary>
    public MilitaryConfig.Unit ResidentUnit {
      get {
        var availableUnits = RealmState.MilitaryConfig.GetAvailableUnits();
        foreach(var availableUnit in availableUnits) {
          if(availableUnit.GridCellX == X && availableUnit.GridCellY == Y) {
            return RealmState.MilitaryConfig.GetUnit(availableUnit.ID);
          }
        }
        return null;
      }
    }

    public MasterEffectType AssignedMasterEffectType {
      get {
        var masterType = AssignedMasterType;
        return masterType != MasterType.None ? RealmState.MasterTypeDetails(masterType).EffectType : MasterEffectType.None;
      }
    }

    public float AssignedMasterEffectValue {
      get {
        var masterType = AssignedMasterType;
        return masterType != MasterType.None ? RealmState.MasterTypeDetails(masterType).EffectValue : 0;
      }
    }

    /// <summary>
    /// The getter scans assigned masters for one stationed at these coordinates. The setter first
    /// checks that the master type is allowed here, and does nothing if it is not.
    /// </summary>
    public virtual MasterType AssignedMasterType {
      get {
        foreach(var masterDetail in RealmState.AssignedMasters.Values) {
          if(X == masterDetail.CellX && Y == masterDetail.CellY) {
            return masterDetail.MasterType;
          }
        }
        return MasterType.None;
      }
      set {
        bool canAssign = CanAssignMasterType(value);
        if(canAssign) {
          var oldAssigned = AssignedMasterType;
          // Reassigning the same master is a no-op, which avoids duplicate OnMasterAssigned
          // notifications.
          if(value == oldAssigned) {
            return;
          }
          Dirty = true;
          // Unassigning removes the dictionary entry of whichever master was here and notifies the
          // structure.
          if(value == MasterType.None) {
            RealmState.AssignedMasters.Remove(oldAssigned);
            if(Structure != null) {
              Structure.OnMasterUnassigned(oldAssigned);
            }
          }
          else {
            // Dictionary.Add throws when the key exists, so the new master type must not already
            // be assigned on any cell.
            RealmState.AssignedMasters.Add(value, new AssignedMasterDetails(this, value));
            if(Structure != null) {
              Structure.OnMasterAssigned(value);
            }
          }
        }
      }
    }

    /// <summary>
    /// Only a cell with no master qualifies, and then only if some master off cooldown and not yet
    /// assigned anywhere may occupy this building type.
    /// </summary>
    public bool CanAssignMaster {
      get {
        if(AssignedMasterType == MasterType.None) {
          foreach(var masterDetail in RealmState.AssignableMasters) {
            if(masterDetail.Value.OnCooldown) {
              continue;
            }
            var masterType = masterDetail.Key;
            if(CanAssignMasterType(masterType) && !RealmState.AssignedMasters.ContainsKey(masterType)) {
              return true;
            }
          }
        }
        return false;
      }
    }

    public bool HasAssignedMaster {
      get {
        return AssignedMasterType != MasterType.None;
      }
    }

    /// <summary>
    /// None is always accepted so that unassigning works. Overseers are also limited to tiers below
    /// 2.
    /// </summary>
    public bool CanAssignMasterType(MasterType masterType) {
      bool acceptsMasterType = (masterType == MasterType.None || (RealmState.MasterTypeDetails(masterType).CanOccupyBuilding(CellType) && !IsRuined));
      if(!acceptsMasterType) {
        return false;
      }
      if(masterType == MasterType.Overseer) {
        return Tier < 2;
      }
      return true;
    }

    /// <summary>
    /// True when the master sits on this cell or within range steps of it by hex distance.
    /// </summary>
    public bool HasAssignedMasterInRange(MasterType masterType, int range) {
      if(RealmState.AssignedMasters.ContainsKey(masterType)) {
        var assigned = RealmState.AssignedMasters[masterType];
        var masterCell = HexGrid.GetCell(assigned.CellX, assigned.CellY);
        return this == masterCell || DistanceTo(masterCell) <= range;
      }
      return false;
    }

    public bool Upgradable { get { return HasStructure && Structure.Upgradable; } }
    public bool Active { get { return HasStructure && Structure.Active; } }

    public int TownWorkerCount {
      get {
        return IsCastle ? Structure.TownCastle.WorkerPool + Structure.TownCastle.SkilledWorkerPool : 0;
      }
    }

    public GridCell MobilesPreviousCell {
      get {
        return Mobile != null ? Mobile.Common.PreviousCell : null;
      }
    }

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, three cases clear: breakable ice that is not being
    /// demolished and not a water source; grazers not being processed; or, with no grazers or
    /// pickups, one of the listed removable types such as uncursed tombs or visible fish.
    /// </summary>
    public bool IsClearable {
      get {
        return 
          IsBreakableIce && !IsBeingDemolished && !IsWaterSource || 
          (HasGrazers && !Mobile.IsBeingProcessed || 
          (!HasGrazers && !HasActivePickups && (
            (IsTomb && !IsCursing) || 
            IsBridge || IsDam || 
            (IsFish && (!IsHiddenFish || IsBreakableIce)) || 
            (IsHuntingPreyType || IsDeposit || IsForestType || IsCropType || IsRuined || IsBurnt || IsPath || IsGoldDeposit) ||
            IsDigsite)));
      }
    }

    public bool CanHaveCompletableProductionAction {
      get { return IsTown && IsProducer && !IsMarket; }
    }

    public bool IsConnectedPathType { get { return HasStructure && (IsPathType && Structure.Path.Connected); } }

    /// <summary>
    /// A town building counts as connected while it has a castle assigned. Castles themselves have
    /// no TownCastleCell.
    /// </summary>
    public bool IsConnectedTown { get { return HasStructure && TownCastleCell != null; } }

    /// <summary>
    /// Returns a non-ruined tavern among the castle's town buildings in range, or null.
    /// </summary>
    public GridCell CastlesTownTavern {
      get {
        if(IsCastle) {
          var townCells = FindCastlesTownBuildingCells(connectedOnly: false);
          foreach(var cell in townCells) {
            if(cell.IsTavern && !cell.IsRuined) {
              return cell;
            }
          }
        }
        return null;
      }
    }

    public bool CastlesTownHasTavern {
      get {
        return CastlesTownTavern != null;
      }
    }

    /// <summary>
    /// Scans every cell within the castle tier's city range for unruined town buildings; with
    /// connectedOnly, they must also belong to a castle.
    /// </summary>
    public List<GridCell> FindCastlesTownBuildingCells(bool connectedOnly) {
      var cells = new List<GridCell>();
      if(IsCastle) {
        var cellsInRange = GetCellsInRange(RealmState.MaxCityRange(Tier));
        foreach(var cell in cellsInRange.Keys) {
          if(cell.IsNonBaseTown && !cell.IsRuined) {
            if(!connectedOnly || cell.IsConnectedTown) {
              cells.Add(cell);
            }
          }
        }
      }
      return cells;
    }

    /// <summary>
    /// Path and bridge cells read the shared Direction field as their path direction; every other
    /// cell reads 999. HasImplicitConnection treats 999 as no direction.
    /// </summary>
    public int PathDirection {
      get { return HasStructure && IsPathType ? Structure.Common.Direction : 999; }
      set {
        if(HasStructure) {
          Structure.Common.Direction = value;
        }
      }
    }

    /// <summary>
    /// Shares Structure.Common.Direction with PathDirection; only the getter's type test tells the
    /// two meanings apart.
    /// </summary>
    public int StructureOrientation {
      get { return HasStructure && !IsPathType ? Structure.Common.Direction : 999; }
      set {
        if(HasStructure) {
          Structure.Common.Direction = value;
        }
      }
    }

    public bool ShowRaidedOrInvadedWarning {
      get {
        return HasStructure && HasInvaderLock && !IsForestType && !IsRuined && !IsRaiderCamp && !IsInvaderCamp;
      }
    }

    /// <summary>
    /// Shows a warning for structures that are inactive, disconnected town buildings, dry harbours
    /// or flooded. Forests, ruins, fish, camps and cells being built or demolished are exempt.
    /// </summary>
    public bool ShowDisabledWarning {
      get {
        if(HasStructure && !IsForestType && !IsRuined && !IsBeingDemolished && !IsBeingConstructed && !IsFish && !IsRaiderCamp && !IsInvaderCamp) {
          // A frozen harbour decides on its own: the warning shows only when its upgrade action is
          // paused, and the other checks are skipped.
          if(IsFrozenHarbour) {
            var action = RealmState.GetExclusiveCellAction(this, CellActionType.Upgrading);
            return action != null && action.IsPaused;
          }
          if(!Active) {
            return true;
          }
          if(IsNonBaseTown && !IsConnectedTown) {
            return true;
          }
          if(IsDryHarbour) {
            return true;
          }
          if(IsFlooded) {
            return true;
          }
        }
        return false;
      }
    }

    /// <summary>
    /// Staffing warnings are suppressed whenever the disabled warning already shows.
    /// </summary>
    public bool ShowWorkersWarning {
      get {
        return !ShowDisabledWarning && HasStructure && IsNonBaseTown && !IsBeingConstructed && !IsFullyStaffed && !IsRuined && !IsBeingDemolished;
      }
    }

    public bool HasDryNeighbour {
      get {
        foreach(var neighbour in Neighbours) {
          if(neighbour.WaterCount == 0) {
            return true;
          }
        }
        return false;
      }
    }

    public bool HasWaterNeighbour {
      get {
        foreach(var neighbour in Neighbours) {
          if(neighbour.WaterCount > 0) {
            return true;
          }
        }
        return false;
      }
    }

    /// <summary>
    /// Lowering needs a dry, unlocked cell above level 0 with no structure (apart from digsites or
    /// raise/lower markers), no grazers, and no neighbour higher now or after a pending raise. This
    /// stops neighbours from ending up two levels above.
    /// </summary>
    public bool CanLower() {
      if(Level == 0 || WaterCount > 0) {
        return false;
      }
      return IsUnlocked && (!HasStructure || IsDigsite || IsRaiseLower) && !HasGrazers && GetHigherNeighbourCount(includeTransitions: true) == 0;
    }

    /// <summary>
    /// Raising requires that no neighbour is lower, counting pending lowers. After the raise every
    /// neighbour is therefore at most one level below.
    /// </summary>
    public bool CanRaise() {
      if(Level >= HexGrid.MaxCellLevel || WaterCount > 0) {
        return false;
      }
      return IsUnlocked && !HasGrazers && (!HasStructure || IsRaiseLower) && GetLowerNeighbourCount(includeTransitions: true) == 0;
    }

    /// <summary>
    /// Same height rules as CanRaise, without the lock, structure and grazer checks.
    /// </summary>
    public bool CanFillDam() {
      if(Level >= HexGrid.MaxCellLevel || WaterCount > 0) {
        return false;
      }
      return GetLowerNeighbourCount(includeTransitions: true) == 0;
    }

    /// <summary>
    /// With includeTransitions, a neighbour being raised counts as one level higher. For example,
    /// an equal-level neighbour under raising counts as higher.
    /// </summary>
    public int GetHigherNeighbourCount(bool includeTransitions) {
      var higherNeighbours = 0;
      foreach(var cell in NeighboursIncludingHardLocked) {
        var cellLevel = cell.Level;
        if(includeTransitions && cell.IsBeingRaised) {
          ++cellLevel;
        }
        if(cell.Level > Level || (includeTransitions && cellLevel > Level)) {
          ++higherNeighbours;
        }
      }

      return higherNeighbours;
    }

    /// <summary>
    /// Counts dry neighbours, including hard-locked ones, at exactly this cell's level.
    /// </summary>
    public int DryEqualLevelNeighbourCount {
      get {
        var higherNeighbours = 0;
        foreach(var cell in NeighboursIncludingHardLocked) {
          if(!cell.HasWater && cell.Level == Level) {
            ++higherNeighbours;
          }
        }
        return higherNeighbours;
      }
    }

    /// <summary>
    /// Sheep and cattle farms report their processing actions instead of plain collecting.
    /// </summary>
    public List<CellAction> ActiveCollections { get { return IsSheepFarm ? ActiveSheepFarmCollections : IsCattleFarm ? ActiveCattleFarmCollections : RealmState.GetCellActionsInvolving(this, CellActionType.Collecting); } }
    public List<CellAction> ActiveExtractions { get { return RealmState.GetCellActionsInvolving(this, CellActionType.Extracting); } }

    public List<CellAction> ActiveSheepFarmCollections {
      get {
        var cellActions = RealmState.GetCellActionsInvolving(this, CellActionType.Shearing);
        cellActions.AddRange(RealmState.GetCellActionsInvolving(this, CellActionType.Butchering));
        return cellActions;
      }
    }
    public List<CellAction> ActiveCattleFarmCollections {
      get {
        var cellActions = RealmState.GetCellActionsInvolving(this, CellActionType.Trading);
        cellActions.AddRange(RealmState.GetCellActionsInvolving(this, CellActionType.Skinning));
        return cellActions;
      }
    }
    /// <summary>
    /// Counts extraction actions involving this cell, either only rushed ones or only normal ones.
    /// GetActiveCollectionCount below does the same for collecting.
    /// </summary>
    public int GetActiveMiningCount(bool rushed) {
      int count = 0;
      var miningActions = RealmState.GetCellActionsInvolving(this, CellActionType.Extracting);
      foreach(var miningAction in miningActions) {
        if(rushed) {
          if(miningAction.Rushed) {
            ++count;
          }
        }
        else if(!miningAction.Rushed) {
          ++count;
        }
      }
      return count;
    }

    public int GetActiveCollectionCount(bool rushed) {
      int count = 0;
      var collectionActions = RealmState.GetCellActionsInvolving(this, CellActionType.Collecting);
      foreach(var collectionAction in collectionActions) {
        if(rushed) {
          if(collectionAction.Rushed) {
            ++count;
          }
        }
        else if(!collectionAction.Rushed) {
          ++count;
        }
      }
      return count;
    }

    /// <summary>
    /// Index of the worker lifetime with the fewest seconds on its timer, or -1 with no workers. On
    /// ties the first one found is kept.
    /// </summary>
    public int NextRetiringWorkerTimerIndex {
      get {
        var timerIndex = -1;
        float lowestCompletionSeconds = float.MaxValue;
        var workers = WorkerLifetimes;
        for(int i = 0; i < workers.Count; ++i) {
          var workerTimer = workers[i];
          if(workerTimer.EventTimer.Seconds < lowestCompletionSeconds) {
            timerIndex = i;
            lowestCompletionSeconds = workerTimer.EventTimer.Seconds;
          }
        }
        return timerIndex;
      }
    }
    public int NextRetiringSkilledWorkerTimerIndex {
      get {
        var timerIndex = -1;
        float lowestCompletionSeconds = float.MaxValue;
        var workers = SkilledWorkerLifetimes;
        for(int i = 0; i < SkilledWorkersAssigned; ++i) {
          var workerTimer = workers[i];
          if(workerTimer.EventTimer.Seconds < lowestCompletionSeconds) {
            timerIndex = i;
            lowestCompletionSeconds = workerTimer.EventTimer.Seconds;
          }
        }
        return timerIndex;
      }
    }
    public List<CellAction> WorkerLifetimes { get { return RealmState.GetCellActionsInvolving(this, CellActionType.WorkerLifetime); } }
    public List<CellAction> SkilledWorkerLifetimes { get { return RealmState.GetCellActionsInvolving(this, CellActionType.SkilledWorkerLifetime); } }

    /// <summary>
    /// Only an invader camp counts here. IsBeingRaidedOrInvaded below is true for any non-zero
    /// Invader.
    /// </summary>
    public bool IsBeingInvaded {
      get {
        if(Invader != 0) {
          var invaderCell = HexGrid.GetCell((uint)Invader);
          return invaderCell != null && invaderCell.IsInvaderCamp;
        }
        return false;
      }
    }
    public bool IsBeingRaidedOrInvaded { get { return Invader != 0; } }
    public bool IsBeingRuined { get { return RealmState.CellHasActionActiveOrInactive(this, CellActionType.Ruin); } }
    public bool IsBeingBurnt { get { return RealmState.CellHasActiveAction(this, CellActionType.Burning); } }

    /// <summary>
    /// True for a fully staffed vendor once any worker lifetime reaches a quarter of its progress.
    /// The skilled version below works the same way.
    /// </summary>
    public bool HasReplaceableWorkers {
      get {
        if(RequiresPopulating && IsFullyStaffed) {
          var actions = RealmState.GetCellActions(this, CellActionType.WorkerLifetime);
          foreach(var action in actions) {
            if(action.Progress >= 0.25f) {
              return true;
            }
          }
        }
        return false;
      }
    }

    public bool HasReplaceableSkilledWorkers {
      get {
        if(RequiresPopulating && IsFullyStaffed) {
          var actions = RealmState.GetCellActions(this, CellActionType.SkilledWorkerLifetime);
          foreach(var action in actions) {
            if(action.Progress >= 0.25f) {
              return true;
            }
          }
        }
        return false;
      }
    }

    /// <summary>
    /// Castles report their pools. Other cells count their lifetime actions.
    /// </summary>
    public int WorkersAssigned { get { return IsCastle ? Structure.TownCastle.WorkerPool : RealmState.CellActionCount(this, CellActionType.WorkerLifetime); } }
    public int SkilledWorkersAssigned { get { return IsCastle ? Structure.TownCastle.SkilledWorkerPool : RealmState.CellActionCount(this, CellActionType.SkilledWorkerLifetime); } }

    public bool HasStructure { get { return Structure != null; } }
    /// <summary>
    /// Guards against negative directions, including the -1 that DirectionTo returns for
    /// non-neighbours.
    /// </summary>
    public bool HasExplicitConnection(int direction) { return Structure != null && Structure.Path != null && IsPathType && direction >= 0 && (Structure.Path.ExplicitConnectionMask & (1 << direction)) != 0; }

    public bool HasExplicitConnection(GridCell cell) {
      if(cell == null) {
        return false;
      }
      int direction = DirectionTo(cell);
      return HasExplicitConnection(direction);
    }

    /// <summary>
    /// Castles and connected towns connect implicitly without mask bits. -1 and the 999
    /// no-direction value return false.
    /// </summary>
    public bool HasImplicitConnection(int direction) {
      if(direction < 0 || direction == 999) {
        return false;
      }
      var neighbour = Neighbours[direction];
      if(neighbour == null) {
        return false;
      }
      return neighbour.IsCastle || neighbour.IsConnectedTown;
    }

    public bool HasImplicitConnection(GridCell targetCell) {
      return targetCell != null && HasImplicitConnection(DirectionTo(targetCell));
    }

    public int TownBuildingCount { get { return IsCastle ? Structure.TownCastle.TownBuildingCount : 0; } }
    public int GetMaxTownWalls(int tier) { return IsCastle ? RealmState.MaxCityWalls(tier) : 0; }
    public int MaxTownWalls { get { return GetMaxTownWalls(Tier); } }
    public int GetMaxTownBuildings(int tier) { return IsCastle ? RealmState.MaxCitySize(tier) : 0; }
    public int MaxTownBuildings { get { return GetMaxTownBuildings(Tier); } }
    public int MaxTownRange { get { return IsCastle ? RealmState.MaxCityRange(Tier) : 0; } }
    public int MaxTownWorkers { get { return IsCastle ? RealmState.MaxCityWorkers(Tier) : 0; } }

    public int TavernProductionTimeGoldChancePercent(out int connectionCount) {
      connectionCount = 0;
      return IsTavern ? Structure.TavernProductionGoldChancePercent(Tier, out connectionCount) : 0;
    }

    /// <summary>
    /// Reads null and ignores writes on cells without a town building.
    /// </summary>
    public GridCell TownCastleCell {
      get {
        return IsNonBaseTown ? Structure.TownBuilding.TownCastleCell : null;
      }
      set {
        if(IsNonBaseTown) {
          Structure.TownBuilding.TownCastleCell = value;
        }
      }
    }

    /// <summary>
    /// Skilled needs (counting military help) must be met, and the overall headcount must reach the
    /// total requirement.
    /// </summary>
    public bool IsFullyStaffed {
      get {
        return SkilledWorkersAssigned + MilitaryWorkerCount >= SkilledWorkersRequired && WorkersAssigned + SkilledWorkersAssigned + MilitaryWorkerCount >= WorkersRequired + SkilledWorkersRequired;
      }
    }

    public float ProductionProgress {
      get { return IsProducer ? Structure.Producer.Rank / Structure.Producer.MaxRank : 0f; }
    }

    public bool HasExclusiveCellAction { get { return RealmState.GetExclusiveCellAction(this, CellActionType.None) != null; } }
    protected bool HasNonExclusiveCellActions { get { return RealmState.GetNonExclusiveCellActions(this, CellActionType.None).Count > 0; } }

    /// <summary>
    /// True only when every castle or connected town neighbour that is not a harbour stands lower
    /// than this cell. For example, two such neighbours both below gives true, but one at equal
    /// height gives false. With none at all it is false.
    /// </summary>
    public bool HarbourHeightPreventsConstruction() {
      int numConnections = 0;
      foreach(var neighbour in Neighbours) {
        if(!neighbour.IsHarbour) {
          if(neighbour.IsCastle || neighbour.IsConnectedTown) {
            ++numConnections;
          }
        }
      }
      if(numConnections > 0) {
        foreach(var neighbour in Neighbours) {
          if(!neighbour.IsHarbour) {
            if(neighbour.IsCastle || neighbour.IsConnectedTown) {
              if(neighbour.Level < Level) {
                --numConnections;
              }
            }
          }
        }
        return numConnections == 0;
      }
      return false;
    }

    /// <summary>
    /// A supporting neighbour must be at least as high as the harbour and be an intact, unburnt
    /// castle or connected town.
    /// </summary>
    public bool CanSupportHarbour(GridCell harbourCell) {
      return Level >= harbourCell.Level && !IsHarbour && (IsCastle || IsConnectedTown) && !IsRuined && !IsBurnt;
    }

    /// <summary>
    /// Constructables allow one more concurrent action than their tier. For example, tier 1 allows
    /// 2. ActiveActionsLimit below uses the current tier.
    /// </summary>
    public int GetActiveActionsLimit(int tier) {
      if(!IsConstructable) {
        return 0;
      }
      return tier + 1;
    }

    public int ActiveActionsLimit {
      get {
        if(!IsConstructable) {
          return 0;
        }
        return Structure.Constructable.Tier + 1;
      }
    }

    public bool HasPathNeighbour {
      get {
        foreach(var neighbour in Neighbours) {
          if(neighbour.IsPath) {
            return true;
          }
        }
        return false;
      }
    }

    public bool HasConnectedPathNeighbours {
      get {
        foreach(var neighbour in Neighbours) {
          if(neighbour.IsConnectedPathType) {
            return true;
          }
        }
        return false;
      }
    }

    public bool HasConnectedTownNeighbour {
      get {
        foreach(var neighbour in Neighbours) {
          if((neighbour.IsCastle && !neighbour.IsBeingConstructed) || neighbour.IsConnectedTown) {
            return true;
          }
        }
        return false;
      }
    }

    public int ForestNeighbourCount {
      get {
        int count = 0;
        foreach(var neighbour in Neighbours) {
          if(neighbour.IsTreeType) {
            ++count;
          }
        }
        return count;
      }
    }

    /// <summary>
    /// Looks for water on this cell or, up to nDeep steps, through directions 4 and 5, which step
    /// to row Y - 1. For example, with nDeep 1 it also checks the two neighbours in the row Y - 1.
    /// </summary>
    public bool CanReflection(int nDeep = 1)
    {
      return HasWater || (nDeep > 0 && Neighbours[4] != null && Neighbours[4].CanReflection(nDeep - 1))
        || (nDeep > 0 && Neighbours[5] != null && Neighbours[5].CanReflection(nDeep - 1));
    }

    public int TierExtractionValue(int extractorTier) { return RealmState.GetStructureSetup(CellType).TierExtractionValue(extractorTier); }
    public int TierCollectionValue(int collectorTier, bool rushed) { return RealmState.GetStructureSetup(CellType).TierCollectionValue(collectorTier, rushed); }
    /// <summary>
    /// Chooses the sheep or cattle setup from the grazer type, so a mobile here must have a grazer.
    /// With no mobile it gives 0.
    /// </summary>
    public int TierCollectionValue(GrazerActionType actionType, int collectorTier) { return Mobile != null ? RealmState.GetMobileSetup(Mobile.Grazer.GrazerType == GrazerType.Sheep ? MobileType.Sheep : MobileType.Cattle).TierCollectionValue(actionType, collectorTier) : 0; }

    /// <summary>
    /// Only wet cells at level 0 can qualify. The sea search walks water through hard-locked cells
    /// and stays within one unit of this cell's surface.
    /// </summary>
    public bool IsConnectedToSea {
      get {
        if(!HasWater || Level > 0) {
          return false;
        }
        var seaCell = FindClosestCellType(GridCellType.Sea, pathRequiresWater: true, sameWaterLevel: true);
        return seaCell != null;
      }
    }

    public bool IsConnectedToWaterSource {
      get {
        var visitedCells = new List<GridCell>();
        return IsConnectedToWatersourceRecurse(this, visitedCells);
      }
    }

    /// <summary>
    /// Free boats are the tier-based action limit minus running extractions and navigations,
    /// floored at 0. For example, tier 1 allows 2; one extraction leaves 1.
    /// </summary>
    private int AvailableBoats {
      get {
        if(IsHarbour && !IsBeingConstructed && Active) {
          var activeExtractions = RealmState.GetCellActionsInvolving(this, CellActionType.Extracting).Count;
          var activeNavigations = RealmState.GetCellActionsInvolving(this, CellActionType.Navigating).Count;
          var availableBoats = Math.Max(0, ActiveActionsLimit - activeExtractions - activeNavigations);
          return availableBoats;
        }
        return 0;
      }
    }

    /// <summary>
    /// With includeTransitions, a neighbour being lowered counts as one level lower, so CanRaise
    /// and CanFillDam also wait for pending digs.
    /// </summary>
    private int GetLowerNeighbourCount(bool includeTransitions) {
      var lowerNeighbours = 0;
      foreach(var cell in NeighboursIncludingHardLocked) {
        var cellLevel = cell.Level;
        if(includeTransitions && cell.IsBeingLowered) {
          --cellLevel;
        }
        if(cell.Level < Level || (includeTransitions && cellLevel < Level)) {
          ++lowerNeighbours;
        }
      }
      return lowerNeighbours;
    }

    /// <summary>
    /// Depth-first search that succeeds as soon as any neighbour of a visited cell is a water
    /// source, even one not itself reachable by water.
    /// </summary>
    private static bool IsConnectedToWatersourceRecurse(GridCell cell, List<GridCell> visitedCells) {
      visitedCells.Add(cell);
      foreach(GridCell neighbour in cell.Neighbours) {
        if(neighbour.IsWaterSource) {
          return true;
        }
        if(visitedCells.Contains(neighbour)) {
          continue;
        }
        // Water can link two cells when their water columns overlap, or when a wetter, higher
        // neighbour without a wall between them could feed water down into this cell.
        if(cell.HasWaterOverlapWith(neighbour) || (neighbour.HasWater && neighbour.Level > cell.Level && !cell.HasTownWall(neighbour))) {
          if(IsConnectedToWatersourceRecurse(neighbour, visitedCells)) {
            return true;
          }
        }
      }
      return false;
    }
  }
}
