using System.Collections.Generic;
using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// base class to define the system manager rules the designers can alter
    /// </summary>
    public class SystemManagerSetup
    {
        #region Constructors

        /// <summary>
        /// normal constructor
        /// </summary>
        public SystemManagerSetup()
        {
        }

        #endregion

        #region Properties - Virtual - Designer can change the behaviour of these by overriding them
        
        /// <summary>
        /// minimum water level before tall grass can be merged into water grasses
        /// </summary>
        public virtual int MinSpawnWaterLevel
        {
            // Base value is 0; derived setups override this and the other virtual rules below, and
            // Serialize writes whatever the override returns.
            get { return 0; }
        }

        /// <summary>
        /// time in seconds between spawns
        /// </summary>
        public virtual int SpawnSeconds
        {
            get { return 0; }
        }

        /// <summary>
        /// the limit of how many grazers the gridcell can spawn
        /// </summary>
        public virtual int SpawnLimit
        {
            // Defaults to SpawnsUnlimited (-1), so the serialized limit is -1 unless an override
            // sets a real cap.
            get { return SpawnsUnlimited; }
        }

        /// <summary>
        /// chance of a grazer spawning on a gridcell type
        /// </summary>
        public virtual int SpawnChance(GridCellType cellType)
        {
            // Returning 0 for a cell type leaves that type out of the serialized spawn-chance list
            // entirely.
            return 0;
        }

        /// <summary>
        /// is the spawn location valid
        /// </summary>
        public virtual bool IsValidSpawnLocation(GridCell cell)
        {
            // Base rule rejects every cell, so nothing spawns unless a derived setup overrides
            // this.
            return false;
        }

        /// <summary>
        /// time in seconds between forest tree growing steps
        /// </summary>
        public virtual int ForestGrowStepTime
        {
            get { return 0; }
        }

        /// <summary>
        /// time in seconds between forest tree propagation
        /// </summary>
        public virtual int ForestPropagationStepTime
        {
            get { return 0; }
        }

        /// <summary>
        /// multiplier to use on the propagation chance for end tree stumps
        /// </summary>
        public virtual float PropagationToStumpsChanceMuliplier
        {
            get { return 0; }
        }

        /// <summary>
        /// chance to propagate through hill, yes uphill.
        /// </summary>
        public virtual float UpHillPropagationChance(GridCellType type)
        {
            return 0;
        }

        /// <summary>
        /// chance to propagate to downhill, down hill
        /// </summary>
        public virtual float DownHillPropagationChance(GridCellType type)
        {
            return 0;
        }

        /// <summary>
        /// chance to propagate to flat land
        /// </summary>
        public virtual float FlatPropagationChance(GridCellType type)
        {
            return 0;
        }

        /// <summary>
        /// the maximum amount of trees that can be next to a tree
        /// </summary>
        public virtual int PropagationLimit(GridCellType type)
        {
            return 0;
        }

        /// <summary>
        /// increase in chance of tree propagation on shoreline water tiles
        /// </summary>
        public virtual float WaterPropagationChanceIncrease(GridCellType type)
        {
            return 0;
        }

        /// <summary>
        /// tracking distance for grazers matching their tiers
        /// </summary>
        public virtual int TierTrackingDistance(int tier)
        {
            return 0;
        }

        /// <summary>
        /// gets the hunting prey details
        /// </summary>
        public virtual PreyDetails GetPreyDetails(HuntingPreyType preyType)
        {
            // Null means no details for this prey type; Serialize skips null entries, so the
            // written count only covers the non-null ones.
            return null;
        }

        /// <summary>
        /// gets the number of grass ranks that are possible
        /// </summary>
        public virtual int NumGrassRanks {get { return 0; } }

        /// <summary>
        /// gets the time for the base level grass to grow
        /// </summary>
        public virtual float GrassRankGrowthSeconds {get { return 0;} }

        /// <summary>
        /// gets the time for the first grass rank growth scalar
        /// </summary>
        public virtual float FirstGrassRankGrowthScalar { get { return 0; } }

        #endregion

        #region Serialization

        /// <summary>
        /// serialize the setup
        /// </summary>
        public virtual void  Serialize(TextWriter writer)
        {
            // Every value is followed by one space, so the reader must take words in exactly this
            // order; reordering or adding a field here changes the text format.
            writer.Write(SpawnSeconds + " ");
            writer.Write(SpawnLimit + " ");

            var spawnChance = new Dictionary<GridCellType, int>();
            // Probes cell type values 0 to 60 by cast; a GridCellType value of 61 or above is
            // never written even if it has a chance.
            for (int i = 0; i < 61; ++i)
            {
                int chance = SpawnChance((GridCellType)i);
                // Only positive chances are kept, so a zero or negative chance is treated the same
                // as no spawning.
                if (chance > 0)
                {
                    spawnChance.Add((GridCellType)i, chance);
                }
            }

            // The count goes before the pairs so a reader knows how many key and value pairs
            // follow, for example "2 Grass 5 Hill 3 ".
            writer.Write(spawnChance.Count + " ");

            foreach (var chance in spawnChance)
            {
                // The key is written as the enum name, not its number, so reading it back needs an
                // enum name parse.
                writer.Write(chance.Key + " " + chance.Value + " ");
            }

            writer.Write(MinSpawnWaterLevel + " ");
            writer.Write(ForestGrowStepTime + " ");
            writer.Write(ForestPropagationStepTime + " ");
            writer.Write(PropagationToStumpsChanceMuliplier + " ");
            // Only PineForest and DecidForest propagation rules are written, each as the type name
            // followed by up, down, flat, limit and water increase.
            writer.Write(GridCellType.PineForest + " " + UpHillPropagationChance(GridCellType.PineForest) + " " + DownHillPropagationChance(GridCellType.PineForest) + " " + FlatPropagationChance(GridCellType.PineForest)
                + " " + PropagationLimit(GridCellType.PineForest) + " " + WaterPropagationChanceIncrease(GridCellType.PineForest) + " ");
            writer.Write(GridCellType.DecidForest + " " + UpHillPropagationChance(GridCellType.DecidForest) + " " + DownHillPropagationChance(GridCellType.DecidForest) + " " + FlatPropagationChance(GridCellType.DecidForest)
                + " " + PropagationLimit(GridCellType.DecidForest) + " " + WaterPropagationChanceIncrease(GridCellType.DecidForest) + " ");

            // Tracking distances are written for tiers 0, 1 and 2 with no count, so the reader
            // must expect exactly three.
            for (int tier = 0; tier < 3; ++tier)
            {
                writer.Write(TierTrackingDistance(tier) + " ");
            }

            var hunts = new List<PreyDetails>();
            // Prey types 0 to 2 are probed by cast; the count written afterwards may be anywhere
            // from 0 to 3.
            for (int preyType = 0; preyType < 3; ++preyType)
            {
                var preyDetails = GetPreyDetails((HuntingPreyType) preyType);
                if (preyDetails != null)
                {
                    hunts.Add(preyDetails);
                }
            }
            writer.Write(hunts.Count + " ");

            foreach (var hunt in hunts)
            {
                // Each PreyDetails writes its own text, which must keep the same space separated
                // layout so the words stay aligned.
                writer.Write(hunt.Serialize());
            }

            // Grass settings come last, in the order seconds, scalar, rank count.
            writer.Write(GrassRankGrowthSeconds + " " + FirstGrassRankGrowthScalar + " " + NumGrassRanks + " ");
        }

        #endregion

        /// <summary>
        /// Sentinel for SpawnLimit meaning no cap; it is written to the text as -1.
        /// </summary>
        public const int SpawnsUnlimited = -1;
    }
}
