using System;
using System.Collections.Generic;

namespace KingdomsRealm
{
    /// @file RealmConstants.cs
    /// @brief This file contains various enums used in the Realm namespace of the Kingdoms game.
    /// These enums specify the different layers where cell actions can occur, the types of cell actions that can be performed,
    /// the priorities of those actions, the modifiers that can affect timers, the different systems managed by the game,
    /// the types of timers, the capabilities of structures and the messages exchanged between client and server.

    /// @enum CellActionLayer
    /// @brief Represents the layers where cell actions can occur.
    public enum CellActionLayer
    {
        /// <summary>
        /// None and All share zero, so zero can mean no layer or all layers, and only the context
        /// of use tells them apart.
        /// </summary>
        None = 0,
        All = 0,
        Structure = 1,
        Mobile = 2,
    };

    /// @brief Enum representing the different types of cell actions.
    public enum CellActionType
    {
        None = 0,
        /// <summary>
        /// All shares zero with None, so a filter of zero can match every action kind.
        /// </summary>
        All = 0,    // All actions defined
        Clearing,	// Clearing mobs from a zone (buy cow/sheep without Shepherd)
        BreakingIce,// Breaking ice to offer a naval route
        Construct,	// Construct and place blueprint
        Demolish,	// Demolish a completed building or decayed blueprint
        Propagate,	// Planting trees, growing crops, cows and sheep ready for new owners
        Producing,	// Producing farmers/fishers, collecting tax, collecting food
        CreatingWorker,	// Slum/House producing workers
        Collecting, // Settlement with farmer harvesting crops or foraging for food, bring food back to building
        Digging,    // Dig grave
        Prospecting,    // Prospectors extracting metals
        Decay,		// De-spawned structure or harvested crops
        Ruin,		// Ruined structure blueprint
        Burning,
        Douse,		// Putting out a fire
        FireImmune, // Fire can't affect
        Extracting, // Harvesting fish
        WorkerLifetime, // Leaving City after contract
        SkilledWorkerLifetime,
        Pledging,
        Looting,
        Raiding,
        RaidingWall,
        Upgrading,	// Upgrade and rebuild and weather/fire damaged structure
        Cursing,
        BeingCursed,
        FillDam,
        BuyingSheep,
        BuyingCattle,
        Freezing, // Hurt by the cold.
        Shearing,
        Butchering,
        Trading,
        Skinning,
        Grazing,
        ProducingWool,
        ClearingGrazers,
        Tracking,
        Crafting,
        WaitingToCallIdle,
        Migrating,
        Navigating
    };

    /// @enum CellActionPriority
    /// @brief Represents the priority levels for cell actions.
    public enum CellActionPriority
    {
        None = 0,
        Pause,
        Insertable,
        Top
    };

    /// @enum ClientHexGridSerializationToken
    /// @brief Represents the serialization tokens of a client hex grid.
    public enum ClientHexGridSerializationToken
    {
        /// <summary>
        /// Tokens start at 65, so each token written to the stream has its own fixed value, and
        /// members must not be reordered.
        /// </summary>
        ManualLocks = 65,
        Cell,
        TownWall,
        StatesBegin,
        StatesEnd,
        Common,
        Collectable,
        Extractable,
        Constructable,
        Collector,
        Producer,
        Propagator,
        TownCastle,
        TownBuilding,
        Path,
        Grazer,
        HexGridEnd
    };

    /// @enum ClientRealmStateSerializationToken
    /// @brief Represents the serialization tokens for client realm state.
    internal enum ClientRealmStateSerializationToken
    {
        /// <summary>
        /// Tokens start at 48 and count up; a new member in this run shifts nothing only if it goes
        /// at the end of the run.
        /// </summary>
        Missions = 48,
        NonExclusiveCellActions,
        ExclusiveCellActions,
        UnitsHealingTimers,
        BattleInProgress,
        RealmQuestSystem,
        BattleQuestSystem,
        Tutorial,
        BattleResults,
        RegionDiscovery,

        /// <summary>
        /// ClientRealmStateEnd is fixed at 97, and the debug and other members after it count on
        /// from 98.
        /// </summary>
        ClientRealmStateEnd = 97,
        DebugFishManager,
        DebugForestManager,
        DebugNaturalResourceManager,
        DebugGoldEventControllers,
        Miscellaneous,
        ContextualAdvisorEvents,
        PVPRank,
        MostPledgesMade,
        RaiderInvaderEvents,
        CastleConnections,
        HuntingPrey,
        ShopTransactionState,
        Heroes,
        Friends,
        MasterTypeObjective,
        LastCompletedMasters,
        AssignableMasters,
        AssignedMasters,

        CourtAdvisor,

        ConstructedCastles,
        ConstructedMarkets,
        ConstructedCattleFarms,

        AvatarSettings,
        GatedContent,
        BattleStatsTracker,

