using System;
using System.Collections.Generic;
using System.IO;
using KingdomsClient;
using KingdomsRealm;
using Xunit;

namespace Kingdoms.Tests
{
    public class RealmTests
    {
        // ---- A small realm: 8 by 8 cells in one open region, built through the game's readers ----

        private sealed class TestRegionGrid : RegionGrid
        {
            public TestRegionGrid(int width, int height) : base(width, height, 1, 1)
            {
                Regions.Add(new Region(0, 0, true));
                InitialiseDefaultValues();
            }
        }

        private sealed class TestHexGrid : HexGrid
        {
            public TestHexGrid(int width, int height) : base(width, height, new TestRegionGrid(width, height)) { }

            protected override GridCell CreateGridCell(int x, int y, HexGrid grid)
            {
                return new TestCell(x, y, grid, RegionGrid.GetRegionFromCellCoordinates(x, y));
            }
        }

        private sealed class TestCell : GridCell
        {
            public TestCell(int x, int y, HexGrid grid, Region region) : base(x, y, grid, region) { }

            /// <summary>Type, level and water; the structure's states are read by the game's readers.</summary>
            public void Set(GridCellType type, int level, int water = 0, string states = null)
            {
                CellType = type;
                Level = level;
                m_waterCount = water;
                Structure = states == null ? null : new TestStructure(HexGrid.RealmState, this, states);
            }
        }

        /// <summary>Reads "StateName words... StateName words... End" through each state's Initialise.</summary>
        private sealed class TestStructure : SharedStructure
        {
            public TestStructure(RealmState realm, GridCell cell, string states) : base(realm, cell)
            {
                DeserializeStates(new StringReader(states));
            }

            public override int UpgradeSeconds(int tier) { return 60; }

            public override void InitialiseStates(RealmState realmState, GridCell cell, TextReader reader)
            {
                for (string state = ParsingHelpers.ReadWord(reader); state != "End"; state = ParsingHelpers.ReadWord(reader))
                {
                    switch (state)
                    {
                        case "Common": m_commonState.Initialise(realmState, reader, null); break;
                        case "Extractable": (m_extractableState = new ExtractableState()).Initialise(reader, null, null); break;
                        case "Constructable": (m_constructableState = new ConstructableState()).Initialise(realmState, reader, null); break;
                        case "Collector": (m_collectorState = new CollectorState()).Initialise(realmState, cell, reader); break;
                        case "Producer": (m_producerState = new ProducerState()).Initialise(cell, reader); break;
                        case "Propagator": (m_propagatorState = new PropagatorState()).Initialise(reader); break;
                        case "TownCastle": (m_townCastleState = new TownCastleState()).Initialise(realmState, reader); break;
                        case "TownBuilding": (m_townBuildingState = new TownBuildingState()).Initialise(realmState, cell, reader); break;
                        case "Path": (m_pathState = new PathState()).Initialise(reader); break;
                        default: throw new InvalidDataException(state);
                    }
                }
            }
        }

        private sealed class TestSetup : StructureSetup
        {
            public ResourceType Collected = ResourceType.None;
            public int Range;
            public override ResourceType CollectedResource { get { return Collected; } }
            public override int CollectionRange { get { return Range; } }
        }

        private sealed class TestGatedContent : GatedContent
        {
            public TestGatedContent(string text, RealmState realm) : base(new StringReader(text), realm) { }
        }

        private sealed class TestCrafting : CraftingManager
        {
            public TestCrafting(RealmState realm) : base(realm) { }
            public override bool StartCraftStage(CraftingType craftingType, GridCell gridCell, CraftingItemType craftingItemType, int itemIndex) { return false; }
            protected override void RegisterCraftingItemInGame(GridCell gridCell, CraftingItem craftingItem) { ActiveCraftingItems[gridCell] = craftingItem; }
            protected override void ClearAllCraftingItemsInProgress(RealmState realmState) { ActiveCraftingItems.Clear(); }
        }

