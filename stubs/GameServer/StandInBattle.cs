// Part of the stand-ins for the game's servers (stubs/GameServer), not their code: the stand-ins' own small
// battle data, built with the project's setup classes: a battle system setup with the few units the armies
// use, three PvE missions (one a mission slot), the lord's army and the missions' enemy armies, and the
// records of a PvE battle's SetupBattle message (ClientBattle.ProcessServerBattleSetup). The numbers are the
// stand-in's own, small and even; they are not the game's tuning.
using System;
using System.Collections.Generic;
using System.Text;
using KingdomsBattle;

namespace KingdomsGameServer
{
	public static class StandInBattle
	{
		/// <summary>Seconds the client has to buy a consumable before the battle.</summary>
		public const int ConsumablesSeconds = 5;
		public const int StartingGold = 50;

		static readonly string[] ms_missionNames = { "StandInRaiders", "StandInBandits", "StandInWarband" };
		/// <summary>The realm tutorial's battle at the raider camp, which the battle tutorial runs.</summary>
		public static readonly string TutorialMission = BattleType.Tutorial.ToString();
		/// <summary>The missions' titles: regular missions' string ids (MT...), as the client picks missions by them
		/// and its post-battle panel shows them.</summary>
		static readonly string[] ms_missionTitles = { "MT10", "MT20", "MT30" };

		static BattleSystemSetup.UnitSetup Unit(UnitType type, MeleeType melee, ContactWeaponType weapon, RangeWeaponType range,
			ShieldType shield, ArmourType armour, int attack, int defence, int rangeAttack)
		{
			return new BattleSystemSetup.UnitSetup
			{
				Type = type, MeleeType = melee, SoldierCountX = 4, SoldierCountY = 2, Attack = attack, Defence = defence,
				RangeAttack = rangeAttack, Charge = 20, DisciplinePercent = 60, ContactWeapon = weapon, RangeWeapon = range,
				Shield = shield, Armour = armour, Skills = new BattleSystemSetup.UnitSetup.SkillSetup[0],
			};
		}

		static int[,] Table(int rows, int columns, int value)
		{
			int[,] table = new int[rows, columns];
			for (int r = 0; r < rows; r++)
				for (int c = 0; c < columns; c++)
					table[r, c] = value;
			return table;
		}

