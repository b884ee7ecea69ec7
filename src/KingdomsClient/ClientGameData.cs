using System;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    /// @file ClientGameData.cs
    /// @brief This file contains the definition of the GameTimerType enumeration and other client-side enumerations.
    /// The GameTimerType enumeration defines different types of game timers that can be used to track the progress of various actions or events in the game.
    /// Each value represents a specific type of timer, such as buying sheep, constructing buildings, clearing resources, etc.
    public enum GameTimerType
    {
        /// <summary>
        /// None is the zero value, so a default or uninitialised timer reads as having no type.
        /// </summary>
        None,
        BuyingSheep,
        BuyingCattle,
        Constructing,
        Demolishing,
        Upgrading,
        Disrupted,
        Clearing,
        BreakingIce,
        Ruining,
        Burning,
        BeingExtinguished,
        PlantingCrops,
        PlantingTrees,
        BreedingSheep,
        BreedingCattle,
        DirtToGrass,
        DirtFrozen,
        StumpsToGrass,
        StumpsFrozen,
        GrassGrowing,
        GrassFrozen,
        OakGrowing,
        OakFrozen,
        PineGrowing,
        PineFrozen,
        CropGrowing,
        CropFrozen,
        CropDecaying,
        SlumProducingWorker,
        HouseProducingWorker,
        MansionProducingWorker,
        Smithing,
        Taverning,
        Looting,
        Raiding,
        Lowering,
        Raising,
        Digging,
        Prospecting,
        ExtractingStone,
        ExtractingSilver,
        ExtractingCraftingMaterial,
        ExtractingGold,
        ExploringTomb,
        TreesBeingFelled,
        CattleBeingSkinned,
        SheepBeingSheared,
        CattleBeingTraded,
        SheepBeingButchered,
        FarmSowing,
        FarmHarvesting,
        CattleFarmSkinning,
        CattleFarmButchering,
        CattleFarmTrading,
        SheepFarmShearing,
        SheepFarmButchering,
        WoodcutterFelling,
        QuarryMining,
        ChurchPledging,
        CropBeingHarvested,
        FishBeingFished,
        FishBeingTrawled,
        FullyGrownGrass,
        FullyGrownOak,
        FullyGrownPine,
        ReadyToHarvest,
        ReadyToFish,
        ReadyToStockSheep,
        ReadyToStockCattle,
        CattleGrazing,
        SheepGrazing,
        ClearingCattle,
        ClearingSheep,
        SheepFreezing,
        SheepProducingWool,
        ExtractingNaturalFood,
        ExtractingNaturalSilver,
        ExtractingNaturalStone,
        ExtractingNaturalWood,
        Tracking,
        HuntingBears,
        HuntingBoars,
        HuntingWolves,
        FillingDam,
        /// <summary>
        /// Values are implicit and count up from zero, so inserting a member shifts every later
        /// value and changes what any stored number maps to.
        /// </summary>
        CraftingItem,
        CropGrowingPaused,
        DecidTreesGrowing,
        DecidTreesGrowingPaused,
        ConifTreesGrowing,
        ConifTreesGrowingPaused,
        WoodCutterPropagating,
        FarmPropagating,
        StumpsRegrowing,
        StumpsRegrowingPaused,
        GrassGrowingPaused,
        Regrowing,
        RegrowingPaused,
        RaiderCampDestroying
    };

    /// @class IAdvisorPanel
    /// @brief IAdvisorPanel is an interface that defines a method for setting up a panel with text and options to hide the dismiss button or show the cancel button.
    public interface IAdvisorPanel
    {
        /// @brief Sets up the panel.
        /// @param text The text to display.
        /// @param hideDismiss Whether to hide the dismiss button.
        /// @param showCancel Whether to show the cancel button.
        void Setup(string text, bool hideDismiss = false, bool showCancel = false);
    }

    /// @typedef IoCompletedDelegate
    /// @brief Delegate for handling the completion of an I/O operation.
    /// @param message The message received from the I/O operation.
    /// @param response The HTTP response received from the I/O operation.
    public delegate void IoCompletedDelegate(string message, HTTPResponse response);

    /// @enum Language
    /// @brief Enumerates the possible languages for the client.
    public enum Language
    {
        English,
        French,
        German,
        Spanish,
        /// <summary>
        /// None doubles as Count, the number of real languages, so a new language must go before
        /// None to keep loops over languages correct.
        /// </summary>
        None,
        Count = None
    }

    /// @brief Enumerates the possible responses to a modal dialog.
    public enum ModalResponse
    {
        Cancel,
        Accept,
        /// <summary>
        /// Confirm is only another name for Accept, so both compare equal and a switch can list
        /// just one of them.
        /// </summary>
        Confirm = Accept
    }

    /// @enum QuestPageType
    /// @brief Enumerates the pages of the quest panel.
    public enum QuestPageType
    {
        Realm,
        Battle,
        Master,
        /// <summary>
        /// None doubles as Count, so new pages must go before None.
        /// </summary>
        None,
        Count = None
    }

    /// @enum SeasonsPanelGroupTabType
    /// @brief Enumerates the tabs of the seasons panel.
    public enum SeasonsPanelGroupTabType
    {
        /// <summary>
        /// None is -1 so the real tabs start at zero and Count equals the number of tabs.
        /// </summary>
        None = -1,
        SeasonInfo,
        SetSeason,
        Count
    }

    /// @brief Enumerates the types of terrain.
    public enum TerrainType
    {
        /// <summary>
        /// None is zero and Count ends the list, so Count minus one is the number of real terrain
        /// kinds.
        /// </summary>
        None = 0,
        Grass,
        DirtLight,
        DirtDark,
        Rock,
        Cobbles,
        Sand,
        Count
    }

    /// @enum TextureType
    /// @brief Enum representing different types of textures.
    /// The TextureType enum defines different types of textures that can be used in the game, such as Dirt1, Dirt2, etc.
    public enum TextureType
    {
        Dirt1,
        Dirt2,
        Dirt3,
        Dirt4,
        Dirt5,
        /// <summary>
        /// DirtLight and DirtDark are aliases equal to Dirt3 and Dirt5, not new values.
        /// </summary>
        DirtLight = 2,
        DirtDark = 5,
        /// <summary>
        /// Sand follows the alias DirtDark, so it takes the value 6, and the members after it count
        /// up from there.
        /// </summary>
        Sand,
        Cobbles,
        Grass1,
        Grass2,
        Grass3,
        Grass4,
        Grass5,
        Highest,
        Mud,
        unused_3
    }

    /// @enum VegetationType
    /// @brief Enumerates the types of vegetation covering a cell.
    public enum VegetationType
    {
        /// <summary>
        /// None is zero, so a default value means no vegetation.
        /// </summary>
        None = 0,
        DecidTree,
        PineTree,
        Wheat,
        Grass,
        DecidTreeStump,
        PineTreeStump,
        Sand,
        Barren,
        WetLand
    }
};
