/*
 * Holds nine fixed tables of model and scaffolding name strings: four seasons in a family whose
 * scaffolding names end in _HQ, four seasons in a family whose names mostly end in _LQ_R2T, and
 * one Ruined table. Each table is one OnDemandClientStructuresSetupSlots built by an object
 * initializer that assigns the same slot names in the same order, so two tables can be compared
 * line by line. No method here picks a table or reads a slot; callers read a field and then index
 * its arrays. The tables share no state with each other and are built once, when the class's
 * static fields are first initialized.
 */
using UnityEngine;


namespace KingdomsClient
{
	/// <summary>
	/// Contains only public static fields, with no methods and no static constructor. Each
	/// initializer stands alone and never reads another field, so the order in which the fields are
	/// declared has no effect on their values. The fields are not readonly. Assigning a new table
	/// to a field, or writing into one of its arrays, therefore changes what every later reader of
	/// that field gets. A name used in many tables, such as RE_depot or RE_fish, is a separate
	/// literal in each table, so renaming it means editing every table that lists it.
	/// </summary>
	public static class OnDemandClientStructuresSetup
	{
		/// <summary>
		/// Autumn table in the _HQ family. Boulder, deposit, tomb, watchtower, camp, farm,
		/// woodcutter, quarry, church, knight's-quarters and natural-resource names carry an
		/// _autumn marker, while depot, blacksmith, market, keep, barracks and abbey names are
		/// shared with SpringHQ and SummerHQ. MansionsModels and HousesModels mix marked and
		/// unmarked names, for example tier03b and tier02c have no _autumn suffix. Every
		/// ...ModelTiers array here has three entries, listed from tier01 up, so index 2 of
		/// FarmModelTiers gives RE_farm_crop_tier03_autumn. AbbeyModelPledgeLevels has ten entries,
		/// so index 9 gives RE_abbey_tier10.
		/// </summary>
		public static OnDemandClientStructuresSetupSlots AutumnHQ = new OnDemandClientStructuresSetupSlots { 
			ClearingModel = "RE_boulder_01_autumn",
			
			RocksModels = new string[]{ "RE_boulder_01_autumn", "RE_boulder_02_autumn" },
			
			GoldDepositModels = new string[]{ "RE_boulder_01_autumn_gold", "RE_boulder_02_autumn_gold" },
			SilverDepositModels = new string[]{ "RE_boulder_01_autumn_silver", "RE_boulder_02_autumn_silver" },
			CoalDepositModels = new string[]{ "RE_boulder_01_autumn_coal", "RE_boulder_02_autumn_coal" },
			
			TombModel = "RE_tomb_autumn",
			DepotModel = "RE_depot",
			
			BlacksmithModels = new string[]{ "RE_blacksmith_tier01", "RE_blacksmith_tier02", "RE_blacksmith_tier03" },
			MarketModel = "RE_market",
			
			MansionsModels = new string[]{ "RE_houses_block_tier03a_autumn", "RE_houses_block_tier03b", "RE_houses_block_tier03c_autumn" },
			SlumsModels = new string[]{ "RE_houses_block_tier01a_autumn", "RE_houses_block_tier01b_autumn" },
			HousesModels = new string[]{ "RE_houses_block_tier02a_autumn", "RE_houses_block_tier02b_autumn", "RE_houses_block_tier02c", "RE_houses_block_tier02d_autumn" },
			
			FishModel = "RE_fish",
			DamModels = new string[]{ "RE_dam_01", "RE_dam_01" },
			DamModelsTall = new string[]{ "RE_dam_tall_01", "RE_dam_tall_02" },
			DamCornerModels = new string[]{ "RE_dam_corner_01", "RE_dam_corner_01" },
			DamCornerModelsTall = new string[]{ "RE_dam_tall_corner_01", "RE_dam_tall_corner_01" },
			
			CastleScaffolding = "RE_scaffolding_keep_HQ",
			PathScaffolding = "RE_scaffolding_road_HQ",		
			BridgeScaffolding = "RE_scaffolding_bridge_HQ",
			VikingScaffolding = "RE_scaffolding_generic_viking",
			
			GenericRandomScaffolding = new string[]{ "RE_scaffolding_generic_01_HQ", "RE_scaffolding_generic_02_HQ", "RE_scaffolding_generic_03_HQ" },
			RaiseLowerScaffolding = "RE_ground_scaffolding",
			
			GeneralScaffoldingHigh = "RE_generic_scaffolding",
			GeneralScaffoldingLow = "RE_generic_scaffolding_low",
			
			EnemyTowerModel = "RE_watchtower_autumn",
			IncompleteEnemyTowerModel = "RE_watchtower_construction_autumn",
			BanditCampModel = "RE_bandit_camp_autumn",
			InvaderCampModel = "RE_bandit_camp_autumn",
			RaiderCampModel = "RE_raiders_camp",
			WorkshopModel = "RE_workshop_LQ",
			FishingHutModel = "RE_fishing_shack",
			
			TavernModelTiers = new string[]{ "RE_tavern_tier01", "RE_tavern_tier02", "RE_tavern_tier03", },
			CastleModelTiers = new string[]{ "RE_keep_tier01", "RE_keep_tier02", "RE_keep_tier03" },
			FarmModelTiers = new string[]{ "RE_farm_crop_tier01_autumn", "RE_farm_crop_tier02_autumn", "RE_farm_crop_tier03_autumn" },
			SheepFarmModelTiers = new string[]{ "RE_farm_sheep_tier01_autumn", "RE_farm_sheep_tier02_autumn", "RE_farm_sheep_tier03_autumn" },
			CattleFarmModelTiers = new string[]{ "RE_farm_cattle_tier01_autumn", "RE_farm_cattle_tier02_autumn", "RE_farm_cattle_tier03_autumn" },
			WoodCutterModelTiers = new string[]{ "RE_woodcutter_autumn_tier01", "RE_woodcutter_autumn_tier02", "RE_woodcutter_autumn_tier03" },
			QuarryModelTiers = new string[]{ "RE_quarry_autumn_tier01", "RE_quarry_autumn_tier02", "RE_quarry_autumn_tier03" },
			HarbourModelTiers = new string[]{ "RE_harbour", "RE_harbour", "RE_harbour" },
			BarrackModelTiers = new string[]{ "RE_barracks_tier01", "RE_barracks_tier02", "RE_barracks_tier03" },
			ArcheryRangeModelTiers = new string[]{ "RE_archery_range_tier01", "RE_archery_range_tier02", "RE_archery_range_tier03" },
			StablesModelTiers = new string[]{ "RE_stables_tier01", "RE_stables_tier02", "RE_stables_tier03" },
			KnightsQuarterModelTiers = new string[]{ "RE_knight's_quarters_tier01_autumn", "RE_knight's_quarters_tier02_autumn", "RE_knight's_quarters_tier03_autumn" },
			ChurchModelTiers = new string[]{ "RE_church_tier01_autumn", "RE_church_tier02_autumn", "RE_church_tier03_autumn" },
			AbbeyModelPledgeLevels = new string[]{ "RE_abbey_tier01", "RE_abbey_tier02", "RE_abbey_tier03", "RE_abbey_tier04", "RE_abbey_tier05", "RE_abbey_tier06", "RE_abbey_tier07", "RE_abbey_tier08", "RE_abbey_tier09", "RE_abbey_tier10" },
			CathedralModel = "RE_cathedral",
			NaturalSilver = "RE_travelling_market",
			NaturalStone = "RE_stone_pile_autumn",
			NaturalWood = new string[]{ "RE_wood_pile_01_autumn", "RE_wood_pile_02_autumn" },
			VikingBarracksTiers = new string[]{ "RE_viking_barracks_tier01", "RE_viking_barracks_tier02", "RE_viking_barracks_tier03" },
			VikingOutpost = "RE_viking_outpost",
			WaterSourceIsland = "RE_watersource_island",
		};
		
