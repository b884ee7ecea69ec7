using System.Collections.Generic;
using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// base class to define the herder rules the designers can alter
    /// </summary>
    public class MobileSetup
    {
        #region Constructors

        /// <summary>
        /// normal constructor
        /// </summary>
        public MobileSetup()
        {
        }

        #endregion


        #region Virtual

        /// <summary>
        /// amount of grass that is eaten each time the herder starts grazing a cell
        /// </summary>
        public int GrazeAmount
        {
            // Not virtual, so designers cannot change this value or BuySeconds by overriding.
            get { return 2; }
        }

        /// <summary>
        /// seconds taken to buy a herder
        /// </summary>
        public int BuySeconds
        {
            get { return 5; }
        }

        /// <summary>
        /// number of grazers in a full sized herd
        /// </summary>
        public virtual int MaxGroupSize
        {
            get { return 1; }
        }

        /// <summary>
        /// number of grazers when a herd/flock is created
        /// </summary>
        public virtual int InitialGroupSize
        {
            get { return 1; }
        }

        /// <summary>
        /// number of seconds that a herd/flock cannot graze when it's manually moved
        /// </summary>
        public virtual int FreezeSeconds
        {
            get { return 0; }
        }

        /// <summary>
        /// number of seconds that it takes to graze another cell
        /// </summary>
        public virtual int GrazeIntervalSeconds
        {
            get { return 1; }
        }

        /// <summary>
        /// base speedup cost
        /// </summary>
        public virtual int BaseAccelerationCost
        {
            get { return 1; }
        }

        /// <summary>
        /// number of seconds that a herd/flock cannot be processed when it's last major collection finishes
        /// </summary>
        public virtual int MinorCollectionLockoutSeconds
        {
            get { return 1; }
        }

        /// <summary>
        /// number of seconds that it takes to clear out the herd
        /// </summary>
        public virtual int ClearSeconds
        {
            get { return 10; }
        }

        /// <summary>
        /// time it takes for a collection activity
        /// </summary>
        public virtual int GrazerCollectionSeconds(GrazerActionType collectionType)
        {
            return 1;
        }

        /// <summary>
        /// process for a specific tier
        /// </summary>
        public virtual int TierCollectionValue(GrazerActionType collectionType, int collectorTier)
        {
            return 1;
        }

        #endregion

        #region Serialization

        /// <summary>
        /// serialize the setup
        /// </summary>
        public void Serialize(TextWriter writer)
        {
            // Action types 1 to 5 are written, each with three tier values; type 0 is left out.
            var collections = new Dictionary<GrazerActionType, int[]>();

            for (int collectionType = 1; collectionType < 6; ++collectionType)
            {
                var tiers = new int[3];
                for (int tier = 0; tier < 3; ++tier)
                {
                    tiers[tier] = TierCollectionValue((GrazerActionType)collectionType, tier);
                }
                collections.Add((GrazerActionType) collectionType, tiers);
            }
            writer.Write(collections.Count + " ");
            foreach (var collection in collections)
            {
                writer.Write(collection.Key + " ");   // grazer action
                writer.Write(collection.Value.Length + " "); // number of tiers
                foreach (var tierValue in collection.Value)
                {
                    writer.Write(tierValue + " "); // value at tier
                    // The seconds value is repeated after every tier value even though it does not
                    // depend on the tier, so each tier takes two words.
                    writer.Write(GrazerCollectionSeconds(collection.Key) + " "); // seconds per tier
                }
            }
        }
        #endregion
    }
}