        private sealed class TestRealm : RealmState
        {
            private readonly TestHexGrid m_grid;
            public readonly BattleSystemSetup Settings = new BattleSystemSetup();
            public readonly Dictionary<GridCellType, StructureSetup> Setups = new Dictionary<GridCellType, StructureSetup>();
            public readonly Dictionary<GridCellType, ConstructionCost> Costs = new Dictionary<GridCellType, ConstructionCost>();
            public readonly Dictionary<GridCellType, int> FullSkilledBonus = new Dictionary<GridCellType, int>();
            public BattleSystemSetup.SeasonModifiersSetup Seasons = new BattleSystemSetup.SeasonModifiersSetup();
            public int BattleQuestsDone;

            public TestRealm(TestHexGrid grid) : base(grid)
            {
                m_grid = grid;
                MilitaryConfig = new MilitaryConfig();
                PVPRank = global::PVPRank.Deserialize("v,12,0");
                Settings.GoldCosts = new int[(int)GoldCostType.Count];
                Settings.HonorLevelRewards = new BattleSystemSetup.HonorLevelReward[0];
                Settings.MasterTypeDetails = new BattleSystemSetup.MasterDetails[0];
                Settings.AdvisorEffectPercentages = new int[5];
                m_gatedContent = new TestGatedContent("0 0", this);
            }

            public TestCell Cell(int x, int y) { return (TestCell)m_grid.GetCell(x, y); }

            /// <summary>Feeds a section to the reader the client uses for it.</summary>
            public void Read(string section, string text, bool serverData = false)
            {
                var reader = new StringReader(text);
                switch (section)
                {
                    case "Resources": DeserializeResources(reader, true); break;
                    case "Markets": DeserializeConstructedMarkets(reader); break;
                    case "Castles": DeserializeConstructedCastles(reader); break;
                    case "Exclusive": InitialiseExclusiveCellActions(reader, serverData); break;
                    case "NonExclusive": InitialiseNonExclusiveCellActions(reader, serverData); break;
                    case "Pledging": DeserializePledging(reader); break;
                    case "Gated": m_gatedContent = new TestGatedContent(text, this); break;
                    case "Advisor": m_advisorTimer = EventTimer.Initialise(reader); break;
                    default: throw new ArgumentException(section);
                }
            }

            public void StartAction(CellAction action) { m_exclusiveCellActions[action.TargetCell] = action; }
            public string ServerResources() { return SerializeResources(true); }
            public string ServerPledging() { return SerializePledging(); }
            public string ClientExclusiveActions() { return SerializeClientExclusiveCellActions(false); }
            public string ServerExclusiveActions()
            {
                var writer = new StringWriter();
                SerializeServerExclusiveCellActions(writer, "");
                return writer.ToString();
            }
            public GatedContent Gated { get { return m_gatedContent; } }

            public override string FormatPlayerActionError(PlayerActionEvaluator actionEvaluator, LocalizedStringID label, params object[] data) { return label.ToString(); }

            public override RealmModeType RealmMode { get { return RealmModeType.Normal; } }
            public override int CompletedBattleQuestsCount { get { return BattleQuestsDone; } }
            public override float GameTime { get { return 0f; } }
            public override HexGrid HexGrid { get { return m_grid; } }
            public override BattleSystemSetup BattleSystemSettings { get { return Settings; } }
            public override SharedHuntingPrey HuntingPrey { get { return null; } }
            public override int MinCitySpacing { get { return 3; } }
            public override int MaxCityMarkets { get { return 3; } }
            public override BattleSystemSetup.QuestSetup[] BattleQuestsSetup { get { return Settings.Quests ?? new BattleSystemSetup.QuestSetup[0]; } }
            public override BattleSystemSetup.SeasonModifiersSetup SeasonModifiersSetup { get { return Seasons; } }
            public override SystemManagerSetup GetSystemManagerSetup(SystemManagerType managerType) { return null; }
            public override StructureSetup GetStructureSetup(GridCellType cellType) { return Setups.ContainsKey(cellType) ? Setups[cellType] : new TestSetup(); }
            public override MobileSetup GetMobileSetup(MobileType mobileType) { return new MobileSetup(); }
            public override int MaxCityRange(int tier) { return 2 + tier; }
            public override int MaxCitySize(int tier) { return 6; }
            public override int MaxCityWalls(int tier) { return 10; }
            public override int MaxCityWorkers(int tier) { return 10; }
            public override BattleSystemSetup.MissionSetup GetMissionSetup(string missionName) { return Settings.GetMission(missionName); }
            public override bool CellHasCollectablePickups(GridCell cell) { return false; }
            public override ResourceType CollectablePickupsType(GridCell cell) { return ResourceType.None; }
            public override bool IsWaterSource(GridCell cell) { return false; }
            public override bool IsTemporaryWaterSource(GridCell cell) { return false; }
            public override int GetSpeedupCost(int remainingSeconds) { return remainingSeconds / 60; }
            public override ConstructionCost GetConstructionCost(GridCellType cellType) { return Costs.ContainsKey(cellType) ? Costs[cellType] : null; }
            public override ConstructionCost GetConstructionCost(MobileType cellType) { return null; }
            public override ConstructionCost GetUpgradeCost(GridCellType cellType, int tier) { var cost = GetConstructionCost(cellType); return cost != null ? cost * (tier + 1) : null; }
            public override float GetDemolishTimeFactor(bool ruined) { return 1f; }
            public override int FullSkilledWorkersBonusPercent(GridCellType cellType) { return FullSkilledBonus.ContainsKey(cellType) ? FullSkilledBonus[cellType] : 0; }
            public override int GetGoldCost(GoldCostType costType) { return Settings.GoldCosts[(int)costType]; }
            public override BattleSystemSetup.MasterDetails MasterTypeDetails(MasterType type) { return Settings.GetMasterDetailsByType(type); }
            public override bool CellHasHuntingPrey(GridCell cell) { return false; }
            protected override int[] MarketCountExchangeRates { get { return new[] { 50, 60, 70 }; } }
            protected override int[] MarketCountGoldExchangeRates { get { return new[] { 100, 120, 140 }; } }
        }

