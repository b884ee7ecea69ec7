/// <summary>
/// Classifies grid cell types for building placement and map logic. The checks cover residences,
/// vendors, towns, military buildings, natural resources, hunting animals and vegetation, and which
/// types may be built on water, sand or pickups. The town and military checks are layered:
/// IsNonBaseTown falls back to IsMilitaryTownBuilding, IsTown adds Base, IsMilitaryBuilding adds
/// VikingBarracks, and IsConstructable builds on both. All methods are pure predicates with no
/// shared state.
/// </summary>
public static class GridCellTypeInfo
{
    /// <summary>
    /// True only for TownWall.
    /// </summary>
    public static bool CanBuildOnPickups(this GridCellType cellType)
    {
        return cellType == GridCellType.TownWall;
    }

    public static bool IsTownResidence(this GridCellType cellType)
    {
        return (cellType == GridCellType.Slums || cellType == GridCellType.Houses || cellType == GridCellType.Mansions);
    }

    public static bool IsTownVendor(this GridCellType cellType)
    {
        return (cellType == GridCellType.Blacksmith || cellType == GridCellType.Market || cellType == GridCellType.Tavern);
    }

    /// <summary>
    /// Harbour and Bridge qualify only outside Winter, while Grass, Raising, Lowering and Dam
    /// qualify in every season. For example, a Bridge gives false in Winter and true in any other
    /// season.
    /// </summary>
    public static bool CanBuildInWater(this GridCellType cellType, SeasonType season)
    {
        return 
            (cellType.IsTree() && cellType == GridCellType.Clearing) ||
            (cellType == GridCellType.Harbour && season != SeasonType.Winter) ||
            (cellType == GridCellType.Bridge && season != SeasonType.Winter) ||
            (cellType == GridCellType.Grass || cellType == GridCellType.Raising || cellType == GridCellType.Lowering) ||
            cellType == GridCellType.Dam;
    }

    /// <summary>
    /// Season plays no part here, unlike in CanBuildInWater. Bridge and Dam appear in both lists.
    /// </summary>
    public static bool CanBuildOnSand(this GridCellType cellType)
    {
        return 
            cellType == GridCellType.Raising ||
            cellType == GridCellType.Lowering ||
            cellType == GridCellType.Slums ||
            cellType == GridCellType.VikingBarracks ||
            cellType == GridCellType.Bridge ||
            cellType == GridCellType.Dam ||
            cellType == GridCellType.Path;
    }

    /// <summary>
    /// Stumps and Sand count as clear along with Grass, Barren and Riverbed, but standing forest
    /// does not.
    /// </summary>
    public static bool IsClearType(this GridCellType cellType)
    {
        return (cellType == GridCellType.Grass || cellType == GridCellType.Barren || cellType == GridCellType.Riverbed ||
            cellType == GridCellType.DecidStumps || cellType == GridCellType.PineStumps || cellType == GridCellType.Sand);
    }

    public static bool IsNaturalResource(this GridCellType cellType)
    {
        return (cellType == GridCellType.NaturalFood || cellType == GridCellType.NaturalWood || cellType == GridCellType.NaturalStone ||
            cellType == GridCellType.NaturalSilver);
    }

    public static bool IsHuntingAnimal(this GridCellType cellType)
    {
        return (cellType == GridCellType.HuntingBears || cellType == GridCellType.HuntingBoars || cellType == GridCellType.HuntingWolves);
    }

    /// <summary>
    /// Base is the only type added on top of IsNonBaseTown, so Barracks and the other military town
    /// buildings count as towns too.
    /// </summary>
    public static bool IsTown(this GridCellType type)
    {
        return IsNonBaseTown(type) || type == GridCellType.Base;
    }

    public static bool IsNonBaseTown(this GridCellType type)
    {
        switch (type)
        {
            case GridCellType.Tavern:
            case GridCellType.Market:
            case GridCellType.Blacksmith:
            case GridCellType.Slums:
            case GridCellType.Houses:
            case GridCellType.Mansions:
            case GridCellType.Harbour:
                return true;
            default:
                // Military town buildings count as non-base town, so Church, for example, gives
                // true here. VikingBarracks does not, because it isn't in IsMilitaryTownBuilding.
                return IsMilitaryTownBuilding(type);
        }
    }

    /// <summary>
    /// VikingBarracks is the one type added here beyond the military town buildings, so it passes
    /// this check but fails IsTown.
    /// </summary>
    public static bool IsMilitaryBuilding(this GridCellType type)
    {
        return IsMilitaryTownBuilding(type) || type == GridCellType.VikingBarracks;
    }

    public static bool IsMilitaryTownBuilding(this GridCellType type)
    {
        return type == GridCellType.Barracks ||
            type == GridCellType.ArcheryRange ||
            type == GridCellType.Stables || 
            type == GridCellType.KnightsQuarters ||
            type == GridCellType.Workshop ||
            type == GridCellType.Church;
    }

    /// <summary>
    /// Town types, Base included, and all military buildings pass first. The switch then adds
    /// paths, dam and bridge, resource producers, and terrain raising and lowering. For example,
    /// VikingBarracks fails IsTown but passes IsMilitaryBuilding, so it is constructable.
    /// </summary>
    public static bool IsConstructable(this GridCellType type)
    {
        // Towns
        if (IsTown(type))
            return true;

        // Military
        if (IsMilitaryBuilding(type))
            return true;

        switch (type)
        {
            case GridCellType.Path:
            case GridCellType.Dam:
            case GridCellType.Bridge:
            case GridCellType.Farm:
            case GridCellType.WoodCutter:
            case GridCellType.Quarry:
            case GridCellType.SheepFarm:
            case GridCellType.CattleFarm:
            case GridCellType.Raising:
            case GridCellType.Lowering:
                return true;
        }

        return false;
    }

    /// <summary>
    /// Only the two standing forest types count. Stumps aren't trees here, though IsVegetation
    /// still counts them as vegetation.
    /// </summary>
    public static bool IsTree(this GridCellType type)
    {
        return type == GridCellType.PineForest || type == GridCellType.DecidForest;
    }

    public static bool IsVegetation(this GridCellType type)
    {
        if (IsTree(type))
            return true;

        switch(type)
        {
            case GridCellType.Grass:
            case GridCellType.Crop:
            case GridCellType.DecidStumps:
            case GridCellType.PineStumps:
                return true;
        }

        return false;
    }
}