		/// <summary>
		/// Spring table in the _HQ family, mostly made of unmarked base names. The entries that
		/// name a season are TombModel, EnemyTowerModel, IncompleteEnemyTowerModel and
		/// KnightsQuarterModelTiers, which use _spring, and ChurchModelTiers, which uses the same
		/// _summer church names as SummerHQ. ClearingModel is RE_boulder_01, the first entry of
		/// RocksModels. DamModels and DamCornerModels repeat one name in both entries, so either
		/// index yields the same model. Only DamModelsTall varies between index 0 (RE_dam_tall_01)
		/// and index 1 (RE_dam_tall_02). HarbourModelTiers repeats RE_harbour at all three tiers.
		/// </summary>
		public static OnDemandClientStructuresSetupSlots SpringHQ = new OnDemandClientStructuresSetupSlots { 
			ClearingModel = "RE_boulder_01",
			
			RocksModels = new string[]{ "RE_boulder_01", "RE_boulder_02" },
			
			GoldDepositModels = new string[]{ "RE_boulder_01_gold", "RE_boulder_02_gold" },
			SilverDepositModels = new string[]{ "RE_boulder_01_silver", "RE_boulder_02_silver" },
			CoalDepositModels = new string[]{ "RE_boulder_01_coal", "RE_boulder_02_coal" },
			
			TombModel = "RE_tomb_spring",
			DepotModel = "RE_depot",
			
			BlacksmithModels = new string[]{ "RE_blacksmith_tier01", "RE_blacksmith_tier02", "RE_blacksmith_tier03" },
			MarketModel = "RE_market",
			
			MansionsModels = new string[]{ "RE_houses_block_tier03a", "RE_houses_block_tier03b", "RE_houses_block_tier03c" },
			SlumsModels = new string[]{ "RE_houses_block_tier01a", "RE_houses_block_tier01b" },
			HousesModels = new string[]{ "RE_houses_block_tier02a", "RE_houses_block_tier02b", "RE_houses_block_tier02c", "RE_houses_block_tier02d" },
			
			FishModel = "RE_fish",
			DamModels = new string[]{ "RE_dam_01", "RE_dam_01" },
			DamModelsTall = new string[]{ "RE_dam_tall_01", "RE_dam_tall_02" },
			DamCornerModels = new string[]{ "RE_dam_corner_01", "RE_dam_corner_01" },
			DamCornerModelsTall = new string[]{ "RE_dam_tall_corner_01", "RE_dam_tall_corner_01" },
			
			CastleScaffolding = "RE_scaffolding_keep_HQ",
			PathScaffolding = "RE_scaffolding_road_HQ",		
			BridgeScaffolding = "RE_scaffolding_bridge_HQ",
			VikingScaffolding = "RE_scaffolding_generic_viking",
			
			GenericRandomScaffolding = new string[]{ "RE_scaffolding_generic_01_HQ", "RE_scaffolding_generic_02_HQ", "RE_scaffolding_generic_03_HQ" },
			RaiseLowerScaffolding = "RE_ground_scaffolding",
			
			GeneralScaffoldingHigh = "RE_generic_scaffolding",
			GeneralScaffoldingLow = "RE_generic_scaffolding_low",
			
			EnemyTowerModel = "RE_watchtower_spring",
			IncompleteEnemyTowerModel = "RE_watchtower_construction_spring",
			BanditCampModel = "RE_bandit_camp",
			InvaderCampModel = "RE_bandit_camp",
			RaiderCampModel = "RE_raiders_camp",
			WorkshopModel = "RE_workshop",
			FishingHutModel = "RE_fishing_shack",
			
			TavernModelTiers = new string[]{ "RE_tavern_tier01", "RE_tavern_tier02", "RE_tavern_tier03", },
			CastleModelTiers = new string[]{ "RE_keep_tier01", "RE_keep_tier02", "RE_keep_tier03" },
			FarmModelTiers = new string[]{ "RE_farm_crop_tier01", "RE_farm_crop_tier02", "RE_farm_crop_tier03" },
			SheepFarmModelTiers = new string[]{ "RE_farm_sheep_tier01", "RE_farm_sheep_tier02", "RE_farm_sheep_tier03" },
			CattleFarmModelTiers = new string[]{ "RE_farm_cattle_tier01", "RE_farm_cattle_tier02", "RE_farm_cattle_tier03" },
			WoodCutterModelTiers = new string[]{ "RE_woodcutter_tier01", "RE_woodcutter_tier02", "RE_woodcutter_tier03" },
			QuarryModelTiers = new string[]{ "RE_quarry_tier01", "RE_quarry_tier02", "RE_quarry_tier03" },
			HarbourModelTiers = new string[]{ "RE_harbour", "RE_harbour", "RE_harbour" },
			BarrackModelTiers = new string[]{ "RE_barracks_tier01", "RE_barracks_tier02", "RE_barracks_tier03" },
			ArcheryRangeModelTiers = new string[]{ "RE_archery_range_tier01", "RE_archery_range_tier02", "RE_archery_range_tier03" },
			StablesModelTiers = new string[]{ "RE_stables_tier01", "RE_stables_tier02", "RE_stables_tier03" },
			KnightsQuarterModelTiers = new string[]{ "RE_knight's_quarters_tier01_spring", "RE_knight's_quarters_tier02_spring", "RE_knight's_quarters_tier03_spring" },
			ChurchModelTiers = new string[]{ "RE_church_tier01_summer", "RE_church_tier02_summer", "RE_church_tier03_summer" },
			AbbeyModelPledgeLevels = new string[]{ "RE_abbey_tier01", "RE_abbey_tier02", "RE_abbey_tier03", "RE_abbey_tier04", "RE_abbey_tier05", "RE_abbey_tier06", "RE_abbey_tier07", "RE_abbey_tier08", "RE_abbey_tier09", "RE_abbey_tier10" },
			CathedralModel = "RE_cathedral",
			NaturalSilver = "RE_travelling_market",
			NaturalStone = "RE_stone_pile",
			NaturalWood = new string[]{ "RE_wood_pile_01", "RE_wood_pile_02" },
			VikingBarracksTiers = new string[]{ "RE_viking_barracks_tier01", "RE_viking_barracks_tier02", "RE_viking_barracks_tier03" },
			VikingOutpost = "RE_viking_outpost",
			WaterSourceIsland = "RE_watersource_island",
		};
		
