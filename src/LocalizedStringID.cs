/// <summary>
/// Identifies a localized string that has been loaded into the String Manager
/// </summary>
public enum LocalizedStringID
{
	/// <summary>
	/// No member has an explicit value and no underlying type is given, so this is an int enum
	/// counting up from 0 in declaration order. None is 0, which is also what
	/// default(LocalizedStringID) and any fresh field or array slot of this type hold, so an unset
	/// ID reads as None.
	/// </summary>
	None,
	Church_Name,
	Market_Name,
	Blacksmith_Name,
	Slum_Name,
	Tavern_Name,
	House_Name,
	Mansion_Name,
	Store_House_Name,
	Farm_Name,
	Wood_Cutter_Name,
	Quarry_Name,
	Depot_Name,
	Sheep_Farm_Name,
	Cattle_Farm_Name,
	Fishing_Boat_Name,
	Barracks_Name,
	Archery_Range_Name,
	Stables_Name,
	Knights_Quarters_Name,
	Workshop_Name,
	Dam_Name,
	Dam_Wreckage_Name,
	Group_Title_City,
	Group_Title_Rural,
	Group_Title_Military,
	Group_Title_Construction,
	Keep_Name,
	Wall_Name,
	Path_Name,
	Bridge_Name,
	Grass_Name,
	Water_Name,
	DeepWater_Name,
	Water_Source_Name,
	Mud_Name,
	Wheat_Name,
	Pine_Trees_Name,
	Birch_Trees_Name,
	Stumps_Name,
	Rocks_Name,
	Ruins_Name,
	Tomb_Name,
	GoldDeposit_Name,
	Raise_Terrain_Name,
	Lower_Terrain_Name,
	Pine_Trees_Burnt_Name,
	Oak_Trees_Burnt_Name,
	Wheat_Burnt_Name,
	/// <summary>
	/// Heights are listed from highest to lowest, so the integer order of these five runs opposite
	/// to terrain height.
	/// </summary>
	Very_High_Terrain_Name,
	High_Terrain_Name,
	Middle_Terrain_Name,
	Low_Terrain_Name,
	Very_Low_Terrain_Name,
	Sand_Name,
	Sea_Name,
	Sheep_Name,
	Sheared_Sheep_Name,
	Cattle_Name,
	Milked_Cattle_Name,
	Fish_Name,
	Terrain_Name,
	
	/// <summary>
	/// Blank lines and comment lines take no value, so EnemyTower_Name is 62, directly after
	/// Terrain_Name at 61.
	/// </summary>
	EnemyTower_Name,
	IncompleteWatchtower_Name,
	
	Ice_Name,
	ThickIce_Name,
	
	FishingShed_Name,
	TravelingMerchants_Name,
	Deer_Name,
	Boulders_Name,
	DeadWood_Name,
	/// <summary>
	/// WaterSource_Name and Water_Source_Name are different members with different values and
	/// texts. The same holds for BurstDam_Name and Dam_Wreckage_Name.
	/// </summary>
	WaterSource_Name,
	BurstDam_Name,
	Wolves_Name,
	Boars_Name,
	Bears_Name,
	FertileGrass_Name,
	FertileDirt_Name,
	Wetlands_Name,
	Digsite_Name,
	SilverDeposit_Name,
	CoalDeposit_Name,
	StoneDeposit_Name,
	
	Advisor_Name,
	
	/// <summary>
	/// Structure_Action_Demolish is 84. The members up to Terrain_Name hold 0 to 61, and the two,
	/// two, seventeen and one members that follow bring the count to 84. Inserting a member
	/// anywhere above shifts this value and every later one by one.
	/// </summary>
	Structure_Action_Demolish,
	Structure_Action_SpeedupConstruction,
	Structure_Action_Cancel,
	Structure_Action_CancelAll,
	Structure_Action_Accept,
	Structure_Action_HarvestFood,
	Structure_Action_HarvestStone,
	Structure_Action_HarvestSilver,
	Structure_Action_HarvestWood,
	Structure_Action_HarvestGold,
	Structure_Action_Clear,
	Structure_Action_Upgrade,
	Structure_Action_BuildWall,
	Structure_Action_DestroyWall,
	Structure_Action_SoberUp,
	Structure_Build,
	Structure_Action_PlantTree,
	Structure_Action_Plant,
	Structure_Action_Explore,
	Structure_Action_DestroyTomb,
	Structure_Action_Extinguish,
	Structure_Action_Shear,
	Structure_Action_Butcher,
	Structure_Action_Milk,
	Structure_Action_Skin,
	Structure_Action_Catch_Fish,
	Structure_Action_Add_Worker,
	Structure_Action_Add_Skilled_Worker,
	Structure_Action_Drinking,
	Structure_Action_Gambling,
	Structure_Action_Brothel,	
	Structure_Action_Exchange,
	Structure_Action_Extend,
	Structure_Action_BuyCattle,
	Structure_Action_BuySheep,
	Structure_Action_Battle,
	Structure_Action_Tribute,
	Structure_Action_Fishing,
	Structure_Action_Trawling,
	Structure_Action_Rushed_Harvest,
	Structure_Action_Rushed_ChopDown,
	Structure_Action_Rushed_Mining,
	Structure_Action_Rushed_Milking,
	Structure_Action_Rushed_Shearing,
	Structure_Action_Collect,
	Structure_Action_CollectAll,
	Structure_Action_Hunt,
	Structure_Action_HuntAll,
	Structure_Action_Gather,
	Structure_Action_GatherAll,
	Structure_Action_Track,
	Structure_Action_FillDam,
	Structure_Action_Pledge,
	Structure_Action_CancelPledge,
	Structure_Action_Trade,
	Structure_Action_Dig,
	Structure_Action_Prospect,
	Structure_Action_BreakIce,

	Structure_Action_OrderSetup,
	
	UI_Action_Reinforce,
	UI_Action_ReinforceAll,
	UI_Action_Disband,
	UI_Action_Customise,
	UI_Action_Upgrade,
	UI_Action_Buy,
	UI_Action_UnitLocation,
	UI_Action_Change,
	UI_Action_Battle,
	UI_Action_Confirm,
	UI_Action_Surrender,
	UI_Action_BattleMap,
	UI_Action_Apply,
	UI_Action_Random,
	UI_Action_Update,
	UI_Action_DiscardChanges,
	UI_Action_Demolish,
	
	Structure_Condition_Cost,
	Structure_Condition_CostFood,
	Structure_Condition_CostStone,
	Structure_Condition_CostWood,
	Structure_Condition_Free,
	Structure_Condition_ClearHex,
	Structure_Condition_DryHex,
	Action_Confirmation,
	Quarry_Condition_BuildDepotFirst,
	Depot_Condition_AlreadyBuilt,
	Depot_Condition_QuarryDistance,
	Quarry_Condition_DepotDistance,
	Town_Condition_NextTo,
	Slum_Condition_TerrainLevel,
	House_Condition_TerrainLevel,
	Mansion_Condition_TerrainLevel,
	RaiseTerrain_Condition_AdjacentLevel,
	LowerTerrain_Condition_AdjacentLevel,
	RaiseTerrain_Condition_Raise,
	LowerTerrain_Condition_Lower,
	Clear_Condition_TreesCrops,
	
	Town_Condition_Townhexes,
	Town_Condition_TownRange,
	Wall_Condition_NoMoreWalls,
	Wall_Condition_NoMoreWallsTown,
	DemolishWall_Condition_NoWalls,
	Farm_Condition_HarvestLimit,
	Quarry_Condition_MiningLimit,
	WoodCutter_Condition_ChoppingLimit,
	Keep_Condition_CollectionLimit,
	Collector_Condition_HexLimit,
	Dam_Condition_DeepWater,
	Path_Condition_TerrainHeight,
	Path_Condition_NotConnected,
	Path_Condition_TooClose,
	Path_Condition_Loop,
	Path_Condition_Extend,
	Bridge_Condition_NoWater,
	Bridge_Condition_Connection,
	Bridge_Condition_LowTerrain,
	Harbour_Condition_OnWater,
	Can_Not_Build_In_Sea,
	Harbour_Condition_TooHigh,
	Harbour_Condition_Waterfall,
	Harbour_Condition_VeryLow,
	Harbour_Condition_TooDeep,
	Castle_Condition_TooClose,
	EnemyTower_Condition_BuildRoad,
	
	Market_Condition_Limit,
	Church_Condition_Limit,
	
	Castle_Condition_MaxLimit,
	Farm_Condition_MaxLimit,
	Woodcutter_Condition_MaxLimit,
	Quarry_Condition_MaxLimit,
	SheepFarm_Condition_MaxLimit,
	CattleFarm_Condition_MaxLimit,
	
	/// <summary>
	/// These six follow the MaxLimit run in the same building order, so each is its MaxLimit
	/// counterpart plus 6. For sheep and cattle the member at that offset is the LimitReached one.
	/// SheepFarm_Condition_Limit and CattleFarm_Condition_Limit are separate members further down.
	/// </summary>
	Castle_Condition_Limit,
	Farm_Condition_Limit,
	Woodcutter_Condition_Limit,
	Quarry_Condition_Limit,
	SheepFarm_Condition_LimitReached,
	CattleFarm_Condition_LimitReached,
	KnightsQuarters_Condition_Limit,
	SheepFarm_Condition_Limit,
	CattleFarm_Condition_Limit,
	SheepFarm_Condition_NoGrass,
	CattleFarm_Condition_NoGrass,
	
	Castle_UpgradeCondition_Connections,
	Castle_UpgradeCondition_Walls,
	TownBuildings_UpgradeCondition_CastleRank,
	RealmBuildings_UpgradeCondition_CastleRank,
	Quarry_Condition_Full,
	Landfill_Condition_NoRubble,
	NaturalResource_Condition_CollectionLimit,
	CattleFarm_Condition_ConnectedRoad,
	CattleFarm_BuyCattle_Condition_ConnectedRoad,
	CattleFarm_SkinCattle_Condition_ConnectedRoad,
	CattleFarm_SellCattle_Condition_ConnectedRoad,
	CattleFarm_Condition_NotConnected,
	CattleFarm_BuyCattle_Condition_BuildMarket,
	CattleFarm_BuyCattle_Condition_Limit,
	
	NoBuild_RaidInv_Proximity,
	Tavern_Condition_Limit,
	MilitaryBuilding_Condition_Recruit,
	
	Church_Condition_ChooseArtefact,
	
	Keep_Message_CannotCollect,
	
	SC_Cap_Warning,
	SC_Cap_Market,
	
	// Season Condition strings
	Winter_No_Dig,
	Winter_No_Quarry,
	Season_Timer_Info,
	
	Keep_Message_NoTaxes,
	Farm_Message_CannotHarvest,
	Farm_Message_WinterDecay,
	Farm_Message_NoCrops,
	Cattle_Farm_Message_CantMilk,
	Cattle_Farm_Message_CantSkin,
	CattleSheep_Farm_Message_FullHerd,
	Cattle_Farm_Message_MilkNotReady,
	Cattle_Farm_Message_SkinNotReady,
	Cattle_Farm_Message_MilkLimit,
	Cattle_Farm_Message_SkinLimit,
	Cattle_Farm_Message_CantTrade,
	Cattle_Farm_Message_TradeNotReady,
	Cattle_Farm_Message_TradeLimit,
	Sheep_Farm_Message_CantShear,
	Sheep_Farm_Message_CantButcher,
	Sheep_Farm_Message_ShearNotReady,
	Sheep_Farm_Message_ButcherNotReady,
	Sheep_Farm_Message_ShearLimit,
	Sheep_Farm_Message_ButcherLimit,
	Harbour_Message_CatchFish,
	Harbour_Message_ClearRoute,
	Harbour_Message_ClearRoute_Trawl,
	Harbour_Message_CatchMoreFish,
	Harbour_Message_TrawlMoreFish,
	Harbour_Message_NotConnected,
	Harbour_Message_NotAvailable,
	Woodcutter_Message_CannotChop,
	Woodcutter_Message_NoTrees,
	WoodCutter_Message_CantPlant,
	Quarry_Message_CannotMine,
	Quarry_Message_CannotMineDeposits,
	Quarry_Message_DepotFull,
	Quarry_Message_DepotFlooded,
	EnemyTower_Message_Flooded,
	EnemyTower_Message_Frozen,
	Building_Message_NotAvailable,
	Cost_Message_InsufficientFunds,
	Cost_Message_InsufficientFunds_extended,
	Cost_Message_ResourcesRequired,
	RaiseLower_Message_InWater,
	Raise_Message_WaterSource,
	LowerTerrain_Message_CantLowerWater,
	BuildWall_Message_Disconnected,
	DestroyWall_Message_Disconnected,
	BuildWall_Message_Flooded,
	Extinguish_Message_NoWorkers,
	Extinguish_Message_FarFromWater,
	Extinguish_Message_CantExtinguish,
	Clear_Message_Nothing,
	Clear_Message_Water,
	Workers_Message_CantAdd,
	SkilledWorkers_Message_CantAdd,
	Workers_Message_NotEnough,
	SkilledWorkers_Message_NotEnough,
	Workforce_Message_FullWorkforce,
	ArmySetup_Message_WoundedUnits,
	ArmySetup_Message_DisconnectedUnits,
	Collection_Message_PickUp,
	Exchange_Message_LowerAmount,
	OrderSetup_Message_ShowChurch,
	Remove_Message_NoUnit,
	Remove_Message_NoOrder,
	Remove_Message_AvailableOrders,
	ChurchLocation_Message_NoChurch,
	SpringTime_Message,
	SummerTime_Message,
	AutumnTime_Message,
	WinterTime_Message,
	Upgrade_Message_CancelAction,
	Tomb_Message_Flooded,
	Gold_Message_HowToAcquire,
	/// <summary>
	/// The female variant sits directly after its base member. It is a separate entry with its own
	/// value and text.
	/// </summary>
	Gold_Message_HowToAcquire_Female,
	Silver_Message_HowToAcquire,
	Food_Message_HowToAcquire,
	Stone_Message_HowToAcquire,
	Wood_Message_HowToAcquire,
	CraftingMaterial_Message_HowToAcquire,
	Soldier_Message_About,
	Craftsman_Message_Retirement,
	Peasant_Message_Retirement,
	Worker_Message_CastleLImit,
	Worker_Message_Rank3CastleLImit,
	Worker_Message_DisconnectedCollection,
	Excavate_Message_FrozenGround,
	
	Soil_Message_LandfillLimit,
	Raise_Message_FloodedTerrain,
	Farm_Message_UnableToHarvest,
	Woodcutter_Message_UnableToFell,
	Quarry_Message_UnableToMine,
	Quarry_Message_UnableToExcavate,
	Sand_Message_UnableToBuild,
	
	MilitaryAdvisorTime_Message,
	EconomicAdvisorTime_Message,
	PoliticalAdvisorTime_Message,
	AdvisorTime_Message,
	
	Master_Message_CantLocate,
	Master_Message_AlreadyFulfilling,
	Master_Message_DemandsFulfilled,
	Master_Message_AlreadyAssigned,
	
	Hunting_Message_AlreadyHunting,
	Hunting_Message_AlreadyTracking,
	Hunting_Message_NotEnoughTrees,
	Hunting_Message_NoTreesLeft,
	
	Dam_Message_Ice,
	Raise_Message_Ice,
	Lower_Message_Ice,
	
	Master_Overseer_Message_MaxRank,
	
	Disrupted_Message_Looting,
	Disrupted_Message_UnderSiege,
	
	AssignMaster_Message_NoMaster,
	
	Track_Message_WinterOnly,
	
	UpgradeUnit_Message_RecruitUnit,
	
	OrderSetup_Message_ChooseArtefact,
	BattleQuests_Message_AllComplete,
	
	DiscardChanges_Message_NoChanges,
	
	Landfill_Message_RubbleLimit,
	
	Building_Message_ThickIce,
	
	Crafting_Message_AlreadyCrafting,
	Crafting_Message_AlreadyCraftingUnit,
	Crafting_Message_WaitToPlant,
	
	Church_Message_AlreadyPledging,
	
	Complete_Message_NoAction,
	
	Friends_Message_WrongCluster,
	Friends_Message_SelectFriend,
	Friends_Message_Blocked,
	Friends_Message_Declined,
	Friends_Message_MaxFriends,
	Friends_Message_NotFound,
	Friends_Message_FriendSelf,
	Friends_Message_AlreadyFriend,
	Friends_Message_WaitToAdd,
	Friends_Message_WaitToRemove,
	Friends_Message_NoLordName,
	Friends_Message_YouMaxFriends,

	RedeemCode_Message_AlreadyRedeemed,
	RedeemCode_Message_RedemptionLimitReached,
	RedeemCode_Message_CodeExpired,
	RedeemCode_Message_InvalidCode,
	
	FriendlyDuel_Message_Offline,
	FriendlyDuel_Message_InBattle,
	FriendlyDuel_Message_LockedDuels,
	FriendlyDuel_Message_NoResponse,
	FriendlyDuel_Message_Declined,
	FriendlyDuel_Message_NotReady,
	FriendlyDuel_Message_RequestSource,
	FriendlyDuel_Message_RequestTarget,
	FriendlyDuel_Message_Error,
	
	Castle_Message_CantDemolish,
	
	Collector_Message_MustCollectPickup,
	
	Building_Message_Flooded,
	Building_Message_Frozen,
	
	Market_Message_NoActiveMarkets,
	
	Blacksmith_Message_Crafting_Flooded,
	
	Action_Message_PleaseWait,
	
	Crafting_Message_NoActiveBlacksmith,
	Crafting_Message_AlreadyBeingCrafted,

	Farm_Message_CantCancel,
	Woodcutter_Message_CantCancel,
	
	Road_Message_FloodedConnection,
	Pledge_Message_PledgeEnded,
	Upgrade_Message_Disconnected,
	Market_Message_ExchangesLeft,
	Quarry_Message_UniqueProspect,
	Quarry_Message_MustUseDigsite,
	
	EnemyArmy_Message_Reinforcements,
	Quarry_Message_CantProspect,
	Quarry_Message_WithinProspectingRange,
	
	Invader_Message_InvaderControlledTerritory,
	Invader_Message_RaiderControlledTerritory,

