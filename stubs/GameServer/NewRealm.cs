// Part of the stand-ins for the game's servers (stubs/GameServer), not their code: the realm box stand-in's
// small new realm, as the three packets the client builds its realm from (ClientRealm.ProcessServerMessage):
// ClientTuning (the tuning sections, ended by ClientTuningEnd), ClientRealm (mode, crest, size, setups,
// regions) and ClientRealmState (one-character tokens, ClientRealmStateSerializationToken, each followed by
// its data, ended by ClientRealmStateEnd). Values are written with the project's own writers where it has
// them (CrestConfig, PortraitConfig, MilitaryConfig, PVPRank, EventTimer, AvatarSettings, BattleSystemSetup,
// CameraBorders, ConstructionCost, ActiveQuestObjective) and in the formats its readers take where it doesn't.
// The realm is a 32 x 16 meadow in two regions, the first open, with the lord's army in it. What a new
// player's realm starts with by the tutorial script (TutorialCommandSequence: the castle it selects at (4,7)
// and builds the town around) and the construction rules (town buildings go next to a castle): the castle,
// its town settings, the first quests of the main quest line (MainQuestLineObjectiveSets) and one raider
// camp raiding, whose battle the realm box gives as it gives a mission's; while the tutorial runs, the cells
// its script has and its orders change (RealmTutorial.Cell); past the tutorial, sheep grazing, an enemy
// tower joined to the castle by a road and, for a lord of a higher level, a barracks with a master to assign.
// By the stand-in's settings (ReturningLordState), a lord back in his realm: his battle quest, his login day's
// rewards and chest. Past the tutorial, a second town whose buildings open their panels (RealmBuildings). The
// costs, times, rates and modifiers are the stand-in's own small numbers, not the game's tuning. What a lord back
// in his realm has completed: RealmCompleted.
using System.Collections.Generic;
using System.IO;
using System.Text;
using KingdomsRealm;

namespace KingdomsGameServer
{
	public static class NewRealm
	{
		public const int Width = 32;
		public const int Height = 16;
		/// <summary>Cells across and down one region: two regions side by side. The open one's cells (1,3) to
		/// (14,14) are unlocked (GridCell.UpdateLock: not at the map's edge, the first three rows or next to a
		/// closed region), the tutorial script's places among them.</summary>
		public const int RegionCells = 16;
		public const SeasonType Season = SeasonType.Summer;
		const int SeasonSeconds = 3 * 24 * 3600;

		/// <summary>The castle, where the tutorial script has it.</summary>
		public const int CastleX = 4, CastleY = 7;
		/// <summary>The raider camp, where the tutorial script spawns its camp.</summary>
		public const int RaidersX = 12, RaidersY = 9;
		/// <summary>A quarry, away from the town and the tutorial's places: a structure a new lord may act on.</summary>
		public const int QuarryX = 13, QuarryY = 4;
		/// <summary>The camp's mission (ClientRaiderCampStructure.Mission: "Raider" and the invader value's top
		/// byte): the stand-in's first mission under this name.</summary>
		public const string RaidersMission = "Raider0";
		const int RaidersTribute = 40, RaidersLootPercent = 10, RaidingSeconds = 24 * 3600;

		// The realm's content beyond the town, on cells the other flows leave alone (the tutorial's realm has none
		// of it): a flock of sheep grazing; an enemy tower, joined to the castle by a road; and a lord's level,
		// the stand-in's setting GAMESERVER_LORDLEVEL (unset: 1). From the level that unlocks a master (the
		// fourth, HonorLevelUnlocks) the lord has what the levels unlocked, the masters among them assignable (their
		// demands met; the fifth level's not: RealmCompleted), and the barracks the tutorial builds beside the castle,
		// where the overseer may go.
		internal static readonly int LordLevel = int.Parse(System.Environment.GetEnvironmentVariable("GAMESERVER_LORDLEVEL") ?? "1");
		/// <summary>The lord's honour: the least of his level's (every lord's, as the realm state says).</summary>
		public static int LordHonour { get { return StandInBattle.SystemSetup().HonorLevelRewards[LordLevel - 1].RequiredHonor; } }
		public const int GrazerX = 7, GrazerY = 11;
		public const int TowerX = 2, TowerY = 10;
		public const int BarracksX = 3, BarracksY = 7;
		/// <summary>The road from the castle to the tower, straight: each cell and the sides it is joined on (bit n
		/// for side n, GridCell.GetNeighbourPosition), back (5) and on (2).</summary>
		static readonly int[][] ms_road = { new[] { 3, 8, 1 << 5 | 1 << 2 }, new[] { 3, 9, 1 << 5 | 1 << 2 } };
		/// <summary>The tower's tribute for opening the next region (the stand-in's own).</summary>
		static readonly ConstructionCost ms_towerTribute = new ConstructionCost(0, 200, 100, 50, 50);

