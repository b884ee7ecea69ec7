namespace KingdomsRealm
{
    /// <summary>
    /// base class to define the structure rules the designers can alter, one setup for each cell
    /// type. The per-feature setups (CollectorSetup, ProducerSetup...) read through it.
    /// </summary>
    public abstract class StructureSetup
    {
        #region Virtual

        /// <summary>
        /// seconds taken to clear the cell
        /// </summary>
        public virtual int ClearTimeSeconds { get { return 0; } }

        /// <summary>
        /// range of a town around its castle
        /// </summary>
        public virtual int TownRange { get { return 0; } }

        /// <summary>
        /// range in cells a collector works in
        /// </summary>
        public virtual int CollectionRange { get { return 0; } }

        public virtual ResourceType CollectedResource { get { return ResourceType.None; } }
        public virtual GrazerType CollectedGrazer { get { return GrazerType.None; } }
        public virtual ResourceType ProducedResource { get { return ResourceType.None; } }
        public virtual ResourceType ExtractableResource { get { return ResourceType.None; } }

        /// <summary>
        /// seconds before a fully grown producer decays
        /// </summary>
        public virtual int DecaySeconds { get { return 0; } }

        public virtual int CollectSeconds { get { return 0; } }
        public virtual int RushedCollectionSeconds { get { return 0; } }
        public virtual int CollectionAccelerationCost { get { return 0; } }
        public virtual int MarketExchangeWorkerAgeSeconds { get { return 0; } }
        public virtual int CattleTradingGoldChance { get { return 0; } }
        public virtual int SkilledWorkerChance { get { return 0; } }
        public virtual int MaxProductionRank { get { return 0; } }
        public virtual int ProspectTimeSeconds { get { return 0; } }
        public virtual int ExtractionSeconds { get { return 0; } }
        public virtual int ExtractionValueMin { get { return 0; } }
        public virtual int ExtractionValueMax { get { return 0; } }
        public virtual int FillDamSeconds { get { return 0; } }

        /// <summary>
        /// null when the cell type has no such cost
        /// </summary>
        public virtual ConstructionCost FillDamCost { get { return null; } }
        public virtual ConstructionCost PathConnectionCost { get { return null; } }

        public virtual int ConstructionSeconds { get { return 0; } }
        public virtual int ConstructionAccelerationCost { get { return 0; } }
        public virtual int DemolishAccelerationCost { get { return 0; } }

        /// <summary>
        /// percentage chance that a fire spreads to a neighbour
        /// </summary>
        public virtual int FirePropagationChance { get { return 0; } }
        public virtual float FireDurationSeconds { get { return 0.0f; } }
        public virtual float FireDouseSeconds { get { return 0.0f; } }
        public virtual float FirePropagationSeconds { get { return 0.0f; } }

        public virtual int PropagationRange { get { return 0; } }
        public virtual int PropagationSeconds { get { return 0; } }
        public virtual int DepotDumpFrequency { get { return 0; } }

        /// <summary>
        /// seconds for a producer to advance one rank at the given distance from water
        /// </summary>
        public virtual int RankAdvanceSeconds(GridCellType cellType, int waterDistance)
        {
            return 0;
        }

        public virtual int SkilledWorkersRequiredForTier(int tier)
        {
            return 0;
        }

        /// <summary>
        /// null when there is no upgrade past the current tier
        /// </summary>
        public virtual UpgradeDetails NextUpgradeDetails(int currentTier)
        {
            return null;
        }

        public virtual int TierExtractionValue(int extractorsTier)
        {
            return 0;
        }

        public virtual int TierCollectionValue(int collectorsTier, bool rushed)
        {
            return 0;
        }

        /// <summary>
        /// null when there is no tribute at this index
        /// </summary>
        public virtual ConstructionCost GetTributeCost(int costIndex)
        {
            return null;
        }

        #endregion
    }
}