		/// <summary>
		/// Summer table in the _HQ family. It matches SpringHQ entry for entry except in five
		/// places. TombModel, EnemyTowerModel, IncompleteEnemyTowerModel and
		/// KnightsQuarterModelTiers use _summer names. ClearingModel is RE_boulder_02, the second
		/// entry of RocksModels, rather than the first. Because the two tables are separate objects
		/// with separate arrays, editing an array in one never changes the other, even where their
		/// contents are identical. The two-entry arrays (rocks, deposits, slums, dams) are indexed
		/// 0 or 1, the four-entry HousesModels 0 to 3, and the tier arrays 0 to 2.
		/// </summary>
		public static OnDemandClientStructuresSetupSlots SummerHQ = new OnDemandClientStructuresSetupSlots { 
			ClearingModel = "RE_boulder_02",
			
			RocksModels = new string[]{ "RE_boulder_01", "RE_boulder_02" },
			
			GoldDepositModels = new string[]{ "RE_boulder_01_gold", "RE_boulder_02_gold" },
			SilverDepositModels = new string[]{ "RE_boulder_01_silver", "RE_boulder_02_silver" },
			CoalDepositModels = new string[]{ "RE_boulder_01_coal", "RE_boulder_02_coal" },
			
			TombModel = "RE_tomb_summer",
			DepotModel = "RE_depot",
			
			BlacksmithModels = new string[]{ "RE_blacksmith_tier01", "RE_blacksmith_tier02", "RE_blacksmith_tier03" },
			MarketModel = "RE_market",
			
			MansionsModels = new string[]{ "RE_houses_block_tier03a", "RE_houses_block_tier03b", "RE_houses_block_tier03c" },
			SlumsModels = new string[]{ "RE_houses_block_tier01a", "RE_houses_block_tier01b" },
			HousesModels = new string[]{ "RE_houses_block_tier02a", "RE_houses_block_tier02b", "RE_houses_block_tier02c", "RE_houses_block_tier02d" },
			
			FishModel = "RE_fish",
			DamModels = new string[]{ "RE_dam_01", "RE_dam_01" },
			DamModelsTall = new string[]{ "RE_dam_tall_01", "RE_dam_tall_02" },
			DamCornerModels = new string[]{ "RE_dam_corner_01", "RE_dam_corner_01" },
			DamCornerModelsTall = new string[]{ "RE_dam_tall_corner_01", "RE_dam_tall_corner_01" },
			
			CastleScaffolding = "RE_scaffolding_keep_HQ",
			PathScaffolding = "RE_scaffolding_road_HQ",		
			BridgeScaffolding = "RE_scaffolding_bridge_HQ",
			VikingScaffolding = "RE_scaffolding_generic_viking",
			
			GenericRandomScaffolding = new string[]{ "RE_scaffolding_generic_01_HQ", "RE_scaffolding_generic_02_HQ", "RE_scaffolding_generic_03_HQ" },
			RaiseLowerScaffolding = "RE_ground_scaffolding",
			
			GeneralScaffoldingHigh = "RE_generic_scaffolding",
			GeneralScaffoldingLow = "RE_generic_scaffolding_low",
			
			EnemyTowerModel = "RE_watchtower_summer",
			IncompleteEnemyTowerModel = "RE_watchtower_construction_summer",
			BanditCampModel = "RE_bandit_camp",
			InvaderCampModel = "RE_bandit_camp",
			RaiderCampModel = "RE_raiders_camp",
			WorkshopModel = "RE_workshop",
			FishingHutModel = "RE_fishing_shack",
			
			TavernModelTiers = new string[]{ "RE_tavern_tier01", "RE_tavern_tier02", "RE_tavern_tier03", },
			CastleModelTiers = new string[]{ "RE_keep_tier01", "RE_keep_tier02", "RE_keep_tier03" },
			FarmModelTiers = new string[]{ "RE_farm_crop_tier01", "RE_farm_crop_tier02", "RE_farm_crop_tier03" },
			SheepFarmModelTiers = new string[]{ "RE_farm_sheep_tier01", "RE_farm_sheep_tier02", "RE_farm_sheep_tier03" },
			CattleFarmModelTiers = new string[]{ "RE_farm_cattle_tier01", "RE_farm_cattle_tier02", "RE_farm_cattle_tier03" },
			WoodCutterModelTiers = new string[]{ "RE_woodcutter_tier01", "RE_woodcutter_tier02", "RE_woodcutter_tier03" },
			QuarryModelTiers = new string[]{ "RE_quarry_tier01", "RE_quarry_tier02", "RE_quarry_tier03" },
			HarbourModelTiers = new string[]{ "RE_harbour", "RE_harbour", "RE_harbour" },
			BarrackModelTiers = new string[]{ "RE_barracks_tier01", "RE_barracks_tier02", "RE_barracks_tier03" },
			ArcheryRangeModelTiers = new string[]{ "RE_archery_range_tier01", "RE_archery_range_tier02", "RE_archery_range_tier03" },
			StablesModelTiers = new string[]{ "RE_stables_tier01", "RE_stables_tier02", "RE_stables_tier03" },
			KnightsQuarterModelTiers = new string[]{ "RE_knight's_quarters_tier01_summer", "RE_knight's_quarters_tier02_summer", "RE_knight's_quarters_tier03_summer" },
			ChurchModelTiers = new string[]{ "RE_church_tier01_summer", "RE_church_tier02_summer", "RE_church_tier03_summer" },
			AbbeyModelPledgeLevels = new string[]{ "RE_abbey_tier01", "RE_abbey_tier02", "RE_abbey_tier03", "RE_abbey_tier04", "RE_abbey_tier05", "RE_abbey_tier06", "RE_abbey_tier07", "RE_abbey_tier08", "RE_abbey_tier09", "RE_abbey_tier10" },
			CathedralModel = "RE_cathedral",
			NaturalSilver = "RE_travelling_market",
			NaturalStone = "RE_stone_pile",
			NaturalWood = new string[]{ "RE_wood_pile_01", "RE_wood_pile_02" },
			VikingBarracksTiers = new string[]{ "RE_viking_barracks_tier01", "RE_viking_barracks_tier02", "RE_viking_barracks_tier03" },
			VikingOutpost = "RE_viking_outpost",
			WaterSourceIsland = "RE_watersource_island",
		};
		
		/// <summary>
		/// Winter table in the _HQ family. Unlike the other three seasons, most buildings carry a
		/// _winter marker: depot, blacksmith, market, every house block, tavern, keep, barracks,
		/// archery range, stables, harbour, all ten abbey levels and the cathedral. The keep, road
		/// and generic scaffolding also switch to _winter_HQ names. BridgeScaffolding,
		/// VikingScaffolding, the ground and generic scaffolding, FishingHutModel, RaiderCampModel,
		/// NaturalSilver and VikingBarracksTiers keep the names used by the other _HQ seasons.
		/// Blacksmith and woodcutter place _winter before the tier (RE_woodcutter_winter_tier02),
		/// while most others place it after (RE_keep_tier02_winter). A lookup that builds names by
		/// pattern would therefore not match every entry.
		/// </summary>
		public static OnDemandClientStructuresSetupSlots WinterHQ = new OnDemandClientStructuresSetupSlots { 
			ClearingModel = "RE_boulder_01_winter",
			
			RocksModels = new string[]{ "RE_boulder_01_winter", "RE_boulder_02_winter" },
			
			GoldDepositModels = new string[]{ "RE_boulder_01_winter_gold", "RE_boulder_02_winter_gold" },
			SilverDepositModels = new string[]{ "RE_boulder_01_winter_silver", "RE_boulder_02_winter_silver" },
			CoalDepositModels = new string[]{ "RE_boulder_01_winter_coal", "RE_boulder_02_winter_coal" },
			
			TombModel = "RE_tomb_winter",
			DepotModel = "RE_depot_winter",
			
			BlacksmithModels = new string[]{ "RE_blacksmith_winter_tier01", "RE_blacksmith_winter_tier02", "RE_blacksmith_winter_tier03" },
			MarketModel = "RE_market_winter",
			
			MansionsModels = new string[]{ "RE_houses_block_tier03a_winter", "RE_houses_block_tier03b_winter", "RE_houses_block_tier03c_winter" },
			SlumsModels = new string[]{ "RE_houses_block_tier01a_winter", "RE_houses_block_tier01b_winter" },
			HousesModels = new string[]{ "RE_houses_block_tier02a_winter", "RE_houses_block_tier02b_winter", "RE_houses_block_tier02c_winter", "RE_houses_block_tier02d_winter" },
			
			FishModel = "RE_fish",
			DamModels = new string[]{ "RE_dam_01", "RE_dam_01" },
			DamModelsTall = new string[]{ "RE_dam_tall_01", "RE_dam_tall_02" },
			DamCornerModels = new string[]{ "RE_dam_corner_01", "RE_dam_corner_01" },
			DamCornerModelsTall = new string[]{ "RE_dam_tall_corner_01", "RE_dam_tall_corner_01" },
			
			CastleScaffolding = "RE_scaffolding_keep_winter_HQ",
			PathScaffolding = "RE_scaffolding_road_winter_HQ",		
			BridgeScaffolding = "RE_scaffolding_bridge_HQ",
			VikingScaffolding = "RE_scaffolding_generic_viking",
			
			GenericRandomScaffolding = new string[]{ "RE_scaffolding_generic_01_winter_HQ", "RE_scaffolding_generic_02_winter_HQ", "RE_scaffolding_generic_03_winter_HQ" },
			RaiseLowerScaffolding = "RE_ground_scaffolding",
			
			GeneralScaffoldingHigh = "RE_generic_scaffolding",
			GeneralScaffoldingLow = "RE_generic_scaffolding_low",
			
			EnemyTowerModel = "RE_watchtower_winter",
			IncompleteEnemyTowerModel = "RE_watchtower_construction_winter",
			BanditCampModel = "RE_bandit_camp_winter",
			InvaderCampModel = "RE_bandit_camp_winter",
			RaiderCampModel = "RE_raiders_camp",
			WorkshopModel = "RE_workshop_winter",
			FishingHutModel = "RE_fishing_shack",
			
			TavernModelTiers = new string[]{ "RE_tavern_tier01_winter", "RE_tavern_tier02_winter", "RE_tavern_tier03_winter", },
			CastleModelTiers = new string[]{ "RE_keep_tier01_winter", "RE_keep_tier02_winter", "RE_keep_tier03_winter" },
			FarmModelTiers = new string[]{ "RE_farm_crop_tier01_winter", "RE_farm_crop_tier02_winter", "RE_farm_crop_tier03_winter" },
			SheepFarmModelTiers = new string[]{ "RE_farm_sheep_tier01_winter", "RE_farm_sheep_tier02_winter", "RE_farm_sheep_tier03_winter" },
			CattleFarmModelTiers = new string[]{ "RE_farm_cattle_tier01_winter", "RE_farm_cattle_tier02_winter", "RE_farm_cattle_tier03_winter" },
			WoodCutterModelTiers = new string[]{ "RE_woodcutter_winter_tier01", "RE_woodcutter_winter_tier02", "RE_woodcutter_winter_tier03" },
			QuarryModelTiers = new string[]{ "RE_quarry_winter_tier01", "RE_quarry_winter_tier02", "RE_quarry_winter_tier03" },
			HarbourModelTiers = new string[]{ "RE_harbour_winter", "RE_harbour_winter", "RE_harbour_winter" },
			BarrackModelTiers = new string[]{ "RE_barracks_tier01_winter", "RE_barracks_tier02_winter", "RE_barracks_tier03_winter" },
			ArcheryRangeModelTiers = new string[]{ "RE_archery_range_tier01_winter", "RE_archery_range_tier02_winter", "RE_archery_range_tier03_winter" },
			StablesModelTiers = new string[]{ "RE_stables_tier01_winter", "RE_stables_tier02_winter", "RE_stables_tier03_winter" },
			KnightsQuarterModelTiers = new string[]{ "RE_knight's_quarters_tier01_winter", "RE_knight's_quarters_tier02_winter", "RE_knight's_quarters_tier03_winter" },
			ChurchModelTiers = new string[]{ "RE_church_tier01_winter", "RE_church_tier02_winter", "RE_church_tier03_winter" },
			AbbeyModelPledgeLevels = new string[]{ "RE_abbey_tier01_winter", "RE_abbey_tier02_winter", "RE_abbey_tier03_winter", "RE_abbey_tier04_winter", "RE_abbey_tier05_winter", "RE_abbey_tier06_winter", "RE_abbey_tier07_winter", "RE_abbey_tier08_winter", "RE_abbey_tier09_winter", "RE_abbey_tier10_winter" },
			CathedralModel = "RE_cathedral_winter",
			NaturalSilver = "RE_travelling_market",
			NaturalStone = "RE_stone_pile_winter",
			NaturalWood = new string[]{ "RE_wood_pile_01_winter", "RE_wood_pile_02_winter" },
			VikingBarracksTiers = new string[]{ "RE_viking_barracks_tier01", "RE_viking_barracks_tier02", "RE_viking_barracks_tier03" },
			VikingOutpost = "RE_viking_outpost",
			WaterSourceIsland = "RE_watersource_island_winter",
		};
		
