/*
 * Decides whether a player action on a hex cell may go ahead and, when it may not, records why so
 * the UI can explain it. Three static factory methods each build one of three private nested
 * evaluators: one for new constructions, one for actions on grazers and one for actions on
 * existing structures. Each evaluator works out its Capable flag in its constructor and runs the
 * detailed rules later in Evaluate. A failing rule writes a message to FirstError through
 * RealmState.FormatPlayerActionError and may set UI hints such as BlockingCost, BlockingCells,
 * PanToOnFail, SelectOnFail or ForcePickup. Most chains stop at the first failure, so the order of
 * checks decides which message the player sees.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace KingdomsRealm {
  /// <summary>
  /// Base class for an Evaluator which orchestrates evaluation of
  /// the PlayerAction via a Factory method.
  /// </summary>
  public abstract class PlayerActionEvaluator {
    /// <summary>
    /// Upgrade requirements which the upgrade panel displays itself.
    /// </summary>
    public static readonly List<LocalizedStringID> UpgradePanelDisplayedRequirements;

    /// <summary>
    /// The static constructor runs once, before the type is first used, so the list is always
    /// filled before any upgrade menu evaluation reads it.
    /// </summary>
    static PlayerActionEvaluator() {
      var requirements = new List<LocalizedStringID>();
      requirements.Add(LocalizedStringID.Cost_Message_ResourcesRequired);
      requirements.Add(LocalizedStringID.TownBuildings_UpgradeCondition_CastleRank);
      requirements.Add(LocalizedStringID.Castle_UpgradeCondition_Connections);
      requirements.Add(LocalizedStringID.Castle_UpgradeCondition_Walls);
      // These four IDs are exactly the requirements that EvaluateBuildingUpgradeMenuAction ignores
      // when deciding whether the menu may open, because the panel shows them itself.
      UpgradePanelDisplayedRequirements = requirements;
    }

    #region PolymorphicProperties

    /// <summary>
    /// Capable flag indicates whether or not an action is reasonably
    /// likely to be performed.  Example use case (changing the cursor).
    /// </summary>
    public bool Capable { get; private set; }

    /// <summary>
    /// The first error encountered by the evaluation attempt.  This value
    /// is used to inform the UI and player of what they need to do to proceed.
    /// </summary>
    public string FirstError { get; private set; }

    /// <summary>
    /// If this evaluation fails due to a lowering constraint, this property will
    /// be set to true. If it fails due to a raising constraint, it is false.
    /// </summary>
    public bool BlockingLower { get; private set; }

    /// <summary>
    /// The cell the action applies to; the base evaluator has none.
    /// </summary>
    public virtual GridCell Cell { get { return null; } }

    /// <summary>
    /// The action failed due to a blocking cost. The UI will display this
    /// details of this cost directly.
    /// </summary>
    public ConstructionCost BlockingCost { get; private set; }

    /// <summary>
    /// This property may be set after a failed Evaluation. In this scenario, the UI will redirect the gameplay camera
    /// to the relevant cell when the dialog is accepted.
    /// </summary>
    public GridCell PanToOnFail { get; private set; }

    /// <summary>
    /// This property may be set after a failed evaluation.
    /// In this scenario, the UI will move the cell indicator to the target cell when the dialog is accepted.
    /// </summary>
    public GridCell SelectOnFail { get; private set; }

    /// <summary>
    /// The action failed and a cell contains pickups. The UI will force-pickup the collectables.
    /// </summary>
    public GridCell ForcePickup { get; private set; }

    /// <summary>
    /// Which cells block the evaluation.
    /// </summary>
    public HashSet<GridCell> BlockingCells { get; private set; }

    #endregion PolymorphicProperties

    /// <summary>
    /// Constructor for the PlayerActionEvaluator.
    /// </summary>
    protected PlayerActionEvaluator(RealmState realmState) {
      // The game state is kept in a private property. The nested evaluators can still read it, and
      // can set the private-setter result properties, because nested types reach the private
      // members of their enclosing class.
      RealmState = realmState;
    }

    /// <summary>
    /// The interface for the primary action of the evaluator.
    /// </summary>
    public abstract EvaluationResult Evaluate(List<EvaluatorConditionResult> conditionResults = null);

    /// <summary>
    /// Evaluate a construction action.
    /// </summary>
    /// <param name="realmState">The game state. Needed to get request state information.</param>
    /// <param name="cell">The cell getting changed.</param>
    /// <param name="constructionType">The construction type of the change; is also
    /// the type of the evaluator.</param>
    /// <param name="direction">For constructions involving a direction.</param>
    public static PlayerActionEvaluatorResult EvaluateConstructionAction(RealmState realmState,
      GridCell cell, GridCellType constructionType = GridCellType.None, int direction = 0) {
      // The constructor already computes Capable and, when capable, the cell type limit. No
      // evaluation runs here; the evaluator goes into the result object together with a fixed
      // false for the flag that the structure factory exposes as includeAllErrors.
      var evaluator = new ConstructionActionEvaluator(realmState, cell, constructionType, direction);
      return new PlayerActionEvaluatorResult(evaluator, false);
    }

    /// <summary>
    /// Evaluate a structure action.
    /// </summary>
    /// <param name="realmState">The game state. Needed to get request state information.</param>
    /// <param name="cell">The cell getting changed.</param>
    /// <param name="capability">The capability to change on the cell.</param>
    /// <param name="includeAllErrors">Whether or not to represent underlying errors
    /// caught by evaluators.</param>
    public static PlayerActionEvaluatorResult EvaluateStructureAction(RealmState realmState, GridCell cell,
      StructureCapability capability = StructureCapability.None, bool includeAllErrors = false) {
      // This is the only factory that forwards a caller's includeAllErrors choice. The grazer and
      // construction factories always pass false.
      var evaluator = new StructureActionEvaluator(realmState, cell, capability);
      return new PlayerActionEvaluatorResult(evaluator, includeAllErrors);
    }

    /// <summary>
    /// Evaluate a grazer action.
    /// </summary>
    /// <param name="realmState">The game state. Needed to evaluate request state information.</param>
    /// <param name="cell">The cell getting changed.</param>
    /// <param name="capability">The capability to change on the cell.</param>
    /// <returns></returns>
    public static PlayerActionEvaluatorResult EvaluateGrazerAction(RealmState realmState,
      GridCell cell, GrazerCapability capability = GrazerCapability.None) {
      // Capable is computed inside the GrazerActionEvaluator constructor, so it is already set
      // when the evaluator is wrapped.
      var evaluator = new GrazerActionEvaluator(realmState, cell, capability);
      return new PlayerActionEvaluatorResult(evaluator, false);
    }

    /// <summary>
    /// Evaluate a lowering construction action.
    /// </summary>
    /// <returns>Evaluation result.</returns>
    private EvaluationResult EvaluateLoweringConstruction() {
      // Checks run in a fixed order: water first, then floor level, then neighbour heights. A
      // flooded cell therefore reports the water message even when it is also at level 0. The
      // method reads the virtual Cell, which is null in the base class. Its two callers, the
      // construction evaluator for Lowering and the structure evaluator for Dig, both override
      // Cell to return their own cell.
      if (Cell.HasWater) {
        FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.LowerTerrain_Message_CantLowerWater);
        return EvaluationResult.Fail;
      }

      // A cell at level 0 or below cannot go any lower. For example, level 0 fails here, while
      // level 1 moves on to the adjacency check.
      if (Cell.Level <= 0) {
        FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.LowerTerrain_Condition_Lower);
        return EvaluationResult.Fail;
      }

      // When the neighbours forbid lowering, BlockingLower is set to true and the neighbours in
      // the way are collected with the false argument. The UI can then tell a lowering block apart
      // from the raising block set in EvaluateRaisingConstruction, which passes true.
      if (!Cell.CanLower()) {
        BlockingLower = true;
        BlockingCells = Cell.GetRaiseLowerBlockingCells(false);
        FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.LowerTerrain_Condition_AdjacentLevel);
        return EvaluationResult.Fail;
      }

      return EvaluationResult.Pass;
    }

    #region PrivatePolymorphicProperties

    /// <summary>
    /// The game state.
    /// </summary>
    private RealmState RealmState { get; set; }

    #endregion PrivatePolymorphicProperties

    /// <summary>
    /// Whether the upgrade panel displays the given requirement itself.
    /// </summary>
    private static bool UpgradePanelDisplaysRequirement(LocalizedStringID requirementID) {
      // This is a linear search over the four IDs set up in the static constructor; any ID not in
      // that list counts as one the menu check must act on.
      return UpgradePanelDisplayedRequirements.Contains(requirementID);
    }

    #region ConstructionActionEvaluator

    /// <summary>
    /// Capability action evaluator for realm construction.
    /// </summary>
    private class ConstructionActionEvaluator : PlayerActionEvaluator {
      private readonly GridCell m_cell;
      private readonly int m_direction;
      /// <summary>
      /// The target cell type, the cell and the direction are fixed at construction, so Capable and
      /// CellTypeLimit stay consistent with what Evaluate later checks.
      /// </summary>
      private readonly GridCellType m_changeType;

      /// <summary>
      /// Determine to what extent the capability of the action on the cell is feasible.
      /// </summary>
      /// <param name="realmState">The game state. Needed primarily for information on current tech state.</param>
      /// <param name="cell">The cell to evaluate the capability of.</param>
      /// <param name="changeType">The construction we are attempting.</param>
      /// <param name="direction">Optional value to represent a direction is construction involves a direction.</param>
      public ConstructionActionEvaluator(RealmState realmState, GridCell cell, GridCellType changeType, int direction = 0) : base(realmState) {
        m_cell = cell;
        m_direction = direction;
        m_changeType = changeType;

        // excludeResourceChecks stays false here, so the last clause of the Capable expression
        // reduces to requiring an unlocked, non-sea cell. validDirectionCheck starts true, so
        // types other than Bridge and Path ignore the direction entirely.
        bool excludeResourceChecks = false;
        bool validDirectionCheck = true;
        switch (changeType) {
          case GridCellType.Bridge:
            // A bridge takes one of six directions, 0 to 5 inclusive. For example, direction 6
            // makes Capable false before any cell property is read.
            validDirectionCheck = -1 < direction && direction < 6;
            break;
          case GridCellType.Path:
            // A path accepts any direction from 0 to 63, that is any value that fits in six bits.
            // A negative value or 64 makes the evaluator incapable.
            validDirectionCheck = -1 < direction && direction <= 63;
            break;
        }

        // The null test on m_cell comes before any property access, and && short-circuits, so a
        // null cell yields false instead of throwing. Because && binds tighter than ||, the last
        // clause reads "excludeResourceChecks, or unlocked and not sea". An existing path cell is
        // accepted only when the change is itself Path, which allows extending a path.
        Capable = validDirectionCheck &&
          m_cell != null &&
          !cell.HasStructure &&
          !cell.IsIce &&
          (m_cell.IsClearType || (m_cell.IsPath && changeType == GridCellType.Path)) &&
          !m_cell.IsWaterSource &&
          !m_cell.HasGrazers &&
          !m_cell.HasInvaderLock &&
          (excludeResourceChecks || m_cell.LockType == GridCellLockingType.Unlocked && !m_cell.IsSea);

        // The limit is fetched only for capable evaluators. An incapable one keeps 0, but Evaluate
        // returns before BlockingCellTypeLimitCheck could read it.
        if (Capable) {
          CellTypeLimit = RealmState.GetCellTypeLimit(m_changeType);
        }
      }

      public override GridCell Cell { get { return m_cell; } }

      /// <summary>
      /// The interface to determine if the attempt to make the cell type change is valid.
      /// </summary>
      public override EvaluationResult Evaluate(List<EvaluatorConditionResult> conditionResults = null) {
        // FirstError is reset on every call, so a second Evaluate does not keep the previous
        // message. It becomes empty when capable, so later rules can tell whether anything wrote
        // an error.
        FirstError = Capable
          ? String.Empty
          : "Incapable";

        // A capable evaluator asked for GridCellType.None fails here with FirstError still empty,
        // because the "No error" / "Unknown error" fill-in further down is never reached.
        if (!Capable || m_changeType == GridCellType.None) {
          return EvaluationResult.Fail;
        }

        // These type-independent checks run before the per-type rules and stop at the first
        // failure through || short-circuiting. Only the first failing check writes FirstError.
        // Their order sets priority: the type limit, then gated content, pickups, sand, water and
        // invaders.
        var errorExists =
          BlockingCellTypeLimitCheck() == EvaluationResult.Fail ||
          BlockingGatedContentCheck() == EvaluationResult.Fail ||
          BlockingPickupsCheck() == EvaluationResult.Fail ||
          BlockingSandCheck() == EvaluationResult.Fail ||
          BlockingWaterCheck() == EvaluationResult.Fail ||
          BlockingInvadersCheck() == EvaluationResult.Fail;

        if (errorExists) {
          return EvaluationResult.Fail;
        }

        EvaluationResult result;

        // Each construction type goes to its own rule method. Grass and Ruins need nothing beyond
        // the shared checks above. Types not listed fail, and are then labelled "Unknown error".
        switch (m_changeType) {
          case GridCellType.Grass:
          case GridCellType.Ruins:
            result = EvaluationResult.Pass;
            break;
          case GridCellType.PineForest:
          case GridCellType.DecidForest:
            result = EvaluateForestConstruction();
            break;
          case GridCellType.Farm:
          case GridCellType.SheepFarm:
          case GridCellType.CattleFarm:
            result = EvaluateFarmConstruction();
            break;
          case GridCellType.Blacksmith:
          case GridCellType.Barracks:
          case GridCellType.ArcheryRange:
          case GridCellType.Stables:
          case GridCellType.Workshop:
            result = EvaluateTownBuildingConstruction();
            break;
          case GridCellType.VikingBarracks:
            result = EvaluateVikingBarracksConstruction();
            break;
          case GridCellType.Slums:
            result = EvaluateSlumsConstruction();
            break;
          case GridCellType.Houses:
            result = EvaluateHousesConstruction();
            break;
          case GridCellType.Mansions:
            result = EvaluateMansionsConstruction();
            break;
          case GridCellType.Market:
            result = EvaluateMarketConstruction();
            break;
          case GridCellType.Tavern:
            result = EvaluateTavernConstruction();
            break;
          case GridCellType.Church:
            result = EvaluateChurchConstruction();
            break;
          case GridCellType.KnightsQuarters:
            result = EvaluateKnightsQuartersConstruction();
            break;
          case GridCellType.WoodCutter:
            result = EvaluateWoodCutterConstruction();
            break;
          case GridCellType.Quarry:
            result = EvaluateQuarryConstruction();
            break;
          case GridCellType.Dam:
            result = EvaluateDamConstruction();
            break;
          case GridCellType.Path:
            result = EvaluatePathConstruction();
            break;
          case GridCellType.Bridge:
            result = EvaluateBridgeConstruction();
            break;
          case GridCellType.Harbour:
            result = EvaluateHarbourConstruction();
            break;
          case GridCellType.Base:
            result = EvaluateCastleConstruction();
            break;
          case GridCellType.Raising:
            result = EvaluateRaisingConstruction();
            break;
          case GridCellType.Lowering:
            result = EvaluateLoweringConstruction();
            break;
          case GridCellType.TownWall:
            result = EvaluateTownWallConstruction();
            break;
          case GridCellType.EnemyTowerBase:
          case GridCellType.EnemyTower:
          case GridCellType.Sand:
          case GridCellType.Sea:
            result = EvaluateEditModeItems();
            break;
          default:
            result = EvaluationResult.Fail;
            break;
        }

        // A rule method that failed without writing a message leaves FirstError empty. It is then
        // labelled "Unknown error", while a pass is labelled "No error". Any message already
        // written by a rule is kept.
        if (String.IsNullOrEmpty(FirstError)) {
          // If there weren't any errors, set error to indicate success. Else report unknown
          FirstError = (result == EvaluationResult.Pass) ? "No error" : "Unknown error";
        }

        // Affordability is checked only after every other rule has passed. An unaffordable but
        // otherwise invalid build therefore shows the rule message, not the cost.
        if (result == EvaluationResult.Pass) {
          if (BlockingCostCheck() == EvaluationResult.Fail) {
            return EvaluationResult.Fail;
          }
        }

        return result;
      }

      /// <summary>
      /// All four edit-mode types fail. Because this sets no message, Evaluate reports them as
      /// "Unknown error".
      /// </summary>
      private EvaluationResult EvaluateEditModeItems() { return EvaluationResult.Fail; }

      /// <summary>
      /// Applies only when a finite limit was cached in the constructor; int.MaxValue means
      /// unlimited. The cell type's current count is compared against that limit.
      /// </summary>
      private EvaluationResult BlockingCellTypeLimitCheck() {
        if (CellCountLimited) {
          // Reaching the limit already blocks. For example, with a limit of 3 and 3 cells of that
          // type counted, 3 >= 3 fails.
          if (RealmState.GetCellTypeCount(m_changeType) >= CellTypeLimit) {
            LocalizedStringID messageID;
            switch (m_changeType) {
              case GridCellType.KnightsQuarters:
                messageID = LocalizedStringID.KnightsQuarters_Condition_Limit;
                break;
              case GridCellType.Church:
                messageID = LocalizedStringID.Church_Condition_Limit;
                break;
              case GridCellType.Market:
                messageID = LocalizedStringID.Market_Condition_Limit;
                break;
              // Only Knights Quarters, Church and Market have limit messages. Any other type that
              // is limited and has reached its limit throws instead of returning Fail.
              default:
                throw new ArgumentOutOfRangeException("CellTypeLimitCheck did not handle " + m_changeType);
            }
            FirstError = RealmState.FormatPlayerActionError(this, messageID);
            return EvaluationResult.Fail;
          }
        }
        return EvaluationResult.Pass;
      }

      private EvaluationResult BlockingGatedContentCheck() {
        // The error text comes directly from the gated-content system's unlock requirements for
        // the matching content type, not from FormatPlayerActionError.
        if (!RealmState.GatedContent.IsUnlocked(m_changeType)) {
          var gatedContent = RealmState.GatedContent;
          FirstError = gatedContent.UnlockRequirementsText(gatedContent.CellToContentType(m_changeType));
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      private EvaluationResult BlockingPickupsCheck() {
        // Pickups on the cell block construction unless the target type is allowed to be built
        // over them. The player must collect them first.
        if (m_cell.HasActivePickups && !GridCellTypeInfo.CanBuildOnPickups(m_changeType)) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Collection_Message_PickUp);
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      private EvaluationResult BlockingSandCheck() {
        // Sand blocks only target types that GridCellTypeInfo says cannot go on sand. Other
        // sand-related rules, such as the Viking Barracks requirement, live in the per-type
        // methods.
        if ((m_cell.CellType == GridCellType.Sand) && (!GridCellTypeInfo.CanBuildOnSand(m_changeType))) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Sand_Message_UnableToBuild);
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      private EvaluationResult BlockingCostCheck() {
        // On failure BlockingCost holds the full construction cost so the UI can show it. The
        // message embeds the same cost as text.
        if (!RealmState.CanAfford(m_changeType)) {
          BlockingCost = RealmState.GetConstructionCost(m_changeType);
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Cost_Message_InsufficientFunds_extended,
            RealmState.CreateCostString(BlockingCost));
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      private EvaluationResult BlockingWaterCheck() {
        // Bridges skip the water test because they are meant to go over water. Their own
        // frozen-water rule is in EvaluateBridgeConstruction.
        if (m_changeType == GridCellType.Bridge) {
          return EvaluationResult.Pass;
        }
        // Whether water is buildable depends on the season as well as the type. The message
        // differs by sea connection: the harbour "flooded" text for sea-connected water, the wall
        // "on water" text otherwise.
        if (m_cell.HasWater && !GridCellTypeInfo.CanBuildInWater(m_changeType, RealmState.Season)) {
          FirstError = RealmState.FormatPlayerActionError(this,
            m_cell.IsConnectedToSea
              ? LocalizedStringID.Harbour_Condition_Flooded
              : LocalizedStringID.Wall_Condition_OnWater);
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      private EvaluationResult BlockingInvadersCheck() {
        // A neighbour held by invaders blocks construction unless that neighbour itself borders a
        // raider camp. For example, if neighbour N has an invader lock and one of N's own
        // neighbours is a raider camp, N is skipped; the first locked neighbour without such a
        // camp fails the check.
        foreach (var neighbour in m_cell.Neighbours) {
          if (neighbour.HasInvaderLock) {
            var raiderCampSupport = false;
            foreach (var neighbourNeighbour in neighbour.Neighbours) {
              if (neighbourNeighbour.IsRaiderCamp) {
                raiderCampSupport = true;
                break;
              }
            }
            if (raiderCampSupport == false) {
              FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Invader_Message_InvaderControlledTerritory);
              return EvaluationResult.Fail;
            }
          }
        }
        return EvaluationResult.Pass;
      }

      #region EvaluateConstructions

      /// <summary>
      /// A bridge needs its cell at exactly level 1; any other level reports the low-terrain
      /// message.
      /// </summary>
      private EvaluationResult EvaluateBridgeConstruction() {
        var terrainCheckPasses = m_cell.Level == 1;
        if (!terrainCheckPasses) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Bridge_Condition_LowTerrain);
          return EvaluationResult.Fail;
        }

        // Water on the cell in winter blocks the bridge and reports the clear-hex message. In
        // other seasons water is allowed.
        var noFrozenWater = !(m_cell.HasWater && RealmState.Season == SeasonType.Winter);
        if (!noFrozenWater) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Structure_Condition_ClearHex);
          return EvaluationResult.Fail;
        }

        // The last gate is whether the cell can link to something on both sides, as decided by
        // GridCell.CanConnectBridge.
        var canConnect = m_cell.CanConnectBridge();
        if (!canConnect) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Bridge_Condition_Connection);
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      /// <summary>
      /// This mirrors the lowering checks in the opposite direction: flooded, then already at
      /// HexGrid.MaxCellLevel, then neighbour heights.
      /// </summary>
      private EvaluationResult EvaluateRaisingConstruction() {
        var flooded = m_cell.HasWater;
        if (flooded) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Raise_Message_FloodedTerrain);
          return EvaluationResult.Fail;
        }

        var maxLevel = m_cell.Level >= HexGrid.MaxCellLevel;
        if (maxLevel) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.RaiseTerrain_Condition_Raise);
          return EvaluationResult.Fail;
        }

        // BlockingLower is set to false so the UI treats this as a raising block. BlockingCells
        // comes from the true variant of GetRaiseLowerBlockingCells.
        var levelRaise = m_cell.CanRaise();
        if (!levelRaise) {
          BlockingLower = false;
          BlockingCells = m_cell.GetRaiseLowerBlockingCells(true);
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.RaiseTerrain_Condition_AdjacentLevel);
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      private EvaluationResult EvaluateTownWallConstruction() {
        // A failure writes no message, so Evaluate reports "Unknown error". The stored direction
        // is the only input apart from the cell.
        if (m_cell.CanBuildTownWall(m_direction)) {
          return EvaluationResult.Pass;
        }
        return EvaluationResult.Fail;
      }

      /// <summary>
      /// No type-specific rule applies, but the shared checks before the dispatch and the cost
      /// check after it still run.
      /// </summary>
      private EvaluationResult EvaluateWoodCutterConstruction() { return EvaluationResult.Pass; }

      private EvaluationResult EvaluateQuarryConstruction() {
        // Any existing quarry closer than twice the collection range plus one blocks a new one.
        // For example, with a CollectionRange of 2 the spacing is 5, so an unlocked quarry at
        // distance 4 fails and one at distance 5 passes.
        var quarryRange = RealmState.GetStructureSetup(GridCellType.Quarry).CollectionRange * 2 + 1;
        // Every cell of the grid is scanned, so the cost of this check grows with the map size.
        // Locked quarries are ignored.
        foreach (var cell in m_cell.HexGrid.Cells) {
          if (cell.IsUnlocked && cell.IsQuarry) {
            if (cell.DistanceToCell(m_cell, quarryRange) < quarryRange) {
              FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Quarry_Message_WithinProspectingRange);
              return EvaluationResult.Fail;
            }
          }
        }
        return EvaluationResult.Pass;
      }

      private EvaluationResult EvaluateDamConstruction() {
        // Ice blocks a dam only when the cell is not sea-connected and has no structure.
        var iceCheckFails = !m_cell.IsConnectedToSea && !m_cell.HasStructure && m_cell.IsIce;
        if (iceCheckFails) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Dam_Message_Ice);
          return EvaluationResult.Fail;
        }
        // Four or more water sides count as too deep for a dam. For example, a WaterCount of 3
        // passes and 4 fails.
        var waterSidesCheckFails = m_cell.WaterCount >= 4;
        if (waterSidesCheckFails) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Dam_Condition_DeepWater);
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      private EvaluationResult EvaluatePathConstruction() {
        // Paths may be placed only at level 2 exactly; levels 1 and 3 both fail with the
        // terrain-height message.
        if (m_cell.Level != 2) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Path_Condition_TerrainHeight);
          return EvaluationResult.Fail;
        }

        // When the cell already holds a path, it needs at least one possible extension, as counted
        // by RealmState.PathExtensionsCount. Otherwise the extend message is shown.
        if (m_cell.IsPathType && RealmState.PathExtensionsCount(m_cell) <= 0) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Path_Condition_Extend);
          return EvaluationResult.Fail;
        }

        // The final rule is that the path must connect to or extend an existing network, as
        // decided by GridCell.CanPlaceOrExtendPath.
        if (!m_cell.CanPlaceOrExtendPath()) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Path_Condition_NotConnected);
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      private EvaluationResult EvaluateCastleConstruction() {
        // New castles must keep RealmState.MinCitySpacing from existing castles. The spacing value
        // is also passed into the message.
        if (RealmState.AnyCastleInRange(m_cell, RealmState.MinCitySpacing)) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Castle_Condition_TooClose, RealmState.MinCitySpacing);
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      private EvaluationResult EvaluateForestConstruction() {
        // Forest is refused on sand, on cells with grazers or on cells with active pickups. No
        // message is set, so Evaluate reports "Unknown error".
        if ((!m_cell.IsSand) && (!m_cell.HasGrazers) && (!m_cell.HasActivePickups)) {
          return EvaluationResult.Pass;
        }
        return EvaluationResult.Fail;
      }

      private EvaluationResult EvaluateFarmConstruction() {
        // Only the cattle farm needs a connected path neighbour; plain and sheep farms pass here.
        if (m_changeType == GridCellType.CattleFarm && !m_cell.HasConnectedPathNeighbours) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.CattleFarm_Condition_ConnectedRoad);
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      private EvaluationResult EvaluateHarbourConstruction() {
        // Harbour rules run in this order: not in the sea, level above 0, water present, a
        // supporting neighbour height, fewer than six water sides, no adjacent waterfall, and
        // finally a town connection.
        var seaCheckFails = m_cell.IsConnectedToSea;
        if (seaCheckFails) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Can_Not_Build_In_Sea);
          return EvaluationResult.Fail;
        }

        var levelCheckFails = m_cell.Level <= 0;
        if (levelCheckFails) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Harbour_Condition_VeryLow);
          return EvaluationResult.Fail;
        }

        var waterCheckFails = !m_cell.HasWater;
        if (waterCheckFails) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Harbour_Condition_OnWater);
          return EvaluationResult.Fail;
        }

        // Without a supporting neighbour, the message depends on whether the harbour's height is
        // the cause: the "too high" text if so, otherwise the wall-level text.
        var heightPreventsHarbour = !m_cell.HasHarbourSupportNeighbour;
        if (heightPreventsHarbour) {
          FirstError = RealmState.FormatPlayerActionError(this,
            m_cell.HarbourHeightPreventsConstruction()
              ? LocalizedStringID.Harbour_Condition_TooHigh
              : LocalizedStringID.Wall_Condition_Level);
          return EvaluationResult.Fail;
        }

        // Six water sides means fully surrounded by water. For example, a WaterCount of 5 passes
        // and 6 fails.
        var tooDeep = m_cell.WaterCount >= 6;
        if (tooDeep) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Harbour_Condition_TooDeep);
          return EvaluationResult.Fail;
        }

        var adjacentToWaterfall = m_cell.IsAdjacentToWaterfall;
        if (adjacentToWaterfall) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Harbour_Condition_Waterfall);
          return EvaluationResult.Fail;
        }

        // The connection failure gets a detailed message from SetHarbourConnectionError. That
        // method is only called when HasExpandableTownNeighbour is false, which is what guarantees
        // it always writes a message.
        var harbourConnection = m_cell.HasExpandableTownNeighbour;
        if (!harbourConnection) {
          SetHarbourConnectionError();
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }

      private EvaluationResult EvaluateTavernConstruction() {
        // The tavern limit is per town. The town's castle is the neighbour itself when it is a
        // castle, otherwise that neighbour's TownCastleCell. With no expandable neighbour, or one
        // without a castle, the tavern limit is skipped and the general town rules below decide.
        var expandableNeighbour = m_cell.FindExpandableTownNeighbour();
        if (expandableNeighbour != null &&
          (expandableNeighbour.IsCastle || expandableNeighbour.TownCastleCell != null)) {
          var hasTavern = expandableNeighbour.IsCastle
            ? expandableNeighbour.CastlesTownHasTavern
            : expandableNeighbour.TownCastleCell.CastlesTownHasTavern;
          if (hasTavern) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Tavern_Condition_Limit);
            return EvaluationResult.Fail;
          }
        }
        return EvaluateTownBuildingConstruction();
      }

      private EvaluationResult EvaluateKnightsQuartersConstruction() {
        // A fixed count of 3 Knights Quarters applies here, on top of any limit already applied by
        // BlockingCellTypeLimitCheck. The town building rules run only if this passes.
        if (RealmState.GetCellTypeCount(m_changeType) >= 3) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.KnightsQuarters_Condition_Limit);
          return EvaluationResult.Fail;
        }
        return EvaluateTownBuildingConstruction();
      }

      private EvaluationResult EvaluateVikingBarracksConstruction() {
        // Viking Barracks ignore the general town rules. They need a sand cell with at least one
        // sea-connected neighbour; the loop stops at the first such neighbour.
        if (!m_cell.IsSand) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.VikingBarracks_Condition_Sand);
          return EvaluationResult.Fail;
        }
        var nearSea = false;
        foreach (var neighbour in m_cell.Neighbours) {
          if (neighbour.IsConnectedToSea) {
            nearSea = true;
            break;
          }
        }
        if (!nearSea) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.VikingBarracks_Condition_Sea);
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      private EvaluationResult EvaluateSlumsConstruction() {
        var canBuildTownBuilding = EvaluateTownBuildingConstruction();
        // The town rules run first, so their message takes priority. Slums then need a level of at
        // most 1: for example, level 1 passes and level 2 fails.
        if (canBuildTownBuilding == EvaluationResult.Pass && m_cell.Level > 1) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Slum_Condition_TerrainLevel);
          canBuildTownBuilding = EvaluationResult.Fail;
        }
        return canBuildTownBuilding;
      }

      private EvaluationResult EvaluateHousesConstruction() {
        var canBuildTownBuilding = EvaluateTownBuildingConstruction();
        if (canBuildTownBuilding == EvaluationResult.Pass) {
          // Houses accept levels 1 to 3 inclusive; 0 and 4 or more fail with the house terrain
          // message.
          if (m_cell.Level < 1 ||
            m_cell.Level > 3) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.House_Condition_TerrainLevel);
            canBuildTownBuilding = EvaluationResult.Fail;
          }
        }
        return canBuildTownBuilding;
      }

      private EvaluationResult EvaluateMansionsConstruction() {
        var canBuildTownBuilding = EvaluateTownBuildingConstruction();
        // Mansions need a level of at least 3. The town rules are checked first, so a disconnected
        // cell reports the town message instead.
        if (canBuildTownBuilding == EvaluationResult.Pass && m_cell.Level < 3) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Mansion_Condition_TerrainLevel);
          canBuildTownBuilding = EvaluationResult.Fail;
        }
        return canBuildTownBuilding;
      }

      private EvaluationResult EvaluateChurchConstruction() {
        var canBuildTownBuilding = EvaluateTownBuildingConstruction();
        // The number of churches may not reach the number of power types in the military config.
        // For example, with 4 power types, the fifth church fails because 4 >= 4.
        if (canBuildTownBuilding == EvaluationResult.Pass &&
          RealmState.TotalChurchCount() >= RealmState.MilitaryConfig.PowerTypeCount()) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Church_Condition_Limit);
          canBuildTownBuilding = EvaluationResult.Fail;
        }
        return canBuildTownBuilding;
      }

      private EvaluationResult EvaluateMarketConstruction() {
        var canBuildTownBuilding = EvaluateTownBuildingConstruction();
        // Markets are capped by RealmState.MaxCityMarkets. This runs in addition to the earlier
        // cell type limit check, and only after the town rules pass.
        if (canBuildTownBuilding == EvaluationResult.Pass && RealmState.MarketCount >= RealmState.MaxCityMarkets) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Market_Condition_Limit);
          canBuildTownBuilding = EvaluationResult.Fail;
        }
        return canBuildTownBuilding;
      }

      private EvaluationResult EvaluateTownBuildingConstruction() {
        GridCell castleCell = null;
        // Can only build a city/tavern/harbor adjacent to a castle, and "connected" to it
        var hasCastleNeighbour = false;
        // A directly adjacent castle that is finished is enough to settle which town the building
        // belongs to. A castle still under construction does not count, so such a cell falls
        // through to the path-based search.
        foreach (var neighbour in m_cell.Neighbours) {
          if (neighbour.IsCastle && !neighbour.IsBeingConstructed) {
            hasCastleNeighbour = true;
            castleCell = neighbour;
            break;
          }
        }
        if (!hasCastleNeighbour) {
          var connections = m_cell.GetTownNeighboursThatCanPathBackToCastle();
          // The first connection found is treated as the town. If that town has no building slots
          // left, the message shows its castle Tier + 1; for example, tier 0 shows 1.
          if (connections.Count > 0 && connections[0].TownCastleCell.TownBuildingsRemaining <= 0) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Town_Condition_Townhexes,
              connections[0].TownCastleCell.Tier + 1);
            return EvaluationResult.Fail;
          }
          // With neither a finished castle beside it nor a town neighbour that paths back to a
          // castle, the cell is not next to any town.
          if (connections.Count == 0) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Town_Condition_NextTo);
            return EvaluationResult.Fail;
          }
          castleCell = connections[0].TownCastleCell;
          // The allowed distance from the castle comes from RealmState.MaxCityRange for the
          // castle's tier. Within range but without an expandable town neighbour fails with the
          // slots message.
          var townBuildingRange = RealmState.MaxCityRange(castleCell.Tier);
          var exceedsTownBuildingRange = m_cell.DistanceTo(castleCell) > townBuildingRange;
          if (!exceedsTownBuildingRange && !m_cell.HasExpandableTownNeighbour) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Town_Condition_Townhexes,
              castleCell.Tier + 1);
            return EvaluationResult.Fail;
          }
          // Beyond the range fails with the range message carrying the range. For example, a range
          // of 4 and a distance of 5 give 5 > 4.
          if (exceedsTownBuildingRange) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Town_Condition_TownRange, townBuildingRange);
            return EvaluationResult.Fail;
          }
        }

        // The slot check repeats here so it also covers the direct castle-neighbour case.
        // castleCell is never null at this point, because every branch that leaves it null has
        // already returned.
        if (castleCell.TownBuildingsRemaining <= 0) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Town_Condition_Townhexes,
            castleCell.Tier + 1);
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }

      private void SetHarbourConnectionError() {
        // tooHigh stays true unless some connection sits at the cell's level or higher. An empty
        // connection list therefore reports "too high", and the later reads of connections[0] are
        // never reached with an empty list.
        var connections = m_cell.GetTownNeighboursThatCanPathBackToCastle();
        var tooHigh = true;
        foreach (var connection in connections) {
          if (m_cell.Level <= connection.Level) {
            tooHigh = false;
            break;
          }
        }

        if (tooHigh) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Harbour_Condition_TooHigh);
          return;
        }

        // The first connection's castle determines the range, matching the choice made in
        // EvaluateTownBuildingConstruction.
        var townBuildingRange = RealmState.MaxCityRange(connections[0].TownCastleCell.Tier);
        var castleCell = connections[0].TownCastleCell;
        var exceedsTownBuildingRange = m_cell.DistanceTo(castleCell) > townBuildingRange;
        // Within range without an expandable neighbour gives the slots message, and beyond range
        // gives the range message. EvaluateHarbourConstruction calls this method only when there
        // is no expandable town neighbour, so one of the two always applies.
        if (!exceedsTownBuildingRange && !m_cell.HasExpandableTownNeighbour) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Town_Condition_Townhexes,
            castleCell.Tier + 1);
        } else if (exceedsTownBuildingRange) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Town_Condition_TownRange, townBuildingRange);
        }
      }
      #endregion EvaluateConstructions
      #region PrivateEvaluatorProperties

      /// <summary>
      /// Holds the limit fetched in the constructor. It stays 0 for incapable evaluators, which
      /// never read it.
      /// </summary>
      private int CellTypeLimit { get; set; }

      /// <summary>
      /// int.MaxValue marks a type without a limit, so any smaller value switches on
      /// BlockingCellTypeLimitCheck.
      /// </summary>
      private bool CellCountLimited { get { return CellTypeLimit < int.MaxValue; } }

      #endregion PrivateEvaluatorProperties

    } // end of class: ConstructionActionEvaluator
    #endregion ConstructionActionEvaluator

    #region GrazerActionEvaluator

    /// <summary>
    /// Capability action evaluator for realm grazers.
    /// </summary>
    private class GrazerActionEvaluator : PlayerActionEvaluator {
      private readonly GridCell m_cell;
      private readonly GrazerCapability m_capability;

      /// <summary>
      /// Determine to what extent the capability of the action on the cell is feasible.
      /// </summary>
      /// <param name="realmState">The game state. Needed primarily for information on current tech state.</param>
      /// <param name="cell">The cell to evaluate the capability of.</param>
      /// <param name="capability">The capability to evaluate.</param>
      public GrazerActionEvaluator(RealmState realmState, GridCell cell, GrazerCapability capability) : base(realmState) {
        m_cell = cell;
        m_capability = capability;
        // Capable is decided once, at construction, from the cell's current grazer state. A later
        // change to the cell is not reflected until a new evaluator is built.
        Capable = EvaluateCapability();
      }

      public override GridCell Cell { get { return m_cell; } }

      public override EvaluationResult Evaluate(List<EvaluatorConditionResult> conditionResults = null) {
        // Evaluate the validity of the activity
        var result = EvaluationResult.Fail;

        // FirstError is reset on every call; "Incapable" is the fixed text when the constructor
        // ruled the action out.
        FirstError = Capable
          ? String.Empty
          : "Incapable";

        if (!Capable) {
          return EvaluationResult.Fail;
        }

        // None is capable whenever the cell has grazers, which lets callers test for grazer
        // interaction in general, but it always fails evaluation.
        if (m_capability == GrazerCapability.None) {
          return EvaluationResult.Fail;
        }

        // Every cancel capability passes here because EvaluateCapability already required the
        // matching process to be running. Only Complete and Clear have further rules.
        switch (m_capability) {
          case GrazerCapability.Complete:
            result = EvaluateCompleteAction();
            break;
          case GrazerCapability.Clear:
            result = EvaluateClearAction();
            break;
          case GrazerCapability.CancelClear:
            result = EvaluationResult.Pass;
            break;
          case GrazerCapability.CancelShearing:
            result = EvaluationResult.Pass;
            break;
          case GrazerCapability.CancelButchering:
            result = EvaluationResult.Pass;
            break;
          case GrazerCapability.CancelSkinning:
            result = EvaluationResult.Pass;
            break;
          case GrazerCapability.CancelTrading:
            result = EvaluationResult.Pass;
            break;
          default:
            throw new ArgumentOutOfRangeException("GrazerActionEvaluator did not handle " + m_capability);
        }

        // A null or empty FirstError becomes String.Empty. Unlike the construction evaluator, this
        // evaluator never writes "No error" or "Unknown error".
        if (String.IsNullOrEmpty(FirstError)) {
          // If there weren't any errors, set error to indicate success
          FirstError = String.Empty;
        }

        return result;
      }

      private EvaluationResult EvaluateClearAction() {
        // Pickups on the grazer cell must be collected before it can be cleared.
        if (m_cell.HasActivePickups) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Collector_Message_MustCollectPickup);
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }

      private EvaluationResult EvaluateCompleteAction() {
        // Completing costs gold equal to the cell's SpeedupCost. On failure that same gold cost is
        // stored in BlockingCost for the UI.
        var canAfford = RealmState.CanAfford(new ConstructionCost(ResourceType.Gold, m_cell.SpeedupCost));
        if (!canAfford) {
          BlockingCost = new ConstructionCost(ResourceType.Gold, m_cell.SpeedupCost);
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Cost_Message_InsufficientFunds_extended,
            RealmState.CreateCostString(BlockingCost));
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      private bool IsFilteredByExclusiveCapability() {
        // A cell with a positive speedup cost never filters Complete, even while another process
        // is running. This early return skips every check below.
        var isSpeedupCap = m_cell.SpeedupCost > 0 && m_capability == GrazerCapability.Complete;
        if (isSpeedupCap) {
          return false;
        }

        // Each running process (clearing, shearing, butchering, skinning, trading) filters every
        // capability except its own cancel. For example, a cell being sheared allows
        // CancelShearing but makes Clear incapable.
        var isClearable = m_cell.IsBeingCleared && !(m_capability == GrazerCapability.CancelClear);
        if (isClearable) {
          return true;
        }

        var isShearable = m_cell.IsBeingSheared && !(m_capability == GrazerCapability.CancelShearing);
        if (isShearable) {
          return true;
        }

        var isButcherable = m_cell.IsBeingButchered && !(m_capability == GrazerCapability.CancelButchering);
        if (isButcherable) {
          return true;
        }

        var isSkinnable = m_cell.IsBeingSkinned && !(m_capability == GrazerCapability.CancelSkinning);
        if (isSkinnable) {
          return true;
        }

        var isTradeable = m_cell.IsBeingTraded && !(m_capability == GrazerCapability.CancelTrading);
        if (isTradeable) {
          return true;
        }
        return false;
      }

      private bool EvaluateCapability() {
        // Without a cell, without grazers, or with an invader lock, no grazer capability is
        // possible, including None.
        var invalid = m_cell == null || !m_cell.HasGrazers || m_cell.HasInvaderLock;
        if (invalid) {
          return false;
        }

        // By this point the cell is known to have grazers, so None is always capable.
        if (m_capability == GrazerCapability.None && m_cell.HasGrazers) {
          return true;
        }

        // The exclusive-process filter runs before the per-capability switch, so a running process
        // overrides the cases below.
        if (IsFilteredByExclusiveCapability()) {
          return false;
        }

        // Clear needs a cell that is neither being cleared nor holding a processed grazer.
        // Complete is the reverse and needs a processed grazer; each cancel needs its process
        // running.
        switch (m_capability) {
          case GrazerCapability.Clear:
            return !m_cell.IsBeingCleared && !m_cell.IsProcessedGrazer;

          case GrazerCapability.CancelClear:
            return m_cell.IsBeingCleared;

          case GrazerCapability.CancelShearing:
            return m_cell.IsBeingSheared;

          case GrazerCapability.CancelButchering:
            return m_cell.IsBeingButchered;

          case GrazerCapability.CancelSkinning:
            return m_cell.IsBeingSkinned;

          case GrazerCapability.CancelTrading:
            return m_cell.IsBeingTraded;

          case GrazerCapability.Complete:
            return m_cell.IsProcessedGrazer;
        }
        // Only capabilities missing from the switch reach this throw; None was handled above.
        throw new ArgumentOutOfRangeException("GrazerActionEvaluator::EvaluateCapability did not handle " + m_capability);
      }
    } // end of class: GrazerActionEvaluator
    #endregion GrazerActionEvaluator

    #region StructureActionEvaluator
    /// <summary>
    /// Capability action evaluator for realm structures.
    /// </summary>
    private class StructureActionEvaluator : PlayerActionEvaluator {
      /// <summary>
      /// Named constants make the rushed/not-rushed argument readable at the harvest and fell call
      /// sites.
      /// </summary>
      private const bool Rushed = true;
      private const bool NotRushed = false;

      private readonly GridCell m_cell;
      private readonly StructureCapability m_capability;

      /// <summary>
      /// Determine to what extent the capability of the target cell is feasible.
      /// </summary>
      /// <param name="realmState">The game state. Needed primarily for information on current tech state.</param>
      /// <param name="cell">The cell to evaluate the capability of.</param>
      /// <param name="capability">The capability to evaluate.</param>
      public StructureActionEvaluator(RealmState realmState, GridCell cell, StructureCapability capability) : base(realmState) {
        m_cell = cell;
        m_capability = capability;
        // Capable is computed once from the cell's current state. Evaluate later only adds the
        // action-specific rules.
        Capable = EvaluateCapability();
      }

      public override GridCell Cell { get { return m_cell; } }

      public override EvaluationResult Evaluate(List<EvaluatorConditionResult> conditionResults = null) {
        // Evaluate the validity of the activity
        var result = EvaluationResult.Fail;

        // FirstError is reset on every call; "Incapable" is the fixed text for an action ruled out
        // in the constructor.
        FirstError = Capable
          ? String.Empty
          : "Incapable";

        if (!Capable) {
          return EvaluationResult.Fail;
        }

        if (m_capability == StructureCapability.None) {
          return EvaluationResult.Fail;
        }

        // Many cases pass unconditionally: the constructor's capability test is the whole rule for
        // those menus and cancels. conditionResults is forwarded only to the Upgrade rules.
        switch (m_capability) {
          case StructureCapability.Upgrade:
            result = EvaluateUpgradeAction(conditionResults);
            break;
          case StructureCapability.AdvisorsMenu:
            result = EvaluationResult.Pass;
            break;
          case StructureCapability.TrainWorkersMenu:
            result = EvaluationResult.Pass;
            break;
          case StructureCapability.OutpostCargoMenu:
            result = EvaluationResult.Pass;
            break;
          case StructureCapability.OutpostLeaderboardMenu:
            result = EvaluationResult.Pass;
            break;
          case StructureCapability.UpgradeBuildingMenu:
            result = EvaluateBuildingUpgradeMenuAction();
            break;
          case StructureCapability.CraftMenu:
            result = EvaluateCraftingMenuAction();
            break;
          case StructureCapability.UnitCraftMenu:
            result = EvaluateUnitCraftingMenuAction();
            break;
          case StructureCapability.PledgeMenu:
            result = EvaluatePledgingMenuAction();
            break;
          case StructureCapability.AssignMasterMenu:
            result = EvaluateAssignMasterMenuAction();
            break;
          case StructureCapability.ExchangeMenu:
            result = EvaluateExchangeMenuAction();
            break;
          case StructureCapability.CustomiseUnitMenu:
            result = EvaluateCustomiseUnitMenuAction();
            break;
          case StructureCapability.PowersSetupMenu:
            result = EvaluatePowersSetupAction();
            break;
          case StructureCapability.UnassignMaster:
            result = EvaluateUnassignMasterAction();
            break;
          case StructureCapability.Demolish:
            result = EvaluateDemolishAction();
            break;
          case StructureCapability.CancelAllHarvesting:
            result = EvaluateCancelAllHarvesting();
            break;
          case StructureCapability.CancelAllFelling:
            result = EvaluateCancelAllFelling();
            break;
          case StructureCapability.Clear:
            result = EvaluateClearAction();
            break;
          case StructureCapability.Battle:
            result = EvaluationResult.Pass;
            break;
          case StructureCapability.CancelProspecting:
            result = EvaluationResult.Pass;
            break;
          case StructureCapability.CancelClear:
            result = EvaluationResult.Pass;
            break;
          case StructureCapability.CancelDemolish:
            result = EvaluationResult.Pass;
            break;
          case StructureCapability.CancelBuySheep:
            result = EvaluationResult.Pass;
            break;
          case StructureCapability.CancelBuyCattle:
            result = EvaluationResult.Pass;
            break;
          case StructureCapability.CancelFillDam:
            result = EvaluationResult.Pass;
            break;
          case StructureCapability.CancelUpgrade:
            result = EvaluationResult.Pass;
            break;
          case StructureCapability.CancelDigging:
            result = EvaluationResult.Pass;
            break;
          case StructureCapability.CancelConstruction:
            result = EvaluationResult.Pass;
            break;
          case StructureCapability.CancelExtract:
            result = EvaluationResult.Pass;
            break;
          case StructureCapability.CancelCollect:
            result = EvaluationResult.Pass;
            break;
          case StructureCapability.CancelTracking:
            result = EvaluationResult.Pass;
            break;
          case StructureCapability.CancelHunting:
            result = EvaluationResult.Pass;
            break;
          case StructureCapability.Harvest:
            result = EvaluateHarvestAction(NotRushed);
            break;
          case StructureCapability.RushedHarvest:
            result = EvaluateHarvestAction(Rushed);
            break;
          case StructureCapability.Fell:
            result = EvaluateFellAction(NotRushed);
            break;
          case StructureCapability.RushedFell:
            result = EvaluateFellAction(Rushed);
            break;
          case StructureCapability.Mine:
            result = EvaluateMineAction();
            break;
          case StructureCapability.Dig:
            result = EvaluateDigAction();
            break;
          case StructureCapability.Prospect:
            result = EvaluateProspectingAction();
            break;
          case StructureCapability.Complete:
            result = EvaluateCompleteAction();
            break;
          case StructureCapability.BuySheep:
            result = EvaluateBuySheepAction();
            break;
          case StructureCapability.BuyCattle:
            result = EvaluateBuyCattleAction();
            break;
          case StructureCapability.ConnectPath:
            result = EvaluateConnectPathAction();
            break;
          case StructureCapability.ModifyWalls:
            result = EvaluateModifyWallsAction();
            break;
          case StructureCapability.BuildWall:
            result = EvaluateBuildWallAction();
            break;
          case StructureCapability.DestroyWall:
            result = EvaluateDestroyWallAction();
            break;
          case StructureCapability.ShearSheep:
            result = EvaluateShearSheepAction();
            break;
          case StructureCapability.ButcherSheep:
            result = EvaluateButcherSheepAction();
            break;
          case StructureCapability.TradeCattle:
            result = EvaluateTradeCattleAction();
            break;
          case StructureCapability.SkinCattle:
            result = EvaluateSkinCattleAction();
            break;
          case StructureCapability.FillDam:
            result = EvaluateFillDamAction();
            break;
          case StructureCapability.ExtractFish:
            result = EvaluateExtractFishAction();
            break;
          case StructureCapability.ExtractTombTreasure:
            result = EvaluateExtractTombTreasureAction();
            break;
          case StructureCapability.ExtractNaturalFood:
            result = EvaluateExtractNaturalFoodAction();
            break;
          case StructureCapability.ExtractNaturalStone:
            result = EvaluateExtractNaturalStoneAction();
            break;
          case StructureCapability.ExtractNaturalWood:
            result = EvaluateExtractNaturalWoodAction();
            break;
          case StructureCapability.ExtractNaturalSilver:
            result = EvaluateExtractNaturalSilverAction();
            break;
          case StructureCapability.AssignWorker:
            result = EvaluateAssignWorkerAction();
            break;
          case StructureCapability.ReplaceWorker:
            result = EvaluateReplaceWorkerAction();
            break;
          case StructureCapability.AssignSkilledWorker:
            result = EvaluateAssignSkilledWorkerAction();
            break;
          case StructureCapability.ReplaceSkilledWorker:
            result = EvaluateReplaceSkilledWorkerAction();
            break;
          case StructureCapability.Track:
            result = EvaluateTrackPreyAction();
            break;
          case StructureCapability.Hunt:
            result = EvaluateHuntAction();
            break;
          default:
            // Any capability missing from this switch throws rather than failing quietly.
            throw new ArgumentOutOfRangeException("StructureActionEvaluator did not handle " + m_capability);
        }

        // This evaluator never fills in a default message. Rules that fail silently, such as
        // Unassign Master or the natural extract checks, leave FirstError empty.
        return result;
      }

      private bool IsFilteredByExclusiveCapability() {
        // A ruined cell, or breakable ice that is neither a fishing hut nor being demolished,
        // allows only Clear while no clearing is running. For Clear this returns false and skips
        // all later filters. Once clearing starts, the cell falls through to the clearing filter
        // below.
        var halfBuiltClearType = !m_cell.IsBeingCleared && (m_cell.IsRuined || (m_cell.IsBreakableIce && !m_cell.IsFishingHut && !m_cell.IsBeingDemolished));
        if (halfBuiltClearType) {
          return !(m_capability == StructureCapability.Clear);
        }

        // While this cell is the manager's active crafting cell but not currently crafting,
        // Complete is filtered. This check precedes the speedup exemption, so a speedup does not
        // lift it.
        var isCraftableArea = RealmState.CraftingManager != null
          && RealmState.CraftingManager.ActiveCraftingCell == m_cell && !m_cell.IsCrafting;
        if (isCraftableArea && m_capability == StructureCapability.Complete) {
          return true;
        }

        // A completable production action on a cell not being cleared, or a positive speedup cost
        // while not crafting, exempts Complete from all the in-progress filters below. Other
        // capabilities fall through to those filters.
        var isSpeedupCap = (!m_cell.IsBeingCleared && m_cell.CanHaveCompletableProductionAction) || (m_cell.SpeedupCost > 0 && !m_cell.IsCrafting);
        if (isSpeedupCap) {
          if (m_capability == StructureCapability.Complete) {
            return false;
          }
        }

        // From here on, each running process filters every capability except its own cancel. For
        // example, a cell being demolished allows only CancelDemolish.
        var isDemolishable = m_cell.IsBeingDemolished && !(m_capability == StructureCapability.CancelDemolish);
        if (isDemolishable) {
          return true;
        }

        var isProspectable = m_cell.IsProspecting && !(m_capability == StructureCapability.CancelProspecting);
        if (isProspectable) {
          return true;
        }

        var isConstructable = m_cell.IsBeingConstructed && !(m_capability == StructureCapability.CancelConstruction);
        if (isConstructable) {
          return true;
        }

        var isClearable = m_cell.IsBeingCleared && !(m_capability == StructureCapability.CancelClear);
        if (isClearable) {
          return true;
        }

        // Only a running upgrade whose tier-2 flag comes back true counts; any other upgrade does
        // not filter anything.
        bool isTier2Upgrade;
        var isUpgradable = m_cell.IsBeingUpgraded(out isTier2Upgrade) && isTier2Upgrade;
        var isUpgradableUnfiltered = isUpgradable && !(m_capability == StructureCapability.CancelUpgrade);
        if (isUpgradableUnfiltered) {
          return true;
        }

        // A hunted cell allows only CancelHunting, through the second part of the expression. A
        // cell being extracted or navigated to, and not hunted, allows only CancelExtract, through
        // the first part.
        var isExtractable =
          ((m_cell.IsBeingExtracted || m_cell.IsBeingHunted || m_cell.IsBeingNavigatedTo) && (!m_cell.IsBeingHunted && m_capability != StructureCapability.CancelExtract)) ||
          ((m_cell.IsBeingHunted && !(m_capability == StructureCapability.CancelHunting)));
        if (isExtractable) {
          return true;
        }

        // Dam filling, sheep buying, cattle buying and tracking follow the same pattern: each
        // running process admits only its own cancel.
        var isDamBeingFilled = m_cell.IsDamBeingFilled && !(m_capability == StructureCapability.CancelFillDam);
        if (isDamBeingFilled) {
          return true;
        }

        var isBuyingSheep = m_cell.IsBuyingSheep && !(m_capability == StructureCapability.CancelBuySheep);
        if (isBuyingSheep) {
          return true;
        }

        var isBuyingCattle = m_cell.IsBuyingCattle && !(m_capability == StructureCapability.CancelBuyCattle);
        if (isBuyingCattle) {
          return true;
        }

        var isBeingTracked = m_cell.IsBeingTracked && !(m_capability == StructureCapability.CancelTracking);
        if (isBeingTracked) {
          return true;
        }

        return false;
      }

      private bool EvaluateCapability() {
        // Cell and m_cell refer to the same value here. A cell qualifies only with a structure or
        // breakable ice, no grazers and no invader lock.
        var invalid = m_cell == null || (!m_cell.HasStructure && !Cell.IsBreakableIce) || m_cell.HasGrazers || m_cell.HasInvaderLock;
        if (invalid) {
          return false;
        }

        // After the invalid test the cell is known to have a structure or breakable ice, so None
        // is always capable.
        if ((m_capability == StructureCapability.None) && (m_cell.HasStructure || Cell.IsBreakableIce)) {
          return true;
        }

        if (IsFilteredByExclusiveCapability()) {
          return false;
        }

        switch (m_capability) {
          case StructureCapability.OutpostCargoMenu:
          case StructureCapability.OutpostLeaderboardMenu:
            // Both outpost menus need a Viking outpost cell and the realm to be in Outpost mode;
            // several of the menus below need Normal mode instead.
            return m_cell.IsVikingOutpost && RealmState.RealmMode == RealmModeType.Outpost;
          case StructureCapability.UnassignMaster:
            return m_cell.HasAssignedMaster;
          case StructureCapability.AssignMasterMenu:
            return m_cell.CanHaveMasterAssigned && !m_cell.HasAssignedMaster;
          case StructureCapability.CustomiseUnitMenu:
            return m_cell.IsMilitaryBuilding && (RealmState.RealmMode == RealmModeType.Normal) && !m_cell.IsWorkshop && !m_cell.IsChurch;
          case StructureCapability.PowersSetupMenu:
            return m_cell.IsChurch && RealmState.RealmMode == RealmModeType.Normal;
          case StructureCapability.AdvisorsMenu:
            return m_cell.IsCastle && RealmState.RealmMode == RealmModeType.Normal;
          case StructureCapability.ExchangeMenu:
            return m_cell.IsMarket;
          case StructureCapability.CraftMenu:
          case StructureCapability.UnitCraftMenu:
            return m_cell.IsBlacksmith && RealmState.RealmMode == RealmModeType.Normal;
          case StructureCapability.PledgeMenu:
            return m_cell.IsChurch && RealmState.RealmMode == RealmModeType.Normal;
          case StructureCapability.TrainWorkersMenu:
            return m_cell.IsCastle;
          case StructureCapability.UpgradeBuildingMenu:
          case StructureCapability.Upgrade:
            // Upgrades are offered only for upgradable types at tier 0 or 1; a tier 2 cell is
            // incapable.
            return m_cell.IsUpgradableType && m_cell.Tier < 2;
          case StructureCapability.Complete:
            // Complete is refused on digsites during the tutorial, on unfinished non-castle
            // buildings, on ruins and while crafting. It also needs either a completable
            // production action or a positive speedup cost.
            return (!RealmState.TutorialActive || !m_cell.IsDigsite) &&
              (!m_cell.IsBeingConstructed || m_cell.IsCastle) &&
              !m_cell.IsRuined && !m_cell.IsCrafting &&
              (m_cell.CanHaveCompletableProductionAction || m_cell.SpeedupCost > 0);
          case StructureCapability.Clear:
            // Clear needs a clearable cell with no clearing, extraction, collection, navigation,
            // digging or construction already running.
            return m_cell.IsClearable && !m_cell.IsBeingCleared && !m_cell.IsBeingExtracted && !m_cell.IsBeingCollected && !m_cell.IsBeingNavigatedTo && !m_cell.IsBeingDug && !m_cell.IsBeingConstructed;
          case StructureCapability.Demolish:
            // Demolish excludes clearable cells, which use Clear instead, and paths.
            return m_cell.IsConstructable && !m_cell.IsClearable && !m_cell.IsPath;
          case StructureCapability.Battle:
            return m_cell.IsBanditCamp;
          case StructureCapability.Harvest:
          case StructureCapability.RushedHarvest:
            return m_cell.IsFarm;
          case StructureCapability.Fell:
          case StructureCapability.RushedFell:
            return m_cell.IsWoodCutter;
          case StructureCapability.Mine:
          case StructureCapability.Prospect:
            return m_cell.IsQuarry;
          case StructureCapability.CancelProspecting:
            return m_cell.IsProspecting;
          case StructureCapability.Dig:
            return m_cell.IsDigsite && !m_cell.IsBeingDug;
          case StructureCapability.BuySheep:
            return m_cell.IsSheepFarm;
          case StructureCapability.CancelBuySheep:
            return m_cell.IsBuyingSheep;
          case StructureCapability.BuyCattle:
            return m_cell.IsCattleFarm;
          case StructureCapability.CancelBuyCattle:
            return m_cell.IsBuyingCattle;
          case StructureCapability.ConnectPath:
            return m_cell.IsPath;
          case StructureCapability.CancelDemolish:
            return m_cell.IsBeingDemolished;
          case StructureCapability.CancelUpgrade:
            bool isTier2Upgrade;
            return m_cell.IsBeingUpgraded(out isTier2Upgrade) && isTier2Upgrade;
          case StructureCapability.CancelConstruction:
            return m_cell.IsBeingConstructed;
          case StructureCapability.CancelAllHarvesting:
            return m_cell.IsFarm;
          case StructureCapability.CancelAllFelling:
            return m_cell.IsWoodCutter;
          case StructureCapability.BuildWall:
          case StructureCapability.DestroyWall:
          case StructureCapability.ModifyWalls:
            return m_cell.CanHaveTownWalls;
          case StructureCapability.ShearSheep:
          case StructureCapability.ButcherSheep:
            return m_cell.IsSheepFarm;
          case StructureCapability.TradeCattle:
          case StructureCapability.SkinCattle:
            return m_cell.IsCattleFarm;
          case StructureCapability.FillDam:
            return m_cell.IsDam;
          case StructureCapability.CancelFillDam:
            return m_cell.IsFillingDam;
          case StructureCapability.CancelClear:
            return m_cell.IsBeingCleared;
          case StructureCapability.CancelCollect:
            return m_cell.IsBeingCollected;
          case StructureCapability.ExtractFish:
            return m_cell.IsFishingHut || (m_cell.IsFish && !m_cell.IsHiddenFish);
          case StructureCapability.ExtractTombTreasure:
            return m_cell.IsTomb && !m_cell.IsCursing;
          case StructureCapability.ExtractNaturalFood:
            return m_cell.IsNaturalFood;
          case StructureCapability.ExtractNaturalWood:
            return m_cell.IsNaturalWood;
          case StructureCapability.ExtractNaturalStone:
            return m_cell.IsNaturalStone;
          case StructureCapability.ExtractNaturalSilver:
            return m_cell.IsNaturalSilver;
          case StructureCapability.CancelExtract:
            return m_cell.IsBeingExtracted || m_cell.IsBeingNavigatedTo;
          case StructureCapability.CancelDigging:
            return !RealmState.TutorialActive && m_cell.IsBeingDug;
          case StructureCapability.AssignSkilledWorker:
          case StructureCapability.AssignWorker:
            return m_cell.RequiresPopulating && !m_cell.IsFullyStaffed;
          case StructureCapability.ReplaceSkilledWorker:
          case StructureCapability.ReplaceWorker:
            return m_cell.RequiresPopulating && m_cell.IsFullyStaffed;
          case StructureCapability.Track:
            return m_cell.CanTrackPrey;
          case StructureCapability.CancelTracking:
            return m_cell.IsBeingTracked;
          case StructureCapability.Hunt:
            // Hunting needs prey of a huntable type on the cell that is not already hunted, and a
            // discovered hunting prey in the realm state; the null test comes first, so a missing
            // prey does not throw.
            return m_cell.IsHuntingPreyType && !m_cell.IsBeingHunted && RealmState.HuntingPrey != null && RealmState.HuntingPrey.IsDiscovered;
          case StructureCapability.CancelHunting:
            return m_cell.IsBeingHunted;
        }
        // Only capabilities missing from the switch reach this throw.
        throw new ArgumentOutOfRangeException("StructureActionEvaluator::EvaluateCapability did not handle " + m_capability);
      }

      #region EvaluateActions

      /// <summary>
      /// Interface for evaluating a Prospecting action.
      /// </summary>
      private EvaluationResult EvaluateProspectingAction() {
        // A digsite already belonging to this quarry takes priority over everything else:
        // PanToOnFail points the camera at it so the player can use it. The whole grid is scanned.
        foreach (var cell in m_cell.HexGrid.Cells) {
          if (cell.IsDigsite) {
            var quarry = cell.DigsitesQuarry;
            if (quarry == m_cell) {
              PanToOnFail = cell;
              FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Quarry_Message_MustUseDigsite);
              return EvaluationResult.Fail;
            }
          }
        }

        // A flooded quarry cannot prospect. This is checked after the own-digsite search, so an
        // existing digsite is reported first.
        var flooded = m_cell.IsFlooded;
        if (flooded) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Building_Message_Flooded);
          return EvaluationResult.Fail;
        }

        // The quarry's collection range limits both searches below. Any digsite of any owner
        // within that range also blocks prospecting.
        int prospectingRange = m_cell.CollectionRange;
        var digsiteTypes = m_cell.GetCellTypesInRange(prospectingRange, GridCellType.Digsite);
        if (digsiteTypes.Keys.Count > 0) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Quarry_Message_MustUseDigsite);
          return EvaluationResult.Fail;
        }

        // Prospecting needs at least one valid cell in range to create a digsite on; an empty list
        // reports the cannot-prospect message.
        var validDigsites = m_cell.Structure.GetValidDigsiteCells(prospectingRange);
        int validDigsiteCount = validDigsites.Count;
        if (validDigsiteCount <= 0) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Quarry_Message_CantProspect);
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for evaluating a Quarry mine action.
      /// </summary>
      private EvaluationResult EvaluateMineAction() {
        var flooded = m_cell.IsFlooded;
        if (flooded) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Building_Message_Flooded);
          return EvaluationResult.Fail;
        }

        // The true variant lists the cells currently available to mine. The number of running
        // actions is then compared with the cell's ActiveActionsLimit.
        var quarryCells = m_cell.Structure.GetQuarrysCapabilityAreaCells(true);
        var workedCellCount = m_cell.Structure.GetCellActiveCapabilityActions(false).Count;
        // quarryCellNum becomes 0 when the limit is reached. The limit check right after returns
        // first in that case, so the zero is only acted on when there truly are no mineable cells.
        int quarryCellNum = workedCellCount < m_cell.ActiveActionsLimit
          ? quarryCells.Count
          : 0;
        if (workedCellCount >= m_cell.ActiveActionsLimit) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Quarry_Condition_MiningLimit);
          return EvaluationResult.Fail;
        }

        // When nothing can be mined, the false variant of the area lists every deposit in range. A
        // deposit holding pickups gets the collect-first message; otherwise the generic
        // cannot-mine message is shown.
        if (quarryCellNum <= 0) {
          bool pickupExists = false;
          var depositsInRange = m_cell.Structure.GetQuarrysCapabilityAreaCells(false);
          foreach (var cell in depositsInRange.Keys) {
            if (cell.IsDeposit && cell.HasActivePickups) {
              pickupExists = true;
              break;
            }
          }
          if (pickupExists) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Collector_Message_MustCollectPickup);
            return EvaluationResult.Fail;
          }
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Quarry_Message_CannotMineDeposits);
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for evaluating a Quarry dig action.
      /// </summary>
      private EvaluationResult EvaluateDigAction() {
        // A structure whose InitialDigCount is 0 or less passes directly. Otherwise digging
        // follows the terrain lowering rules in the base class, which read this evaluator's
        // overridden Cell.
        if (m_cell.Structure.InitialDigCount <= 0) {
          return EvaluationResult.Pass;
        }

        return EvaluateLoweringConstruction();
      }

      /// <summary>
      /// Interface for evaluating a Sheep Farm Shearing action.
      /// </summary>
      private EvaluationResult EvaluateShearSheepAction() {
        var flooded = m_cell.IsFlooded;
        if (flooded) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Building_Message_Flooded);
          return EvaluationResult.Fail;
        }

        // Running shear actions may not reach ActiveActionsLimit. For example, with a limit of 2
        // and 2 running, 2 >= 2 fails.
        var workedCellCount = m_cell.Structure.GetCellActiveCapabilityActions(false).Count;
        if (workedCellCount >= m_cell.ActiveActionsLimit) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Sheep_Farm_Message_ShearLimit);
          return EvaluationResult.Fail;
        }

        var hasGrazers = false;
        // First any sheep at all must be in the shear area, using the false variant. Then the true
        // variant must return at least one cell, or the not-ready message is shown.
        var cellsInArea = m_cell.Structure.GetCapabilityAreaCells(false, GrazerActionType.Shear).Keys;
        foreach (var cell in cellsInArea) {
          if (cell.HasSheep) {
            hasGrazers = true;
            break;
          }
        }
        if (!hasGrazers) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Sheep_Farm_Message_CantShear);
          return EvaluationResult.Fail;
        }

        var hasGrazersToShear = m_cell.Structure.GetCapabilityAreaCells(true, GrazerActionType.Shear).Count > 0;
        if (!hasGrazersToShear) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Sheep_Farm_Message_ShearNotReady);
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for evaluating a Sheep Farm Butcher action.
      /// </summary>
      private EvaluationResult EvaluateButcherSheepAction() {
        var flooded = m_cell.IsFlooded;
        if (flooded) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Building_Message_Flooded);
          return EvaluationResult.Fail;
        }

        // Butchering uses the same sequence as shearing (flooded, action limit, any sheep, any
        // ready cell) with butcher-specific messages.
        var workedCellCount = m_cell.Structure.GetCellActiveCapabilityActions(false).Count;
        if (workedCellCount >= m_cell.ActiveActionsLimit) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Sheep_Farm_Message_ButcherLimit);
          return EvaluationResult.Fail;
        }

        var hasGrazers = false;
        var cellsInArea = m_cell.Structure.GetCapabilityAreaCells(false, GrazerActionType.Butcher).Keys;
        foreach (var cell in cellsInArea) {
          if (cell.HasSheep) {
            hasGrazers = true;
            break;
          }
        }
        if (!hasGrazers) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Sheep_Farm_Message_CantButcher);
          return EvaluationResult.Fail;
        }

        var hasGrazersToButcher = m_cell.Structure.GetCapabilityAreaCells(true, GrazerActionType.Butcher).Count > 0;
        if (!hasGrazersToButcher) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Sheep_Farm_Message_ButcherNotReady);
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for evaluating a Cattle Farm Trade action.
      /// </summary>
      private EvaluationResult EvaluateTradeCattleAction() {
        var flooded = m_cell.IsFlooded;
        if (flooded) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Building_Message_Flooded);
          return EvaluationResult.Fail;
        }

        var workedCellCount = m_cell.Structure.GetCellActiveCapabilityActions(false).Count;
        if (workedCellCount >= m_cell.ActiveActionsLimit) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Cattle_Farm_Message_TradeLimit);
          return EvaluationResult.Fail;
        }

        // Cattle trading adds a connected-road requirement between the limit check and the cattle
        // checks; skinning below follows the same sequence.
        var hasConnectedRoad = m_cell.HasConnectedPathNeighbours;
        if (!hasConnectedRoad) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.CattleFarm_Condition_NotConnected);
          return EvaluationResult.Fail;
        }

        var hasGrazers = false;
        var cellsInArea = m_cell.Structure.GetCapabilityAreaCells(false, GrazerActionType.Trade).Keys;
        foreach (var cell in cellsInArea) {
          if (cell.HasCattle) {
            hasGrazers = true;
            break;
          }
        }
        if (!hasGrazers) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Cattle_Farm_Message_CantTrade);
          return EvaluationResult.Fail;
        }

        var hasGrazersToTrade = m_cell.Structure.GetCapabilityAreaCells(true, GrazerActionType.Trade).Count > 0;
        if (!hasGrazersToTrade) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Cattle_Farm_Message_TradeNotReady);
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for evaluating a Cattle Farm Skin action.
      /// </summary>
      private EvaluationResult EvaluateSkinCattleAction() {
        var flooded = m_cell.IsFlooded;
        if (flooded) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Building_Message_Flooded);
          return EvaluationResult.Fail;
        }

        var workedCellCount = m_cell.Structure.GetCellActiveCapabilityActions(false).Count;
        if (workedCellCount >= m_cell.ActiveActionsLimit) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Cattle_Farm_Message_SkinLimit);
          return EvaluationResult.Fail;
        }

        var hasConnectedRoad = m_cell.HasConnectedPathNeighbours;
        if (!hasConnectedRoad) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.CattleFarm_Condition_NotConnected);
          return EvaluationResult.Fail;
        }

        // A road-connected, unflooded farm below its action limit still needs cattle in the skin
        // area and at least one cell ready for skinning.
        var hasGrazers = false;
        var cellsInArea = m_cell.Structure.GetCapabilityAreaCells(false, GrazerActionType.Skin).Keys;
        foreach (var cell in cellsInArea) {
          if (cell.HasCattle) {
            hasGrazers = true;
            break;
          }
        }
        if (!hasGrazers) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Cattle_Farm_Message_CantSkin);
          return EvaluationResult.Fail;
        }

        var hasGrazersToSkin = m_cell.Structure.GetCapabilityAreaCells(true, GrazerActionType.Skin).Count > 0;
        if (!hasGrazersToSkin) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Cattle_Farm_Message_SkinNotReady);
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for evaluating a valid modify wall action.
      /// </summary>
      private EvaluationResult EvaluateModifyWallsAction() {
        // A wall change needs the cell to be part of a connected town before any wall cells are
        // considered.
        var connected = m_cell.IsConnectedTown;
        if (!connected) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.BuildWall_Message_Disconnected);
          return EvaluationResult.Fail;
        }

        // With no wall cells available, the message tells a town out of its wall budget apart from
        // a town that simply has no spot left for another wall.
        var wallActionCellsExist = m_cell.Structure.FindWallActionCells(StructureCapability.ModifyWalls).Count > 0;
        if (!wallActionCellsExist) {
          if (RealmState.TownCastlesRemainingWallCount(m_cell) <= 0) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Wall_Condition_NoMoreWallsTown);
          } else {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Wall_Condition_NoMoreWalls);
          }
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for evaluating a valid Building Wall action.
      /// </summary>
      private EvaluationResult EvaluateBuildWallAction() {
        // Can Afford
        if (!RealmState.CanAfford(GridCellType.TownWall)) {
          // Unlike the construction evaluator, the wall cost is checked first here, so an
          // unaffordable wall reports the cost even when it is also disconnected or flooded.
          BlockingCost = RealmState.GetConstructionCost(GridCellType.TownWall);
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Cost_Message_InsufficientFunds_extended,
            RealmState.CreateCostString(BlockingCost));
          return EvaluationResult.Fail;
        }
        var connected = m_cell.IsConnectedTown;
        if (!connected) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.BuildWall_Message_Disconnected);
          return EvaluationResult.Fail;
        }
        var flooded = m_cell.IsFlooded;
        if (flooded) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.BuildWall_Message_Flooded);
          return EvaluationResult.Fail;
        }

        // The town's remaining wall budget must be above 0. Placement is checked afterwards
        // through CanBuildATownWall.
        if (RealmState.TownCastlesRemainingWallCount(m_cell) <= 0) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Wall_Condition_NoMoreWallsTown);
          return EvaluationResult.Fail;
        }

        var canBuildATownWall = m_cell.CanBuildATownWall;
        if (!canBuildATownWall) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Wall_Condition_NoMoreWalls);
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for evaluating a valid Destroy Wall action.
      /// </summary>
      private EvaluationResult EvaluateDestroyWallAction() {
        // Destroying needs at least one wall that can be removed; the cell offers no other test.
        var canDestroyATownWall = m_cell.CanDestroyATownWall;
        if (!canDestroyATownWall) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.DemolishWall_Condition_NoWalls);
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for evaluating a valid Building Upgrade Menu action.
      /// </summary>
      private EvaluationResult EvaluateBuildingUpgradeMenuAction() {
        // A fresh list collects every upgrade condition, and the upgrade result itself is ignored.
        var conditionResults = new List<EvaluatorConditionResult>();
        // The upgrade pass still writes FirstError and may set BlockingCost. Those values stay in
        // place even when this method goes on to return Pass.
        EvaluateUpgradeAction(conditionResults);
        foreach (var conditionResult in conditionResults) {
          // Conditions the panel shows itself (cost, castle rank, connections, walls) do not block
          // opening it. For example, if only the cost fails, the menu still passes.
          if (!conditionResult.Passed && !UpgradePanelDisplaysRequirement(conditionResult.ErrorID)) {
            FirstError = conditionResult.FormattedError;
            return EvaluationResult.Fail;
          }
        }
        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for evaluating a valid Upgrade action.
      /// </summary>
      private EvaluationResult EvaluateUpgradeAction(List<EvaluatorConditionResult> conditionResults) {
        // Conditions go into a local list first so the pass/fail decision is independent of
        // whether the caller wants the list.
        var conditionResultsLocal = new List<EvaluatorConditionResult>();

        var upgradeCost = RealmState.GetUpgradeCost(m_cell.CellType, m_cell.Tier);

        // BlockingCost is set whenever the upgrade is unaffordable, even when another condition
        // fails first and supplies FirstError.
        var canAfford = RealmState.CanAfford(upgradeCost);
        if (!canAfford) {
          BlockingCost = upgradeCost;
        }

        // Cell types not listed in this switch get only the three general conditions added after
        // it (flooding, pickups, cost).
        switch (m_cell.CellType) {
          case GridCellType.Base:
            // A castle needs connections at least equal to its tier plus 2. For example, a tier 1
            // castle needs 3 connections for its tier, and the message also gets 2 (Tier + 1).
            var upgradedTier = m_cell.Tier + 2;
            conditionResultsLocal.Add(new EvaluatorConditionResult(LocalizedStringID.Castle_UpgradeCondition_Connections,
              RealmState.FormatPlayerActionError(this, LocalizedStringID.Castle_UpgradeCondition_Connections, upgradedTier, m_cell.Tier + 1),
              m_cell.CastleConnectionCountForTier >= upgradedTier));

            // The wall requirement is (Tier + 1) * 10. For example, tier 0 needs 10 walls and tier
            // 1 needs 20.
            var maxWalls = (m_cell.Tier + 1) * 10;
            conditionResultsLocal.Add(new EvaluatorConditionResult(LocalizedStringID.Castle_UpgradeCondition_Walls,
              RealmState.FormatPlayerActionError(this, LocalizedStringID.Castle_UpgradeCondition_Walls, maxWalls),
              m_cell.TotalTownWallsCount >= maxWalls));
            break;
          case GridCellType.Farm: case GridCellType.WoodCutter: case GridCellType.Quarry:
          case GridCellType.SheepFarm: case GridCellType.CattleFarm: case GridCellType.VikingBarracks:
            // A production building passes the rank condition when any castle in the realm has a
            // tier above its own. For example, a tier 0 farm passes once any castle reaches tier
            // 1.
            var castleLevelCheck = false;

            foreach (var castleCell in RealmState.CastleCells) {
              if (castleCell.Tier > m_cell.Tier) {
                castleLevelCheck = true;
                break;
              }
            }

            conditionResultsLocal.Add(new EvaluatorConditionResult(LocalizedStringID.TownBuildings_UpgradeCondition_CastleRank,
              RealmState.FormatPlayerActionError(this, LocalizedStringID.RealmBuildings_UpgradeCondition_CastleRank, m_cell.Tier + 2),
              castleLevelCheck));
            break;
          case GridCellType.Tavern: case GridCellType.Church: case GridCellType.Blacksmith: case GridCellType.Barracks:
          case GridCellType.ArcheryRange: case GridCellType.Stables: case GridCellType.KnightsQuarters:
          case GridCellType.Workshop: case GridCellType.Harbour:
            // Harbours also need water on their cell; the cattle-farm road condition is added only
            // when the cell reports IsCattleFarm.
            if (m_cell.CellType == GridCellType.Harbour) {
              conditionResultsLocal.Add(new EvaluatorConditionResult(LocalizedStringID.Infopanel_DriedUp,
                RealmState.FormatPlayerActionError(this, LocalizedStringID.Infopanel_DriedUp),
                m_cell.HasWater));
            } else if (m_cell.IsCattleFarm) {
              conditionResultsLocal.Add(new EvaluatorConditionResult(LocalizedStringID.CattleFarm_Condition_NotConnected,
                RealmState.FormatPlayerActionError(this, LocalizedStringID.CattleFarm_Condition_NotConnected),
                m_cell.HasConnectedPathNeighbours));
            }
            // Town buildings must be part of a connected town, and their own castle must outrank
            // them.
            conditionResultsLocal.Add(new EvaluatorConditionResult(LocalizedStringID.BuildWall_Message_Disconnected,
              RealmState.FormatPlayerActionError(this, LocalizedStringID.BuildWall_Message_Disconnected),
              m_cell.IsConnectedTown));
            // && short-circuits, so TownCastleCell is read only when the cell is connected. The
            // message shows Tier + 2.
            conditionResultsLocal.Add(new EvaluatorConditionResult(LocalizedStringID.TownBuildings_UpgradeCondition_CastleRank,
              RealmState.FormatPlayerActionError(this, LocalizedStringID.TownBuildings_UpgradeCondition_CastleRank, m_cell.Tier + 2),
              m_cell.IsConnectedTown && m_cell.TownCastleCell.Tier > m_cell.Tier));
            break;
        }

        // The general conditions come after the type-specific ones, so a type-specific failure
        // takes priority in FirstError.
        conditionResultsLocal.Add(new EvaluatorConditionResult(LocalizedStringID.Building_Message_Flooded,
          RealmState.FormatPlayerActionError(this, LocalizedStringID.Building_Message_Flooded),
          !m_cell.IsFlooded));

        // Pickups block the upgrade. A military building additionally needs a resident unit or a
        // power; for a non-military building that second part is always satisfied.
        conditionResultsLocal.Add(new EvaluatorConditionResult(LocalizedStringID.Collection_Message_PickUp,
          RealmState.FormatPlayerActionError(this, LocalizedStringID.Collection_Message_PickUp),
          !m_cell.HasActivePickups && (!m_cell.IsMilitaryBuilding || m_cell.ResidentUnit != null || m_cell.HasPower)));

        // Cost is added last, so it becomes FirstError only when every other condition passes.
        conditionResultsLocal.Add(new EvaluatorConditionResult(LocalizedStringID.Cost_Message_ResourcesRequired,
          RealmState.FormatPlayerActionError(this, LocalizedStringID.Cost_Message_ResourcesRequired, RealmState.CreateCostString(upgradeCost)),
          canAfford));

        // The first failing condition in list order supplies FirstError; later failures are
        // ignored for the result.
        var result = EvaluationResult.Pass;
        foreach (var conditionResultLocal in conditionResultsLocal) {
          if (!conditionResultLocal.Passed) {
            result = EvaluationResult.Fail;
            FirstError = conditionResultLocal.FormattedError;
            break;
          }
        }

        // The caller's list receives every condition, passing and failing, in the same order. A
        // null list is allowed and skips this step.
        if (conditionResults != null) {
          conditionResults.AddRange(conditionResultsLocal);
        }
        return result;
      }

      /// <summary>
      /// Interface for evaluating a valid Extract Fish action.
      /// </summary>
      private EvaluationResult EvaluateExtractFishAction() {
        // A fish cell that is not a fishing hut must be idle and clear of pickups. It also needs a
        // harbour extractor found by the false lookup and a fishy cell found by the true lookup.
        if (!m_cell.IsFishingHut) {
          var busy = (m_cell.IsBeingFished || m_cell.IsBeingNavigatedTo);
          if (busy) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Harbour_Message_CatchMoreFish);
            return EvaluationResult.Fail;
          }

          var hasPickups = m_cell.HasActivePickups;
          if (hasPickups) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Collection_Message_PickUp);
            return EvaluationResult.Fail;
          }

          // A null from the first lookup reports that no harbour is available. A null from the
          // second reports the catch-more-fish message, the same text used for a busy cell.
          var closestHarbour = m_cell.ClosestHarbourExtractor(false);
          if (closestHarbour == null) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Harbour_Message_NotAvailable);
            return EvaluationResult.Fail;
          }

          var closestFishyCell = m_cell.ClosestHarbourExtractor(true);
          if (closestFishyCell == null) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Harbour_Message_CatchMoreFish);
            return EvaluationResult.Fail;
          }
        } else {
          // A fishing hut only needs its pickups collected.
          var hasPickups = m_cell.HasActivePickups;
          if (hasPickups) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Collection_Message_PickUp);
            return EvaluationResult.Fail;
          }
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for evaluating a valid Extract Tomb Treasure action.
      /// </summary>
      private EvaluationResult EvaluateExtractTombTreasureAction() {
        // Pickups are checked before flooding, so a flooded tomb holding pickups reports the
        // pickup message.
        var hasPickups = m_cell.HasActivePickups;
        if (hasPickups) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Collection_Message_PickUp);
          return EvaluationResult.Fail;
        }

        var flooded = m_cell.IsFlooded;
        if (flooded) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Tomb_Message_Flooded);
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for evaluating a valid Extract Natural Food action.
      /// </summary>
      private EvaluationResult EvaluateExtractNaturalFoodAction() {
        var flooded = m_cell.IsFlooded;
        if (flooded) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Building_Message_Flooded);
          return EvaluationResult.Fail;
        }
        // The natural extract rules fail silently when the cell is not extractable, leaving
        // FirstError empty; stone, wood and silver follow the same pattern.
        if (!m_cell.IsExtractable) {
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for evaluating a valid Extract Natural Stone action.
      /// </summary>
      private EvaluationResult EvaluateExtractNaturalStoneAction() {
        var flooded = m_cell.IsFlooded;
        if (flooded) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Building_Message_Flooded);
          return EvaluationResult.Fail;
        }
        if (!m_cell.IsExtractable) {
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for evaluating a valid Extract Natural Wood action.
      /// </summary>
      private EvaluationResult EvaluateExtractNaturalWoodAction() {
        var flooded = m_cell.IsFlooded;
        if (flooded) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Building_Message_Flooded);
          return EvaluationResult.Fail;
        }
        if (!m_cell.IsExtractable) {
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for evaluating a valid Extract Natural Silver action.
      /// </summary>
      private EvaluationResult EvaluateExtractNaturalSilverAction() {
        var flooded = m_cell.IsFlooded;
        if (flooded) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Building_Message_Flooded);
          return EvaluationResult.Fail;
        }
        if (!m_cell.IsExtractable) {
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for evaluating a valid Complete action.
      /// </summary>
      private EvaluationResult EvaluateCompleteAction() {
        // actionIsSpeedup means the player can afford the gold speedup. When affordable, a cell
        // being constructed, demolished or cleared passes at once and skips all later rules.
        var actionIsSpeedup = RealmState.CanAfford(new ConstructionCost(ResourceType.Gold, m_cell.SpeedupCost));
        if (actionIsSpeedup) {
          if (m_cell.IsBeingConstructed || m_cell.IsBeingDemolished || m_cell.IsBeingCleared) {
            return EvaluationResult.Pass;
          }
        }

        // A harbour whose water is gone cannot be completed, whatever the gold.
        if (m_cell.IsHarbour && !m_cell.HasWater) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Bridge_Condition_NoWater);
          return EvaluationResult.Fail;
        }

        if (m_cell.IsBeingRuined) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.InfoPanel_TurnToRuin);
          return EvaluationResult.Fail;
        }

        // Affordability is tested again only after the harbour and ruin checks, so those messages
        // take priority over the gold shortfall.
        if (!actionIsSpeedup) {
          BlockingCost = new ConstructionCost(ResourceType.Gold, m_cell.SpeedupCost);
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Cost_Message_InsufficientFunds_extended,
            RealmState.CreateCostString(BlockingCost));
          return EvaluationResult.Fail;
        }

        bool isBeingUpgraded;
        // An understaffed building cannot be completed unless an upgrade is in progress. The out
        // value is discarded; only the return value matters.
        if (m_cell.RequiresPopulating && !m_cell.IsFullyStaffed && !m_cell.IsBeingUpgraded(out isBeingUpgraded)) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Workforce_Message_FullWorkforce);
          return EvaluationResult.Fail;
        }

        var flooded = m_cell.IsFlooded;
        if (flooded) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Building_Message_Flooded);
          return EvaluationResult.Fail;
        }

        // A cell that supports a completable production action but has no speedup cost has nothing
        // to complete.
        if (m_cell.CanHaveCompletableProductionAction && m_cell.SpeedupCost <= 0) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Complete_Message_NoAction);
          return EvaluationResult.Fail;
        }
        // Structure has pickups
        if (m_cell.HasActivePickups &&
          m_cell.PickupsResourceType != ResourceType.Soldier &&
          m_cell.PickupsResourceType != ResourceType.Church) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Collection_Message_PickUp);
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for evaluating a valid Farm action.
      /// </summary>
      /// <param name="rushed">True = rushed harvest.</param>
      private EvaluationResult EvaluateHarvestAction(bool rushed) {
        // Rushed harvesting needs the HarvestAll content unlocked. The requirement message and its
        // value come from the gated-content system.
        if (rushed && !RealmState.GatedContent.IsUnlocked(GatedContentType.HarvestAll)) {
          int reqValue;
          var messageID = RealmState.GatedContent.UnlockRequirementsInfo(GatedContentType.HarvestAll, out reqValue);
          FirstError = RealmState.FormatPlayerActionError(this, messageID, reqValue);
          return EvaluationResult.Fail;
        }

        var flooded = m_cell.IsFlooded;
        if (flooded) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Building_Message_Flooded);
          return EvaluationResult.Fail;
        }

        // Only normal harvests count against ActiveActionsLimit; a rushed harvest skips that cap.
        if (!rushed) {
          var workedCellCount = m_cell.Structure.GetCellActiveCapabilityActions(false).Count;
          if (workedCellCount >= m_cell.ActiveActionsLimit) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Farm_Condition_HarvestLimit);
            return EvaluationResult.Fail;
          }
        }

        // When the true variant yields no cells, the loop below works out which message best
        // explains why nothing can be harvested.
        var harvestCells = m_cell.Structure.GetCapabilityAreaCells(true);
        var harvestCellNum = harvestCells.Count;
        if (harvestCellNum <= 0) {
          var tooSmallToHarvest = false;
          var tooSmallToHarvestButHasPickups = false;
          var cropCount = 0;
          var decayingCropCount = 0;
          var cellsInArea = m_cell.Structure.GetCapabilityAreaCells(false);
          // The loop counts crop cells and decaying ones. It stops at the first mature crop that
          // is not decaying, so the counts may be partial when it breaks.
          foreach (var cell in cellsInArea.Keys) {
            if (cell.IsCropType) {
              cropCount++;
              if (cell.IsBeingDecayed) {
                decayingCropCount++;
              } else {
                // A crop at or above its maximum production rank is fully matured. For example,
                // rank 3 with a maximum of 3 counts; that crop also decides whether pickups are to
                // blame.
                var cellFullyMatured = cell.ProductionRank >= cell.MaxProductionRank;
                if (cellFullyMatured) {
                  tooSmallToHarvest = true;
                  if (cell.HasActivePickups) {
                    tooSmallToHarvestButHasPickups = true;
                  }
                  break;
                }
              }
            }
          }

          // This branch must come first: with zero crops, the next test 0 >= 0 would otherwise
          // pick the winter-decay message.
          if (cropCount == 0 && decayingCropCount == 0) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Farm_Message_NoCrops);
            return EvaluationResult.Fail;
          } else if (decayingCropCount >= cropCount) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Farm_Message_WinterDecay);
            return EvaluationResult.Fail;
          } else if (tooSmallToHarvestButHasPickups) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Collector_Message_MustCollectPickup);
            return EvaluationResult.Fail;
          } else if (tooSmallToHarvest) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Farm_Message_UnableToHarvest);
            return EvaluationResult.Fail;
          } else {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Farm_Message_NoCrops);
            return EvaluationResult.Fail;
          }
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Determine if a cancel-all harvesting cell action may proceed.
      /// </summary>
      /// <returns>Result.</returns>
      private EvaluationResult EvaluateCancelAllHarvesting() {
        // Any collecting action involving this farm makes cancel-all possible; none fails with the
        // cannot-cancel message.
        var cancellableActions = RealmState.GetCellActionsInvolving(m_cell, CellActionType.Collecting);
        if (cancellableActions.Count <= 0) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Farm_Message_CantCancel);
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Determine if a cancel-all-cut cell action may proceed.
      /// </summary>
      /// <returns>Result.</returns>
      private EvaluationResult EvaluateCancelAllFelling() {
        // Uses the same collecting query as the farm version, with the woodcutter message.
        var cancellableActions = RealmState.GetCellActionsInvolving(m_cell, CellActionType.Collecting);
        if (cancellableActions.Count <= 0) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Woodcutter_Message_CantCancel);
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for evaluating a Woodcutter action.
      /// </summary>
      /// <param name="rushed">True = rushed fell.</param>
      private EvaluationResult EvaluateFellAction(bool rushed) {
        // Rushed felling shares the HarvestAll gate with rushed harvesting.
        if (rushed && !RealmState.GatedContent.IsUnlocked(GatedContentType.HarvestAll)) {
          int reqValue;
          var messageID = RealmState.GatedContent.UnlockRequirementsInfo(GatedContentType.HarvestAll, out reqValue);
          FirstError = RealmState.FormatPlayerActionError(this, messageID, reqValue);
          return EvaluationResult.Fail;
        }

        var flooded = m_cell.IsFlooded;
        if (flooded) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Building_Message_Flooded);
          return EvaluationResult.Fail;
        }

        // As with farms, only normal felling counts against ActiveActionsLimit.
        if (!rushed) {
          var workedCellCount = m_cell.Structure.GetCellActiveCapabilityActions(false).Count;
          if (workedCellCount >= m_cell.ActiveActionsLimit) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.WoodCutter_Condition_ChoppingLimit);
            return EvaluationResult.Fail;
          }
        }

        var harvestCells = m_cell.Structure.GetCapabilityAreaCells(true);
        var harvestCellNum = harvestCells.Count;
        if (harvestCellNum <= 0) {
          var tooSmallToFell = false;
          var tooSmallToFellButHasPickups = false;
          var cellsInArea = m_cell.Structure.GetCapabilityAreaCells(false, GrazerActionType.None);
          // The loop stops at the first fully grown tree. It reports that tree's pickups if it has
          // any, otherwise the unable-to-fell message; with no grown tree at all the no-trees
          // message is shown.
          foreach (var cell in cellsInArea.Keys) {
            if ((cell.IsTreeType) && (cell.ProductionRank >= cell.MaxProductionRank)) {
              tooSmallToFell = true;
              if (cell.HasActivePickups) {
                tooSmallToFellButHasPickups = true;
              }
              break;
            }
          }
          if (tooSmallToFellButHasPickups) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Collector_Message_MustCollectPickup);
            return EvaluationResult.Fail;
          } else if (tooSmallToFell) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Woodcutter_Message_UnableToFell);
            return EvaluationResult.Fail;
          } else {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Woodcutter_Message_NoTrees);
            return EvaluationResult.Fail;
          }
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for evaluating an assign worker action.
      /// </summary>
      private EvaluationResult EvaluateAssignWorkerAction() {
        // A cell being ruined reuses the disconnected message.
        if (m_cell.IsBeingRuined) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.BuildWall_Message_Disconnected);
          return EvaluationResult.Fail;
        }
        var connTown = m_cell.IsConnectedTown;
        var townCastleCell = connTown
          ? m_cell.TownCastleCell
          : null;
        // The cell's own ability to take a worker is checked before the town, so a full building
        // reports the can't-add message even when disconnected.
        var canAssign = m_cell.CanAssignWorker;
        if (!canAssign) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Workers_Message_CantAdd);
          return EvaluationResult.Fail;
        }
        // A disconnected cell has no town castle to draw workers from.
        if (townCastleCell == null) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.BuildWall_Message_Disconnected);
          return EvaluationResult.Fail;
        }
        // A town castle with exactly 0 assigned workers has none to hand over.
        if (townCastleCell.WorkersAssigned == 0) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.ReplaceWorker_Message_InsufficientPeasants);
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for evaluating an assign skilled worker action.
      /// </summary>
      private EvaluationResult EvaluateAssignSkilledWorkerAction() {
        // The skilled variant has the same order as the peasant one: ruin, cell capacity, town
        // connection, then the castle's skilled worker count.
        if (m_cell.IsBeingRuined) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.BuildWall_Message_Disconnected);
          return EvaluationResult.Fail;
        }
        var connTown = m_cell.IsConnectedTown;
        var townCastleCell = connTown
          ? m_cell.TownCastleCell
          : null;
        var canAssign = m_cell.CanAssignSkilledWorker;
        if (!canAssign) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.SkilledWorkers_Message_CantAdd);
          return EvaluationResult.Fail;
        }
        if (townCastleCell == null) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.BuildWall_Message_Disconnected);
          return EvaluationResult.Fail;
        }
        if (townCastleCell.SkilledWorkersAssigned == 0) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.SkilledWorkers_Message_NotEnough);
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for evaluating a replace skilled worker action.
      /// </summary>
      private EvaluationResult EvaluateReplaceSkilledWorkerAction() {
        if (m_cell.IsBeingRuined) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.BuildWall_Message_Disconnected);
          return EvaluationResult.Fail;
        }
        // Replacing needs at least one skilled worker on the cell, and those workers must be
        // replaceable.
        var hasAssignedWorkers = m_cell.SkilledWorkersAssigned > 0;
        if (!hasAssignedWorkers) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.ReplaceWorker_Message_NoCraftsmenToReplace);
          return EvaluationResult.Fail;
        }
        var replaceable = m_cell.HasReplaceableSkilledWorkers;
        if (replaceable) {
          var townCastleCell = m_cell.TownCastleCell;
          // A replaceable cell without a town castle passes. A castle with no skilled workers left
          // blocks the swap.
          if (townCastleCell != null && townCastleCell.SkilledWorkersAssigned <= 0) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.ReplaceWorker_Message_InsufficientCraftsmen);
            return EvaluationResult.Fail;
          }
          return EvaluationResult.Pass;
        }
        FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.ReplaceWorker_Message_CraftsmenNotReplaceable);
        return EvaluationResult.Fail;
      }

      /// <summary>
      /// Interface for evaluating a replace worker action.
      /// </summary>
      private EvaluationResult EvaluateReplaceWorkerAction() {
        if (m_cell.IsBeingRuined) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.BuildWall_Message_Disconnected);
          return EvaluationResult.Fail;
        }
        // The peasant replacement follows the same sequence as the skilled one, checking
        // WorkersAssigned on both the cell and its town castle.
        var hasAssignedWorkers = m_cell.WorkersAssigned > 0;
        if (!hasAssignedWorkers) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.ReplaceWorker_Message_NoPeasantsToReplace);
          return EvaluationResult.Fail;
        }
        var replaceable = m_cell.HasReplaceableWorkers;
        if (replaceable) {
          var townCastleCell = m_cell.TownCastleCell;
          if (townCastleCell != null && townCastleCell.WorkersAssigned <= 0) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.ReplaceWorker_Message_InsufficientPeasants);
            return EvaluationResult.Fail;
          }
          return EvaluationResult.Pass;
        }
        FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.ReplaceWorker_Message_PeasantsNotReplaceable);
        return EvaluationResult.Fail;
      }

      /// <summary>
      /// Interface for evaluating a valid Buy Sheep action.
      /// </summary>
      private EvaluationResult EvaluateBuySheepAction() {
        var flooded = m_cell.IsFlooded;
        if (flooded) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Building_Message_Flooded);
          return EvaluationResult.Fail;
        }
        // On an unaffordable sheep purchase BlockingCost receives the sheep cost for the UI.
        bool canAfford = RealmState.CanAfford(MobileType.Sheep);
        if (!canAfford) {
          BlockingCost = RealmState.GetConstructionCost(MobileType.Sheep);
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Cost_Message_InsufficientFunds_extended,
            RealmState.CreateCostString(BlockingCost));
          return EvaluationResult.Fail;
        }
        // Pasture is sought among the farm's direct neighbours; at least one valid sheep pasture
        // cell is needed.
        var validPastures = SharedMobile.ValidPastureCells(GrazerType.Sheep, Cell, Cell.Neighbours);
        var validPastureCount = validPastures.Count;
        if (validPastureCount <= 0) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.SheepFarm_Condition_NoGrass);
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for evaluating a valid Buy Cattle action.
      /// </summary>
      private EvaluationResult EvaluateBuyCattleAction() {
        var flooded = m_cell.IsFlooded;
        if (flooded) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Building_Message_Flooded);
          return EvaluationResult.Fail;
        }
        // Cattle purchases need a road connection before cost is considered, so an unconnected
        // farm never shows the cost message.
        var connectedToRoad = m_cell.HasConnectedPathNeighbours;
        if (!connectedToRoad) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.CattleFarm_BuyCattle_Condition_ConnectedRoad);
          return EvaluationResult.Fail;
        }
        bool canAfford = RealmState.CanAfford(MobileType.Cattle);
        if (!canAfford) {
          BlockingCost = RealmState.GetConstructionCost(MobileType.Cattle);
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Cost_Message_InsufficientFunds_extended,
            RealmState.CreateCostString(BlockingCost));
          return EvaluationResult.Fail;
        }
        // With no cattle available, a realm already at its market cap gets the limit message;
        // otherwise the player is told to build a market.
        var cattleCount = RealmState.AvailableCattleCount;
        if (cattleCount <= 0) {
          if (RealmState.ActiveMarketCount >= RealmState.MaxCityMarkets) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.CattleFarm_BuyCattle_Condition_Limit);
            return EvaluationResult.Fail;
          }
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.CattleFarm_BuyCattle_Condition_BuildMarket);
          return EvaluationResult.Fail;
        }
        var validPastures = SharedMobile.ValidPastureCells(GrazerType.Cattle, Cell, Cell.Neighbours);
        var validPastureCount = validPastures.Count;
        if (validPastureCount <= 0) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.CattleFarm_Condition_NoGrass);
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for evaluating a valid Connect Path action.
      /// </summary>
      private EvaluationResult EvaluateConnectPathAction() {
        // Check if connections are valid at all
        var validConnectionDirections = m_cell.CalculatePossiblePathConnectionDirections(true);
        // The true argument is passed through to the direction search. The returned directions are
        // later used as indexes into Neighbours.
        if (validConnectionDirections.Count <= 0) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Path_Condition_Extend);
          return EvaluationResult.Fail;
        }

        // Check if the player can afford a connection
        if (!RealmState.CanAfford(RealmState.GetStructureSetup(GridCellType.Path).PathConnectionCost)) {
          // The path connection cost comes from the Path structure setup; the same cost object
          // goes to BlockingCost and into the message.
          BlockingCost = RealmState.GetStructureSetup(GridCellType.Path).PathConnectionCost;
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Cost_Message_InsufficientFunds_extended,
            RealmState.CreateCostString(BlockingCost));
          return EvaluationResult.Fail;
        }

        // Connecting fails only when every possible direction leads to a flooded neighbour. For
        // example, 3 directions with 2 flooded pass, and 3 with 3 flooded fail.
        var floodedConnectionCount = 0;
        foreach (var direction in validConnectionDirections) {
          if (m_cell.Neighbours[direction].IsFlooded) {
            floodedConnectionCount++;
          }
        }
        if (floodedConnectionCount >= validConnectionDirections.Count) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Road_Message_FloodedConnection);
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for a valid Pledging Menu action.
      /// </summary>
      private EvaluationResult EvaluatePledgingMenuAction() {
        // Pledging needs the church to be part of a connected town.
        if (!m_cell.IsConnectedTown) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.BuildWall_Message_Disconnected);
          return EvaluationResult.Fail;
        }

        // A church that has pledged before but is not the current pledging church reports that its
        // pledge has ended.
        if (m_cell.PledgeCount > 0 && RealmState.PledgingChurchCell != m_cell) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Pledge_Message_PledgeEnded);
          return EvaluationResult.Fail;
        }

        // Another church already pledging blocks this one and points the camera at that church.
        if (RealmState.PledgingChurchCell != null && RealmState.PledgingChurchCell != m_cell) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Church_Message_AlreadyPledging);
          PanToOnFail = RealmState.PledgingChurchCell;
          return EvaluationResult.Fail;

        }

        // Churches below tier 2 cannot pledge.
        if (m_cell.Tier < 2) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Unlock_Requirement_ChurchRank3Pledge);
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for a valid Unit Crafting Menu action.
      /// </summary>
      private EvaluationResult EvaluateUnitCraftingMenuAction() {
        // The crafting menu rules run first. If they pass while a crafting cell is active, that
        // cell must be this one, because another active cell fails with PanToOnFail set.
        var result = EvaluateCraftingMenuAction();
        if (result == EvaluationResult.Pass && (RealmState.ActiveCraftingCell != null)) {
          // the UI will turn this into a confirm only if the only error the player can encounter
          // is this one. If there are any others, the player will be blocked before reaching this prompt.
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Crafting_Message_AlreadyCrafting);
          result = EvaluationResult.Fail;
        }
        return result;
      }

      /// <summary>
      /// Interface for a valid Crafting Menu action.
      /// </summary>
      private EvaluationResult EvaluateCraftingMenuAction() {
        // Crafting needs its gated content unlocked; the requirement value fills the message.
        if (!RealmState.GatedContent.IsUnlocked(GatedContentType.Crafting)) {
          int reqValue;
          var messageID = RealmState.GatedContent.UnlockRequirementsInfo(GatedContentType.Crafting, out reqValue);
          FirstError = RealmState.FormatPlayerActionError(this, messageID, reqValue);
          return EvaluationResult.Fail;
        }

        // Flooding blocks the menu only when nothing is being crafted anywhere.
        if ((RealmState.ActiveCraftingCell == null) && m_cell.IsFlooded) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Blacksmith_Message_Crafting_Flooded);
          return EvaluationResult.Fail;
        }

        // The town connection applies when no crafting is active or when this cell is the one
        // crafting.
        if ((RealmState.ActiveCraftingCell == null) || (RealmState.ActiveCraftingCell == m_cell)) {
          if (!m_cell.IsConnectedTown) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.BuildWall_Message_Disconnected);
            return EvaluationResult.Fail;
          }
        }
        // Crafting elsewhere both pans to and selects the crafting cell when the dialog is
        // accepted.
        if ((RealmState.ActiveCraftingCell != null) && (RealmState.ActiveCraftingCell != m_cell)) {
          PanToOnFail = SelectOnFail = RealmState.ActiveCraftingCell;
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Crafting_Message_AlreadyCrafting);
          return EvaluationResult.Fail;
        }

        // Pickups on the blacksmith do not block the menu; ForcePickup asks the UI to collect
        // them.
        if (m_cell.HasActivePickups) {
          ForcePickup = m_cell;
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for a valid Assign Master Menu action.
      /// </summary>
      private EvaluationResult EvaluateAssignMasterMenuAction() {
        MasterType firstType;
        // The honor level at which this structure type's first master unlocks is compared with the
        // lord level; the out value is not used.
        var unlockHonorLevel = RealmState.HonorLevelForStructuresFirstMaster(m_cell.CellType, out firstType);
        if (RealmState.LordLevel < unlockHonorLevel) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Unlock_Requirement_MasterUnavailable, unlockHonorLevel);
          return EvaluationResult.Fail;
        }

        if (m_cell.HasAssignedMaster) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Master_Message_AlreadyAssigned);
          return EvaluationResult.Fail;
        }

        var thereIsAMaster = false;
        // A master counts only if unassigned and legal for this building type. The inner break
        // leaves only the for loop, and the outer loop keeps scanning without changing the
        // outcome.
        foreach (var masterEntry in RealmState.AssignableMasters) {
          if (RealmState.AssignedMasters.ContainsKey(masterEntry.Key)) {
            continue;
          }
          var masterDetails = RealmState.BattleSystemSettings.GetMasterDetailsByType(masterEntry.Key);
          for (var b = 0; b < masterDetails.LegalBuildings.Length; b++) {
            if (masterDetails.LegalBuildings[b] == m_cell.CellType) {
              thereIsAMaster = true;
              break;
            }
          }
        }
        if (!thereIsAMaster) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.AssignMaster_Message_NoMaster);
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for a valid Exchange Menu action.
      /// </summary>
      private EvaluationResult EvaluateExchangeMenuAction() {
        if (!m_cell.IsFullyStaffed) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Workers_Message_NotEnough);
          return EvaluationResult.Fail;
        }
        // An empty ActiveMarkets collection fails with a literal message instead of a localized
        // ID.
        if (RealmState.ActiveMarkets.Count <= 0) {
          FirstError = "No active markets available for exchanging";
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for a valid Customise Unit Menu action.
      /// </summary>
      private EvaluationResult EvaluateCustomiseUnitMenuAction() {
        // Units can be customised only when the building has a resident unit.
        if (m_cell.ResidentUnit == null) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.MilitaryBuilding_Condition_Recruit);
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for a valid Powers Setup Menu action.
      /// </summary>
      private EvaluationResult EvaluatePowersSetupAction() {
        // Both an assigned power in the military config and a power on this church are needed;
        // either one missing gives the choose-artefact message.
        var powersAvailable = RealmState.MilitaryConfig.GetAssignedPowers().Count > 0;
        if (!powersAvailable || !m_cell.HasPower) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Church_Condition_ChooseArtefact);
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for a valid Clear action.
      /// </summary>
      private EvaluationResult EvaluateClearAction() {
        // Pickups must be collected before the structure can be cleared.
        if (m_cell.HasActivePickups) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Collector_Message_MustCollectPickup);
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for a valid Demolish action.
      /// </summary>
      private EvaluationResult EvaluateDemolishAction() {
        // Castles cannot be demolished until castle content is unlocked; other structures pass.
        if (m_cell.IsCastle && !RealmState.GatedContent.IsUnlocked(GatedContentType.Castle)) {
          int reqValue;
          // Only the requirement value is taken from the gated-content system; its message ID is
          // discarded in favour of the can't-demolish message.
          RealmState.GatedContent.UnlockRequirementsInfo(GatedContentType.Castle, out reqValue);
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Castle_Message_CantDemolish, reqValue);
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for a valid Unassign Master action.
      /// </summary>
      private EvaluationResult EvaluateUnassignMasterAction() {
        // Fails with FirstError left empty, as Evaluate reset it and this evaluator does not fill
        // in a default.
        if (!m_cell.HasAssignedMaster) {
          return EvaluationResult.Fail;
        }
        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for a valid Track action.
      /// </summary>
      private EvaluationResult EvaluateTrackPreyAction() {
        // Tracking needs its gated content unlocked. A cattle farm must also have a road
        // connection.
        if (!RealmState.GatedContent.IsUnlocked(GatedContentType.Tracking)) {
          int reqValue;
          var messageID = RealmState.GatedContent.UnlockRequirementsInfo(GatedContentType.Tracking, out reqValue);
          FirstError = RealmState.FormatPlayerActionError(this, messageID, reqValue);
          return EvaluationResult.Fail;
        }

        if (m_cell.IsCattleFarm && !m_cell.HasConnectedPathNeighbours) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.CattleFarm_Condition_NotConnected);
          return EvaluationResult.Fail;
        }

        // Only one tracking may run in the realm. This cell is checked first, then the rest of the
        // grid.
        var tracking = m_cell.IsTracking;
        if (!tracking) {
          foreach (var cell in RealmState.HexGrid.Cells) {
            if (cell != m_cell && cell.IsTracking) {
              tracking = true;
              break;
            }
          }
        }
        if (tracking) {
          GridCell trackedCell = null;
          // The camera pans to the first cell being tracked. If no cell reports IsBeingTracked,
          // PanToOnFail stays null.
          foreach (var cell in RealmState.HexGrid.Cells) {
            if (cell.IsBeingTracked) {
              trackedCell = cell;
              break;
            }
          }
          PanToOnFail = trackedCell;
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Hunting_Message_AlreadyTracking);
          return EvaluationResult.Fail;
        }

        // A discovered prey means a hunt is already on. An undiscovered prey still allows
        // tracking, and a missing prey is handled after the flooding check.
        var huntingPrey = RealmState.HuntingPrey;
        if (huntingPrey != null && huntingPrey.IsDiscovered) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Hunting_Message_AlreadyHunting);
          return EvaluationResult.Fail;
        }

        var flooded = m_cell.IsFlooded;
        if (flooded) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Building_Message_Flooded);
          return EvaluationResult.Fail;
        }

        // Without prey, the message reports too few trees.
        if (huntingPrey == null) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Hunting_Message_NotEnoughTrees);
          return EvaluationResult.Fail;
        }

        // The structure must have at least one cell in its tracking area for the current prey.
        if (m_cell.Structure.GetTrackingAreaCells(huntingPrey).Count <= 0) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Hunting_Message_NoTreesLeft);
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for a valid Hunt action.
      /// </summary>
      private EvaluationResult EvaluateHuntAction() {
        // Hunting itself only needs pickups cleared; the other hunting rules are all in the
        // capability test.
        var hasPickups = m_cell.HasActivePickups;
        if (hasPickups) {
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Collection_Message_PickUp);
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }

      /// <summary>
      /// Interface for a valid Fill Water action.
      /// </summary>
      private EvaluationResult EvaluateFillDamAction() {
        // A dam already being filled fails silently.
        var dammable = m_cell.IsDamBeingFilled;
        if (dammable) {
          return EvaluationResult.Fail;
        }
        // A dam that cannot be filled at the maximum level reports the raise limit. Below it, the
        // cause is taken to be neighbour heights: the cells in the way are collected with the
        // raising variant and BlockingLower is false.
        dammable = m_cell.CanFillDam();
        if (!dammable) {
          if (m_cell.Level >= HexGrid.MaxCellLevel) {
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.RaiseTerrain_Condition_Raise);
          } else {
            BlockingLower = false;
            BlockingCells = m_cell.GetRaiseLowerBlockingCells(true);
            FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.RaiseTerrain_Condition_AdjacentLevel);
          }
          return EvaluationResult.Fail;
        }
        // The fill cost comes from the Dam structure setup. It is checked last, so any height
        // problem is reported before cost.
        var canAfford = RealmState.CanAfford(RealmState.GetStructureSetup(GridCellType.Dam).FillDamCost);
        if (!canAfford) {
          BlockingCost = RealmState.GetStructureSetup(GridCellType.Dam).FillDamCost;
          FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Cost_Message_InsufficientFunds_extended,
            RealmState.CreateCostString(BlockingCost));
          return EvaluationResult.Fail;
        }

        return EvaluationResult.Pass;
      }
      #endregion EvaluateActions
    } // end of class: StructureActionExaluator
    #endregion StructureActionEvaluator
  }
} // end of namespace: KingdomsRealm
