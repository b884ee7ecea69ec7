using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// State of a structure that spreads to the cells around it.
    /// </summary>
    public class PropagatorState
    {
        /// <summary>
        /// The range is the low byte. The higher bytes carry other values: the initial dig count
        /// (SharedStructure.InitialDigCount) and, for a digsite, its quarry's position
        /// (GridCell.DigsitesQuarry). All of it is saved as one number.
        /// </summary>
        public int PropagationRange { get; set; }

        public void Initialise(TextReader textReader)
        {
            PropagationRange = int.Parse(ParsingHelpers.ReadWord(textReader));
        }
    }
}