	// Info Panel Message Condition Strings
	InfoPanel_Construct_Progress_Constructing,
	InfoPanel_TaxCollector_Progress_CollectingTax,
	InfoPanel_Farm_Progress_Harvesting,
	InfoPanel_Farm_Progress_RushHarvesting,
	InfoPanel_Quarry_Progress_Mining,
	InfoPanel_Quarry_Progress_RushMining,
	InfoPanel_Woodcutter_Progress_Chopping,
	InfoPanel_Woodcutter_Progress_RushChopping,
	InfoPanel_CropsTrees_Progress_Growing,
	InfoPanel_Raise_Progress_RaisingTerrain,
	InfoPanel_Lower_Progress_LoweringTerrain,
	InfoPanel_Market_Progress_Selling,
	InfoPanel_Tavern_Progress_Beer,
	InfoPanel_Blacksmith_Progress_Smithing,
	InfoPanel_Clear_Progress_Clearing,
	InfoPanel_Clear_Progress_BreakingIce,
	InfoPanel_Demolish_Progress_Demolishing,
	/// <summary>
	/// Both the Infopanel_ and InfoPanel_ prefixes appear, and so do Cattle_Farm_ and CattleFarm_.
	/// Names are case-sensitive and spelled as written, so they are not interchangeable when a
	/// member is looked up by name.
	/// </summary>
	Infopanel_CattleFarm_Progress_Skinning,
	Infopanel_CattleFarm_Progress_Milking,
	Infopanel_CattleFarm_Progress_Producing,
	Infopanel_CattleFarm_Progress_Trading,
	Infopanel_CattleFarm_Progress_BuyingCattle,
	Infopanel_SheepFarm_Progress_Shearing,
	Infopanel_SheepFarm_Progress_Butchering,
	Infopanel_SheepFarm_Progress_Growing,
	Infopanel_SheepFarm_Progress_BuyingSheep,
	Infopanel_Sheep_Freezing,
	Infopanel_SheepCattle_Grazing,

	//general
	Infopanel_Progress_SoberingUp,
	Infopanel_Progress_Flooding,
	Infopanel_Progress_Burning,

	//Depot
	InfoPanel_Depot_DepotFull,
	InfoPanel_Progress_Tracking,
	InfoPanel_Progress_Hunting,
	InfoPanel_Progress_FillingDam,

	InfoPanel_Workers,
	InfoPanel_Growing,
	InfoPanel_Decaying,
	Infopanel_Extinguishing,
	Infopanel_Prospecting,
	Infopanel_Digging,

	InfoPanel_FullyGrown,
	InfoPanel_Ready_Tax,
	InfoPanel_Ready_Trees,
	InfoPanel_Ready_Sheep,
	InfoPanel_Ready_Cattle,
	
	InfoPanel_Migrating,
	InfoPanel_Drunk,

	InfoPanel_TerrainHeight,
	InfoPanel_Settlements_Workers,
	InfoPanel_Producer_Workers,
	InfoPanel_Tavern_Workers,
	InfoPanel_Keep_Workers,
	InfoPanel_TurnToRuin,
	InfoPanel_TurnToGrass,
	InfoPanel_Town_Residents,
	InfoPanel_Residents,
	InfoPanel_Workforce,
		
	Infopanel_Days_Hours,
	Infopanel_Hours_Minutes,
	Infopanel_Minutes_Seconds,
	Infopanel_Seconds,
	Infopanel_Minutes,
	Infopanel_Hours,
	Infopanel_Days,
	Infopanel_Disconnected,
	Infopanel_RequiresWorkers,
	Infopanel_Sowing,

	Infopanel_BreedingCattle,
	Infopanel_BreedingSheep,
	Infopanel_HousingWorkers,
	Infopanel_WorkerLifetime,

	Infopanel_Bonus_Blacksmith,
	Infopanel_Bonus_Market,
	Infopanel_Bonus_Tavern,
	Infopanel_Castle_TownBuildings,

	Infopanel_BanditCamp,
	Infopanel_BanditCamp_Preparing,
	
	Exchange_MarketNumber_SoftCurrency,
	Exchange_MarketNumber,
	Exchange_SkilledWorkers,
	Exchange_EconomicAdvisor,
	Exchange_ConfirmExchange,
	
	Warning_Title,
	Warning_Description,
	Warning_Description1,

	Infopanel_Ready,
	Infopanel_Fishing,
	Infopanel_Trawling,
	Infopanel_TurningToMud,
	Infopanel_Frozen,
	Infopanel_FrozenGround,
	Infopanel_DriedUp,
	Infopanel_QuarryFull,
	Infopanel_MiningTerrain,
	
	Infopanel_Castle_TotalWorkers,
	Infopanel_Settlement_WorkerLimit,
	Infopanel_RaisingTerrain,
	Infopanel_LoweringTerrain,
	
	Infopanel_Collecting,
	Infopanel_CollectingAll,
	Infopanel_Gathering,
	Infopanel_GatheringAll,
	Infopanel_Hunting,
	Infopanel_HuntingAll,

	InfoPanel_Header_TerrainHeight,
	InfoPanel_Header_AvailableWorkers,
	InfoPanel_Header_CollectionLimit,
	InfoPanel_Header_Unit,
	InfoPanel_Header_Order,
	/// <summary>
	/// The remaining-amount headers run Gold, Silver, Food, Stone, Wood, CraftingMaterial. The
	/// HowToAcquire messages use the same order but carry an extra female Gold member, so one
	/// offset can't match the two runs.
	/// </summary>
	InfoPanel_Header_GoldRemaining,
	InfoPanel_Header_SilverRemaining,
	InfoPanel_Header_FoodRemaining,
	InfoPanel_Header_StoneRemaining,
	InfoPanel_Header_WoodRemaining,
	InfoPanel_Header_CraftingMaterialRemaining,
	InfoPanel_Header_HerdSize,
	InfoPanel_Header_HonourRemaining,
	
	InfoPanel_Raiding,
	InfoPanel_UnderSiege,
	InfoPanel_Looting,
	InfoPanel_BeingLooted,
	InfoPanel_Idle,
	InfoPanel_ServingPatrons,
	
	//------------
	// Worker Actions
	//------------
	InfoPanel_Upgrading,
	InfoPanel_PlantingTrees,
	InfoPanel_Pledging,
	InfoPanel_Crafting,
	InfoPanel_Exploring,
	
	// Advanced Info Panel strings
	AdvInfoPanel_Header_Rank,
	AdvInfoPanel_Header_SkilledWorkerBonus,
	AdvInfoPanel_Header_TravellersBonus,
	AdvInfoPanel_Header_WaterBonus,
	
	AdvInfoPanel_WaterBonus_WaterDistance,
	AdvInfoPanel_WaterBonus_GrowthTime,
	AdvInfoPanel_Info_DecayTime,
	
	AdvInfoPanel_Header_Artifact,
	
	AdvInfoPanel_Header_BattleOrder,
	
	AdvInfoPanel_Header_TownBuildings,
	AdvInfoPanel_Header_SeasonEffect,
	AdvInfoPanel_Header_RecruitedUnit,
	AdvInfoPanel_Header_Info,
	AdvInfoPanel_Header_TerrainHeight,
	AdvInfoPanel_Header_Tracking,
	AdvInfoPanel_Header_NeighbourBonus,
	AdvInfoPanel_Header_Wetlands,
	AdvInfoPanel_Header_Irrigated,

	AdvInfoPanel_Info_Castle,
	AdvInfoPanel_Upgrade1_Castle,
	AdvInfoPanel_Upgrade2_Castle,
	AdvInfoPanel_Upgrade3_Castle,

	AdvInfoPanel_Info_Church,

	AdvInfoPanel_Info_Market,
	AdvInfoPanel_SkilledBonus_Market,
	AdvInfoPanel_EconomicAdvisorBonus_Market,
	AdvInfoPanel_SkilledBonus_Market_NotActive,
	
	AdvInfoPanel_Info_Blacksmith,
	AdvInfoPanel_Upgrade1_Blacksmith,
	AdvInfoPanel_SkilledBonus_Blacksmith,
	AdvInfoPanel_SkilledBonus1_Blacksmith,
	AdvInfoPanel_SkilledBonus2_Blacksmith,

	AdvInfoPanel_Info_Slums,
	AdvInfoPanel_Info1_Slums,
	
	AdvInfoPanel_Info_Tavern,
	AdvInfoPanel_Upgrade1_Tavern,
	AdvInfoPanel_Upgrade2_Tavern,
	AdvInfoPanel_Upgrade3_Tavern,
	AdvInfoPanel_SkilledBonus_Tavern,
	AdvInfoPanel_TravellersBonus_Tavern,

	AdvInfoPanel_Info_Houses,
	AdvInfoPanel_Info1_Houses,

	AdvInfoPanel_Info_Mansions,
	AdvInfoPanel_Info1_Mansions,

	/// <summary>
	/// Upgrade counts differ by building: four for farm, five for woodcutter and six for quarry.
	/// These runs have no common stride.
	/// </summary>
	AdvInfoPanel_Info_Farm,
	AdvInfoPanel_Upgrade1_Farm,
	AdvInfoPanel_Upgrade2_Farm,
	AdvInfoPanel_Upgrade3_Farm,
	AdvInfoPanel_Upgrade4_Farm,

	AdvInfoPanel_Info_Woodcutter,
	AdvInfoPanel_Upgrade1_Woodcutter,
	AdvInfoPanel_Upgrade2_Woodcutter,
	AdvInfoPanel_Upgrade3_Woodcutter,
	AdvInfoPanel_Upgrade4_Woodcutter,
	AdvInfoPanel_Upgrade5_Woodcutter,

	AdvInfoPanel_Info_Quarry,
	AdvInfoPanel_Upgrade1_Quarry,
	AdvInfoPanel_Upgrade2_Quarry,
	AdvInfoPanel_Upgrade3_Quarry,
	AdvInfoPanel_Upgrade4_Quarry,
	AdvInfoPanel_Upgrade5_Quarry,
	AdvInfoPanel_Upgrade6_Quarry,

	AdvInfoPanel_Info_LandfillSite,

	AdvInfoPanel_Info_SheepFarm,
	AdvInfoPanel_Upgrade1_SheepFarm,
	AdvInfoPanel_Upgrade2_SheepFarm,
	AdvInfoPanel_Upgrade3_SheepFarm,

	AdvInfoPanel_Info_CattleFarm,
	AdvInfoPanel_Upgrade1_CattleFarm,
	AdvInfoPanel_Upgrade2_CattleFarm,
	AdvInfoPanel_Upgrade3_CattleFarm,
	AdvInfoPanel_Herd,
	
	AdvInfoPanel_Info_Harbour,
	AdvInfoPanel_Upgrade1_Harbour,
	AdvInfoPanel_Upgrade2_Harbour,

	AdvInfoPanel_Info_Barracks,
	AdvInfoPanel_Info1_Barracks,
	AdvInfoPanel_Info2_Barracks,
	AdvInfoPanel_Info3_Barracks,
	AdvInfoPanel_Info4_Barracks,
	AdvInfoPanel_Upgrade1_Barracks,

	AdvInfoPanel_Info_ArcheryRange,
	AdvInfoPanel_Info1_ArcheryRange,
	AdvInfoPanel_Info2_ArcheryRange,
	AdvInfoPanel_Info3_ArcheryRange,
	AdvInfoPanel_Info4_ArcheryRange,
	AdvInfoPanel_Upgrade1_ArcheryRange,

	AdvInfoPanel_Info_Stable,
	AdvInfoPanel_Info1_Stable,
	AdvInfoPanel_Info2_Stable,
	AdvInfoPanel_Info3_Stable,
	AdvInfoPanel_Upgrade1_Stable,

	AdvInfoPanel_Info_KnightsManor,
	AdvInfoPanel_Info1_KnightsManor,
	AdvInfoPanel_Info2_KnightsManor,
	AdvInfoPanel_Info3_KnightsManor,
	AdvInfoPanel_Upgrade1_KnightsManor,

	AdvInfoPanel_Info_Workshop,
	AdvInfoPanel_Info1_Workshop,
	AdvInfoPanel_Info2_Workshop,
	AdvInfoPanel_Info3_Workshop,
	AdvInfoPanel_MilitaryBonus,

	AdvInfoPanel_Info_Dam,
	
	AdvInfoPanel_Info_Wall,
	
	AdvInfoPanel_Info_Road,
	AdvInfoPanel_Info_Bridge,
	
	AdvInfoPanel_Info_Grass,
	AdvInfoPanel_Info_Water,
	AdvInfoPanel_Info_DeepWater,
	AdvInfoPanel_Info_Mud,
	AdvInfoPanel_Info_Wheat,
	AdvInfoPanel_Info_PineTrees,
	AdvInfoPanel_Info_OakTrees,
	AdvInfoPanel_Info_TreeStumps,
	AdvInfoPanel_Info_Rocks,
	AdvInfoPanel_Info_Ruins,
	AdvInfoPanel_Info_Tomb,
	AdvInfoPanel_Upgrade1_Tomb,
	AdvInfoPanel_Info_GoldDeposit,
	AdvInfoPanel_Info_Sand,
	AdvInfoPanel_Info_Sheep,
	AdvInfoPanel_Info_Cattle,
	AdvInfoPanel_Info_Fish,
	AdvInfoPanel_Upgrade1_Fish,
	AdvInfoPanel_Upgrade2_Fish,
	AdvInfoPanel_Info_Watchtower,
	AdvInfoPanel_Info_IncompleteWatchtower,
	
	AdvInfoPanel_Info_Ice,
	AdvInfoPanel_Info_ThickIce,
	
	AdvInfoPanel_Info_FishingShed,
	
	// Season Effects
	AdvInfoPanel_SeasonEffect_Spring,
	AdvInfoPanel_SeasonEffect_Summer,
	AdvInfoPanel_SeasonEffect_Autumn,
	AdvInfoPanel_SeasonEffect_Winter,
	
	AdvInfoPanel_SeasonEffect_GrowthTimeFast,
	AdvInfoPanel_SeasonEffect_GrowthTimeSlow,
	AdvInfoPanel_SeasonEffect_ProductionTimeFast,
	AdvInfoPanel_SeasonEffect_ProductionTimeSlow,
	AdvInfoPanel_SeasonEffect_BuildTimeFast,
	AdvInfoPanel_SeasonEffect_BuildTimeSlow,
	
	AdvInfoPanel_SeasonEffect_ButcherMore,
	AdvInfoPanel_SeasonEffect_ButcherLess,
	AdvInfoPanel_SeasonEffect_SkinningMore,
	AdvInfoPanel_SeasonEffect_SkinningLess,
	
	AdvInfoPanel_Info_BanditCamp,
	AdvInfoPanel_Info_MiningTerrain,
	AdvInfoPanel_Info_RaisingTerrain,
	AdvInfoPanel_Info_LoweringTerrain,
	
	AdvInfoPanel_Info_TravelingMerchant,
	AdvInfoPanel_Upgrade1_TravelingMerchant,
	AdvInfoPanel_Upgrade2_TravelingMerchant,
	
	AdvInfoPanel_Info_Deer,
	AdvInfoPanel_Upgrade1_Deer,
	AdvInfoPanel_Upgrade2_Deer,
	
	AdvInfoPanel_Info_Boulders,
	AdvInfoPanel_Upgrade1_Boulders,
	AdvInfoPanel_Upgrade2_Boulders,
	
	AdvInfoPanel_Info_DeadWood,
	AdvInfoPanel_Upgrade1_DeadWood,
	AdvInfoPanel_Upgrade2_DeadWood,
	
	AdvInfoPanel_Info_WaterSource,
	AdvInfoPanel_Info_BurstDam,
	
	AdvInfoPanel_Info_Boar,
	AdvInfoPanel_Upgrade1_Boar,

	AdvInfoPanel_Info_Wolves,
	AdvInfoPanel_Upgrade1_Wolves,
	
	AdvInfoPanel_Info_Bears,
	AdvInfoPanel_Upgrade1_Bears,

	AdvInfoPanel_Info_Raiders,
	AdvInfoPanel_Info_Invaders,
	
	AdvInfoPanel_Info_Looting,
	AdvInfoPanel_Info_UnderSiege,
	AdvInfoPanel_Info_Tracking,
	
	AdvInfoPanel_Info_NeighbourBonus_CraftsmanBonus_Header,
	AdvInfoPanel_Info_NeighbourBonus_HousingBonus_Header,
	AdvInfoPanel_Info_NeighbourBonus_MilitaryBonus_Header,
	AdvInfoPanel_Info_NeighbourBonus_MilitaryBonusRanged_Header,
	AdvInfoPanel_Info_NeighbourBonus_OrderBonus_Header,
	AdvInfoPanel_Info_NeighbourBonus_HarbourBonus_Header,

	AdvInfoPanel_Info_NeighbourBonus_CraftsmanBonus,
	AdvInfoPanel_Info_NeighbourBonus_HousingBonus1, // town hall
	AdvInfoPanel_Info_NeighbourBonus_HousingBonus2, // slums
	AdvInfoPanel_Info_NeighbourBonus_HousingBonus3, // houses
	AdvInfoPanel_Info_NeighbourBonus_MilitaryBonus1, // barracks
	AdvInfoPanel_Info_NeighbourBonus_MilitaryBonus2, // stable
	AdvInfoPanel_Info_NeighbourBonus_MilitaryBonus3, // knights manor
	AdvInfoPanel_Info_NeighbourBonus_MilitaryBonusRanged1, // archery range
	AdvInfoPanel_Info_NeighbourBonus_MilitaryBonusRanged2, // workshop
	AdvInfoPanel_Info_NeighbourBonus_MilitaryBonusRanged3, // stables
	AdvInfoPanel_Info_NeighbourBonus_OrderBonus,
	AdvInfoPanel_Info_NeighbourBonus_HarbourBonus1, // market
	AdvInfoPanel_Info_NeighbourBonus_HarbourBonus2, // fishing boat
	AdvInfoPanel_Info_NeighbourBonus_HarbourBonus3, // harbour

	AdvInfoPanel_Info_Wetlands,
	AdvInfoPanel_Info_FertileGrass,
	AdvInfoPanel_Info_FertileDirt,
	
	AdvInfoPanel_Info_Digsite,
	AdvInfoPanel_Info_StoneDeposit,
	AdvInfoPanel_Info_CoalDeposit,
	AdvInfoPanel_Info_SilverDeposit,
	AdvInfoPanel_Info_Wetlands_Benefit,
	AdvInfoPanel_Info_Irrigated_Benefit,
	
	// Market UI
	Market_Title_Exchange,
	Market_Header_ChooseExchange,
	Market_Header_SelectAmount,
	Market_Header_ChooseDesired,
	Market_Header_YouReceive,
	
	GoldExchange_Title,
	GoldExchange_Header_SelectGoldAmount,
	
	// Blacksmith UI
	Crafting_Title_ChooseItem,
	Crafting_Title_Crafting,
	Crafting_Title_WeaponCrafted,
	Crafting_Title_RangedWeaponCrafted,
	Crafting_Title_ArmourCrafted,
	Crafting_Title_ShieldCrafted,
	Crafting_Title_MedalCrafted,
	Crafting_Title_UnitBannerCrafted,
	Crafting_Title_AmuletCrafted,
	Crafting_Title_ScrapCrafted,
	Crafting_Title_SellItemConfirm,
	Crafting_Title_DestroyItemConfirm,
	
	Crafting_ChooseItem_Equipment,
	Crafting_ChooseItem_Medals,
	Crafting_ChooseItem_UnitBanners,
	Crafting_ChooseItem_BattleSupport,
	Crafting_ChooseItem_Weapon,
	Crafting_ChooseItem_RangedWeapon,
	Crafting_ChooseItem_Armour,
	Crafting_ChooseItem_Shield,
	Crafting_ChooseItem_Amulet,
	