		public static BattleSystemSetup SystemSetup()
		{
			BattleSystemSetup setup = new BattleSystemSetup { KillChanceMinPercent = 10, KillChanceMaxPercent = 90, CavalryDeflectRangeAttackChancePercent = 20, ExperienceCap = 1000 };
			// What the army panel shows of upgrades: the experience a unit's next rank costs (the first is never
			// read), a stat point's and a skill rank's, and each stat's limit a rank.
			setup.RankExperienceCost = new[] { 0, 100, 250 };
			setup.StatExperienceCost = 20;
			setup.SkillExperienceCosts = new[] { 50, 100, 150, 200, 250, 300 };
			setup.NonchargeStatLimits = new[] { new BattleSystemSetup.StatLimitSetup { Max = 100, RankValues = new[] { 3, 6, 9 } } };
			setup.ChargeStatLimits = new[] { new BattleSystemSetup.StatLimitSetup { Max = 100, RankValues = new[] { 1, 2, 3 } } };
			setup.Units = new BattleSystemSetup.UnitSetup[(int)UnitType.Count, BattleSystemSetup.BuildingTierCount + 1];
			foreach (BattleSystemSetup.UnitSetup unit in new[]
			{
				Unit(UnitType.Levies, MeleeType.Melee, ContactWeaponType.Axe, RangeWeaponType.None, ShieldType.Small, ArmourType.Cloth, 25, 20, 0),
				Unit(UnitType.Swordsmen, MeleeType.Melee, ContactWeaponType.ShortSword, RangeWeaponType.None, ShieldType.Medium, ArmourType.ChainMail, 40, 30, 0),
				Unit(UnitType.Spearmen, MeleeType.Spear, ContactWeaponType.Spear, RangeWeaponType.None, ShieldType.Large, ArmourType.SoftLeather, 30, 40, 0),
				Unit(UnitType.LongbowArchers, MeleeType.Melee, ContactWeaponType.Dagger, RangeWeaponType.LongBow, ShieldType.None, ArmourType.Cloth, 20, 10, 50),
				Unit(UnitType.Ballista, MeleeType.None, ContactWeaponType.None, RangeWeaponType.None, ShieldType.None, ArmourType.None, 0, 0, 0),
				Unit(UnitType.Marauders, MeleeType.Melee, ContactWeaponType.Axe, RangeWeaponType.None, ShieldType.Small, ArmourType.SoftLeather, 30, 20, 0),
				Unit(UnitType.Poachers, MeleeType.Melee, ContactWeaponType.Dagger, RangeWeaponType.LongBow, ShieldType.None, ArmourType.Cloth, 15, 10, 35),
				// The barracks' other units, which its unit selection lists.
				Unit(UnitType.Axemen, MeleeType.Melee, ContactWeaponType.Axe, RangeWeaponType.None, ShieldType.Small, ArmourType.SoftLeather, 45, 25, 0),
				Unit(UnitType.Macemen, MeleeType.Melee, ContactWeaponType.Mace, RangeWeaponType.None, ShieldType.Medium, ArmourType.ChainMail, 45, 30, 0),
				// The battle tutorial's hunters and plunderers.
				Unit(UnitType.Hunters, MeleeType.Melee, ContactWeaponType.Dagger, RangeWeaponType.LongBow, ShieldType.None, ArmourType.Cloth, 15, 10, 40),
				Unit(UnitType.Plunderers, MeleeType.Melee, ContactWeaponType.Axe, RangeWeaponType.None, ShieldType.Small, ArmourType.Cloth, 20, 15, 0),
				// Each army keeps a mercenary unit in reserve, which a consumable brings in.
				Unit(UnitType.SaxonMercenaries, MeleeType.Melee, ContactWeaponType.Axe, RangeWeaponType.None, ShieldType.Small, ArmourType.SoftLeather, 35, 20, 0),
				Unit(UnitType.PictMercenaries, MeleeType.Melee, ContactWeaponType.Axe, RangeWeaponType.None, ShieldType.Small, ArmourType.SoftLeather, 35, 20, 0),
				Unit(UnitType.VikingMercenaries, MeleeType.Melee, ContactWeaponType.Axe, RangeWeaponType.None, ShieldType.Small, ArmourType.SoftLeather, 35, 20, 0),
			})
			{
				for (int tier = 0; tier < setup.Units.GetLength(1); tier++)
					setup.Units[(int)unit.Type, tier] = unit;
			}
			// The swordsmen's first skill slot is Enrage (a unit with a point in it has it as its active
			// skill); the ballista fires three bolts every four seconds.
			setup.Units[(int)UnitType.Swordsmen, 0].Skills = new[] { new BattleSystemSetup.UnitSetup.SkillSetup { Type = SkillType.Enrage, Rank = 1 } };
			BattleSystemSetup.UnitSetup ballista = setup.Units[(int)UnitType.Ballista, 0];
			ballista.ArtilleryProjectileCount = 3;
			ballista.ArtilleryImpactRadius = 3;
			ballista.ArtilleryDamageRadius = 2;
			ballista.ArtilleryReloadTime = 4;
			setup.MeleeDefenceMods = Table((int)MeleeType.Count, (int)MeleeType.Count, 100);
			setup.ContactWeaponAtttackMods = Table((int)ContactWeaponType.Spear + 1, (int)ArmourType.SemiPlate + 1, 0);
			setup.RangeWeaponAtttackArmourMods = Table((int)RangeWeaponType.Count, (int)ArmourType.SemiPlate + 1, 10);
			setup.RangeWeaponAtttackShieldMods = Table((int)RangeWeaponType.Count, (int)ShieldType.Count, 10);
			setup.AttackMissChances = new[] { 20, 20, 20, 20, 20, 20 };
			setup.Powers = new BattleSystemSetup.PowerSetup[(int)PowerType.Count];
			// Each power at its place in the powers' 3 x 3 lists (BattleSystemSetup.GetPowerType), 0 to 8.
			for (int p = 1; p < setup.Powers.Length; p++)
				setup.Powers[p] = new BattleSystemSetup.PowerSetup { Index = p - 1, RankValues = new[] { 10, 20, 30 }, ActiveDuration = 10, RefreshDuration = 20 };
			setup.Consumables = new BattleSystemSetup.ConsumableSetup[(int)ConsumableType.TacticalAdvisor + 1];
			for (int c = 0; c < setup.Consumables.Length; c++)
				setup.Consumables[c] = new BattleSystemSetup.ConsumableSetup { Value = 10, Cost = 5 };
			setup.UnitActionRechargeTimes = new[] { 5, 5, 5, 5 };
			setup.SkillValues = Table((int)SkillType.Count, BattleSystemSetup.SkillRankCount, 10);
			setup.SkillDurations = Table((int)SkillType.Count, BattleSystemSetup.SkillRankCount, 10);
			setup.ExperiencePoints = new[] { 100, 150, 200, 20, 10, 50, 30, 40 };
			setup.AdvisorEffectPercentages = new[] { 10, 0, 0, 0 };
			setup.MasterTypeDetails = new BattleSystemSetup.MasterDetails[0];
			setup.Equipments = new BattleSystemSetup.EquipmentSetup[Enum.GetValues(typeof(EquipmentItemType)).Length];
			// The lord's levels: the honour each needs and its gold.
			setup.HonorLevelRewards = new BattleSystemSetup.HonorLevelReward[5];
			for (int level = 0; level < setup.HonorLevelRewards.Length; level++)
				setup.HonorLevelRewards[level] = new BattleSystemSetup.HonorLevelReward { Level = level + 1, RequiredHonor = 100 * level * (level + 1) / 2, GoldReward = 5 * (level + 1), ContentRewards = new GatedContentType[0] };
			// The gold a player is given: to start, on registering, across platforms, on a realm reset.
			setup.GoldAwardedToPlayers = new[] { 50, 100, 0, 0 };
			// A mission below the army's rank is easy, one up to a rank above it normal, then challenging,
			// brutal and insane two ranks apart (BattleSystemSetup.GetMissionDifficulty).
			for (int rank = 0; rank < setup.RewardTable.ArmyVsMissionRanks.GetLength(0); rank++)
				for (int bound = 0; bound < setup.RewardTable.ArmyVsMissionRanks.GetLength(1); bound++)
					setup.RewardTable.ArmyVsMissionRanks[rank, bound] = rank - 1 + 2 * bound;
			setup.Missions = Missions();
			setup.SpecialMissions = new BattleSystemSetup.MissionSetup[0];
			return setup;
		}

