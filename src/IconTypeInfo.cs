/// <summary>
/// Turns game enum values into the sprite names and text tags the display draws, and ranks cell
/// icons by priority. Resource and grid-cell lookups go in two steps: first to an IconType, then
/// through the IconType-to-sprite switch. So a new cell or resource kind needs a case in the
/// matching GetIconType and, unless it reuses an existing IconType, in GetIconSpriteName(IconType)
/// too. The class keeps no state, so every method's result depends only on its arguments.
/// </summary>
public static class IconTypeInfo
{
    /// <summary>
    /// Each listed IconType maps to a fixed sprite name. Several icon types share one sprite.
    /// Exclamation, RaidedOrInvaded and FailedCraftedItem all return the exclamation sprite.
    /// SheepFarm shares the farm sprite. CattleFarm and FishingBoat share the keep sprite.
    /// StoneDeposit shares the rocks sprite, and WaterSourcesBlocked shares the cross sprite.
    /// Because of this, a caller cannot recover the IconType from the returned name.
    /// </summary>
    public static string GetIconSpriteName(IconType iconType)
    {
        switch (iconType)
        {
            // Any IconType without a case below yields an empty string. IconType.None does not
            // take this path, because it has its own case at the end of the switch.
            default:
                return string.Empty;
            case IconType.NeighbourBonus:
                return "RE_icon_placement_bonus";
            case IconType.ConnectPath:
                return "pathArrow";
            case IconType.ConnectBridge:
                return "bridgeArrow";
            case IconType.Raider:
                return "RE_icon_raider";
            case IconType.Invader:
                return "RE_icon_invader";
            case IconType.RegionPlateGrasswell:
                return "RE_realm_unlock_acorn";
            case IconType.RegionPlateWedgeford:
                return "RE_realm_unlock_swan";
            case IconType.RegionPlateBrookshire:
                return "RE_realm_unlock_stag";
            case IconType.RegionPlateCastamire:
                return "RE_realm_unlock_keys";
            case IconType.RegionPlateAvamore:
                return "RE_realm_unlock_crow";
            case IconType.QuarryFull:
                return "RE_icon_landfill_full";
            case IconType.AddSkilled:
                return "RE_icon_add_skilled";
            case IconType.AddTree:
                return "RE_icon_add_tree";
            case IconType.AddWorker:
                return "RE_icon_add_worker";
            case IconType.Arrow:
                return "RE_icon_arrow";
            case IconType.Battle:
                return "RE_icon_battle";
            case IconType.Smithing:
                return "RE_icon_blacksmith";
            case IconType.Building:
                return "RE_icon_building";
            case IconType.BuildingRuin:
                return "RE_icon_building_ruin";
            case IconType.BuildingScaffolding:
                return "RE_icon_building_scaffolding";
            case IconType.Burning:
                return "RE_icon_burning";
            case IconType.Butchering:
                return "RE_icon_butchering";
            case IconType.Cattle:
                return "RE_icon_cattle";
            case IconType.CattleMax:
                return "RE_icon_cattle_max";
            case IconType.Clear:
                return "RE_icon_clear";
            case IconType.Cross:
                return "RE_icon_cross";
            case IconType.Demolish:
                return "RE_icon_demolish";
            case IconType.Exchange:
                return "RE_icon_exchange";
            case IconType.Exclamation:
                return "RE_icon_exclamation";
            // This shares its sprite name with Exclamation. Code that must treat raided or invaded
            // cells differently has to compare the IconType, not the string.
            case IconType.RaidedOrInvaded:
                return "RE_icon_exclamation";
            case IconType.Felling:
                return "RE_icon_felling";
            case IconType.RushedFelling:
                return "RE_icon_rushed_felling";
            case IconType.Fishing:
                return "RE_icon_fishing";
            case IconType.FishingHut:
                return "RE_icon_fishing_shack";
            case IconType.Flood:
                return "RE_icon_flood";
            case IconType.Grass:
                return "RE_icon_grass";
            case IconType.Harvesting:
                return "RE_icon_harvesting";
            case IconType.RushedHarvesting:
                return "RE_icon_rushed_harvesting";
            case IconType.Trading:
                return "RE_icon_trade";
            case IconType.Mining:
                return "RE_icon_mining";
            case IconType.Excavating:
                return "RE_icon_rushed_mining";
            case IconType.Mud:
                return "RE_icon_mud";
            case IconType.NoWorker:
                return "RE_icon_no_worker";
            case IconType.OakTree:
                return "RE_icon_oak_tree";
            case IconType.PineTree:
                return "RE_icon_pine_tree";
            case IconType.Pledge:
                return "RE_icon_pledge";
            case IconType.QuestionMark:
                return "RE_icon_question_mark";
            case IconType.Shearing:
                return "RE_icon_shearing";
            case IconType.Sheep:
                return "RE_icon_sheep";
            case IconType.SheepMax:
                return "RE_icon_sheep_max";
            case IconType.SheepSheard:
                return "RE_icon_sheep_sheard";
            case IconType.Skinning:
                return "RE_icon_skinning";
            case IconType.Soldier:
                return "RE_icon_soldier";
            case IconType.TerrainLower:
                return "RE_icon_terrain_lower";
            case IconType.TerrainRaise:
                return "RE_icon_terrain_raise";
            case IconType.Tick:
                return "RE_icon_tick";
            case IconType.TreeSprout:
                return "RE_icon_tree_sprout";
            case IconType.TreeStump:
                return "RE_icon_tree_stump";
            case IconType.UdderEmpty:
                return "RE_icon_udder_empty";
            case IconType.UdderFull:
                return "RE_icon_udder_full";
            case IconType.WallBuild:
                return "RE_icon_wall_build";
            case IconType.WallDestroy:
                return "RE_icon_wall_destroy";
            case IconType.Wetlands:
                return "RE_icon_wetlands";
            case IconType.Wheat:
                return "RE_icon_wheat";
            case IconType.WheatDecayed:
                return "RE_icon_wheat_decayed";
            case IconType.WheatSprout:
                return "RE_icon_wheat_sprout";
            case IconType.Worker:
                return "RE_icon_worker";
            case IconType.WorkerSkilled:
                return "RE_icon_worker_skilled";
            case IconType.WorkerSlashSkilled:
                return "RE_icon_worker_slash_skilled";
            case IconType.Irrigated:
                return "RE_icon_irrigated";
            case IconType.WetlandsSmall:
                return "RE_icon_wetlands_small";
            case IconType.Food:
                return "RE_resource_food";
            case IconType.Gold:
                return "RE_resource_gold";
            case IconType.Stone:
                return "RE_resource_stone";
            case IconType.Silver:
                return "RE_resource_silver";
            case IconType.Wood:
                return "RE_resource_wood";
            case IconType.ChurchPickup:
                return "RE_icon_church";
            case IconType.Tomb:
                return "RE_icon_tomb";
            case IconType.GoldDeposit:
                return "RE_icon_gold_deposit";
            case IconType.WaterSource:
                return "RE_icon_water_source";
            case IconType.Water:
                return "RE_icon_water";
            case IconType.Ice:
                return "RE_icon_ice";
            case IconType.Rocks:
                return "RE_icon_rocks";
            case IconType.Base:
                return "RE_icon_keep";
            case IconType.Farm:
                return "RE_icon_farm";
            case IconType.WoodCutter:
                return "RE_icon_woodcutter";
            case IconType.Digsite:
                return "RE_icon_landfill_site";
            case IconType.Quarry:
                return "RE_icon_quarry";
            case IconType.Tavern:
                return "RE_icon_tavern";
            case IconType.Church:
                return "RE_icon_church_building";
            case IconType.Market:
                return "RE_icon_market";
            case IconType.Slums:
                return "RE_icon_slums";
            case IconType.Houses:
                return "RE_icon_houses";
            case IconType.Mansions:
                return "RE_icon_mansions";
            // SheepFarm reuses the generic farm sprite rather than a sheep-specific one. Grid
            // cells of type SheepFarm never reach this case, though, because GetIconType maps them
            // to IconType.Sheep.
            case IconType.SheepFarm:
                return "RE_icon_farm";
            // CattleFarm and FishingBoat both resolve to the keep sprite. For example, GetIconType
            // maps a FishingBoat or VikingOutpost cell to IconType.FishingBoat, so either cell
            // ends up drawn with "RE_icon_keep".
            case IconType.CattleFarm:
                return "RE_icon_keep";
            case IconType.FishingBoat:
                return "RE_icon_keep";
            case IconType.Barracks:
                return "RE_icon_barracks";
            case IconType.VikingBarracks:
                return "RE_icon_viking_barracks";
            case IconType.ArcheryRange:
                return "RE_icon_archery_range";
            case IconType.Stables:
                return "RE_icon_stable";
            case IconType.KnightsQuarters:
                return "RE_icon_knights_manor";
            case IconType.Workshop:
                return "RE_icon_workshop";
            case IconType.Path:
                return "RE_icon_road";
            case IconType.Dam:
                return "RE_icon_dam";
            case IconType.DamBurst:
                return "RE_icon_dam_burst";
            case IconType.Bridge:
                return "RE_icon_bridge";
            case IconType.Harbour:
                return "RE_icon_harbour";
            case IconType.EnemyTowerBase:
                return "RE_icon_watchtower_incomplete";
            case IconType.EnemyTower:
                return "RE_icon_watchtower";
            case IconType.BanditCamp:
                return "RE_icon_bandit_camp";
            case IconType.Looting:
                return "RE_icon_looting";
            case IconType.UnderSiege:
                return "RE_icon_under_seige";
            case IconType.Sand:
                return "RE_icon_sand";
            case IconType.Sea:
                return "RE_icon_sea";
            case IconType.NaturalFood:
                return "RE_icon_resource_deer";
            case IconType.NaturalSilver:
                return "RE_icon_resource_merchant";
            case IconType.NaturalStone:
                return "RE_icon_resource_stones";
            case IconType.NaturalWood:
                return "RE_icon_resource_deadwood";
            case IconType.Tracking:
                return "RE_icon_hunt_track";
            // All ten numbered tracking values return the same sprite name. The number in the
            // IconType is therefore not carried by the returned string, and any digit shown with
            // it has to be taken from the IconType itself.
            case IconType.Tracking0:
            case IconType.Tracking1:
            case IconType.Tracking2:
            case IconType.Tracking3:
            case IconType.Tracking4:
            case IconType.Tracking5:
            case IconType.Tracking6:
            case IconType.Tracking7:
            case IconType.Tracking8:
            case IconType.Tracking9:
                return "RE_icon_hunt_track_count";
            case IconType.TrackingOutOfRange:
                return "RE_icon_hunt_track_out_of_range";
            case IconType.HuntingBears:
                return "RE_icon_hunt_bear";
            case IconType.HuntingBoars:
                return "RE_icon_hunt_boar";
            case IconType.HuntingWolves:
                return "RE_icon_hunt_wolf";
            case IconType.HuntingBearsLoc:
                return "RE_icon_hunt_bear_location";
            case IconType.HuntingBoarsLoc:
                return "RE_icon_hunt_boar_location";
            case IconType.HuntingWolvesLoc:
                return "RE_icon_hunt_wolf_location";
            case IconType.Upgrade:
                return "RE_icon_upgrade";
            case IconType.Inactive:
                return "RE_icon_inactive";
            case IconType.XP:
                return "RE_resource_xp";
            case IconType.NormalBattle:
                return "RE_icon_battle_normal";
            case IconType.ChallengingBattle:
                return "RE_icon_battle_challenging";
            case IconType.BrutalBattle:
                return "RE_icon_battle_brutal";
            case IconType.TrainWorker:
                return "RE_icon_train_worker";
            case IconType.RegionAvamore:
                return "RE_icon_region_Avamore";
            case IconType.RegionBrookshire:
                return "RE_icon_region_brookshire";
            case IconType.RegionGrasswell:
                return "RE_icon_region_grasswell";
            case IconType.RegionLeythorpe:
                return "RE_icon_region_leythorpe";
            case IconType.RegionWedgeford:
                return "RE_icon_region_wedgeford";
            case IconType.Masters:
                return "RE_icon_masters";
            case IconType.Honour:
                return "RE_icon_honour";
            case IconType.CraftingMaterial:
                return "RE_icon_crafting_materials";
            case IconType.CraftedItem:
                return "RE_icon_crafting_results";
            case IconType.FailedCraftedItem:
                return "RE_icon_exclamation";
            case IconType.CraftingReminder:
                return "RE_blacksmith_exclamation";
            case IconType.Treasure:
                return "RE_icon_treasure";
            case IconType.CoalDeposit:
                return "RE_icon_coal_deposit";
            case IconType.StoneDeposit:
                return "RE_icon_rocks";
            case IconType.SilverDeposit:
                return "RE_icon_silver_deposit";
            case IconType.Prospect:
                return "RE_icon_prospect";
            case IconType.SilverBracelet:
                return "BA_bracelet_consumables";
            case IconType.Details:
                return "RE_icon_details";
            case IconType.WaterSourcesBlocked:
                return "RE_icon_cross";
            // None returns the same acorn sprite as RegionPlateGrasswell, not an empty string.
            // Both GetIconType overloads fall back to None for values they do not list. So, for
            // example, GetIconSpriteName(ResourceType.Count) goes through GetIconType to None and
            // returns "RE_realm_unlock_acorn".
            case IconType.None:
                return "RE_realm_unlock_acorn";
        }
    }

