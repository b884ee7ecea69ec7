/*
 * Builds small realms from text in the realm box's reply format and checks the client's realm
 * rules on them. Build writes a tuning section, a realm section and a realm state section, inserts
 * any extra tuning, state sections or replacement cell lines a test passes, and hands the text to
 * ClientRealmTests.Run. It returns the parsed ClientRealmState. Setup, Cell, Battle and T produce
 * pieces of that text, and English formats expected English messages. Write calls non-public
 * RealmState writers by reflection, so server output can be fed back through Build into a second,
 * client realm. Each test builds its own realms, so no realm state is shared between tests; the
 * Engine collection keeps these tests from running in parallel with the other Engine tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using KingdomsClient;
using KingdomsRealm;
using Xunit;

namespace Kingdoms.Tests
{
    /// <summary>
    /// The realm's behaviour on the realm the program builds from the realm box's text: ClientRealm reads the
    /// tuning and the realm, ClientRealmState the realm state (ClientRealmTests.Run).
    /// </summary>
    [Collection("Engine")]
    public class RealmTests
    {
        /// <summary>
        /// Realm state section tokens are char-valued enum members; T casts one to char and returns
        /// the one-character string that starts that section's line.
        /// </summary>
        static string T(ClientRealmStateSerializationToken token) { return ((char)token).ToString(); }

        // Structure states on a cell's line, in the hex grid's tokens (ClientHexGridSerializationToken): F
        // Common, H Extractable, I Constructable (tier, ruined, pledges), J Collector (range, idle), L
        // Propagator, M TownCastle, N TownBuilding (power, castle, walls, skilled workers by tier), O Path,
        // E the end.
        const string CastleStates = " I 1 False 0 M 0 0 0 1 0 0 J 3 False E";
        /// <summary>
        /// Market's states: an unruined tier-0 constructable with no pledges, and a town building
        /// with no power, tied to the castle at (4, 4), walled, needing no skilled workers. The
        /// castle's states above differ in having tier 1, its own castle record and a collector
        /// with range 3 that isn't idle.
        /// </summary>
        const string TownStates = " I 0 False 0 N None 4 4 True 0 0 0 E";

        /// <summary>A structure setup: zeros and nones but for the collector's range and resource and the
        /// deposit's extraction range.</summary>
        static string Setup(GridCellType type, int collectionRange = 0, ResourceType collected = ResourceType.None, int min = 0, int max = 0)
        {
            // Position in this list is the setup's field order: collectionRange goes fourth and
            // the collected resource both fifth and thirteenth, followed by the extraction range.
            // string.Join writes enums by name and ints as digits.
            var words = new List<object> { type, 0, 0, collectionRange, collected, GrazerType.None, 0, ResourceType.None, 0, 0, 0, 0, collected, min, max };
            // Padding of 46 zeros gives every setup 61 words, the length the realm reader takes
            // for one structure setup.
            for (int i = 0; i < 46; i++) words.Add(0);
            return string.Join(" ", words);
        }

        /// <summary>A cell's line: level 2, no water, no mobile, invader, master or unit.</summary>
        static string Cell(int x, int y, GridCellType type, string states = "")
        {
            // Type, mobile, master and unit are written as integers. The states string starts with
            // its own space and goes right after the unit. Build finds a replacement cell by the
            // "token x y " prefix written here, so a test's own cell line must start the same way.
            return (char)ClientHexGridSerializationToken.Cell + " " + x + " " + y + " " + (int)type + " 2 3 9 0 0 " + (int)MobileType.None + " 0 " + (int)MasterType.None + " " + (int)UnitType.None + states + "\n";
        }

        /// <summary>Lord levels at 0, 10 and 20 honour, the third unlocking markets and castles.</summary>
        static BattleSystemSetup Battle()
        {
            // Empty arrays, not nulls, for quests and missions; tests that need a mission or quest
            // set their own after calling Battle.
            var battle = new BattleSystemSetup { Quests = new BattleSystemSetup.QuestSetup[0], Missions = new BattleSystemSetup.MissionSetup[0], SpecialMissions = new BattleSystemSetup.MissionSetup[0] };
            // Build's realm state gives 10 honour, so this realm sits at the second level; Market
            // and Castle only unlock at the third (20 honour), which is why
            // GatedContentLocksAndUnlocks expects level 3.
            battle.HonorLevelRewards = new[] { new BattleSystemSetup.HonorLevelReward { RequiredHonor = 0 }, new BattleSystemSetup.HonorLevelReward { RequiredHonor = 10 },
                new BattleSystemSetup.HonorLevelReward { RequiredHonor = 20, ContentRewards = new[] { GatedContentType.Market, GatedContentType.Castle } } };
            // One zero gold cost per GoldCostType, sized by the Count member.
            battle.GoldCosts = new int[(int)GoldCostType.Count];
            // Five advisor effects, all 0 %; DemolishingPaysHalfTheCostBackMoreWithAnAdvisor sets
            // the Economic one to 20.
            battle.AdvisorEffectPercentages = new int[5];
            // No masters by default; ConstructionStructureAndGrazerRulesAreChecked passes its own
            // Surveyor.
            battle.MasterTypeDetails = new BattleSystemSetup.MasterDetails[0];
            return battle;
        }

        /// <summary>
        /// The realm box's reply: an 8 x 8 grass realm in one open region, a castle at (4, 4) with its
        /// market at (5, 4), 10 honour (lord level 2), PVP rank 12, summer; woodcutters cost 100 wood and
        /// markets 200 silver and 100 stone. Tuning and state sections and cells may be added.
        /// </summary>
        static ClientRealmState Build(BattleSystemSetup battle = null, string tuning = "", string state = "", params string[] cells)
        {
            // Sections go tuning, realm, realm state, in that order. A null battle means the
            // default from Battle(), so each test that changes the battle setup passes a fresh
            // one.
            var text = new StringBuilder("ClientTuning\nBattleSystemSettings\n").Append(BattleSystemSetup.Serialize(battle ?? Battle())).Append('\n');
            // Demolish time factors, building costs (gold silver food stone wood), upgrade and mobile costs.
            text.Append("ConstructionCosts\n1\n2\n2\nWoodCutter 0 0 0 0 100\nMarket 0 200 0 100 0\n0\n0\n");
            // Extra tuning sections, such as the market exchange rates, must come before
            // ClientTuningEnd or they fall outside the tuning.
            text.Append(tuning).Append("ClientTuningEnd\n");
            // Realm uses the default male portrait and the default crest, written by the same
            // serialisers the game uses.
            text.Append("ClientRealm\nNormal False ").Append(PortraitConfig.DefaultSerializedPortraitMale).Append('\n').Append(CrestConfig.Serialize(CrestConfig.CreateDefaultSetup())).Append('\n');
            // Five structure setups follow: the castle (Base) with collection range 3, the market,
            // a food farm with range 2, a stone deposit holding 10 to 12, and slums.
            // GetStructureSetup(StoneDeposit) in StructureStatesAreReadFromTheirCells reads back
            // the 10 to 12 range.
            text.Append("8 8 8 8 GBP\n0\n5 ").Append(Setup(GridCellType.Base, 3)).Append(' ').Append(Setup(GridCellType.Market)).Append(' ').Append(Setup(GridCellType.Farm, 2, ResourceType.Food))
                .Append(' ').Append(Setup(GridCellType.StoneDeposit, 0, ResourceType.Stone, 10, 12)).Append(' ').Append(Setup(GridCellType.Slums)).Append("\n0\n\n1 0 -1 0\n");
            text.Append("ClientRealmState\n");
            // Start resources: 400 wood covers a 100-wood woodcutter, and 1000 silver with 300
            // stone covers a 200-silver, 100-stone market. 50 gold is the exact amount
            // ResourcesAreCappedAndPaidInFull spends.
            text.Append(T(ClientRealmStateSerializationToken.Resources)).Append(" Food 500 Stone 300 Silver 1000 Wood 400 CraftingMaterial 20 SilverBracelets 0 Gold 50\n");
            text.Append(T(ClientRealmStateSerializationToken.MilitaryConfig)).Append(' ').Append(MilitaryConfig.Serialize(new MilitaryConfig())).Append('\n');
            // PVP rank 12, the rank the quest objectives and battle rewards are checked against.
            text.Append(T(ClientRealmStateSerializationToken.PVPRank)).Append(" v,12,0\n");
            // Honour details matching the second lord level and 10 honour that Battle's thresholds
            // imply.
            text.Append(T(ClientRealmStateSerializationToken.LordHonorDetails)).Append(" 2 2 10 10 20 0\n");
            // City spacing, markets, then per tier: range, buildings, walls, workers.
            text.Append(T(ClientRealmStateSerializationToken.GlobalCitySettings)).Append(" 3 3 3 2 3 4 3 6 6 6 3 10 10 10 3 10 10 10\n");
            // King's Path stage 0, no quests.
            text.Append(T(ClientRealmStateSerializationToken.RealmQuestSystem)).Append(" 0 False 0\n");
            // Summer, with a season timer of 86400 seconds (one day).
            text.Append(T(ClientRealmStateSerializationToken.Season)).Append(" Summer ").Append(EventTimer.Serialize(new EventTimer(86400f), false)).Append('\n');
            // Grid follows as 64 cell lines, one per line, and ends with HexGridEnd.
            text.Append(T(ClientRealmStateSerializationToken.HexGrid)).Append('\n');
            // Rows are outer and columns inner, so cells are written y by y, each row from x 0 to
            // 7.
            for (int y = 0; y < 8; y++)
            {
                for (int x = 0; x < 8; x++)
                {
                    // Trailing space in the prefix stops a coordinate from matching a longer
                    // number. Array.Find returns the first match, so a second line for the same
                    // cell is never written. A line whose coordinates are outside 0–7 is ignored.
                    // A matching string is written whole, so it may carry an extra line, as the
                    // ManualLocks line in WaterAtTheMapBorderIsRendered does.
                    string cell = Array.Find(cells, c => c.StartsWith((char)ClientHexGridSerializationToken.Cell + " " + x + " " + y + " "));
                    // Without a replacement, (4, 4) is the castle, (5, 4) the market with
                    // TownStates, and every other cell is grass.
                    text.Append(cell ?? (x == 4 && y == 4 ? Cell(x, y, GridCellType.Base, CastleStates) : x == 5 && y == 4 ? Cell(x, y, GridCellType.Market, TownStates) : Cell(x, y, GridCellType.Grass)));
                }
            }
            text.Append((char)ClientHexGridSerializationToken.HexGridEnd).Append('\n');
            // Castle and market are also listed by position here as well as on their cells: one
            // castle at (4, 4), one market at (5, 4).
            text.Append(T(ClientRealmStateSerializationToken.ConstructedCastles)).Append(" 1 4 4\n");
            text.Append(T(ClientRealmStateSerializationToken.ConstructedMarkets)).Append(" 1 5 4\n");
            // Extra state sections go after the fixed ones and before ClientRealmStateEnd.
            text.Append(state);
            text.Append(T(ClientRealmStateSerializationToken.ClientRealmStateEnd)).Append('\n');
            return ClientRealmTests.Run(text.ToString()).ClientRealmState;
        }

        /// <summary>
        /// Expected messages are built with the same lookup and string.Format the game uses, so the
        /// tests don't hard-code English text for parameterised strings.
        /// </summary>
        static string English(LocalizedStringID id, params object[] data) { return string.Format(new LanguageManager(Language.English, null).GetLocalizedString(id), data); }

        /// <summary>A server-side writer of the realm state (protected: the realm box's realm would call it).</summary>
        static string Write(RealmState realm, string writer, params object[] data)
        {
            // Method is looked up by name among non-public instance methods. If the name is
            // missing, GetMethod returns null and Invoke throws NullReferenceException; if it is
            // overloaded, GetMethod throws AmbiguousMatchException. A null result passes through
            // the cast, which the "nothing changed" check in
            // ServerWritersAreReadBackByClientReaders relies on.
            return (string)typeof(RealmState).GetMethod(writer, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(realm, data);
        }

        [Fact]
        public void ConstructionStructureAndGrazerRulesAreChecked()
        {
            // (3, 5) is plain grass, away from the castle and market.
            var realm = Build();
            GridCell grass = realm.HexGrid.GetCell(3, 5);
            var build = PlayerActionEvaluator.EvaluateConstructionAction(realm, grass, GridCellType.WoodCutter);
            Assert.True(build.CanPerform);
            Assert.Equal("No error", build.FirstError);

            // Dropping wood from 400 to 50 leaves the woodcutter unaffordable. BlockingCost
            // reports the full 100-wood cost, not the 50 missing.
            realm.SetPlayerResource(ResourceType.Wood, 50);
            var poor = PlayerActionEvaluator.EvaluateConstructionAction(realm, grass, GridCellType.WoodCutter);
            Assert.False(poor.CanPerform);
            Assert.Equal(100, poor.BlockingCost.Wood);

            // Castle can't be demolished; the message is the castle's own, formatted with 3.
            var demolish = PlayerActionEvaluator.EvaluateStructureAction(realm, realm.HexGrid.GetCell(4, 4), StructureCapability.Demolish);
            Assert.Equal(English(LocalizedStringID.Castle_Message_CantDemolish, 3), demolish.FirstError);

            // Clearing grazers is refused on grass with "Incapable".
            var shear = PlayerActionEvaluator.EvaluateGrazerAction(realm, grass, GrazerCapability.Clear);
            Assert.False(shear.CanPerform);
            Assert.Equal("Incapable", shear.FirstError);

            // A master raising the woodcutters' limit leaves them unlimited.
            var battle = Battle();
            battle.MasterTypeDetails = new[] { new BattleSystemSetup.MasterDetails(MasterType.Surveyor, null, MasterEffectType.IncreaseWoodcutterLimit, 2, new List<GridCellType> { GridCellType.WoodCutter }) };
            // Build starts a new realm, so wood is back at 400; only the assigned Surveyor at (4,
            // 4) differs from the first realm.
            realm = Build(battle, "", T(ClientRealmStateSerializationToken.AssignedMasters) + " 1 Surveyor 4 4\n");
            Assert.True(PlayerActionEvaluator.EvaluateConstructionAction(realm, realm.HexGrid.GetCell(3, 5), GridCellType.WoodCutter).CanPerform);
        }

        [Fact]
        public void ResourcesAreCappedAndPaidInFull()
        {
            var realm = Build();
            // Silver goes from 1000 to a cap of 100000 rather than 201000.
            realm.AddPlayerResource(ResourceType.Silver, 200000);
            Assert.Equal(100000, realm.GetResourceAmount(ResourceType.Silver));
            // First value after "v" is gold and the second silver: 60 gold is more than the
            // realm's 50. The deduction fails and leaves silver untouched, so nothing is partly
            // paid.
            Assert.False(realm.TryDeductPlayerResources(ConstructionCost.Deserialize("v,60,10,0,0,0,0,0")));
            Assert.Equal(100000, realm.GetResourceAmount(ResourceType.Silver));
            // 50 gold and 10 silver are affordable. All 50 gold is spent, leaving exactly 0.
            Assert.True(realm.TryDeductPlayerResources(ConstructionCost.Deserialize("v,50,10,0,0,0,0,0")));
            Assert.Equal(0, realm.GetResourceAmount(ResourceType.Gold));
        }

        [Fact]
        public void MarketsTradeOnceTheirWorkersAreThere()
        {
            // Exchange rates tuning, only passed as text; the expected amounts below come from
            // these rates.
            const string rates = "MarketExchangeRates\nx 3 50 60 70 100 120 140\n";
            var realm = Build(null, rates);
            // Market listed in ConstructedMarkets isn't active without workers.
            Assert.Empty(realm.ActiveMarkets);

            // The market trades once its five worker slots are filled.
            var workers = new StringBuilder(T(ClientRealmStateSerializationToken.NonExclusiveCellActions)).Append(" 1 5 ");
            // Five WorkerLifetime actions on the market cell, each a single 600-second timer, fill
            // its five worker slots.
            for (int i = 0; i < 5; i++)
            {
                workers.Append(new CellAction(realm, CellActionType.WorkerLifetime, CellActionLayer.None, 600f, TimerType.Single, realm.HexGrid.GetCell(5, 4)).Serialize(false));
            }
            realm = Build(null, rates, workers.Append('\n').ToString());
            Assert.Single(realm.ActiveMarkets);
            // Same 30 traded gives 15 for silver and 30 for gold, so the rate depends on the
            // resource.
            Assert.Equal(15, realm.CalculateResourceExchangeAmount(realm.ActiveMarkets, ResourceType.Silver, 30, false));
            Assert.Equal(30, realm.CalculateResourceExchangeAmount(realm.ActiveMarkets, ResourceType.Gold, 30, false));
        }

        [Fact]
        public void DemolishingPaysHalfTheCostBackMoreWithAnAdvisor()
        {
            var realm = Build();
            // Market cost 200 silver, so half back is 100.
            Assert.Equal(100, realm.GetDemolishRefund(realm.HexGrid.GetCell(5, 4)).Silver);

            var battle = Battle();
            battle.AdvisorEffectPercentages[(int)AdvisorEffectType.Economic] = 20;
            // Court advisor section holds a one-hour timer, so an advisor is active. The Economic
            // effect set above is 20 %.
            realm = Build(battle, "", T(ClientRealmStateSerializationToken.CourtAdvisor) + " " + EventTimer.Serialize(new EventTimer(3600f), false) + "\n");
            // 140 is the 100 half-refund plus 40, which is 20 % of the 200-silver cost.
            Assert.Equal(140, realm.GetDemolishRefund(realm.HexGrid.GetCell(5, 4)).Silver);
        }

        [Fact]
        public void BattleRewardsGoByArmyRankDifficultyAndPVPRank()
        {
            var battle = Battle();
            // Silver reward 200 at the first index, cut by 30 % on Normal.
            battle.RewardTable.Silver[0] = 200;
            battle.RewardTable.SilverModifier[(int)DifficultyType.Normal] = -30;
            battle.Missions = new[] { new BattleSystemSetup.MissionSetup { Name = "M1", ResourceReward = ResourceType.Gold } };
            battle.PVPSilverRewards = new int[20];
            battle.PVPSilverRewards[11] = 90;
            var realm = Build(battle);
            // Gold missions pay a tenth of the silver reward in gold.
            BattleReward gold = realm.GetBattleReward(DifficultyType.Normal, false, "M1", false, realm.BattleSystemSettings);
            Assert.Equal(ResourceType.Gold, gold.Type1);
            Assert.Equal(14, gold.Amount1);
            // Only PVP entry set is at index 11, beside the realm's rank 12; the reward is 117.
            Assert.Equal(117, realm.GetBattleReward(DifficultyType.Normal, true, "PVP", false, realm.BattleSystemSettings).Amount1);
            // With the fourth argument true, no reward is returned at all (null).
            Assert.Null(realm.GetBattleReward(DifficultyType.Normal, false, "M1", true, realm.BattleSystemSettings));
        }

        [Fact]
        public void CraftingCostQualityAndValue()
        {
            var battle = Battle();
            // One equipment entry per EquipmentItemType; only the St Andrew medal has values (cost
            // 200, value 7).
            battle.Equipments = new BattleSystemSetup.EquipmentSetup[Enum.GetValues(typeof(EquipmentItemType)).Length];
            battle.Equipments[(int)EquipmentItemType.StAndrewMedal] = new BattleSystemSetup.EquipmentSetup { Cost = 200, Value = 7 };
            var setup = new BattleSystemSetup.CraftingSetup { Gold = 30 };
            // Every craft type gets the same values, so Medals at index 0 has 10 materials, a gold
            // multiplier of 2 and quality values 1, 2 and 3.
            for (int i = 0; i < setup.Crafts.Length; i++)
            {
                setup.Crafts[i] = new BattleSystemSetup.CraftingSetup.Craft { Type = (CraftingItemType)i, CraftingMaterialCount = 10, GoldCostMulitplier = 2, Quality1 = 1, Quality2 = 2, Quality3 = 3 };
            }
            // Five crafting stages, each with its resource; the last stage uses wood.
            setup.StageResources = new[] { ResourceType.Silver, ResourceType.Silver, ResourceType.Food, ResourceType.Food, ResourceType.Wood };
            setup.CraftingChanceValues = new[] { new BattleSystemSetup.CraftingSetup.CraftingChances { Value = 50 }, new BattleSystemSetup.CraftingSetup.CraftingChances { Value = 100 } };
            setup.CraftResultBoundaries = new[] { new BattleSystemSetup.CraftingSetup.ResultBoundaries { Value = 10 }, new BattleSystemSetup.CraftingSetup.ResultBoundaries { Value = 20 }, new BattleSystemSetup.CraftingSetup.ResultBoundaries { Value = 30 } };
            battle.CraftingSettings = setup;
            ClientCraftingManager crafting = Build(battle).ClientCraftingManager;

            // Medals item 0 costs 200 wood and 5 crafting material with these arguments.
            ConstructionCost cost = crafting.GetCraftingCost(CraftingManager.CraftingType.Craft, CraftingItemType.Medals, 0, 7);
            Assert.Equal(200, cost.Wood);
            Assert.Equal(5, cost.CraftingMaterial);
            Assert.Equal(400, crafting.GetCraftingCost(CraftingManager.CraftingType.MasterCraft, CraftingItemType.Medals, 0, 0).Silver);

            var item = new CraftingItem { Type = CraftingItemType.Medals, ItemIndex = 0 };
            item.StageResults[0] = 12f;
            item.StageResults[1] = 9f;
            // Stage results 12 and 9, with result boundaries at 10, 20 and 30, make the item Good.
            // The bonus of 2 matches the Quality2 every craft was given.
            Assert.Equal(CraftingQualityType.Good, crafting.GetCraftingQuality(item));
            Assert.Equal(2, crafting.GetCraftingQualityBonus(item));
            // Good sells for 60 gold, twice the 30 gold in the crafting setup.
            Assert.Equal(60, crafting.GetGoldSellingValue(CraftingQualityType.Good));
            // Failed quality gives no bonus, but asking its selling value throws instead of
            // returning 0.
            Assert.Equal(0, crafting.GetCraftingQualityBonus(CraftingItemType.Medals, 0, CraftingQualityType.Failed));
            Assert.Throws<ArgumentOutOfRangeException>(() => crafting.GetGoldSellingValue(CraftingQualityType.Failed));
        }

        [Fact]
        public void MasterObjectivesCountHardBattles()
        {
            // Priest objective: defeat 5 Pict units.
            var realm = Build(null, "", T(ClientRealmStateSerializationToken.MasterTypeObjective) + " v,Priest,DefeatPictUnits,5,0,0\n");
            MasterObjectiveDetails master = realm.ActiveMasterObjective;
            Func<DifficultyType, GameActionBattleResult> won = difficulty => new GameActionBattleResult(
                new CompletedBattleInfo { PlayerWon = true, Difficulty = difficulty, KilledEnemyPictsCount = 3 }, null, 0);
            // Normal win with three Picts killed adds nothing.
            Assert.False(master.HandleGameAction(won(DifficultyType.Normal), realm));
            Assert.Equal(0, master.ProgressCount1);
            Assert.False(master.HandleGameAction(won(DifficultyType.Challenging), realm));
            // After a Challenging and a Brutal win of three kills each, the objective is complete
            // and the count stands at its target of 5.
            Assert.True(master.HandleGameAction(won(DifficultyType.Brutal), realm));
            Assert.Equal(5, master.ProgressCount1);
            // An objective with a secondary goal is complete only when both counts reach the target.
            Assert.False(Build(null, "", T(ClientRealmStateSerializationToken.MasterTypeObjective) + " v,Surveyor,HaveVeryHighAndVeryLowCells,5,5,0\n").ActiveMasterObjective.IsComplete);
        }

        [Fact]
        public void NeighboursBonusFromAdjacentBuildings()
        {
            var realm = Build();
            // (3, 4) borders the castle at (4, 4).
            GridCell site = realm.HexGrid.GetCell(3, 4);
            int value;
            HashSet<GridCell> contributors;
            // Barracks next to the castle would get a unit attack bonus of 1, with the castle
            // counted as a contributor.
            Assert.Equal(NeighboursBonusType.UnitAttackBonus, NeighboursBonus.Calculate(site, GridCellType.Barracks, out value, out contributors));
            Assert.Equal(1, value);
            Assert.Contains(realm.HexGrid.GetCell(4, 4), contributors);

            var slums = new List<string>();
            // Every grass neighbour of (3, 4) becomes unwalled slums; the castle neighbour is
            // Base, not grass, and stays.
            foreach (GridCell neighbour in site.Neighbours)
            {
                if (neighbour.CellType == GridCellType.Grass)
                {
                    slums.Add(Cell(neighbour.X, neighbour.Y, GridCellType.Slums, " I 0 False 0 N None 4 4 False 0 0 0 E"));
                }
            }
            realm = Build(null, "", "", slums.ToArray());
            site = realm.HexGrid.GetCell(3, 4);
            // Church surrounded by slums gets an order cooldown bonus of 5.
            Assert.Equal(NeighboursBonusType.OrderCooldownBonus, NeighboursBonus.Calculate(site, GridCellType.Church, out value, out contributors));
            Assert.Equal(5, value);
            int[] potential;
            Assert.Equal(NeighboursBonusType.OrderCooldownBonus, NeighboursBonus.PotentialBonuses(site, GridCellType.Church, out potential));
            // Three possible bonus values for a church on that site: 2, 5 and 10.
            Assert.Equal(new[] { 2, 5, 10 }, potential);
        }

        [Fact]
        public void GatedContentLocksAndUnlocks()
        {
            var realm = Build();
            // Market is gated behind the third honour level from Battle.
            Assert.False(realm.GatedContent.IsUnlocked(GridCellType.Market));
            int level;
            Assert.Equal(LocalizedStringID.Unlock_Requirement_Honour, realm.GatedContent.UnlockRequirementsInfo(GatedContentType.Market, out level));
            Assert.Equal(3, level);
            Assert.False(PlayerActionEvaluator.EvaluateConstructionAction(realm, realm.HexGrid.GetCell(3, 4), GridCellType.Market).CanPerform);

            // GatedContent section lists two unlocked items, Market and HeroOfTheDecadeMale.
            realm = Build(null, "", T(ClientRealmStateSerializationToken.GatedContent) + " 2 Market HeroOfTheDecadeMale 0\n");
            Assert.True(realm.GatedContent.IsUnlocked(GridCellType.Market));
            Assert.True(realm.GatedContent.IsUnlocked(GatedContentType.HeroOfTheDecadeMale));
            // Once unlocked, the market is affordable from the start resources, so no error
            // remains.
            Assert.Equal("No error", PlayerActionEvaluator.EvaluateConstructionAction(realm, realm.HexGrid.GetCell(3, 4), GridCellType.Market).FirstError);
        }

        [Fact]
        public void QuestsAreReadAndJudgeTheRealm()
        {
            var battle = Battle();
            battle.Missions = new[] { new BattleSystemSetup.MissionSetup { Name = "M1", NameStringID = "M1_Name" } };
            battle.Quests = new BattleSystemSetup.QuestSetup[3];
            for (int i = 0; i < 3; i++)
            {
                // Three quests, each worth 40 and asking for mission M1 twice.
                battle.Quests[i] = new BattleSystemSetup.QuestSetup { Name = "Q" + i, NameStringID = "Q" + i + "_Name", CompletionReward = 40, MissionNames = new[] { "M1" }, MissionRepeats = new[] { 2 } };
            }
            // Battle quest state names the third quest by its name string. (6, 6) becomes a tomb
            // with no structure states, for DiscoverTomb below.
            var realm = Build(battle, "", T(ClientRealmStateSerializationToken.BattleQuestSystem) + " Q2_Name 1 False True 2\n", Cell(6, 6, GridCellType.Tomb, " E"));

            // The realm quests (read here, after the frames: the quest panel's list has no art): King's
            // Path stage, then each quest by name with its progress.
            ClientRealmQuests quests = realm.RealmQuests;
            // Initialise reads King's Path stage 2, a true advanced flag, one quest, and then that
            // quest by name with its progress.
            quests.Initialise(new StringReader("2 True 1 Realm_Level6_Quest2 1 True False 4"));
            Assert.Equal(2, quests.KingsPathStage);
            Assert.True(quests.KingsPathAdvanced);
            ActiveQuestObjectivesSet army = Assert.Single(quests.ActiveQuests);
            Assert.True(army.RewardsPending);
            Assert.Equal(4, army.Objectives[0].Counter);
            Assert.Equal(QuestObjectiveType.HaveUnitsInArmy, army.Objectives[0].Type);
            // Name that no quest has makes Initialise throw InvalidDataException rather than skip
            // it.
            Assert.Throws<InvalidDataException>(() => quests.Initialise(new StringReader("0 False 1 NoSuchQuest 1 False False 0")));
            // No objective set in the main quest line may hold a null objective.
            Assert.DoesNotContain(MainQuestLineObjectiveSets.ObjectivesSets, set => Array.IndexOf(set.Objectives, null) >= 0);

            // The battle quests: the third, complete, with its reward; so three are done.
            Assert.Equal(40, realm.BattleQuests.ActiveBattleQuest.Rewards[0].Amount);
            Assert.True(realm.BattleQuests.ActiveBattleQuest.Complete);

            // A "Have" objective judges the realm when it becomes active.
            Func<QuestObjectiveType, object[], bool> starts = (type, data) => new ActiveQuestObjective(QuestObjective.Create("q", type, data)).OnBecameActive(realm);
            // Realm is at level 2, so a target of 2 is met and a target of 3 isn't.
            Assert.True(starts(QuestObjectiveType.HaveReachedLevel, new object[] { 2 }));
            Assert.False(starts(QuestObjectiveType.HaveReachedLevel, new object[] { 3 }));
            Assert.True(starts(QuestObjectiveType.HaveCompletedBattleQuests, new object[] { 3 }));
            // Only one region is open, so this objective isn't met when it starts.
            Assert.False(starts(QuestObjectiveType.HaveOpenedRegion, new object[] { 1 }));
            Assert.True(starts(QuestObjectiveType.HaveReachedPVPRank, new object[] { 12 }));
            // Rank 12 meets a target of 12 but not 11, so a lower number is a higher rank.
            Assert.False(starts(QuestObjectiveType.HaveReachedPVPRank, new object[] { 11 }));
            // Tomb cell at (6, 6) makes DiscoverTomb met on activation.
            Assert.True(starts(QuestObjectiveType.DiscoverTomb, new object[0]));
            Assert.True(starts(QuestObjectiveType.HaveActiveBuildings, new object[] { GridCellType.Base, 1 }));
            // Castle is an active Base, but its tier-1 states don't reach rank 2.
            Assert.False(starts(QuestObjectiveType.HaveBuildingsOfRank, new object[] { GridCellType.Base, 2 }));
            // Only one market exists, so two aren't met.
            Assert.False(starts(QuestObjectiveType.HaveBuildings, new object[] { GridCellType.Market, 2 }));
        }

        [Fact]
        public void QuestObjectivesProgressFromGameActionsAndReadBack()
        {
            var realm = Build();
            GridCell grass = realm.HexGrid.GetCell(3, 5);
            var tributes = new ActiveQuestObjective(QuestObjective.Create("Realm_Level43_Quest2", QuestObjectiveType.PayRaiderInvaderTributes, 2));
            // Prospect action doesn't count toward tributes.
            Assert.False(tributes.HandleGameAction(new GameActionProspectCompleted(1), null, realm));
            Assert.False(tributes.HandleGameAction(new GameActionInvaderTributePaid(grass, null), null, realm));
            // Second tribute reaches the target of 2 and completes the objective.
            Assert.True(tributes.HandleGameAction(new GameActionInvaderTributePaid(grass, null), null, realm));
            // Objective read back is created with another instruction and no count. Complete,
            // Counter and Instruction all come from the serialised text.
            var readBack = new ActiveQuestObjective(QuestObjective.Create("x", QuestObjectiveType.PayRaiderInvaderTributes), new StringReader(tributes.Serialize()));
            Assert.True(readBack.Complete);
            Assert.Equal(2, readBack.Counter);
            Assert.Equal("Realm_Level43_Quest2", readBack.Instruction);

            // Battles count above the tutorial's difficulty.
            Func<DifficultyType, GameActionBattleResult> won = difficulty => new GameActionBattleResult(new CompletedBattleInfo { PlayerWon = true, Difficulty = difficulty }, null, 0);
            var battles = new ActiveQuestObjective(QuestObjective.Create("q", QuestObjectiveType.WinNumberOfBattles, 2));
            battles.HandleGameAction(won(DifficultyType.TutorialWin), null, realm);
            battles.HandleGameAction(won(DifficultyType.Easy), null, realm);
            // TutorialWin isn't counted and Easy is, so the count is 1.
            Assert.Equal(1, battles.Counter);

            var craft = new ActiveQuestObjective(QuestObjective.Create("q", QuestObjectiveType.CraftItems, 1));
            Assert.False(craft.HandleGameAction(new GameActionCraftingStepCompleted(null, new CraftingItem { CurrentStageIndex = 2 }, "", CraftingQualityType.Good, null), null, realm));
            // Crafting step at stage index 2 doesn't complete the craft objective; one at index 5
            // does.
            Assert.True(craft.HandleGameAction(new GameActionCraftingStepCompleted(null, new CraftingItem { CurrentStageIndex = 5 }, "", CraftingQualityType.Good, null), null, realm));
            var exchange = new ActiveQuestObjective(QuestObjective.Create("q", QuestObjectiveType.PerformExchange, 10));
            Assert.False(exchange.HandleGameAction(new GameActionCurrencyExchange(ResourceType.Gold, 50), null, realm));
            // Exchanging 50 gold doesn't complete the exchange objective of 10; exchanging 50 wood
            // does.
            Assert.True(exchange.HandleGameAction(new GameActionCurrencyExchange(ResourceType.Wood, 50), null, realm));
            var clear = new ActiveQuestObjective(QuestObjective.Create("q", QuestObjectiveType.Clear, 3, 5));
            // Clearing ruins doesn't complete this Clear objective.
            Assert.False(clear.HandleGameAction(new GameActionClearComplete(grass, GridCellType.Ruins), null, realm));
        }

        [Fact]
        public void StructureStatesAreReadFromTheirCells()
        {
            // States in the key's tokens: common (direction 4, burnt), collector (range 3, idle),
            // propagator 770, path (mask 5), extractable (gold 30 of 50) and town building
            // (LastStand, no castle, skilled workers 1, 2 and 3).
            var realm = Build(null, "", "", Cell(3, 5, GridCellType.Farm, " F 4 -1 -1 True J 3 True L 770 O True 5 H Gold 30 50 N LastStand -1 -1 True 1 2 3 E"));
            GridCell farm = realm.HexGrid.GetCell(3, 5);
            SharedStructure structure = farm.Structure;
            Assert.Equal(4, structure.Common.Direction);
            Assert.True(farm.IsBurnt);
            // Collected resource comes from the farm's setup (food), since the collector's line
            // only carries range and idle.
            Assert.Equal(ResourceType.Food, structure.Collector.CollectedResource);
            Assert.Equal(3, farm.CollectionRange);
            Assert.True(farm.ShowIdle);
            // 770 written in decimal is 0x302.
            Assert.Equal(0x302, structure.Propagator.PropagationRange);
            Assert.Equal(5, structure.Path.ExplicitConnectionMask);
            Assert.Equal(30, structure.Extractable.ExtractableResourceValue);
            Assert.Equal(50, structure.Extractable.MaxExtractableResourceValue);
            // Castle position -1 -1 leaves the town building without a castle cell.
            Assert.Null(structure.TownBuilding.TownCastleCell);
            Assert.Equal(PowerType.LastStand, structure.GetPower());
            Assert.Equal(new[] { 1, 2, 3 }, structure.TownBuilding.SkilledWorkersRequired);

            // A new deposit starts full, at a value drawn within its setup's range.
            var deposit = new ExtractableState();
            // Random is seeded with 1, so the drawn value is the same on every run.
            deposit.Initialise(null, new ExtractableSetup(realm.GetStructureSetup(GridCellType.StoneDeposit)), new Random(1));
            Assert.Equal(ResourceType.Stone, deposit.ExtractableResource);
            Assert.InRange(deposit.ExtractableResourceValue, 10, 12);
            Assert.Equal(deposit.ExtractableResourceValue, deposit.MaxExtractableResourceValue);
        }

        [Fact]
        public void WaterAtTheMapBorderIsRendered()
        {
            // Water at (7, 3) and (7, 2), unlocked by the realm box: (7, 3) has no east neighbour.
            string water = (char)ClientHexGridSerializationToken.Cell + " 7 {0} " + (int)GridCellType.Grass + " 2 3 0 2 0 " + (int)MobileType.None + " 0 " + (int)MasterType.None + " " + (int)UnitType.None + "\n";
            // ManualLocks line goes right after (7, 3)'s cell line, inside the grid, and unlocks
            // both water cells.
            var realm = Build(null, "", "", string.Format(water, 3) + (char)ClientHexGridSerializationToken.ManualLocks + " { 7 3 Unlocked 7 2 Unlocked }\n", string.Format(water, 2));
            Assert.True(realm.HexGrid.GetCell(7, 3).HasWater);
        }

        [Fact]
        public void ServerWritersAreReadBackByClientReaders()
        {
            var realm = Build();
            // Worker on the market with the castle as its source cell, rushed, and 3 as its last
            // value.
            var worker = new CellAction(realm, CellActionType.WorkerLifetime, CellActionLayer.None, 600f, TimerType.Single, realm.HexGrid.GetCell(5, 4), realm.HexGrid.GetCell(4, 4), true, 3);
            // Pledging at (4, 4) with a count of 3, plus the worker, on a realm whose resources
            // are 1 to 7.
            var server = Build(null, "",
                T(ClientRealmStateSerializationToken.Resources) + " Food 1 Stone 2 Silver 3 Wood 4 CraftingMaterial 5 SilverBracelets 6 Gold 7\n" +
                T(ClientRealmStateSerializationToken.Pledging) + " 4 4 3\n" +
                T(ClientRealmStateSerializationToken.NonExclusiveCellActions) + " 1 1 " + worker.Serialize(false) + "\n");
            // Writers are called by reflection on the server realm. The worker delta is taken once
            // here, so the next call sees no change.
            string resources = Write(server, "SerializeResources", true), pledging = Write(server, "SerializePledging"), workers = Write(server, "SerializeClientNonExclusiveCellActions", false);
            // Nothing changed since that delta, so none is sent.
            Assert.Null(Write(server, "SerializeClientNonExclusiveCellActions", false));

            // Client realm reads only the written strings, so each assert below checks that a
            // writer's output and a reader agree.
            var client = Build(null, "",
                T(ClientRealmStateSerializationToken.Resources) + " " + resources + "\n" +
                T(ClientRealmStateSerializationToken.Pledging) + " " + pledging + "\n" +
                T(ClientRealmStateSerializationToken.NonExclusiveCellActions) + " " + workers);
            Assert.Equal(server.GetPlayerResources(), client.GetPlayerResources());
            Assert.Same(client.HexGrid.GetCell(4, 4), client.PledgingChurchCell);
            Assert.Equal(3, client.PledgeCount);
            CellAction read = Assert.Single(client.GetCellActions(client.HexGrid.GetCell(5, 4), CellActionType.WorkerLifetime));
            Assert.Same(client.HexGrid.GetCell(4, 4), read.SourceCell);
            Assert.True(read.Rushed);

            // Server saves write names and True/False, and read back the same.
            var reader = new StringReader(read.Serialize(true));
            Assert.Equal("WorkerLifetime", reader.ReadWord());
            // Reading that save and writing it again gives the same text.
            Assert.Equal(read.Serialize(true), new CellAction(client, CellActionType.WorkerLifetime, reader, true).Serialize(true));
        }

        [Fact]
        public void StringsAreLookedUpInEachLanguage()
        {
            var expected = new Dictionary<Language, string[]>
            {
                { Language.English, new[] { "Church", "Peasant leaves in {0}" } },
                { Language.French, new[] { "Église", "Le paysan partira dans {0}" } },
                { Language.German, new[] { "Kirche", "Arbeiter geht in {0}" } },
                { Language.Spanish, new[] { "Iglesia", "El campesino se irá en {0}" } },
            };
            // Each of the four languages is checked for a plain name and a message with a {0}
            // placeholder, by both ID and key.
            foreach (var language in expected)
            {
                var strings = new LanguageManager(language.Key, null);
                Assert.Equal(language.Value[0], strings.GetLocalizedString(LocalizedStringID.Church_Name));
                Assert.Equal(language.Value[1], strings.GetLocalizedString("Worker_Message_Age"));
            }

            // With no language, known keys fall back to English. Keys only in the server's
            // dictionary come from it, and any other key, digits included, is returned as it is.
            var manager = new LanguageManager(Language.None, new Dictionary<string, string> { { "Quest_Name", "Server text" } });
            Assert.Equal("Church", manager.GetLocalizedString("Church_Name"));
            Assert.Equal("Server text", manager.GetLocalizedString("Quest_Name"));
            Assert.Equal("M12_Mission", manager.GetLocalizedString("M12_Mission"));
            Assert.Equal("3", manager.GetLocalizedString("3"));
            // Language can be changed on an existing manager.
            manager.Language = Language.German;
            Assert.Equal("Kirche", manager.GetLocalizedString(LocalizedStringID.Church_Name));
            // Undefined string ID comes back as its number.
            Assert.Equal("-5", manager.GetLocalizedString((LocalizedStringID)(-5)));
        }

        [Fact]
        public void TimesAreFormattedAndParsed()
        {
            // 3725 seconds is 1 hour, 2 minutes and 5 seconds.
            Assert.Equal("01:02:05", TimeHelpers.FormatTime(3725));
            // 90125 = 86400 + 3600 + 120 + 5: with these flags, the output is days, hours and
            // minutes, with the 5 seconds left out.
            Assert.Equal("1:01:02", TimeHelpers.FormatTime(90125, true, false));
            // "1:02:03" is read as days, hours and minutes: 86400 + 7200 + 180 = 93780.
            Assert.Equal(93780, TimeHelpers.TimeToSeconds("1:02:03"));
            Assert.Equal(0, TimeHelpers.TimeToSeconds(null));
            // Assert.Throws needs the exact type, so a malformed part throws SystemException
            // itself, not a subclass.
            Assert.Throws<SystemException>(() => TimeHelpers.TimeToSeconds("1:x"));
            int days, hours, minutes, seconds;
            TimeHelpers.GetTimeFractions(90125f, out days, out hours, out minutes, out seconds);
            Assert.Equal(new[] { 1, 2, 2, 5 }, new[] { days, hours, minutes, seconds });
        }
    }
}