		/// <summary>The content the lord has unlocked: the first honour level's and those of the levels reached.</summary>
		internal static List<GatedContentType> Unlocked()
		{
			List<GatedContentType> unlocked = new List<GatedContentType> { GatedContentType.Missions };
			for (int level = 2; level <= LordLevel && level - 2 < HonorLevelUnlocks.Length; level++)
				unlocked.AddRange(HonorLevelUnlocks[level - 2]);
			return unlocked;
		}

		/// <summary>The masters whose content is unlocked and whose demands are met (all but RealmCompleted's).</summary>
		static List<MasterType> Masters()
		{
			return Unlocked().ConvertAll(GatedContent.ContentToMasterType).FindAll(master => master != MasterType.None && master != RealmCompleted.DemandsNotMet);
		}

		/// <summary>The content's cells: type, mobile and states, as Cell writes them (the structures' as the
		/// castle's: facing side 0, no tower or camp, then inspected; tier 0, whole, no pledges).</summary>
		static void ContentCell(int x, int y, ref GridCellType type, ref MobileType mobile, ref string states)
		{
			string common = " " + (char)ClientHexGridSerializationToken.Common + " 0 -1 -1 ";
			string whole = " " + (char)ClientHexGridSerializationToken.Constructable + " 0 False 0";
			string end = " " + (char)ClientHexGridSerializationToken.StatesEnd;
			if (x == GrazerX && y == GrazerY)
			{
				// Sheep: no previous cell, a flock of 3 of 6.
				mobile = MobileType.Sheep;
				states = " " + (char)ClientHexGridSerializationToken.Common + " " + new CommonMobileState().Serialize(false) +
					(char)ClientHexGridSerializationToken.Grazer + " " + new GrazerState { GrazerType = GrazerType.Sheep, GroupSize = 3, MaxGroupSize = 6 }.Serialize(false) +
					(char)ClientHexGridSerializationToken.StatesEnd;
			}
			else if (x == TowerX && y == TowerY)
			{
				// The tower, already inspected (else the realm pans to it at the start).
				type = GridCellType.EnemyTower;
				states = common + "True" + end;
			}
			foreach (int[] road in ms_road)
				if (x == road[0] && y == road[1])
				{
					// A road, connected to the castle (the path state: connected, the sides joined).
					type = GridCellType.Path;
					states = common + "False" + whole + " " + (char)ClientHexGridSerializationToken.Path + " True " + road[2] + end;
				}
			if (x == BarracksX && y == BarracksY && Masters().Count > 0)
			{
				// A town building of the castle's town: no power, its castle, no walls, no skilled workers needed.
				type = GridCellType.Barracks;
				states = common + "False" + whole + " " + (char)ClientHexGridSerializationToken.TownBuilding + " " + PowerType.None + " " + CastleX +
					" " + CastleY + " False 0 0 0" + end;
			}
		}

		/// <summary>The construction menu's buildings and terrain works (ConstructionOptionsPanel's pages)
		/// with their costs: silver, food, stone, wood. The buildings (all but the last five) have upgrade
		/// costs too.</summary>
		static readonly object[][] ms_costs =
		{
			new object[] { GridCellType.Base, 300, 0, 100, 100 },
			new object[] { GridCellType.Tavern, 60, 0, 10, 20 },
			new object[] { GridCellType.Market, 80, 0, 20, 30 },
			new object[] { GridCellType.Blacksmith, 60, 0, 20, 20 },
			new object[] { GridCellType.Slums, 20, 0, 0, 10 },
			new object[] { GridCellType.Houses, 40, 0, 0, 20 },
			new object[] { GridCellType.Mansions, 100, 0, 40, 40 },
			new object[] { GridCellType.Farm, 20, 0, 0, 10 },
			new object[] { GridCellType.WoodCutter, 20, 10, 0, 0 },
			new object[] { GridCellType.Quarry, 30, 0, 0, 20 },
			new object[] { GridCellType.SheepFarm, 30, 0, 0, 10 },
			new object[] { GridCellType.CattleFarm, 40, 0, 0, 20 },
			new object[] { GridCellType.Harbour, 40, 0, 0, 30 },
			new object[] { GridCellType.Barracks, 50, 0, 20, 20 },
			new object[] { GridCellType.ArcheryRange, 50, 0, 0, 30 },
			new object[] { GridCellType.Stables, 60, 0, 10, 30 },
			new object[] { GridCellType.KnightsQuarters, 100, 0, 40, 40 },
			new object[] { GridCellType.Workshop, 60, 0, 20, 30 },
			new object[] { GridCellType.Church, 80, 0, 40, 0 },
			new object[] { GridCellType.VikingBarracks, 80, 0, 0, 40 },
			new object[] { GridCellType.Path, 5, 0, 5, 0 },
			new object[] { GridCellType.Bridge, 20, 0, 0, 20 },
			new object[] { GridCellType.Dam, 10, 0, 20, 0 },
			new object[] { GridCellType.Raising, 10, 5, 0, 0 },
			new object[] { GridCellType.Lowering, 10, 5, 0, 0 },
		};
		const int TerrainWorks = 5;

