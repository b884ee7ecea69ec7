using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// State of a path or bridge.
    /// </summary>
    public class PathState
    {
        /// <summary>
        /// Whether the path leads back to a castle.
        /// </summary>
        public bool Connected { get; set; }

        /// <summary>
        /// One bit for each hex side the player joined the path to, bit 0 for side 0.
        /// </summary>
        public byte ExplicitConnectionMask { get; set; }

        public void Initialise(TextReader textReader)
        {
            // Words come in the order connected flag (True/False) and mask.
            Connected = bool.Parse(ParsingHelpers.ReadWord(textReader));
            ExplicitConnectionMask = byte.Parse(ParsingHelpers.ReadWord(textReader));
        }
    }
}