	Crafting_ChooseItem_Weapon_Description,
	Crafting_ChooseItem_RangedWeapon_Description,
	Crafting_ChooseItem_ArmourWeapon_Description,
	Crafting_ChooseItem_SheildWeapon_Description,
	Crafting_ChooseItem_Amulet_Description,
	
	Crafting_ItemBeingCrafted,
	Crafting_CraftingMaterial,
	Crafting_CraftingStage,
	
	Crafting_WeaponQuality,
	Crafting_RangedWeaponQuality,
	Crafting_ArmourQuality,
	Crafting_ShieldQuality,
	Crafting_MedalQuantity,
	Crafting_UnitBannerQuality,
	Crafting_AmuletQuality,
	/// <summary>
	/// Scrap, Normal, Good and Perfect rise in value with quality.
	/// </summary>
	Crafting_Quality_Scrap,
	Crafting_Quality_Normal,
	Crafting_Quality_Good,
	Crafting_Quality_Perfect,
	
	Crafting_Crafted_SelectAUnit,
	Crafting_Crafted_StartingXP,
	Crafting_Crafted_NumberOfUses,
	Crafting_Crafted_Quantity,
	
	Crafting_Crafted_JavelinThrowers,
	Crafting_Crafted_Macemen,
	Crafting_Crafted_Axemen,
	Crafting_Crafted_GreatSwordKnights,
	Crafting_Crafted_GreatAxeKnights,
	Crafting_Crafted_KnightsCavalry,
	Crafting_Crafted_CompositeBowArchers,
	Crafting_Crafted_Crossbowmen,
	Crafting_Crafted_Mangonel,
	Crafting_Crafted_Trebuchet,
	Crafting_Crafted_Amulet,
	Crafting_Crafted_Scrap,
	
	Crafting_Sell,
	Crafting_Sell_YouReceive,
	Crafting_Destroy,
	Crafting_Action_Craft,
	Crafting_Action_MasterCraft,
	Crafting_Action_Destroy,
	Crafting_Action_Sell,
	Crafting_Action_SellMultiple,
	
	Crafting_Result_SilverBraceletInfo,
	Crafting_Result_SilverBraceletCount,
	Crafting_Item_SilverBracelet,
	Crafting_Action_Equip,
	Crafting_NoValidUnits,
	Crafting_CantEquip,

	Crafting_Message_CantDestroy,
	Crafting_Message_CantCraft,
	Crafting_Message_CantMasterCraft,
	

	// Replace Worker UI
	ReplaceWorker_Title,
	ReplaceWorker_Header_Craftsman,
	ReplaceWorker_Header_Peasant,
	
	ReplaceWorker_Description_RetiresIn,
	ReplaceWorker_Description_ConfirmationText,
	
	ReplaceWorker_Action_Craftsmen,
	ReplaceWorker_Action_Peasant,
	
	ReplaceWorker_Message_InsufficientCraftsmen,
	ReplaceWorker_Message_InsufficientPeasants,
	ReplaceWorker_Message_NoCraftsmenToReplace,
	ReplaceWorker_Message_NoPeasantsToReplace,
	ReplaceWorker_Message_CraftsmenNotReplaceable,
	ReplaceWorker_Message_PeasantsNotReplaceable,

	// Train peasants UI
	TrainPeasants_Title,
	TrainPeasants_Header_AvailablePeasants,
	TrainPeasants_Header_SelectPeasants,
	TrainPeasants_Header_YouReceive,
	
	TrainPeasants_Action_Train,
	
	TrainPeasants_Message_CantSetLower,
	TrainPeasants_Message_InsufficientPeasants,
	
	// Town names - dynamically named depending on settings
	Region2_Name,
	Region3_Name,
	Region4_Name,
	Region5_Name,
	Region6_Name,
	
	// Unlock Panel
	Unlock_Title_NewBuilding,
	Unlock_Title_NewUnit,
	Unlock_Title_Battleground,
	Unlock_Title_NewQuests,
	Unlock_Title_ArmySetup,
	Unlock_Title_NewRegion,
	Unlock_Title_Watchtower,
	Unlock_Title_Gold,
	Unlock_Title_UnitSlot,
	Unlock_Title_PortraitItem,
	Unlock_Title_CoatOfArmsItem,
	Unlock_Core_PortraitItemUnlock,
	Unlock_Title_HonourReward,
	Unlock_Title_MasterUnlocked,
	Unlock_Title_MastersUnlocked,
	Unlock_Title_MedalGained,
	Unlock_Title_DuelRank,
	Unlock_Title_CodeRedeemed,
	Unlock_Title_NewFeature,

	Unlock_Header_Castle,
	Unlock_Header_Barracks,
	Unlock_Header_QuarryLandfill,
	Unlock_Header_Church,
	Unlock_Header_Slums,
	Unlock_Header_Mansions,
	Unlock_Header_Tavern,
	Unlock_Header_ArcheryRange,
	Unlock_Header_Market,
	Unlock_Header_Stable,
	Unlock_Header_Harbour,
	Unlock_Header_Workshop,
	Unlock_Header_SheepFarm,
	Unlock_Header_KnightsManor,
	Unlock_Header_CattleFarm,
	Unlock_Header_Crafting,
	
	Unlock_Header_Macemen,
	Unlock_Header_Axemen,
	Unlock_Header_Crossbowmen,
	Unlock_Header_Trebuchet,
	Unlock_Header_GreatSwordKnights,
	Unlock_Header_Mangonel,
	Unlock_Header_GreatAxeKnights,
	Unlock_Header_CompositeBowArchers,
	Unlock_Header_KnightsCavalry,
	
	Unlock_Header_BattleQuests,
	Unlock_Header_DailyQuests,
	Unlock_Header_ArmySetup,
	Unlock_Header_OrderSetup,
	
	Unlock_Header_Missions,
	Unlock_Header_Missions_Challenging,
	Unlock_Header_Missions_Brutal,
	
	Unlock_Header_Raid,
	
	/// <summary>
	/// Regions 2 to 6 run consecutively, matching the Region2_Name to Region6_Name run. Neither run
	/// has a member for region 1.
	/// </summary>
	Unlock_Header_Region2,
	Unlock_Header_Region3,
	Unlock_Header_Region4,
	Unlock_Header_Region5,
	Unlock_Header_Region6,
	Unlock_Header_Gold,
	Unlock_Header_UnitSlot,
	Unlock_Header_HeadWear_SkullCapHood,
	Unlock_Header_Crest_Acorn,
	Unlock_Header_Crest_Keys,
	Unlock_Header_Crest_Arrows,
	Unlock_Header_Crest_Swan,
	Unlock_Header_Crest_Crow,
	Unlock_Header_Crest_Maces,
	Unlock_Header_Crest_Stag,
	Unlock_Header_Crest_Axes,
	Unlock_Header_Crest_CrossedSwords,
	Unlock_Header_Colour_Scarlet,
	Unlock_Header_Colour_Black,
	Unlock_Header_Colour_Orange,
	
	/// <summary>
	/// This list does not match the Masters_ blocks in members or in order, so no offset links an
	/// unlock header to a master's title.
	/// </summary>
	Unlock_Header_Master_PriestOverseerForeman,
	Unlock_Header_Master_Minstrel,
	Unlock_Header_Master_Surveyor,
	Unlock_Header_Master_OldSeaCaptain,
	Unlock_Header_Master_RecruitingSergeant,
	Unlock_Header_Master_TownPlanner,
	Unlock_Header_Master_Carpenter,
	Unlock_Header_Master_Ferryman,
	Unlock_Header_Master_MasterBrewer,
	Unlock_Header_Master_PictWarchief,
	Unlock_Header_Master_Gambler,
	Unlock_Header_Master_KnightInstructor,
	Unlock_Header_Master_IrrigationMaster,
	Unlock_Header_Master_Preacher,
	Unlock_Header_Master_ToolMaker,
	Unlock_Header_Master_Bishop,
	
	Unlock_Header_DuelRank,
	Unlock_Header_CoatOfArms,
	Unlock_Header_Masters,
	Unlock_Header_SilverMedal,
	Unlock_Header_GoldMedal,
	
	Unlock_Header_RedemptionRewards,
	Unlock_Header_Tracking,
	
	Unlock_Description_CoatOfArms,
	Unlock_Description_QuarryLandfill,
	Unlock_Description_Church,
	Unlock_Description_Slums,
	Unlock_Description_Mansions,
	Unlock_Description_Tavern,
	Unlock_Description_Market,
	Unlock_Description_Harbour,
	Unlock_Description_SheepFarm,
	Unlock_Description_CattleFarm,
	Unlock_Description_Barracks,
	/// <summary>
	/// The number of unit entries per building differs: four for barracks and archery range, three
	/// for stable, knights manor and workshop, and five for the viking barracks further down.
	/// </summary>
	Unlock_Description_Barracks_Unit1,
	Unlock_Description_Barracks_Unit2,
	Unlock_Description_Barracks_Unit3,
	Unlock_Description_Barracks_Unit4,
	Unlock_Description_ArcheryRange,
	Unlock_Description_ArcheryRange_Unit1,
	Unlock_Description_ArcheryRange_Unit2,
	Unlock_Description_ArcheryRange_Unit3,
	Unlock_Description_ArcheryRange_Unit4,
	Unlock_Description_Stable,
	Unlock_Description_Stable_Unit1,
	Unlock_Description_Stable_Unit2,
	Unlock_Description_Stable_Unit3,
	Unlock_Description_KnightsManor,
	Unlock_Description_KnightsManor_Unit1,
	Unlock_Description_KnightsManor_Unit2,
	Unlock_Description_KnightsManor_Unit3,
	Unlock_Description_Workshop,
	Unlock_Description_Workshop_Unit1,
	Unlock_Description_Workshop_Unit2,
	Unlock_Description_Workshop_Unit3,
	
	Unlock_Description_Castle,
	Unlock_Description_Macemen,
	Unlock_Description_Axemen,
	Unlock_Description_Crossbowmen,
	Unlock_Description_Trebuchet,
	Unlock_Description_GreatSwordKnights,
	Unlock_Description_Mangonel,
	Unlock_Description_GreatAxeKnights,
	Unlock_Description_CompositeBowArchers,
	Unlock_Description_KnightsCavalry,
	
	Unlock_Description_BattleQuests,
	Unlock_Description_DailyQuests,
	Unlock_Description_Missions,
	Unlock_Description_Missions_Challenging,
	Unlock_Description_Missions_Brutal,
	Unlock_Description_ArmySetup,
	Unlock_Description_OrderSetup,

	Unlock_Description_Raid,
	
	Unlock_Description_Region2,
	Unlock_Description_Region2_Benefit1,
	Unlock_Description_Region2_Benefit2,
	Unlock_Description_Region2_Benefit3,
	Unlock_Description_Region3,
	Unlock_Description_Region3_Benefit1,
	Unlock_Description_Region3_Benefit2,
	Unlock_Description_Region4,
	Unlock_Description_Region4_Benefit1,
	Unlock_Description_Region5,
	Unlock_Description_Region5_Benefit1,
	Unlock_Description_Region6,
	
	/// <summary>
	/// The five watchtowers keep the same order in the description and requirement runs and in the
	/// Watchtower name run.
	/// </summary>
	Unlock_Description_Watchtower_Grasswell,
	Unlock_Description_Watchtower_Wedgeford,
	Unlock_Description_Watchtower_Brookshire,
	Unlock_Description_Watchtower_Leythorpe,
	Unlock_Description_Watchtower_Avamore,
	Unlock_Description_Gold,
	Unlock_Description_UnitSlot,
	Unlock_Description_HeadWear,
	Unlock_Description_PortraitItem,
	Unlock_Description_Crest,
	Unlock_Description_Colour,
	Unlock_Description_Masters,
	Unlock_Description_Crafting,
	Unlock_Description_Tracking,
	
	Unlock_Requirement_Watchtower_Grasswell,
	Unlock_Requirement_Watchtower_Wedgeford,
	Unlock_Requirement_Watchtower_Brookshire,
	Unlock_Requirement_Watchtower_Leythorpe,
	Unlock_Requirement_Watchtower_Avamore,
	Unlock_Requirement_Honour,
	Unlock_Requirement_Challenge,
	Unlock_Requirement_ThroneWar,
	Unlock_Description_ConqueredRegion,
	Unlock_Description_DuelRank,
	Unlock_Description_MedalGained,
	Unlock_Requirement_ChurchRank3Pledge,
	
	Unlock_Requirement_MasterUnavailable,
	
	Unlock_Description_RedemptionReward,
	Unlock_RedemptionReward_Crest,
	
	// End game summaries - Summary
	Season_Title_Spring,
	Season_Title_Summer,
	Season_Title_Autumn,
	Season_Title_Winter,
	Season_Header_SeasonEffect,
	
	/// <summary>
	/// Season effect counts differ: six for spring, eight for summer, nine for autumn and eight for
	/// winter. An effect's value can't be reached by season times a fixed stride.
	/// </summary>
	Season_Spring_Effect1,
	Season_Spring_Effect2,
	Season_Spring_Effect3,
	Season_Spring_Effect4,
	Season_Spring_Effect5,
	Season_Spring_Effect6,
	
	Season_Summer_Effect1,
	Season_Summer_Effect2,
	Season_Summer_Effect3,
	Season_Summer_Effect4,
	Season_Summer_Effect5,
	Season_Summer_Effect6,
	Season_Summer_Effect7,
	Season_Summer_Effect8,
	
	Season_Autumn_Effect1,
	Season_Autumn_Effect2,
	Season_Autumn_Effect3,
	Season_Autumn_Effect4,
	Season_Autumn_Effect5,
	Season_Autumn_Effect6,
	Season_Autumn_Effect7,
	Season_Autumn_Effect8,
	Season_Autumn_Effect9,
	
	Season_Winter_Effect1,
	Season_Winter_Effect2,
	Season_Winter_Effect3,
	Season_Winter_Effect4,
	Season_Winter_Effect5,
	Season_Winter_Effect6,
	Season_Winter_Effect7,
	Season_Winter_Effect8,
	
	/// <summary>
	/// These are two separate four-step scales: speed from MuchSlower to MuchFaster, then amount
	/// from MuchLess to MuchMore. Decay and StopGrowing follow and belong to neither scale.
	/// </summary>
	Season_MuchSlower,
	Season_Slower,
	Season_Faster,
	Season_MuchFaster,
	Season_MuchLess,
	Season_Less,
	Season_More,
	Season_MuchMore,
	Season_Decay,
	Season_StopGrowing,
	
	// Fortune Teller UI
	FortuneTeller_Title,
	FortuneTeller_Description,
	FortuneTeller_Header_Name,
	/// <summary>
	/// Spring, Summer, Autumn and Winter keep the same order here as in the other season runs, such
	/// as SpringTime_Message and AdvInfoPanel_SeasonEffect_Spring onward. Each run is four
	/// consecutive values.
	/// </summary>
	FortuneTeller_Header_Spring,
	FortuneTeller_Header_Summer,
	FortuneTeller_Header_Autumn,
	FortuneTeller_Header_Winter,
	FortuneTeller_Header_ChooseCard,
	FortuneTeller_Message_ChooseCard,
	
	// Upgrade UI
	Upgrade_Title,
	Upgrade_Header_Requirements,
	
	Upgrade_Base_Benefit1,
	Upgrade_Base_Benefit2,
	Upgrade_Base_Benefit3,
	Upgrade_Base_Benefit4,
	Upgrade_Base_Benefit5,
	Upgrade_Base_Requirement1,
	Upgrade_Base_Requirement2,
	
	Upgrade_Blacksmith_Benefit1,
	Upgrade_Blacksmith_Requirement1,
	
	Upgrade_Tavern_Benefit1,
	Upgrade_Tavern_Benefit2,
	Upgrade_Tavern_Requirement1,

	Upgrade_Harbour_Benefit1,
	Upgrade_Harbour_Benefit2,
	Upgrade_Harbour_Requirement1,

	Upgrade_Farm_Benefit1,
	Upgrade_Farm_Benefit2,
	Upgrade_Farm_Benefit3,

	Upgrade_WoodCutter_Benefit1,
	Upgrade_WoodCutter_Benefit2,
	Upgrade_WoodCutter_Benefit3,
	
	Upgrade_Quarry_Benefit1,
	Upgrade_Quarry_Benefit2,
	Upgrade_Quarry_Benefit3,
	
	Upgrade_SheepFarm_Benefit1,
	Upgrade_SheepFarm_Benefit2,
	Upgrade_SheepFarm_Benefit3,
	Upgrade_SheepFarm_Benefit4,
	
	Upgrade_CattleFarm_Benefit1,
	Upgrade_CattleFarm_Benefit2,
	Upgrade_CattleFarm_Benefit3,
	Upgrade_CattleFarm_Benefit4,
	
	Upgrade_Barracks_Benefit1,
	Upgrade_Barracks_Requirement1,
	
	Upgrade_ArcheryRange_Benefit1,
	Upgrade_ArcheryRange_Requirement1,

	Upgrade_Stables_Benefit1,
	Upgrade_Stables_Requirement1,
	
	Upgrade_KnightsQuarters_Benefit1,
	Upgrade_KnightsQuarters_Requirement1,
	
	Upgrade_Church_Benefit1,
	Upgrade_Church_Requirement1,
	
	// Daily Tribute UI
	DailyTribute_Title,
	DailyTribute_Header_GoldTribute,
	DailyTribute_Header_HonourTribute,
	DailyTribute_Header_Craftsmen,
	DailyTribute_Header_Silver,
	DailyTribute_Description_Gold,
	DailyTribute_Description_Honour,
	DailyTribute_Description_Craftsmen,
	DailyTribute_Description_Silver,
	
	// Army Setup UI
	
	// UnitSelection
	UnitSelection_UnitRecruitment,
	UnitSelection_Message_Purchase,
	UnitSelection_Description_Unique,
	
	// Army Setup
	ArmySetup_Title,
	ArmySetup_Header_Unit,
	ArmySetup_Header_Statistics,
	ArmySetup_Header_EXP,
	ArmySetup_Header_Status,
	ArmySetup_Header_Rank,
	ArmySetup_Status_Ready,
	ArmySetup_Status_Depleted,
	ArmySetup_Status_Detached,
	ArmySetup_Status_Unsupported,
	ArmySetup_Status_RequiresBarracks,
	ArmySetup_Status_RequiresArcherRange,
	ArmySetup_Status_RequiresStable,
	ArmySetup_Status_RequiresKnightsManor,
	ArmySetup_Status_RequiresWorkshop,
	
	ArmySetup_Categories_RequiresAttention,
	ArmySetup_Categories_BasicUnits,
	ArmySetup_Categories_RecruitedUnits,
	ArmySetup_Categories_Artillery,
	
	ArmySetup_Message_UnsupportedArmy,
	ArmySetup_Message_EmptyArmy,
	ArmySetup_Message_ArtilleryOnlyArmy,
	ArmySetup_Message_CustomiseBasic,
	ArmySetup_Message_CustomiseArtillery,
	ArmySetup_Message_DisbandBasic,
	