		public static CrestConfig Crest { get { return CrestConfig.CreateDefaultSetup(); } }

		/// <summary>A construction's cost (ms_costs), upgrade tiers 1 and 2 costing two and three times as much.</summary>
		static ConstructionCost Cost(object[] entry, int times)
		{
			return new ConstructionCost(0, times * (int)entry[1], times * (int)entry[2], times * (int)entry[3], times * (int)entry[4]);
		}

		/// <summary>The tuning sections (ClientRealm.DeserializeTuningParameters).</summary>
		public static string ClientTuning()
		{
			StringBuilder text = new StringBuilder();
			text.Append(RealmServerMessageType.ClientTuning).Append('\n');
			BattleSystemSetup setup = StandInBattle.SystemSetup();
			setup.SeasonModifiers = SeasonModifiers();
			// A won duel's silver at each rank (rank 1 first; the post-battle panel's reward), the stand-in's own.
			setup.PVPSilverRewards = new int[PVPRank.LowestRank];
			for (int rank = 0; rank < setup.PVPSilverRewards.Length; rank++) setup.PVPSilverRewards[rank] = 250 - 10 * rank;
			// The heroes tables' gold prizes for the first three places (the heroes panel's tables), the stand-in's own.
			setup.HOTDGoldRewards = new[] { 100, 50, 25 };
			// The raider camp's mission and the tutorial's battle at the camp: the stand-in's first mission again,
			// under their names.
			BattleSystemSetup.MissionSetup raiders = StandInBattle.SystemSetup().Missions[0];
			raiders.Name = RaidersMission;
			BattleSystemSetup.MissionSetup tutorial = StandInBattle.SystemSetup().Missions[0];
			tutorial.Name = StandInBattle.TutorialMission;
			setup.Missions = new List<BattleSystemSetup.MissionSetup>(setup.Missions) { raiders, tutorial }.ToArray();
			// Each master's details, which the realm asks of every structure, and what the master demands before
			// he comes (the masters panel shows it); none but the overseer goes into a building here.
			setup.MasterTypeDetails = new BattleSystemSetup.MasterDetails[(int)MasterType.Count];
			for (int master = 0; master < setup.MasterTypeDetails.Length; master++)
				setup.MasterTypeDetails[master] = new BattleSystemSetup.MasterDetails { MasterType = (MasterType)master, LegalBuildings = new GridCellType[0],
					EffectValue = 10, Objective = RealmCompleted.Demand() };
			// The overseer raises a military building's rank (his effect's text): he may go into those of the town.
			setup.MasterTypeDetails[(int)MasterType.Overseer].LegalBuildings = new[] { GridCellType.Barracks, GridCellType.ArcheryRange, GridCellType.Stables, GridCellType.KnightsQuarters };
			// The first honour level opens the missions (the first realm quests ask for a won mission); the
			// honour levels from the second unlock the gated buildings and the crest, quest battles, masters,
			// duels and the outposts, a few a level.
			setup.HonorLevelRewards[0].ContentRewards = new[] { GatedContentType.Missions };
			GatedContentType[][] unlocks = HonorLevelUnlocks;
			for (int level = 1; level < setup.HonorLevelRewards.Length && level <= unlocks.Length; level++)
				setup.HonorLevelRewards[level].ContentRewards = unlocks[level - 1];
			PanelSettings(setup);
			setup.Quests = BattleQuests();
			RealmBuildings.CraftingSettings(setup);
			text.Append("BattleSystemSettings\n").Append(BattleSystemSetup.Serialize(setup)).Append('\n');

			// Demolish time factors, then the construction costs, the upgrade costs (a line a tier) and the
			// grazers' costs, each count on its own line; a cost line is the type and the cost's words.
			StringWriter costs = new StringWriter();
			costs.Write("ConstructionCosts\n1\n0.5\n" + ms_costs.Length + "\n");
			foreach (object[] entry in ms_costs)
			{
				costs.Write(entry[0] + " ");
				Cost(entry, 1).Serialize(costs);
				costs.Write('\n');
			}
			costs.Write(ms_costs.Length - TerrainWorks + "\n");
			for (int i = 0; i < ms_costs.Length - TerrainWorks; i++)
				for (int tier = 1; tier <= 2; tier++)
				{
					costs.Write(ms_costs[i][0] + " ");
					Cost(ms_costs[i], tier + 1).Serialize(costs);
					costs.Write('\n');
				}
			costs.Write("2\n");
			foreach (MobileType grazer in new[] { MobileType.Sheep, MobileType.Cattle })
			{
				costs.Write(grazer + " ");
				new ConstructionCost(0, 20, 10, 0, 0).Serialize(costs);
				costs.Write('\n');
			}
			text.Append(costs);

			// Seconds by tier and season: a minute, two and four, whatever the season.
			text.Append("ConstructionTimes\n").Append(ms_costs.Length).Append('\n');
			foreach (object[] entry in ms_costs)
			{
				text.Append(entry[0]);
				for (int tier = 0; tier < 3; tier++)
					for (int season = 0; season < (int)SeasonType.Count; season++)
						text.Append(' ').Append(60 << tier);
				text.Append('\n');
			}
			// By the number of markets: the common resources' rates, then gold's (the first word is
			// read and dropped).
			text.Append("MarketExchangeRates\n3 3 50 60 70 20 25 30\n");
			text.Append("FullSkilledWorkerBonuses\n3 Market 10 Tavern 10 Blacksmith 10\n");
			// Gold to finish early by seconds left.
			text.Append("SpeedupCosts\n3 60 1 3600 5 86400 20\n");
			text.Append(RealmBuildings.ChurchPledgeValues);
			text.Append("DuelValues\n").Append(RealmBox.FriendlyDuelAnswerSeconds).Append('\n');
			text.Append(RealmServerMessageType.ClientTuning).Append("End\n");
			return text.ToString();
		}

