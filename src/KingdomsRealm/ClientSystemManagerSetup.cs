/*
 * Parses one manager's tuning values for spawning, forest growth and spread, tracking distances,
 * prey details and grass ranks from a word stream, and exposes them through overrides of the base
 * setup. The constructor reads every field in one fixed order, so the stream layout and the read
 * order must change together. Lookups keyed by cell type return 0 for types the stream did not
 * list, while prey and tier lookups index arrays directly and throw when out of range.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace KingdomsRealm
{
    public class ClientSystemManagerSetup : SystemManagerSetup
    {
        private readonly PreyDetails[] m_preyTypesDetails;
        private readonly int m_grassRankGrowthSeconds;
        private readonly float m_firstGrassRankGrowthScalar;
        private readonly int m_numGrassRanks;
        private readonly int m_forestGrowStepTime;
        private readonly int m_forestPropagationStepTime;
        private readonly float m_propagationToStumpsChanceMuliplier;
        private readonly int m_spawnSeconds;
        private readonly int m_spawnLimit;
        private readonly int m_minSpawnWaterLevel;
        /// <summary>
        /// Sized for exactly three tiers: the constructor always reads three values, and
        /// TierTrackingDistance accepts tiers 0 to 2 only.
        /// </summary>
        private readonly int[] m_tierTrackingDistances = new int[3];
        private readonly Dictionary<GridCellType, int> m_spawnChances = new Dictionary<GridCellType, int>();
        private readonly Dictionary<GridCellType, TreeTypeDetails> m_treeTypeDetails = new Dictionary<GridCellType, TreeTypeDetails>();

        public ClientSystemManagerSetup(TextReader reader)
        {
            // Field order in the stream is spawn seconds, spawn limit, spawn chances, water level,
            // forest timings, two tree types, three tiers, the prey list, then the grass values.
            m_spawnSeconds = Int32.Parse(ParsingHelpers.ReadWord(reader));
            m_spawnLimit = Int32.Parse(ParsingHelpers.ReadWord(reader));

            // A count followed by that many type-name/value pairs; for example, a count of 2
            // consumes four more words. A repeated type makes Add throw.
            int spawnChancesCount = Int32.Parse(ParsingHelpers.ReadWord(reader));
            for (int i = 0; i < spawnChancesCount; i++)
                m_spawnChances.Add((GridCellType)Enum.Parse(typeof(GridCellType), ParsingHelpers.ReadWord(reader)), Int32.Parse(ParsingHelpers.ReadWord(reader)));

            m_minSpawnWaterLevel = Int32.Parse(ParsingHelpers.ReadWord(reader));

            m_forestGrowStepTime = Int32.Parse(ParsingHelpers.ReadWord(reader));
            m_forestPropagationStepTime = Int32.Parse(ParsingHelpers.ReadWord(reader));
            // float.Parse uses the current culture, so the decimal separator in the stream must
            // match it.
            m_propagationToStumpsChanceMuliplier = float.Parse(ParsingHelpers.ReadWord(reader));
            // Exactly two tree types are read, each a cell type name followed by its five values;
            // naming the same type twice makes Add throw.
            m_treeTypeDetails.Add((GridCellType)Enum.Parse(typeof(GridCellType), ParsingHelpers.ReadWord(reader)), new TreeTypeDetails(reader));
            m_treeTypeDetails.Add((GridCellType)Enum.Parse(typeof(GridCellType), ParsingHelpers.ReadWord(reader)), new TreeTypeDetails(reader));

            for (int i = 0; i < 3; i++)
                m_tierTrackingDistances[i] = Int32.Parse(ParsingHelpers.ReadWord(reader));

            // The leading count sizes the array, and prey details are stored in stream order, so
            // entry i serves the prey type whose numeric value is i.
            m_preyTypesDetails = new PreyDetails[Int32.Parse(ParsingHelpers.ReadWord(reader))];
            for (int i = 0; i < m_preyTypesDetails.Length; i++)
                m_preyTypesDetails[i] = new PreyDetails(reader);

            m_grassRankGrowthSeconds = Int32.Parse(ParsingHelpers.ReadWord(reader));
            m_firstGrassRankGrowthScalar = float.Parse(ParsingHelpers.ReadWord(reader));
            m_numGrassRanks = Int32.Parse(ParsingHelpers.ReadWord(reader));
        }

        public override PreyDetails GetPreyDetails(HuntingPreyType preyType)
        {
            // A prey type whose value is not below the count read at construction throws
            // IndexOutOfRangeException; with 3 entries, values 0 to 2 are valid.
            return m_preyTypesDetails[(int)preyType];
        }

        public override int SpawnChance(GridCellType cellType)
        {
            return m_spawnChances.ContainsKey(cellType) ? m_spawnChances[cellType] : 0;
        }

        public override int SpawnSeconds { get { return m_spawnSeconds; } }

        public override int SpawnLimit { get { return m_spawnLimit; } }

        public override int MinSpawnWaterLevel { get { return m_minSpawnWaterLevel; } }

        public override int ForestGrowStepTime { get { return m_forestGrowStepTime; } }

        public override int ForestPropagationStepTime { get { return m_forestPropagationStepTime; } }

        public override float PropagationToStumpsChanceMuliplier { get { return m_propagationToStumpsChanceMuliplier; } }

        public override float UpHillPropagationChance(GridCellType type)
        {
            return m_treeTypeDetails.ContainsKey(type) ? m_treeTypeDetails[type].UpHillPropagationChance : 0;
        }
        
        public override float DownHillPropagationChance(GridCellType type)
        {
            return m_treeTypeDetails.ContainsKey(type) ? m_treeTypeDetails[type].DownHillPropagationChance : 0;
        }

        public override float FlatPropagationChance(GridCellType type)
        {
            return m_treeTypeDetails.ContainsKey(type) ? m_treeTypeDetails[type].FlatPropagationChance : 0;
        }

        public override int PropagationLimit(GridCellType type)
        {
            return m_treeTypeDetails.ContainsKey(type) ? m_treeTypeDetails[type].PropagationLimit : 0;
        }

        public override float WaterPropagationChanceIncrease(GridCellType type)
        {
            return m_treeTypeDetails.ContainsKey(type) ? m_treeTypeDetails[type].WaterPropagationChanceIncrease : 0;
        }

        public override int TierTrackingDistance(int tier)
        {
            // There is no bounds check beyond the array's own, so tier 3 or a negative tier
            // throws.
            return m_tierTrackingDistances[tier];
        }

        public override int NumGrassRanks { get { return m_numGrassRanks; } }

        /// <summary>
        /// The stored whole number of seconds is widened to float on return.
        /// </summary>
        public override float GrassRankGrowthSeconds { get { return m_grassRankGrowthSeconds; } }

        public override float FirstGrassRankGrowthScalar { get { return m_firstGrassRankGrowthScalar; } }

        private class TreeTypeDetails
        {
            /// <summary>
            /// Consumes exactly five words in order: the uphill, downhill and flat chances, the
            /// integer limit, then the water increase.
            /// </summary>
            public TreeTypeDetails(TextReader reader)
            {
                UpHillPropagationChance = float.Parse(ParsingHelpers.ReadWord(reader));
                DownHillPropagationChance = float.Parse(ParsingHelpers.ReadWord(reader));
                FlatPropagationChance = float.Parse(ParsingHelpers.ReadWord(reader));
                PropagationLimit = Int32.Parse(ParsingHelpers.ReadWord(reader));
                WaterPropagationChanceIncrease = float.Parse(ParsingHelpers.ReadWord(reader));
            }

            public float UpHillPropagationChance { get; private set; }

            public float DownHillPropagationChance { get; private set; }

            public float FlatPropagationChance { get; private set; }

            public int PropagationLimit { get; private set; }

            public float WaterPropagationChanceIncrease { get; private set; }
        }
    }
}
