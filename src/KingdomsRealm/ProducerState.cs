using System;
using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// State of a structure that grows or produces in ranks, and can be collected once Rank reaches
    /// MaxRank.
    /// </summary>
    public class ProducerState
    {
        public int Rank { get; private set; }

        public int MaxRank { get; private set; }

        public ResourceType ProducedResource { get; private set; }

        public void Initialise(GridCell cell, TextReader textReader)
        {
            // The produced resource comes from the cell type's setup. Words come in the order rank
            // and maximum rank; with no reader production starts at rank 0 and the maximum is the
            // setup's, at least 1.
            var setup = cell.HexGrid.RealmState.GetStructureSetup(cell.CellType);
            ProducedResource = setup.ProducedResource;
            Rank = textReader != null ? int.Parse(ParsingHelpers.ReadWord(textReader)) : 0;
            MaxRank = textReader != null ? int.Parse(ParsingHelpers.ReadWord(textReader)) : Math.Max(1, setup.MaxProductionRank);
        }
    }
}