    /// <summary>
    /// Returns an angle-bracketed tag for eight resource types and an empty string for every other
    /// value, including SkilledWorker and Soldier. Honour is the one whose tag differs from its
    /// enum name ("&lt;HonourSmall&gt;").
    /// </summary>
    public static string GetResourceEmoticon(ResourceType resourceType)
    {
        switch (resourceType)
        {
            default:
                return string.Empty;
            case ResourceType.Gold:
                return "<Gold>";
            case ResourceType.Silver:
                return "<Silver>";
            case ResourceType.Food:
                return "<Food>";
            case ResourceType.Stone:
                return "<Stone>";
            case ResourceType.Wood:
                return "<Wood>";
            case ResourceType.Worker:
                return "<Worker>";
            case ResourceType.Honour:
                return "<HonourSmall>";
            case ResourceType.CraftingMaterial:
                return "<Craft>";
        }
    }

    /// <summary>
    /// The reward type is read as its underlying integer. Any value above 5 gives the Honour
    /// sprite. Values of 5 or below, including negatives, are cast straight to ResourceType with
    /// the same number and resolved through the resource path. For example, a value of 7 gives
    /// "RE_icon_honour", while a value of 2 gives whatever sprite the ResourceType with numeric
    /// value 2 maps to. This only produces the intended sprite while the low QuestRewardType values
    /// line up numerically with ResourceType.
    /// </summary>
    public static string GetIconSpriteName(KingdomsRealm.QuestRewardType rewardType)
    {
        return (int)rewardType > 5
            ? GetIconSpriteName(IconType.Honour)
            : GetIconSpriteName((ResourceType)rewardType);
    }