		/// <summary>
		/// Autumn table in the second family. Most names append _LQ_R2T to the matching AutumnHQ
		/// name, but the suffix is not applied uniformly. Gold, silver and coal deposits end in _LQ
		/// only. Dams, ground and generic scaffolding and the fishing shack end in _R2T only.
		/// FishModel stays the plain RE_fish. Unlike AutumnHQ, TavernModelTiers has no trailing
		/// comma, which C# accepts either way, so the array still has three entries. The counts
		/// match AutumnHQ slot for slot, so an index valid in AutumnHQ is also valid here: for
		/// example, index 9 of AbbeyModelPledgeLevels gives RE_abbey_tier10_LQ_R2T.
		/// </summary>
		public static OnDemandClientStructuresSetupSlots AutumnLQ = new OnDemandClientStructuresSetupSlots { 
			ClearingModel = "RE_boulder_01_autumn_LQ_R2T",
			
			RocksModels = new string[]{ "RE_boulder_01_autumn_LQ_R2T", "RE_boulder_02_autumn_LQ_R2T" },
			
			GoldDepositModels = new string[]{ "RE_boulder_01_autumn_gold_LQ", "RE_boulder_02_autumn_gold_LQ" },
			SilverDepositModels = new string[]{ "RE_boulder_01_autumn_silver_LQ", "RE_boulder_02_autumn_silver_LQ" },
			CoalDepositModels = new string[]{ "RE_boulder_01_autumn_coal_LQ", "RE_boulder_02_autumn_coal_LQ" },
			
			TombModel = "RE_tomb_autumn_LQ_R2T",
			DepotModel = "RE_depot_LQ_R2T",
			
			BlacksmithModels = new string[]{ "RE_blacksmith_tier01_LQ_R2T", "RE_blacksmith_tier02_LQ_R2T", "RE_blacksmith_tier03_LQ_R2T" },
			MarketModel = "RE_market_LQ_R2T",
			
			MansionsModels = new string[]{ "RE_houses_block_tier03a_autumn_LQ_R2T", "RE_houses_block_tier03b_LQ_R2T", "RE_houses_block_tier03c_autumn_LQ_R2T" },
			SlumsModels = new string[]{ "RE_houses_block_tier01a_autumn_LQ_R2T", "RE_houses_block_tier01b_autumn_LQ_R2T" },
			HousesModels = new string[]{ "RE_houses_block_tier02a_autumn_LQ_R2T", "RE_houses_block_tier02b_autumn_LQ_R2T", "RE_houses_block_tier02c_LQ_R2T", "RE_houses_block_tier02d_autumn_LQ_R2T" },
			
			FishModel = "RE_fish",
			DamModels = new string[]{ "RE_dam_01_R2T", "RE_dam_01_R2T" },
			DamModelsTall = new string[]{ "RE_dam_tall_01_R2T", "RE_dam_tall_02_R2T" },
			DamCornerModels = new string[]{ "RE_dam_corner_01_R2T", "RE_dam_corner_01_R2T" },
			DamCornerModelsTall = new string[]{ "RE_dam_tall_corner_01_R2T", "RE_dam_tall_corner_01_R2T" },
			
			CastleScaffolding = "RE_scaffolding_keep_LQ_R2T",
			PathScaffolding = "RE_scaffolding_road_LQ_R2T",		
			BridgeScaffolding = "RE_scaffolding_bridge_LQ_R2T",
			VikingScaffolding = "RE_scaffolding_generic_viking_LQ_R2T",
			
			GenericRandomScaffolding = new string[]{ "RE_scaffolding_generic_01_LQ_R2T", "RE_scaffolding_generic_02_LQ_R2T", "RE_scaffolding_generic_03_LQ_R2T" },
			RaiseLowerScaffolding = "RE_ground_scaffolding_R2T",
			
			GeneralScaffoldingHigh = "RE_generic_scaffolding_R2T",
			GeneralScaffoldingLow = "RE_generic_scaffolding_low_R2T",
			
			EnemyTowerModel = "RE_watchtower_autumn_LQ_R2T",
			IncompleteEnemyTowerModel = "RE_watchtower_construction_autumn_LQ_R2T",
			BanditCampModel = "RE_bandit_camp_autumn_LQ_R2T",
			InvaderCampModel = "RE_bandit_camp_autumn_LQ_R2T",
			RaiderCampModel = "RE_raiders_camp_LQ_R2T",
			WorkshopModel = "RE_workshop_LQ_R2T",
			FishingHutModel = "RE_fishing_shack_R2T",
			
			TavernModelTiers = new string[]{ "RE_tavern_tier01_LQ_R2T", "RE_tavern_tier02_LQ_R2T", "RE_tavern_tier03_LQ_R2T" },
			CastleModelTiers = new string[]{ "RE_keep_tier01_LQ_R2T", "RE_keep_tier02_LQ_R2T", "RE_keep_tier03_LQ_R2T" },
			FarmModelTiers = new string[]{ "RE_farm_crop_tier01_autumn_LQ_R2T", "RE_farm_crop_tier02_autumn_LQ_R2T", "RE_farm_crop_tier03_autumn_LQ_R2T" },
			SheepFarmModelTiers = new string[]{ "RE_farm_sheep_tier01_autumn_LQ_R2T", "RE_farm_sheep_tier02_autumn_LQ_R2T", "RE_farm_sheep_tier03_autumn_LQ_R2T" },
			CattleFarmModelTiers = new string[]{ "RE_farm_cattle_tier01_autumn_LQ_R2T", "RE_farm_cattle_tier02_autumn_LQ_R2T", "RE_farm_cattle_tier03_autumn_LQ_R2T" },
			WoodCutterModelTiers = new string[]{ "RE_woodcutter_autumn_tier01_LQ_R2T", "RE_woodcutter_autumn_tier02_LQ_R2T", "RE_woodcutter_autumn_tier03_LQ_R2T" },
			QuarryModelTiers = new string[]{ "RE_quarry_autumn_tier01_LQ_R2T", "RE_quarry_autumn_tier02_LQ_R2T", "RE_quarry_autumn_tier03_LQ_R2T" },
			HarbourModelTiers = new string[]{ "RE_harbour_LQ_R2T", "RE_harbour_LQ_R2T", "RE_harbour_LQ_R2T" },
			BarrackModelTiers = new string[]{ "RE_barracks_tier01_LQ_R2T", "RE_barracks_tier02_LQ_R2T", "RE_barracks_tier03_LQ_R2T" },
			ArcheryRangeModelTiers = new string[]{ "RE_archery_range_tier01_LQ_R2T", "RE_archery_range_tier02_LQ_R2T", "RE_archery_range_tier03_LQ_R2T" },
			StablesModelTiers = new string[]{ "RE_stables_tier01_LQ_R2T", "RE_stables_tier02_LQ_R2T", "RE_stables_tier03_LQ_R2T" },
			KnightsQuarterModelTiers = new string[]{ "RE_knight's_quarters_tier01_autumn_LQ_R2T", "RE_knight's_quarters_tier02_autumn_LQ_R2T", "RE_knight's_quarters_tier03_autumn_LQ_R2T" },
			ChurchModelTiers = new string[]{ "RE_church_tier01_autumn_LQ_R2T", "RE_church_tier02_autumn_LQ_R2T", "RE_church_tier03_autumn_LQ_R2T" },
			AbbeyModelPledgeLevels = new string[]{ "RE_abbey_tier01_LQ_R2T", "RE_abbey_tier02_LQ_R2T", "RE_abbey_tier03_LQ_R2T", "RE_abbey_tier04_LQ_R2T", "RE_abbey_tier05_LQ_R2T", "RE_abbey_tier06_LQ_R2T", "RE_abbey_tier07_LQ_R2T", "RE_abbey_tier08_LQ_R2T", "RE_abbey_tier09_LQ_R2T", "RE_abbey_tier10_LQ_R2T" },
			CathedralModel = "RE_cathedral_LQ_R2T",
			NaturalSilver = "RE_travelling_market_LQ_R2T",
			NaturalStone = "RE_stone_pile_autumn_LQ_R2T",
			NaturalWood = new string[]{ "RE_wood_pile_01_autumn_LQ_R2T", "RE_wood_pile_02_autumn_LQ_R2T" },
			VikingBarracksTiers = new string[]{ "RE_viking_barracks_tier01_LQ_R2T", "RE_viking_barracks_tier02_LQ_R2T", "RE_viking_barracks_tier03_LQ_R2T" },
			VikingOutpost = "RE_viking_outpost_LQ_R2T",
			WaterSourceIsland = "RE_watersource_island_LQ_R2T",
		};
		
