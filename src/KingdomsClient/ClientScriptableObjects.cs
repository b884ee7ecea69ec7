using UnityEngine;

namespace KingdomsClient
{
    /// @file ClientScriptableObjects.cs
    /// @brief This file defines the structs holding the prefab models for on-demand streaming elements.

    /// @class OnDemandClientTownSetupSlots
    /// @brief This struct represents a collection of prefab models for on-demand streaming elements in a town setup.
    /// The suffix of each slot names the direction of the roads crossing the building's cell.
    public struct OnDemandClientTownSetupSlots
    {
        /// <summary>
        /// Each slot holds the model for one pairing of this building with a neighbouring kind, so
        /// Houses and Slums each need six slots and Mansions three.
        /// </summary>
        [Header("Houses")]
        public string HousesHousesNWSE;
        public string HousesHousesSWNE;
        public string HousesHousesWE;
        public string HousesMansionsNWSE;
        public string HousesMansionsSWNE;
        public string HousesMansionsWE;

        [Header("Mansions")]
        public string MansionsMansionsNWSE;
        public string MansionsMansionsSWNE;
        public string MansionsMansionsWE;

        [Header("Slums")]
        public string SlumsHousesNWSE;
        public string SlumsHousesSWNE;
        public string SlumsHousesWE;
        public string SlumsSlumsNWSE;
        public string SlumsSlumsSWNE;
        public string SlumsSlumsWE;
    };

    /// @class OnDemandClientStructuresSetupSlots
    /// @brief OnDemandClientStructuresSetupSlots is a struct that defines the prefab models for on-demand streaming elements.
    /// The OnDemandClientStructuresSetupSlots struct contains string variables that store the paths to different prefab models
    /// for various structures and scaffolding.
    public struct OnDemandClientStructuresSetupSlots
    {
        /// <summary>
        /// Single-string fields take one fixed model, while the array fields below hold
        /// alternatives or one entry per tier or level.
        /// </summary>
        public string ClearingModel;
        public string[] RocksModels;
        public string[] GoldDepositModels;
        public string[] SilverDepositModels;
        public string[] CoalDepositModels;
        public string TombModel;
        public string DepotModel;
        public string[] BlacksmithModels;
        public string MarketModel;
        public string[] MansionsModels;
        public string[] SlumsModels;
        public string[] HousesModels;
        public string FishModel;
        public string[] DamModels;
        /// <summary>
        /// The Tall arrays are the taller variants of the dam pieces and are kept in step with the
        /// short arrays.
        /// </summary>
        public string[] DamModelsTall;
        public string[] DamCornerModels;
        public string[] DamCornerModelsTall;
        public string CastleScaffolding;
        public string PathScaffolding;
        public string BridgeScaffolding;
        public string VikingScaffolding;
        public string[] GenericRandomScaffolding;
        public string RaiseLowerScaffolding;
        public string GeneralScaffoldingHigh;
        public string GeneralScaffoldingLow;
        public string EnemyTowerModel;
        public string IncompleteEnemyTowerModel;
        public string BanditCampModel;
        public string InvaderCampModel;
        public string RaiderCampModel;
        public string WorkshopModel;
        public string FishingHutModel;
        /// <summary>
        /// The Tiers arrays are indexed by structure tier, so a tier with no entry has no model to
        /// show.
        /// </summary>
        public string[] TavernModelTiers;
        public string[] CastleModelTiers;
        public string[] FarmModelTiers;
        public string[] SheepFarmModelTiers;
        public string[] CattleFarmModelTiers;
        public string[] WoodCutterModelTiers;
        public string[] QuarryModelTiers;
        public string[] HarbourModelTiers;
        public string[] BarrackModelTiers;
        public string[] ArcheryRangeModelTiers;
        public string[] StablesModelTiers;
        public string[] KnightsQuarterModelTiers;
        public string[] ChurchModelTiers;

        /// <summary>
        /// Indexed by pledge level rather than by tier, unlike the church arrays above.
        /// </summary>
        public string[] AbbeyModelPledgeLevels;
        public string CathedralModel;

        public string NaturalSilver;
        public string NaturalStone;

        public string[] NaturalWood;

        public string[] VikingBarracksTiers;
        public string VikingOutpost;
        public string WaterSourceIsland;
    };
}