		/// <summary>The store's gold packs' gold, in ShopItemType order (a completed purchase gives it too).</summary>
		public static readonly int[] PackGold = { 500, 450, 950, 2000, 5500, 12000 };

		/// <summary>What the realm's panels read of the settings: the gold prices (the lord's portrait and crest
		/// parts free but two, RealmProgress), the store's gold packs, the court advisors' days and the outpost's ships.</summary>
		static void PanelSettings(BattleSystemSetup setup)
		{
			setup.GoldCosts = new int[(int)GoldCostType.Count];
			setup.GoldCosts[(int)GoldCostType.Speedup] = 1;
			setup.GoldCosts[(int)GoldCostType.GoldconvertiontoSC] = 10;
			setup.GoldCosts[(int)GoldCostType.Heal1Unit] = 2;
			setup.GoldCosts[(int)GoldCostType.Advisor1Day] = 5;
			setup.GoldCosts[(int)GoldCostType.Advisor7Day] = 25;
			setup.GoldCosts[(int)GoldCostType.Advisor30Day] = 80;
			setup.GoldCosts[(int)GoldCostType.AstrologerCard] = 20;
			RealmProgress.UnlockCosts(setup);
			setup.ShopPackages = new BattleSystemSetup.ShopPackageSetup[PackGold.Length];
			for (int pack = 0; pack < PackGold.Length; pack++)
				setup.ShopPackages[pack] = new BattleSystemSetup.ShopPackageSetup { GoldAmount = PackGold[pack], CostCentsInUsd = 99 + 200 * pack, CostCentsInGbp = 79 + 160 * pack, CostCentsInEur = 89 + 180 * pack };
			setup.AdvisorDurations = new[] { 24 * 3600, 7 * 24 * 3600, 30 * 24 * 3600 };
			// The outpost's map (the realm box's outpost is map 0): its ships' gold costs and the prizes' percentages.
			setup.OutpostSettings = new BattleSystemSetup.OutpostSetup { ResourceCap = 1000, RewardPercentages = new[] { 300, 200, 150, 120, 100 },
				MapSetups = new[] { new BattleSystemSetup.OutpostSetup.OutpostMapSetup { MapName = "Outpost0", SceneName = "Outpost0", Season = Season,
					StartResources = new ConstructionCost(), ShipmentDesc = new ConstructionCost(0, 0, 100, 50, 50), ShipCosts = new[] { 10, 25, 50 } } } };
		}

		/// <summary>The seasons change nothing here: every modifier is 100 percent.</summary>
		static BattleSystemSetup.SeasonModifiersSetup SeasonModifiers()
		{
			BattleSystemSetup.SeasonModifiersSetup modifiers = new BattleSystemSetup.SeasonModifiersSetup();
			foreach (int[] bySeason in new[] { modifiers.CropGrowthTimeModifiers, modifiers.TreeGrowthTimeModifiers, modifiers.GrassGrowthTimeModifiers,
				modifiers.TavernProductionTimeModifiers, modifiers.BlacksmithProductionTimeModifiers, modifiers.QuarryCollectionTimeModifiers,
				modifiers.ConstructionTimeModifiers, modifiers.ButcherCattleModifiers })
			{
				for (int season = 0; season < bySeason.Length; season++)
					bySeason[season] = 100;
			}
			return modifiers;
		}