		/// <summary>
		/// Spring table in the second family, following SpringHQ with the suffixes described for
		/// AutumnLQ. ClearingModel here is RE_boulder_01_LQ_R2T, and SummerLQ uses the same name,
		/// whereas SpringHQ and SummerHQ use different boulders. Only TombModel, the two watchtower
		/// names and KnightsQuarterModelTiers carry _spring. ChurchModelTiers uses the
		/// _summer_LQ_R2T church names, the same as SummerLQ. The abbey has ten pledge-level
		/// entries and each tier array has three, so the valid index ranges are 0 to 9 and 0 to 2.
		/// </summary>
		public static OnDemandClientStructuresSetupSlots SpringLQ = new OnDemandClientStructuresSetupSlots { 
			ClearingModel = "RE_boulder_01_LQ_R2T",
			
			RocksModels = new string[]{ "RE_boulder_01_LQ_R2T", "RE_boulder_02_LQ_R2T" },
			
			GoldDepositModels = new string[]{ "RE_boulder_01_gold_LQ", "RE_boulder_02_gold_LQ" },
			SilverDepositModels = new string[]{ "RE_boulder_01_silver_LQ", "RE_boulder_02_silver_LQ" },
			CoalDepositModels = new string[]{ "RE_boulder_01_coal_LQ", "RE_boulder_02_coal_LQ" },
			
			TombModel = "RE_tomb_spring_LQ_R2T",
			DepotModel = "RE_depot_LQ_R2T",
			
			BlacksmithModels = new string[]{ "RE_blacksmith_tier01_LQ_R2T", "RE_blacksmith_tier02_LQ_R2T", "RE_blacksmith_tier03_LQ_R2T" },
			MarketModel = "RE_market_LQ_R2T",
			
			MansionsModels = new string[]{ "RE_houses_block_tier03a_LQ_R2T", "RE_houses_block_tier03b_LQ_R2T", "RE_houses_block_tier03c_LQ_R2T" },
			SlumsModels = new string[]{ "RE_houses_block_tier01a_LQ_R2T", "RE_houses_block_tier01b_LQ_R2T" },
			HousesModels = new string[]{ "RE_houses_block_tier02a_LQ_R2T", "RE_houses_block_tier02b_LQ_R2T", "RE_houses_block_tier02c_LQ_R2T", "RE_houses_block_tier02d_LQ_R2T" },
			
			FishModel = "RE_fish",
			DamModels = new string[]{ "RE_dam_01_R2T", "RE_dam_01_R2T" },
			DamModelsTall = new string[]{ "RE_dam_tall_01_R2T", "RE_dam_tall_02_R2T" },
			DamCornerModels = new string[]{ "RE_dam_corner_01_R2T", "RE_dam_corner_01_R2T" },
			DamCornerModelsTall = new string[]{ "RE_dam_tall_corner_01_R2T", "RE_dam_tall_corner_01_R2T" },
			
			CastleScaffolding = "RE_scaffolding_keep_LQ_R2T",
			PathScaffolding = "RE_scaffolding_road_LQ_R2T",		
			BridgeScaffolding = "RE_scaffolding_bridge_LQ_R2T",
			VikingScaffolding = "RE_scaffolding_generic_viking_LQ_R2T",
			
			GenericRandomScaffolding = new string[]{ "RE_scaffolding_generic_01_LQ_R2T", "RE_scaffolding_generic_02_LQ_R2T", "RE_scaffolding_generic_03_LQ_R2T" },
			RaiseLowerScaffolding = "RE_ground_scaffolding_R2T",
			
			GeneralScaffoldingHigh = "RE_generic_scaffolding_R2T",
			GeneralScaffoldingLow = "RE_generic_scaffolding_low_R2T",
			
			EnemyTowerModel = "RE_watchtower_spring_LQ_R2T",
			IncompleteEnemyTowerModel = "RE_watchtower_construction_spring_LQ_R2T",
			BanditCampModel = "RE_bandit_camp_LQ_R2T",
			InvaderCampModel = "RE_bandit_camp_LQ_R2T",
			RaiderCampModel = "RE_raiders_camp_LQ_R2T",
			WorkshopModel = "RE_workshop_LQ_R2T",
			FishingHutModel = "RE_fishing_shack_R2T",
			
			TavernModelTiers = new string[]{ "RE_tavern_tier01_LQ_R2T", "RE_tavern_tier02_LQ_R2T", "RE_tavern_tier03_LQ_R2T" },
			CastleModelTiers = new string[]{ "RE_keep_tier01_LQ_R2T", "RE_keep_tier02_LQ_R2T", "RE_keep_tier03_LQ_R2T" },
			FarmModelTiers = new string[]{ "RE_farm_crop_tier01_LQ_R2T", "RE_farm_crop_tier02_LQ_R2T", "RE_farm_crop_tier03_LQ_R2T" },
			SheepFarmModelTiers = new string[]{ "RE_farm_sheep_tier01_LQ_R2T", "RE_farm_sheep_tier02_LQ_R2T", "RE_farm_sheep_tier03_LQ_R2T" },
			CattleFarmModelTiers = new string[]{ "RE_farm_cattle_tier01_LQ_R2T", "RE_farm_cattle_tier02_LQ_R2T", "RE_farm_cattle_tier03_LQ_R2T" },
			WoodCutterModelTiers = new string[]{ "RE_woodcutter_tier01_LQ_R2T", "RE_woodcutter_tier02_LQ_R2T", "RE_woodcutter_tier03_LQ_R2T" },
			QuarryModelTiers = new string[]{ "RE_quarry_tier01_LQ_R2T", "RE_quarry_tier02_LQ_R2T", "RE_quarry_tier03_LQ_R2T" },
			HarbourModelTiers = new string[]{ "RE_harbour_LQ_R2T", "RE_harbour_LQ_R2T", "RE_harbour_LQ_R2T" },
			BarrackModelTiers = new string[]{ "RE_barracks_tier01_LQ_R2T", "RE_barracks_tier02_LQ_R2T", "RE_barracks_tier03_LQ_R2T" },
			ArcheryRangeModelTiers = new string[]{ "RE_archery_range_tier01_LQ_R2T", "RE_archery_range_tier02_LQ_R2T", "RE_archery_range_tier03_LQ_R2T" },
			StablesModelTiers = new string[]{ "RE_stables_tier01_LQ_R2T", "RE_stables_tier02_LQ_R2T", "RE_stables_tier03_LQ_R2T" },
			KnightsQuarterModelTiers = new string[]{ "RE_knight's_quarters_tier01_spring_LQ_R2T", "RE_knight's_quarters_tier02_spring_LQ_R2T", "RE_knight's_quarters_tier03_spring_LQ_R2T" },
			ChurchModelTiers = new string[]{ "RE_church_tier01_summer_LQ_R2T", "RE_church_tier02_summer_LQ_R2T", "RE_church_tier03_summer_LQ_R2T" },
			AbbeyModelPledgeLevels = new string[]{ "RE_abbey_tier01_LQ_R2T", "RE_abbey_tier02_LQ_R2T", "RE_abbey_tier03_LQ_R2T", "RE_abbey_tier04_LQ_R2T", "RE_abbey_tier05_LQ_R2T", "RE_abbey_tier06_LQ_R2T", "RE_abbey_tier07_LQ_R2T", "RE_abbey_tier08_LQ_R2T", "RE_abbey_tier09_LQ_R2T", "RE_abbey_tier10_LQ_R2T" },
			CathedralModel = "RE_cathedral_LQ_R2T",
			NaturalSilver = "RE_travelling_market_LQ_R2T",
			NaturalStone = "RE_stone_pile_LQ_R2T",
			NaturalWood = new string[]{ "RE_wood_pile_01_LQ_R2T", "RE_wood_pile_02_LQ_R2T" },
			VikingBarracksTiers = new string[]{ "RE_viking_barracks_tier01_LQ_R2T", "RE_viking_barracks_tier02_LQ_R2T", "RE_viking_barracks_tier03_LQ_R2T" },
			VikingOutpost = "RE_viking_outpost_LQ_R2T",
			WaterSourceIsland = "RE_watersource_island_LQ_R2T",
		};
		
