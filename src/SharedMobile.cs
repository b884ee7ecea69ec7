/*
 * Base class for units on the hex grid, holding their realm, cell and type, plus common state and,
 * for herders, grazer state. Status checks such as grazing, freezing or being processed are not
 * stored here. They are asked of the realm as active actions on the unit's cell, so they follow
 * GridCell. Static helpers convert between cell and grazer actions and choose the next pasture
 * cell. Subclasses fill their states through InitialiseStates, which Initialise calls with the
 * stored realm and cell.
 */
using System;
using System.Collections.Generic;
using System.IO;
using KingdomsRealm;

public abstract class SharedMobile
{
    #region Fields

    // this holds state that is only used by herders,
    // if it's null then this is not a herder
    protected GrazerState m_grazerState;

    /// <summary>
    /// Created with the object and never replaced, so Common is never null, unlike Grazer.
    /// </summary>
    protected readonly CommonMobileState m_commonState = new CommonMobileState();

    #endregion

    #region Constructors

    protected SharedMobile(RealmState realmState, GridCell gridCell, MobileType type)
    {
        Type = type;
        RealmState = realmState;
        GridCell = gridCell;
    }

    #endregion

    #region Properties

    public MobileType Type { get; private set; }

    public bool IsGrazer
    {
        get { return Grazer != null; }
    }

    public GridCell GridCell { get; protected set; }

    public RealmState RealmState { get; private set; }

    public CommonMobileState Common
    {
        get { return m_commonState; }
    }

    public GrazerState Grazer
    {
        get { return m_grazerState; }
    }

    public bool IsFreezing
    {
        get { return RealmState.CellHasActiveAction(GridCell, CellActionType.Freezing); }
    }

    /// <summary>
    /// the herder is currently grazing the cell
    /// </summary>
    public bool IsGrazing
    {
        get { return RealmState.CellHasActiveAction(GridCell, CellActionType.Grazing); }
    }

    public bool HasBeenSheared
    {
        get { return IsGrazer && RealmState.CellHasActiveAction(GridCell, CellActionType.ProducingWool); }
    }

    /// <summary>
    /// Sheep count as being processed while being cleared, sheared or butchered, and cattle while
    /// being cleared, traded or skinned. Non-herders and other grazer types never count.
    /// </summary>
    public bool IsBeingProcessed
    {
        get
        {
            if (IsGrazer && Grazer.GrazerType == GrazerType.Sheep)
            {
                return RealmState.CellHasActiveAction(GridCell, CellActionType.ClearingGrazers)
                       || RealmState.CellHasActiveAction(GridCell, CellActionType.Shearing)
                       || RealmState.CellHasActiveAction(GridCell, CellActionType.Butchering);
            }
            if (IsGrazer && Grazer.GrazerType == GrazerType.Cattle)
            {
                return RealmState.CellHasActiveAction(GridCell, CellActionType.ClearingGrazers)
                       || RealmState.CellHasActiveAction(GridCell, CellActionType.Trading)
                       || RealmState.CellHasActiveAction(GridCell, CellActionType.Skinning);
            }
            return false;
        }
    }

    public bool IsBeingCleared
    {
        get { return RealmState.CellHasActiveAction(GridCell, CellActionType.ClearingGrazers); }
    }

    #endregion

    /// <summary>
    /// Returns 1 for every type; IsValidPastureCell uses it as the minimum grass level.
    /// </summary>
    public static int MinGrassLevel(GrazerType grazerType)
    {
        return 1;
    }

    /// <summary>
    /// Any cell action without a grazer counterpart maps to None, whereas GrazerToCellAction throws
    /// for input it cannot map.
    /// </summary>
    public static GrazerActionType CellToGrazerAction(CellActionType cellAction)
    {
        switch (cellAction)
        {
            case CellActionType.Skinning:
                return GrazerActionType.Skin;
            case CellActionType.Shearing:
                return GrazerActionType.Shear;
            case CellActionType.Trading:
                return GrazerActionType.Trade;
            case CellActionType.Butchering:
                return GrazerActionType.Butcher;
            case CellActionType.ClearingGrazers:
                return GrazerActionType.Clear;
            default:
                return GrazerActionType.None;
        }
    }


    /// <summary>
    /// Picks uniformly among ValidPastureCells and returns null when there are none.
    /// </summary>
    public static GridCell NextPastureCell(GrazerType grazerType, GridCell startCell, IEnumerable<GridCell> areaCells,
        Random random)
    {
        var validCells = ValidPastureCells(grazerType, startCell, areaCells);

        return validCells.Count > 0 ? validCells[random.Next(validCells.Count)] : null;
    }