		public static string ClientRealm(Account account)
		{
			StringBuilder text = new StringBuilder();
			text.Append(RealmServerMessageType.ClientRealm).Append('\n');
			// The mode, the unlock flag and the portrait share a line; the crest has its own.
			text.Append(RealmModeType.Normal).Append(' ').Append(false).Append(' ')
				.Append(PortraitConfig.Serialize(PortraitConfig.CreateDefaultSetup(true))).Append('\n');
			text.Append(CrestConfig.Serialize(Crest)).Append('\n');
			text.Append(Width).Append(' ').Append(Height).Append(' ').Append(RegionCells).Append(' ').Append(RegionCells).Append(' ')
				.Append(CurrencyType.None).Append('\n');
			// No mobile setups; the structure setups of the castle, of the quarry, whose spacing the
			// construction rules take from its collection range, and of its deposits; of the market and the
			// blacksmith, whose production the realm reads (RealmBuildings); the grass's system
			// manager setup (the cell info reads its regrowth), the base setup's: nothing spawns or grows.
			// While the tutorial runs, the setups of the other structures its script has and builds too (the
			// woodcutter's collectors fell wood).
			List<GridCellType> tutorial = RealmTutorial.Structures(account);
			tutorial.RemoveAll(type => type == GridCellType.Quarry || type == GridCellType.Market || type == GridCellType.Blacksmith);
			text.Append("0\n").Append(9 + tutorial.Count).Append('\n');
			foreach (GridCellType type in tutorial)
				text.Append(type).Append(' ').Append(StructureSetup(2, type == GridCellType.WoodCutter ? ResourceType.Wood : ResourceType.None)).Append('\n');
			text.Append(GridCellType.Base).Append(' ').Append(StructureSetup(2, ResourceType.None)).Append('\n');
			foreach (GridCellType vendor in new[] { GridCellType.Market, GridCellType.Blacksmith })
				text.Append(vendor).Append(' ').Append(StructureSetup(0, ResourceType.None)).Append('\n');
			text.Append(GridCellType.Quarry).Append(' ').Append(StructureSetup(2, ResourceType.Stone)).Append('\n');
			text.Append(GridCellType.EnemyTower).Append(' ').Append(StructureSetup(0, ResourceType.None, ms_towerTribute)).Append('\n');
			// The deposits a quarry mines, whose times and yields its cell info reads.
			foreach (GridCellType deposit in new[] { GridCellType.StoneDeposit, GridCellType.CoalDeposit, GridCellType.SilverDeposit, GridCellType.GoldDeposit })
				text.Append(deposit).Append(' ').Append(StructureSetup(0, ResourceType.None)).Append('\n');
			StringWriter grass = new StringWriter();
			new SystemManagerSetup().Serialize(grass);
			text.Append("1 ").Append(SystemManagerType.Grass).Append(' ').Append(grass).Append('\n');
			text.Append(Regions()).Append('\n');
			return text.ToString();
		}

		/// <summary>A structure setup in ClientStructureSetup's word order: the range its collectors work in,
		/// what they collect and the tribute asked; no production, extraction, upgrades or dam, and a town of 4, 6
		/// and 8 buildings by tier.</summary>
		internal static string StructureSetup(int collectionRange, ResourceType collected, ConstructionCost tribute = null)
		{
			StringWriter text = new StringWriter();
			// Clearing seconds, town range, collection range, collected resource and grazer, decay seconds,
			// produced resource, collection seconds (plain and rushed) and cost, skilled worker chance.
			text.Write("60 " + collectionRange + " " + collectionRange + " " + collected + " " + GrazerType.None + " 0 " + ResourceType.None + " 60 30 1 0 ");
			// Extracted resource, its least, most and seconds, chance groups, market worker age, cattle
			// trading chance, highest production rank, rank seconds by water distance (five), no rank upgrades.
			text.Write(ResourceType.None + " 0 0 0 0 0 0 0 60 60 60 60 60 0 ");
			// Skilled workers and extraction values by tier, prospecting seconds, town sizes and walls by tier,
			// collection values by tier (plain, then rushed), the tribute if any (for the first region's tower),
			// dam filling seconds and cost, path cost.
			text.Write("0 0 0 0 0 0 0 4 6 8 0 6 12 10 20 30 15 30 45 " + (tribute != null ? 1 : 0) + " ");
			if (tribute != null) tribute.Serialize(text);
			text.Write("0 ");
			new ConstructionCost().Serialize(text);
			new ConstructionCost(0, 5, 0, 5, 0).Serialize(text);
			return text.ToString().TrimEnd();
		}

		/// <summary>The discovery order of the regions, the previous progress (none) and the current one (the
		/// first region open).</summary>
		static string Regions()
		{
			int count = (Width / RegionCells) * (Height / RegionCells);
			StringBuilder text = new StringBuilder().Append(count);
			for (int i = 0; i < count; i++) text.Append(' ').Append(i);
			return text.Append(" -1 0").ToString();
		}