		/// <summary>
		/// Summer table in the second family. It differs from SpringLQ only in TombModel,
		/// EnemyTowerModel, IncompleteEnemyTowerModel and KnightsQuarterModelTiers, which use
		/// _summer instead of _spring. Every other string, including ClearingModel and
		/// ChurchModelTiers, is identical to SpringLQ, but it is held in separate arrays. A change
		/// meant for both seasons must therefore be made in both initializers. No slot in this
		/// table is null, so any entry can be read without a null check, unlike in Ruined.
		/// </summary>
		public static OnDemandClientStructuresSetupSlots SummerLQ = new OnDemandClientStructuresSetupSlots { 
			ClearingModel = "RE_boulder_01_LQ_R2T",
			
			RocksModels = new string[]{ "RE_boulder_01_LQ_R2T", "RE_boulder_02_LQ_R2T" },
			
			GoldDepositModels = new string[]{ "RE_boulder_01_gold_LQ", "RE_boulder_02_gold_LQ" },
			SilverDepositModels = new string[]{ "RE_boulder_01_silver_LQ", "RE_boulder_02_silver_LQ" },
			CoalDepositModels = new string[]{ "RE_boulder_01_coal_LQ", "RE_boulder_02_coal_LQ" },
			
			TombModel = "RE_tomb_summer_LQ_R2T",
			DepotModel = "RE_depot_LQ_R2T",
			
			BlacksmithModels = new string[]{ "RE_blacksmith_tier01_LQ_R2T", "RE_blacksmith_tier02_LQ_R2T", "RE_blacksmith_tier03_LQ_R2T" },
			MarketModel = "RE_market_LQ_R2T",
			
			MansionsModels = new string[]{ "RE_houses_block_tier03a_LQ_R2T", "RE_houses_block_tier03b_LQ_R2T", "RE_houses_block_tier03c_LQ_R2T" },
			SlumsModels = new string[]{ "RE_houses_block_tier01a_LQ_R2T", "RE_houses_block_tier01b_LQ_R2T" },
			HousesModels = new string[]{ "RE_houses_block_tier02a_LQ_R2T", "RE_houses_block_tier02b_LQ_R2T", "RE_houses_block_tier02c_LQ_R2T", "RE_houses_block_tier02d_LQ_R2T" },
			
			FishModel = "RE_fish",
			DamModels = new string[]{ "RE_dam_01_R2T", "RE_dam_01_R2T" },
			DamModelsTall = new string[]{ "RE_dam_tall_01_R2T", "RE_dam_tall_02_R2T" },
			DamCornerModels = new string[]{ "RE_dam_corner_01_R2T", "RE_dam_corner_01_R2T" },
			DamCornerModelsTall = new string[]{ "RE_dam_tall_corner_01_R2T", "RE_dam_tall_corner_01_R2T" },
			
			CastleScaffolding = "RE_scaffolding_keep_LQ_R2T",
			PathScaffolding = "RE_scaffolding_road_LQ_R2T",		
			BridgeScaffolding = "RE_scaffolding_bridge_LQ_R2T",
			VikingScaffolding = "RE_scaffolding_generic_viking_LQ_R2T",
			
			GenericRandomScaffolding = new string[]{ "RE_scaffolding_generic_01_LQ_R2T", "RE_scaffolding_generic_02_LQ_R2T", "RE_scaffolding_generic_03_LQ_R2T" },
			RaiseLowerScaffolding = "RE_ground_scaffolding_R2T",
			
			GeneralScaffoldingHigh = "RE_generic_scaffolding_R2T",
			GeneralScaffoldingLow = "RE_generic_scaffolding_low_R2T",
			
			EnemyTowerModel = "RE_watchtower_summer_LQ_R2T",
			IncompleteEnemyTowerModel = "RE_watchtower_construction_summer_LQ_R2T",
			BanditCampModel = "RE_bandit_camp_LQ_R2T",
			InvaderCampModel = "RE_bandit_camp_LQ_R2T",
			RaiderCampModel = "RE_raiders_camp_LQ_R2T",
			WorkshopModel = "RE_workshop_LQ_R2T",
			FishingHutModel = "RE_fishing_shack_R2T",
			
			TavernModelTiers = new string[]{ "RE_tavern_tier01_LQ_R2T", "RE_tavern_tier02_LQ_R2T", "RE_tavern_tier03_LQ_R2T" },
			CastleModelTiers = new string[]{ "RE_keep_tier01_LQ_R2T", "RE_keep_tier02_LQ_R2T", "RE_keep_tier03_LQ_R2T" },
			FarmModelTiers = new string[]{ "RE_farm_crop_tier01_LQ_R2T", "RE_farm_crop_tier02_LQ_R2T", "RE_farm_crop_tier03_LQ_R2T" },
			SheepFarmModelTiers = new string[]{ "RE_farm_sheep_tier01_LQ_R2T", "RE_farm_sheep_tier02_LQ_R2T", "RE_farm_sheep_tier03_LQ_R2T" },
			CattleFarmModelTiers = new string[]{ "RE_farm_cattle_tier01_LQ_R2T", "RE_farm_cattle_tier02_LQ_R2T", "RE_farm_cattle_tier03_LQ_R2T" },
			WoodCutterModelTiers = new string[]{ "RE_woodcutter_tier01_LQ_R2T", "RE_woodcutter_tier02_LQ_R2T", "RE_woodcutter_tier03_LQ_R2T" },
			QuarryModelTiers = new string[]{ "RE_quarry_tier01_LQ_R2T", "RE_quarry_tier02_LQ_R2T", "RE_quarry_tier03_LQ_R2T" },
			HarbourModelTiers = new string[]{ "RE_harbour_LQ_R2T", "RE_harbour_LQ_R2T", "RE_harbour_LQ_R2T" },
			BarrackModelTiers = new string[]{ "RE_barracks_tier01_LQ_R2T", "RE_barracks_tier02_LQ_R2T", "RE_barracks_tier03_LQ_R2T" },
			ArcheryRangeModelTiers = new string[]{ "RE_archery_range_tier01_LQ_R2T", "RE_archery_range_tier02_LQ_R2T", "RE_archery_range_tier03_LQ_R2T" },
			StablesModelTiers = new string[]{ "RE_stables_tier01_LQ_R2T", "RE_stables_tier02_LQ_R2T", "RE_stables_tier03_LQ_R2T" },
			KnightsQuarterModelTiers = new string[]{ "RE_knight's_quarters_tier01_summer_LQ_R2T", "RE_knight's_quarters_tier02_summer_LQ_R2T", "RE_knight's_quarters_tier03_summer_LQ_R2T" },
			ChurchModelTiers = new string[]{ "RE_church_tier01_summer_LQ_R2T", "RE_church_tier02_summer_LQ_R2T", "RE_church_tier03_summer_LQ_R2T" },
			AbbeyModelPledgeLevels = new string[]{ "RE_abbey_tier01_LQ_R2T", "RE_abbey_tier02_LQ_R2T", "RE_abbey_tier03_LQ_R2T", "RE_abbey_tier04_LQ_R2T", "RE_abbey_tier05_LQ_R2T", "RE_abbey_tier06_LQ_R2T", "RE_abbey_tier07_LQ_R2T", "RE_abbey_tier08_LQ_R2T", "RE_abbey_tier09_LQ_R2T", "RE_abbey_tier10_LQ_R2T" },
			CathedralModel = "RE_cathedral_LQ_R2T",
			NaturalSilver = "RE_travelling_market_LQ_R2T",
			NaturalStone = "RE_stone_pile_LQ_R2T",
			NaturalWood = new string[]{ "RE_wood_pile_01_LQ_R2T", "RE_wood_pile_02_LQ_R2T" },
			VikingBarracksTiers = new string[]{ "RE_viking_barracks_tier01_LQ_R2T", "RE_viking_barracks_tier02_LQ_R2T", "RE_viking_barracks_tier03_LQ_R2T" },
			VikingOutpost = "RE_viking_outpost_LQ_R2T",
			WaterSourceIsland = "RE_watersource_island_LQ_R2T",
		};
		