    /// <summary>
    /// Delegates to GetIconType(cell, hasWater, isWetted) and passes the result through the
    /// IconType-to-sprite switch. The water flags affect the result only for Barren and Riverbed
    /// cells.
    /// </summary>
    public static string GetIconSpriteName(
        KingdomsRealm.GridCell cell,
        bool hasWater,
        bool isWetted,
        ResourceType depositType)
    {
        return GetIconSpriteName(GetIconType(cell, hasWater, isWetted));
    }

    /// <summary>
    /// Two-step lookup from resource to IconType to sprite name. A resource with no case in
    /// GetIconType becomes IconType.None, so this returns the acorn sprite rather than an empty
    /// string. That differs from GetResourceEmoticon, which returns an empty string for unlisted
    /// resources.
    /// </summary>
    public static string GetIconSpriteName(ResourceType resourceType)
    {
        return GetIconSpriteName(GetIconType(resourceType));
    }

    /// <summary>
    /// Maps resource kinds to their icon types, with Count and any unlisted value giving None.
    /// Church maps to ChurchPickup, which has its own church sprite, not the Church building icon.
    /// No resource maps to IconType.FailedCraftedItem here.
    /// </summary>
    public static IconType GetIconType(ResourceType resourceType)
    {
        switch (resourceType)
        {
            default:
                return IconType.None;
            case ResourceType.Count:
                return IconType.None;
            case ResourceType.Food:
                return IconType.Food;
            case ResourceType.Gold:
                return IconType.Gold;
            case ResourceType.Stone:
                return IconType.Stone;
            case ResourceType.Silver:
                return IconType.Silver;
            case ResourceType.Wood:
                return IconType.Wood;
            case ResourceType.Worker:
                return IconType.Worker;
            case ResourceType.SkilledWorker:
                return IconType.WorkerSkilled;
            case ResourceType.Soldier:
                return IconType.Soldier;
            case ResourceType.Church:
                return IconType.ChurchPickup;
            case ResourceType.Honour:
                return IconType.Honour;
            case ResourceType.CraftingMaterial:
                return IconType.CraftingMaterial;
            case ResourceType.CraftedItem:
                return IconType.CraftedItem;
            // A failed crafted item shows the same icon as a successful one. So the exclamation
            // sprite that IconType.FailedCraftedItem would give is never reached through this
            // method.
            case ResourceType.FailedCraftedItem:
                return IconType.CraftedItem;
            case ResourceType.SilverBracelets:
                return IconType.SilverBracelet;
        }
    }