		public static string ClientRealmState(Account account)
		{
			StringBuilder text = new StringBuilder();
			text.Append(RealmServerMessageType.ClientRealmState).Append('\n');

			Token(text, ClientRealmStateSerializationToken.RealmMode).Append(RealmModeType.Normal).Append('\n');
			// Registered, battle XP multiplier, pending gold reward, reset compensation.
			Token(text, ClientRealmStateSerializationToken.Miscellaneous).Append(false).Append(" 1 ")
				.Append(BattleSystemSetup.PlayerGoldRewardTypes.Count).Append(" 0\n");
			Token(text, ClientRealmStateSerializationToken.PVPRank).Append(PVPRank.Serialize(account.PVPRank)).Append('\n');
			Token(text, ClientRealmStateSerializationToken.Resources)
				.Append("Food 200 Stone 100 Silver 500 Wood 100 ").Append(RealmProgress.Resources(LordLevel)).Append('\n');
			Token(text, ClientRealmStateSerializationToken.Season).Append(Season).Append(' ')
				.Append(EventTimer.Serialize(new EventTimer(SeasonSeconds), false)).Append('\n');
			// Level, last level, honour, honour at this level and at the next, last gold award.
			BattleSystemSetup.HonorLevelReward[] levels = StandInBattle.SystemSetup().HonorLevelRewards;
			int honour = levels[LordLevel - 1].RequiredHonor;
			Token(text, ClientRealmStateSerializationToken.LordHonorDetails).Append(LordLevel).Append(' ').Append(LordLevel).Append(' ').Append(honour)
				.Append(' ').Append(honour).Append(' ').Append(levels[System.Math.Min(LordLevel, levels.Length - 1)].RequiredHonor).Append(" 0\n");
			Token(text, ClientRealmStateSerializationToken.MilitaryConfig).Append(MilitaryConfig.Serialize(RealmArmy.Army())).Append('\n').Append(RealmArmy.State());
			Token(text, ClientRealmStateSerializationToken.AvatarSettings).Append(RealmAnswers.Avatar(account, NameState.Valid)).Append('\n');
			// The three mission slots: mission indices, cooldown timers (none) and the active slot.
			Token(text, ClientRealmStateSerializationToken.Missions).Append("0 1 2 ")
				.Append(EventTimer.Serialize(null, false)).Append(EventTimer.Serialize(null, false)).Append(EventTimer.Serialize(null, false))
				.Append((int)MissionType.Normal).Append('\n');
			Token(text, ClientRealmStateSerializationToken.BattleInProgress).Append(account.MissionInProgress != null).Append('\n');
			text.Append(RealmAnswers.BattleResult(account));
			Token(text, ClientRealmStateSerializationToken.RegionDiscovery).Append(Regions()).Append('\n');
			// Town settings: castle spacing, markets a town, then by castle tier the town's range (the tutorial
			// script's town reaches three cells from its castle), buildings, walls and workers.
			Token(text, ClientRealmStateSerializationToken.GlobalCitySettings).Append("4 1 3 3 4 5 3 4 6 8 3 0 6 12 3 3 5 7\n");
			// What the honour levels reached unlock (past the tutorial, crafting too), nothing unlocked last; the
			// masters among it assignable; the castle (past the tutorial, the second town's too: RealmBuildings).
			bool tutorial = RealmTutorial.Running(account);
			List<GatedContentType> unlocked = RealmBuildings.Unlocked(Unlocked(), tutorial);
			Token(text, ClientRealmStateSerializationToken.GatedContent).Append(unlocked.Count).Append(' ').Append(string.Join(" ", unlocked)).Append(" 0\n");
			if (Masters().Count > 0)
			{
				Token(text, ClientRealmStateSerializationToken.AssignableMasters).Append(Masters().Count);
				foreach (MasterType master in Masters()) text.Append(' ').Append(new AssignableMasterDetails(master, null).Serialize(false));
				text.Append('\n').Append(RealmCompleted.LastCompletedMasters(Masters()));
			}
			Token(text, ClientRealmStateSerializationToken.ConstructedCastles).Append(RealmBuildings.Castles(CastleX + " " + CastleY, tutorial)).Append('\n');
			Token(text, ClientRealmStateSerializationToken.CastleConnections).Append(RealmBuildings.Connections(CastleX + " " + CastleY + " 0", tutorial)).Append('\n');
			Token(text, ClientRealmStateSerializationToken.RealmQuestSystem).Append(Quests()).Append('\n');
			Token(text, ClientRealmStateSerializationToken.HexGrid).Append('\n');
			for (int y = 0; y < Height; y++)
				for (int x = 0; x < Width; x++)
					text.Append(RealmTutorial.Cell(account, x, y) ?? Cell(x, y, RealmTutorial.Running(account))).Append('\n');
			text.Append((char)ClientHexGridSerializationToken.HexGridEnd).Append('\n');
			// The camp's raid (CellAction's client words): type, structure layer, not paused, the camp, no
			// source, not rushed, direction, no workers killed, a single timer, no child action. The tutorial's
			// bandit camp doesn't raid.
			if (!RealmTutorial.Running(account))
				Token(text, ClientRealmStateSerializationToken.ExclusiveCellActions).Append("1 ").Append((int)CellActionType.Raiding).Append(' ')
					.Append((int)CellActionLayer.Structure).Append(" 0 ").Append(RaidersX).Append(' ').Append(RaidersY).Append(" -1 -1 0 0 0 ")
					.Append((int)TimerType.Single).Append(' ').Append(EventTimer.Serialize(new EventTimer(RaidingSeconds), false)).Append((int)CellActionType.None).Append('\n');
			text.Append(ReturningLordState()).Append(RealmProgress.WaterSources());
			if (!tutorial)
				text.Append(RealmBuildings.State(account));
			text.Append(RealmTutorial.Works(account)).Append(RealmTutorial.Token(account));
			Token(text, ClientRealmStateSerializationToken.ClientRealmStateEnd).Append('\n');
			return text.ToString();
		}