		/// <summary>
		/// Winter table in the second family, mirroring WinterHQ's choice of which buildings get a
		/// _winter marker. The naming does not follow a single pattern. House and mansion blocks
		/// end in _winter_R2T with no LQ. Deposits end in _winter_gold_LQ and similar, with no R2T.
		/// WaterSourceIsland puts LQ before winter (RE_watersource_island_LQ_winter_R2T).
		/// Blacksmith and woodcutter put winter before the tier, as in WinterHQ.
		/// VikingBarracksTiers, VikingScaffolding, BridgeScaffolding and RaiderCampModel use the
		/// same names as the other second-family seasons. Matching a string against these names
		/// therefore needs the exact literal, not a rebuilt pattern.
		/// </summary>
		public static OnDemandClientStructuresSetupSlots WinterLQ = new OnDemandClientStructuresSetupSlots { 
			ClearingModel = "RE_boulder_01_winter_LQ_R2T",
			
			RocksModels = new string[]{ "RE_boulder_01_winter_LQ_R2T", "RE_boulder_02_winter_LQ_R2T" },
			
			GoldDepositModels = new string[]{ "RE_boulder_01_winter_gold_LQ", "RE_boulder_02_winter_gold_LQ" },
			SilverDepositModels = new string[]{ "RE_boulder_01_winter_silver_LQ", "RE_boulder_02_winter_silver_LQ" },
			CoalDepositModels = new string[]{ "RE_boulder_01_winter_coal_LQ", "RE_boulder_02_winter_coal_LQ" },
			
			TombModel = "RE_tomb_winter_LQ_R2T",
			DepotModel = "RE_depot_winter_LQ_R2T",
			
			BlacksmithModels = new string[]{ "RE_blacksmith_winter_tier01_LQ_R2T", "RE_blacksmith_winter_tier02_LQ_R2T", "RE_blacksmith_winter_tier03_LQ_R2T" },
			MarketModel = "RE_market_winter_LQ_R2T",
			
			MansionsModels = new string[]{ "RE_houses_block_tier03a_winter_R2T", "RE_houses_block_tier03b_winter_R2T", "RE_houses_block_tier03c_winter_R2T" },
			SlumsModels = new string[]{ "RE_houses_block_tier01a_winter_R2T", "RE_houses_block_tier01b_winter_R2T" },
			HousesModels = new string[]{ "RE_houses_block_tier02a_winter_R2T", "RE_houses_block_tier02b_winter_R2T", "RE_houses_block_tier02c_winter_R2T", "RE_houses_block_tier02d_winter_R2T" },
			
			FishModel = "RE_fish",
			DamModels = new string[]{ "RE_dam_01_R2T", "RE_dam_01_R2T" },
			DamModelsTall = new string[]{ "RE_dam_tall_01_R2T", "RE_dam_tall_02_R2T" },
			DamCornerModels = new string[]{ "RE_dam_corner_01_R2T", "RE_dam_corner_01_R2T" },
			DamCornerModelsTall = new string[]{ "RE_dam_tall_corner_01_R2T", "RE_dam_tall_corner_01_R2T" },
			
			CastleScaffolding = "RE_scaffolding_keep_winter_LQ_R2T",
			PathScaffolding = "RE_scaffolding_road_winter_LQ_R2T",		
			BridgeScaffolding = "RE_scaffolding_bridge_LQ_R2T",
			VikingScaffolding = "RE_scaffolding_generic_viking_LQ_R2T",
			
			GenericRandomScaffolding = new string[]{ "RE_scaffolding_generic_01_winter_LQ_R2T", "RE_scaffolding_generic_02_winter_LQ_R2T", "RE_scaffolding_generic_03_winter_LQ_R2T" },
			RaiseLowerScaffolding = "RE_ground_scaffolding_R2T",
			
			GeneralScaffoldingHigh = "RE_generic_scaffolding_R2T",
			GeneralScaffoldingLow = "RE_generic_scaffolding_low_R2T",
			
			EnemyTowerModel = "RE_watchtower_winter_LQ_R2T",
			IncompleteEnemyTowerModel = "RE_watchtower_construction_winter_LQ_R2T",
			BanditCampModel = "RE_bandit_camp_winter_LQ_R2T",
			InvaderCampModel = "RE_bandit_camp_winter_LQ_R2T",
			RaiderCampModel = "RE_raiders_camp_LQ_R2T",
			WorkshopModel = "RE_workshop_winter_LQ_R2T",
			FishingHutModel = "RE_fishing_shack_R2T",
			
			TavernModelTiers = new string[]{ "RE_tavern_tier01_winter_LQ_R2T", "RE_tavern_tier02_winter_LQ_R2T", "RE_tavern_tier03_winter_LQ_R2T" },
			CastleModelTiers = new string[]{ "RE_keep_tier01_winter_LQ_R2T", "RE_keep_tier02_winter_LQ_R2T", "RE_keep_tier03_winter_LQ_R2T" },
			FarmModelTiers = new string[]{ "RE_farm_crop_tier01_winter_LQ_R2T", "RE_farm_crop_tier02_winter_LQ_R2T", "RE_farm_crop_tier03_winter_LQ_R2T" },
			SheepFarmModelTiers = new string[]{ "RE_farm_sheep_tier01_winter_LQ_R2T", "RE_farm_sheep_tier02_winter_LQ_R2T", "RE_farm_sheep_tier03_winter_LQ_R2T" },
			CattleFarmModelTiers = new string[]{ "RE_farm_cattle_tier01_winter_LQ_R2T", "RE_farm_cattle_tier02_winter_LQ_R2T", "RE_farm_cattle_tier03_winter_LQ_R2T" },
			WoodCutterModelTiers = new string[]{ "RE_woodcutter_winter_tier01_LQ_R2T", "RE_woodcutter_winter_tier02_LQ_R2T", "RE_woodcutter_winter_tier03_LQ_R2T" },
			QuarryModelTiers = new string[]{ "RE_quarry_winter_tier01_LQ_R2T", "RE_quarry_winter_tier02_LQ_R2T", "RE_quarry_winter_tier03_LQ_R2T" },
			HarbourModelTiers = new string[]{ "RE_harbour_winter_LQ_R2T", "RE_harbour_winter_LQ_R2T", "RE_harbour_winter_LQ_R2T" },
			BarrackModelTiers = new string[]{ "RE_barracks_tier01_winter_LQ_R2T", "RE_barracks_tier02_winter_LQ_R2T", "RE_barracks_tier03_winter_LQ_R2T" },
			ArcheryRangeModelTiers = new string[]{ "RE_archery_range_tier01_winter_LQ_R2T", "RE_archery_range_tier02_winter_LQ_R2T", "RE_archery_range_tier03_winter_LQ_R2T" },
			StablesModelTiers = new string[]{ "RE_stables_tier01_winter_LQ_R2T", "RE_stables_tier02_winter_LQ_R2T", "RE_stables_tier03_winter_LQ_R2T" },
			KnightsQuarterModelTiers = new string[]{ "RE_knight's_quarters_tier01_winter_LQ_R2T", "RE_knight's_quarters_tier02_winter_LQ_R2T", "RE_knight's_quarters_tier03_winter_LQ_R2T" },
			ChurchModelTiers = new string[]{ "RE_church_tier01_winter_LQ_R2T", "RE_church_tier02_winter_LQ_R2T", "RE_church_tier03_winter_LQ_R2T" },
			AbbeyModelPledgeLevels = new string[]{ "RE_abbey_tier01_winter_LQ_R2T", "RE_abbey_tier02_winter_LQ_R2T", "RE_abbey_tier03_winter_LQ_R2T", "RE_abbey_tier04_winter_LQ_R2T", "RE_abbey_tier05_winter_LQ_R2T", "RE_abbey_tier06_winter_LQ_R2T", "RE_abbey_tier07_winter_LQ_R2T", "RE_abbey_tier08_winter_LQ_R2T", "RE_abbey_tier09_winter_LQ_R2T", "RE_abbey_tier10_winter_LQ_R2T" },
			CathedralModel = "RE_cathedral_winter_LQ_R2T",
			NaturalSilver = "RE_travelling_market_LQ_R2T",
			NaturalStone = "RE_stone_pile_winter_LQ_R2T",
			NaturalWood = new string[]{ "RE_wood_pile_01_winter_LQ_R2T", "RE_wood_pile_02_winter_LQ_R2T" },
			VikingBarracksTiers = new string[]{ "RE_viking_barracks_tier01_LQ_R2T", "RE_viking_barracks_tier02_LQ_R2T", "RE_viking_barracks_tier03_LQ_R2T" },
			VikingOutpost = "RE_viking_outpost_LQ_R2T",
			WaterSourceIsland = "RE_watersource_island_LQ_winter_R2T",
		};
		