        /// <summary>
        /// Pledging restarts at 65, and the members after it run up to 82; no value may match a
        /// member elsewhere in this enum.
        /// </summary>
        Pledging = 65,
        Resources,
        Season,
        GlobalCitySettings,
        TreeTimers,
        GrassTimers,
        Pickups,
        WaterSources,
        MilitaryConfig,
        LordHonorDetails,
        CattleSystemDetails,
        CraftingDetails,
        FishingHuts,
        CappedResources,
        HexGrid,
        DailyRewards,

        RealmMode,
        VikingOutposts
    };

    /// @brief Represents the possible results of an evaluation.
    public enum EvaluationResult
    {
        /// <summary>
        /// Pass is zero, so a default result counts as a pass.
        /// </summary>
        Pass,
        Fail,
    }

    /// @enum GrazerActionType
    /// @brief Represents the different types of actions that can be performed on a grazer.
    public enum GrazerActionType
    {
        None = 0,
        Skin,
        Shear,
        Trade,
        Butcher,
        Clear,

        /// <summary>
        /// Count ends the list and gives the number of kinds, including None.
        /// </summary>
        Count
    }

    /// @enum GrazerType
    /// @brief Represents the different types of grazers.
    public enum GrazerType
    {
        None = 0,
        Sheep,
        Cattle
    }

    /// @brief Enum representing the different types of game cell locks in HexGrid.
    public enum GridCellLockingType
    {
        /// <summary>
        /// None is zero and differs from Unlocked, so a default lock value is not the same as an
        /// unlocked cell.
        /// </summary>
        None = 0,
        Unlocked,
        SoftLocked,
        HardLocked
    }

    /// @interface ISpawnManager
    /// @brief Describes a manager that spawns elements on grid cells.
    internal interface ISpawnManager
    {
        /// <summary>
        /// Implementations keep the remaining time in seconds, and callers may read it or set it.
        /// </summary>
        float SpawnSecondsRemaining { get; set; }
        int CurrentSpawnLimit { get; }

        HashSet<GridCell> GetActiveLocations();
        HashSet<GridCell> GetSpawnLocations();
        /// <summary>
        /// RelativeLevel defaults to None when the caller gives no level.
        /// </summary>
        Dictionary<GridCellType, float> SpawnChances(RelativeLevel relativeLevel = RelativeLevel.None);
    }

    /// @enum MobileType
    /// @brief Represents the different types of mobile units.
    public enum MobileType
    {
        /// <summary>
        /// None doubles as Count, so Sheep and Cattle are the only real kinds and new kinds must go
        /// before None.
        /// </summary>
        Sheep = 0,
        Cattle,

        None,

        Count = None
    }

    /// @enum NameState
    /// @brief Represents the state of a name.
    public enum NameState
    {
        /// <summary>
        /// Unknown is zero, so a name not yet checked reads as Unknown rather than Invalid.
        /// </summary>
        Unknown = 0,
        Invalid,
        Valid,
        Blacklisted,
    };

    public enum PathType
    {
        None = 0,
        End,
        Straight,
        Right,
        SplitLeft,
        SplitRight,
        SplitBoth,
        SharpRight
    }

    public enum QuestRewardType
    {
        Gold,
        Silver,
        Food,
        Stone,
        Wood,
        Worker,
        Honor
    };

    /// @enum RealmClientOrderType
    /// @brief Represents the orders the client sends to the realm.
    public enum RealmClientOrderType
    {
        /// <summary>
        /// These values are sent from client to server, so both sides must list members in the same
        /// order; append new orders at the end.
        /// </summary>
        None = 0,
        TutorialAdvance,
        StructureAction,
        GrazerAction,
        SendMetrics,
        QuestRewardAccepted,
        QuestRewardOffered,
        UnlockRewardsOffered,
        UnlockRewardsAccepted,
        CompleteMasterOffered,
        CompleteMasterAccepted,
        EndOfDecadeAccepted,
        AccountRegistered,
        Connect,
        Battle,
        StartConstruction,
        UpgradeStructure,
        Pickup,
        PickupMilitaryUnit,
        ArmyConfig,
        PowerConfig,
        UnlockPowerType,
        DisbandUnitFromBuilding,
        HealUnit,
        HealAssignedUnits,
        HealAllUnits,
        UpgradeUnitRank,
        UpgradeUnitStat,
        UpgradeUnitSkill,
        ResetUnitSkills,
        BuyUnitEquipment,
        OpenNextRegion,
        CurrencyExchange,
        ChurchPledge,
        CancelChurchPledge,
        ChangeMission,
        StartMission,
        StartNextBattleQuestMission,
        AcknowledgeBattleResult,
        EnemyTowerInspected,
        DuelRequest,
        DuelRequestCancel,
        DuelRequestConfirm,
        ApplyPortraitSettings,
        ApplyCrestSettings,
        ConnectCompleted,
        UnlockPortraitAttribute,
        UnlockCrestAttribute,
        RequestName,
        BuyAdvisor,
        SetSeason,
        StartMasterObjective,
        AssignMaster,
        ClientTutorialComplete,
        TrainWorkers,
        TributeInvader,
        StartKingsPathQuest,
        KingsPathChoiceOffered,
        SetCraftingItemToCell,
        ClearCraftingItemFromCell,
        StartCraftStage,
        StartMasterCraftStage,
        SellCraftedItem,
        EquipCraftedItem,
        PickupCraftedUnit,
        CraftingDestroy,
        CraftingSeenResult,
        CraftingSeenReward,
        StartShopTransaction,
        ShopTransactionAuthorizationResult,
        CancelShopTransaction,
        TransactionFinished,
        AcknowledgeShopPurchase,
        AcknowledgeGift,
        Ping,
        UpdateHeroesDetails,
        UpdateVikingOutpostDetails,
        UpdateFriendsDetails,
        AddFriend,
        RemoveFriend,
        ConfirmFriend,
        RedeemVoucherCode,
        AppsFlyerDeviceID,
        PushNotificationToken,
        SaveOutpostOptin,
        MakeShipment,
        VisitOutpost,
        UnblockWaterSources
    }

