/*
 * Builds per-building-type game rules from a stream of whitespace-separated words and resolves
 * building, dam, scaffolding and water-source prefabs by name from Unity Resources.
 * DeserializeStructureSetups reads a count and then, for each entry, a GridCellType name followed
 * by one ClientStructureSetup. It stores them in a static dictionary that GetStructureSetup reads.
 * ClientStructuresLoad picks a slot set and a Resources folder from a season and quality label, or
 * from a folder name, and caches each loaded prefab by name. The remaining MonoBehaviours hold
 * Inspector-set prefab references and terrain parameters, and ClientTerrainSetup derives cell
 * radii from widths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using KingdomsRealm;
using UnityEngine;
using Random = UnityEngine.Random;

namespace KingdomsClient
{
    /// <summary>
    /// Rules for one building type, filled once from the word stream in the constructor and read
    /// only through the overridden StructureSetup members, so every field is readonly.
    /// </summary>
    public class ClientStructureSetup : StructureSetup
    {
        private readonly int m_clearTimeSeconds;
        private readonly int m_townRange;
        private readonly int m_collectionRange;
        private readonly ResourceType m_collectedResource;
        private readonly GrazerType m_collectedGrazer;
        private readonly int m_decaySeconds;
        private readonly ResourceType m_producedResource;
        private readonly int m_collectSeconds;
        private readonly int m_rushedCollectionSeconds;
        private readonly int m_collectionAccelerationCost;
        private readonly int m_maxProductionRank;
        private readonly int m_skilledWorkerChance;
	    private readonly int m_marketExchangeWorkerAgeSeconds;

        private readonly ResourceType m_extractableResource;
        private readonly int m_extractionValueMin;
        private readonly int m_extractionValueMax;
        private readonly int m_extractionSeconds;

        /// <summary>
        /// Read early in the stream, but it only sizes m_resourceChanceGroups, whose entries come
        /// much later in the constructor.
        /// </summary>
        private readonly int m_resourceChanceGroupsCount;
        private readonly int m_prospectSeconds;
        private readonly int m_cattleTradingGoldChance;
        private readonly ConstructionCost[] m_tributeCosts;
        /// <summary>
        /// Indexed by water distance, always five entries; RankAdvanceSeconds clamps larger
        /// distances to the last entry.
        /// </summary>
        private readonly int[] m_rankAdvanceSeconds;
        private readonly int[] m_tierMaxTownSizes;
        private readonly int[] m_tierMaxTownWalls;
        private readonly int[] m_tierExtractionValues;
        private readonly int[] m_tierSkilledWorkersRequired;
        /// <summary>
        /// First index is the tier (0 to 2), second is 0 for normal and 1 for rushed collection.
        /// </summary>
        private readonly int[,] m_tierCollectionValues;
        private readonly UpgradeDetails[] m_rankUpgradeDetails;
        private readonly DigsiteSetup[] m_resourceChanceGroups;

        private readonly int m_fillDamSeconds;
        private readonly ConstructionCost m_fillDamCost;
        private readonly ConstructionCost m_connectPathCost;

        /// <summary>
        /// Each statement consumes the next word or words from the shared reader, so the read order
        /// is the file format. It differs from the field declaration order, and moving, adding or
        /// dropping a read shifts every later value. The nested UpgradeDetails, DigsiteSetup and
        /// ConstructionCost constructors read from the same reader, so they must run at exactly
        /// these points. A malformed number makes int.Parse throw FormatException, and the object
        /// is not created.
        /// </summary>
        public ClientStructureSetup(TextReader reader)
        {
            m_clearTimeSeconds = int.Parse(ParsingHelpers.ReadWord(reader));
            m_townRange = int.Parse(ParsingHelpers.ReadWord(reader));
            m_collectionRange = int.Parse(ParsingHelpers.ReadWord(reader));

            // Enum.Parse is case-sensitive here and throws ArgumentException for a word that is
            // not a member name.
            m_collectedResource = (ResourceType)Enum.Parse(typeof(ResourceType), ParsingHelpers.ReadWord(reader));
            m_collectedGrazer = (GrazerType)Enum.Parse(typeof(GrazerType), ParsingHelpers.ReadWord(reader));

            m_decaySeconds = int.Parse(ParsingHelpers.ReadWord(reader));
            m_producedResource = (ResourceType)Enum.Parse(typeof(ResourceType), ParsingHelpers.ReadWord(reader));
            m_collectSeconds = int.Parse(ParsingHelpers.ReadWord(reader));
            m_rushedCollectionSeconds = int.Parse(ParsingHelpers.ReadWord(reader));
            m_collectionAccelerationCost = int.Parse(ParsingHelpers.ReadWord(reader));
            m_skilledWorkerChance = int.Parse(ParsingHelpers.ReadWord(reader));

            m_extractableResource = (ResourceType)Enum.Parse(typeof(ResourceType), ParsingHelpers.ReadWord(reader));
            m_extractionValueMin = int.Parse(ParsingHelpers.ReadWord(reader));
            m_extractionValueMax = int.Parse(ParsingHelpers.ReadWord(reader));
            m_extractionSeconds = int.Parse(ParsingHelpers.ReadWord(reader));

            m_resourceChanceGroupsCount = int.Parse(ParsingHelpers.ReadWord(reader));
            m_marketExchangeWorkerAgeSeconds = int.Parse(ParsingHelpers.ReadWord(reader));
            m_cattleTradingGoldChance = int.Parse(ParsingHelpers.ReadWord(reader));
            m_maxProductionRank = int.Parse(ParsingHelpers.ReadWord(reader));

            // Fixed count: the stream holds exactly five words here with no length prefix.
            m_rankAdvanceSeconds = new int[5];
            for (var i = 0; i < 5; i++)
            {
                m_rankAdvanceSeconds[i] = int.Parse(ParsingHelpers.ReadWord(reader));
            }

            // Unlike the fixed-size tier arrays, this list is count-prefixed; a count of zero
            // gives an empty array and reads nothing more.
            var rankUpgradeDetailsCount = int.Parse(ParsingHelpers.ReadWord(reader));
            m_rankUpgradeDetails = new UpgradeDetails[rankUpgradeDetailsCount];
            for (var i = 0; i < rankUpgradeDetailsCount; i++)
            {
                m_rankUpgradeDetails[i] = new UpgradeDetails(reader);
            }

            // The tier arrays below each take exactly three words with no length prefix, for tiers
            // 0, 1 and 2.
            m_tierSkilledWorkersRequired = new int[3];
            for (var i = 0; i < 3; i++)
            {
                m_tierSkilledWorkersRequired[i] = int.Parse(ParsingHelpers.ReadWord(reader));
            }

            m_tierExtractionValues = new int[3];
            for (var i = 0; i < 3; i++)
            {
                m_tierExtractionValues[i] = int.Parse(ParsingHelpers.ReadWord(reader));
            }

            m_prospectSeconds = int.Parse(ParsingHelpers.ReadWord(reader));

            m_tierMaxTownSizes = new int[3];
            for (var i = 0; i < 3; i++)
            {
                m_tierMaxTownSizes[i] = int.Parse(ParsingHelpers.ReadWord(reader));
            }

            m_tierMaxTownWalls = new int[3];
            for (var i = 0; i < 3; i++)
            {
                m_tierMaxTownWalls[i] = int.Parse(ParsingHelpers.ReadWord(reader));
            }

            // The outer loop is the rushed flag, so the six words are all three normal values
            // first, then all three rushed ones. For words "4 6 8 5 7 9", tier 1 normal is 6 and
            // tier 1 rushed is 7.
            m_tierCollectionValues = new int[3, 2];
            for (var j = 0; j < 2; j++)
            {
                for (var i = 0; i < 3; i++)
                {
                    m_tierCollectionValues[i, j] = int.Parse(ParsingHelpers.ReadWord(reader));
                }
            }

            // The count was read earlier, so these groups follow the collection values in the
            // stream.
            m_resourceChanceGroups = new DigsiteSetup[m_resourceChanceGroupsCount];
            for (var i = 0; i < m_resourceChanceGroupsCount; i++)
            {
                m_resourceChanceGroups[i] = new DigsiteSetup(reader);
            }

            // Count-prefixed like the upgrade list, with each cost consuming its own words from
            // the reader.
            var length = int.Parse(ParsingHelpers.ReadWord(reader));
            m_tributeCosts = new ConstructionCost[length];
            for (var i = 0; i < length; i++)
            {
                m_tributeCosts[i] = new ConstructionCost(reader);
            }

            // The dam fill time comes before the two costs, and the fill-dam cost is read before
            // the path connection cost.
            m_fillDamSeconds = int.Parse(ParsingHelpers.ReadWord(reader));
            m_fillDamCost = new ConstructionCost(reader);
            m_connectPathCost = new ConstructionCost(reader);
        }

        public override int ClearTimeSeconds { get { return m_clearTimeSeconds; } }
        public override int TownRange { get { return m_townRange; } }
        public override int CollectionRange { get { return m_collectionRange; } }
        public override ResourceType CollectedResource { get { return m_collectedResource; } }
        public override GrazerType CollectedGrazer { get { return m_collectedGrazer; } }
        public override int DecaySeconds { get { return m_decaySeconds; } }
        public override ResourceType ProducedResource { get { return m_producedResource; } }
        public override ResourceType ExtractableResource { get { return m_extractableResource; } }
        public override int CollectSeconds { get { return m_collectSeconds; } }
        public override int RushedCollectionSeconds { get { return m_rushedCollectionSeconds; } }
        public override int CollectionAccelerationCost { get { return m_collectionAccelerationCost; } }
        public override int MarketExchangeWorkerAgeSeconds { get { return m_marketExchangeWorkerAgeSeconds; } }
        public override int CattleTradingGoldChance { get { return m_cattleTradingGoldChance; } }
        public override int SkilledWorkerChance { get { return m_skilledWorkerChance; } }
        public override int FillDamSeconds { get { return m_fillDamSeconds; } }
        public override ConstructionCost FillDamCost { get { return m_fillDamCost; } }
        public override ConstructionCost PathConnectionCost { get { return m_connectPathCost; } }

        public override int MaxProductionRank {
            get { return m_maxProductionRank; }
        }

        /// <summary>
        /// The result depends only on waterDistance: a distance within the array returns that
        /// entry, and a larger one returns the last. With five entries, distance 2 gives entry 2
        /// and distance 7 gives entry 4. A negative distance indexes the array directly and throws
        /// IndexOutOfRangeException.
        /// </summary>
        public override int RankAdvanceSeconds(GridCellType cellType, int waterDistance)
        {
            if (m_rankAdvanceSeconds == null || m_rankAdvanceSeconds.Length == 0)
            {
                return 0;
            }

            if (waterDistance >= m_rankAdvanceSeconds.Length)
            {
                return m_rankAdvanceSeconds[m_rankAdvanceSeconds.Length - 1];
            }

            return m_rankAdvanceSeconds[waterDistance];
        }

        public override int SkilledWorkersRequiredForTier(int tier)
        {
            return 0;
        }

        public override UpgradeDetails NextUpgradeDetails(int currentTier)
        {
            return null;
        }

        /// <summary>
        /// No clamping: tiers outside 0 to 2 throw IndexOutOfRangeException.
        /// </summary>
        public override int TierExtractionValue(int extractorsTier)
        {
            return m_tierExtractionValues[extractorsTier];
        }

        /// <summary>
        /// Maps the flag to the second array index, so TierCollectionValue(2, true) reads the sixth
        /// collection word in the stream.
        /// </summary>
        public override int TierCollectionValue(int collectorsTier, bool rushed)
        {
            return m_tierCollectionValues[collectorsTier, rushed ? 1 : 0];
        }

        public override int ProspectTimeSeconds { get { return m_prospectSeconds; } }
        public override int ExtractionSeconds { get { return m_extractionSeconds; } }
        public override int ExtractionValueMin { get { return m_extractionValueMin; } }
        public override int ExtractionValueMax { get { return m_extractionValueMax; } }

        /// <summary>
        /// An index at or past the end returns null rather than throwing, so callers can treat null
        /// as no further tribute; a negative index still throws.
        /// </summary>
        public override ConstructionCost GetTributeCost(int costIndex)
        {
            return costIndex < m_tributeCosts.Length ? m_tributeCosts[costIndex] : null;
        }
    }

    /// <summary>
    /// Resolves model names from a slot set into loaded prefabs under one Resources folder, keeping
    /// each loaded prefab for the lifetime of this instance.
    /// </summary>
    public class ClientStructuresLoad
    {
        private readonly string _path;
        private readonly OnDemandClientStructuresSetupSlots _structuresSetupOnDemand;

        /// <summary>
        /// Keyed by the name relative to _path, so two loaders with different folders keep separate
        /// caches.
        /// </summary>
        private readonly Dictionary<string, GameObject> _models = new Dictionary<string, GameObject>();

        /// <summary>
        /// Always uses the ruined slot set; the folder only changes where prefabs are loaded from.
        /// </summary>
        public ClientStructuresLoad(string folder)
        {
            _structuresSetupOnDemand = OnDemandClientStructuresSetup.Ruined;
            _path = "Realm/OnDemand/" + folder + "/";
        }

        /// <summary>
        /// Only the exact string "HQ" selects the HQ slot sets; any other label, including null,
        /// selects the LQ ones. A season outside the four handled values leaves the slot set null,
        /// and later lookups then throw NullReferenceException.
        /// </summary>
        public ClientStructuresLoad(SeasonType season, string qa)
        {
            if (qa == "HQ")
            {
                switch (season)
                {
                    case SeasonType.Autumn:
                        _structuresSetupOnDemand = OnDemandClientStructuresSetup.AutumnHQ;
                        break;
                    case SeasonType.Spring:
                        _structuresSetupOnDemand = OnDemandClientStructuresSetup.SpringHQ;
                        break;
                    case SeasonType.Summer:
                        _structuresSetupOnDemand = OnDemandClientStructuresSetup.SummerHQ;
                        break;
                    case SeasonType.Winter:
                        _structuresSetupOnDemand = OnDemandClientStructuresSetup.WinterHQ;
                        break;
                }
            }
            else
            {
                switch (season)
                {
                    case SeasonType.Autumn:
                        _structuresSetupOnDemand = OnDemandClientStructuresSetup.AutumnLQ;
                        break;
                    case SeasonType.Spring:
                        _structuresSetupOnDemand = OnDemandClientStructuresSetup.SpringLQ;
                        break;
                    case SeasonType.Summer:
                        _structuresSetupOnDemand = OnDemandClientStructuresSetup.SummerLQ;
                        break;
                    case SeasonType.Winter:
                        _structuresSetupOnDemand = OnDemandClientStructuresSetup.WinterLQ;
                        break;
                }
            }

            // The season enum is formatted by its member name, so qa "HQ" with Summer gives
            // "Realm/OnDemand/HQ/Summer/".
            _path = "Realm/OnDemand/" + qa + "/" + season + "/";
        }

        /// <summary>
        /// tall and connection together pick one of four dam arrays, with connection choosing the
        /// corner pieces.
        /// </summary>
        public GameObject GetDamWallStructure(bool tall, bool connection)
        {
            var models = tall
                             ? connection ? _structuresSetupOnDemand.DamCornerModelsTall : _structuresSetupOnDemand.DamModelsTall
                             : connection ? _structuresSetupOnDemand.DamCornerModels : _structuresSetupOnDemand.DamModels;

            // Null or empty arrays give null; a single entry skips the random call. Otherwise
            // Unity's global Random is used without reseeding, so the choice depends on whatever
            // seed the last caller set.
            return models != null && models.Length > 0 ? models.Length > 1 ? EnsureModel(models[Random.Range(0, models.Length)]) : EnsureModel(models[0]) : null;
        }

        /// <summary>
        /// Maps a cell type to its prefab, choosing by tier, season, pledge progress or a
        /// position-seeded random pick. Tier-based cases index their arrays directly, so a tier
        /// outside an array's range throws. Types without a case return null.
        /// </summary>
        public GameObject GetStructureModel(int cathedralProgress, GridCellType type, int tier, SeasonType season, uint positionKey, bool isFishingHut = false)
        {
            // Seeding Unity's global generator with the position makes the deposit and
            // natural-wood picks repeat for the same cell on every call. This changes shared state
            // that any later Unity Random user sees. A positionKey above int.MaxValue wraps to a
            // negative seed under the default unchecked cast.
            Random.seed = (int)positionKey;

            switch (type)
            {
                case GridCellType.Clearing:
                    return EnsureModel(_structuresSetupOnDemand.ClearingModel);
                case GridCellType.StoneDeposit:
                    var r = _structuresSetupOnDemand.RocksModels;
                    return EnsureModel(r[Random.Range(0, r.Length)]);
                case GridCellType.CoalDeposit:
                    var c = _structuresSetupOnDemand.CoalDepositModels;
                    return EnsureModel(c[Random.Range(0, c.Length)]);
                case GridCellType.SilverDeposit:
                    var s = _structuresSetupOnDemand.SilverDepositModels;
                    return EnsureModel(s[Random.Range(0, s.Length)]);
                case GridCellType.GoldDeposit:
                    var g = _structuresSetupOnDemand.GoldDepositModels;
                    return EnsureModel(g[Random.Range(0, g.Length)]);
                case GridCellType.Tomb:
                    return EnsureModel(_structuresSetupOnDemand.TombModel);
                case GridCellType.Base:
                    return EnsureModel(_structuresSetupOnDemand.CastleModelTiers[tier]);
                case GridCellType.Farm:
                    return EnsureModel(_structuresSetupOnDemand.FarmModelTiers[tier]);
                case GridCellType.SheepFarm:
                    return EnsureModel(_structuresSetupOnDemand.SheepFarmModelTiers[tier]);
                case GridCellType.CattleFarm:
                    return EnsureModel(_structuresSetupOnDemand.CattleFarmModelTiers[tier]);
                case GridCellType.WoodCutter:
                    return EnsureModel(_structuresSetupOnDemand.WoodCutterModelTiers[tier]);
                case GridCellType.Digsite:
                    return EnsureModel(_structuresSetupOnDemand.DepotModel);
                case GridCellType.Quarry:
                    return EnsureModel(_structuresSetupOnDemand.QuarryModelTiers[tier]);
                case GridCellType.Slums:
                    // These three cases use a separate System.Random seeded with the same key, so
                    // the pick is stable per cell and does not advance Unity's generator.
                    var ss = new System.Random((int)positionKey);
                    return EnsureModel(_structuresSetupOnDemand.SlumsModels[ss.Next(_structuresSetupOnDemand.SlumsModels.Length)]);
                case GridCellType.Houses:
                    var h = new System.Random((int)positionKey);
                    return EnsureModel(_structuresSetupOnDemand.HousesModels[h.Next(_structuresSetupOnDemand.HousesModels.Length)]);
                case GridCellType.Mansions:
                    var m = new System.Random((int)positionKey);
                    return EnsureModel(_structuresSetupOnDemand.MansionsModels[m.Next(_structuresSetupOnDemand.MansionsModels.Length)]);
                case GridCellType.Blacksmith:
                    return EnsureModel(_structuresSetupOnDemand.BlacksmithModels[tier]);
                case GridCellType.Market:
                    return EnsureModel(_structuresSetupOnDemand.MarketModel);
                case GridCellType.Tavern:
                    return EnsureModel(_structuresSetupOnDemand.TavernModelTiers[tier]);
                case GridCellType.Dam:
                    return EnsureModel(_structuresSetupOnDemand.DamModels[0]);
                case GridCellType.Harbour:
                    return EnsureModel(_structuresSetupOnDemand.HarbourModelTiers[tier]);
                case GridCellType.Fish:
                    // In winter the fish model is not used: a fishing hut gets its own model and a
                    // plain fish cell gets null.
                    return season == SeasonType.Winter
                        ? (isFishingHut ? EnsureModel(_structuresSetupOnDemand.FishingHutModel) : null)
                        : EnsureModel(_structuresSetupOnDemand.FishModel);
                case GridCellType.EnemyTower:
                    return EnsureModel(_structuresSetupOnDemand.EnemyTowerModel);
                case GridCellType.EnemyTowerBase:
                    return EnsureModel(_structuresSetupOnDemand.IncompleteEnemyTowerModel);
                case GridCellType.BanditCamp:
                    return EnsureModel(_structuresSetupOnDemand.BanditCampModel);
                case GridCellType.InvaderCamp:
                    return EnsureModel(_structuresSetupOnDemand.InvaderCampModel);
                case GridCellType.RaiderCamp:
                    return EnsureModel(_structuresSetupOnDemand.RaiderCampModel);
                case GridCellType.Barracks:
                    return EnsureModel(_structuresSetupOnDemand.BarrackModelTiers[tier]);
                case GridCellType.VikingBarracks:
                    return EnsureModel(_structuresSetupOnDemand.VikingBarracksTiers[tier]);
                case GridCellType.ArcheryRange:
                    return EnsureModel(_structuresSetupOnDemand.ArcheryRangeModelTiers[tier]);
                case GridCellType.Stables:
                    return EnsureModel(_structuresSetupOnDemand.StablesModelTiers[tier]);
                case GridCellType.KnightsQuarters:
                    return EnsureModel(_structuresSetupOnDemand.KnightsQuarterModelTiers[tier]);
                case GridCellType.Workshop:
                    return EnsureModel(_structuresSetupOnDemand.WorkshopModel);
                case GridCellType.Church:
                    // cathedralProgress is read only for churches: 0 uses the tiered church model
                    // and 999 uses the cathedral.
                    if (cathedralProgress == 0)
                    {
                        return EnsureModel(_structuresSetupOnDemand.ChurchModelTiers[tier]);
                    }

                    if (cathedralProgress == 999)
                    {
                        return EnsureModel(_structuresSetupOnDemand.CathedralModel);
                    }

                    // Every other value selects an abbey pledge level, clamped at the last one.
                    // With four levels, progress 1 gives index 0 and progress 50 gives index 3. A
                    // negative progress gives a negative index and throws.
                    var p = Mathf.Min(cathedralProgress - 1, _structuresSetupOnDemand.AbbeyModelPledgeLevels.Length - 1);
                    return EnsureModel(_structuresSetupOnDemand.AbbeyModelPledgeLevels[p]);
                case GridCellType.NaturalSilver:
                    return EnsureModel(_structuresSetupOnDemand.NaturalSilver);
                case GridCellType.NaturalStone:
                    return EnsureModel(_structuresSetupOnDemand.NaturalStone);
                case GridCellType.NaturalWood:
                    Random.seed = (int)positionKey;
                    return EnsureModel(_structuresSetupOnDemand.NaturalWood[Random.Range(0, _structuresSetupOnDemand.NaturalWood.Length)]);
                case GridCellType.VikingOutpost:
                    return EnsureModel(_structuresSetupOnDemand.VikingOutpost);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Most types fall to a random generic scaffold seeded by the cell key, so a given cell
        /// always shows the same one.
        /// </summary>
        public GameObject GetScaffolding(GridCell cell)
        {
            switch (cell.CellType)
            {
                case GridCellType.VikingBarracks:
                    return EnsureModel(_structuresSetupOnDemand.VikingScaffolding);
                case GridCellType.Bridge:
                    return EnsureModel(_structuresSetupOnDemand.BridgeScaffolding);
                // Path, raising and lowering cells share one scaffold model.
                case GridCellType.Path:
                case GridCellType.Raising:
                case GridCellType.Lowering:
                    return EnsureModel(_structuresSetupOnDemand.PathScaffolding);
                case GridCellType.Base:
                    return EnsureModel(_structuresSetupOnDemand.CastleScaffolding);
                default:
                    {
                        Random.seed = (int)cell.Key;
                        return EnsureModel(_structuresSetupOnDemand.GenericRandomScaffolding[Random.Range(0, _structuresSetupOnDemand.GenericRandomScaffolding.Length)]);
                    }
            }
        }

        public GameObject GetWaterSource()
        {
            return EnsureModel(_structuresSetupOnDemand.WaterSourceIsland);
        }

        /// <summary>
        /// Looks up the cache first and loads on a miss. The assignment inside the expression
        /// stores the result before returning it. A name that Resources cannot load, or that is not
        /// a GameObject, is cached as null, so later calls return null without another load; a null
        /// name throws from the dictionary.
        /// </summary>
        private GameObject EnsureModel(string name)
        {
            return _models.ContainsKey(name) ? _models[name] : (_models[name] = Resources.Load(_path + name) as GameObject);
        }
    }

    /// <summary>
    /// Holds prefab references assigned in the Unity Inspector, plus the static registry of
    /// per-type rules built by DeserializeStructureSetups.
    /// </summary>
    public class ClientStructuresSetup : MonoBehaviour
    {
        public GameObject ClearingModel;
        public GameObject[] RocksModels;
        public GameObject[] GoldDepositModels;
        public GameObject[] SilverDepositModels;
        public GameObject[] CoalDepositModels;
        public GameObject TombModel;
        public GameObject DepotModel;
        public GameObject[] BlacksmithModels;
        public GameObject MarketModel;
        public GameObject[] MansionsModels;
        public GameObject[] SlumsModels;
        public GameObject[] HousesModels;
        public GameObject FishModel;
        public GameObject[] DamModels;
        public GameObject[] DamModelsTall;
        public GameObject[] DamCornerModels;
        public GameObject[] DamCornerModelsTall;
        public GameObject CastleScaffolding;
        public GameObject PathScaffolding;
        public GameObject BridgeScaffolding;
        public GameObject VikingScaffolding;
        public GameObject[] GenericRandomScaffolding;
        public GameObject RaiseLowerScaffolding;
        public GameObject GeneralScaffoldingHigh;
        public GameObject GeneralScaffoldingLow;
        public GameObject EnemyTowerModel;
        public GameObject IncompleteEnemyTowerModel;
        public GameObject BanditCampModel;
        public GameObject InvaderCampModel;
        public GameObject RaiderCampModel;
        public GameObject WorkshopModel;
        public GameObject FishingHutModel;

        public GameObject[] TavernModelTiers;
        public GameObject[] CastleModelTiers;
        public GameObject[] FarmModelTiers;
        public GameObject[] SheepFarmModelTiers;
        public GameObject[] CattleFarmModelTiers;
        public GameObject[] WoodCutterModelTiers;
        public GameObject[] QuarryModelTiers;
        public GameObject[] HarbourModelTiers;
        public GameObject[] BarrackModelTiers;
        public GameObject[] ArcheryRangeModelTiers;
        public GameObject[] StablesModelTiers;
        public GameObject[] KnightsQuarterModelTiers;
        public GameObject[] ChurchModelTiers;
        public GameObject[] AbbeyModelPledgeLevels;
        public GameObject CathedralModel;
        public GameObject NaturalSilver;
        public GameObject NaturalStone;
        public GameObject[] NaturalWood;
        public GameObject[] VikingBarracksTiers;
        public GameObject VikingOutpost;
        public GameObject WaterSourceIsland;

        /// <summary>
        /// Static, so the registry is shared by every instance and subclass and survives between
        /// scenes until it is cleared.
        /// </summary>
        private static readonly Dictionary<GridCellType, ClientStructureSetup> Setups = new Dictionary<GridCellType, ClientStructureSetup>(); 

        public static ClientStructureSetup GetStructureSetup(GridCellType cellType)
        {
            // Returns null for a cell type that the last deserialization did not include.
            return Setups != null && Setups.ContainsKey(cellType) ? Setups[cellType] : null;
        }

        /// <summary>
        /// The stream starts with an entry count, followed by pairs of a GridCellType name and that
        /// type's setup words, which the ClientStructureSetup constructor consumes.
        /// </summary>
        public static void DeserializeStructureSetups(StringReader reader)
        {
            // Clearing first means a new call replaces the registry instead of merging into it.
            Setups.Clear();

            var count = int.Parse(ParsingHelpers.ReadWord(reader));
            for (var i = 0; i < count; i++)
            {
                var gridCellType = (GridCellType)Enum.Parse(typeof(GridCellType), ParsingHelpers.ReadWord(reader));
                // A type listed twice makes Dictionary.Add throw ArgumentException, leaving the
                // entries read before it in the registry.
                Setups.Add(gridCellType, new ClientStructureSetup(reader));
            }
        }
    }

    /// <summary>
    /// Empty subclasses give the burning and ruined prefab sets their own component types while
    /// reusing the same fields.
    /// </summary>
    public class ClientStructuresSetupBurning : ClientStructuresSetup
    {
    }

    public class ClientStructuresSetupRuined : ClientStructuresSetup
    {
    }

    /// <summary>
    /// Pairs terrain layer indices with colors for the terrain material, one pair per ground kind,
    /// plus a dead-grass color, a border texture and a mud range.
    /// </summary>
    public class ClientTerrainMaterialSetup : MonoBehaviour
    {
        public Material TerrainMaterial;

        public int IndexDirt1;
        public Color ColorDirt1;

        public int IndexDirt2;
        public Color ColorDirt2;

        public int IndexDirt3;
        public Color ColorDirt3;

        public int IndexDirt4;
        public Color ColorDirt4;

        public int IndexDirt5;
        public Color ColorDirt5;

        public int IndexDirtDark;
        public Color ColorDirtDark;

        public int IndexSand;
        public Color ColorSand;

        public int IndexCobbles;
        public Color ColorCobbles;

        public int IndexGrass1;
        public Color ColorGrass1;

        public int IndexGrass2;
        public Color ColorGrass2;

        public int IndexGrass3;
        public Color ColorGrass3;

        public int IndexGrass4;
        public Color ColorGrass4;

        public int IndexGrass5;
        public Color ColorGrass5;

        public int IndexHighest;
        public Color ColorHighest;

        public Color ColorDeadGrass;

        public Texture BorderTexture;

        /// <summary>
        /// Defaults to a range from 0 to 0.5, with x as the minimum and y as the maximum.
        /// </summary>
        public Vector2 MinMaxMudRandom = new Vector2(0.0f, 0.5f);
    }

    /// <summary>
    /// Holds cell sizing and slope parameters and derives cell radii from the configured widths.
    /// </summary>
    public class ClientTerrainSetup : MonoBehaviour
    {
        /// <summary>
        /// Cosine of 30 degrees, which is the square root of three divided by two.
        /// </summary>
        private const float Cos30 = 0.86602540f;
        public GameObject TempCellModel;
        public float CellLevelHeight = 10.0f;
        public float CellTotalWidth = 34.0f;
        public float CellBorderWidth = 10.0f;
        public int CellBorderSubdivisions = 3;
        public float SlopePower = 3.0f;
        public bool SlopeDoubleCurve = true;
        public Color HardLockColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        public Color SoftLockColor = new Color(0.6f, 0.6f, 0.6f, 1.0f);

        /// <summary>
        /// Divides half the width by cos 30°, which for a regular hexagon turns the distance from
        /// center to edge into the distance from center to corner. With the default width of 34,
        /// this gives 17 / 0.866 ≈ 19.63.
        /// </summary>
        public float CellRadius { get { return 0.5f * CellTotalWidth / Cos30; } }
        /// <summary>
        /// Applies the same conversion after removing the border. With the defaults, (34 − 10) / 2
        /// = 12 and 12 / 0.866 ≈ 13.86.
        /// </summary>
        public float CellInnerRadius { get { return 0.5f * (CellTotalWidth - CellBorderWidth) / Cos30; } }
    }
}