	ArmySetup_Message_NoHealUnits,
	ArmySetup_Message_NoHealUnit,
	ArmySetup_Message_NoUnitSelected,
	
	ArmySetup_Disband_Title,
	ArmySetup_Disband_Confirm,
	ArmySetup_DisbandArtillery_Confirm,

	ArmySetup_RemoveUnit_Title,
	ArmySetup_Message_NoBuilding,
	ArmySetup_Message_RemoveUnassignedUnit,
	ArmySetup_Header_NextRank,

	// Unit Customise	
	UnitCustomise_Title,
	UnitCustomise_Header_UnitDetails,
	UnitCustomise_Header_Deeds,
	UnitCustomise_Header_Upgrades,
	UnitCustomise_Header_Equipment,
	
	UnitCustomise_SubHeader_Status,
	UnitCustomise_SubHeader_Rank,
	UnitCustomise_SubHeader_Soldiers,
	UnitCustomise_SubHeader_Attributes,
	UnitCustomise_SubHeader_Skills,
	UnitCustomise_SubHeader_Equipped,
	UnitCustomise_SubHeader_Equippable,
	UnitCustomise_SubHeader_Purchasable,
	
	UnitCustomise_Skills_Or,
	
	UnitCustomise_Message_IncreaseRank,
	UnitCustomise_Message_MaxRank,
	UnitCustomise_Message_InsufficientEXP,
	UnitCustomise_Message_Upgrade,
	UnitCustomise_Message_UpgradeStats,
	UnitCustomise_Message_SkillAlreadyChosen,
	
	/// <summary>
	/// Superior, Epic and Legendary rise in value in that order.
	/// </summary>
	UnitCustomise_Equipment_Superior,
	UnitCustomise_Equipment_Epic,
	UnitCustomise_Equipment_Legendary,
	
	UnitCustomise_Equipment_Equipped,
	UnitCustomise_Equipment_Equip,
	
	UnitCustomise_Equipment_Dagger,
	UnitCustomise_Equipment_LongSword,
	UnitCustomise_Equipment_Spear,
	UnitCustomise_Equipment_Mace,
	UnitCustomise_Equipment_Axe,
	UnitCustomise_Equipment_GreatSword,
	UnitCustomise_Equipment_GreatAxe,
	
	UnitCustomise_Equipment_ShortSword,
	
	UnitCustomise_Equipment_LongBow,
	UnitCustomise_Equipment_CompositeBow,
	UnitCustomise_Equipment_Crossbow,
	UnitCustomise_Equipment_Javelin,
	
	
	UnitCustomise_Equipment_SmallShield,
	UnitCustomise_Equipment_MediumShield,
	UnitCustomise_Equipment_LargeShield,
	
	UnitCustomise_Equipment_Cloth,
	UnitCustomise_Equipment_SoftLeather,
	UnitCustomise_Equipment_HardLeather,
	UnitCustomise_Equipment_ChainMail,
	UnitCustomise_Equipment_SemiPlate,
	
	UnitCustomise_Equipment_StAndrewMedal,
	UnitCustomise_Equipment_StAndrewMedal_Effect,
	UnitCustomise_Equipment_StGeorgeMedal,
	UnitCustomise_Equipment_StGeorgeMedal_Effect,
	UnitCustomise_Equipment_StDavidMedal,
	UnitCustomise_Equipment_StDavidMedal_Effect,
	UnitCustomise_Equipment_StEustaceMedal,
	UnitCustomise_Equipment_StEustaceMedal_Effect,
	
	UnitCustomise_Stats_Attack,
	UnitCustomise_Stats_Attack_Effect,
	UnitCustomise_Stats_Defence,
	UnitCustomise_Stats_Defence_Effect,
	UnitCustomise_Stats_Charge,
	UnitCustomise_Stats_Charge_Effect,
	UnitCustomise_Stats_Ranged,
	UnitCustomise_Stats_Ranged_Effect,
	
	UnitCustomise_Rank,
	UnitCustomise_Rank_Effect,
	UnitCustomise_Rank_MilitiaEffect,

	/// <summary>
	/// The order differs from the unit name block: Axemen comes before Macemen here, and there is
	/// no Mercenaries entry. Descriptions can't be reached from unit names by a fixed offset.
	/// </summary>
	UnitCustomise_Description_Levies,
	UnitCustomise_Description_Hunter,	
	UnitCustomise_Description_Swordsmen,	
	UnitCustomise_Description_Axemen,
	UnitCustomise_Description_Macemen,
	UnitCustomise_Description_Spearmen,
	UnitCustomise_Description_LongswordKnights,
	UnitCustomise_Description_GreatswordKnights,
	UnitCustomise_Description_GreataxeKnights,
	
	UnitCustomise_Description_LightCavalry,
	UnitCustomise_Description_MediumCavalry,
	UnitCustomise_Description_KnightsCavalry,
	
	UnitCustomise_Description_LongbowArchers,
	UnitCustomise_Description_CompositeBowArchers,
	UnitCustomise_Description_Crossbowmen,
	UnitCustomise_Description_JavelinThrowers,
	UnitCustomise_Description_Ballista,
	
	UnitCustomise_Description_Mangonel,
	UnitCustomise_Description_Trebuchet,
	
	UnitCustomise_Upgrade_Precision,
	UnitCustomise_Upgrade_Precision_Effect,
	UnitCustomise_Upgrade_Flurry,
	UnitCustomise_Upgrade_Flurry_Effect,
	UnitCustomise_Upgrade_Grip,
	UnitCustomise_Upgrade_Grip_Effect,
	UnitCustomise_Upgrade_FastAiming,
	UnitCustomise_Upgrade_FastAiming_Effect,
	
	UnitCustomise_Upgrade_Sprint,
	UnitCustomise_Upgrade_Sprint_Effect,
	UnitCustomise_Upgrade_Endurance,
	UnitCustomise_Upgrade_Endurance_Effect,
	
	UnitCustomise_Upgrade_Sustain,
	UnitCustomise_Upgrade_Sustain_Effect,
	UnitCustomise_Upgrade_Frenzy,
	UnitCustomise_Upgrade_Frenzy_Effect,
	
	UnitCustomise_Upgrade_AimedStrike,
	UnitCustomise_Upgrade_AimedStrike_Effect,
	
	UnitCustomise_Upgrade_Stun,
	UnitCustomise_Upgrade_Stun_Effect,
	UnitCustomise_Upgrade_Frightening,
	UnitCustomise_Upgrade_Frightening_Effect,
	UnitCustomise_Upgrade_Unshakable,
	UnitCustomise_Upgrade_Unshakable_Effect,
	UnitCustomise_Upgrade_Dodge,
	UnitCustomise_Upgrade_Dodge_Effect,
	
	UnitCustomise_UpgradeCondition_Barracks,
	UnitCustomise_UpgradeCondition_ArcheryRange,
	UnitCustomise_UpgradeCondition_Stables,
	UnitCustomise_UpgradeCondition_KnightsManor,
	UnitCustomise_UpgradeCondition_Castle,
	
	// Unit Skills
	UnitCustomise_Skill_Rally,
	UnitCustomise_Skill_RiderBrotherhood,
	UnitCustomise_Skill_FeatherBrotherhood,
	UnitCustomise_Skill_Precision,
	UnitCustomise_Skill_Flurry,
	UnitCustomise_Skill_WildShot,
	UnitCustomise_Skill_Enrage,
	UnitCustomise_Skill_CriticalStrike,
	UnitCustomise_Skill_BattleCry,
	UnitCustomise_Skill_Invictus,
	UnitCustomise_Skill_SpearWall,
	UnitCustomise_Skill_Saviors,
	
	/// <summary>
	/// The number of ranks per skill varies: one member for most skills, three for
	/// RiderBrotherhood, FeatherBrotherhood and Flurry. Rank members don't sit at a fixed stride
	/// from their skill.
	/// </summary>
	UnitCustomise_Skill_Rally_Rank,
	UnitCustomise_Skill_RiderBrotherhood_Rank1,
	UnitCustomise_Skill_RiderBrotherhood_Rank2,
	UnitCustomise_Skill_RiderBrotherhood_Rank3,
	UnitCustomise_Skill_FeatherBrotherhood_Rank1,
	UnitCustomise_Skill_FeatherBrotherhood_Rank2,
	UnitCustomise_Skill_FeatherBrotherhood_Rank3,
	UnitCustomise_Skill_Precision_Rank,
	UnitCustomise_Skill_Flurry_Rank1,
	UnitCustomise_Skill_Flurry_Rank2,
	UnitCustomise_Skill_Flurry_Rank3,
	UnitCustomise_Skill_WildShot_Rank,
	UnitCustomise_Skill_Enrage_Rank,
	UnitCustomise_Skill_CriticalStrike_Rank,
	UnitCustomise_Skill_BattleCry_Rank,
	UnitCustomise_Skill_Invictus_Rank,
	UnitCustomise_Skill_SpearWall_Rank,
	UnitCustomise_Skill_Saviors_Rank,
	UnitCustomise_ResetSkill,

	// Unit Skill reset dialog
	ResetSkill_Title,
	ResetSkill_Description,

	// Portrait UI
	Portrait_Title,
	Portrait_Sex,
	Portrait_Hair,
	Portrait_HairColour,
	Portrait_Face,
	Portrait_Helmet,
	Portrait_FacialHair,
	Portrait_Clothes,
	Portrait_Background,
	Portrait_Message_Locked,
	Portrait_CR_Message_CantApply,
	
	/// <summary>
	/// Male and female portrait sets differ in size and kind. There are 16 male faces against 13
	/// female, and 13 male hair styles against 6. The male set has helmets and facial hair where
	/// the female set has hats. Only hair colours, eight each, match in count.
	/// </summary>
	Portrait_Sex_Male_01,
	
	Portrait_Face_Male_01,
	Portrait_Face_Male_02,
	Portrait_Face_Male_03,
	Portrait_Face_Male_04,
	Portrait_Face_Male_05,
	Portrait_Face_Male_06,
	Portrait_Face_Male_07,
	Portrait_Face_Male_08,
	Portrait_Face_Male_09,
	Portrait_Face_Male_10,
	Portrait_Face_Male_11,
	Portrait_Face_Male_12,
	Portrait_Face_Male_13,
	Portrait_Face_Male_14,
	Portrait_Face_Male_15,
	Portrait_Face_Male_16,
	
	Portrait_Hair_Male_01,
	Portrait_Hair_Male_02,
	Portrait_Hair_Male_03,
	Portrait_Hair_Male_04,
	Portrait_Hair_Male_05,
	Portrait_Hair_Male_06,
	Portrait_Hair_Male_07,
	Portrait_Hair_Male_08,
	Portrait_Hair_Male_09,
	Portrait_Hair_Male_10,
	Portrait_Hair_Male_11,
	Portrait_Hair_Male_12,
	Portrait_Hair_Male_13,

	Portrait_HairColour_Male_01,
	Portrait_HairColour_Male_02,
	Portrait_HairColour_Male_03,
	Portrait_HairColour_Male_04,
	Portrait_HairColour_Male_05,
	Portrait_HairColour_Male_06,
	Portrait_HairColour_Male_07,
	Portrait_HairColour_Male_08,
	
	Portrait_Helmet_Male_01,
	Portrait_Helmet_Male_02,
	Portrait_Helmet_Male_03,
	Portrait_Helmet_Male_04,
	Portrait_Helmet_Male_05,
	Portrait_Helmet_Male_06,
	Portrait_Helmet_Male_07,
	Portrait_Helmet_Male_08,
	
	Portrait_FacialHair_Male_01,
	Portrait_FacialHair_Male_02,
	Portrait_FacialHair_Male_03,
	Portrait_FacialHair_Male_04,
	Portrait_FacialHair_Male_05,
	Portrait_FacialHair_Male_06,
	Portrait_FacialHair_Male_07,
	Portrait_FacialHair_Male_08,
	
	Portrait_Clothes_Male_01,
	Portrait_Clothes_Male_02,
	Portrait_Clothes_Male_03,
	Portrait_Clothes_Male_04,
	Portrait_Clothes_Male_05,
	Portrait_Clothes_Male_06,
	Portrait_Clothes_Male_07,
	Portrait_Clothes_Male_08,
	Portrait_Clothes_Male_09,
	Portrait_Clothes_Male_10,
	Portrait_Clothes_Male_11,
	Portrait_Clothes_Male_12,
	Portrait_Clothes_Male_13,
	Portrait_Clothes_Male_14,
	Portrait_Clothes_Male_15,
	Portrait_Clothes_Male_16,
	Portrait_Clothes_Male_17,
	Portrait_Clothes_Male_18,
	Portrait_Clothes_Male_19,
	Portrait_Clothes_Male_20,
	Portrait_Clothes_Male_21,
	
	/// <summary>
	/// The female set starts here. No male member has a fixed offset to a female one, so each
	/// category is counted within its own run.
	/// </summary>
	Portrait_Sex_Female_02,
	
	Portrait_Face_Female_01,
	Portrait_Face_Female_02,
	Portrait_Face_Female_03,
	Portrait_Face_Female_04,
	Portrait_Face_Female_05,
	Portrait_Face_Female_06,
	Portrait_Face_Female_07,
	Portrait_Face_Female_08,
	Portrait_Face_Female_09,
	Portrait_Face_Female_10,
	Portrait_Face_Female_11,
	Portrait_Face_Female_12,
	Portrait_Face_Female_13,
	
	Portrait_Hair_Female_01,
	Portrait_Hair_Female_02,
	Portrait_Hair_Female_03,
	Portrait_Hair_Female_04,
	Portrait_Hair_Female_05,
	Portrait_Hair_Female_06,

	Portrait_HairColour_Female_01,
	Portrait_HairColour_Female_02,
	Portrait_HairColour_Female_03,
	Portrait_HairColour_Female_04,
	Portrait_HairColour_Female_05,
	Portrait_HairColour_Female_06,
	Portrait_HairColour_Female_07,
	Portrait_HairColour_Female_08,
	
	
	Portrait_Hat_Female_01,
	Portrait_Hat_Female_02,
	Portrait_Hat_Female_03,
	Portrait_Hat_Female_04,
	Portrait_Hat_Female_05,
	Portrait_Hat_Female_06,
	Portrait_Hat_Female_07,
	Portrait_Hat_Female_08,
	
	Portrait_Clothes_Female_01,
	Portrait_Clothes_Female_02,
	Portrait_Clothes_Female_03,
	Portrait_Clothes_Female_04,
	Portrait_Clothes_Female_05,
	Portrait_Clothes_Female_06,
	Portrait_Clothes_Female_07,
	Portrait_Clothes_Female_08,
	Portrait_Clothes_Female_09,
	Portrait_Clothes_Female_10,
	Portrait_Clothes_Female_11,
	Portrait_Clothes_Female_12,
	Portrait_Clothes_Female_13,
	Portrait_Clothes_Female_14,
	Portrait_Clothes_Female_15,
	Portrait_Clothes_Female_16,
	Portrait_Clothes_Female_17,
	Portrait_Clothes_Female_18,

	Portrait_Background_01,
	Portrait_Background_02,
	Portrait_Background_03,
	Portrait_Background_04,
	Portrait_Background_05,
	Portrait_Background_06,
	Portrait_Background_07,
	Portrait_Background_08,
	Portrait_Background_09,
	Portrait_Background_10,
	Portrait_Background_11,
	Portrait_Background_12,
	Portrait_Background_13,
	
	/// <summary>
	/// Portrait_None, CR_Crest_None, UnitNone_Name, Battle_Consumable_None_Name and
	/// Church_Header_BattleOrder_None are ordinary members with their own values. None of them
	/// equals None, which is 0.
	/// </summary>
	Portrait_None,
	
	Portrait_Unlock_Message_100Battles,
	Portrait_Unlock_Message_ConquerRegions,
	Portrait_Unlock_Message_CompRealmQuests,
	Portrait_Unlock_Message_WinThrone,
	Portrait_Unlock_Message_RaidRank,
	Portrait_Unlock_Message_TopChallenge,
	Portrait_Unlock_Message_CompBattleQuests,
	Portrait_Unlock_Message_WinChallenge,
	
	// Coat of Arms 
	CR_Title,
	CR_Charge,
	CR_Primary,
	CR_Secondary,
	CR_Crest,
	CR_CrestColour,
	CR_CrestPosition,
	CR_Preview,
	
	CR_Message_Locked,
	
	CR_Charge_01,
	CR_Charge_02,
	CR_Charge_03,
	CR_Charge_04,
	CR_Charge_05,
	CR_Charge_06,
	CR_Charge_07,
	CR_Charge_08,
	CR_Charge_09,
	CR_Charge_10,
	CR_Charge_11,
	CR_Charge_12,
	CR_Charge_13,
	CR_Charge_14,
	CR_Charge_15,
	CR_Charge_16,
	CR_Charge_17,
	CR_Charge_18,
	CR_Charge_19,
	CR_Charge_20,
	CR_Charge_21,
	CR_Charge_22,
	CR_Charge_23,
	CR_Charge_24,
	CR_Charge_25,
	CR_Charge_26,
	CR_Charge_27,
	CR_Charge_28,
	CR_Charge_29,
	CR_Charge_30,
	CR_Charge_31,
	
	CR_Colour_01,
	CR_Colour_02,
	CR_Colour_03,
	CR_Colour_04,
	CR_Colour_05,
	CR_Colour_06,
	CR_Colour_07,
	CR_Colour_08,
	CR_Colour_09,
	CR_Colour_10,
	CR_Colour_11,
	CR_Colour_12,
	CR_Colour_13,
	CR_Colour_14,
	CR_Colour_15,
	CR_Colour_16,
	CR_Colour_17,
	CR_Colour_18,
	
