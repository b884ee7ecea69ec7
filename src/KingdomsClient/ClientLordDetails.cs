/*
 * Holds a lord's level and honor values, read from a stream in a fixed order, and derives the
 * progress toward the next level.
 */
using System.IO;

namespace KingdomsClient
{
    public class ClientLordDetails
    {
        public ClientLordDetails ()
        {
        }
        
        public ClientLordDetails (TextReader reader, ClientLordDetails oldDetails)
        {
            Level = int.Parse (ParsingHelpers.ReadWord (reader));
            
            int serverLastLevel = int.Parse (ParsingHelpers.ReadWord (reader));
            // A positive LastLevel held from the previous details wins over the server's value.
            // Only the first read, or a previous value of 0 or less, takes the server's value.
            LastLevel = oldDetails != null && oldDetails.LastLevel > 0 ? oldDetails.LastLevel : serverLastLevel;
            
            Honor = int.Parse (ParsingHelpers.ReadWord (reader));
            LastLevelHonor = int.Parse (ParsingHelpers.ReadWord (reader));
            NextLevelHonor = int.Parse (ParsingHelpers.ReadWord (reader));
            LastHonorLevelGoldAward = int.Parse (ParsingHelpers.ReadWord (reader));
        }
        
        public int Level { get; private set; }
        public int LastLevel { get; set; }
        public int Honor { get; private set; }
        public int LastLevelHonor { get; private set; }
        public int NextLevelHonor { get; private set; }
        public int LastHonorLevelGoldAward { get; private set; }
        
        /// <summary>
        /// Progress is the fraction of the current level band earned. For example, honor 150 with a
        /// band of 100 to 200 gives 0.5. A NextLevelHonor of 0 or less gives 0.
        /// </summary>
        public float LevelProgress { get { return NextLevelHonor > 0 ? (float)(Honor - LastLevelHonor) / (NextLevelHonor - LastLevelHonor) : 0; } }
    }
}