        /// <summary>
        /// Grass everywhere at level 2, except a pond (level 2, water 2) at (3, 3); a market with its
        /// castle at (5, 4) and (4, 4); resources read as the server sends them.
        /// </summary>
        private static TestRealm BuildRealm()
        {
            var realm = new TestRealm(new TestHexGrid(8, 8));
            foreach (GridCell cell in realm.HexGrid.Cells)
            {
                ((TestCell)cell).Set(GridCellType.Grass, 2);
            }
            realm.Cell(3, 3).Set(GridCellType.Grass, 2, 2);
            realm.Cell(4, 4).Set(GridCellType.Base, 2, 0, "Constructable 1 False 0 TownCastle 0 0 0 1 0 0 Collector 3 False End");
            realm.Cell(5, 4).Set(GridCellType.Market, 2, 0, "Constructable 0 False 0 TownBuilding None 4 4 True 0 0 0 End");
            realm.HexGrid.UpdateCellLocks();
            realm.Read("Castles", "1 4 4");
            realm.Read("Markets", "1 5 4");
            realm.Read("Resources", "Food 500 Stone 300 Silver 1000 Wood 400 CraftingMaterial 20 SilverBracelets 0 Gold 50");
            realm.Costs[GridCellType.WoodCutter] = ConstructionCost.Deserialize("v,0,0,0,0,100,0,0");
            realm.Costs[GridCellType.Market] = ConstructionCost.Deserialize("v,0,200,0,100,0,0,0");
            return realm;
        }

        // ---- Jobs ----

        [Fact]
        public void ConstructionStructureAndGrazerRulesAreChecked()
        {
            var realm = BuildRealm();

            var build = PlayerActionEvaluator.EvaluateConstructionAction(realm, realm.Cell(3, 5), GridCellType.WoodCutter);
            Assert.Equal("No error", build.FirstError);
            Assert.True(build.CanPerform);

            var flooded = PlayerActionEvaluator.EvaluateConstructionAction(realm, realm.Cell(3, 3), GridCellType.WoodCutter);
            Assert.False(flooded.CanPerform);
            Assert.Equal("Wall_Condition_OnWater", flooded.FirstError);

            var demolish = PlayerActionEvaluator.EvaluateStructureAction(realm, realm.Cell(4, 4), StructureCapability.Demolish);
            Assert.Equal("Castle_Message_CantDemolish", demolish.FirstError);

            var shear = PlayerActionEvaluator.EvaluateGrazerAction(realm, realm.Cell(3, 5), GrazerCapability.Clear);
            Assert.False(shear.CanPerform);
            Assert.Equal("Incapable", shear.FirstError);
        }
    }
}