	/// <summary>
	/// CR_Crest_None sits directly before CR_Crest_01, so CR_Crest_k is CR_Crest_None + k for k
	/// from 1 to 58. Charges (31), colours (18) and positions (34) have no none entry, so in those
	/// runs the first member is the one numbered 01.
	/// </summary>
	CR_Crest_None,
	CR_Crest_01,
	CR_Crest_02,
	CR_Crest_03,
	CR_Crest_04,
	CR_Crest_05,
	CR_Crest_06,
	CR_Crest_07,
	CR_Crest_08,
	CR_Crest_09,
	CR_Crest_10,
	CR_Crest_11,
	CR_Crest_12,
	CR_Crest_13,
	CR_Crest_14,
	CR_Crest_15,
	CR_Crest_16,
	CR_Crest_17,
	CR_Crest_18,
	CR_Crest_19,
	CR_Crest_20,
	CR_Crest_21,
	CR_Crest_22,
	CR_Crest_23,
	CR_Crest_24,
	CR_Crest_25,
	CR_Crest_26,
	CR_Crest_27,
	CR_Crest_28,
	CR_Crest_29,
	CR_Crest_30,
	CR_Crest_31,
	CR_Crest_32,
	CR_Crest_33,
	CR_Crest_34,
	CR_Crest_35,
	CR_Crest_36,
	CR_Crest_37,
	CR_Crest_38,
	CR_Crest_39,
	CR_Crest_40,
	CR_Crest_41,
	CR_Crest_42,
	CR_Crest_43,
	CR_Crest_44,
	CR_Crest_45,
	CR_Crest_46,
	CR_Crest_47,
	CR_Crest_48,
	CR_Crest_49,
	CR_Crest_50,
	CR_Crest_51,
	CR_Crest_52,
	CR_Crest_53,
	CR_Crest_54,
	CR_Crest_55,
	CR_Crest_56,
	CR_Crest_57,
	CR_Crest_58,

	
	CR_Position_01,
	CR_Position_02,
	CR_Position_03,
	CR_Position_04,
	CR_Position_05,
	CR_Position_06,
	CR_Position_07,
	CR_Position_08,
	CR_Position_09,
	CR_Position_10,
	CR_Position_11,
	CR_Position_12,
	CR_Position_13,
	CR_Position_14,
	CR_Position_15,
	CR_Position_16,
	CR_Position_17,
	CR_Position_18,
	CR_Position_19,
	CR_Position_20,
	CR_Position_21,
	CR_Position_22,
	CR_Position_23,
	CR_Position_24,
	CR_Position_25,
	CR_Position_26,
	CR_Position_27,
	CR_Position_28,
	CR_Position_29,
	CR_Position_30,
	CR_Position_31,
	CR_Position_32,
	CR_Position_33,
	CR_Position_34,
	
	// Name Entry UI	
	NameEntry_Title,
	NameEntry_Text,
	NameEntry_Message_NoName,
	NameEntry_Message_NameNotAvailable,
	NameEntry_Message_NameTooShort,
	NameEntry_Message_EnterName,
	
	// Encounter UI	
	Encounter_Title,
	Encounter_Mission,
	Encounter_Raid,
	Encounter_Challenge,
	Encounter_ThroneWar,

	// Missions UI	
	Missions_Title,
	Missions_SelectMission,
	Missions_Message_MissionsAvailable,
	Missions_Message_ChangeMission,
	Missions_Message_ChangeQuest,
	/// <summary>
	/// Difficulties are declared from Easy to Insane in rising value. Missions_Difficulty follows
	/// Insane numerically but is not one of the levels.
	/// </summary>
	Missions_Difficulty_Easy,
	Missions_Difficulty_Normal,
	Missions_Difficulty_Challenging,
	Missions_Difficulty_Brutal,
	Missions_Difficulty_Insane,
	Missions_Difficulty,
	Missions_Reward,
	Missions_OpposingArmy,
	/// <summary>
	/// The experience levels rise in value from None to High.
	/// </summary>
	Missions_EXP_None,
	Missions_EXP_Low,
	Missions_EXP_Medium,
	Missions_EXP_High,
	
	// Raid UI
	Raid_Title,
	Raid_SearchButton_Search,
	Raid_SearchButton_Abort,
	Raid_ReadyToSearch,
	Raid_Searching,
	Raid_Searching_Failed,
	Raid_Searching_Success,
	Raid_StartingBattle,
	
	// Post Battle UI
	PostBattle_Title_Victory,
	PostBattle_Title_Defeat,
	PostBattle_Reward,
	PostBattle_Surrendered,
	PostBattle_WoundedUnits,
	PostBattle_RaidResult,
	PostBattle_SilverMedal,
	PostBattle_GoldMedal,
	PostBattle_SilverMedalLost,
	PostBattle_GoldMedalLost,
	PostBattle_RankUp,
	PostBattle_RankDown,
	PostBattle_HeldRank,
	PostBattle_Defeated,
	PostBattle_DefeatedBy,
	PostBattle_SurrenderedTo,
	PostBattle_RivalSurrendered,
	PostBattle_FriendlyDuel_NoWounded,
	
	// Heroes UI
	Heroes_Title,
	Heroes_Header_TimeRemaining,
	Heroes_TimeRemaining_With_Days,
	Heroes_TimeRemaining_Only_Hours,
	Heroes_Header_SaintProtector,
	Heroes_Header_GreatestDuelist,
	Heroes_Header_PledgesMade,
	Heroes_Header_DuelsWon,
	Heroes_Action_Details,
	
	// Saint Protector UI
	SaintProtector_Title,
	
	// Greatest Duelist UI
	GreatestDuelist_Title,
	GreatestDuelist_Header_CurrentPerformance,
	GreatestDuelist_Header_BestPerformance,
	
	// Leaderboard UI
	Leaderboard_Header_YourPledges,
	Leaderboard_Header_MostPledges,
	Leaderboard_Header_Position,
	Leaderboard_Header_LordName,
	Leaderboard_Header_Pledges,
	Leaderboard_Header_Rank,
	Leaderboard_Header_Won,
	Leaderboard_Header_Prize,
	
	Leaderboard_Description_Prize,
	/// <summary>
	/// The twenty players run without a gap, so Leaderboard_PlayerK is Leaderboard_Player1 + K - 1.
	/// </summary>
	Leaderboard_Player1,
	Leaderboard_Player2,
	Leaderboard_Player3,
	Leaderboard_Player4,
	Leaderboard_Player5,
	Leaderboard_Player6,
	Leaderboard_Player7,
	Leaderboard_Player8,
	Leaderboard_Player9,
	Leaderboard_Player10,
	Leaderboard_Player11,
	Leaderboard_Player12,
	Leaderboard_Player13,
	Leaderboard_Player14,
	Leaderboard_Player15,
	Leaderboard_Player16,
	Leaderboard_Player17,
	Leaderboard_Player18,
	Leaderboard_Player19,
	Leaderboard_Player20,

	// Champion UI
	ChampionPrize_Title,
	Place_Header,
	/// <summary>
	/// Place_Header sits directly before Place_1, so Place_k is Place_Header + k for k from 1 to
	/// 10.
	/// </summary>
	Place_1,
	Place_2,
	Place_3,
	Place_4,
	Place_5,
	Place_6,
	Place_7,
	Place_8,
	Place_9,
	Place_10,
	ChampionPrize_Description,
	
	SaintProtectorPrize_Title,
	SaintProtectorPrize_Description,
	
	// Kingdom Archive UI
	KingdomArchiveEntry_Title,
	KingdomArchiveEntry_Description,
	KingdomArchiveEntry_Description_OnePlayer,
	
	// Cathedral UI
	Cathedral_Title,
	Cathedral_Header,
	Cathedral_Description,
	
	// Friends UI
	Friends_Title,
	Friends_Header_FriendsList,
	Friends_Header_HonourLevel,
	Friends_Header_DuelRank,
	Friends_Header_NoFriend,
	
	FriendsList_Online,
	FriendsList_Offline,
	FriendsList_Pending,
	FriendsList_InBattle,
	FriendsList_FriendRequest,
	FriendsList_NoFriends,

	Friends_Action_RemoveFriend,
	Friends_Action_Remove,
	Friends_Action_AddFriend,
	Friends_Action_ProposeDuel,
	Friends_Action_VisitRealm,

	AddFriend_Title_AddFriend,
	AddFriend_Description,
	AddFriend_EnterName,
	
	FriendRequest_Title,
	FriendRequest_Description,
	FriendRequest_Header_HonorLevel,
	FriendRequest_Header_DuelRank,
	FriendRequest_Action_Block,
	FriendRequest_Action_Decline,
	FriendRequest_Action_Accept,

	RemoveFriend_Title,
	RemoveFriend_Confirm,

	BlockFriend_Title,
	BlockFriend_Confirm,
	
	RequestsBlocked_Title,
	
	RequestDeclined_Title,

	// Friendly Duel
	FriendlyDuel_Title,
	FriendlyDuel_Description,
	FriendlyDuel_RequestDescription,
	
	FriendlyDuel_Action_Accept,
	FriendlyDuel_Action_Decline,
	FriendlyDuel_Action_NotReady,

	FriendlyDuel_TimeLeft,
	
	// Redeem Code	
	RedeemCode_Title,
	RedeemCode_Description_FlavourText,
	RedeemCode_Description,
	RedeemCode_EnterCode,
	RedeemCode_Facebook,
	RedeemCode_Forum,

	// Unit Names
	UnitNone_Name,
	
	
	/// <summary>
	/// UnitNone_Name sits just above, so the unit names start one after it.
	/// </summary>
	PeasantLevies_Name,
	Hunters_Name,
	Mercenaries_Name,
	
	Swordsmen_Name,
	Macemen_Name,
	Axemen_Name,
	Spearmen_Name,
	
	LongswordKnights_Name,
	GreatswordKnights_Name,
	GreataxeKnights_Name,
	
	LightCavalry_Name,
	MediumCavalry_Name,
	KnightCavalry_Name,
	
	LongbowArchers_Name,
	CompositeBowArchers_Name,
	Crossbowmen_Name,
	JavelinThrowers_Name,
	
	Ballista_Name,
	Mangonel_Name,
	Trebuchet_Name,
	
	Marauders_Name,
	Poachers_Name,
	Deserters_Name,
	Plunderers_Name,
	
	VikingAxemen_Name,
	VikingSwordsmen_Name,
	VikingArchers_Name,
	VikingHunters_Name,
	VikingLords_Name,

	PictHunters_Name,
	PictLords_Name,
	PictWarriors_Name,
	
	/// <summary>
	/// Several members on one line still number left to right, one apart. These four lines hold 4,
	/// 4, 4 and 5 members, 17 in all.
	/// </summary>
	INV31,INV32,INV33,INV34,
	INV41,INV42,INV43,INV44,
	INV51,INV52,INV53,INV54,
	INV61,INV62,INV63,INV64,INV65,
	
	/// <summary>
	/// This block repeats the 4, 4, 4, 5 layout of the one above and follows it with no gap. Each
	/// RAID member is therefore the INV member with the same digits plus 17: RAID31 is INV31 + 17
	/// and RAID65 is INV65 + 17.
	/// </summary>
	RAID31,RAID32,RAID33,RAID34,
	RAID41,RAID42,RAID43,RAID44,
	RAID51,RAID52,RAID53,RAID54,
	RAID61,RAID62,RAID63,RAID64,RAID65,
	
	
	Raiders_Title,
	Invaders_Title,
	InvadersAttack_Title,
	RaidersAttack_Title,
	LandLooted_Title,
	CastleLooted_Title,
	Raiders_Header_TimeLeft,
	InvaderLoot_Header,
	RaiderLoot_Header,
	Raiders_Description,
	Invaders_Description,
	InvadersAttack_Description,
	RaidersAttack_Description,
	InvadersLoot_Description,
	RaidersLoot_Description,
	
	Church_Title,
	Church_ChooseArtifact,

	#region CHURCH
	/// <summary>
	/// The region markers around this block only fold it in the editor and have no effect on
	/// numbering.
	/// </summary>
	Church_Header_Artifact_Lance, //"Lance of Longinus",
	Church_Header_Artifact_ThornCrown, //"Christ's Crown of Thorns",
	Church_Header_Artifact_Cross, //"True Cross",
	Church_Header_Artifact_IronCrown, //"Iron Crown of Lombardy",
	Church_Header_Artifact_Robe, //"Seamless Robe of Jesus",
	Church_Header_Artifact_Chalice, //"Holy Grail",
	Church_Header_Artifact_Nail, //"Nail of Christ",
	Church_Header_Artifact_Veil, //"Shroud of Turin",
	Church_Header_Artifact_Blood, //"Ampulla of Christ's Blood",

	/// <summary>
	/// These are the same nine artifacts in the same order as the headers directly above, so each
	/// info member is its header plus 9.
	/// </summary>
	Church_Info_Artifact_Lance,
	Church_Info_Artifact_ThornCrown,
	Church_Info_Artifact_Cross,
	Church_Info_Artifact_IronCrown,
	Church_Info_Artifact_Robe,
	Church_Info_Artifact_Chalice,
	Church_Info_Artifact_Nail,
	Church_Info_Artifact_Veil,
	Church_Info_Artifact_Blood,

	Church_Header_BattleOrder_TakeAim, //"Prayer for Aim",
	Church_Header_BattleOrder_Swarm, //"Hymn for Haste",
	Church_Header_BattleOrder_WarCry, //"Hymn for Might",
	Church_Header_BattleOrder_Overwhelm, //"Prayer for Power",
	Church_Header_BattleOrder_ShieldWall, //"Hymn for Defence",
	Church_Header_BattleOrder_Reinforce, //"Prayer for Reinforcements",
	Church_Header_BattleOrder_SlayThemAll, //"Prayer for Killing",
	Church_Header_BattleOrder_Scout, //"Hymn for Movement",
	Church_Header_BattleOrder_LastStand, //"Prayer for Survival",
	Church_Header_BattleOrder_None,
	/// <summary>
	/// The info run is in the same order as the header run, but Church_Header_BattleOrder_None sits
	/// between them. Each info member is therefore its header plus 10, not 9.
	/// </summary>
	Church_Info_BattleOrder_TakeAim, //"Orders your melee-less unit to fire arrows from more favourable positions, at the cost of health, but prevents movement before the battle.",
	Church_Info_BattleOrder_Swarm, //"Increased chance of avoiding morale damage from assaults, boosted unit speed and more kills from charges.",
	Church_Info_BattleOrder_WarCry, //"Grants a temporary chance to hit and damage inflicted bonus.",
	Church_Info_BattleOrder_Overwhelm, //"Enables your missile units to overwhelm their targets, but with a much greater cost to their morale.",
	Church_Info_BattleOrder_ShieldWall, //"Increases the health of all units, but reduces their speed.",
	Church_Info_BattleOrder_Reinforce, //"Enables an additional replacement to be brought on the front line during battle.",
	Church_Info_BattleOrder_SlayThemAll, //"Increases your temporary chance to hit and damage inflicted bonus, at the expense of defensive options.",
	Church_Info_BattleOrder_Scout, //"Increase the rate of movement (from the baseline speed) and the distance they can travel each battle turn. But reduces their defensive capability.",
	Church_Info_BattleOrder_LastStand, //"Grants units a chance to self-heal during battle, but can significantly reduce their defensive options, so use with caution!",

	// Pledge UI
	Church_Title_Pledge,
	Church_Header_Pledge_PledgesMade,
	Church_Header_Pledge_OrderBonus,
	Church_Header_Pledge_PledgeCost,
	Church_Header_Pledge_TimeRemaining,
	
	Church_Description_Pledge,
	Church_Info_Pledge_OrderBonus,
	
	OrderSetup_Title,

	OrderSetup_AvailableOrders,
	OrderSetup_SelectedOrders,

	OrderSetup_Rank,
	OrderSetup_Action_ShowChurch,
	
	OrderSetup_SelectOrder,
	OrderSetup_Action_RemoveOrder,
	
	/// <summary>
	/// These descriptions list the orders in a different sequence from the Church battle order
	/// headers. No single offset links Church_Header_BattleOrder_X to OrderSetup_X_Description.
	/// </summary>
	OrderSetup_SlayThemAll_Description,
	OrderSetup_LastStand_Description,
	OrderSetup_WarCry_Description,
	OrderSetup_Reinforce_Description,
	OrderSetup_Swarm_Description,
	OrderSetup_ShieldWall_Description,
	OrderSetup_TakeAim_Description,
	OrderSetup_Scout_Description,
	OrderSetup_Overwhelm_Description,
	
	/// <summary>
	/// There are three ranks per order, in the same order as the descriptions above.
	/// OrderSetup_X_RankN is OrderSetup_SlayThemAll_Rank1 + 3 times the position of X in that list
	/// (counting from 0) + N - 1. For example, LastStand_Rank2 is SlayThemAll_Rank1 + 4.
	/// </summary>
	OrderSetup_SlayThemAll_Rank1,
	OrderSetup_SlayThemAll_Rank2,
	OrderSetup_SlayThemAll_Rank3,
	OrderSetup_LastStand_Rank1,
	OrderSetup_LastStand_Rank2,
	OrderSetup_LastStand_Rank3,
	OrderSetup_WarCry_Rank1,
	OrderSetup_WarCry_Rank2,
	OrderSetup_WarCry_Rank3,
	OrderSetup_Reinforce_Rank1,
	OrderSetup_Reinforce_Rank2,
	OrderSetup_Reinforce_Rank3,
	OrderSetup_Swarm_Rank1,
	OrderSetup_Swarm_Rank2,
	OrderSetup_Swarm_Rank3,
	OrderSetup_ShieldWall_Rank1,
	OrderSetup_ShieldWall_Rank2,
	OrderSetup_ShieldWall_Rank3,
	OrderSetup_TakeAim_Rank1,
	OrderSetup_TakeAim_Rank2,
	OrderSetup_TakeAim_Rank3,
	OrderSetup_Scout_Rank1,
	OrderSetup_Scout_Rank2,
	OrderSetup_Scout_Rank3,
	OrderSetup_Overwhelm_Rank1,
	OrderSetup_Overwhelm_Rank2,
	OrderSetup_Overwhelm_Rank3,
	
	OrderSetup_Message_BuildChurch,
	#endregion

	
	// Game Menu UI
	GameMenu_Title,
	GameMenu_Action_Register,
	GameMenu_Action_LogOut,
	GameMenu_Action_ExitGame,
	GameMenu_Action_Options,
	GameMenu_Action_Help,
	GameMenu_Action_Forums,
	GameMenu_Action_RateTheGame,
	
	Options_Title,
	Options_Title_ScreenResolution,
	
	Options_Header_Music,
	Options_Header_Quality,
	Options_Header_Language,
	Options_Header_SoundEffects,
	Options_Header_ScreenResolution,
	
	Options_Language_English,
	Options_Language_French,
	Options_Language_Italian,
	Options_Language_German,
	Options_Language_Spanish,
	/// <summary>
	/// Quality levels are declared from lowest to highest, so comparing two of them as integers
	/// follows the level order.
	/// </summary>
	Options_Quality_VeryLow,
	Options_Quality_Low,
	Options_Quality_Medium,
	Options_Quality_High,
	Options_Quality_VeryHigh,
	Options_FullScreen,
	Options_VSync,

	Options_Action_Credits,
	Options_Action_EULA,
	Options_Action_Legal,
	
	Options_ScreenResolution_Description,
	
	Options_EULA_TermsOfService,
	Options_EULA_PrivacyPolicy,
	Options_EULA_NonDisclosure,
	
	// Demolish UI
	Demolish_Title,
	Demolish_Info,
	Demolish_Info_Castle,
	Demolish_Info_Castle_Warning,
	Demolish_Header_Refund,
	
	Demolish_Refund_NoAdvisor,
	Demolish_Refund_Advisor,


	// Watchtower UI
	
	Watchtower_Grasswell_Name,
	Watchtower_Wedgeford_Name,
	Watchtower_Brookshire_Name,
	Watchtower_Leythorpe_Name,
	Watchtower_Avamore_Name,
	Watchtower_Header_PayTribute,
	Watchtower_Header_Or,
	Watchtower_Header_UseRenown,
	Watchtower_Action_PayTribute,
	Watchtower_Action_UseRenown,
	Watchtower_Objective_WinMission,
	Watchtower_Objective_DuelRank,
	Watchtower_Objective_BattleQuest,
	Watchtower_Objective_Masters,
	