		static BattleSystemSetup.MissionSetup[] Missions()
		{
			UnitType[] enemies = { UnitType.Marauders, UnitType.Poachers, UnitType.Marauders };
			BattleSystemSetup.MissionSetup[] missions = new BattleSystemSetup.MissionSetup[ms_missionNames.Length];
			for (int m = 0; m < missions.Length; m++)
			{
				BattleSystemSetup.MissionSetup mission = new BattleSystemSetup.MissionSetup
				{
					Name = ms_missionNames[m], NameStringID = ms_missionTitles[m], ArmyRank = m, AITier = m + 1,
					Battlefield = BattlefieldType.Grassland, ResourceReward = ResourceType.Silver, CrestConfig = CrestConfig.CreateBlackSetup(),
				};
				for (int rank = 0; rank < BattleSystemSetup.UnitRankCount; rank++)
				{
					// One unit in the front row's middle at the first mission, the row full and a fourth
					// behind at the harder ones.
					if (m == 0)
						mission.UnitTypes[1, rank] = enemies[m];
					else
						for (int slot = 0; slot < 4; slot++)
							mission.UnitTypes[slot, rank] = slot == 3 ? UnitType.Poachers : enemies[m];
				}
				missions[m] = mission;
			}
			return missions;
		}

		/// <summary>The mission of a mission slot (the realm's mission indices are 0, 1, 2).</summary>
		public static string MissionName(MissionType missionType)
		{
			int index = (int)missionType;
			return ms_missionNames[index >= 0 && index < ms_missionNames.Length ? index : 0];
		}