		/// <summary>The King's Path at its first stage and the main quest line's first quests, the King's
		/// Path's first and the first realm level's: name, save version 1 (progress only), rewards pending (those of
		/// a quest RealmCompleted completes), and each objective's progress as a new realm has it (the lord's level
		/// for a level objective, nothing else done).</summary>
		static string Quests()
		{
			List<QuestObjectivesSet> quests = new List<QuestObjectivesSet>();
			foreach (QuestObjectivesSet set in MainQuestLineObjectiveSets.ObjectivesSets)
				if (set.TitleLabel.StartsWith("Kings_Path1_") || set.TitleLabel.StartsWith("Realm_Level2_")) quests.Add(set);
			StringBuilder text = new StringBuilder("0 ").Append(false).Append(' ').Append(quests.Count);
			foreach (QuestObjectivesSet set in quests)
			{
				ActiveQuestObjectivesSet quest = new ActiveQuestObjectivesSet(set);
				foreach (ActiveQuestObjective objective in quest.Objectives)
					if (objective.Type == QuestObjectiveType.HaveReachedLevel) objective.Counter = System.Math.Min(LordLevel, objective.TargetCount);
				text.Append(' ').Append(set.TitleLabel).Append(" 1 ").Append(RealmCompleted.RewardsPending(quest)).Append(' ');
				foreach (ActiveQuestObjective objective in quest.Objectives) text.Append(objective.Serialize(1));
			}
			return text.ToString().TrimEnd();
		}

		/// <summary>A cell: type, level, grass level, water distance and count, wetted, mobile, invader, master,
		/// resident unit, then its structure's states. A meadow cell has none of these; the castle, the quarry and the
		/// raider camp have their structures' states (ClientStructure.InitialiseStates). While the tutorial runs, the camp
		/// is the bandit camp its script spawns there (SpawnBanditCamp), which the player attacks.</summary>
		static string Cell(int x, int y, bool tutorial)
		{
			GridCellType type = GridCellType.Grass;
			MobileType mobile = MobileType.None;
			ulong invader = 0;
			string states = "";
			if (x == CastleX && y == CastleY)
			{
				type = GridCellType.Base;
				// Facing side 0, no tower or camp, not inspected; collecting in range 2, not idle; tier 0, whole,
				// no pledges; three workers, no skilled workers or walls, the barracks if any, no connections.
				states = " " + (char)ClientHexGridSerializationToken.Common + " 0 -1 -1 False " + (char)ClientHexGridSerializationToken.Collector +
					" 2 False " + (char)ClientHexGridSerializationToken.Constructable + " 0 False 0 " + (char)ClientHexGridSerializationToken.TownCastle +
					" 3 0 0 " + (!tutorial && Masters().Count > 0 ? 1 : 0) + " 0 0 " + (char)ClientHexGridSerializationToken.StatesEnd;
			}
			else if (x == QuarryX && y == QuarryY)
			{
				// As the castle's, without the town: facing, no tower or camp; collecting in range 2; tier 0, whole.
				type = GridCellType.Quarry;
				states = " " + (char)ClientHexGridSerializationToken.Common + " 0 -1 -1 False " + (char)ClientHexGridSerializationToken.Collector +
					" 2 False " + (char)ClientHexGridSerializationToken.Constructable + " 0 False 0 " + (char)ClientHexGridSerializationToken.StatesEnd;
			}
			else if (!tutorial && RealmBuildings.At(x, y) != GridCellType.None)
			{
				// The second town (RealmBuildings).
				type = RealmBuildings.At(x, y);
				states = RealmBuildings.States(x, y);
			}
			else if (x == RaidersX && y == RaidersY)
			{
				// The camp's value (ClientRaiderCampStructure): tribute, facing, loot percentage, no wall, mission 0.
				type = tutorial ? GridCellType.BanditCamp : GridCellType.RaiderCamp;
				invader = tutorial ? 0 : RaidersTribute | (ulong)RaidersLootPercent << 16;
				states = " " + (char)ClientHexGridSerializationToken.Common + " 0 -1 0 False " + (char)ClientHexGridSerializationToken.StatesEnd;
			}
			else if (!tutorial) ContentCell(x, y, ref type, ref mobile, ref states);
			return Cell(x, y, type, mobile, invader, states);
		}

		/// <summary>A cell's words: type, level 1, grass level 3, water 9 cells away, none near, not wetted, the mobile
		/// and invader, no master or resident unit, then the states (the outpost's cells too, OutpostRealm).</summary>
		internal static string Cell(int x, int y, GridCellType type, MobileType mobile, ulong invader, string states)
		{
			return (char)ClientHexGridSerializationToken.Cell + " " + x + " " + y + " " + (int)type + " 1 3 9 0 0 " +
				(int)mobile + " " + invader + " " + (int)MasterType.None + " " + (int)UnitType.None + states;
		}