	// Shop UI
	
	Shop_Title,
	Shop_Item_StarterPack,
	Shop_Item_GoldPack0,
	Shop_Item_GoldPack1,
	Shop_Item_GoldPack2,
	Shop_Item_GoldPack3,
	Shop_Item_GoldPack4,
	Shop_Item0_Advisor,
	Shop_Message_TransactionInProgress,
	Shop_Message_ShopUnavailable,
	Shop_Message_TransactionFailed,
	Shop_Title_TransactionComplete,
	Shop_Title_StarterPack,
	Shop_Header_GoldPurchased,
	Shop_Header_StarterPack,
	Shop_Description_TransactionComplete,
	Shop_Description_TransactionComplete_StarterPack,
	Shop_Description_TransactionDisclaimer,
	Shop_Action_RedeemCode,
	Shop_OneTimeOffer,
	Shop_BestValue,
	Shop_FreeSilver,
	Shop_ExtraGold_Goldpack1,
	Shop_ExtraGold_Goldpack2,
	Shop_ExtraGold_Goldpack3,
	Shop_ExtraGold_Goldpack4,
	Shop_AdvisorBonus,

	// Gold Gift
	GoldGift_Title,
	GoldGift_Header_GoldBonus,
	GoldGift_Description_GoldBonus,
	
	// shop shortcuts	
	ShopShortcuts_Title_Shop,
	ShopShortcuts_Title_Exchange,
	ShopShortcuts_Description_GotoShop,
	ShopShortcuts_Description_GotoExchange,
	ShopShortcuts_Button_GotoShop,
	ShopShortcuts_Button_GotoExchange,
			
	// rate the game
	RateTheGame_Title,
	RateTheGame_Description,
	RateTheGame_Action,
	
	// Daily Quest UI
	DailyQuest_Title,
	DailyQuest_Description,
	DailyQuest_Reward,
	DailyQuest_TimeLeft,
	
	// Daily Battle Quest Objectives
	Daily_Battle_Quest1,
	Daily_Battle_Quest2,
	Daily_Battle_Quest3,
	Daily_Battle_Quest4,
	Daily_Battle_Quest5,
	Daily_Battle_Quest6,
	Daily_Battle_Quest7,
	Daily_Battle_Quest8,
	Daily_Battle_Quest9,
	Daily_Battle_Quest10,

	/// <summary>
	/// Ten quests are followed by ten objectives in the same order, so each objective is its quest
	/// plus 10.
	/// </summary>
	Daily_Battle_Quest1_Objective,
	Daily_Battle_Quest2_Objective,
	Daily_Battle_Quest3_Objective,
	Daily_Battle_Quest4_Objective,
	Daily_Battle_Quest5_Objective,
	Daily_Battle_Quest6_Objective,
	Daily_Battle_Quest7_Objective,
	Daily_Battle_Quest8_Objective,
	Daily_Battle_Quest9_Objective,
	Daily_Battle_Quest10_Objective,
	
	// Daily Realm Quest Objectives
	Daily_Realm_Quest1,
	Daily_Realm_Quest2,
	Daily_Realm_Quest3,
	Daily_Realm_Quest4,
	Daily_Realm_Quest5,
	Daily_Realm_Quest6,
	Daily_Realm_Quest7,
	Daily_Realm_Quest8,
	Daily_Realm_Quest9,
	Daily_Realm_Quest10,
	Daily_Realm_Quest11,
	Daily_Realm_Quest12,
	Daily_Realm_Quest13,
	Daily_Realm_Quest14,
	Daily_Realm_Quest15,
	Daily_Realm_Quest16,
	Daily_Realm_Quest17,
	Daily_Realm_Quest18,
	Daily_Realm_Quest19,
	Daily_Realm_Quest20,
	Daily_Realm_Quest21,
	Daily_Realm_Quest22,
	Daily_Realm_Quest23,
	
	/// <summary>
	/// Twenty-three quests are followed by twenty-three objectives in the same order, so each
	/// objective is its quest plus 23.
	/// </summary>
	Daily_Realm_Quest1_Objective,
	Daily_Realm_Quest2_Objective,
	Daily_Realm_Quest3_Objective,
	Daily_Realm_Quest4_Objective,
	Daily_Realm_Quest5_Objective,
	Daily_Realm_Quest6_Objective,
	Daily_Realm_Quest7_Objective,
	Daily_Realm_Quest8_Objective,
	Daily_Realm_Quest9_Objective,
	Daily_Realm_Quest10_Objective,
	Daily_Realm_Quest11_Objective,
	Daily_Realm_Quest12_Objective,
	Daily_Realm_Quest13_Objective,
	Daily_Realm_Quest14_Objective,
	Daily_Realm_Quest15_Objective,
	Daily_Realm_Quest16_Objective,
	Daily_Realm_Quest17_Objective,
	Daily_Realm_Quest18_Objective,
	Daily_Realm_Quest19_Objective,
	Daily_Realm_Quest20_Objective,
	Daily_Realm_Quest21_Objective,
	Daily_Realm_Quest22_Objective,
	Daily_Realm_Quest23_Objective,
		
	// Masters UI
	Masters_Title,
	Masters_Title_AssignMaster,
	Masters_Title_DemandFulfilled,
	
	Masters_Header_Title,
	Masters_Header_Effect,
	Masters_Header_Status,
	Masters_Header_Demands,
	Masters_Header_TargetBuildings,
	Masters_Header_DemandsFulfilled,
	Masters_Header_HaveDemands,
	
	Masters_Status_Assigned,
	Masters_Status_Unassigned,
	Masters_Status_InProgress,
	Masters_Status_NotInProgress,
	Masters_Status_AvailableIn,
	
	Masters_Action_FulfilDemand,
	Masters_Action_Locate,
	Masters_Action_Assign,
	Masters_Action_Unassign,
	
	Masters_RecruitingSergeant_Title,
	Masters_MerchantGuildmaster_Title,
	Masters_Surveyor_Title,
	Masters_Overseer_Title,
	Masters_Priest_Title,
	Masters_IrrigationMaster_Title,
	Masters_PictWarchief_Title,
	Masters_Hunter_Title,
	Masters_Shepherd_Title,
	Masters_OldSeaCaptain_Title,
	Masters_FrenchCarpenter_Title,
	Masters_Ferryman_Title,
	Masters_MasterBrewer_Title,
	Masters_Gambler_Title,
	Masters_KnightInstructor_Title,
	Masters_Bishop_Title,
	
	/// <summary>
	/// Each masters block holds the same sixteen masters in the same order, with only blank lines
	/// between blocks. So _Name is _Title + 16, _Effect is _Title + 32, _Demand is _Title + 48 and
	/// _Description is _Title + 64.
	/// </summary>
	Masters_RecruitingSergeant_Name,
	Masters_MerchantGuildmaster_Name,
	Masters_Surveyor_Name,
	Masters_Overseer_Name,
	Masters_Priest_Name,
	Masters_IrrigationMaster_Name,
	Masters_PictWarchief_Name,
	Masters_Hunter_Name,
	Masters_Shepherd_Name,
	Masters_OldSeaCaptain_Name,
	Masters_FrenchCarpenter_Name,
	Masters_Ferryman_Name,
	Masters_MasterBrewer_Name,
	Masters_Gambler_Name,
	Masters_KnightInstructor_Name,
	Masters_Bishop_Name,
	
	Masters_RecruitingSergeant_Effect,
	Masters_MerchantGuildmaster_Effect,
	Masters_Surveyor_Effect,
	Masters_Overseer_Effect,
	Masters_Priest_Effect,
	Masters_IrrigationMaster_Effect,
	Masters_PictWarchief_Effect,
	Masters_Hunter_Effect,
	Masters_Shepherd_Effect,
	Masters_OldSeaCaptain_Effect,
	Masters_FrenchCarpenter_Effect,
	Masters_Ferryman_Effect,
	Masters_MasterBrewer_Effect,
	Masters_Gambler_Effect,
	Masters_KnightInstructor_Effect,
	Masters_Bishop_Effect,
	
	Masters_RecruitingSergeant_Demand,
	Masters_MerchantGuildmaster_Demand,
	Masters_Surveyor_Demand,
	Masters_Overseer_Demand,
	Masters_Priest_Demand,
	Masters_IrrigationMaster_Demand,
	Masters_PictWarchief_Demand,
	Masters_Hunter_Demand,
	Masters_Shepherd_Demand,
	Masters_OldSeaCaptain_Demand,
	Masters_FrenchCarpenter_Demand,
	Masters_Ferryman_Demand,
	Masters_MasterBrewer_Demand,
	Masters_Gambler_Demand,
	Masters_KnightInstructor_Demand,
	Masters_Bishop_Demand,
	
	Masters_RecruitingSergeant_Description,
	Masters_MerchantGuildmaster_Description,
	Masters_Surveyor_Description,
	Masters_Overseer_Description,
	Masters_Priest_Description,
	Masters_IrrigationMaster_Description,
	Masters_PictWarchief_Description,
	Masters_Hunter_Description,
	Masters_Shepherd_Description,
	Masters_OldSeaCaptain_Description,
	Masters_FrenchCarpenter_Description,
	Masters_Ferryman_Description,
	Masters_MasterBrewer_Description,
	Masters_Gambler_Description,
	Masters_KnightInstructor_Description,
	Masters_Bishop_Description,
	
	Honour_Name,
	Honour_Title,
	Honour_Description,
	
	// Quest UI
	Quest_Name,
	Quest_Name_KingsQuest,
	Quest_Name_QueensQuest,
	
	// Realm Quests
	Realm_Level1_Quest1,
	
	/// <summary>
	/// Quest counts differ by level: one at level 1, three at levels 2 to 24 and two from level 25
	/// on. A member's value can't be worked out from level and quest number with a fixed stride.
	/// </summary>
	Realm_Level2_Quest1,
	Realm_Level2_Quest2,
	Realm_Level2_Quest3,
	
	Realm_Level3_Quest1,
	Realm_Level3_Quest2,
	Realm_Level3_Quest3,
	
	Realm_Level4_Quest1,
	Realm_Level4_Quest2,
	Realm_Level4_Quest3,
	
	Realm_Level5_Quest1,
	Realm_Level5_Quest2,
	Realm_Level5_Quest3,
	
	Realm_Level6_Quest1,
	Realm_Level6_Quest2,
	Realm_Level6_Quest3,
	
	Realm_Level7_Quest1,
	Realm_Level7_Quest2,
	Realm_Level7_Quest3,
	
	Realm_Level8_Quest1,
	Realm_Level8_Quest2,
	Realm_Level8_Quest3,
	
	Realm_Level9_Quest1,
	Realm_Level9_Quest2,
	Realm_Level9_Quest3,
	
	Realm_Level10_Quest1,
	Realm_Level10_Quest2,
	Realm_Level10_Quest3,
	
	Realm_Level11_Quest1,
	Realm_Level11_Quest2,
	Realm_Level11_Quest3,
	
	Realm_Level12_Quest1,
	Realm_Level12_Quest2,
	Realm_Level12_Quest3,
	
	Realm_Level13_Quest1,
	Realm_Level13_Quest2,
	Realm_Level13_Quest3,
	
	Realm_Level14_Quest1,
	Realm_Level14_Quest2,
	Realm_Level14_Quest3,

	Realm_Level15_Quest1,
	Realm_Level15_Quest2,
	Realm_Level15_Quest3,
	
	Realm_Level16_Quest1,
	Realm_Level16_Quest2,
	Realm_Level16_Quest3,
	
	Realm_Level17_Quest1,
	Realm_Level17_Quest2,
	Realm_Level17_Quest3,
	
	Realm_Level18_Quest1,
	Realm_Level18_Quest2,
	Realm_Level18_Quest3,
	
	Realm_Level19_Quest1,
	Realm_Level19_Quest2,
	Realm_Level19_Quest3,
	
	Realm_Level20_Quest1,
	Realm_Level20_Quest2,
	Realm_Level20_Quest3,
	
	Realm_Level21_Quest1,
	Realm_Level21_Quest2,
	Realm_Level21_Quest3,
	
	Realm_Level22_Quest1,
	Realm_Level22_Quest2,
	Realm_Level22_Quest3,
	
	Realm_Level23_Quest1,
	Realm_Level23_Quest2,
	Realm_Level23_Quest3,
	
	Realm_Level24_Quest1,
	Realm_Level24_Quest2,
	Realm_Level24_Quest3,
	
	Realm_Level25_Quest1,
	Realm_Level25_Quest2,
	
	Realm_Level26_Quest1,
	Realm_Level26_Quest2,
	
	Realm_Level27_Quest1,
	Realm_Level27_Quest2,
	
	Realm_Level28_Quest1,
	Realm_Level28_Quest2,
	
	Realm_Level29_Quest1,
	Realm_Level29_Quest2,
	
	Realm_Level30_Quest1,
	Realm_Level30_Quest2,

	Realm_Level31_Quest1,
	Realm_Level31_Quest2,
	
	Realm_Level32_Quest1,
	Realm_Level32_Quest2,
	
	Realm_Level33_Quest1,
	Realm_Level33_Quest2,
	
	Realm_Level34_Quest1,
	Realm_Level34_Quest2,
	
	Realm_Level35_Quest1,
	Realm_Level35_Quest2,
	
	Realm_Level36_Quest1,
	Realm_Level36_Quest2,
	
	Realm_Level37_Quest1,
	Realm_Level37_Quest2,
	
	Realm_Level38_Quest1,
	Realm_Level38_Quest2,
	
	Realm_Level39_Quest1,
	Realm_Level39_Quest2,
	
	Realm_Level40_Quest1,
	Realm_Level40_Quest2,

	Realm_Level41_Quest1,
	Realm_Level41_Quest2,
	
	Realm_Level42_Quest1,
	Realm_Level42_Quest2,
	
	Realm_Level43_Quest1,
	Realm_Level43_Quest2,
	
	Realm_Level44_Quest1,
	Realm_Level44_Quest2,
	
	Realm_Level45_Quest1,
	Realm_Level45_Quest2,
	
	Realm_Level46_Quest1,
	Realm_Level46_Quest2,
	
	Realm_Level47_Quest1,
	Realm_Level47_Quest2,
	
	Realm_Level48_Quest1,
	Realm_Level48_Quest2,
	
	Realm_Level49_Quest1,
	Realm_Level49_Quest2,
	
	Realm_Level50_Quest1,
	Realm_Level50_Quest2,
	
	Realm_Level51_Quest1,
	Realm_Level51_Quest2,
	
	Realm_Level52_Quest1,
	Realm_Level52_Quest2,
	
	Realm_Level53_Quest1,
	Realm_Level53_Quest2,
	
	Realm_Level54_Quest1,
	Realm_Level54_Quest2,
	
	Realm_Level55_Quest1,
	Realm_Level55_Quest2,
	
	Realm_Level56_Quest1,
	Realm_Level56_Quest2,
	
	Realm_Level57_Quest1,
	Realm_Level57_Quest2,
	
	Realm_Level58_Quest1,
	Realm_Level58_Quest2,
	
	Realm_Level59_Quest1,
	Realm_Level59_Quest2,
	
	/// <summary>
	/// This block lists the same level and quest pairs in the same order as the title block above,
	/// 140 in all: one for level 1, three each for levels 2 to 24, and two each for levels 25 to
	/// 59. Each description is therefore its title plus 140. Adding a quest to one block and not
	/// the other breaks that offset for every entry after it.
	/// </summary>
	Realm_Level1_Quest1_Description,	
	Realm_Level2_Quest1_Description,
	Realm_Level2_Quest2_Description,
	Realm_Level2_Quest3_Description,
	Realm_Level3_Quest1_Description,
	Realm_Level3_Quest2_Description,
	Realm_Level3_Quest3_Description,
	Realm_Level4_Quest1_Description,
	Realm_Level4_Quest2_Description,
	Realm_Level4_Quest3_Description,
	Realm_Level5_Quest1_Description,
	Realm_Level5_Quest2_Description,
	Realm_Level5_Quest3_Description,
	Realm_Level6_Quest1_Description,
	Realm_Level6_Quest2_Description,
	Realm_Level6_Quest3_Description,
	Realm_Level7_Quest1_Description,
	Realm_Level7_Quest2_Description,
	Realm_Level7_Quest3_Description,
	Realm_Level8_Quest1_Description,
	Realm_Level8_Quest2_Description,
	Realm_Level8_Quest3_Description,
	Realm_Level9_Quest1_Description,
	Realm_Level9_Quest2_Description,
	Realm_Level9_Quest3_Description,
	Realm_Level10_Quest1_Description,
	Realm_Level10_Quest2_Description,
	Realm_Level10_Quest3_Description,
	Realm_Level11_Quest1_Description,
	Realm_Level11_Quest2_Description,
	Realm_Level11_Quest3_Description,
	Realm_Level12_Quest1_Description,
	Realm_Level12_Quest2_Description,
	Realm_Level12_Quest3_Description,
	Realm_Level13_Quest1_Description,
	Realm_Level13_Quest2_Description,
	Realm_Level13_Quest3_Description,
	Realm_Level14_Quest1_Description,
	Realm_Level14_Quest2_Description,
	Realm_Level14_Quest3_Description,
	Realm_Level15_Quest1_Description,
	Realm_Level15_Quest2_Description,
	Realm_Level15_Quest3_Description,
	Realm_Level16_Quest1_Description,
	Realm_Level16_Quest2_Description,
	Realm_Level16_Quest3_Description,
	Realm_Level17_Quest1_Description,
	Realm_Level17_Quest2_Description,
	Realm_Level17_Quest3_Description,
	Realm_Level18_Quest1_Description,
	Realm_Level18_Quest2_Description,
	Realm_Level18_Quest3_Description,
	Realm_Level19_Quest1_Description,
	Realm_Level19_Quest2_Description,
	Realm_Level19_Quest3_Description,
	Realm_Level20_Quest1_Description,
	Realm_Level20_Quest2_Description,
	Realm_Level20_Quest3_Description,
	Realm_Level21_Quest1_Description,
	Realm_Level21_Quest2_Description,
	Realm_Level21_Quest3_Description,
	Realm_Level22_Quest1_Description,
	Realm_Level22_Quest2_Description,
	Realm_Level22_Quest3_Description,
	Realm_Level23_Quest1_Description,
	Realm_Level23_Quest2_Description,
	Realm_Level23_Quest3_Description,
	Realm_Level24_Quest1_Description,
	Realm_Level24_Quest2_Description,
	Realm_Level24_Quest3_Description,
	Realm_Level25_Quest1_Description,
	Realm_Level25_Quest2_Description,
	Realm_Level26_Quest1_Description,
	Realm_Level26_Quest2_Description,
	Realm_Level27_Quest1_Description,
	Realm_Level27_Quest2_Description,
	Realm_Level28_Quest1_Description,
	Realm_Level28_Quest2_Description,
	Realm_Level29_Quest1_Description,
	Realm_Level29_Quest2_Description,
	Realm_Level30_Quest1_Description,
	Realm_Level30_Quest2_Description,
	Realm_Level31_Quest1_Description,
	Realm_Level31_Quest2_Description,
	Realm_Level32_Quest1_Description,
	Realm_Level32_Quest2_Description,
	Realm_Level33_Quest1_Description,
	Realm_Level33_Quest2_Description,
	Realm_Level34_Quest1_Description,
	Realm_Level34_Quest2_Description,
	Realm_Level35_Quest1_Description,
	Realm_Level35_Quest2_Description,
	Realm_Level36_Quest1_Description,
	Realm_Level36_Quest2_Description,
	Realm_Level37_Quest1_Description,
	Realm_Level37_Quest2_Description,
	Realm_Level38_Quest1_Description,
	Realm_Level38_Quest2_Description,
	Realm_Level39_Quest1_Description,
	Realm_Level39_Quest2_Description,
	Realm_Level40_Quest1_Description,
	Realm_Level40_Quest2_Description,
	Realm_Level41_Quest1_Description,
	Realm_Level41_Quest2_Description,
	Realm_Level42_Quest1_Description,
	Realm_Level42_Quest2_Description,
	Realm_Level43_Quest1_Description,
	Realm_Level43_Quest2_Description,
	Realm_Level44_Quest1_Description,
	Realm_Level44_Quest2_Description,
	Realm_Level45_Quest1_Description,
	Realm_Level45_Quest2_Description,
	Realm_Level46_Quest1_Description,
	Realm_Level46_Quest2_Description,
	Realm_Level47_Quest1_Description,
	Realm_Level47_Quest2_Description,
	Realm_Level48_Quest1_Description,
	Realm_Level48_Quest2_Description,
	Realm_Level49_Quest1_Description,
	Realm_Level49_Quest2_Description,
	Realm_Level50_Quest1_Description,
	Realm_Level50_Quest2_Description,
	Realm_Level51_Quest1_Description,
	Realm_Level51_Quest2_Description,
	Realm_Level52_Quest1_Description,
	Realm_Level52_Quest2_Description,
	Realm_Level53_Quest1_Description,
	Realm_Level53_Quest2_Description,
	Realm_Level54_Quest1_Description,
	Realm_Level54_Quest2_Description,
	Realm_Level55_Quest1_Description,
	Realm_Level55_Quest2_Description,
	Realm_Level56_Quest1_Description,
	Realm_Level56_Quest2_Description,
	Realm_Level57_Quest1_Description,
	Realm_Level57_Quest2_Description,
	Realm_Level58_Quest1_Description,
	Realm_Level58_Quest2_Description,
	Realm_Level59_Quest1_Description,
	Realm_Level59_Quest2_Description,