    /// @enum RealmServerMessageType
    /// @brief Represents the messages the realm server sends to the client.
    public enum RealmServerMessageType
    {
        /// <summary>
        /// ClientRealm is zero, and the values must match on client and server, so new messages go
        /// at the end.
        /// </summary>
        ClientRealm = 0,
        ClientTuning,
        ClientRealmState,
        StartPvEBattle,
        StartDuelBattle,
        MatchmakingCancelled,
        AddFriendStatusChanged,
        RemoveFriendCompleted,
        ConfirmFriendCompleted,
        RemovedAsFriend,
        FriendOnlineStatusChanged,
        FriendlyDuelRequest,
        ShopTransactionCompleted,
        GiftReceived,
        RedeemVoucherError,
        OpenRegistrationWindow,
        OK,
        FinalizeTransaction,
        DeveloperPayload,
        LiveOpsMessage,
        FriendMessage,
        MotdMessage,
        ProspectingFailed,
        AlternativeRealmCreated,
        ShowRegistration
    }

    public enum RelativeLevel
    {
        None = 0,
        Same,
        Higher,
        Lower
    }

    public enum SystemManagerType
    {
        /// <summary>
        /// None equals Count, so None cannot be used to index the real managers, and a new manager
        /// must go before Count.
        /// </summary>
        Fish = 0,
        Forest,
        NaturalResources,
        Hunting,
        Grass,

        Count,

        None = Count
    }

    /// @enum TimerModifierType
    /// @brief Represents the different types of timer modifiers.
    /// These modifiers include the season, tier, neighbours, number of craftsmen at the structure, and water proximity.
    public enum TimerModifierType
    {
        /// <summary>
        /// Season is zero, so a default modifier is the season modifier, not none.
        /// </summary>
        Season,
        Tier,
        Neighbours,
        Craftsmen,
        WaterProximity,
    }

    /// @enum TimerType
    /// @brief Represents the different types of timers used in the Kingdoms game.
    public enum TimerType
    {
        /// <summary>
        /// Single is zero, so a default timer fires once.
        /// </summary>
        Single,
        Recurring,
    }

    /// @enum StructureCapability
    /// @brief Represents the capabilities a structure can offer to the player.
    public enum StructureCapability
    {
        /// <summary>
        /// The blank lines only group capabilities; values count up without gaps from zero.
        /// </summary>
        AdvisorsMenu = 0,
        TrainWorkersMenu,
        PowersSetupMenu,
        CustomiseUnitMenu,
        Battle,

        BuySheep,
        BuyCattle,

        ShearSheep,
        ButcherSheep,

        TradeCattle,
        SkinCattle,

        AssignSkilledWorker,
        ReplaceSkilledWorker,

        AssignWorker,
        ReplaceWorker,

        ExchangeMenu,

        Complete,
        CraftMenu,
        UnitCraftMenu,
        PledgeMenu,
        Harvest,
        RushedHarvest,
        Fell,
        RushedFell,
        Mine,
        Dig,
        Prospect,
        CancelProspecting,
        Track,

        UpgradeBuildingMenu,
        Upgrade,
        Hunt,

        FillDam,

        ExtractFish,
        ExtractTombTreasure,

        ExtractNaturalFood,
        ExtractNaturalWood,
        ExtractNaturalStone,
        ExtractNaturalSilver,

        ConnectPath,
        Clear,

        CancelBuySheep,
        CancelBuyCattle,
        CancelDemolish,
        CancelConstruction,
        CancelFillDam,
        CancelClear,
        CancelUpgrade,
        CancelCollect,
        CancelExtract,
        CancelDigging,
        CancelTracking,
        CancelHunting,
        AssignMasterMenu,
        UnassignMaster,

        BuildWall,
        DestroyWall,
        ModifyWalls,
        CancelAllHarvesting,
        CancelAllFelling,

        Demolish,
        OutpostCargoMenu,
        OutpostLeaderboardMenu,

        /// <summary>
        /// None doubles as Count, so new capabilities must go before None to keep Count correct.
        /// </summary>
        None,
        Count = None
    };
};