    /// <summary>
    /// Picks an icon type from the cell's CellType. The two flags matter only for Barren and
    /// Riverbed cells, and the cell's own IsHiddenFish and IsFishingHut flags matter only for Fish
    /// cells. Unlisted cell types give None, which GetIconSpriteName turns into the acorn sprite.
    /// </summary>
    public static IconType GetIconType(
        KingdomsRealm.GridCell cell,
        bool hasWater,
        bool isWetted)
    {
        switch (cell.CellType)
        {
            default:
                return IconType.None;
            case GridCellType.Clearing:
                return IconType.Clear;
            case GridCellType.Tomb:
                return IconType.Tomb;
            case GridCellType.StoneDeposit:
                return IconType.StoneDeposit;
            case GridCellType.CoalDeposit:
                return IconType.CoalDeposit;
            case GridCellType.SilverDeposit:
                return IconType.SilverDeposit;
            case GridCellType.GoldDeposit:
                return IconType.GoldDeposit;
            case GridCellType.Barren:
                // For a Barren cell, hasWater is ignored. The cell shows Wetlands when wetted and
                // Grass otherwise.
                return isWetted ? IconType.Wetlands : IconType.Grass;
            case GridCellType.Riverbed:
                // Water is tested before wetness. A riverbed with both flags true shows Water.
                // With hasWater false and isWetted true it shows Wetlands, and with both false it
                // shows Grass.
                return hasWater ? IconType.Water : isWetted ? IconType.Wetlands : IconType.Grass;
            case GridCellType.Grass:
                return IconType.Grass;
            case GridCellType.PineForest:
                return IconType.PineTree;
            case GridCellType.DecidForest:
                return IconType.OakTree;
            case GridCellType.Crop:
                return IconType.Wheat;
            case GridCellType.Base:
                return IconType.Base;
            case GridCellType.Farm:
                return IconType.Farm;
            // A WoodCutter cell maps to the Wood resource icon, so it draws "RE_resource_wood",
            // not the woodcutter building sprite that IconType.WoodCutter would give.
            case GridCellType.WoodCutter:
                return IconType.Wood;
            case GridCellType.Digsite:
                return IconType.Digsite;
            case GridCellType.Quarry:
                return IconType.Quarry;
            // Both stump kinds share one icon type, so deciduous and pine stumps look the same.
            case GridCellType.DecidStumps:
                return IconType.TreeStump;
            case GridCellType.PineStumps:
                return IconType.TreeStump;
            case GridCellType.Ruins:
                return IconType.BuildingRuin;
            case GridCellType.Tavern:
                return IconType.Tavern;
            case GridCellType.Church:
                return IconType.Church;
            case GridCellType.Market:
                return IconType.Market;
            case GridCellType.Blacksmith:
                return IconType.Smithing;
            case GridCellType.Slums:
                return IconType.Slums;
            case GridCellType.Houses:
                return IconType.Houses;
            case GridCellType.Mansions:
                return IconType.Mansions;
            case GridCellType.SheepFarm:
                return IconType.Sheep;
            case GridCellType.CattleFarm:
                return IconType.Cattle;
            case GridCellType.FishingBoat:
                return IconType.FishingBoat;
            case GridCellType.Barracks:
                return IconType.Barracks;
            case GridCellType.VikingBarracks:
                return IconType.VikingBarracks;
            case GridCellType.ArcheryRange:
                return IconType.ArcheryRange;
            case GridCellType.Stables:
                return IconType.Stables;
            case GridCellType.KnightsQuarters:
                return IconType.KnightsQuarters;
            case GridCellType.Workshop:
                return IconType.Workshop;
            case GridCellType.Path:
                return IconType.Path;
            // A town wall cell shows the WallBuild icon. WallBuild ranks 2 in
            // GridCellIconPriority, the highest rank there.
            case GridCellType.TownWall:
                return IconType.WallBuild;
            case GridCellType.Dam:
                return IconType.Dam;
            case GridCellType.Bridge:
                return IconType.Bridge;
            case GridCellType.Harbour:
                return IconType.Harbour;
            case GridCellType.Fish:
                // The hidden test comes first, so a hidden fish cell shows Prospect even when
                // IsFishingHut is also set. A visible cell then shows FishingHut if it is a hut,
                // and Fishing otherwise.
                return cell.IsHiddenFish ? IconType.Prospect : cell.IsFishingHut ? IconType.FishingHut : IconType.Fishing;
            case GridCellType.EnemyTowerBase:
                return IconType.EnemyTowerBase;
            case GridCellType.EnemyTower:
                return IconType.EnemyTower;
            case GridCellType.BanditCamp:
                return IconType.BanditCamp;
            case GridCellType.Raising:
                return IconType.TerrainRaise;
            case GridCellType.Lowering:
                return IconType.TerrainLower;
            case GridCellType.Sand:
                return IconType.Sand;
            case GridCellType.Sea:
                return IconType.Sea;
            case GridCellType.NaturalFood:
                return IconType.NaturalFood;
            case GridCellType.NaturalSilver:
                return IconType.NaturalSilver;
            case GridCellType.NaturalStone:
                return IconType.NaturalStone;
            case GridCellType.NaturalWood:
                return IconType.NaturalWood;
            case GridCellType.HuntingBears:
                return IconType.HuntingBears;
            case GridCellType.HuntingBoars:
                return IconType.HuntingBoars;
            case GridCellType.HuntingWolves:
                return IconType.HuntingWolves;
            // Invader and raider camps both give RaidedOrInvaded. That resolves to the exclamation
            // sprite and ranks 1 in GridCellIconPriority.
            case GridCellType.InvaderCamp:
            case GridCellType.RaiderCamp:
                return IconType.RaidedOrInvaded;
            // A Viking outpost reuses the FishingBoat icon type, which in turn resolves to the
            // keep sprite.
            case GridCellType.VikingOutpost:
                return IconType.FishingBoat;
        }
    }

    /// <summary>
    /// Returns a fixed rank for an icon type. RaidedOrInvaded gets 1; the felling, harvesting,
    /// mining, excavating, wall and arrow kinds get 2; every other type, including None, gets 0.
    /// Only the listed cases get a non-zero rank, so a new kind that needs one must be added here.
    /// </summary>
    public static int GridCellIconPriority(IconType type)
    {
        switch (type)
        {
            case IconType.RaidedOrInvaded:
                return 1;
            case IconType.Felling:
            case IconType.RushedFelling:
            case IconType.Harvesting:
            case IconType.RushedHarvesting:
            case IconType.Mining:
            case IconType.Excavating:
            case IconType.WallBuild:
            case IconType.WallDestroy:
            case IconType.Arrow:
                return 2;
            default:
                return 0;
        }
    }
}