		/// <summary>
		/// Ruined table, the only one containing null slots. These include every rock, deposit and
		/// clearing slot, FishModel, all tall and corner dam arrays, most scaffolding,
		/// CastleModelTiers, QuarryModelTiers, the Viking entries and the natural resources, so
		/// readers must check for null before indexing. Array lengths also differ from the seasonal
		/// tables: DamModels has one entry and MansionsModels two, so index 2 of MansionsModels,
		/// valid elsewhere, throws IndexOutOfRangeException here. Many slots repeat one ruin name
		/// at every index: all ten AbbeyModelPledgeLevels entries and CathedralModel are
		/// RE_church_ruin, and HousesModels alternates tier02a and tier02b ruins across its four
		/// entries.
		/// </summary>
		public static OnDemandClientStructuresSetupSlots Ruined = new OnDemandClientStructuresSetupSlots { 
			ClearingModel = null,
			
			RocksModels = null,
			
			GoldDepositModels = null,
			SilverDepositModels = null,
			CoalDepositModels = null,
			
			TombModel = "RE_tomb_summer",
			DepotModel = "RE_generic_ruin",
			
			BlacksmithModels = new string[]{ "RE_blacksmith_ruins", "RE_blacksmith_ruins", "RE_blacksmith_ruins" },
			MarketModel = "RE_market_ruins",
			
			MansionsModels = new string[]{ "RE_generic_ruin", "RE_generic_ruin" },
			SlumsModels = new string[]{ "RE_houses_block_tier01a_ruins", "RE_houses_block_tier01b_ruins" },
			HousesModels = new string[]{ "RE_houses_block_tier02a_ruins", "RE_houses_block_tier02b_ruins", "RE_houses_block_tier02a_ruins", "RE_houses_block_tier02b_ruins" },
			
			FishModel = null,
			DamModels = new string[]{ "RE_dam_burst" },
			DamModelsTall = null,
			DamCornerModels = null,
			DamCornerModelsTall = null,
			
			CastleScaffolding = null,
			PathScaffolding = null,		
			BridgeScaffolding = null,
			VikingScaffolding = null,
			
			GenericRandomScaffolding = null,
			RaiseLowerScaffolding = "RE_ground_scaffolding",
			
			GeneralScaffoldingHigh = "RE_generic_scaffolding",
			GeneralScaffoldingLow = "RE_generic_scaffolding_low",
			
			EnemyTowerModel = "RE_watchtower",
			IncompleteEnemyTowerModel = null,
			BanditCampModel = "RE_bandit_camp",
			InvaderCampModel = null,
			RaiderCampModel = null,
			WorkshopModel = "RE_workshop_ruins",
			FishingHutModel = null,
			
			TavernModelTiers = new string[]{ "RE_generic_ruin", "RE_generic_ruin", "RE_generic_ruin", },
			CastleModelTiers = null,
			FarmModelTiers = new string[]{ "RE_farm_crop_ruin", "RE_farm_crop_ruin", "RE_farm_crop_ruin" },
			SheepFarmModelTiers = new string[]{ "RE_farm_sheep_ruin", "RE_farm_sheep_ruin", "RE_farm_sheep_ruin" },
			CattleFarmModelTiers = new string[]{ "RE_farm_cattle_ruin", "RE_farm_cattle_ruin", "RE_farm_cattle_ruin" },
			WoodCutterModelTiers = new string[]{ "RE_woodcutter_ruins", "RE_woodcutter_ruins", "RE_woodcutter_ruins" },
			QuarryModelTiers = null,
			HarbourModelTiers = new string[]{ "RE_generic_ruin", "RE_generic_ruin", "RE_generic_ruin" },
			BarrackModelTiers = new string[]{ "RE_barracks_ruins", "RE_barracks_ruins", "RE_barracks_ruins" },
			ArcheryRangeModelTiers = new string[]{ "RE_archery_range_ruins", "RE_archery_range_ruins", "RE_archery_range_ruins" },
			StablesModelTiers = new string[]{ "RE_stables_ruins", "RE_stables_ruins", "RE_stables_ruins" },
			KnightsQuarterModelTiers = new string[]{ "RE_knight's_quarters_ruins", "RE_knight's_quarters_ruins", "RE_knight's_quarters_ruins" },
			ChurchModelTiers = new string[]{ "RE_church_ruin", "RE_church_ruin", "RE_church_ruin" },
			AbbeyModelPledgeLevels = new string[]{ "RE_church_ruin", "RE_church_ruin", "RE_church_ruin", "RE_church_ruin", "RE_church_ruin", "RE_church_ruin", "RE_church_ruin", "RE_church_ruin", "RE_church_ruin", "RE_church_ruin" },
			CathedralModel = "RE_church_ruin",
			NaturalSilver = null,
			NaturalStone = null,
			NaturalWood = null,
			VikingBarracksTiers = null,
			VikingOutpost = null,
			WaterSourceIsland = null,
		};
	}
}