    /// <summary>
    /// Makes two passes over areaCells, so the sequence must yield the same cells each time. The
    /// first pass records which kinds of valid cell exist. The second keeps only the best kind:
    /// crop cells if any valid one exists; otherwise incline cells (higher for sheep, lower for
    /// cattle, or any valid cell when starting on a farm); otherwise cells on the start level.
    /// Example: sheep on level 2 with valid grass at levels 1, 2 and 3 get only the level 3 cell.
    /// </summary>
    public static List<GridCell> ValidPastureCells(GrazerType grazerType, GridCell startCell, IEnumerable<GridCell> areaCells)
    {
        bool startCellIsFarm = startCell.IsSheepFarm || startCell.IsCattleFarm;
        bool gotMatchingSize = false;
        bool gotValidCrops = false;
        bool gotValidInclines = false;

        foreach (var cell in areaCells)
        {
            if (!IsValidPastureCell(grazerType, cell))
            {
                continue;
            }

            if (cell.IsCropType && !cell.IsBeingDecayed)
            {
                gotValidCrops = true;
            }

            // On a farm start every valid cell counts as an incline, so a farm with no crops
            // nearby can move to any valid cell.
            if (startCellIsFarm
                ||
                (grazerType == GrazerType.Sheep && cell.Level > startCell.Level
                 || grazerType == GrazerType.Cattle && cell.Level < startCell.Level))
            {
                gotValidInclines = true;
            }

            if (cell.Level == startCell.Level)
            {
                gotMatchingSize = true;
            }
        }

        var validCells = new List<GridCell>();

        foreach (var cell in areaCells)
        {
            if (!IsValidPastureCell(grazerType, cell))
            {
                continue;
            }

            if (gotValidCrops)
            {
                if (cell.IsCropType)
                {
                    validCells.Add(cell);
                }
            }
            else
            {
                if (gotValidInclines)
                {
                    if (startCellIsFarm
                        ||
                        (grazerType == GrazerType.Sheep && cell.Level > startCell.Level
                         || grazerType == GrazerType.Cattle && cell.Level < startCell.Level))
                    {
                        validCells.Add(cell);
                    }
                }
                else
                {
                    if (gotMatchingSize && cell.Level == startCell.Level)
                    {
                        validCells.Add(cell);
                    }
                }
            }
        }

        return validCells;
    }

    #region Virtual/Abstract

    public abstract void DestroySelf();

    protected abstract void InitialiseStates(RealmState realmState, GridCell cell, TextReader reader);

    /// <summary>
    /// Runs the subclass's InitialiseStates with this unit's stored realm and cell. The common and
    /// grazer state Initialise methods treat a null reader as a fresh unit and use defaults.
    /// </summary>
    public virtual void Initialise(TextReader textReader)
    {
        InitialiseStates(RealmState, GridCell, textReader);
    }
 
    /// <summary>
    /// whether the current process can be sped up.
    /// </summary>
    public bool CanSpeedup
    {
        get { return Grazer != null && IsBeingProcessed; }
    }

    /// <summary>
    /// the cost to speedup the current process.
    /// </summary>
    public int SpeedupCost
    {
        // Asks the realm for the cell's exclusive action, passing CellActionType.None, and prices
        // that action's remaining time cast to int. Returns 0 when the unit is not a herder or is
        // not being processed.
        get
        {
            if (Grazer != null && IsBeingProcessed)
            {
                var action = RealmState.GetExclusiveCellAction(GridCell, CellActionType.None);
                return RealmState.GetSpeedupCost((int)action.TimeRemaining);
            }
            return 0;
        }
    }

    /// <summary>
    /// get whether the herd can start collecting output (meat, skins, wool)
    /// </summary>
    public bool CanBeProcessed(GrazerActionType collectionType)
    {
        // Dereferences Grazer, so it is for herders only, and the herd must be full size: a group
        // of 3 with a cap of 4 returns false. Butchering and shearing then suit sheep only, and
        // shearing is also barred while wool is being produced. Skinning and trading suit cattle
        // only.
        if (Grazer.GroupSize < Grazer.MaxGroupSize) return false;

        switch (collectionType)
        {
            case GrazerActionType.Butcher:
                return Grazer.GrazerType == GrazerType.Sheep;
            case GrazerActionType.Skin:
                return Grazer.GrazerType == GrazerType.Cattle;
            case GrazerActionType.Trade:
                return Grazer.GrazerType == GrazerType.Cattle;
            case GrazerActionType.Shear:
                return Grazer.GrazerType == GrazerType.Sheep && !HasBeenSheared;
            default:
                return false;
        }
    }

    /// <summary>
    /// The inverse of CellToGrazerAction for the five collection actions; None or any other value
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    protected static CellActionType GrazerToCellAction(GrazerActionType grazerAction)
    {
        switch (grazerAction)
        {
            case GrazerActionType.Skin:
                return CellActionType.Skinning;
            case GrazerActionType.Shear:
                return CellActionType.Shearing;
            case GrazerActionType.Trade:
                return CellActionType.Trading;
            case GrazerActionType.Butcher:
                return CellActionType.Butchering;
            case GrazerActionType.Clear:
                return CellActionType.ClearingGrazers;
            default:
                throw new ArgumentOutOfRangeException("GrazerActionType to CellActionType unknown: " + grazerAction);
        }
    }

    #endregion

    #region Private and Helpers

    /// <summary>
    /// Crop cells that are also grass are rejected first. Otherwise the cell must have no grazers
    /// and no water and must be unlocked. A crop cell then qualifies unless it is decaying or being
    /// cleared, and any other cell needs grass at or above MinGrassLevel, which is 1.
    /// </summary>
    private static bool IsValidPastureCell(GrazerType grazerType, GridCell targetCell)
    {
        if (targetCell.IsCropType && targetCell.IsGrass)
        {
            return false;
        }

        if (!targetCell.HasGrazers && !targetCell.HasWater && targetCell.IsUnlocked)
        {
            if (targetCell.IsCropType)
            {
                return !targetCell.IsBeingDecayed && !targetCell.IsBeingCleared;
            }

            bool cellHasEnoughGrass = targetCell.IsGrass && targetCell.GrassLevel >= MinGrassLevel(grazerType);
            if (cellHasEnoughGrass)
            {
                return true;
            }
        }

        return false;
    }

    #endregion
}