	// Kings Path UI
	Kings_Path_Title,
	Kings_Path_Title_Female,
	Kings_Path_Header_Objective,
	
	Kings_Path1_Quest1,
	Kings_Path1_Quest2,
	
	Kings_Path2_Quest1,
	Kings_Path2_Quest2,
	Kings_Path2_Quest3,
	
	Kings_Path3_Quest1,
	Kings_Path3_Quest2,
	Kings_Path3_Quest3,
	
	Kings_Path4_Quest1,
	Kings_Path4_Quest2,
	Kings_Path4_Quest3,
	
	Kings_Path5_Quest1,
	Kings_Path5_Quest2,
	
	/// <summary>
	/// Thirteen titles precede this block in the same path and quest order (2, 3, 3, 3, 2), so each
	/// Kings_Path description is its title plus 13.
	/// </summary>
	Kings_Path1_Quest1_Description,
	Kings_Path1_Quest2_Description,
	Kings_Path2_Quest1_Description,
	Kings_Path2_Quest2_Description,
	Kings_Path2_Quest3_Description,
	Kings_Path3_Quest1_Description,
	Kings_Path3_Quest2_Description,
	Kings_Path3_Quest3_Description,
	Kings_Path4_Quest1_Description,
	Kings_Path4_Quest2_Description,
	Kings_Path4_Quest3_Description,
	Kings_Path5_Quest1_Description,
	Kings_Path5_Quest2_Description,
	
	Kings_Path_Advisor1,
	Kings_Path_Advisor2,
	Kings_Path_Advisor3,
	Kings_Path_Advisor4,
	Kings_Path_Advisor5,

	/// <summary>
	/// These are the same five advisors in the same order, so each female member is its counterpart
	/// plus 5.
	/// </summary>
	Kings_Path_Advisor1_Female,
	Kings_Path_Advisor2_Female,
	Kings_Path_Advisor3_Female,
	Kings_Path_Advisor4_Female,
	Kings_Path_Advisor5_Female,
	
	// Quest UI
	Quest_Title,
	Quest_Header_Reward,
	Quest_Action_Abandon,
	
	QuestComplete_Title,
	QuestComplete_RealmQuest,
	QuestComplete_KingsPath,
	QuestComplete_BattleQuest,
	
	// The War Before Kings introduction
	TWBK_Into1,
	TWBK_Into2,
	TWBK_Into3,
	
	// Realm Advisors
	Realm_Advisor1,
	Realm_Advisor2,
	Realm_Advisor3,
	Realm_Advisor4,
	Realm_Advisor5,
	Realm_Advisor6,
	Realm_Advisor7,
	Realm_Advisor8,
	Realm_Advisor9,
	Realm_Advisor10,
	Realm_Advisor11,
	Realm_Advisor12,
	Realm_Advisor13,
	Realm_Advisor14,
	Realm_Advisor15,
	Realm_Advisor16,
	Realm_Advisor17,
	Realm_Advisor18,
	Realm_Advisor19,
	Realm_Advisor20,
	Realm_Advisor21,
	Realm_Advisor22,
	Realm_Advisor23,
	Realm_Advisor24,
	Realm_Advisor25,
	Realm_Advisor26,
	Realm_Advisor27,
	Realm_Advisor28,
	Realm_Advisor29,
	Realm_Advisor30,
	Realm_Advisor31,
	Realm_Advisor32,
	Realm_Advisor33,
	Realm_Advisor34,
	Realm_Advisor35,
	Realm_Advisor36,
	Realm_Advisor37,
	Realm_Advisor38,
	Realm_Advisor39,
	Realm_Advisor40,
	Realm_Advisor_KingsPath,
	Realm_Advisor_QueensPath,
	Realm_Advisor_BattleWon,
	Realm_Advisor_BattleLost,
	Realm_Advisor_LoginDetails,
	Realm_Advisor_LoginComplete,
	
	Advisor_Action_River,
	Advisor_Action_Dam,
	Advisor_Action_Terrain,
	Advisor_Action_Landscape,
	Advisor_Action_Raise,
	Advisor_Action_Lower,
	Advisor_Action_BuildQuarry,
	Advisor_Action_SelectQuarry,
	Advisor_Action_Mine,
	Advisor_Action_PickAxe,
	Advisor_Action_CollectStone,
	Advisor_Action_Landfill,
	Advisor_Action_Confirm,
	Advisor_Action_Complete,
	Advisor_Action_Town,
	Advisor_Action_Houses,
	Advisor_Action_Build,
	Advisor_Action_Worker,
	Advisor_Action_Castle,
	Advisor_Action_Blacksmiths,
	Advisor_Action_AddSkilledWorker,
	Advisor_Action_AddWorker,
	Advisor_Action_WoodCutter,
	Advisor_Action_ChopDown,
	Advisor_Action_Country,
	Advisor_Action_Axe,
	Advisor_Action_Tree,
	Advisor_Action_Wood,
	Advisor_Action_Road,
	Advisor_Action_Direction,
	Advisor_Action_Connect,
	Advisor_Action_Bridge,
	Advisor_Action_BanditCamp,
	Advisor_Action_BanditBattle,
	Advisor_Action_EitherDirection,
	Advisor_Action_ClosePanel,
	Advisor_Action_TravelingMerchant,
	Advisor_Action_Collect,
	Advisor_Action_CollectAll,
	Advisor_Action_Silver,
	Advisor_Action_Farm,
	Advisor_Action_Harvest,
	Advisor_Action_Sickle,
	Advisor_Action_Wheat,
	Advisor_Action_Food,
	Advisor_Action_Deer,
	Advisor_Action_Hunt,
	Advisor_Action_HuntAll,
	Advisor_Action_DeadWood,
	Advisor_Action_Gather,
	Advisor_Action_GatherAll,
	Advisor_Action_Rock,
	Advisor_Action_Stone,
	Advisor_Action_MilitaryTab,
	Advisor_Action_Barracks,
	Advisor_Action_Soldier,
	Advisor_Action_Recruit,
	Advisor_Action_Setup,
	Advisor_Action_Swordsmen,
	Advisor_Action_Position,
	Advisor_Action_Apply,
	Advisor_Action_Church,
	Advisor_Action_Artefact,
	Advisor_Action_LanceOfLonginus,
	Advisor_Action_TickButton,
	Advisor_Action_OrderSetup,
	Advisor_Action_CloseOrderSetup,
	Advisor_Action_TakeAim,
	Advisor_Action_OrderSlot,
	Advisor_Action_ArmySetup,
	Advisor_Action_Upgrade,
	Advisor_Action_Attack,
	Advisor_Action_CloseUpgradePanel,
	Advisor_Action_CloseArmySetup,
	Advisor_Action_Clear,
	Advisor_Action_ConfirmSelection,
	Advisor_Action_Masters,
	Advisor_Action_SelectMaster,
	Advisor_Action_FulfilDemands,
	Advisor_Action_CloseMastersPanel,
	Advisor_Action_Boulders,
	Advisor_Action_CollectWood,
	Advisor_Action_Excavate,
	Advisor_Action_ExcavateIcon,
	Advisor_Action_HoldWoodcutter,
	Advisor_Action_Prospect,
	Advisor_Action_Dig,
	Advisor_Action_Digsite,
	Advisor_Action_Ruins,
	Advisor_Action_Maximise,
	Advisor_Action_Minimise,
	Advisor_Action_SelectBlacksmith,
	Advisor_Action_OakTrees,
	Advisor_Action_PineTrees,
	Advisor_Action_SelectWoodcutter,
	Advisor_Action_MassCollect,

	Realm_EnemyTower_NotReady,
	Realm_EnemyTower2_NotReady,
	Realm_EnemyTower3_NotReady,
	Realm_EnemyTower4_NotReady,
	Realm_EnemyTower5_NotReady,
	Realm_EnemyTower1,
	Realm_EnemyTower2,
	Realm_EnemyTower3,
	Realm_EnemyTower4,
	Realm_EnemyTower5,
	
	// Contextual advisor
	ContextualAdvisor_Crafting1,
	ContextualAdvisor_Crafting2,
	ContextualAdvisor_Crafting3,
	ContextualAdvisor_Crafting4,

	ContextualAdvisor_Clipped1,
	ContextualAdvisor_Clipped2,
	ContextualAdvisor_Clipped3,

	ContextualAdvisor_HireAdvisor1,
	ContextualAdvisor_HireAdvisor2,

	ContextualAdvisor_Seasons1,
	ContextualAdvisor_Seasons2,
	
	ContextualAdvisor_Duels1,
	ContextualAdvisor_Duels2,
	ContextualAdvisor_Duels3,
	ContextualAdvisor_Duels4,
	ContextualAdvisor_Duels5,
	ContextualAdvisor_Duels6,
	
	ContextualAdvisor_Tracking1,
	ContextualAdvisor_Tracking2,
	ContextualAdvisor_Tracking3,
	ContextualAdvisor_Tracking4,
	
	ContextualAdvisor_NeighbourBonus1,
	ContextualAdvisor_NeighbourBonus2,
	
	ContextualAdvisor_Surrender1,
	ContextualAdvisor_Surrender2,
	
	ContextualAdvisor_TrainPeasants1,
	
	ContextualAdvisor_Stuck1,
	
	ContextualAdvisor_Pledges1,
	ContextualAdvisor_Pledges2,
	ContextualAdvisor_Pledges3,
	ContextualAdvisor_Pledges4,
	ContextualAdvisor_Pledges5,
	ContextualAdvisor_Pledges6,
	
	ContextualAdvisor_FriendsList1,
	ContextualAdvisor_FriendsList2,
	ContextualAdvisor_FriendsList3,
	ContextualAdvisor_FriendsList4,
	
	ContextualAdvisor_BattleQuests1,
	ContextualAdvisor_BattleQuests2,

	ContextualAdvisor_HarvestAll1,
	ContextualAdvisor_HarvestAll2,
	
	ContextualAdvisor_FellAll1,
	ContextualAdvisor_FellAll2,
	
	ContextualAdvisor_Flooding1,
	ContextualAdvisor_Flooding2,
	ContextualAdvisor_Flooding3,

	ContextualAdvisor_Walls1,
	
	ContextualAdvisor_Title_Performance,
	ContextualAdvisor_Performance,
	
	// account and sign in
	Registration_Title_Registration,
	Registration_Title_RegistrationComplete,
	Registration_Title_TermsOfService,
	Registration_Title_UnableToSignIn,
	Registration_Title_UnableToRegister,
	
	Registration_Text_Register,

	Registration_Header_RegisterNewAccount,
	Registration_Header_SignIn,
	Registration_Header_PasswordRules,

	Registration_Or,
	
	Registration_Email,
	Registration_ConfirmEmail,
	Registration_Password,
	Registration_ReenterPassword,
	Registration_EnterPassword,
	Registration_Skip,
	Registration_Register,
	Registration_SignIn,
	
	Registration_Text_TermsOfService,
	Registration_Text_TermsOfService_Policies,

	Registration_Play,

	Registration_Text_Congratulations,
	
	Association_Success_Body, 
	Association_Success_Title,
	
	Registration_Text_UnableToRegister1,
	Registration_Text_UnableToRegister2,
	Registration_Text_UnableToSignIn1,
	Registration_Text_UnableToSignIn2,

	Registration_Message_SEGAIDBadCredentials,
	Registration_Message_SEGAIDAlreadyRegistered,
			
	Registration_Message_PasswordRules,
	Registration_Message_TypeEmail,

	Registration_OptIn,
	
	
	// Battle Advisor Conditions
	Battle_Advisor1,
	Battle_Advisor2,
	Battle_Advisor3,
	Battle_Advisor4,
	Battle_Advisor5,
	Battle_Advisor6,
	Battle_Advisor7,
	Battle_Advisor8,
	Battle_Advisor9,
	Battle_Advisor10,
	Battle_Advisor11,
	Battle_Advisor12,
	Battle_Advisor13,
	Battle_Advisor14,
	Battle_Advisor15,
	Battle_Advisor16,
	Battle_Advisor17,
	Battle_Advisor18,
	Battle_Advisor19,
	Battle_Advisor20,
	Battle_Advisor21,
	Battle_Advisor22,
	Battle_Advisor23,
	Battle_Advisor24,
	Battle_Advisor25,
	
	Battle_Advisor_Taunt_1,
	Battle_Advisor_Taunt_2,
	Battle_Advisor_Taunt_3,
	Battle_Advisor_Taunt_4,
	Battle_Advisor_Taunt_5,
	Battle_Advisor_Taunt_6,

	// Battle Consumables
	Battle_Consumable_TacticalAdvisor_Name,
	Battle_Consumable_None_Name,
	Battle_Consumable_SaxonMercs_Name,
	Battle_Consumable_PictMercs_Name,
	Battle_Consumable_VikingMercs_Name,
	Battle_Consumable_FlamingArrows_Name,
	Battle_Consumable_FieldBlacksmith_Name,
	
	Battle_ConsumablesPanel_Title,
	
	Battle_Consumable_TacticalAdvisor_Description,
	Battle_Consumable_SaxonMercs_Description,
	Battle_Consumable_FlamingArrows_Description,
	Battle_Consumable_FieldBlacksmith_Description,
	
	Battle_Consumable_MakeSelection,
	Battle_Consumable_TimeLeft,

	// Battle Messages
	Battle_Message_SelectConsumable,
	
	Battle_Message_CannotApplyPowerShieldWall,
	Battle_Message_CannotApplyPowerTakeAimInvalid,
	Battle_Message_CannotApplyPowerTrample,
	Battle_Message_CannotApplyPowerTakeAimLate,
	Battle_Message_CannotApplyPowerReinforce,
	Battle_Message_CannotApplyPowerWrongSide,
	Battle_Message_CannotApplyPowerHaste,
	Battle_Message_CannotApplyPowerSaviours,
	Battle_Message_CannotApplyPowerHasteToUnit,
	Battle_Message_CannotApplyPowerHasteToButton,

	Battle_Message_CannotSwapTooLate,
	Battle_Message_CannotSwapWithArtillery,
	Battle_Message_CannotSwapNotAdjacent,
	
	Battle_Message_CannotRangeTargetDifferentLine,
	Battle_Message_CannotRangeTargetArchers,
	Battle_Message_CannotRangeTargetJavelins,
	Battle_Message_CannotRangeTargetNoLineOfSight,
	Battle_Message_CannotFireDuringCombat,
	Battle_Message_CannotMoveBackwards,
	
	Battle_Message_SwapNotReady,
	Battle_Message_SwapDisabled,
	
	Battle_Message_CantApplyOrder,
	
	Battle_Message_StopFiringDisabled,
	
	Battle_Message_Taunt_FrontLine,
	Battle_Message_Taunt_InCombat,
	Battle_Message_Taunt_NoEnemy,
	Battle_Message_Taunt_EnemyTooFar,
	
	Battle_Message_Swarmed,
	
	Battle_Message_PlayerDisconnect1,
	Battle_Message_PlayerDisconnect2,
	Battle_Message_PlayerDisconnect3,
	Battle_Message_PlayerDisconnect4,
	Battle_Message_PlayerDisconnectAI,
	
	Battle_Message_ArmyOccupied,
	Battle_Message_OpponentSurrendered,
	Battle_Message_ArtilleryTargetOutOfRange,
	
	Battle_Message_CantTauntDuringSwap,
	
	Battle_Message_WaitingForDuelOpponent,
	
	// New Account UI
	CreateAccount_Message_PasswordsDiffer,
	CreateAccount_Message_PasswordTooShort,
	CreateAccount_Message_EmailDiffer,
	CreateAccount_Message_UserNameTooLong,
	CreateAccount_Message_UserNameTooShort,
	CreateAccount_Message_UnknownError,
	CreateAccount_Message_InvalidTrialAccount,
	CreateAccount_Message_InvalidSavedKey,
	CreateAccount_Message_UnableToRegister,
	
	// Battle Outcome
	Battle_Tired,
	Battle_Exhausted,

	// Battles
	Battle_Victory,
	Battle_Defeat,
	
	// Duel Exp
	Charge_Fail,
	Charge_Weak,
	Charge_Okay,
	Charge_Good,
	Charge_Great,
	Charge_Perfect,
		
	// Battle Experience
	Experience_Title,
	Experience_EasyVictory,
	Experience_EnemyUnitsKilled,
	Experience_NoUnitsLost,
	Experience_QuickVictory,
	Experience_HumanOpponent,
	Experience_MilitaryAdvisor,
	Experience_First_Blood,
	Experience_Second_Blood,
	Experience_OpponentFled,
	Experience_Total,
	
