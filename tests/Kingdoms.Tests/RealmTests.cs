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
            public int Range, Min, Max;
            public override ResourceType CollectedResource { get { return Collected; } }
            public override ResourceType ExtractableResource { get { return Collected; } }
            public override int CollectionRange { get { return Range; } }
            public override int ExtractionValueMin { get { return Min; } }
            public override int ExtractionValueMax { get { return Max; } }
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

        private sealed class MissionBattle : CompletedBattleInfo
        {
            public override bool WasMissionBattle { get { return true; } }
            public override int ArtilleryCount { get { return 2; } }
        }

        private sealed class TestTutorial : SharedRealmTutorial
        {
            public TestTutorial(RealmState realm) : base(realm) { }

            public override TutorialState Initialise(TextReader reader)
            {
                m_sectionIndex = int.Parse(ParsingHelpers.ReadWord(reader));
                m_section.Initialise(reader);
                return TutorialState.Continue;
            }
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
                m_regionGrid = grid.RegionGrid;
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

        [Fact]
        public void RealmStateEconomyRules()
        {
            var realm = BuildRealm();
            var market = realm.Cell(5, 4);

            // Resources are capped at the common limit; a cost is paid only in full.
            realm.AddPlayerResource(ResourceType.Silver, 200000);
            Assert.Equal(100000, realm.GetResourceAmount(ResourceType.Silver));
            Assert.False(realm.TryDeductPlayerResources(ConstructionCost.Deserialize("v,60,10,0,0,0,0,0")));
            Assert.Equal(100000, realm.GetResourceAmount(ResourceType.Silver));
            Assert.True(realm.TryDeductPlayerResources(ConstructionCost.Deserialize("v,50,10,0,0,0,0,0")));
            Assert.Equal(0, realm.GetResourceAmount(ResourceType.Gold));

            // The market trades only once its five worker slots are filled.
            Assert.Empty(realm.ActiveMarkets);
            var workers = new StringWriter();
            workers.Write("1 5 ");
            for (int i = 0; i < 5; i++)
            {
                workers.Write(new CellAction(realm, CellActionType.WorkerLifetime, CellActionLayer.None, 600f, TimerType.Single, market).Serialize(false));
            }
            realm.Read("NonExclusive", workers.ToString());
            Assert.Single(realm.ActiveMarkets);
            Assert.Equal(15, realm.CalculateResourceExchangeAmount(realm.ActiveMarkets, ResourceType.Silver, 30, false));
            Assert.Equal(30, realm.CalculateResourceExchangeAmount(realm.ActiveMarkets, ResourceType.Gold, 30, false));

            // Demolishing pays half the build cost back, more with an economic advisor.
            Assert.Equal(100, realm.GetDemolishRefund(market).Silver);
            realm.Settings.AdvisorEffectPercentages[(int)AdvisorEffectType.Economic] = 20;
            realm.Read("Advisor", EventTimer.Serialize(new EventTimer(3600f), false));
            Assert.Equal(140, realm.GetDemolishRefund(market).Silver);

            // Seasons scale production times by their percentage.
            realm.Seasons.CropGrowthTimeModifiers[(int)SeasonType.Winter] = 250;
            Assert.Equal(2.5f, realm.SeasonalProductionTimeModifier(GridCellType.Crop, SeasonType.Winter));
            Assert.Equal(1f, realm.SeasonalProductionTimeModifier(GridCellType.Quarry, SeasonType.Winter));

            // Battle rewards: silver by army rank and difficulty, gold missions pay a tenth, PVP by rank.
            realm.Settings.RewardTable.Silver[0] = 200;
            realm.Settings.RewardTable.SilverModifier[(int)DifficultyType.Normal] = -30;
            realm.Settings.Missions = new[] { new BattleSystemSetup.MissionSetup { Name = "M1", ResourceReward = ResourceType.Gold } };
            realm.Settings.SpecialMissions = new BattleSystemSetup.MissionSetup[0];
            realm.Settings.PVPSilverRewards = new int[20];
            realm.Settings.PVPSilverRewards[11] = 90;
            BattleReward gold = realm.GetBattleReward(DifficultyType.Normal, false, "M1", false, realm.Settings);
            Assert.Equal(ResourceType.Gold, gold.Type1);
            Assert.Equal(14, gold.Amount1);
            Assert.Equal(117, realm.GetBattleReward(DifficultyType.Normal, true, "PVP", false, realm.Settings).Amount1);
            Assert.Null(realm.GetBattleReward(DifficultyType.Normal, false, "M1", true, realm.Settings));
        }

        [Fact]
        public void CraftingCostQualityAndValue()
        {
            var realm = BuildRealm();
            realm.Settings.Equipments = new BattleSystemSetup.EquipmentSetup[Enum.GetValues(typeof(EquipmentItemType)).Length];
            realm.Settings.Equipments[(int)EquipmentItemType.StAndrewMedal] = new BattleSystemSetup.EquipmentSetup { Cost = 200, Value = 7 };
            var setup = new BattleSystemSetup.CraftingSetup { Gold = 30 };
            for (int i = 0; i < setup.Crafts.Length; i++)
            {
                setup.Crafts[i] = new BattleSystemSetup.CraftingSetup.Craft { Type = (CraftingItemType)i, CraftingMaterialCount = 10, GoldCostMulitplier = 2, Quality1 = 1, Quality2 = 2, Quality3 = 3 };
            }
            setup.StageResources = new[] { ResourceType.Silver, ResourceType.Silver, ResourceType.Food, ResourceType.Food, ResourceType.Wood };
            setup.CraftingChanceValues = new[] { new BattleSystemSetup.CraftingSetup.CraftingChances { Value = 50 }, new BattleSystemSetup.CraftingSetup.CraftingChances { Value = 100 } };
            setup.CraftResultBoundaries = new[] { new BattleSystemSetup.CraftingSetup.ResultBoundaries { Value = 10 }, new BattleSystemSetup.CraftingSetup.ResultBoundaries { Value = 20 }, new BattleSystemSetup.CraftingSetup.ResultBoundaries { Value = 30 } };
            realm.Settings.CraftingSettings = setup;
            var crafting = new TestCrafting(realm);
            crafting.SetBattleSystemSettings(realm.Settings);

            ConstructionCost cost = crafting.GetCraftingCost(CraftingManager.CraftingType.Craft, CraftingItemType.Medals, 0, 7);
            Assert.Equal(200, cost.Wood);
            Assert.Equal(5, cost.CraftingMaterial);
            Assert.Equal(400, crafting.GetCraftingCost(CraftingManager.CraftingType.MasterCraft, CraftingItemType.Medals, 0, 0).Silver);

            var item = new CraftingItem { Type = CraftingItemType.Medals, ItemIndex = 0 };
            item.StageResults[0] = 12f;
            item.StageResults[1] = 9f;
            Assert.Equal(CraftingQualityType.Good, crafting.GetCraftingQuality(item));
            Assert.Equal(2, crafting.GetCraftingQualityBonus(item));
            Assert.Equal(60, crafting.GetGoldSellingValue(CraftingQualityType.Good));
            Assert.Equal(0, crafting.GetCraftingQualityBonus(CraftingItemType.Medals, 0, CraftingQualityType.Failed));
            Assert.Throws<ArgumentOutOfRangeException>(() => crafting.GetGoldSellingValue(CraftingQualityType.Failed));
        }

        [Fact]
        public void NeighboursBonusFromAdjacentBuildings()
        {
            var realm = BuildRealm();
            GridCell site = realm.Cell(3, 4);

            int value;
            HashSet<GridCell> contributors;
            Assert.Equal(NeighboursBonusType.UnitAttackBonus, NeighboursBonus.Calculate(site, GridCellType.Barracks, out value, out contributors));
            Assert.Equal(1, value);
            Assert.Contains(realm.Cell(4, 4), contributors);

            foreach (GridCell neighbour in site.Neighbours)
            {
                if (neighbour.CellType == GridCellType.Grass)
                {
                    ((TestCell)neighbour).Set(GridCellType.Slums, 2, 0, "Constructable 0 False 0 TownBuilding None 4 4 False 0 0 0 End");
                }
            }
            Assert.Equal(NeighboursBonusType.OrderCooldownBonus, NeighboursBonus.Calculate(site, GridCellType.Church, out value, out contributors));
            Assert.Equal(5, value);
            int[] potential;
            Assert.Equal(NeighboursBonusType.OrderCooldownBonus, NeighboursBonus.PotentialBonuses(site, GridCellType.Church, out potential));
            Assert.Equal(new[] { 2, 5, 10 }, potential);
        }

        [Fact]
        public void GatedContentLocksAndUnlocks()
        {
            var realm = BuildRealm();
            realm.Settings.HonorLevelRewards = new[] { new BattleSystemSetup.HonorLevelReward { RequiredHonor = 0 }, new BattleSystemSetup.HonorLevelReward { RequiredHonor = 100, ContentRewards = new[] { GatedContentType.Market } } };

            Assert.False(realm.Gated.IsUnlocked(GridCellType.Market));
            int level;
            Assert.Equal(LocalizedStringID.Unlock_Requirement_Honour, realm.Gated.UnlockRequirementsInfo(GatedContentType.Market, out level));
            Assert.Equal(2, level);
            Assert.False(PlayerActionEvaluator.EvaluateConstructionAction(realm, realm.Cell(3, 4), GridCellType.Market).CanPerform);

            realm.Read("Gated", "2 Market HeroOfTheDecadeMale 1 Market");
            Assert.True(realm.Gated.IsUnlocked(GridCellType.Market));
            Assert.True(realm.Gated.IsUnlocked(GatedContentType.HeroOfTheDecadeMale));
            Assert.Equal(new[] { GatedContentType.Market }, realm.Gated.LastUnlocked);
            Assert.Equal("No error", PlayerActionEvaluator.EvaluateConstructionAction(realm, realm.Cell(3, 4), GridCellType.Market).FirstError);
        }

        [Fact]
        public void QuestObjectivesProgressFromGameActionsAndReadBack()
        {
            var realm = BuildRealm();
            QuestObjective tributes = QuestObjective.Create("Realm_Level43_Quest2", QuestObjectiveType.PayRaiderInvaderTributes, 2);
            var active = new ActiveQuestObjective(tributes);
            Assert.False(active.HandleGameAction(new GameActionProspectCompleted(1), null, realm));
            Assert.False(active.HandleGameAction(new GameActionInvaderTributePaid(realm.Cell(3, 5), null), null, realm));
            Assert.True(active.HandleGameAction(new GameActionInvaderTributePaid(realm.Cell(3, 5), null), null, realm));

            var readBack = new ActiveQuestObjective(QuestObjective.Create("x", QuestObjectiveType.PayRaiderInvaderTributes), new StringReader(active.Serialize()));
            Assert.True(readBack.Complete);
            Assert.Equal(2, readBack.Counter);
            Assert.Equal(2, readBack.TargetCount);
            Assert.Equal("Realm_Level43_Quest2", readBack.Instruction);

            // A "Have" objective judges the realm when it starts and on each action.
            var markets = new ActiveQuestObjective(QuestObjective.Create("q", QuestObjectiveType.HaveBuildings, GridCellType.Market, 2));
            Assert.False(markets.OnBecameActive(realm));
            Assert.Equal(1, markets.Counter);
            realm.Cell(3, 5).Set(GridCellType.Market, 2, 0, "Constructable 0 False 0 TownBuilding None 4 4 True 0 0 0 End");
            Assert.True(markets.HandleGameAction(new GameActionConstructionComplete(GridCellType.Market, 3, 5, 2), null, realm));

            // The realm quests: King's Path stage, then each quest by name with its progress.
            Assert.DoesNotContain(MainQuestLineObjectiveSets.ObjectivesSets, set => Array.IndexOf(set.Objectives, null) >= 0);
            var quests = new SharedRealmQuests(realm);
            quests.Initialise(new StringReader("2 True 1 Realm_Level6_Quest2 1 True False 4"));
            Assert.Equal(2, quests.KingsPathStage);
            Assert.True(quests.KingsPathAdvanced);
            ActiveQuestObjectivesSet army = Assert.Single(quests.ActiveQuests);
            Assert.True(army.RewardsPending);
            Assert.Equal(4, army.Objectives[0].Counter);
            Assert.Equal(QuestObjectiveType.HaveUnitsInArmy, army.Objectives[0].Type);
            Assert.Throws<InvalidDataException>(() => quests.Initialise(new StringReader("0 False 1 NoSuchQuest 1 False False 0")));
        }

        [Fact]
        public void ServerWritersAreReadBackByClientReaders()
        {
            var server = BuildRealm();
            var client = BuildRealm();
            client.Read("Resources", server.ServerResources());
            Assert.Equal(server.GetPlayerResources(), client.GetPlayerResources());

            server.Read("Pledging", "4 4 3");
            client.Read("Pledging", server.ServerPledging());
            Assert.Same(client.Cell(4, 4), client.PledgingChurchCell);
            Assert.Equal(3, client.PledgeCount);

            var upgrade = new CellAction(server, CellActionType.Upgrading, CellActionLayer.None, 90f, TimerType.Single, server.Cell(4, 4), server.Cell(5, 4), true, 3);
            server.StartAction(upgrade);
            foreach (bool serverData in new[] { true, false })
            {
                var reader = BuildRealm();
                reader.Read("Exclusive", serverData ? server.ServerExclusiveActions() : server.ClientExclusiveActions(), serverData);
                CellAction read = reader.GetExclusiveCellAction(reader.Cell(4, 4), CellActionType.Upgrading);
                Assert.Same(reader.Cell(5, 4), read.SourceCell);
                Assert.True(read.Rushed);
                Assert.Equal(upgrade.Serialize(serverData), read.Serialize(serverData));
            }
            // Nothing changed since the last client delta, so none is sent.
            Assert.Null(server.ClientExclusiveActions());

            var crafting = new TestCrafting(server);
            crafting.SetCraftingItemToCell(server.Cell(5, 4), CraftingItemType.Medals, 2);
            var clientCrafting = new TestCrafting(client);
            server.Cell(5, 4).Set(GridCellType.Blacksmith, 2, 0, "End");
            client.Cell(5, 4).Set(GridCellType.Blacksmith, 2, 0, "End");
            clientCrafting.DeserializeCraftingManager(client, new StringReader(crafting.SerializeCraftingManager()));
            Assert.Equal(2, clientCrafting.GetCraftingItem(client.Cell(5, 4)).ItemIndex);
        }

        [Fact]
        public void StringsAreLookedUpInEachLanguage()
        {
            var expected = new Dictionary<Language, string[]>
            {
                { Language.English, new[] { "Church", "Peasant leaves in {0}", "en" } },
                { Language.French, new[] { "Église", "Le paysan partira dans {0}", "fr" } },
                { Language.German, new[] { "Kirche", "Arbeiter geht in {0}", "de" } },
                { Language.Spanish, new[] { "Iglesia", "El campesino se irá en {0}", "es" } },
            };
            foreach (var language in expected)
            {
                var strings = new LanguageManager(language.Key, null);
                Assert.Equal(language.Value[0], strings.GetLocalizedString(LocalizedStringID.Church_Name));
                Assert.Equal(language.Value[1], strings.GetLocalizedString("Worker_Message_Age"));
                Assert.Equal(language.Value[2], strings.LanguageCode);
            }
            Assert.Equal(LocalizedStringsEnglish.Strings.Length, LocalizedStringsGerman.Strings.Length);
            Assert.Equal(Enum.GetValues(typeof(LocalizedStringID)).Length, LocalizedStringsFrench.Strings.Length);

            var manager = new LanguageManager(Language.None, new Dictionary<string, string> { { "Quest_Name", "Server text" } });
            Assert.Equal("Church", manager.GetLocalizedString("Church_Name"));
            Assert.Equal("Server text", manager.GetLocalizedString("Quest_Name"));
            Assert.Equal("M12_Mission", manager.GetLocalizedString("M12_Mission"));
            Assert.Equal("3", manager.GetLocalizedString("3"));
            manager.Language = Language.German;
            Assert.Equal("Kirche", manager.GetLocalizedString(LocalizedStringID.Church_Name));
            Assert.Equal("-5", manager.GetLocalizedString((LocalizedStringID)(-5)));
        }

        [Fact]
        public void TimesAreFormattedAndParsed()
        {
            Assert.Equal("01:02:05", TimeHelpers.FormatTime(3725));
            Assert.Equal("1:01:02", TimeHelpers.FormatTime(90125, true, false));
            Assert.Equal(93780, TimeHelpers.TimeToSeconds("1:02:03"));
            Assert.Equal(0, TimeHelpers.TimeToSeconds(null));
            Assert.Throws<SystemException>(() => TimeHelpers.TimeToSeconds("1:x"));
            int days, hours, minutes, seconds;
            TimeHelpers.GetTimeFractions(90125f, out days, out hours, out minutes, out seconds);
            Assert.Equal(new[] { 1, 2, 2, 5 }, new[] { days, hours, minutes, seconds });
        }

        // ---- Rules and error paths ----

        [Fact]
        public void StructureStatesReadTheirWordsOrStartFromTheSetup()
        {
            var realm = BuildRealm();
            realm.Setups[GridCellType.Farm] = new TestSetup { Collected = ResourceType.Food, Range = 2 };
            TestCell farm = realm.Cell(3, 5);
            farm.Set(GridCellType.Farm, 2, 0, "Common 4 -1 -1 True Collector 3 True Propagator 770 Path True 5 Extractable Gold 30 50 TownBuilding LastStand -1 -1 True 1 2 3 End");
            SharedStructure structure = farm.Structure;
            Assert.Equal(4, structure.Common.Direction);
            Assert.True(farm.IsBurnt);
            Assert.Equal(ResourceType.Food, structure.Collector.CollectedResource);
            Assert.Equal(3, farm.CollectionRange);
            Assert.True(farm.ShowIdle);
            Assert.Equal(3, structure.InitialDigCount);
            structure.InitialDigCount = 5;
            Assert.Equal(0x502, structure.Propagator.PropagationRange);
            Assert.Equal(5, structure.Path.ExplicitConnectionMask);
            Assert.Equal(30, structure.Extractable.ExtractableResourceValue);
            Assert.Equal(50, structure.Extractable.MaxExtractableResourceValue);
            Assert.Null(structure.TownBuilding.TownCastleCell);
            Assert.Equal(PowerType.LastStand, structure.GetPower());
            Assert.Equal(new[] { 1, 2, 3 }, structure.TownBuilding.SkilledWorkersRequired);

            // A new deposit starts full, at a value drawn within the setup's range.
            var deposit = new ExtractableState();
            deposit.Initialise(null, new ExtractableSetup(new TestSetup { Collected = ResourceType.Stone, Min = 10, Max = 12 }), new Random(1));
            Assert.Equal(ResourceType.Stone, deposit.ExtractableResource);
            Assert.InRange(deposit.ExtractableResourceValue, 10, 12);
            Assert.Equal(deposit.ExtractableResourceValue, deposit.MaxExtractableResourceValue);

            Assert.Throws<FormatException>(() => farm.Set(GridCellType.Farm, 2, 0, "Constructable one False 0 End"));
            Assert.Throws<InvalidDataException>(() => farm.Set(GridCellType.Farm, 2, 0, "Grazer End"));
        }

        [Fact]
        public void ParsingHelpersReadBothDialects()
        {
            var reader = new StringReader("Upgrading 23 True 1 \n\n  x y\n B\n");
            Assert.Equal((int)CellActionType.Upgrading, ParsingHelpers.ReadToken<CellActionType>(reader, true));
            Assert.Equal(23, ParsingHelpers.ReadToken<CellActionType>(reader));
            Assert.True(ParsingHelpers.ReadTokenBool(reader, true));
            Assert.True(ParsingHelpers.ReadTokenBool(reader, false));
            Assert.Equal(new[] { "x", "y" }, ParsingHelpers.ReadLine(reader));
            Assert.Equal(ClientHexGridSerializationToken.Cell, ParsingHelpers.ReadTokenChar<ClientHexGridSerializationToken>(reader));
            Assert.Throws<EndOfStreamException>(() => ParsingHelpers.ReadTokenChar<ClientHexGridSerializationToken>(reader));
            Assert.Throws<EndOfStreamException>(() => ParsingHelpers.ReadLine(reader));
            Assert.Throws<FormatException>(() => ParsingHelpers.ReadTokenBool(new StringReader("True"), false));
            Assert.Throws<ArgumentException>(() => ParsingHelpers.ReadToken<CellActionType>(new StringReader("Nothing"), true));
        }

        [Fact]
        public void HaveObjectivesJudgeTheRealmAndCountedObjectivesCountActions()
        {
            var realm = BuildRealm();
            realm.Settings.HonorLevelRewards = new[] { new BattleSystemSetup.HonorLevelReward { RequiredHonor = 0 }, new BattleSystemSetup.HonorLevelReward { RequiredHonor = 10 }, new BattleSystemSetup.HonorLevelReward { RequiredHonor = 20 } };
            realm.LordLevel = 1;
            realm.BattleQuestsDone = 3;
            for (int x = 2; x <= 4; x++)
            {
                realm.Cell(x, 6).Set(GridCellType.Bridge, 2, 0, "Common 0 -1 -1 False Constructable 0 False 0 Path True 9 End");
            }
            realm.Cell(6, 6).Set(GridCellType.Tomb, 2, 0, "End");
            Func<QuestObjectiveType, object[], bool> starts = (type, data) => new ActiveQuestObjective(QuestObjective.Create("q", type, data)).OnBecameActive(realm);
            Assert.True(starts(QuestObjectiveType.HaveReachedLevel, new object[] { 2 }));
            Assert.False(starts(QuestObjectiveType.HaveReachedLevel, new object[] { 3 }));
            Assert.True(starts(QuestObjectiveType.HaveCompletedBattleQuests, new object[] { 3 }));
            Assert.False(starts(QuestObjectiveType.HaveOpenedRegion, new object[] { 1 }));
            Assert.True(starts(QuestObjectiveType.HaveReachedPVPRank, new object[] { 12 }));
            Assert.False(starts(QuestObjectiveType.HaveReachedPVPRank, new object[] { 11 }));
            Assert.True(starts(QuestObjectiveType.HaveBridgeOfLength, new object[] { 3 }));
            Assert.False(starts(QuestObjectiveType.HaveBridgeOfLength, new object[] { 4 }));
            Assert.True(starts(QuestObjectiveType.DiscoverTomb, new object[0]));
            Assert.True(starts(QuestObjectiveType.HaveActiveBuildings, new object[] { GridCellType.Base, 1 }));
            Assert.False(starts(QuestObjectiveType.HaveBuildingsOfRank, new object[] { GridCellType.Base, 2 }));
            Assert.False(starts(QuestObjectiveType.HaveCompletedAllMasterDemands, new object[0]));

            var craft = new ActiveQuestObjective(QuestObjective.Create("q", QuestObjectiveType.CraftItems, 1));
            var unfinished = new CraftingItem { CurrentStageIndex = 2 };
            Assert.False(craft.HandleGameAction(new GameActionCraftingStepCompleted(null, unfinished, "", CraftingQualityType.Good, null), null, realm));
            Assert.True(craft.HandleGameAction(new GameActionCraftingStepCompleted(null, new CraftingItem { CurrentStageIndex = 5 }, "", CraftingQualityType.Good, null), null, realm));
            var dam = new ActiveQuestObjective(QuestObjective.Create("q", QuestObjectiveType.FillDam));
            Assert.True(dam.HandleGameAction(new GameActionDamFilled(3, 3), null, realm));
            var clear = new ActiveQuestObjective(QuestObjective.Create("q", QuestObjectiveType.Clear, 3, 5));
            Assert.False(clear.HandleGameAction(new GameActionClearComplete(realm.Cell(3, 5), GridCellType.Ruins), null, realm));
        }

        [Fact]
        public void BattleResultsCountAtTheirDifficulty()
        {
            var realm = BuildRealm();
            Func<DifficultyType, GameActionBattleResult> won = difficulty => new GameActionBattleResult(
                new MissionBattle { PlayerWon = true, Difficulty = difficulty }, null, 0);

            var artillery = new ActiveQuestObjective(QuestObjective.Create("q", QuestObjectiveType.WinBattlesWithArtillery, 2));
            Assert.False(artillery.HandleGameAction(won(DifficultyType.Challenging), null, realm));
            Assert.True(artillery.HandleGameAction(won(DifficultyType.Hard), null, realm));

            var battles = new ActiveQuestObjective(QuestObjective.Create("q", QuestObjectiveType.WinNumberOfBattles, 2));
            battles.HandleGameAction(won(DifficultyType.TutorialWin), null, realm);
            battles.HandleGameAction(won(DifficultyType.Easy), null, realm);
            Assert.Equal(1, battles.Counter);

            var master = new MasterObjectiveDetails { MasterType = MasterType.Priest, ObjectiveType = MasterObjectiveType.WinXMissionsChallengingOrHarder, ObjectiveCount = 1 };
            Assert.False(master.HandleGameAction(won(DifficultyType.Normal), realm));
            Assert.True(master.HandleGameAction(won(DifficultyType.Brutal), realm));

            var exchange = new ActiveQuestObjective(QuestObjective.Create("q", QuestObjectiveType.PerformExchange, 10));
            Assert.False(exchange.HandleGameAction(new GameActionCurrencyExchange(ResourceType.Gold, 50), null, realm));
            Assert.True(exchange.HandleGameAction(new GameActionCurrencyExchange(ResourceType.Wood, 50), null, realm));
        }

        [Fact]
        public void BattleQuestsTutorialAndHeroesAreRead()
        {
            var realm = BuildRealm();
            realm.Settings.Missions = new[] { new BattleSystemSetup.MissionSetup { Name = "M1", NameStringID = "M1_Name" } };
            realm.Settings.SpecialMissions = new BattleSystemSetup.MissionSetup[0];
            realm.Settings.Quests = new[] { new BattleSystemSetup.QuestSetup { Name = "Q1", NameStringID = "Q1_Name", CompletionReward = 40, MissionNames = new[] { "M1" }, MissionRepeats = new[] { 2 } } };
            var battleQuests = new SharedBattleQuests(realm);
            battleQuests.Initialise(new StringReader("Q1_Name 1 False True 1"));
            Assert.Equal(40, battleQuests.ActiveBattleQuest.Rewards[0].Amount);
            Assert.True(battleQuests.ActiveBattleQuest.Complete);
            battleQuests.Initialise(new StringReader("x"));
            Assert.Null(battleQuests.ActiveBattleQuest);
            Assert.Throws<InvalidDataException>(() => battleQuests.Initialise(new StringReader("Q9 1 False True 1")));

            var tutorial = new TestTutorial(realm);
            Assert.False(tutorial.Enabled);
            tutorial.Initialise(new StringReader("2 10 4 2"));
            Assert.True(tutorial.Enabled && tutorial.NextAdvisorPanelIsFlowing);
            tutorial.Initialise(new StringReader("2 10 4 3"));
            Assert.False(tutorial.NextAdvisorPanelIsFlowing);

            var heroes = new HeroesCategoriesDetails(new StringReader(
                (TimeHelpers.GetUnixTime() + 7300) + " True\n2\nv,Ann,x,x,9,x\nv,Bob,x,x,4,x\n0\n"));
            Assert.True(heroes.DecadeEnded);
            Assert.InRange(heroes.RemainingHoursInDecade, 1, 2);
            Assert.Equal("Ann", heroes.GetHeroCategoryDetails(HeroType.SaintProtector).TopHeroDetails.Name);
            Assert.Null(heroes.GetHeroCategoryDetails(HeroType.GreatestDuelist).TopHeroDetails);

            for (PowerType power = PowerType.LastStand; power < PowerType.Count; power++)
            {
                Assert.Equal(power, power.GetArtifactType().GetPowerType());
            }
        }
    }
}