		/// <summary>The honour levels from the second unlock the gated buildings and the crest, quest battles, masters
		/// and duels and the Viking outposts, a few a level, and an army slot each (the sixth to the ninth).</summary>
		public static readonly GatedContentType[][] HonorLevelUnlocks =
		{
			new[] { GatedContentType.Tavern, GatedContentType.Slums, GatedContentType.SheepFarm, GatedContentType.CrestSetup, GatedContentType.ArmySlot6 },
			new[] { GatedContentType.Castle, GatedContentType.Market, GatedContentType.ArcheryRange, GatedContentType.Harbour, GatedContentType.BattleQuests, GatedContentType.ArmySlot7 },
			new[] { GatedContentType.Mansions, GatedContentType.CattleFarm, GatedContentType.Stable, GatedContentType.Workshop, GatedContentType.MasterOverseer, GatedContentType.ArmySlot8 },
			new[] { GatedContentType.KnightsManor, GatedContentType.VikingBarracks, GatedContentType.Dueling, GatedContentType.MasterKnightInstructor, GatedContentType.VikingOutpost, GatedContentType.ArmySlot9 },
		};

		// A lord back in his realm, by the stand-in's settings (unset: a new lord's): from his level
		// (GAMESERVER_LORDLEVEL), once quest battles are unlocked, the first battle quest under way;
		// GAMESERVER_LOGINDAY, the day (1 to 6) of the player's run of logins: its daily reward waits in a chest
		// on the castle, the days before it claimed.
		static readonly int LoginDay = int.Parse(System.Environment.GetEnvironmentVariable("GAMESERVER_LOGINDAY") ?? "0");

		/// <summary>The battle quests: one, the stand-in's three missions in order, the second fought twice.</summary>
		static BattleSystemSetup.QuestSetup[] BattleQuests()
		{
			BattleSystemSetup.MissionSetup[] missions = StandInBattle.SystemSetup().Missions;
			return new[] { new BattleSystemSetup.QuestSetup { Name = "StandInQuest", NameStringID = "StandInQuest", CompletionReward = 20,
				MissionNames = new[] { missions[0].Name, missions[1].Name, missions[2].Name }, MissionRepeats = new[] { 1, 2, 1 } } };
		}

		/// <summary>A returning lord's tokens: the first battle quest under way, none of it won (all of it with
		/// RealmCompleted's setting), once quest battles are unlocked (BattleQuestSystem: name, save version, rewards
		/// pending, the objectives); the days' rewards (DailyRewards: today's index, the highest reached, the days, each
		/// as DailyRewards writes it) and today's chest on the castle (Pickups: the cell, its package: a treasure, one,
		/// the castle's, from the castle).</summary>
		static string ReturningLordState()
		{
			StringBuilder text = new StringBuilder();
			if (Unlocked().Contains(GatedContentType.BattleQuests))
			{
				BattleSystemSetup.QuestSetup quest = BattleQuests()[0];
				Token(text, ClientRealmStateSerializationToken.BattleQuestSystem).Append(quest.NameStringID).Append(" 1 ").Append(RealmCompleted.Set).Append(' ');
				for (int i = 0; i < quest.MissionNames.Length; i++)
					text.Append(RealmCompleted.Won(new ActiveQuestObjective(new QuestObjectiveWinBattle(quest.MissionNames[i], quest.MissionRepeats[i]))).Serialize(1));
				text.Append('\n');
			}
			if (LoginDay > 0)
			{
				ResourceType[][] kinds = { new[] { ResourceType.Silver, ResourceType.Food }, new[] { ResourceType.Honour }, new[] { ResourceType.Gold },
					new[] { ResourceType.Silver, ResourceType.Wood }, new[] { ResourceType.SilverBracelets }, new[] { ResourceType.Gold } };
				Token(text, ClientRealmStateSerializationToken.DailyRewards).Append(LoginDay - 1).Append(' ').Append(LoginDay - 1).Append(' ').Append(kinds.Length);
				for (int day = 0; day < kinds.Length; day++)
				{
					List<DailyReward> rewards = new List<DailyReward>();
					foreach (ResourceType kind in kinds[day]) rewards.Add(new DailyReward(kind, 10 * (day + 1)));
					text.Append(' ').Append(new DailyRewards(day, rewards, day < LoginDay - 1).Serialize().TrimEnd());
				}
				Token(text.Append('\n'), ClientRealmStateSerializationToken.Pickups).Append("1 ").Append(CastleX).Append(' ').Append(CastleY).Append(" 1 ")
					.Append(ResourceType.Treasure).Append(" 1 ").Append(CastleX).Append(' ').Append(CastleY).Append(' ').Append(GridCellType.Base).Append('\n');
			}
			return text.ToString();
		}

		internal static StringBuilder Token(StringBuilder text, ClientRealmStateSerializationToken token)
		{
			return text.Append((char)token);
		}
	}
}
