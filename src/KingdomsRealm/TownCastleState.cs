using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// State of a castle: its pool of idle workers and the counts of its town.
    /// </summary>
    public class TownCastleState
    {
        public int WorkerPool { get; private set; }

        public int SkilledWorkerPool { get; private set; }

        public int TownWallCount { get; private set; }

        public int TownBuildingCount { get; private set; }

        /// <summary>
        /// Castles connected to this one by path.
        /// </summary>
        public int ConnectionCountTotal { get; set; }

        /// <summary>
        /// Connected castles that count towards this castle's next tier.
        /// </summary>
        public int ConnectionCountForTier { get; set; }

        public void Initialise(RealmState realmState, TextReader textReader)
        {
            // Six numbers in the order of the properties above.
            WorkerPool = int.Parse(ParsingHelpers.ReadWord(textReader));
            SkilledWorkerPool = int.Parse(ParsingHelpers.ReadWord(textReader));
            TownWallCount = int.Parse(ParsingHelpers.ReadWord(textReader));
            TownBuildingCount = int.Parse(ParsingHelpers.ReadWord(textReader));
            ConnectionCountTotal = int.Parse(ParsingHelpers.ReadWord(textReader));
            ConnectionCountForTier = int.Parse(ParsingHelpers.ReadWord(textReader));
        }
    }
}
