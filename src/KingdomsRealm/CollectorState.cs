using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// State of a structure that collects from the cells around it.
    /// </summary>
    public class CollectorState
    {
        public GrazerType CollectedGrazer { get; private set; }

        public ResourceType CollectedResource { get; private set; }

        /// <summary>
        /// Range in cells before any master bonus (GridCell.CollectionRange adds that).
        /// </summary>
        public int CollectionRange { get; private set; }

        /// <summary>
        /// Set when the collector has nothing to do, so the client can flag it.
        /// </summary>
        public bool ShowIdle { get; set; }

        public void Initialise(RealmState realmState, GridCell cell, TextReader textReader)
        {
            // What is collected never changes for a cell type, so it comes from the setup. The
            // range grows with the tier, so it is read with the idle flag (True/False); with no
            // reader the setup's range is used and the collector starts busy.
            var setup = realmState.GetStructureSetup(cell.CellType);
            CollectedGrazer = setup.CollectedGrazer;
            CollectedResource = setup.CollectedResource;
            CollectionRange = textReader != null ? int.Parse(ParsingHelpers.ReadWord(textReader)) : setup.CollectionRange;
            ShowIdle = textReader != null && bool.Parse(ParsingHelpers.ReadWord(textReader));
        }
    }
}