		public static BattleAnimSetup AnimSetup()
		{
			BattleAnimGroup group = new BattleAnimGroup();
			for (int c = 0; c < (int)BattleAnimCategoryType.Count; c++)
				group.Categories[c] = new BattleAnimCategory { Variations = new[] { new BattleAnimInfo { Name = "anim" + c, Index = c, LengthInMs = 800, SyncTimeInMs = 400 } } };
			BattleAnimSetup setup = new BattleAnimSetup();
			for (int g = 0; g < setup.Groups.Length; g++)
				setup.Groups[g] = group;
			return setup;
		}

		/// <summary>The lord's army: swordsmen and spearmen in front, archers and levies behind, a ballista
		/// at the back; the War Cry power, his and assigned, and the first swordsmen with a point in their skill.</summary>
		public static MilitaryConfig PlayerArmy()
		{
			MilitaryConfig army = Army(0, new[] { UnitType.Swordsmen, UnitType.Spearmen, UnitType.Swordsmen, UnitType.LongbowArchers, UnitType.Levies,
				UnitType.None, UnitType.None, UnitType.Ballista });
			// A unit's skill points are only in its text (the unit has no setter for them): after "v" and
			// its 17 fields come the number of skill slots and each slot's points.
			string[] words = MilitaryConfig.Unit.Serialize(army.GetUnit(1)).Split(',');
			words[19] = "1";
			int word = 0;
			army.GetAvailableUnits()[0] = MilitaryConfig.Unit.Deserialize(words, ref word);
			return RealmArmy.WithPowers(army, new[] { PowerType.WarCry }, new[] { PowerType.WarCry });
		}

		/// <summary>The mission's army at its army rank, in the mission's slots.</summary>
		public static MilitaryConfig EnemyArmy(string missionName)
		{
			BattleSystemSetup.MissionSetup mission = SystemSetup().GetMission(missionName) ?? SystemSetup().Missions[0];
			UnitType[] slots = new UnitType[mission.UnitTypes.GetLength(0)];
			for (int slot = 0; slot < slots.Length; slot++)
				slots[slot] = mission.UnitTypes[slot, 0];
			return Army(mission.AITier, slots);
		}

		/// <summary>The units by army slot (slot s is row s / 3, place s % 3; the front row is 0); None
		/// leaves a slot empty.</summary>
		static MilitaryConfig Army(int aiTier, UnitType[] slots)
		{
			MilitaryConfig config = new MilitaryConfig { AITier = aiTier };
			List<MilitaryConfig.ArmyUnitConfig> assigned = new List<MilitaryConfig.ArmyUnitConfig>();
			for (int slot = 0; slot < slots.Length; slot++)
			{
				if (slots[slot] == UnitType.None) continue;
				int id = assigned.Count + 1;
				config.AddUnitToAvailableUnits(new MilitaryConfig.Unit { ID = id, Type = slots[slot], RankIndex = 0 });
				assigned.Add(new MilitaryConfig.ArmyUnitConfig { ID = id, SlotX = slot / BattleSystemSetup.ArmySlotCountY, SlotY = slot % BattleSystemSetup.ArmySlotCountY });
			}
			config.SetAssignedUnits(assigned);
			return config;
		}

		/// <summary>A small field: the armies start close and their fights are quick.</summary>
		public static BattleSimulationGlobalSetup GlobalSetup()
		{
			return new BattleSimulationGlobalSetup { ArmyDistance = 20, ArmyMarchSpeedCm = 160, ArmyIdleTime = 1, SoldierMeleeKillChanceRollTimeMsec = 300 };
		}

		/// <summary>The stand-in's duel opponent.</summary>
		public const string OpponentName = "Lord Standin";

		public static PortraitConfig OpponentPortrait()
		{
			return PortraitConfig.CreateDefaultSetup(false);
		}

		/// <summary>The duel opponent's army: two levies, with a free place beside them to move to.</summary>
		public static MilitaryConfig OpponentArmy()
		{
			return Army(0, new[] { UnitType.Levies, UnitType.Levies, UnitType.None });
		}