	/// <summary>
	/// These are the same five difficulties in the same order as Missions_Difficulty_Easy to
	/// Insane, so the two runs line up at a fixed offset.
	/// </summary>
	Experience_Victory_Easy,
	Experience_Victory_Normal,
	Experience_Victory_Challenging,
	Experience_Victory_Brutal,
	Experience_Victory_Insane,
	Experience_NoEXP_EasyBattle,
	Experience_NoEXP_Militia,
	Experience_NoEXP_Surrendered,
	
	// AI Ranks
	AIName_Rank1,
	AIName_Rank2,
	AIName_Rank3,
	
	// Surrender
	Surrender_Title,
	Surrender_Description,
	
	// Loading
	Loading_Realm,
	Loading_Battle,
	Benchmarking_In_Progress,
	Updating_Realm,
	Continue_Action_Realm,
	
	// Advisors
	Advisors_Title,
	
	Advisors_MilitaryAdvisor,
	Advisors_EconomicalAdvisor,
	Advisors_PoliticalAdvisor,
	
	Advisors_MilitaryAdvisor_Text,
	Advisors_EconomicalAdvisor_Text,
	Advisors_PoliticalAdvisor_Text,
	
	Advisors_Benefit1,
	Advisors_Benefit2,
	Advisors_Benefit3,
	
	Advisors_Header_Duration,
	Advisors_Header_Benefits,
	Advisors_Header_TimeRemaining,
	
	/// <summary>
	/// Singular and plural are separate members. The enum carries no rule for choosing between Day
	/// and Days.
	/// </summary>
	Advisors_Duration_Day,
	Advisors_Duration_Days,
	
	// Exit
	Exit_Title,
	Exit_Description,
		
	// Walkthroughs
	FTUE1,
	
	/// <summary>
	/// Each MT member is followed directly by the FMT member with the same digits, so that FMT
	/// member is its MT member plus 1. The digits are not the value and do not rise in order: MT301
	/// comes after MT344, and MT302 after MT412.
	/// </summary>
	MT10,
	FMT10,
	MT20,
	FMT20,
	MT35,
	FMT35,
	MT37,
	FMT37,
	MT65,
	FMT65,
	MT85,
	FMT85,
	MT87,
	FMT87,
	MT30,
	FMT30,
	MT40,
	FMT40,
	MT50,
	FMT50,
	MT60,
	FMT60,
	MT70,
	FMT70,
	MT80,
	FMT80,
	MT90,
	FMT90,
	MT100,
	FMT100,
	MT110,
	FMT110,
	MT120,
	FMT120,
	MT130,
	FMT130,
	MT140,
	FMT140,
	MT150,
	FMT150,
	MT160,
	FMT160,
	MT161,
	FMT161,
	MT170,
	FMT170,
	MT180,
	FMT180,
	MT190,
	FMT190,
	MT200,
	FMT200,
	MT201,
	FMT201,
	MT210,
	FMT210,
	MT220,
	FMT220,
	MT230,
	FMT230,
	MT240,
	FMT240,
	MT241,
	FMT241,
	MT250,
	FMT250,
	MT260,
	FMT260,
	MT270,
	FMT270,
	MT271,
	FMT271,
	MT280,
	FMT280,
	MT290,
	FMT290,
	MT300,
	FMT300,
	MT303,
	FMT303,
	MT310,
	FMT310,
	MT320,
	FMT320,
	MT330,
	FMT330,
	MT331,
	FMT331,
	MT340,
	FMT340,
	MT341,
	FMT341,
	MT342,
	FMT342,
	MT343,
	FMT343,
	MT344,
	FMT344,
	MT301,
	FMT301,
	MT350,
	FMT350,
	MT351,
	FMT351,
	MT360,
	FMT360,
	MT370,
	FMT370,
	MT380,
	FMT380,
	MT381,
	FMT381,
	MT390,
	FMT390,
	MT400,
	FMT400,
	MT410,
	FMT410,
	MT411,
	FMT411,
	MT412,
	FMT412,
	MT302,
	FMT302,
	MT420,
	FMT420,
	MT430,
	FMT430,
	MT440,
	FMT440,
	MT450,
	FMT450,
	MT460,
	FMT460,
	MT470,
	FMT470,
	MT480,
	FMT480,
	MT490,
	FMT490,
	MT500,
	FMT500,
	MT510,
	FMT510,
	MT520,
	FMT520,
	MT530,
	FMT530,
	MT540,
	FMT540,
	MT550,
	FMT550,
	MT551,
	FMT551,
	MT552,
	FMT552,	
	MT560,
	FMT560,
	MT570,
	FMT570,
	MT580,
	FMT580,
	MT590,
	FMT590,
	MT600,
	FMT600,
	MT610,
	FMT610,
	MT620,
	FMT620,
	MT630,
	FMT630,
	MT640,
	FMT640,
	MT650,
	FMT650,
	MT660,
	FMT660,
	MT670,
	FMT670,
	MT680,
	FMT680,
	MT690,
	FMT690,
	
	/// <summary>
	/// Only QT members ending in 1 to 4 have an FQT partner directly after them, one higher. QT
	/// members ending in 0 stand alone.
	/// </summary>
	QT10,
	QT11,
	FQT11,
	QT12,
	FQT12,
	QT20,
	QT21,
	FQT21,
	QT22,
	FQT22,
	QT23,
	FQT23,
	QT30,
	QT31,
	FQT31,
	QT32,
	FQT32,
	QT33,
	FQT33,
	QT34,
	FQT34,
	QT40,
	QT41,
	FQT41,
	QT42,
	FQT42,
	QT43,
	FQT43,
	QT50,
	QT51,
	FQT51,
	QT52,
	FQT52,
	QT53,
	FQT53,
	QT54,
	FQT54,
	QT60,
	QT61,
	FQT61,
	QT62,
	FQT62,
	QT63,
	FQT63,
	QT70,
	QT71,
	FQT71,
	QT72,
	FQT72,
	QT73,
	FQT73,
	QT74,
	FQT74,
	
	/// <summary>
	/// These five have no FMT partners, unlike the MT members above.
	/// </summary>
	MT1000,
	MT1010,
	MT1020,
	MT1030,
	MT1040,

	// main menu
	MainMenu_NewPlayer,
	MainMenu_StartGame,
	
	MainMenu_ContinueGame,
	MainMenu_NewGame,
	MainMenu_RegisteredPlayer,

	MainMenu_Login,
	MainMenu_Email,
	MainMenu_Password,
	MainMenu_RememberPassword,
	MainMenu_ForgotPassword,
	
	MainMenu_Help,
	
	MainMenu_ConnectionError,
	MainMenu_ConnectionErrorText,
	MainMenu_ConnectionErrorOK,

	MainMenu_MustAccept,
	MainMenu_ReadAndAccept1,
	MainMenu_ReadAndAccept2,
	MainMenu_ReadAndAccept3,
	MainMenu_ReadAndAccept4,

	MainMenu_ReadAndAcceptUpdated1,
	MainMenu_ReadAndAcceptUpdated2,
	MainMenu_ReadAndAcceptUpdated3,
	MainMenu_ReadAndAcceptUpdated4,
	
	MainMenu_Tooltip_Header_StartGame,
	MainMenu_Tooltip_Header_ContinueGame,
	MainMenu_Tooltip_Description_StartGame,
	MainMenu_Tooltip_Description_ContinueGame,
	MainMenu_Tooltip_Header_LogIn,
	MainMenu_Tooltip_Description_LogIn_Progress,
	MainMenu_Tooltip_Description_LogIn_NoProgress,

	// Verify email messages
	VerifyEmail_Title,
	VerifyEmail_Description,
	VerifyEmail_Action,

	Login_Message_Resp_INVALID_TOKEN,
	Login_Message_Resp_MALFORMED_TOKEN,
	Login_Message_Resp_SESSION_TIMEOUT,
	Login_Message_Resp_NO_SERVER_AVAILABLE,
	Login_Message_Resp_NOT_FOUND,
	Login_Message_Resp_HAS_REALM,
	Login_Message_Resp_INVALID_PASSWORD,
	Login_Message_Resp_BadCredentials,
	Login_Message_Resp_UserIsDisabled,
	Login_Message_Resp_EmptyXmlDocument,
	Login_Message_Resp_InvalidXmlDocument,
	Login_Message_Resp_GeneralXmlError,
	Login_Message_Resp_UserAccountIsLocked,
	Login_Message_Resp_UserAlreadyExists,
	General_Message_SSL_Auth_Error,
	General_Message_Timeout,
	General_Message_Disconnected,
	
	Login_Message_GoldReward_Title,
	Login_Message_GoldReward_SubTitle,
	Login_Message_GoldReward_Core,

	Login_Message_CrossPlatformReward_Title_iOS,
	Login_Message_CrossPlatformReward_Title_PC,
	Login_Message_CrossPlatformReward_Title_Mac,
	Login_Message_CrossPlatformReward_Title_Android,
	
	Login_Message_CrossPlatformReward_Core_iOS,
	Login_Message_CrossPlatformReward_Core_PC,
	Login_Message_CrossPlatformReward_Core_Mac,
	Login_Message_CrossPlatformReward_Core_Android,
	
	/// <summary>
	/// Enum.Parse and ToString use names exactly as written. These lower-case names with doubled
	/// underscores match only in that form, unless the ignoreCase overload of Enum.Parse is used.
	/// </summary>
	Login_Message_Resp_password__required,
	Login_Message_Resp_password__invalid,
	Login_Message_Resp_email__required,
	Login_Message_Resp_user_exists,
	Login_Message_Resp_email__invalid,

	PLAYERNAME_IS_TAKEN,
	PLAYERNAME_IS_NOTPERMITTED,
	Login_Message_Resp_ERROR_REGISTER,
	Login_Message_Resp_ERROR_FINDCLOSEWORLD,
	Login_Message_Resp_ERROR_NEWTRIAL,
	Login_Message_Resp_INVALID_TRIAL,
	Login_Message_Resp_MALFORMED_TRIAL,
	Login_Message_Resp_MISSING_TRIAL,
	Login_Message_Resp_MISSING_WORLD,
	USERNAME_TOO_LONG,
	Login_Message_Resp_INVALID_VERSION,
	Login_Message_Resp_ANON_DENIED,
	
	/// <summary>
	/// These members are separate from the Login_Message_Resp_ members with the same wording above.
	/// For example, NOT_FOUND and Login_Message_Resp_NOT_FOUND each have their own value and text.
	/// </summary>
	NOT_FOUND,
	ACCES_FORBIDDEN_ERR_101,
	INVALID_ORDER,
	NO_SERVER_AVAILABLE,
	CONNECTION_TIMEOUT,
	USER_NOT_FOUND_PLEASE_LOG_IN_AGAIN,
	TOKEN_EXPIRED_PLEASE_LOG_IN_AGAIN,
	INVALID_SESSION_START,
	UNABLE_TO_LOAD_REALM,
	TOO_MANY_USERS_PLEASE_LOG_AGAIN,
	ERROR_PROCESSING_YOUR_ORDER,
	UNABLE_TO_RECONNECT,
	USERNAME_IS_TAKEN,
	DISCONNECTED_BAD_CONNECTION,
	OFFLINE_CHECK_CONNECTION,

	Login_Message_UnknownError,
	Login_Message_Timeout,
	Login_Message_Resp_DEPRECATED_ACCOUNT,
	Login_Message_Resp_unauthorized,
	Login_Message_Resp_not_active,
	
	/// <summary>
	/// The digits in these names have no tie to their values. The ten members are consecutive
	/// whatever numbers their names carry, so casting an error number to this enum lands on an
	/// unrelated member. Enum.Parse with the full name reaches the member meant.
	/// </summary>
	Steam_server_shop_error_4,
	Steam_server_shop_error_7,
	Steam_server_shop_error_9,
	Steam_server_shop_error_10,
	Steam_server_shop_error_11,
	Steam_server_shop_error_100,
	Steam_server_shop_error_101,
	Steam_server_shop_error_102,
	Steam_server_shop_error_103,
	Steam_server_shop_error_104,

	Login_Message_Resp_too_many_attempts,
	Login_Message_Resp_UNDER_MAINTENANCE,
	Connection_Status_CheckingConnection,
	Connection_Status_Connected,
	Connection_Status_Disconnected,
	
	ACCOUNT_ALREADY_VERIFIED,
	
	// Performance warnings
	Device_Not_Supported,
	Device_Not_Supported_Slow_Performance,
	Restart_Message_FewMinutes,
	Maintenance_Message_1Hour,
	Maintenance_Message_2Hours,
	Maintenance_Message_4Hours,
	Update_Message_1Hour,
	Update_Message_2Hours,
	Update_Message_4Hours,
	
	// Gold Refund
	GoldRefund_Title,
	GoldRefund_Header,
	GoldRefund_Description,
	
	// Kingdom News UI
	KingdomNews_Title,
	
	// Notifications
	Notifiction_NoLogin_1,
	/// <summary>
	/// The five NoLogin members run consecutively, so number k is Notifiction_NoLogin_1 + k - 1.
	/// </summary>
	Notifiction_NoLogin_2,
	Notifiction_NoLogin_3,
	Notifiction_NoLogin_4,
	Notifiction_NoLogin_5,
	Notifiction_GameUpdate,
	Notifiction_Register,
	Notifiction_ArchiveEntryEnds,
	
	// Daily Reward UI
	DailyReward_Title,
	DailyReward_Header_Resources,
	DailyReward_Header_Honour,
	DailyReward_Header_Gold,
	DailyReward_Header_SilverBracelets,
	DailyReward_Header_Day,
	DailyReward_Header_Days,
	
	DailyReward_RewardResources_Day1,
	DailyReward_RewardResources,
	DailyReward_RewardHonour,
	DailyReward_RewardGold,
	DailyReward_RewardSilverBracelets,
	DailyReward_RewardClaimed,
	DailyReward_Claimed,
	
	DailyReward_TodaysReward,
	DailyReward_Description_ComeBack,
	DailyReward_Message_ReturnTomorrow,
	DailyReward_Message_ReturnMultiple,
	
	DailyReward_Action_Claim,
	
	Miscellaneous_ColonSeparator,
	Miscellaneous_CostFormat,

	// Outposts
	Outpost_Title,
	Outpost_Title_Short,
	Outpost_Title_Leaderboard,
	Outpost_Title_NextOutpost,
	Outpost_Title_CargoHold,
	Outpost_Title_ReturnToRealm,
	Outpost_Title_IslandDiscovered,
	
	Outpost_Header_Pathfinder,
	Outpost_Header_CurrentOutpost,
	Outpost_Header_NextOutpost,
	
	Outpost_Description_Score,
	Outpost_Description_Objective,
	Outpost_Description_NextOutpostTime,
	Outpost_Description_MakeShipment,
	Outpost_Header_ShipmentRequirement,
	Outpost_Header_ShipmentsMade,
	Outpost_Description_ChooseLongships,
	Outpost_Header_Longship,
	Outpost_Header_SmallFleet,
	Outpost_Header_LargeFleet,
	Outpost_Header_Rewards,
	
	Outpost_Position_First,
	Outpost_Position_Second,
	Outpost_Position_Third,
	Outpost_Position_Top10,
	Outpost_Position_Top35,
	
	Outpost_Header_Position,
	Outpost_Header_LordName,
	Outpost_Header_Shipments,
	Outpost_Header_YourPosition,
	
	Outpost_Action_Shipments,
	Outpost_Action_Leaderboard,
	Outpost_Action_GoToOutpost,
	Outpost_Action_Join,
	Outpost_Action_MakeShipment,
	Outpost_Action_Buy,
	
	VikingOutpost_Name,
	
	InfoPanel_Header_Shipments,
	AdvInfoPanel_Description_VikingOutpost,
	Outpost_Description_ReturnToRealm,
	Outpost_Description_IslandDiscovered1,
	Outpost_Description_IslandDiscovered2,
	Outpost_Title_Complete,
	Outpost_Title_Results,
	Outpost_Description_PathfinderComplete,
	Outpost_Description_PathfinderResults,
	Outpost_Description_Results,
	Outpost_Place_1st,
	Outpost_Place_2nd,
	Outpost_Place_3rd,
	Outpost_Place_Top10,
	Outpost_Place_Top35,
	
	Unlock_Description_VikingOutposts,
	
	ContextualAdvisor_VikingOutposts1,
	ContextualAdvisor_VikingOutposts2,

	UnitCustomise_Description_VikingAxemen,
	UnitCustomise_Description_VikingSwordsmen,
	UnitCustomise_Description_VikingArchers,
	UnitCustomise_Description_VikingHunters,
	UnitCustomise_Description_VikingLords,
	
	VikingBarracks_Name,
	AdvInfoPanel_Info_VikingBarracks,
	AdvInfoPanel_Info1_VikingBarracks,
	AdvInfoPanel_Info2_VikingBarracks,
	AdvInfoPanel_Info3_VikingBarracks,
	AdvInfoPanel_Info4_VikingBarracks,
	AdvInfoPanel_Info5_VikingBarracks,
	AdvInfoPanel_Upgrade1_VikingBarracks,

	UnitCustomise_UpgradeCondition_VikingBarracks,
	UnitCustomise_Equipment_ScaleArmour,
	
	VikingBarracks_Condition_Sand,
	VikingBarracks_Condition_Sea,
	
	VikingOutposts_Registered,
	VikingOutposts_NoPrevious,
	VikingOutposts_NotJoined,
	VikingOutposts_InProgress,
	
	Unlock_Description_VikingBarracks,
	Unlock_Description_VikingBarracks_Unit1,
	Unlock_Description_VikingBarracks_Unit2,
	Unlock_Description_VikingBarracks_Unit3,
	Unlock_Description_VikingBarracks_Unit4,
	Unlock_Description_VikingBarracks_Unit5,
	Unlock_Header_VikingBarracks,

	Water_Sources_Blocked,	
	Water_Sources_Blocked_Confirm_Unblock_Message,
	Water_Sources_Blocked_Confirm_Unblock_Title,
	
	UnitCustomise_SubHeader_ChooseSkill,
	UnitCustomise_ResetSkill_Confirm_Title,
	UnitCustomise_ResetSkill_Confirm_Description,
	Upgrade_VikingBarracks_Benefit1,
	AdvInfoPanel_Info_VikingOutpost,
	
	Duel_Battle_Panel_Your_Army,
	Duel_Battle_Panel_Enemy_Army,

	CargoPanel_NotEnoughResources,
	FriendsList_InOutpost,
	FriendlyDuel_Message_InOutpost,
	
	Outpost_Description_MakeShipment_Active,
	Outpost_Description_Outpost_Expired,
	Outpost_Description_NextOutpostSoon,
	/// <summary>
	/// Members take their value from their position, so adding new ones after this line is the only
	/// change that leaves every existing value as it is. The trailing comma is legal C# and lets
	/// the next member go in without editing this line.
	/// </summary>
	Outpost_Description_BuyTicket,


}
