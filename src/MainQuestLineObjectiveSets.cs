/*
 * Declares the fixed table of main quest-line goals as one static array of objective sets, built
 * in a single pass when the class is first used. The thirteen "Kings_Path" sets, grouped by path
 * number, each pay a 20-gold reward. The "Realm_Level" sets, grouped by level from 2 to 59, pass
 * no rewards and supply only an icon. Each set holds exactly one objective, and every set uses the
 * unordered flow type.
 */
using KingdomsRealm;
using UnityEngine;

/// <summary>
/// Static holder whose only member is the objective-set table, so it has no instance state. Its
/// static initializer runs once, on first access. Every QuestObjectivesSet.Create and
/// QuestObjective.Create call in the table runs at that moment. If any of those calls throws, the
/// runtime wraps the error in a TypeInitializationException, and later accesses to the class fail
/// the same way.
/// </summary>
public static class MainQuestLineObjectiveSets
{
    /// <summary>
    /// Each entry repeats its id string in both the set and its single objective, so an edited id
    /// must change in both places. Realm levels 2 to 24 have three sets each, and levels 25 to 59
    /// have two. Realm entries pass the icon by name, which skips the rewards argument that Kings
    /// entries give. The objective arguments vary by objective type: some take a count, some a
    /// difficulty or building type plus a count, and some take no count at all. For example,
    /// Realm_Level45_Quest1 takes a count of 3 plus the Raiders and Invaders battle types. The
    /// readonly modifier fixes only the array reference, so its elements can still be replaced.
    /// </summary>
    public static readonly QuestObjectivesSet[] ObjectivesSets = new QuestObjectivesSet[]
    {
        QuestObjectivesSet.Create("Kings_Path1_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Kings_Path1_Quest1", QuestObjectiveType.HaveOpenedRegion, 1)
            },
            new[]
            {
                new QuestReward(QuestRewardType.Gold, 20)
            },
            IconType.EnemyTower),
        QuestObjectivesSet.Create("Kings_Path1_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Kings_Path1_Quest2", QuestObjectiveType.HaveReachedLevel, 5)
            },
            new[]
            {
                new QuestReward(QuestRewardType.Gold, 20)
            },
            IconType.Honour),

        QuestObjectivesSet.Create("Kings_Path2_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Kings_Path2_Quest1", QuestObjectiveType.HaveOpenedRegion, 2)
            },
            new[]
            {
                new QuestReward(QuestRewardType.Gold, 20)
            },
            IconType.EnemyTower),
        QuestObjectivesSet.Create("Kings_Path2_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Kings_Path2_Quest2", QuestObjectiveType.HaveReachedLevel, 20)
            },
            new[]
            {
                new QuestReward(QuestRewardType.Gold, 20)
            },
            IconType.Honour),
        QuestObjectivesSet.Create("Kings_Path2_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Kings_Path2_Quest3", QuestObjectiveType.HaveCompletedBattleQuests, 3)
            },
            new[]
            {
                new QuestReward(QuestRewardType.Gold, 20)
            },
            IconType.Battle),

        QuestObjectivesSet.Create("Kings_Path3_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Kings_Path3_Quest1", QuestObjectiveType.HaveOpenedRegion, 3)
            },
            new[]
            {
                new QuestReward(QuestRewardType.Gold, 20)
            },
            IconType.EnemyTower),
        QuestObjectivesSet.Create("Kings_Path3_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Kings_Path3_Quest2", QuestObjectiveType.HaveCompletedBattleQuests, 6)
            },
            new[]
            {
                new QuestReward(QuestRewardType.Gold, 20)
            },
            IconType.Battle),
        QuestObjectivesSet.Create("Kings_Path3_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Kings_Path3_Quest3", QuestObjectiveType.HaveReachedLevel, 40)
            },
            new[]
            {
                new QuestReward(QuestRewardType.Gold, 20)
            },
            IconType.Honour),

        QuestObjectivesSet.Create("Kings_Path4_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Kings_Path4_Quest1", QuestObjectiveType.HaveOpenedRegion, 5)
            },
            new[]
            {
                new QuestReward(QuestRewardType.Gold, 20)
            },
            IconType.EnemyTower),
        QuestObjectivesSet.Create("Kings_Path4_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Kings_Path4_Quest2", QuestObjectiveType.HaveCompletedBattleQuests, 7)
            },
            new[]
            {
                new QuestReward(QuestRewardType.Gold, 20)
            },
            IconType.Battle),
        QuestObjectivesSet.Create("Kings_Path4_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Kings_Path4_Quest3", QuestObjectiveType.HaveReachedLevel, 60)
            },
            new[]
            {
                new QuestReward(QuestRewardType.Gold, 20)
            },
            IconType.Honour),

        QuestObjectivesSet.Create("Kings_Path5_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Kings_Path5_Quest1", QuestObjectiveType.HaveCompletedAllMasterDemands)
            },
            new[]
            {
                new QuestReward(QuestRewardType.Gold, 20)
            },
            IconType.Masters),
        QuestObjectivesSet.Create("Kings_Path5_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Kings_Path5_Quest2", QuestObjectiveType.HaveReachedPVPRank, 1)
            },
            new[]
            {
                new QuestReward(QuestRewardType.Gold, 20)
            },
            IconType.Battle),

        QuestObjectivesSet.Create("Realm_Level2_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level2_Quest1", QuestObjectiveType.WinMissionsOfDifficultyType, DifficultyType.Normal, 1)
            },
            icon: IconType.NormalBattle),
        QuestObjectivesSet.Create("Realm_Level2_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level2_Quest2", QuestObjectiveType.HarvestCrops, 1)
            },
            icon: IconType.Harvesting),
        QuestObjectivesSet.Create("Realm_Level2_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level2_Quest3", QuestObjectiveType.HaveActiveBuildings, GridCellType.Blacksmith, 3)
            },
            icon: IconType.Smithing),

        QuestObjectivesSet.Create("Realm_Level3_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level3_Quest1", QuestObjectiveType.RecruitUnitFrom, GridCellType.ArcheryRange)
            },
            icon: IconType.ArcheryRange),
        QuestObjectivesSet.Create("Realm_Level3_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level3_Quest2", QuestObjectiveType.FellTrees, 1)
            },
            icon: IconType.Felling),
        QuestObjectivesSet.Create("Realm_Level3_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level3_Quest3", QuestObjectiveType.HaveBuildings, GridCellType.Church, 3)
            },
            icon: IconType.Church),

        QuestObjectivesSet.Create("Realm_Level4_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level4_Quest1", QuestObjectiveType.HaveBuildings, GridCellType.Slums, 3)
            },
            icon: IconType.Slums),
        QuestObjectivesSet.Create("Realm_Level4_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level4_Quest2", QuestObjectiveType.CollectResources, 10, ResourceType.Stone, GridCellType.StoneDeposit)
            },
            icon: IconType.Mining),
        QuestObjectivesSet.Create("Realm_Level4_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level4_Quest3", QuestObjectiveType.RecruitWorkers, 1)
            },
            icon: IconType.WorkerSlashSkilled),

        QuestObjectivesSet.Create("Realm_Level5_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level5_Quest1", QuestObjectiveType.RecruitUnitFrom, GridCellType.Stables)
            },
            icon: IconType.Stables),
        QuestObjectivesSet.Create("Realm_Level5_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level5_Quest2", QuestObjectiveType.BuyBattleConsumable, 1)
            },
            icon: IconType.Battle),
        QuestObjectivesSet.Create("Realm_Level5_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level5_Quest3", QuestObjectiveType.WinMissionsOfDifficultyType, DifficultyType.Normal, 3)
            },
            icon: IconType.NormalBattle),

        QuestObjectivesSet.Create("Realm_Level6_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level6_Quest1", QuestObjectiveType.HaveOpenedRegion, 1)
            },
            icon: IconType.RegionGrasswell),
        QuestObjectivesSet.Create("Realm_Level6_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level6_Quest2", QuestObjectiveType.HaveUnitsInArmy, 6)
            },
            icon: IconType.Soldier),
        QuestObjectivesSet.Create("Realm_Level6_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level6_Quest3", QuestObjectiveType.ChooseUnitSkill)
            },
            icon: IconType.Soldier),

        QuestObjectivesSet.Create("Realm_Level7_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level7_Quest1", QuestObjectiveType.HaveBuildings, GridCellType.Base, 2)
            },
            icon: IconType.Base),
        QuestObjectivesSet.Create("Realm_Level7_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level7_Quest2", QuestObjectiveType.HaveConnectedTowns, 2)
            },
            icon: IconType.Path),
        QuestObjectivesSet.Create("Realm_Level7_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level7_Quest3", QuestObjectiveType.MakePerfectCharges, 1)
            },
            icon: IconType.Battle),

        QuestObjectivesSet.Create("Realm_Level8_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level8_Quest1", QuestObjectiveType.WinBattleQuest)
            },
            icon: IconType.Battle),
        QuestObjectivesSet.Create("Realm_Level8_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level8_Quest2", QuestObjectiveType.HaveBuildingsFullOfCraftsmen, 3)
            },
            icon: IconType.WorkerSlashSkilled),
        QuestObjectivesSet.Create("Realm_Level8_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level8_Quest3", QuestObjectiveType.CollectResources, 200, ResourceType.Food, GridCellType.NaturalFood)
            },
            icon: IconType.NaturalFood),

        QuestObjectivesSet.Create("Realm_Level9_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level9_Quest1", QuestObjectiveType.HaveBuildings, GridCellType.Mansions, 3)
            },
            icon: IconType.Mansions),
        QuestObjectivesSet.Create("Realm_Level9_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level9_Quest2", QuestObjectiveType.WinMissionsOfDifficultyType, DifficultyType.Challenging, 1)
            },
            icon: IconType.ChallengingBattle),
        QuestObjectivesSet.Create("Realm_Level9_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level9_Quest3", QuestObjectiveType.SlayUnits, 25)
            },
            icon: IconType.Battle),

        QuestObjectivesSet.Create("Realm_Level10_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level10_Quest1", QuestObjectiveType.HaveActiveBuildings, GridCellType.Tavern, 2)
            },
            icon: IconType.Tavern),
        QuestObjectivesSet.Create("Realm_Level10_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level10_Quest2", QuestObjectiveType.FindDeposits, GridCellType.StoneDeposit, 1)
            },
            icon: IconType.StoneDeposit),
        QuestObjectivesSet.Create("Realm_Level10_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level10_Quest3", QuestObjectiveType.HaveWalls, 15)
            },
            icon: IconType.WallBuild),

        QuestObjectivesSet.Create("Realm_Level11_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level11_Quest1", QuestObjectiveType.FillDam)
            },
            icon: IconType.Dam),
        QuestObjectivesSet.Create("Realm_Level11_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level11_Quest2", QuestObjectiveType.TrainWorkers)
            },
            icon: IconType.TrainWorker),
        QuestObjectivesSet.Create("Realm_Level11_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level11_Quest3", QuestObjectiveType.CollectResources, 200, ResourceType.Wood, GridCellType.NaturalWood)
            },
            icon: IconType.NaturalWood),

        QuestObjectivesSet.Create("Realm_Level12_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level12_Quest1", QuestObjectiveType.RecruitUnitFrom, GridCellType.Workshop)
            },
            icon: IconType.Workshop),
        QuestObjectivesSet.Create("Realm_Level12_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level12_Quest2", QuestObjectiveType.KillUnitsWithArtillery, 25)
            },
            icon: IconType.Workshop),
        QuestObjectivesSet.Create("Realm_Level12_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level12_Quest3", QuestObjectiveType.WinConsecutiveBattlesOfDifficultyType, DifficultyType.Normal, 5, BattleType.Mission)
            },
            icon: IconType.NormalBattle),

        QuestObjectivesSet.Create("Realm_Level13_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level13_Quest1", QuestObjectiveType.DiscoverTomb)
            },
            icon: IconType.Tomb),
        QuestObjectivesSet.Create("Realm_Level13_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level13_Quest2", QuestObjectiveType.FindDeposits, GridCellType.CoalDeposit, 1)
            },
            icon: IconType.CoalDeposit),
        QuestObjectivesSet.Create("Realm_Level13_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level13_Quest3", QuestObjectiveType.TrackHuntingPrey)
            },
            icon: IconType.Tracking),

        QuestObjectivesSet.Create("Realm_Level14_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level14_Quest1", QuestObjectiveType.RecruitUnitFrom, GridCellType.KnightsQuarters)
            },
            icon: IconType.KnightsQuarters),
        QuestObjectivesSet.Create("Realm_Level14_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level14_Quest2", QuestObjectiveType.HarvestCrops, 15)
            },
            icon: IconType.Harvesting),
        QuestObjectivesSet.Create("Realm_Level14_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level14_Quest3", QuestObjectiveType.ObtainBattleRewards, ResourceType.Silver, 250)
            },
            icon: IconType.Battle),

        QuestObjectivesSet.Create("Realm_Level15_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level15_Quest1", QuestObjectiveType.PlayDuel)
            },
            icon: IconType.Battle),
        QuestObjectivesSet.Create("Realm_Level15_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level15_Quest2", QuestObjectiveType.FindDeposits, GridCellType.SilverDeposit, 1)
            },
            icon: IconType.SilverDeposit),
        QuestObjectivesSet.Create("Realm_Level15_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level15_Quest3", QuestObjectiveType.CollectResources, 200, ResourceType.Stone, GridCellType.NaturalStone)
            },
            icon: IconType.NaturalStone),

        QuestObjectivesSet.Create("Realm_Level16_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level16_Quest1", QuestObjectiveType.Construct, GridCellType.Harbour)
            },
            icon: IconType.Harbour),
        QuestObjectivesSet.Create("Realm_Level16_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level16_Quest2", QuestObjectiveType.CollectResources, 100, ResourceType.Food, GridCellType.Fish)
            },
            icon: IconType.Fishing),
        QuestObjectivesSet.Create("Realm_Level16_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level16_Quest3", QuestObjectiveType.WinMissionsOfDifficultyType, DifficultyType.Challenging, 3)
            },
            icon: IconType.ChallengingBattle),

        QuestObjectivesSet.Create("Realm_Level17_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level17_Quest1", QuestObjectiveType.HaveOpenedRegion, 2)
            },
            icon: IconType.RegionWedgeford),
        QuestObjectivesSet.Create("Realm_Level17_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level17_Quest2", QuestObjectiveType.FellTrees, 15)
            },
            icon: IconType.Felling),
        QuestObjectivesSet.Create("Realm_Level17_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level17_Quest3", QuestObjectiveType.WinNumberOfBattles, 1, BattleType.Invaders)
            },
            icon: IconType.Invader),

        QuestObjectivesSet.Create("Realm_Level18_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level18_Quest1", QuestObjectiveType.PerformExchange, 1)
            },
            icon: IconType.Exchange),
        QuestObjectivesSet.Create("Realm_Level18_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level18_Quest2", QuestObjectiveType.WinBattlesWithoutOrders, 1)
            },
            icon: IconType.Battle),
        QuestObjectivesSet.Create("Realm_Level18_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level18_Quest3", QuestObjectiveType.FindDeposits, GridCellType.GoldDeposit, 1)
            },
            icon: IconType.GoldDeposit),

        QuestObjectivesSet.Create("Realm_Level19_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level19_Quest1", QuestObjectiveType.Construct, GridCellType.CattleFarm)
            },
            icon: IconType.Cattle),
        QuestObjectivesSet.Create("Realm_Level19_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level19_Quest2", QuestObjectiveType.HaveFullHerds, MobileType.Cattle, 3)
            },
            icon: IconType.CattleMax),
        QuestObjectivesSet.Create("Realm_Level19_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level19_Quest3", QuestObjectiveType.SkinCattle, 3)
            },
            icon: IconType.Skinning),

        QuestObjectivesSet.Create("Realm_Level20_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level20_Quest1", QuestObjectiveType.Construct, GridCellType.SheepFarm)
            },
            icon: IconType.Sheep),
        QuestObjectivesSet.Create("Realm_Level20_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level20_Quest2", QuestObjectiveType.HaveFullHerds, MobileType.Sheep, 3)
            },
            icon: IconType.SheepMax),
        QuestObjectivesSet.Create("Realm_Level20_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level20_Quest3", QuestObjectiveType.ShearSheep, 3)
            },
            icon: IconType.Shearing),

        QuestObjectivesSet.Create("Realm_Level21_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level21_Quest1", QuestObjectiveType.CraftItems, 1)
            },
            icon: IconType.CraftedItem),
        QuestObjectivesSet.Create("Realm_Level21_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level21_Quest2", QuestObjectiveType.HaveWalls, 30)
            },
            icon: IconType.WallBuild),
        QuestObjectivesSet.Create("Realm_Level21_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level21_Quest3", QuestObjectiveType.CollectResources, 200, ResourceType.Silver, GridCellType.NaturalSilver)
            },
            icon: IconType.NaturalSilver),

        QuestObjectivesSet.Create("Realm_Level22_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level22_Quest1", QuestObjectiveType.FillArmy)
            },
            icon: IconType.Soldier),
        QuestObjectivesSet.Create("Realm_Level22_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level22_Quest2", QuestObjectiveType.HaveActiveBuildings, GridCellType.Market, 3)
            },
            icon: IconType.Market),
        QuestObjectivesSet.Create("Realm_Level22_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level22_Quest3", QuestObjectiveType.SlayUnits, 75)
            },
            icon: IconType.Battle),

        QuestObjectivesSet.Create("Realm_Level23_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level23_Quest1", QuestObjectiveType.WinNumberOfBattles, 3, BattleType.PVP)
            },
            icon: IconType.Battle),
        QuestObjectivesSet.Create("Realm_Level23_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level23_Quest2", QuestObjectiveType.PerformProspects, 5)
            },
            icon: IconType.Prospect),
        QuestObjectivesSet.Create("Realm_Level23_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level23_Quest3", QuestObjectiveType.WinConsecutiveBattlesOfDifficultyType, DifficultyType.Challenging, 3)
            },
            icon: IconType.ChallengingBattle),

        QuestObjectivesSet.Create("Realm_Level24_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level24_Quest1", QuestObjectiveType.HaveBridgeOfLength, 3)
            },
            icon: IconType.Bridge),
        QuestObjectivesSet.Create("Realm_Level24_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level24_Quest2", QuestObjectiveType.WinNumberOfBattles, 1, BattleType.Raiders)
            },
            icon: IconType.Raider),
        QuestObjectivesSet.Create("Realm_Level24_Quest3",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level24_Quest3", QuestObjectiveType.RecruitWorkers, 25)
            },
            icon: IconType.WorkerSlashSkilled),

        QuestObjectivesSet.Create("Realm_Level25_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level25_Quest1", QuestObjectiveType.CompleteMasterDemands, 1)
            },
            icon: IconType.Masters),
        QuestObjectivesSet.Create("Realm_Level25_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level25_Quest2", QuestObjectiveType.WinMissionsOfDifficultyType, DifficultyType.Brutal, 1)
            },
            icon: IconType.BrutalBattle),

        QuestObjectivesSet.Create("Realm_Level26_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level26_Quest1", QuestObjectiveType.WinBattlesWithoutRanged, 1)
            },
            icon: IconType.Battle),
        QuestObjectivesSet.Create("Realm_Level26_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level26_Quest2", QuestObjectiveType.HaveBuildingsWithNeighboursBonus, 25)
            },
            icon: IconType.Houses),

        QuestObjectivesSet.Create("Realm_Level27_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level27_Quest1", QuestObjectiveType.FindDeposits, GridCellType.GoldDeposit, 3)
            },
            icon: IconType.GoldDeposit),
        QuestObjectivesSet.Create("Realm_Level27_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level27_Quest2", QuestObjectiveType.TrackHuntingPrey, 5)
            },
            icon: IconType.Tracking),

        QuestObjectivesSet.Create("Realm_Level28_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level28_Quest1", QuestObjectiveType.HarvestCrops, 25)
            },
            icon: IconType.Harvesting),
        QuestObjectivesSet.Create("Realm_Level28_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level28_Quest2", QuestObjectiveType.ButcherSheep, 6)
            },
            icon: IconType.Butchering),

        QuestObjectivesSet.Create("Realm_Level29_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level29_Quest1", QuestObjectiveType.HaveOpenedRegion, 3)
            },
            icon: IconType.RegionBrookshire),
        QuestObjectivesSet.Create("Realm_Level29_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level29_Quest2", QuestObjectiveType.HaveBuildingsOfRank, GridCellType.Base, 1)
            },
            icon: IconType.Upgrade),

        QuestObjectivesSet.Create("Realm_Level30_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level30_Quest1", QuestObjectiveType.SlayUnits, 125)
            },
            icon: IconType.Battle),
        QuestObjectivesSet.Create("Realm_Level30_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level30_Quest2", QuestObjectiveType.FellTrees, 25)
            },
            icon: IconType.Felling),

        QuestObjectivesSet.Create("Realm_Level31_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level31_Quest1", QuestObjectiveType.WinNumberOfBattles, 5, BattleType.PVP)
            },
            icon: IconType.Battle),
        QuestObjectivesSet.Create("Realm_Level31_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level31_Quest2", QuestObjectiveType.HaveBuildingsOfRank, GridCellType.WoodCutter, 1)
            },
            icon: IconType.Upgrade),

        QuestObjectivesSet.Create("Realm_Level32_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level32_Quest1", QuestObjectiveType.HaveWalls, 60)
            },
            icon: IconType.WallBuild),
        QuestObjectivesSet.Create("Realm_Level32_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level32_Quest2", QuestObjectiveType.TradeCattle, 6)
            },
            icon: IconType.Trading),

        QuestObjectivesSet.Create("Realm_Level33_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level33_Quest1", QuestObjectiveType.HaveIrrigatedCells, GridCellType.Crop, 30)
            },
            icon: IconType.Wheat),
        QuestObjectivesSet.Create("Realm_Level33_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level33_Quest2", QuestObjectiveType.UpgradeUnitRank, 2)
            },
            icon: IconType.Upgrade),

        QuestObjectivesSet.Create("Realm_Level34_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level34_Quest1", QuestObjectiveType.WinBattlesWithoutKnights, 1)
            },
            icon: IconType.Battle),
        QuestObjectivesSet.Create("Realm_Level34_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level34_Quest2", QuestObjectiveType.CollectResources, 500, ResourceType.Food, GridCellType.NaturalFood)
            },
            icon: IconType.NaturalFood),

        QuestObjectivesSet.Create("Realm_Level35_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level35_Quest1", QuestObjectiveType.ObtainBattleRewards, ResourceType.Silver, 500)
            },
            icon: IconType.Battle),
        QuestObjectivesSet.Create("Realm_Level35_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level35_Quest2", QuestObjectiveType.HaveTownBuildingsOfRank, 1, 10)
            },
            icon: IconType.Building),

        QuestObjectivesSet.Create("Realm_Level36_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level36_Quest1", QuestObjectiveType.WinBattlesWithArtillery, 3)
            },
            icon: IconType.Battle),
        QuestObjectivesSet.Create("Realm_Level36_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level36_Quest2", QuestObjectiveType.CollectResources, 500, ResourceType.Wood, GridCellType.NaturalWood)
            },
            icon: IconType.NaturalWood),

        QuestObjectivesSet.Create("Realm_Level37_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level37_Quest1", QuestObjectiveType.CollectResources, 500, ResourceType.Food, GridCellType.Fish)
            },
            icon: IconType.Fishing),
        QuestObjectivesSet.Create("Realm_Level37_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level37_Quest2", QuestObjectiveType.CollectResources, 10, ResourceType.CraftingMaterial)
            },
            icon: IconType.CraftingMaterial),

        QuestObjectivesSet.Create("Realm_Level38_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level38_Quest1", QuestObjectiveType.PerformProspects, 15)
            },
            icon: IconType.Prospect),
        QuestObjectivesSet.Create("Realm_Level38_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level38_Quest2", QuestObjectiveType.HaveBuildingsOfRank, GridCellType.Quarry, 1)
            },
            icon: IconType.Upgrade),

        QuestObjectivesSet.Create("Realm_Level39_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level39_Quest1", QuestObjectiveType.HarvestCrops, 50)
            },
            icon: IconType.Harvesting),
        QuestObjectivesSet.Create("Realm_Level39_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level39_Quest2", QuestObjectiveType.WinConsecutiveBattlesOfDifficultyType, DifficultyType.Challenging, 5)
            },
            icon: IconType.ChallengingBattle),

        QuestObjectivesSet.Create("Realm_Level40_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level40_Quest1", QuestObjectiveType.HaveOpenedRegion, 4)
            },
            icon: IconType.RegionLeythorpe),
        QuestObjectivesSet.Create("Realm_Level40_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level40_Quest2", QuestObjectiveType.HaveUnitWithSkillRank, 2)
            },
            icon: IconType.Upgrade),

        QuestObjectivesSet.Create("Realm_Level41_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level41_Quest1", QuestObjectiveType.ShearSheep, 15)
            },
            icon: IconType.Shearing),
        QuestObjectivesSet.Create("Realm_Level41_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level41_Quest2", QuestObjectiveType.CollectResources, 500, ResourceType.Stone, GridCellType.NaturalStone)
            },
            icon: IconType.NaturalStone),

        QuestObjectivesSet.Create("Realm_Level42_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level42_Quest1", QuestObjectiveType.TrackHuntingPreyLimitedAttempts, 5)
            },
            icon: IconType.Tracking),
        QuestObjectivesSet.Create("Realm_Level42_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level42_Quest2", QuestObjectiveType.HaveBuildingsOfRank, GridCellType.Farm, 1)
            },
            icon: IconType.Upgrade),

        QuestObjectivesSet.Create("Realm_Level43_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level43_Quest1", QuestObjectiveType.FellTrees, 50)
            },
            icon: IconType.Felling),
        QuestObjectivesSet.Create("Realm_Level43_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level43_Quest2", QuestObjectiveType.PayRaiderInvaderTributes, 1)
            },
            icon: IconType.Silver),

        QuestObjectivesSet.Create("Realm_Level44_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level44_Quest1", QuestObjectiveType.CollectResources, 500, ResourceType.Silver, GridCellType.NaturalSilver)
            },
            icon: IconType.NaturalSilver),
        QuestObjectivesSet.Create("Realm_Level44_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level44_Quest2", QuestObjectiveType.HaveWalls, 150)
            },
            icon: IconType.WallBuild),

        QuestObjectivesSet.Create("Realm_Level45_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level45_Quest1", QuestObjectiveType.WinNumberOfBattles, 3, BattleType.Raiders, BattleType.Invaders)
            },
            icon: IconType.Battle),
        QuestObjectivesSet.Create("Realm_Level45_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level45_Quest2", QuestObjectiveType.HaveIrrigatedCells, GridCellType.Tree, 50)
            },
            icon: IconType.TreeSprout),

        QuestObjectivesSet.Create("Realm_Level46_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level46_Quest1", QuestObjectiveType.WinNumberOfBattles, 10, BattleType.PVP)
            },
            icon: IconType.Battle),
        QuestObjectivesSet.Create("Realm_Level46_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level46_Quest2", QuestObjectiveType.TradeCattle, 9)
            },
            icon: IconType.Trading),

        QuestObjectivesSet.Create("Realm_Level47_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level47_Quest1", QuestObjectiveType.WinBattlesWithoutCavalry, 1)
            },
            icon: IconType.Battle),
        QuestObjectivesSet.Create("Realm_Level47_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level47_Quest2", QuestObjectiveType.CompleteMasterDemands, 5)
            },
            icon: IconType.Masters),

        QuestObjectivesSet.Create("Realm_Level48_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level48_Quest1", QuestObjectiveType.SlayUnits, 200)
            },
            icon: IconType.Battle),
        QuestObjectivesSet.Create("Realm_Level48_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level48_Quest2", QuestObjectiveType.WinMissionsOfDifficultyType, DifficultyType.Brutal, 6)
            },
            icon: IconType.BrutalBattle),

        QuestObjectivesSet.Create("Realm_Level49_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level49_Quest1", QuestObjectiveType.CollectResources, 25, ResourceType.CraftingMaterial)
            },
            icon: IconType.CraftingMaterial),
        QuestObjectivesSet.Create("Realm_Level49_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level49_Quest2", QuestObjectiveType.HaveBuildingsOfRank, GridCellType.Base, 2)
            },
            icon: IconType.Upgrade),

        QuestObjectivesSet.Create("Realm_Level50_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level50_Quest1", QuestObjectiveType.CollectResources, 750, ResourceType.Stone, GridCellType.StoneDeposit)
            },
            icon: IconType.Stone),
        QuestObjectivesSet.Create("Realm_Level50_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level50_Quest2", QuestObjectiveType.HaveBuildingsOfRank, GridCellType.WoodCutter, 2)
            },
            icon: IconType.Upgrade),

        QuestObjectivesSet.Create("Realm_Level51_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level51_Quest1", QuestObjectiveType.HarvestCrops, 100)
            },
            icon: IconType.Harvesting),
        QuestObjectivesSet.Create("Realm_Level51_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level51_Quest2", QuestObjectiveType.UpgradeUnitRank, 3)
            },
            icon: IconType.Upgrade),

        QuestObjectivesSet.Create("Realm_Level52_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level52_Quest1", QuestObjectiveType.TrainWorkers, 15)
            },
            icon: IconType.TrainWorker),
        QuestObjectivesSet.Create("Realm_Level52_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level52_Quest2", QuestObjectiveType.PerformExchange, 2000)
            },
            icon: IconType.Exchange),

        QuestObjectivesSet.Create("Realm_Level53_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level53_Quest1", QuestObjectiveType.HaveOpenedRegion, 5)
            },
            icon: IconType.RegionAvamore),
        QuestObjectivesSet.Create("Realm_Level53_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level53_Quest2", QuestObjectiveType.TrackHuntingPrey, 10)
            },
            icon: IconType.Tracking),

        QuestObjectivesSet.Create("Realm_Level54_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level54_Quest1", QuestObjectiveType.HaveBuildingsOfRank, GridCellType.Quarry, 2)
            },
            icon: IconType.Upgrade),
        QuestObjectivesSet.Create("Realm_Level54_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level54_Quest2", QuestObjectiveType.TradeCattle, 15)
            },
            icon: IconType.Trading),

        QuestObjectivesSet.Create("Realm_Level55_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level55_Quest1", QuestObjectiveType.FellTrees, 100)
            },
            icon: IconType.Felling),
        QuestObjectivesSet.Create("Realm_Level55_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level55_Quest2", QuestObjectiveType.WinNumberOfBattles, 20, BattleType.PVP)
            },
            icon: IconType.Battle),

        QuestObjectivesSet.Create("Realm_Level56_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level56_Quest1", QuestObjectiveType.HaveIrrigatedCells, GridCellType.Crop, 75)
            },
            icon: IconType.Wheat),
        QuestObjectivesSet.Create("Realm_Level56_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level56_Quest2", QuestObjectiveType.WinConsecutiveBattlesOfDifficultyType, DifficultyType.Challenging, 10)
            },
            icon: IconType.ChallengingBattle),

        QuestObjectivesSet.Create("Realm_Level57_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level57_Quest1", QuestObjectiveType.HaveBuildingsOfRank, GridCellType.Farm, 2)
            },
            icon: IconType.Upgrade),
        QuestObjectivesSet.Create("Realm_Level57_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level57_Quest2", QuestObjectiveType.HaveUnitWithSkillRank, 3)
            },
            icon: IconType.Upgrade),

        QuestObjectivesSet.Create("Realm_Level58_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level58_Quest1", QuestObjectiveType.SlayUnits, 500)
            },
            icon: IconType.Battle),
        QuestObjectivesSet.Create("Realm_Level58_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level58_Quest2", QuestObjectiveType.WinNumberOfBattles, 10, BattleType.Raiders, BattleType.Invaders)
            },
            icon: IconType.Battle),

        QuestObjectivesSet.Create("Realm_Level59_Quest1",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level59_Quest1", QuestObjectiveType.HaveTownBuildingsOfRank, 2, 25)
            },
            icon: IconType.Building),
        QuestObjectivesSet.Create("Realm_Level59_Quest2",
            QuestObjectivesSetFlowType.Unordered,
            new[]
            {
                QuestObjective.Create("Realm_Level59_Quest2", QuestObjectiveType.WinNumberOfBattles, 75)
            },
            icon: IconType.Battle)
    };
}