		public static string SetupBattle(string lordName, string missionName, int seed)
		{
			BattleSystemSetup.MissionSetup mission = SystemSetup().GetMission(missionName) ?? SystemSetup().Missions[0];
			if (missionName == TutorialMission)
				return Setup(true, 1, seed, lordName, new PVPRank(), TutorialArmy(), mission.NameStringID, mission.CrestConfig, null, TutorialEnemyArmy());
			return Setup(false, 1, seed, lordName, new PVPRank(), PlayerArmy(), mission.NameStringID, mission.CrestConfig, null, EnemyArmy(missionName));
		}

		/// <summary>The battle tutorial's army (BattleTutorial finds its units by place): levies either side of
		/// swordsmen in front, hunters behind on the right; the Take Aim power.</summary>
		static MilitaryConfig TutorialArmy()
		{
			MilitaryConfig army = Army(0, new[] { UnitType.Levies, UnitType.Swordsmen, UnitType.Levies, UnitType.None, UnitType.None, UnitType.Hunters });
			army.SetAssignedPowers(new List<MilitaryConfig.PowerConfig> { new MilitaryConfig.PowerConfig { Type = PowerType.TakeAim, Rank = 1 } });
			return army;
		}

		/// <summary>The battle tutorial's enemy: plunderers in front, marauders and poachers behind them.</summary>
		static MilitaryConfig TutorialEnemyArmy()
		{
			return Army(1, new[] { UnitType.None, UnitType.Plunderers, UnitType.None, UnitType.None, UnitType.Marauders, UnitType.None,
				UnitType.None, UnitType.Poachers });
		}

		/// <summary>A duel's SetupBattle: two clients, this one on the left, the stand-in's opponent on the right.</summary>
		public static string SetupDuel(string lordName, PVPRank lordRank, int seed)
		{
			return Setup(false, 2, seed, lordName, lordRank, PlayerArmy(), OpponentName, CrestConfig.CreateBlackSetup(), OpponentPortrait(), OpponentArmy());
		}

		/// <summary>The SetupBattle message's lines: tutorial flag, clients, this client's id, gold,
		/// bracelets and the server step; the six setup records; then each side's name, PvP rank, crest,
		/// portrait and army.</summary>
		static string Setup(bool tutorial, int clients, int seed, string lordName, PVPRank lordRank, MilitaryConfig lordArmy, string enemyName,
			CrestConfig enemyCrest, PortraitConfig enemyPortrait, MilitaryConfig enemyArmy)
		{
			StringBuilder text = new StringBuilder();
			text.Append("SetupBattle\n");
			text.Append(tutorial).Append(' ').Append(clients).Append(" 0 ").Append(StartingGold).Append(" 0 ").Append(seed).Append('\n');
			text.Append(BattleSimulationGlobalSetup.Serialize(GlobalSetup())).Append('\n');
			text.Append(BattleSimulationChargeSetup.Serialize(new BattleSimulationChargeSetup())).Append('\n');
			text.Append(BattleSimulationRangeSetup.Serialize(new BattleSimulationRangeSetup())).Append('\n');
			text.Append(BattleSimulationAISetup.Serialize(new BattleSimulationAISetup())).Append('\n');
			text.Append(BattleSystemSetup.Serialize(SystemSetup())).Append('\n');
			text.Append(BattleAnimSetup.Serialize(AnimSetup())).Append('\n');
			AppendSide(text, lordName, lordRank, NewRealm.Crest, PortraitConfig.CreateDefaultSetup(true), lordArmy);
			AppendSide(text, enemyName, new PVPRank(), enemyCrest, enemyPortrait, enemyArmy);
			return text.ToString();
		}

		static void AppendSide(StringBuilder text, string name, PVPRank rank, CrestConfig crest, PortraitConfig portrait, MilitaryConfig army)
		{
			text.Append(name).Append('\n');
			text.Append(PVPRank.Serialize(rank)).Append('\n');
			text.Append(CrestConfig.Serialize(crest)).Append('\n');
			text.Append(PortraitConfig.Serialize(portrait)).Append('\n');
			text.Append(MilitaryConfig.Serialize(army)).Append('\n');
		}
	}
}
